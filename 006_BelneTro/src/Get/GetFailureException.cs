using System;
using System.Management.Automation;
using System.Runtime.Serialization;

namespace BelneTro.Get
{
    /// <summary>
    /// The exception to use when writing a PowerShell Terminating Error - the more specific the exception, the easier
    /// it is for the automation to make appropriate decisions.
    /// </summary>
    [Serializable()]
    public class GetFailureException : Exception
    {
        /// <summary>
        /// Constructs a GetFailureException with a message
        /// </summary>
        /// <param name="message">the message to incorporate in the exception, or in this case us the message</param>
        public GetFailureException(String message) : base()
        {
            failureMessage = message;
        }

        /// <summary>
        /// Used for the <seealso cref="GetFailureException"/> retains a message for serialization
        /// </summary>
        /// <param name="info">the <seealso cref="SerializationInfo"/></param>
        /// <param name="context">the <seealso cref="StreamingContext"/></param>
        protected GetFailureException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            // Reads the value stored by GetObjectData under the same key; the two names must stay
            // in step.
            failureMessage = info.GetString("failureMessage");
        }

        /// <summary>
        /// For serializing purposes
        /// </summary>
        /// <param name="info">the <seealso cref="SerializationInfo"/></param>
        /// <param name="context">the <seealso cref="StreamingContext"/></param>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("failureMessage", failureMessage);
        }

        /// <summary>
        /// The failure message, or the base message when none was given
        /// </summary>
        public override string Message
        {
            get
            {
                if (null == failureMessage)
                    return base.Message;

                return failureMessage;
            }
        }

        private String failureMessage;
    }
}
