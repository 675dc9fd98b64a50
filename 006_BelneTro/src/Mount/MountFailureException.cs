/*
 * Exception that carries its own message text, keeps that text through runtime serialization under
 * the key "failureMessage", and returns it from Message in place of the base text when it is set.
 */
using System;
using System.Runtime.Serialization;

namespace BelneTro.Mount
{
    [Serializable()]
    class MountFailureException : Exception
    {
        private string failureMessage;

        public MountFailureException(string message)
        {
            failureMessage = message;
        }

        protected MountFailureException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            failureMessage = info.GetString("failureMessage");
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            // This key must match the one read back in the serialization constructor.
            info.AddValue("failureMessage", failureMessage);
        }

        public override string Message
        {
            get
            {
                if (failureMessage == null) return base.Message;
                return failureMessage;
            }
        }
    }
}
