using System;
using System.Collections.Generic;

namespace Nordevo.Framework.Core.Messaging
{
    /// <summary>
    /// Each key's handlers are taken from the shared list and called once, so a later notify for
    /// that key finds nothing.
    /// </summary>
    public class OnceOffMessenger : GeneralMessenger
    {
        protected override void DoCallback(List<WeakAction> actions, bool isAsyn, params object[] args)
        {
            Action action = () =>
            {
                // Each handler is taken out of the shared list under the map's lock before it is
                // called, so two deliveries for one key never both call it; if it throws, the
                // handlers after it stay.
                while (true)
                {
                    WeakAction weakAction;
                    lock (_messageToActionsMap._map)
                    {
                        if (actions.Count == 0) break;
                        weakAction = actions[0];
                        actions.RemoveAt(0);
                    }
                    var call = weakAction.CreateAction();
                    if (IsMatchParam(call, args)) call.DynamicInvoke(args);
                }
            };

            if (actions != null)
            {
                if (isAsyn)
                {
                    action.BeginInvoke(null, null);
                }
                else
                {
                    action.Invoke();
                }
            }
        }
    }
}
