/*
 * Defines an exception type that adds nothing beyond Exception, offering only a parameterless
 * constructor and one that takes a message.
 */
using System;

namespace OrarendGenerator.Exceptions
{
    public class AltalanosException : Exception
    {
        public AltalanosException()
        {
        }
        public AltalanosException(string message) : base(message)
        {
        }
    }
}
