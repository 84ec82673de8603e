using System;

namespace Nordevo.Framework.Core.Messaging
{
    /// <summary>
    /// Keys handlers by a message's runtime type; a subscriber to a base type is not called for a
    /// derived message.
    /// </summary>
    public class TypeMessenger : Messenger<Type>
    {
        public void NotifyAll(Object obj)
        {
            // The message itself is passed as the single argument, so only one-parameter handlers
            // are called.
            if (obj != null) base.NotifyAll(obj.GetType(), obj);
        }

        public void NotifyAllAsyn(Object obj)
        {
            if (obj != null) base.NotifyAllAsyn(obj.GetType(), obj);
        }

        public void Subscribe<T>(Delegate callback)
        {
            base.Subscribe(typeof(T), callback);
        }
    }
}
