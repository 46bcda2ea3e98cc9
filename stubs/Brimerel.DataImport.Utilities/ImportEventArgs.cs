// Stand-in for the maker's data import utilities: an event an importer raises (an error with its message).
using System;

namespace Brimerel.DataImport.Utilities
{
    public class ImportEventArgs : EventArgs
    {
        private ImportEventArgs(string message, Exception exception)
        {
            Message = message;
            Exception = exception;
        }

        public string Message { get; private set; }
        /// <summary>The exception behind an ErrorOccurred event, else null.</summary>
        public Exception Exception { get; private set; }

        public static ImportEventArgs GeneralError(string message)
        {
            return new ImportEventArgs(message, null);
        }

        public static ImportEventArgs ErrorOccurred(Exception exception)
        {
            return new ImportEventArgs(exception.Message, exception);
        }
    }
}
