using Brimerel.Drivers.Libraries.Resources;

namespace Brimerel.Drivers.Libraries
{
    /// <summary>
    /// Basic exception for all Drivers' exceptions.
    /// </summary>
    [System.Serializable]
    public class DriverException : System.Exception
    {
        /// <summary>
        /// Creates a new instance of <see cref="DriverException"/> class.
        /// </summary>
        /// <param name="message">The message of the exception.</param>
        /// <param name="args">Formatting parameters used by the message.</param>
        public DriverException( string message, params object[] args )
            : base( FormatMessage( message, args ) )
        {
        }

        /// <summary>
        /// Creates a new instance of <see cref="DriverException"/> class.
        /// </summary>
        /// <param name="innerException">Inner exception.</param>
        /// <param name="message">The message of the exception.</param>
        /// <param name="args">Formatting parameters used by the message.</param>
        public DriverException( System.Exception innerException, string message, params object[] args )
            : base( FormatMessage( message, args ), innerException )
        {
        }

        /// <summary>
        /// Formats with the current culture, so numbers in the arguments follow the user's locale.
        /// The message is always passed through string.Format, even with no arguments. Any literal
        /// brace in it must therefore be doubled, and a "{0}" with no argument throws
        /// FormatException.
        /// </summary>
        private static string FormatMessage( string message, params object[] args )
        {
            return string.Format( System.Globalization.CultureInfo.CurrentCulture, message, args );
        }
    }

    /// <summary>
    /// Exception raised when a formatting operation fail.
    /// </summary>
    [System.Serializable]
    public class FormattingException : DriverException
    {
        #region Constructors

        /// <summary>
        /// Creates a new instance of <see cref="FormattingException"/> class.
        /// </summary>
        /// <param name="value">The string we're trying to format.</param>
        public FormattingException( string value )
            : base( ExceptionsResources.FormattingException, value )
        {
        }

        /// <summary>
        /// Creates a new instance of <see cref="FormattingException"/> class.
        /// </summary>
        /// <param name="innerException">Inner exception.</param>
        /// <param name="value">The string we're trying to format.</param>
        public FormattingException( System.Exception innerException, string value )
            : base( innerException, ExceptionsResources.FormattingException, value )
        {
        }

        #endregion Constructors
    }
}
