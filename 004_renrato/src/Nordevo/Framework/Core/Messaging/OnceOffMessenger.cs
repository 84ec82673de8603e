using System;
using System.Collections.Generic;

namespace Nordevo.Framework.Core.Messaging
{
    /// <summary>
    /// Each key's handlers are called once and then removed from the shared list, so a later notify
    /// for that key finds nothing.
    /// </summary>
    public class OnceOffMessenger : GeneralMessenger
    {
        protected override void DoCallback(List<WeakAction> actions, bool isAsyn, params object[] args)
        {
            Action action = () =>
            {
                // Removing index 0 only after the call keeps a handler in the list while it runs;
                // if it throws, it and the handlers after it stay.
                while (actions.Count > 0)
                {
                    var weakAction = actions[0];
                    var call = weakAction.CreateAction();
                    if (IsMatchParam(call, args)) call.DynamicInvoke(args);
                    actions.RemoveAt(0);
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
