/*
 * Publishes messages through the process-wide TypeMessenger from SingletonManager, so all
 * publishers and subscribers share one registry. Null messages are dropped, and Dispose does
 * nothing.
 */
using Nordevo.Framework.Core.Messaging;
using System;

namespace Nordevo.Framework.Core.Publisher
{
    public abstract class PublisherAdapter : IPublisher
    {
        TypeMessenger messenger = SingletonManager.GetInstance<TypeMessenger>();

        public virtual void OnMessage(Object message)
        {
            if (message != null) {
                messenger.NotifyAll(message);
            }
        }

        public virtual void OnMessageAsyn(Object message)
        {
            if (message != null) {
                messenger.NotifyAllAsyn(message);
            }
        }

        public virtual void Dispose()
        {
        }
    }
}
