using System;

namespace Devart.Activation
{
    /// <summary>
    /// Use the ActivationErrorException exception when unable to perform an operation due to an error in activation service.
    /// </summary>
    [Serializable]
    public class ActivationErrorException : Exception
    {
        /// <summary>Initializes the ActivationErrorException class by the specified message.</summary>
        /// <param name="message">A message that describes the error.</param>
        public ActivationErrorException(string message) : base(message)
        {
        }

        /// <summary>Initializes the ActivationErrorException class by the specified exception.</summary>
        /// <param name="exception">Service error exception.</param>
        public ActivationErrorException(Exception exception) : base(exception.Message, exception)
        {
        }

        /// <summary>Initializes the ActivationErrorException class by the specified FaultException.</summary>
        /// <param name="exception">Service failure exception.</param>
        public ActivationErrorException(System.ServiceModel.FaultException exception) 
            : base(exception.Message, exception)
        {
            // Only this constructor sets Code. The message and Exception constructors leave it
            // null, so CodeName is null for unreachable services and other non-fault errors, and
            // callers reading CodeName must handle null.
            Code = exception.Code;
        }

        /// <summary>Gets a code which returned as a response on the service failure.</summary>
        public System.ServiceModel.FaultCode Code { get; private set; }

        /// <summary>Gets a name of the error code which returned as a response on the service failure.</summary>
        public string CodeName => Code?.Name;
    }
}
