/*
 * Exception carrying a JSON error payload for handler callers. The object constructor serializes
 * any value to JSON, and Message is that JSON as text rather than a base message.
 */
using Newtonsoft.Json.Linq;
using System;

namespace BrateVik.Mobile.Core.Handlers
{
    public class HandlerException : Exception
    {
        public HandlerException(JToken handlerError, Exception innerException = null) : base(null, innerException)
        {
            this.HandlerError = handlerError;
        }

        public HandlerException(object handlerError, Exception innerException = null) : base(null, innerException)
        {
            this.HandlerError = JToken.FromObject(handlerError);
        }

        public JToken HandlerError { get; private set; }

        public override string Message => HandlerError?.ToString();
    }
}
