/*
 * Exercises the Nordevo messaging parts: type-based publishing through PublisherAdapter and
 * SubscriberAdapter, GeneralMessenger and OnceOffMessenger keyed by any object, TypeMessenger
 * keyed by message type, and SingletonManager. The subscribers record what they receive and set a
 * ManualResetEventSlim, so the background delivery test can wait on it. Several tests fix exact
 * delivery rules: matching by the exact message type, keys compared by equality, matching
 * parameter counts, one removal per Unsubscribe call, and handlers that remove themselves while
 * they are being called.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using Nordevo.Framework.Core;
using Nordevo.Framework.Core.Messaging;
using Nordevo.Framework.Core.Publisher;
using Nordevo.Framework.Core.Subscriber;
using Xunit;

namespace Nordevo.Tests
{
    public class MessagingTests
    {
        public class Order { public int Id; }
        /// <summary>
        /// Derives from Order so the tests can check that a subclass is not delivered to an Order
        /// subscriber.
        /// </summary>
        public class SpecialOrder : Order { }
        public class Shipment { public int Id; }

        class Publisher : PublisherAdapter { }

        class OrderSubscriber : SubscriberAdapter<Order>
        {
            public readonly List<int> Received = new List<int>();
            public readonly ManualResetEventSlim Got = new ManualResetEventSlim();
            protected override void OnHandleMessage(Order message) { Received.Add(message.Id); Got.Set(); }
        }

        class ShipmentSubscriber : SubscriberAdapter<Shipment>
        {
            public readonly ManualResetEventSlim Got = new ManualResetEventSlim();
            /// <summary>
            /// Records the thread that ran the handler, for comparison with the test's thread.
            /// </summary>
            public int Thread;
            protected override void OnHandleMessage(Shipment message) { Thread = Environment.CurrentManagedThreadId; Got.Set(); }
        }

        [Fact]
        public void PublisherReachesSubscriberByExactType()
        {
            var subscriber = new OrderSubscriber();
            subscriber.Subscribe();
            var publisher = new Publisher();
            // Only Order 1 should arrive: the SpecialOrder subclass, a null message and a Shipment
            // sent through the subscriber's own OnMessage are all expected not to reach
            // OnHandleMessage.
            publisher.OnMessage(new Order { Id = 1 });
            publisher.OnMessage(new SpecialOrder { Id = 2 });
            publisher.OnMessage(null);
            subscriber.OnMessage(new Shipment { Id = 3 });
            Assert.Equal(new[] { 1 }, subscriber.Received);
            // Keeps the subscriber reachable until after the asserts, so it can't be collected
            // while the messages are sent.
            GC.KeepAlive(subscriber);
        }

        [Fact]
        public void OnMessageAsynDeliversInTheBackground()
        {
            var subscriber = new ShipmentSubscriber();
            subscriber.Subscribe();
            new Publisher().OnMessageAsyn(new Shipment { Id = 1 });
            // Waits up to five seconds for the handler, then checks that it ran on a thread other
            // than the test's.
            Assert.True(subscriber.Got.Wait(5000));
            Assert.NotEqual(Environment.CurrentManagedThreadId, subscriber.Thread);
        }

        [Fact]
        public void GeneralMessengerKeysByEquality()
        {
            var messenger = new GeneralMessenger();
            var got = new List<string>();
            messenger.Subscribe("saved", new Action<string>(s => got.Add("saved " + s)));
            messenger.Subscribe(42, new Action<string>(s => got.Add("42 " + s)));
            // Each boxed 42 is a separate object, so delivery for 42 shows that keys match by
            // Equals rather than by reference; the unknown key other reaches no handler.
            messenger.NotifyAll("sav" + "ed", "a");
            messenger.NotifyAll(42, "b");
            messenger.NotifyAll("other", "c");
            Assert.Equal(new[] { "saved a", "42 b" }, got);
        }

        [Fact]
        public void OnceOffHandlersRunOnceAndEmptyTheKey()
        {
            var messenger = new OnceOffMessenger();
            var calls = 0;
            // Both handlers under k run on the first notification and are then gone, so the second
            // notification adds nothing and calls is 2. A handler added afterwards still runs,
            // bringing calls to 12.
            messenger.Subscribe("k", new Action(() => calls++));
            messenger.Subscribe("k", new Action(() => calls++));
            messenger.NotifyAll("k");
            messenger.NotifyAll("k");
            Assert.Equal(2, calls);
            messenger.Subscribe("k", new Action(() => calls += 10));
            messenger.NotifyAll("k");
            Assert.Equal(12, calls);
        }

        [Fact]
        public void SingletonManagerKeepsOneInstancePerType()
        {
            var messenger = SingletonManager.GetInstance<TypeMessenger>();
            Assert.Same(messenger, SingletonManager.GetInstance<TypeMessenger>());
            // The second request passes 9 but gets the same list back, and its capacity of 5 shows
            // that the argument counts only when the instance is first made.
            var list = SingletonManager.GetInstance<List<int>>(5);
            Assert.Same(list, SingletonManager.GetInstance<List<int>>(9));
            Assert.Equal(5, list.Capacity);
        }

        class Counter { public int Calls; public void Hit(string s) { Calls++; } }

        /// <summary>
        /// NoInlining keeps the Counter local to this method's own frame, so no reference to it
        /// stays in the caller once the call returns.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static WeakReference SubscribeDying(GeneralMessenger messenger)
        {
            var target = new Counter();
            // The messenger gets a delegate whose target is the Counter; only the WeakReference
            // leaves this method.
            messenger.Subscribe("k", new Action<string>(target.Hit));
            return new WeakReference(target);
        }

        [Fact]
        public void CollectedTargetIsSkipped()
        {
            var messenger = new GeneralMessenger();
            WeakReference weak = null;
            // Subscribing on a separate thread that has already finished means no live stack frame
            // of the test thread can hold the Counter when the collection runs.
            var thread = new Thread(() => weak = SubscribeDying(messenger));
            thread.Start();
            thread.Join();
            GC.Collect();
            GC.WaitForPendingFinalizers();
            // The collection must have freed the Counter even though it was subscribed, and
            // notifying the key afterwards must then complete without an exception.
            Assert.False(weak.IsAlive);
            messenger.NotifyAll("k", "x");
        }

        [Fact]
        public void HandlerRunsOnlyWhenParameterCountMatches()
        {
            var messenger = new GeneralMessenger();
            var got = new List<string>();
            messenger.Subscribe("k", new Action(() => got.Add("none")));
            messenger.Subscribe("k", new Action<string>(s => got.Add("one")));
            messenger.Subscribe("k", new Action<string, string>((a, b) => got.Add("two")));
            // With one argument only the one-parameter handler runs; the zero- and two-parameter
            // handlers under the same key are skipped.
            messenger.NotifyAll("k", "x");
            Assert.Equal(new[] { "one" }, got);
        }

        [Fact]
        public void TwiceAddedHandlerRunsTwiceAndUnsubscribeRemovesOne()
        {
            var messenger = new GeneralMessenger();
            var counter = new Counter();
            Action<string> hit = counter.Hit;
            // Subscribing the same delegate twice keeps two entries: one notification gives 2
            // calls, Unsubscribe with the delegate removes one entry so the next notification
            // brings the count to 3, and Unsubscribe with only the key removes the rest.
            messenger.Subscribe("k", hit);
            messenger.Subscribe("k", hit);
            messenger.NotifyAll("k", "x");
            Assert.Equal(2, counter.Calls);
            messenger.Unsubscribe("k", hit);
            messenger.NotifyAll("k", "x");
            Assert.Equal(3, counter.Calls);
            messenger.Unsubscribe("k");
            messenger.NotifyAll("k", "x");
            Assert.Equal(3, counter.Calls);
        }

        [Fact]
        public void HandlerMayUnsubscribeItselfDuringDelivery()
        {
            var messenger = new GeneralMessenger();
            var got = new List<string>();
            Action<string> once = null;
            // The handler removes itself during the first notification; the other handler must
            // still run in that round, and only other runs on the second.
            once = s => { got.Add("once"); messenger.Unsubscribe("k", once); };
            messenger.Subscribe("k", once);
            messenger.Subscribe("k", new Action<string>(s => got.Add("other")));
            messenger.NotifyAll("k", "x");
            messenger.NotifyAll("k", "x");
            Assert.Equal(new[] { "once", "other", "other" }, got);
        }

        [Fact]
        public void NullCallbackIsIgnored()
        {
            var messenger = new TypeMessenger();
            // A null callback is accepted and skipped on notification, but Unsubscribe with a null
            // callback throws ArgumentNullException.
            messenger.Subscribe<Order>(null);
            messenger.NotifyAll(new Order());
            Assert.Throws<ArgumentNullException>(() => messenger.Unsubscribe(typeof(Order), null));
        }
    }
}
