/*
 * Contract for publishing a message synchronously or asynchronously.
 */
using System;

namespace Nordevo.Framework.Core.Publisher
{
    public interface IPublisher : IDisposable
    {
        void OnMessage(Object message);
        void OnMessageAsyn(Object message);
    }
}
