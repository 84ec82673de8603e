/*
 * Keeps a list of callbacks for each message key and calls them when that key is notified, either
 * on the caller's thread or through an asynchronous delegate call. Subscribe wraps each callback
 * in a WeakAction, which holds only a weak reference to the delegate's target plus its method and
 * delegate type. NotifyAll reads the key's list from MessageToActionsMap, and DoCallback copies
 * it, rebuilds each delegate and invokes those whose parameter count equals the argument count.
 * Every read and write of the shared dictionary locks on that dictionary.
 */
using System;
using System.Collections.Generic;

namespace Nordevo.Framework.Core.Messaging
{
    public abstract class Messenger<T>
    {
        /// <summary>
        /// Shared with subclasses, and its inner dictionary is the lock object for every access,
        /// including in subclasses.
        /// </summary>
        protected readonly MessageToActionsMap<T> _messageToActionsMap = new MessageToActionsMap<T>();

        public void Subscribe(T msg, Delegate callback)
        {
            // A null callback is ignored here, whereas AddAction would throw for it; a null msg
            // still throws ArgumentNullException.
            if (callback != null) _messageToActionsMap.AddAction(msg, callback);
        }

        public void Unsubscribe(T msg, Delegate callback)
        {
            // Throws ArgumentNullException for a null msg or a null callback.
            _messageToActionsMap.RemoveAction(msg, callback);
        }

        public void Unsubscribe(T msg)
        {
            // Drops every callback for the key at once.
            _messageToActionsMap.RemoveActions(msg);
        }

        public virtual void NotifyAll(T msg, params object[] args)
        {
            if (msg == null) return;
            List<WeakAction> actions = _messageToActionsMap[msg];
            DoCallback(actions, false, args);
        }

        public virtual void NotifyAllAsyn(T msg, params object[] args)
        {
            if (msg == null) return;
            List<WeakAction> actions = _messageToActionsMap[msg];
            DoCallback(actions, true, args);
        }

        /// <summary>
        /// Compares only the number of parameters with the number of arguments, never their types.
        /// For example, an Action&lt;string&gt; matches one argument of any type, and a callback
        /// with no parameters matches a notify with no extra arguments, because params then yields
        /// an empty array. A null callback comes from a collected target and is skipped.
        /// </summary>
        protected virtual bool IsMatchParam(Delegate callback, params object[] args)
        {
            if (callback == null) return false;

            var parameters = callback.Method.GetParameters();

            if (args == null) return parameters == null || parameters.Length == 0;

            if (parameters.Length == args.Length)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Iterates a copy of the handler list taken under the map's lock on the calling thread, so
        /// subscribing or unsubscribing during delivery does not change what is iterated.
        /// </summary>
        protected virtual void DoCallback(List<WeakAction> actions, bool isAsyn, params object[] args)
        {
            if (actions != null) lock (_messageToActionsMap._map) actions = new List<WeakAction>(actions);
            Action action = () =>
            {
                actions.ForEach(weakAction =>
                {
                    var call = weakAction.CreateAction();
                    // If a handler throws, DynamicInvoke wraps the exception in
                    // TargetInvocationException and the loop ends, so later handlers in the copy
                    // are not called on that notify.
                    if (IsMatchParam(call, args)) call.DynamicInvoke(args);
                });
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

        protected class MessageToActionsMap<T1>
        {
            internal readonly Dictionary<T1, List<WeakAction>> _map = new Dictionary<T1, List<WeakAction>>();

            /// <summary>
            /// Duplicates are kept: subscribing the same callback twice adds two entries, and it is
            /// then called twice per notify.
            /// </summary>
            internal void AddAction(T1 msg, Delegate action)
            {
                if (msg == null) throw new ArgumentNullException("msg");
                if (action == null) throw new ArgumentNullException("action");

                lock (_map)
                {
                    if (!_map.ContainsKey(msg)) _map[msg] = new List<WeakAction>();

                    _map[msg].Add(new WeakAction(action));
                }
            }

            internal void RemoveAction(T1 msg, Delegate action)
            {
                if (msg == null) throw new ArgumentNullException("msg");
                if (action == null) throw new ArgumentNullException("action");

                lock (_map)
                {
                    List<WeakAction> actions;
                    _map.TryGetValue(msg, out actions);

                    if (actions != null)
                    {
                        Type delegateType = action.GetType();
                        System.Reflection.MethodInfo method = action.Method;
                        object target = action.Target;

                        var idx = -1;

                        for (var i = 0; i < actions.Count; i++)
                        {
                            var weakAction = actions[i];
                            // Matches on delegate type, method and the very same target instance,
                            // so a different delegate object built from the same method and target
                            // is still found; a static method matches only when both targets are
                            // null.
                            if (weakAction._delegateType == delegateType
                                && weakAction._method == method
                                && (weakAction._targetRef == null ? target == null : weakAction._targetRef.Target == target))
                            {
                                idx = i;
                                // Only the first match is removed, so a callback added twice needs
                                // two removals.
                                break;
                            }
                        }
                        if (idx > -1)
                        {
                            actions.RemoveAt(idx);
                        }
                    }
                }
            }

            internal void RemoveActions(T1 msg)
            {
                lock (_map)
                {
                    if (_map.ContainsKey(msg))
                    {
                        _map.Remove(msg);
                    }
                }
            }

            /// <summary>
            /// Reads the map under its lock and drops a key whose list is empty, so NotifyAll sees
            /// null instead of an empty list.
            /// </summary>
            internal List<WeakAction> this[T1 msg]
            {
                get
                {
                    if (msg == null) return null;

                    lock (_map)
                    {
                        if (!_map.ContainsKey(msg)) return null;

                        List<WeakAction> actions = _map[msg];

                        if (actions == null || actions.Count == 0)
                        {
                            _map.Remove(msg);
                            return null;
                        }

                        return actions;
                    }
                }
            }
        }

        /// <summary>
        /// Stores the parts needed to rebuild a delegate later without keeping its target alive.
        /// </summary>
        protected class WeakAction
        {
            internal Type _delegateType;
            internal readonly System.Reflection.MethodInfo _method;
            internal readonly WeakReference _targetRef;

            internal readonly object[] _parameters;

            internal WeakAction(Delegate action)
            {
                if (action != null)
                {
                    _delegateType = action.GetType();

                    object target = action.Target;

                    if (target == null) _targetRef = null;
                    else _targetRef = new WeakReference(target);

                    _method = action.Method;
                }
            }

            /// <summary>
            /// Static callbacks are rebuilt from type and method alone. An instance callback
            /// returns null once its target has been collected or rebuilding throws; such entries
            /// stay in the list but are skipped at delivery.
            /// </summary>
            internal Delegate CreateAction()
            {
                if (_targetRef == null)
                {
                    return Delegate.CreateDelegate(_delegateType, _method);
                }
                else
                {
                    try
                    {
                        object target = _targetRef.Target;
                        if (target != null) return Delegate.CreateDelegate(_delegateType, target, _method);
                    }
                    catch
                    {
                        //不吃不行
                    }

                    return null;
                }
            }
        }
    }
}
