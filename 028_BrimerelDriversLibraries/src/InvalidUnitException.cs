using Brimerel.Drivers.Libraries.Resources;
using Brimerel.Drivers.Libraries.Units;

namespace Brimerel.Drivers.Libraries
{
    /// <summary>
    /// This exception is raised as soon as a wrong unit is passed in as a parameter.
    /// </summary>
    [System.Serializable]
    public class InvalidUnitException : DriverException
    {
        /// <summary>
        /// Creates a new instance of <see cref="InvalidUnitException"/> class.
        /// </summary>
        /// <param name="unit">The unit message of the exception.</param>
        public InvalidUnitException( Unit unit )
            : base( ExceptionsResources.InvalidUnitMessage, Tools.UnitToString( unit ) )
        {
        }

        /// <summary>
        /// Creates a new instance of <see cref="InvalidUnitException"/> class.
        /// </summary>
        /// <param name="innerException">Inner exception.</param>
        /// <param name="unit">The unit message of the exception.</param>
        public InvalidUnitException( System.Exception innerException, Unit unit )
            : base( innerException, ExceptionsResources.InvalidUnitMessage, Tools.UnitToString( unit ) )
        {
        }
    }
}
