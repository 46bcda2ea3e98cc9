using Brimerel.Drivers.Libraries.Resources;

namespace Brimerel.Drivers.Libraries
{
    /// <summary>
    /// This exception is raised when trying to find a unit enumeration value that doesn't match the
    /// string representation.
    /// </summary>
    [System.Serializable]
    public class InvalidUnitStringException : DriverException
    {
        /// <summary>
        /// Creates a new instance of <see cref="InvalidUnitStringException"/> class.
        /// </summary>
        /// <param name="value">The failing string.</param>
        public InvalidUnitStringException( string value )
            : base( ExceptionsResources.InvalidUnitStringMessage, value )
        {
        }

        /// <summary>
        /// Creates a new instance of <see cref="InvalidUnitStringException"/> class.
        /// </summary>
        /// <param name="innerException">Inner exception.</param>
        /// <param name="value">The failing string.</param>
        public InvalidUnitStringException( System.Exception innerException, string value )
            : base( innerException, ExceptionsResources.InvalidUnitStringMessage, value )
        {
        }
    }
}
