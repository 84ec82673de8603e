/*
 * Event arguments that carry a single value of any type in Data.
 */
using System;

namespace Mars.Common.Tools
{
    public class EventArgs<T> : EventArgs
    {
        public T Data { get; set; }
    }
}
