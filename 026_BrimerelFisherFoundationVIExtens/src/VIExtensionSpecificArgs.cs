/*
 * Two event-argument types built on VIExtensionBaseArgs, which receives the event time and session
 * id. One adds the command signature of a request and the other the response object.
 */
using System;

namespace BrimerelFisher.Foundation.VIExtension
{
    public sealed class VIExtensionRequestArgs : VIExtensionBaseArgs
    {
        public VIExtensionRequestArgs(DateTime eventTime, Guid sessionId, CommandSignature command)
            : base(eventTime, sessionId)
        {
            Command = command;
        }

        public CommandSignature Command
        {
            get;
            set;
        }
    }

    public sealed class VIExtensionResponseArgs : VIExtensionBaseArgs
    {
        public VIExtensionResponseArgs(DateTime eventTime, Guid sessionId, object response)
            : base(eventTime, sessionId)
        {
            Response = response;
        }

        /// <summary>
        /// Typed as object, so receivers must cast it to the type they expect for the command.
        /// </summary>
        public object Response
        {
            get;
            set;
        }
    }
}
