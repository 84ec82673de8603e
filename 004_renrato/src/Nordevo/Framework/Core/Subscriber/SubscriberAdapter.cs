/*
 * Subscribe registers a callback under typeof(T) that routes each delivered message through
 * Handle. Handle casts the message and calls OnHandleMessage only when it is a non-null T. The
 * publishing overrides likewise forward only T messages. Each Subscribe call adds another
 * registration, so calling it twice handles every message twice.
 */
using Nordevo.Framework.Core.Messaging;
using Nordevo.Framework.Core.Publisher;
using System;

namespace Nordevo.Framework.Core.Subscriber
{
    public abstract class SubscriberAdapter<T> : PublisherAdapter, ISubscriber
    {
        TypeMessenger messenger = SingletonManager.GetInstance<TypeMessenger>();

        protected abstract void OnHandleMessage(T message);

        public void Subscribe()
        {
            messenger.Subscribe<T>(new Action<T>((T msg) => Handle(msg)));
        }

        public void Handle(Object message)
        {
            if (IsValid(message)) OnHandleMessage((T)message);
        }

        public override void OnMessage(Object message)
        {
            if (IsValid(message)) base.OnMessage(message);
        }

        public override void OnMessageAsyn(Object message)
        {
            if (IsValid(message)) base.OnMessageAsyn(message);
        }

        protected virtual bool IsValid(Object message)
        {
            return message != null && message is T;
        }
    }
}
