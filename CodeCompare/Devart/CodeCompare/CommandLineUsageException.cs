/*
 * Exception with the standard message and inner-exception constructors; the private
 * SerializationInfo constructor, together with [Serializable], lets runtime serialization rebuild
 * instances.
 */
using System;
using System.Runtime.Serialization;

namespace Devart.CodeCompare
{
    [Serializable]
    public class CommandLineUsageException : Exception
    {
        public CommandLineUsageException() { }
        public CommandLineUsageException(string message) : base(message) { }
        public CommandLineUsageException(string message, Exception innerException) : base(message, innerException) { }
        private CommandLineUsageException(
          SerializationInfo info,
          StreamingContext context)
            : base(info, context) { }
    }
}
