/*
 * Defines two serializable exception types that carry no extra state. Each has the standard four
 * constructors, and every one forwards to the matching Exception constructor.
 */
using System;

namespace Com.Ixnotec.Ai.TalkEasy.Exceptions
{
    [Serializable()]
    public class RouteNotFoundException:Exception
    {
        public RouteNotFoundException()
        {

        }
        public RouteNotFoundException(string message) : base(message)
        {

        }
        public RouteNotFoundException(string message, Exception inner) : base(message, inner)
        {

        }
        /// <summary>
        /// Deserialization constructor. Paired with the Serializable attribute, it lets the base
        /// class restore the message and inner exception from SerializationInfo.
        /// </summary>
        protected RouteNotFoundException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {

        }
    }
    [Serializable()]
    public class TypeNotRegisteredException : Exception
    {
        public TypeNotRegisteredException()
        {
        }

        public TypeNotRegisteredException(string message) : base(message)
        {
        }

        public TypeNotRegisteredException(string message, Exception inner) : base(message, inner)
        {
        }

        /// <summary>
        /// Serves the same deserialization role as the RouteNotFoundException constructor above.
        /// </summary>
        protected TypeNotRegisteredException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
        }
    }
}
