using Brimerel.TriPlus300HS.Configuration;
using Mivotor.Chromeleon.Symbols;

namespace Brimerel.TriPlus300HS.Device.DeviceControl
{
    /// <summary>
    /// Used to log the configuration mismatch messages
    /// </summary>
    internal class ConfigurationMismatchMessage
    {
        #region Internal Properties

        /// <summary>
        /// Set only by the constructor; private setters keep these read-only outside the class.
        /// </summary>
        internal Brimerel.TriPlus300HS.Configuration.FeatureToCheck FeatureToCheck { get; private set; }
        internal AuditLevel AuditLevel { get; private set; }
        internal string Message { get; private set; }

        #endregion
                
        #region Constructor

        /// <summary>
        /// Sets the necessary data for the program.
        /// </summary>
        /// <param name="toCheck">
        /// FeatureToCheck
        /// </param>
        /// <param name="level">
        /// AuditLevel
        /// </param>
        /// <param name="localizedMessage">
        /// Message
        /// </param>
        internal ConfigurationMismatchMessage(Brimerel.TriPlus300HS.Configuration.FeatureToCheck toCheck, AuditLevel level, string localizedMessage)
        {
            // All three arguments are stored as given, with no null or range checks, and describe
            // one mismatch found in a configuration check.
            this.FeatureToCheck = toCheck;
            this.AuditLevel = level;
            this.Message = localizedMessage;
        }       

        #endregion
    }
}
