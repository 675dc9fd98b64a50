using System;
using System.Management.Automation;
using System.Runtime.Serialization;

namespace BelneTro.DismountBackup
{
    /// <summary>
    /// The exception to use when writing a PowerShell Terminating Error for a failed dismount.
    /// </summary>
    [Serializable()]
    public class DismountFailureException : Exception
    {
        /// <summary>
        /// Constructs a DismountFailureException with a message
        /// </summary>
        /// <param name="message">the message to use as the exception message</param>
        public DismountFailureException(String message) : base()
        {
            failureMessage = message;
        }

        /// <summary>
        /// Used for the <seealso cref="DismountFailureException"/> retains a message for serialization
        /// </summary>
        /// <param name="info">the <seealso cref="SerializationInfo"/></param>
        /// <param name="context">the <seealso cref="StreamingContext"/></param>
        protected DismountFailureException(SerializationInfo info, StreamingContext context) : base(info, context)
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
