/*
 * Event arguments carrying a single settable payload of type T in Data.
 */
using System;

namespace Symelor.Shared.Common
{
    public class EventArgs<T> : EventArgs
    {
        public T Data { get; set; }

        /// <summary>
        /// Chains to the other constructor, so Data starts as default(T), e.g. null.
        /// </summary>
        public EventArgs() : this( default( T ) )
        {
        }

        public EventArgs( T data )
        {
            Data = data;
        }
    }
}
