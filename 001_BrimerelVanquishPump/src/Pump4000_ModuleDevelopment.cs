using System;
using System.Collections.Generic;
using Mivotor.Chromeleon;
using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.Symbols;
using Brimerel.Vanquish.Utils;


// Class provided to connect ModuleData with a Development Flowhandler.
namespace Brimerel.Vanquish.Pump
{
    /// <summary>
    /// Placeholder module with no device traffic. Connect, Disconnect and ReadyForInject always
    /// report success, so it never holds up the framework sequence.
    /// </summary>
    internal class Pump4000_ModuleDevelopment : IVanquish_Module
    {			
		//m_DriverInfo, m_CommLink, and m_DDKdevice are filled in in Init().
		private IDriverInfo m_DriverInfo;
		private IVanquish_CommunicationLink m_CommLink;
        private IDevice m_DDKDevice;

		private Queue<IVanquish_Property> m_parameterQueue;//list of parameters found in this device's symbol xml
		private Queue<IVanquish_Module> m_moduleQueue;//list of all submodules connected to this module in Build Process

		/// <summary>
		/// Both queues are created here, so ChildModules never returns null, even before Init.
		/// </summary>
		internal Pump4000_ModuleDevelopment()//constructor
		{
			m_parameterQueue = new Queue<IVanquish_Property>();
			m_moduleQueue = new Queue<IVanquish_Module>();
		}

        /// <summary>
        /// This method is where each flow module object should fetch references from Driver Info and set up
        /// acceptable initial values for all its member variables. 
        /// It will generally be called by the framework (MasterModule) - through the Init_Modules_Recursively method
        /// as one of the first steps of operation after the instrument object is initialized. 
        /// Note: Any reference to Device (DDK For Eg. Propert Setting) should not be done, here, 
        /// As the device is not available at this point of time.
        /// </summary>
        /// <param name="driver"> cached iinstance of the driver."</param>
        /// <param name="commLink">link to the Comm package that is needed to talk to the device.</param>
        ///<param name="owner"> cached instance of the Device that owns this Flowhandler Object.</param>
        public void Init( IDriverInfo driver, IVanquish_CommunicationLink commLink, IDevice owner )
        {
            // Only stores the references. The owner device must not be used until Connect.
            m_DriverInfo = driver;
			m_CommLink = commLink;
            m_DDKDevice = owner;
        }

        /// <summary>
        /// This method is for initializing the module that owns this object.
        /// It is guaranteed to be called after Init has been called and should be used to
        /// setup or initialize what is necessary for this module to be  connected to the
        /// instrument and to operate.
        /// Connect should not return until the module is ready, connected, and operational.
        /// 
        /// The following steps are recommended for the driver.Connect() sequence:
        ///       1) Poll the communication channel to make sure it is ready to use with respect to Usb communication.
        ///       1) Set the instrument state to reflect the module being ready and connected. 
        ///       2) Send necessary commands to the instrument to make it ready to use or preload necessary data.  
        /// 
        /// An example of the use of this function would be: 
        ///         a Connect method to verify instrument ability to respond and communicate properly, 
        ///         download parameters like flow/pressure setpoints and ranges etc.
        ///         switch channels to the state required when connect occurs.
        /// 
        /// </summary>
        /// <returns>true if successful.</returns>
        public bool Connect()
        {
            // Nothing has to be sent to the instrument, so connecting cannot fail.
            return true;
        }

        /// <summary>
        /// This function is called when Chromeleon doesn't need this device. A typical device driver would disconnect the TCP connection,
        /// stop communication, switch off the confirmation loop, etc.
        ///        
        /// If possible this function should return the module to a state that would allow the module to be turned off.
        /// NOTE: While it's recommended that the module be returned to an idle state, in the case of failure detectors it may
        /// be necessary to leave the module's lamp on and able to acquire data for baseline monitoring.
        /// </summary>
        /// <returns>true if successful.</returns>
        public bool Disconnect()
        {
            // There is no connection to close, so Disconnect always succeeds.
            return true;
        }

		/// <summary>
		/// The Vanquish Framework will call this method to find out if the device is ready to be injected.
		/// </summary>
		/// <returns>True if ready, false if not.</returns>
		public bool ReadyForInject() 
		{
			// Always ready, so this module never blocks an injection.
			return true;
		}

        /// <summary>
        /// This method is called by several places, and is used for troubleshooting.
        /// It is recommended that the modules name be returned.
        /// </summary>
        /// <returns>Module's name</returns>
        public  String ModuleName()
        {
            return "";
        }

		/// <summary>
		/// This property is used to retrieve the DDK Device that owns this Module.
		/// </summary>
        public IDevice DDKDevice
        {
            // This is null until Init has run.
            get { return m_DDKDevice; }
        }

		/// <summary>
		/// This method is called from the Vanquish_CommunicationLink when information about a
		/// parameter or status has changed.
		/// When sent from the instrument it is called when new information is available
		/// from the instrument.
		/// When called after a command has been sent to the instrument, this method indicates
		/// the response to the command.
		/// </summary>
		/// <param name="package">Data with the update.</param>
        public void OnStatusChange(VanquishCommPackage package) { }

		/// <summary>
		/// This method is called when Chromeleon loses a device's communication line, such as when
		/// the TCP connection is lost. The driver should stop communication and any high voltages
		/// on the device.
		/// It gets called even if a disconnect command has not been made.
		/// An example is that it is called when Chromeleon is exited.
		/// </summary>
		/// <param name="port">The IPort_User that has been revoked</param>
        public void OnRevoked(IPort_User port) { }

		
		/// <summary>
		/// This methodcall is used to build the list of modules that are attached to this module.
		/// child modules are expected to be hardware devices that are under the control of this module.
		/// i.e. products, or accessories.
		/// </summary>
        public IEnumerable<IVanquish_Module> ChildModules
        {
            // Returns the queue itself rather than a copy, so callers enumerate the live instance.
            get { return m_moduleQueue; }
        }
    }
}
