/*
 * Runs the three messengers once each and prints what they deliver. An OrderSubscriber subscribes,
 * and the publisher sends one order through OnMessage and a second through OnMessageAsyn. Main
 * then waits for the second order before moving on to a keyed GeneralMessenger and a
 * OnceOffMessenger notified twice with the same key. Last, it prints whether SingletonManager
 * returns the same TypeMessenger on two calls.
 */
using System;
using System.Threading;
using Nordevo.Framework.Core;
using Nordevo.Framework.Core.Messaging;
using Nordevo.Framework.Core.Publisher;
using Nordevo.Framework.Core.Subscriber;

namespace MessagingExample
{
    public class OrderPlaced { public string Number; }

    class OrderPublisher : PublisherAdapter { }

    class OrderSubscriber : SubscriberAdapter<OrderPlaced>
    {
        public readonly ManualResetEventSlim Done = new ManualResetEventSlim();
        protected override void OnHandleMessage(OrderPlaced message)
        {
            Console.WriteLine("TypeMessenger delivered order " + message.Number);
            // Only A-2, the order sent through OnMessageAsyn, sets Done, so Main's wait ends once
            // the asynchronous delivery has reached this handler.
            if (message.Number == "A-2") Done.Set();
        }
    }

    static class Program
    {
        static void Main()
        {
            var subscriber = new OrderSubscriber();
            subscriber.Subscribe();
            var publisher = new OrderPublisher();
            publisher.OnMessage(new OrderPlaced { Number = "A-1" });
            publisher.OnMessageAsyn(new OrderPlaced { Number = "A-2" });
            // This waits at most 5000 ms. On a timeout, Wait returns false and Main carries on
            // regardless.
            subscriber.Done.Wait(5000);

            var general = new GeneralMessenger();
            general.Subscribe(42, new Action<string>(text => Console.WriteLine("GeneralMessenger delivered for key 42: " + text)));
            general.NotifyAll(42, "hello");

            var onceOff = new OnceOffMessenger();
            onceOff.Subscribe("ready", new Action(() => Console.WriteLine("OnceOffMessenger delivered 'ready'")));
            onceOff.NotifyAll("ready");
            // The second notification with the same key shows how OnceOffMessenger treats a
            // repeated notify.
            onceOff.NotifyAll("ready");

            Console.WriteLine("SingletonManager gives one TypeMessenger: " +
                ReferenceEquals(SingletonManager.GetInstance<TypeMessenger>(), SingletonManager.GetInstance<TypeMessenger>()));
            // This keeps the subscriber reachable until this point, so it cannot be collected
            // while the deliveries above are still under way.
            GC.KeepAlive(subscriber);
        }
    }
}
