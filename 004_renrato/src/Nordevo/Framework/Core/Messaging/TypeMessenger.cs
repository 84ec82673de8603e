/*
 * Keys messages by their exact runtime type and passes the message as the single argument. A
 * Derived message never reaches a Subscribe<Base> callback, because typeof(Derived) is a different
 * key.
 */
using System;

namespace Nordevo.Framework.Core.Messaging
{
    public class TypeMessenger : Messenger<Type>
    {
        public void NotifyAll(Object message)
        {
            if (message != null) base.NotifyAll(message.GetType(), message);
        }

        public void NotifyAllAsyn(Object message)
        {
            if (message != null) base.NotifyAllAsyn(message.GetType(), message);
        }

        public void Subscribe<T>(Delegate callback)
        {
            base.Subscribe(typeof(T), callback);
        }
    }
}
