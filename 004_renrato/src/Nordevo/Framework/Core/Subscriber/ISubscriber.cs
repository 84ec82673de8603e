/*
 * Contract for registering with a messenger and handling a delivered message.
 */
using System;

namespace Nordevo.Framework.Core.Subscriber
{
    public interface ISubscriber : IDisposable
    {
        void Subscribe();
        void Handle(object message);
    }
}
