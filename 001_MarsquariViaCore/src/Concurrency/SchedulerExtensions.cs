/*
 * Runs an action on the given scheduler and blocks the caller until it finishes, with First
 * rethrowing any exception the action raised.
 */
using System;
using System.Reactive.Concurrency;
using System.Reactive.Linq;

namespace Mars.quariVia.Core.Concurrency
{
    public static class SchedulerExtensions
    {
        public static void ScheduleAndWait( this IScheduler scheduler, Action action )
        {
            Observable.Start( action, scheduler ).First();
        }
    }
}
