/*
 * An exception type for the Mars programs, with an optional inner cause.
 */
using System;

namespace Mars.Common.Exceptions
{
    public class MarsException : Exception
    {
        public MarsException( string message ) : base( message ) { }
        public MarsException( string message, Exception inner ) : base( message, inner ) { }
    }
}
