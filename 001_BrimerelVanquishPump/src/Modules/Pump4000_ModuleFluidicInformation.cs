using System;
using System.Collections.Generic;
using Brimerel.Vanquish.Utils;
using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.Symbols;
using Mivotor.Common.Utilities.FluidicsAnalyzer;
using Brimerel.Vanquish.Pump.Properties;
using Brimerel.Vanquish.Pump.FluidicModel;

namespace Brimerel.Vanquish.Pump.Modules
{
    /// <summary>
    /// Pump4000 module for handling the fluidic information property and sending it to the device
    /// </summary>
    internal class Pump4000_ModuleFluidicInformation : IVanquish_Module
    {
        private List<IVanquish_Property> m_Properties = new List<IVanquish_Property>();
        private readonly int m_FlowIndex;
        private readonly bool m_IsSimulationMode;
        private readonly Data m_FluidicData;
        private IVanquishPump_DriverInfo m_DriverInfo;
        private IVanquish_CommunicationLink m_CommLink;
        private IDevice m_DDKDevice;
        private Boolean m_Connected = false;

        /// <summary>
        /// The constructor of the Pump4000_ModuleFluidicInformation module
        /// </summary>
        internal Pump4000_ModuleFluidicInformation(int flowIndex, bool isSimulationMode)
        {
            m_FlowIndex = flowIndex;
            m_IsSimulationMode = isSimulationMode;
            m_FluidicData = new Data();
        }

        #region IVanquish_Module Members


        /// <summary>
        /// The method gets called by the driver when it is initialized/started. It is the place to subscribe for system property changes. Note: when the Init function is called, the 'connected' method is called afterward, so the property value is already up to date on connect
        /// </summary>
        /// <param name="driver">The driver information.</param>
        /// <param name="commLink">The communication link.</param>
        /// <param name="owner">The owning device.</param>
        public void Init(IDriverInfo driver, IVanquish_CommunicationLink commLink, IDevice owner)
        {
            m_DriverInfo = driver as IVanquishPump_DriverInfo;
            m_CommLink = commLink;
            m_DDKDevice = owner;
            // The instrument id is taken from the lowest set bit of the map, and changes to
            // System.TotalFluidics arrive through OnFluidicsChanged.
            m_DriverInfo.PropertyObserverInstance.Subscribe(GetInstrumentIdFromMap(owner.InstrumentMap), "System", "TotalFluidics", new TimeSpan(0, 0, 10), OnFluidicsChanged);
            // Changes reported before Connect are only stored, because Connect builds and sends the
            // device list itself.
            m_Connected = false;
        }

        /// <summary>
        /// Returns the attached device.
        /// </summary>
        public IDevice DDKDevice
        {
            get
            {
                return m_DDKDevice;
            }
        }

        /// <summary>
        /// Return null, since the pump has no child modules to monitor
        /// </summary>
        public IEnumerable<IVanquish_Module> ChildModules
        {
            get { return null; }
        }

        /// <summary>
        /// The module name is just the device name and fluidic information
        /// </summary>
        public string ModuleName()
        {
            return m_DDKDevice.Name + " Fluidic Information";
        }

        /// <summary>
        /// The method gets called when connection is successful. Properties are ready to use afterward
        /// </summary>
        public bool Connect()
        {
            // The list is built before m_Connected is set, so only this call sends the data held
            // at connect time.
            BuildDeviceListFromFluidicData();
            m_Connected = true;
            return true;
        }

        /// <summary>
        /// The method gets called to disconnect. FW won't be able to communicate with the instrument after the disconnect
        /// </summary>
        public bool Disconnect()
        {
            m_Connected = false;
            return true;
        }

        /// <summary>
        /// Handler for new ComLink input
        /// </summary>
        /// <param name="package">The received package.</param>
        public void OnStatusChange(VanquishCommPackage package)
        {
            foreach (IVanquish_Property prop in m_Properties)
            {
                prop.UpdateParameter(package);
            }
        }

        /// <summary>
        /// Indicates, whether it is ok to start an injection depending on monitored modules.
        /// </summary>
        public bool ReadyForInject()
        {
            // This module never blocks an injection.
            return true;
        }

        /// <summary>
        /// This method is called by the driver when all locks are released.
        /// This can be an opportunity for clean-up operations.
        /// </summary>
        /// <param name="port">The port user.</param>
        public void OnRevoked(IPort_User port)
        {
        }

        #endregion

        /// <summary>
        /// Returns the instrument id from a map.
        /// </summary>
        /// <param name="instrumentMap">The instrument map.</param>
        private static InstrumentID GetInstrumentIdFromMap(long instrumentMap)
        {
            InstrumentID instrumentId = (InstrumentID)0;

            // Only the lowest 16 bits are checked, and the first set bit wins, so a map of 12
            // (bits 2 and 3) gives 4. If none of them is set, the result is 0.
            for (int i = 0; i < 16; i++)
            {
                long num = 1L << i;
                if ((instrumentMap & num) != 0)
                {
                    instrumentId = (InstrumentID)num;
                    break;
                }
            }

            return instrumentId;
        }

        /// <summary>
        /// Returns the device path
        /// </summary>
        private static string GetPath(ISymbol device)
        {
            // Builds a dotted path from the root owner down, such as "Root.Child.Device".
            if (device.Owner == null)
                return device.Name;
            else
                return GetPath(device.Owner) + "." + device.Name;
        }


        /// <summary>
        /// Get the fluidic xml from the system and parse it
        /// </summary>
        private void OnFluidicsChanged(PropertyValueChangedEventArgs args)
        {
            if (!args.Found)
                return;

            try
            {
                // After a parse failure the exception is logged and, once connected, the device list
                // is still rebuilt from m_FluidicData below.
                m_FluidicData.DescriptionXml = args.Value;
            }
            catch (FluidicsAnalyzerException e)
            {
                m_DriverInfo.DumpWithSource("FluidicInformation", "Exception while parsing the fluidic description.");
                m_DriverInfo.DumpException("FluidicInformation", e.InnerException);
            }
            if (m_Connected)
                BuildDeviceListFromFluidicData();
        }

        /// <summary>
        /// Process the fluidic information and send a device list to the device (or return a message to chromeleon, if this is	not supported by the FW version in the pump)
        /// </summary>
        private void BuildDeviceListFromFluidicData()
        {
            // In simulation the firmware check is skipped and the lists are written to the audit
            // trail instead of being sent.
            if (!m_IsSimulationMode && !FirmWareSupportsDeviceList())
            {
                // Unsupported firmware gets an error message and no commands are sent.
                m_DDKDevice.AuditMessage(AuditLevel.Error, Properties.Resources.Message_DeviceListNotSupported);
                return;
            }

            DeviceListBuilder builder = new DeviceListBuilder(m_FluidicData, GetPath(m_DDKDevice));
            IEnumerable<string> devLists = builder.GetList();

            foreach (string s in devLists)
            {
                if (m_IsSimulationMode)
                {
                    m_DDKDevice.AuditMessage(AuditLevel.Error, "Send Fluidic Information: " + s);
                }
                else
                {
                    // Each list goes out as its own command, such as "Flow1.DeviceList=..." for
                    // flow index 1.
                    VanquishCommPackage pkg = new VanquishCommPackage("Flow" + m_FlowIndex + ".DeviceList=" + s, OnSendDeviceListCallback);
                    m_CommLink.TaskSend(pkg);
                }
            }
        }

        public void OnSendDeviceListCallback(VanquishCommPackage cmd)
        {
            // Only communication errors are parsed and reported. Other results are ignored.
            if (cmd.Result == ECommunicationResults.CommError)
            {
                ParseErrorMessage.ParseAndWriteMessage(m_CommLink, cmd.Response);
            }
        }

        /// <summary>
        /// Checks if the firmware supports device lists
        /// </summary>
        public bool FirmWareSupportsDeviceList()
        {
            IVanquishPump_DriverInfo driver = m_DriverInfo;

            if (driver != null)
            {
                try
                {
                    // Version compares each component as a number, so 1.70.0 passes and 1.69.9
                    // fails.
                    Version refFirmwareVersion = new Version("1.69.14");
                    // A firmware string that Version cannot parse throws. It is logged below and
                    // counts as unsupported, as does a missing driver info.
                    Version currentpumpfirmwareVersion = new Version(driver.Main.FirmwareVersionModule);
                    if (currentpumpfirmwareVersion >= refFirmwareVersion)
                    {
                        return true;
                    }
                }
                catch (Exception firmwareCheckException)
                {
                    m_DriverInfo.DumpException("FluidicInformation", firmwareCheckException);
                }
            }

            return false;
        }
    }
}
