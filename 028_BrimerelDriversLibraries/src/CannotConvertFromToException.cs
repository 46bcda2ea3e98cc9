using Brimerel.Drivers.Libraries.Resources;

namespace Brimerel.Drivers.Libraries
{
    /// <summary>
    /// This exception is raised when a conversion between 2 units is not possible.
    /// </summary>
    [System.Serializable]
    public class CannotConvertFromToException : DriverException
    {
        /// <summary>
        /// Creates a new instance of <see cref="CannotConvertFromToException"/> class.
        /// </summary>
        /// <param name="fromUnit">The unit the conversion starts from.</param>
        /// <param name="toUnit">The unit the conversion ends on.</param>
        public CannotConvertFromToException( string fromUnit, string toUnit )
            : base( ExceptionsResources.CannotConvertFromTo, fromUnit, toUnit )
        {
        }

        /// <summary>
        /// Creates a new instance of <see cref="CannotConvertFromToException"/> class.
        /// </summary>
        /// <param name="innerException">Inner exception.</param>
        /// <param name="fromUnit">The unit the conversion starts from.</param>
        /// <param name="toUnit">The unit the conversion ends on.</param>
        public CannotConvertFromToException( System.Exception innerException, string fromUnit, string toUnit )
            : base( innerException, ExceptionsResources.CannotConvertFromTo, fromUnit, toUnit )
        {
        }
    }
}
