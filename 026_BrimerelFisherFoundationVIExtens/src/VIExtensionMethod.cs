using System;
using System.ServiceModel;
using System.Xml.Serialization;
using BrimerelFisher.Foundation.Acquisition;
using BrimerelFisher.Foundation.Enterprise.Client;


namespace BrimerelFisher.Foundation.VIExtension
{
    /// <summary>
    /// Enumerates all VIExtension methods
    /// </summary>
    public enum VIExtensionMethod
    {
        /// <summary>
        /// Enum value for registration method (for health reporting)
        /// </summary>
        Register = 0,

        /// <summary>
        /// Enum value for RaiseEvent method (for health reporting)
        /// </summary>
        RaiseEvent,

        /// <summary>
        /// Enum value for DeviceExists method (for health reporting)
        /// </summary>
        DeviceExists,

        /// <summary>
        /// Enum value for GetExtensionList method (for health reporting)
        /// </summary>
        GetExtensionList,

        /// <summary>
        /// Enum value for Log method (for health reporting)
        /// </summary>
        Log
    }
}
