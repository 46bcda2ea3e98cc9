using System;
using System.Timers;
using System.Xml.Serialization;
using BrimerelFisher.Foundation.Acquisition;
using BrimerelFisher.Foundation.Enterprise.Client;
using Timer = System.Timers.Timer;

namespace BrimerelFisher.Foundation.VIExtension
{
    /// <summary>
    /// Error categories of the device control service component 
    /// </summary>
    enum VIExtensionErrorCategory
    {
        /// <summary>
        /// Exception upon acquisition service event notification
        /// </summary>
        [CustomizedDescription("Exception upon acquisition service event notification")]
        ExtensionServiceOnNotifiedAcquisitionServiceEvent = 10000,

        /// <summary>
        /// Exception executing acquisition service event thread proc
        /// </summary>
        [CustomizedDescription("Exception executing acquisition service event thread proc")]
        ExtensionServiceAcquisitionServiceEventThreadProc,

        /// <summary>
        /// Exception upon extension service construction
        /// </summary>
        [CustomizedDescription("Exception upon extension service construction")]
        VIExtensionServiceConstructor,

        /// <summary>
        /// Exception upon registration in VI extension service
        /// </summary>
        [CustomizedDescription("Exception upon registration in VI extension service")]
        VIExtensionServiceRegister,

        /// <summary>
        /// Exception upon device exists call in VI extension service
        /// </summary>
        [CustomizedDescription("Exception upon device exists call in VI extension service")]
        VIExtensionServiceDeviceExits,

        /// <summary>
        /// Exception upon GetExtensionList call in extension service
        /// </summary>
        [CustomizedDescription("Exception upon GetExtensionList call in extension service")]
        VIExtensionServiceGetExtensionList,

        /// <summary>
        /// Exception upon RaiseEvent call in extension service
        /// </summary>
        [CustomizedDescription("Exception upon RaiseEvent call in extension service")]
        VIExtensionServiceRaiseEvent,

        /// <summary>
        /// Exception upon performing service life detection
        /// </summary>
        [CustomizedDescription("Exception upon performing service life detection")]
        ViExtensionServiceIsStillAlive,

        /// <summary>
        /// Exception upon performing service client connection check
        /// </summary>
        [CustomizedDescription("Exception upon performing service client connection check")]
        ViExtensionServiceCheckClientConnection
    };
}
