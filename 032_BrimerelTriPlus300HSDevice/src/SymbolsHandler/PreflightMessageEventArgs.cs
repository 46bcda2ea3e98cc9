using System;
using Mivotor.Chromeleon.Symbols;
using System.Globalization;

namespace Brimerel.TriPlus300HS.Device.SymbolsHandler
{
    /// <summary>
    /// Event arguments for the <see cref="ManualPreExecPreflightHandler.PreflightMessage"/> event.
    /// </summary>
    internal class PreflightMessageEventArgs : EventArgs
    {
        /// <summary>
        /// Creates an instance of the <see cref="PreflightMessageEventArgs"/> class.
        /// </summary>
        /// <param name="level"><see cref="Level"/></param>
        /// <param name="message"><see cref="Message"/></param>
        public PreflightMessageEventArgs(AuditLevel level, string message)
        {
            // Stored verbatim, so braces in the text are kept as written. A call with just a level
            // and a message resolves to this constructor rather than the params one.
            Level = level;
            Message = message;
        }

        /// <summary>
        /// Creates an instance of the <see cref="PreflightMessageEventArgs"/> class.
        /// </summary>
        /// <param name="level"><see cref="Level"/></param>
        /// <param name="message"><see cref="Message"/></param>
        /// <param name="args">Format arguments for the message</param>
        public PreflightMessageEventArgs(AuditLevel level, string message, params object[] args)
        {
            Level = level;
            // Uses CurrentCulture, unlike the handler's invariant formatting. A null message
            // throws ArgumentNullException. A placeholder index beyond the supplied arguments
            // throws FormatException.
            Message = string.Format(CultureInfo.CurrentCulture, message, args);
        }

        /// <summary>
        /// Gets the text of the message that describes the method audit event.
        /// </summary>
        public string Message
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the level associated with the method audit event.
        /// </summary>
        public AuditLevel Level
        {
            get;
            set;
        }


    }
}
