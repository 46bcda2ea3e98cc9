using System;
using System.Globalization;
using System.Xml;

namespace Mivotor.Pump4000Utils
{
    /// <summary>
    /// Helper-Class for Parsing a XML-Configuration string (eg for a driver)
    /// </summary>
    public class ConfigurationParser
    {
        /// <summary>
        /// The document is loaded once in the constructor and is changed afterwards only by
        /// GetPurgePortNode, which adds an element. All lookups are XPath paths under
        /// Configuration/Driver, with names placed inside double quotes, so a name that contains a
        /// double quote makes the expression invalid.
        /// </summary>
        private XmlDocument m_xmlDoc;

        /// <summary>
        /// Default-Ctor
        /// </summary>
        public ConfigurationParser(string configuration)
        {
            m_xmlDoc = new XmlDocument();
            // Malformed XML throws XmlException here, so an instance never exists without a loaded
            // document.
            m_xmlDoc.LoadXml(configuration);         
        }

        /// <summary>
        /// Get a specific parameter for a device
        /// </summary>
        /// <param name="desiredDevice">Name of the connected device</param>
        /// <returns>name</returns>
        public string GetDeviceName(string desiredDevice)
        {
            // The device name with spaces turned into underscores is only the fallback, used when
            // the device has no "Device Name" parameter. For example, "Main Pump" gives
            // "Main_Pump".
            string requestedDevice = desiredDevice.Replace(' ', '_');
            return DeviceParameter(desiredDevice, "Device Name", requestedDevice);
        }

        /// <summary>
        /// Get the instrument map of a device
        /// </summary>
        /// <param name="desiredDevice">Name of the connected device</param>
        /// <returns>Instrument IDs</returns>
        public long GetDeviceInstrumentMap(string desiredDevice)
        {
            long instrumentMap = 0;

            string requestedDevice = desiredDevice.Replace(' ', '_');
            // A missing or empty "Instruments" parameter falls back to the driver-wide map. Text
            // that does not parse as Int64 leaves the result at 0 and does not fall back.
            string strMap = DeviceParameter(desiredDevice, "Instruments", string.Empty);

            if (!string.IsNullOrEmpty(strMap))
            {
                try
                {
                    instrumentMap = Convert.ToInt64(strMap);
                }
                catch { }
            }
            else
            {
                instrumentMap = GetDriverInstrumentMap();
            }

            return instrumentMap;
        }

        /// <summary>
        /// Get the Default Instrument Map of the current driver
        /// </summary>
        /// <returns>Instrument IDs</returns>
        public long GetDriverInstrumentMap()
        {
            long instrumentMap = 0;

            // The map is read from the "timebase" attribute of the Driver element. A missing
            // element, a missing attribute or non-numeric text all give 0.
            XmlNode driverNode = m_xmlDoc.SelectSingleNode("Configuration/Driver");
            if (driverNode != null)
            {
                XmlAttribute timebase = driverNode.Attributes.GetNamedItem("timebase") as XmlAttribute;
                if (timebase != null)
                {
                    try
                    {
                        instrumentMap = Convert.ToInt64(timebase.InnerText);
                    }
                    catch { }
                }
            }

            return instrumentMap;
        }

        /// <summary>
        /// Checks if Debug mode should be activated
        /// </summary>
        /// <returns>True if debug mode is activated</returns>
        public bool IsDebugMode
        { 
            // bool.Parse accepts only "true" or "false" (any case, surrounding white space
            // allowed). It throws FormatException on anything else, including an empty parameter.
            get { return bool.Parse(DriverParameter("Debug Mode", "false")); }
        }

        /// <summary>
        /// Gets the filename/path for debug information
        /// </summary>
        public string DebugFileName 
        { 
            get { return DriverParameter("Debug File", ""); } 
        }

        /// <summary>
        /// Checks if additional Debug Info should be logged
        /// </summary>
        /// <returns>True if additional debug information should be logged</returns>
        public bool ActivatePumpView
        {
            get { return DriverParameter("Additional Debug Info", "true").CompareTo("true") == 0; }
        }

        /// <summary>
        /// Checks if the demomode should be activated
        /// </summary>
        public bool IsDemoMode
        {
            get 
            {
                // Demo mode is on when the flag says so or when no USB address is configured, so a
                // configuration without a Communication "Address" parameter always runs in demo
                // mode. Flag text other than true or false throws.
                var demoMode = bool.Parse(DriverParameter("Demo Mode", "false"));
                bool noAddressSpecified = true;

                if (!demoMode)
                {
                    noAddressSpecified = string.IsNullOrEmpty(USBAddress);
                }

                return demoMode || noAddressSpecified;
            }
        }

        /// <summary>
        /// Checks if it's the system provided default config
        /// </summary>
        public bool IsDefaultConfiguration
        {
            get { return bool.Parse(DriverParameter("Default Config", "false")); }
        }

        /// <summary>
        /// Gets the USB-Address
        /// </summary>
        /// <returns>USB-Address</returns>
        public string USBAddress
        {
            get { return CommunicationParameter("Address", ""); }
        }

        /// <summary>
        /// Gets the XML-Content of the loaded Configuration Information
        /// </summary>
        public string XML
        {
            get { return m_xmlDoc.InnerXml; }
        }

        #region general parsing functions

        /// <summary>
        /// Get a specific parameter from the Driver Node
        /// </summary>
        /// <param name="desiredParameter">name of the desired parameter</param>
        /// <param name="defaultValue">default value if parameter not present</param>
        /// <returns>value</returns>
        public string DriverParameter(string desiredParameter, string defaultValue)
        {
            // An empty node name makes ConfigurationParameter look directly under
            // Configuration/Driver.
            return ConfigurationParameter("", desiredParameter, defaultValue);
        }

        /// <summary>
        /// Get a Flag
        /// </summary>
        /// <param name="desiredNode">node</param>
        /// <param name="desiredParameter">parameter</param>
        /// <param name="defaultValue">default</param>
        /// <returns>value</returns>
        public bool DriverFlag(string desiredNode, string desiredParameter, bool defaultValue)
        {
            bool returnVal;

            // A missing parameter and unparseable text both yield defaultValue.
            // defaultValue.ToString() gives "True" or "False", which bool.Parse reads back.
            string returnString = ConfigurationParameter(desiredNode, desiredParameter, defaultValue.ToString());

            try
            {
                returnVal = bool.Parse(returnString);
            }
            catch (Exception)
            {
                returnVal = defaultValue;
            }

            return returnVal;
        }

        /// <summary>
        /// Gets the configuration version
        /// </summary>
        /// <returns>Version as integer</returns>
        public int DriverConfigurationVersion()
        {
            // Gives 0 when there is no driver-level "Version" parameter, when it is duplicated, or
            // when it is not an invariant-culture integer.
            return IntConfigurationParameter("", "Version", 0);
        }
        #endregion

        #region device parsing function

        /// <summary>
        /// Get a specific parameter for a device
        /// </summary>
        /// <param name="desiredDevice">Name of the connected device</param>
        /// <param name="desiredParameter">name of the parameter to be accessed</param>
        /// <param name="defaultValue">Default if parameter is not present</param>
        /// <returns>value</returns>
        public string DeviceParameter(string desiredDevice, string desiredParameter, string defaultValue)
        {
            // The lookup resolves to
            // Configuration/Driver/Device[@name="..."]/Parameter[@name="..."].
            string node = "Device[@name=\"" + desiredDevice + "\"]";
            return ConfigurationParameter(node, desiredParameter, defaultValue);
        }

        /// <summary>
        /// Get a specific attribute for a device node
        /// </summary>
        /// <param name="deviceName">Name of the connected device</param>
        /// <param name="attributeName">name of the attribute to be accessed</param>
        /// <returns>value</returns>
        public string DeviceAttribute(string deviceName, string attributeName)
        {
            // Returns null both when no matching Device element exists under Channels and when
            // that element lacks the attribute. Callers cannot tell the two cases apart.
            string node = "Configuration/Driver/Channels/Device[@name=\"" + deviceName + "\"]";
            XmlNode channelNode = m_xmlDoc.SelectSingleNode(node);

            if (channelNode == null)
            {
                return null;
            }

            XmlAttribute attribute = (XmlAttribute)channelNode.Attributes.GetNamedItem(attributeName);

            if (attribute != null)
            {
                return attribute.Value;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Get a integer value for a device
        /// </summary>
        /// <param name="desiredDevice">Name of the connected device</param>
        /// <param name="desiredParameter">name of the parameter to be accessed</param>
        /// <param name="defaultValue">Default if parameter is not present</param>
        /// <returns>value</returns>
        public int IntDeviceParameter(string desiredDevice, string desiredParameter, int defaultValue)
        {
            int returnVal;

            // Convert.ToInt32 reads the text with the current culture. Missing, duplicated or
            // non-integer parameters all give defaultValue.
            string returnString = DeviceParameter(desiredDevice, desiredParameter, defaultValue.ToString());

            try
            {
                returnVal = Convert.ToInt32(returnString);
            }
            catch (Exception)
            {
                returnVal = defaultValue;
            }

            return returnVal;
        }

        /// <summary>
        /// Get a double value for a device
        /// </summary>
        /// <param name="desiredDevice">Name of the connected device</param>
        /// <param name="desiredParameter">name of the parameter to be accessed</param>
        /// <param name="defaultValue">Default if parameter is not present</param>
        /// <returns>value</returns>
        /// <summary>
        /// Gets an integer device parameter not below minValue (minValue where the parameter is missing or lower)
        /// </summary>
        public int IntDeviceParameter(string desiredDevice, string desiredParameter, int? defaultValue = null, int minValue = int.MinValue)
        {
            return Math.Max(minValue, IntDeviceParameter(desiredDevice, desiredParameter, defaultValue ?? minValue));
        }

        public double DoubleDeviceParameter(string desiredDevice, string desiredParameter, double defaultValue)
        {
            double returnVal;

            // Both the default's text form and the parse use the invariant culture, so "0.5" reads
            // as one half whatever the system culture.
            string returnString = DeviceParameter(desiredDevice, desiredParameter, defaultValue.ToString(CultureInfo.InvariantCulture));

            try
            {
                returnVal = Convert.ToDouble(returnString, CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                returnVal = defaultValue;
            }

            return returnVal;
        }

        public System.Xml.XmlNode SolventNumberNode(string desiredDevice)
        {
            // The first match wins if several devices share the name. Returns null when the device
            // or its Solvents/Number element is missing.
            string node = "Configuration/Driver/Device[@name=\"" + desiredDevice + "\"]" + "/Solvents/Number";
            return m_xmlDoc.SelectSingleNode(node);
        }

        /// <summary>
        /// Test if pump contains nano flow specific channels.
        /// </summary>
        /// <param name="deviceName">The device</param>
        /// <returns>true, if pump is a nano flow pump</returns>
        public bool IsNanoFlowDevice(string deviceName)
        {
            var mode = DeviceAttribute(deviceName, "nano");

            if (string.IsNullOrEmpty(mode))
            {
                return false;
            }

            bool valid;
            try
            {
                valid = Convert.ToBoolean(mode);
            }
            catch
            {
                valid = false;
            }

            return valid;
        }

        /// <summary>
        /// Gets the number of available  solvents
        /// </summary>
        /// <param name="desiredDevice">Name of the connected pump</param>
        /// <returns>number of solvents</returns>
        public int NumberOfSolvents(string desiredDevice)
        {
            // There is no default here. A missing Number element throws NullReferenceException,
            // and text that is not an integer throws FormatException.
            return System.Convert.ToInt32(SolventNumberNode(desiredDevice).InnerText);
        }

        /// <summary>
        /// Gets the number of available channels for a specific device type
        /// </summary>
        /// <param name="deviceType">Type of the device</param>
        /// <returns>Number of available channels</returns>
        public int NumberOfChannels(string deviceType)
        {
            // Counts channels whose supportedtype equals deviceType exactly, plus those equal to
            // deviceType followed by "SERVICE". For example, "NCP_32" also counts the
            // "NCP_32SERVICE" channels.
            XmlNodeList channelNodeList = GetChannelNodeList(deviceType);
            XmlNodeList serviceNodeList = GetChannelNodeList(deviceType + "SERVICE");

            int cnt = 0;

            if (channelNodeList != null)
            {
                cnt += channelNodeList.Count;
            }

            if (serviceNodeList != null)
            {
                cnt += serviceNodeList.Count;
            }

            return cnt;
        }

        /// <summary>
        /// Gets the number of available debug channels for the device type
        /// </summary>
        public int NumberOfDebugChannels
        {
            get
            {
                // Sums six exact supportedtype values. Each comparison is exact and the values all
                // differ, so no channel is counted twice.
                XmlNodeList channelNodeList = GetChannelNodeList("DEBUG");
                XmlNodeList ovenNodeList = GetChannelNodeList("OVEN");
                XmlNodeList serviceNodeList = GetChannelNodeList("SERVICE");
                XmlNodeList ncs_35serviceNodeList = GetChannelNodeList("NCS_35SERVICE");
                XmlNodeList ncp_32serviceNodeList = GetChannelNodeList("NCP_32SERVICE");
                XmlNodeList proflowNodeList = GetChannelNodeList("PROFLOW");

                int cnt = 0;

                if (channelNodeList != null)
                {
                    cnt += channelNodeList.Count;
                }

                if (ovenNodeList != null)
                {
                    cnt += ovenNodeList.Count;
                }

                if (serviceNodeList != null)
                {
                    cnt += serviceNodeList.Count;
                }

                if (ncs_35serviceNodeList != null)
                {
                    cnt += ncs_35serviceNodeList.Count;
                }

                if (ncp_32serviceNodeList != null)
                {
                    cnt += ncp_32serviceNodeList.Count;
                }

                if (proflowNodeList != null)
                {
                    cnt += proflowNodeList.Count;
                }

                return cnt;
            }
        }

        /// <summary>
        /// Gets the degasser type
        /// </summary>
        public Pump4000_DegasserTypes DegasserType
        {
            get
            {
               // Enum.Parse is case-sensitive and also accepts a numeric string, returning that
               // value even if it is not a named member: "7" gives (Pump4000_DegasserTypes)7. Only
               // text that is neither a member name nor a number ends up as None.
               string degasser = DeviceParameter("MainDevice", "Degasser", "None");

               try
               {
                   return (Pump4000_DegasserTypes)Enum.Parse(typeof(Pump4000_DegasserTypes), degasser);
               }
               catch { }

               return Pump4000_DegasserTypes.None;
            }
        }

        /// <summary>
        /// Gets the driver type
        /// </summary>
        public Pump4000_DriverTypes PumpDriverType
        {
            get
            {
                // Only the first dash is removed, so "HPG-3200BX" matches the member HPG3200BX. A
                // second dash survives, Enum.Parse fails and the result is Unknown.
                string driverType = DeviceParameter("MainDevice", "Type", "Unknown");

                int dashIndex = driverType.IndexOf('-');
                if (dashIndex >= 0)
                {
                    driverType = driverType.Remove(dashIndex, 1);
                }

                try
                {
                    return (Pump4000_DriverTypes)Enum.Parse(typeof(Pump4000_DriverTypes), driverType);
                }
                catch { }

                return Pump4000_DriverTypes.Unknown;
            }
        }

        /// <summary>
        /// Gets the driver subtype
        /// </summary>
        public Pump4000_ModelIDs PumpSubType
        {
            get
            {
                // Uses the same dash handling as PumpDriverType: "LPG-3400BM" parses as LPG3400BM,
                // and any unparseable text gives Unknown.
                string driverSubType = DeviceParameter("MainDevice", "Subtype", "Unknown");

                int dashIndex = driverSubType.IndexOf('-');
                if (dashIndex >= 0)
                {
                    driverSubType = driverSubType.Remove(dashIndex, 1);
                }                

                try
                {
                    return (Pump4000_ModelIDs)Enum.Parse(typeof(Pump4000_ModelIDs), driverSubType);
                }
                catch { }

                return Pump4000_ModelIDs.Unknown;
            }
        }

        /// <summary>
        /// Is curve support available?
        /// </summary>
        /// <param name="desiredDevice">Pump</param>
        /// <returns>true/false</returns>
        public bool HasCurve(string desiredDevice)
        {
            // Only the integer 1 enables curves. A missing or non-integer parameter reads as 0.
            return IntDeviceParameter(desiredDevice, "HasCurve", 0) == 1;
        }

        /// <summary>
        /// Gets the maximum purge flow
        /// </summary>
        /// <param name="desiredDevice">Pump</param>
        /// <returns>maximum purge flow</returns>
        public double MaxPurge(string desiredDevice)
        {
            // 5.0 is used when the device has no single "MaxPurgeFlow" parameter or when its text
            // is not an invariant-culture number.
            return DoubleDeviceParameter(desiredDevice, "MaxPurgeFlow", 5.0);
        }

        /// <summary>
        /// OAS Sync enabled?
        /// </summary>
        /// <param name="desiredDevice">Pump</param>
        /// <returns>true/false</returns>
        public bool SyncWithOASSampler(string desiredDevice)
        {
            // bool.Parse throws FormatException on any text other than true or false.
            return bool.Parse(DeviceParameter(desiredDevice, "OASStrokeSync", "false"));
        }

        /// <summary>
        /// is the corona support enabled?
        /// </summary>
        /// <param name="desiredDevice">Pump</param>
        /// <returns>true/false</returns>
        public bool CoronaSupportEnabled(string desiredDevice)
        {
            // Defaults to enabled when the parameter is absent. Any text other than true or false
            // throws.
            return bool.Parse(DeviceParameter(desiredDevice, "CoronaStopFlow", "true"));
        }

        /// <summary>
        ///  Is the pump configuration version greater than 0 and stores pump link information like analog range, unit and inverse
        /// </summary>
        /// <returns>Flag indicating if the pump link information is stored in the config</returns>
        public bool CfgVersionWithExplicitPumpLinkInfo
        {
            get
            {
                // Only the presence of "CoronaStopFlow" on the device named "Pump" or "Pump1"
                // matters, not its value. A parameter whose text is empty counts as absent.
                bool isPumpConfig = false;

                // Valid for new pump configurations only
                isPumpConfig = isPumpConfig || DeviceParameter("Pump", "CoronaStopFlow", string.Empty) != string.Empty;
                isPumpConfig = isPumpConfig || DeviceParameter("Pump1", "CoronaStopFlow", string.Empty) != string.Empty;

                return isPumpConfig;
            }
        }

        /// <summary>
        /// What is the current flow mode of a HPG3200BX
        /// </summary>
        public bool IsInDoubleFlowMode
        {
            get
            {
                // Other driver types never report double flow mode.
                if (PumpDriverType != Pump4000_DriverTypes.HPG3200BX) return false;

                // Both limits default to 50.0, so when neither is configured they are equal and
                // the result is false. Double mode needs RangeMaximum strictly below Maximum:
                // RangeMaximum 25 with Maximum 50 gives true. The device named "Pump" is always
                // the one read.
                double rangeMax = DoubleLimitParameter("Pump", "Flow", "RangeMaximum", 50.0);
                double channelMax = DoubleLimitParameter("Pump", "Flow", "Maximum", 50.0);

                return rangeMax < channelMax;
            }
        }

        /// <summary>
        /// Gets the Name of a Solvent
        /// </summary>
        /// <param name="desiredDevice">The device</param>
        /// <param name="solventIdx">Solvent Index</param>
        /// <returns>Empty string if entry not existant</returns>
        public string SolventName(string desiredDevice, int solventIdx)
        {
            // Index 0 maps to 'A' (code 65), so 0 reads Solvents/A and 2 reads Solvents/C. The
            // element is named by this letter, not by a name attribute, and a missing one gives an
            // empty string rather than null.
            char key = (char)(solventIdx + 65);
            string node = string.Format("Configuration/Driver/Device[@name=\"" + desiredDevice + "\"]/Solvents/{0:c}", key);
            XmlNode solventNode = m_xmlDoc.SelectSingleNode(node);

            if (solventNode == null)
            {
                return string.Empty;
            }

            return solventNode.InnerText;
        }

        /// <summary>
        /// Get the Limit for a device
        /// </summary>
        /// <param name="desiredDevice">Name of the connected device</param>
        /// <param name="limitModule">Name of the "module" to be accessed</param>
        /// <param name="paramName">Name of the parameter to be accessed</param>
        /// <returns></returns>
        public string LimitParameter(string desiredDevice, string limitModule, string paramName, string defaultValue)
        {
            // Limits are element names, not Parameter[@name] entries: module "Flow" with parameter
            // "Maximum" reads Limits/Flow/Maximum. Zero or several matches return defaultValue.
            string node = "Configuration/Driver/Device[@name=\"" + desiredDevice + "\"]/Limits/" + limitModule + "/" + paramName;
            XmlNodeList paramList = m_xmlDoc.SelectNodes(node);
            if (paramList.Count != 1)
            {
                return defaultValue;
            }

            return paramList.Item(0).InnerText;
        }

        /// <summary>
        /// Get a integer value for a device
        /// </summary>
        /// <param name="desiredDevice">Name of the connected device</param>
        /// <param name="limitModule">Name of the "module" to be accessed</param>
        /// <param name="paramName">Name of the parameter to be accessed</param>
        /// <param name="defaultValue">Default if parameter is not present</param>
        /// <returns></returns>
        public int IntLimitParameter(string desiredDevice, string limitModule, string paramName, int defaultValue)
        {
            string retString = LimitParameter(desiredDevice, limitModule, paramName, defaultValue.ToString());
            int retValue = defaultValue;

            try
            {
                // Parsed with the invariant culture. Unparseable text keeps defaultValue.
                retValue = int.Parse(retString, CultureInfo.InvariantCulture);
            }
            catch { }
            return retValue;
        }

        /// <summary>
        /// Get a double value for a device
        /// </summary>
        /// <param name="desiredDevice">Name of the connected device</param>
        /// <param name="limitModule">Name of the "module" to be accessed</param>
        /// <param name="paramName">Name of the parameter to be accessed</param>
        /// <param name="defaultValue">Default if parameter is not present</param>
        /// <returns></returns>
        public double DoubleLimitParameter(string desiredDevice, string limitModule, string paramName, double defaultValue)
        {
            string retString = LimitParameter(desiredDevice, limitModule, paramName, defaultValue.ToString(CultureInfo.InvariantCulture));
            double retValue = defaultValue;

            try
            {
                retValue = double.Parse(retString, CultureInfo.InvariantCulture);
            }
            catch { }
            return retValue;
        }


        #endregion

        #region channel parsing functions
        /// <summary>
        /// Gets the channel parameter from the stored configuration data
        /// </summary>
        /// <param name="channelName">name of the channel</param>
        /// <param name="desiredParameter">desired parameter</param>
        /// <param name="defaultValue">default value, if parameter is not present</param>
        /// <returns>parameter value</returns>
        public string ChannelParameter(string channelName, string desiredParameter, string defaultValue)
        {
            // The lookup resolves to
            // Configuration/Driver/Channels/Channel[@name="..."]/Parameter[@name="..."].
            string node = "Channels/Channel[@name=\"" + channelName + "\"]";
            return ConfigurationParameter(node, desiredParameter, defaultValue);
        }

        /// <summary>
        /// Get a integer value for a channel
        /// </summary>
        /// <param name="channelName">Name of the connected channel</param>
        /// <param name="desiredParameter">name of the parameter to be accessed</param>
        /// <param name="defaultValue">Default if parameter is not present</param>
        /// <returns>value</returns>
        public int IntChannelParameter(string channelName, string desiredParameter, int defaultValue)
        {
            int returnVal;

            string returnString = ChannelParameter(channelName, desiredParameter, defaultValue.ToString());

            try
            {
                returnVal = Convert.ToInt32(returnString);
            }
            catch (Exception)
            {
                returnVal = defaultValue;
            }

            return returnVal;
        }

        /// <summary>
        /// Get a double value for a channel
        /// </summary>
        /// <param name="channelName">Name of the connected channel</param>
        /// <param name="desiredParameter">name of the parameter to be accessed</param>
        /// <param name="defaultValue">Default if parameter is not present</param>
        /// <returns>value</returns>
        public double DoubleChannelParameter(string channelName, string desiredParameter, double defaultValue)
        {
            double returnVal;

            // Unlike DoubleDeviceParameter, the default is formatted and the text parsed with the
            // current culture. The decimal separator in the configuration must therefore match the
            // culture the driver runs under.
            string returnString = ChannelParameter(channelName, desiredParameter, defaultValue.ToString());

            try
            {
                returnVal = Convert.ToDouble(returnString);
            }
            catch (Exception)
            {
                returnVal = defaultValue;
            }

            return returnVal;
        }

        /// <summary>
        /// Gets a flag if channel is enabled
        /// </summary>
        /// <param name="channelName">name of the channel</param>
        /// <returns>true if enabled</returns>
        public bool ChannelEnabled(string channelName)
        {
            // An absent parameter reads as false. Text other than true or false throws.
            return bool.Parse(ChannelParameter(channelName, "Enabled", "false"));
        }

        /// <summary>
        /// Gets the unit for this channel
        /// </summary>
        /// <param name="channelName">name of the channel</param>
        /// <param name="defaultValue">channel is not present</param>
        /// <returns>Unit name</returns>
        public string ChannelUnit(string channelName, string defaultValue)
        {
            return ChannelParameter(channelName, "Unit", defaultValue);
        }

        /// <summary>
        /// Gets the name for this Channel
        /// </summary>
        /// <param name="channelName">name of the channel</param>
        /// <returns>Name</returns>
        public string ChannelName(string channelName)
        {
            // Without a "Name" parameter, the channel's own key is used as its display name.
            return ChannelParameter(channelName, "Name", channelName);
        }

        /// <summary>
        /// Gets the ID for attached flow
        /// </summary>
        /// <param name="channelName">Name of the channel</param>
        /// <returns>Channel ID for Attached Flow to the pressure channel</returns>
        public string ChannelAttachedChannelID(string channelName)
        {
            return ChannelAttribute(channelName, "channelid");
        }

        /// <summary>
        /// Gets the Acquisition Command for a Channel
        /// </summary>
        /// <param name="channelName">Name of the channel</param>
        /// <returns>Acquistion Command</returns>
        public string ChannelAcqCommand(string channelName)
        {
            string acqCommand = ChannelAttribute(channelName, "acqCommand");
            // A missing attribute and an empty one both fall back to "PressAcq".
            return !String.IsNullOrEmpty(acqCommand) ? acqCommand : "PressAcq";
        }

        /// <summary>
        /// Gets the Filter Factor for attached flow
        /// </summary>
        /// <param name="channelName">Name of the channel</param>
        /// <returns>Filter Factor for Attached Flow to the pressure channel</returns>
        public double ChannelAttachedFilterFactor(string channelName)
        {
            // 0.22 is used when the attribute is missing, empty, or not an invariant-culture
            // number.
            string filterFactor = ChannelAttribute(channelName, "filterfactor");
            if (!String.IsNullOrEmpty(filterFactor))
            {
                try
                {
                    return double.Parse(filterFactor, CultureInfo.InvariantCulture);
                }
                catch { return 0.22; }
            }
            else return 0.22;
        }

        /// <summary>
        /// Gets the internal name for attached flow
        /// </summary>
        /// <param name="channelName">Name of the channel</param>
        /// <returns>Internal Name for Attached Flow to the pressure channel</returns>
        public string ChannelAttachedFlowInternalName(string channelName)
        {
            return ChannelAttribute(channelName, "internallink");
        }

        /// <summary>
        /// Gets the unit id of the attached flow
        /// </summary>
        /// <param name="channelName">Name of the channel</param>
        /// <returns>Unit ID for Attached Flow to the pressure channel</returns>
        public int ChannelAttachedFlowUnit(string channelName)
        {
            // Only the exact text "1" yields 1. Every other value, including "2", yields 0.
            string unitNr = ChannelAttribute(channelName, "attachedTo");

            if (!String.IsNullOrEmpty(unitNr))
            {
                if (unitNr.CompareTo("1") == 0)
                    return 1;
                else
                    return 0;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Gets an attribute for a channel
        /// </summary>
        /// <param name="channelName">Nam of the channel</param>
        /// <param name="attributeName">Name of the desired attribute</param>
        /// <returns>The content of the attribute</returns>
        public string ChannelAttribute(string channelName, string attributeName)
        {
            // Takes the first Channel with this name in document order, whereas
            // ConfigurationParameter returns the default when a Parameter is duplicated. Returns
            // null for a missing channel or attribute.
            string node = "Configuration/Driver/Channels/Channel[@name=\"" + channelName + "\"]";
            XmlNode channelNode = m_xmlDoc.SelectSingleNode(node);

            if (channelNode == null)
            {
                return null;
            }

            XmlAttribute attribute = (XmlAttribute)channelNode.Attributes.GetNamedItem(attributeName);

            if (attribute != null)
            {
                return attribute.Value;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the value of the hidden attribute
        /// </summary>
        /// <param name="channelName">The Name of the channel</param>
        /// <returns>true, if the channel is marked in the configration as hidden</returns>
        public bool ChannelIsHidden(string channelName)
        {
            // bool.TryParse leaves false for text other than true or false, so invalid values
            // count as not hidden.
            string hidden = ChannelAttribute(channelName, "hidden");

            if (!String.IsNullOrEmpty(hidden))
            {
                try
                {
                    bool.TryParse(hidden, out bool boolValue);
                    return boolValue;
                }
                catch
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Gets the factor for this channel
        /// </summary>
        /// <param name="channelName">name of the channel</param>
        /// <returns>Factor</returns>
        public double ChannelFactor(string channelName)
        {
            // An absent factor reads as 1. Text that is not an invariant-culture number throws
            // FormatException.
            return double.Parse(ChannelParameter(channelName, "Factor", "1"), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Gets the digits count for this channel
        /// </summary>
        /// <param name="channelName">name of the channel</param>
        /// <returns>Number of Digits</returns>
        public int ChannelDigits(string channelName)
        {
            // The digit count is the "digits" attribute on the channel's Factor parameter, not a
            // parameter of its own. A missing channel, parameter or attribute, or unparseable
            // text, all give 0.
            string node = "Configuration/Driver/Channels/Channel[@name=\"" + channelName + "\"]/Parameter[@name=\"Factor\"]";

            XmlNode channelNode = m_xmlDoc.SelectSingleNode(node);
            if (channelNode != null)
            {
                XmlAttribute digits = channelNode.Attributes["digits"];

                if (digits != null)
                {
                    try
                    {
                        return int.Parse(digits.InnerText);
                    }
                    catch
                    {
                        return 0;
                    }
                }
                else return 0;
            }
            else return 0;
        }

        /// <summary>
        /// Gets the Type of a Channel
        /// </summary>
        /// <param name="channelName">Name of the channel</param>
        /// <returns>the Type of a Channel</returns>
        /// <remarks>throws an exception if the enum value can't be parsed</remarks>
        public Pump4000_ChannelTypes ChannelType(string channelName)
        {
            // A missing Type gives Pressure. Unknown text throws from Enum.Parse, while a number
            // parses even if it is undefined.
            string channelType = ChannelParameter(channelName, "Type", "Pressure");
            return (Pump4000_ChannelTypes)Enum.Parse(typeof(Pump4000_ChannelTypes), channelType);
        }
        #endregion

        #region relay parsing functions

        /// <summary>
        /// Gets the channel parameter from the stored configuration data
        /// </summary>
        /// <param name="relayName">name of the relay</param>
        /// <param name="desiredParameter">desired parameter</param>
        /// <param name="defaultValue">default value, if parameter is not present</param>
        /// <returns>parameter value</returns>
        public string RelayParameter(string relayName, string desiredParameter, string defaultValue)
        {
            // Same lookup as ChannelParameter, but under Relays/Relay.
            string node = "Relays/Relay[@name=\"" + relayName + "\"]";
            return ConfigurationParameter(node, desiredParameter, defaultValue);
        }

        /// <summary>
        /// Gets a flag if channel is enabled
        /// </summary>
        /// <param name="relayName">name of the relay</param>
        /// <returns>true if enabled</returns>
        public bool RelayEnabled(string relayName)
        {
            return bool.Parse(RelayParameter(relayName, "Enabled", "false"));
        }

        /// <summary>
        /// Gets the name for this Channel
        /// </summary>
        /// <param name="relayName">name of the channel</param>
        /// <returns>Name</returns>
        public string RelayName(string relayName)
        {
            return RelayParameter(relayName, "Name", relayName);
        }

        /// <summary>
        /// Gets the device's own number of the relay (IOIndex, 0 when not given)
        /// </summary>
        public int IOIndex(string relayName)
        {
            return int.Parse(RelayParameter(relayName, "IOIndex", "0"), System.Globalization.CultureInfo.InvariantCulture);
        }

        #endregion

        #region input parsing functions

        /// <summary>
        /// Gets the channel parameter from the stored configuration data
        /// </summary>
        /// <param name="inputName">name of the input</param>
        /// <param name="desiredParameter">desired parameter</param>
        /// <param name="defaultValue">default value, if parameter is not present</param>
        /// <returns>parameter value</returns>
        public string InputParameter(string inputName, string desiredParameter, string defaultValue)
        {
            string node = "Inputs/Input[@name=\"" + inputName + "\"]";
            return ConfigurationParameter(node, desiredParameter, defaultValue);
        }

        /// <summary>
        /// Gets a flag if channel is enabled
        /// </summary>
        /// <param name="inputName">name of the input</param>
        /// <returns>true if enabled</returns>
        public bool InputEnabled(string inputName)
        {
            return bool.Parse(InputParameter(inputName, "Enabled", "false"));
        }

        /// <summary>
        /// Gets the name for this Channel
        /// </summary>
        /// <param name="inputName">name of the channel</param>
        /// <returns>Name</returns>
        public string InputName(string inputName)
        {
            return InputParameter(inputName, "Name", inputName);
        }
        #endregion

        #region column parsing functions

        /// <summary>
        /// Gets the channel parameter from the stored configuration data
        /// </summary>
        /// <param name="columnName">name of the column</param>
        /// <param name="desiredParameter">desired parameter</param>
        /// <param name="defaultValue">default value, if parameter is not present</param>
        /// <returns>parameter value</returns>
        public string ColumnParameter(string columnName, string desiredParameter, string defaultValue)
        {
            string node = "Columns/Column[@name=\"" + columnName + "\"]";
            return ConfigurationParameter(node, desiredParameter, defaultValue);
        }

        /// <summary>
        /// Gets a flag if channel is enabled
        /// </summary>
        /// <param name="columnName">name of the column</param>
        /// <returns>true if enabled</returns>
        public bool ColumnEnabled(string columnName)
        {
            return bool.Parse(ColumnParameter(columnName, "Enabled", "false"));
        }

        /// <summary>
        /// Gets the name for this Channel
        /// </summary>
        /// <param name="columnName">name of the column</param>
        /// <returns>Name</returns>
        public string ColumnName(string columnName)
        {
            return ColumnParameter(columnName, "Name", columnName);
        }
        #endregion

        /// <summary>
        /// Gets the name for this communication scheme
        /// </summary>
        /// <param name="desiredParameter">Accessed parameter</param>
        /// <param name="defaultValue">Default value of the Parameter</param>
        /// <returns>Parameter string</returns>
        public string CommunicationParameter(string desiredParameter, string defaultValue)
        {
            // The lookup resolves to Configuration/Driver/Communication/Parameter[@name="..."].
            return ConfigurationParameter("Communication", desiredParameter, defaultValue);
        }

        /// <summary>
        /// Gets the name for this communication scheme
        /// </summary>
        /// <param name="desiredParameter">desired parameter</param>
        /// <param name="defaultValue">Default value of the Parameter</param>
        /// <returns>Parameter value</returns>
        public int NumericCommunicationParameter(string desiredParameter, int defaultValue)
        {
            int returnVal;

            string returnString = CommunicationParameter(desiredParameter, defaultValue.ToString());

            try
            {
                // Current-culture integer parse. Failure or absence gives defaultValue.
                returnVal = Convert.ToInt32(returnString);
            }
            catch (Exception)
            {
                returnVal = defaultValue;
            }

            return returnVal;
        }

        public XmlNode GetDriverParameterNode(string parameter)
        {
            // These node getters use SelectSingleNode, so a duplicated entry yields the first one,
            // where ConfigurationParameter would give no result. Null means not found.
            string node = "Configuration/Driver/Parameter[@name=\"" + parameter + "\"]";

            if (m_xmlDoc == null) return null;
            return m_xmlDoc.SelectSingleNode(node);
        }

        public XmlNode GetCommunicationParameterNode(string parameter)
        {
            string node = "Configuration/Driver/Communication/Parameter[@name=\"" + parameter + "\"]";

            if (m_xmlDoc == null) return null;
            return m_xmlDoc.SelectSingleNode(node);
        }

        public XmlNode GetChannelParameterNode(string device, string parameter)
        {
            string node = "Configuration/Driver/Channels/Channel[@name=\"" + device + "\"]/Parameter[@name=\"" + parameter + "\"]";

            if (m_xmlDoc == null) return null;
            return m_xmlDoc.SelectSingleNode(node);
        }

        public System.Xml.XmlNode GetDeviceParameterNode(string device, string parameter)
        {
            string node = "Configuration/Driver/Device[@name=\"" + device + "\"]/Parameter[@name=\"" + parameter + "\"]";

            if (m_xmlDoc == null) return null;
            return m_xmlDoc.SelectSingleNode(node);
        }

        public System.Xml.XmlNode GetDeviceLimitsNode(string device)
        {
            string node = "Configuration/Driver/Device[@name=\"" + device + "\"]/Limits";

            if (m_xmlDoc == null) return null;
            return m_xmlDoc.SelectSingleNode(node);
        }

        public System.Xml.XmlNode GetDeviceSolventsNode(string device)
        {
            string node = "Configuration/Driver/Device[@name=\"" + device + "\"]/Solvents";

            if (m_xmlDoc == null) return null;
            return m_xmlDoc.SelectSingleNode(node);
        }

        public System.Xml.XmlNode GetPurgePortNode(string device)
        {
            if (m_xmlDoc != null)
            {
                string nodeName = "Configuration/Driver/Device[@name=\"" + device + "\"]/Parameter[@name=\"PurgePort\"]";
                XmlNode existingNode = m_xmlDoc.SelectSingleNode(nodeName);

                // A missing PurgePort parameter is created empty and inserted right after the
                // device's MaxPurgeFlow parameter. This changes the loaded document, and so the
                // XML property, and later calls find the inserted node. If the device or
                // MaxPurgeFlow is missing, null is returned and nothing is added.
                if (existingNode == null)
                {
                    // The node name is the same for each pump model, that's why 
                    // we choose the child node "Parameter[@name=\"MaxPurgeFlow\"]" as reference of insertion.
                    string devNodeName = "Configuration/Driver/Device[@name=\"" + device + "\"]";
                    XmlNode devNode = m_xmlDoc.SelectSingleNode(devNodeName);
                    if (devNode != null)
                    {
                        XmlNode maxPurgeFlowNode = devNode.SelectSingleNode("Parameter[@name=\"MaxPurgeFlow\"]");
                        if (maxPurgeFlowNode != null)
                        {
                            XmlElement purgePortNode = m_xmlDoc.CreateElement("Parameter", "");

                            XmlAttribute attribute = m_xmlDoc.CreateAttribute("name", "");
                            attribute.InnerText = "PurgePort";
                            purgePortNode.Attributes.Append(attribute);

                            devNode.InsertAfter(purgePortNode, maxPurgeFlowNode);

                            return purgePortNode;
                        }
                    }
                }

                return existingNode;
            }

            return null;
        }

        public System.Xml.XmlNode GetDeviceLimitParameterNode(string device, string limitModule, string parameter)
        {
            string node = "Configuration/Driver/Device[@name=\"" + device + "\"]/Limits/" + limitModule + "/" + parameter;

            if (m_xmlDoc == null) return null;
            return m_xmlDoc.SelectSingleNode(node);
        }

        public System.Xml.XmlNodeList GetChannelNodeList(string devType)
        {
            // Exact match on supportedtype. The "s" format item has no effect on a string
            // argument.
            string node = string.Format("Configuration/Driver/Channels/Channel[@supportedtype=\"{0:s}\"]", devType);
            return m_xmlDoc.SelectNodes(node);
        }

        public System.Xml.XmlNodeList GetChannelNodeListPattern(string pattern)
        {
            // Substring match: the pattern "SERVICE" also returns "NCS_35SERVICE" and
            // "NCP_32SERVICE" channels.
            string node = string.Format("Configuration/Driver/Channels/Channel[contains(@supportedtype,\"{0:s}\")]", pattern);
            return m_xmlDoc.SelectNodes(node);
        }

        public System.Xml.XmlNodeList GetRelayNodeList()
        {
            string node = "Configuration/Driver/Relays/Relay";
            return m_xmlDoc.SelectNodes(node);
        }

        public System.Xml.XmlNodeList GetInputNodeList()
        {
            string node = "Configuration/Driver/Inputs/Input";
            return m_xmlDoc.SelectNodes(node);
        }

        public System.Xml.XmlNodeList GetColumnNodeList()
        {
            string node = "Configuration/Driver/Columns/Column";
            return m_xmlDoc.SelectNodes(node);
        }

        /// <summary>
        /// Get a parameter from a specific node
        /// </summary>
        /// <param name="node">XML-Node</param>
        /// <param name="parameter">Parameter name</param>
        /// <param name="defaultValue">Default value</param>
        /// <returns>Value as a string</returns>
        public string NodeParameter(System.Xml.XmlNode node, string parameter, string defaultValue)
        {
            string desiredNode = string.Format(@"Parameter[@name=""{0:s}""]", parameter);
            // The path is relative to node, which must not be null. An element with empty text
            // returns an empty string, not defaultValue.
            System.Xml.XmlNode paramNode = node.SelectSingleNode(desiredNode);

            if (paramNode != null && paramNode.InnerText != null)
            {
                return paramNode.InnerText;
            }
            else
            {
                return defaultValue;
            }
        }

        public int IntNodeParameter(System.Xml.XmlNode node, string parameter, int defaultValue)
        {
            int result = defaultValue;

            try
            {
                // Missing or non-integer values give defaultValue. The invariant culture is used
                // on both sides.
                result = int.Parse(NodeParameter(node, parameter, defaultValue.ToString(CultureInfo.InvariantCulture)), CultureInfo.InvariantCulture);
            }
            catch { }

            return result;
        }

        public double DoubleNodeParameter(System.Xml.XmlNode node, string parameter, double defaultValue)
        {
            double result = defaultValue;

            try
            {
                result = double.Parse(NodeParameter(node, parameter, defaultValue.ToString(CultureInfo.InvariantCulture)), CultureInfo.InvariantCulture);
            }
            catch { }

            return result;
        }

        public bool FlagNodeParameter(System.Xml.XmlNode node, string parameter, bool defaultValue)
        {
            bool result = defaultValue;

            try
            {
                // Unparseable text keeps defaultValue.
                result = bool.Parse(NodeParameter(node, parameter, defaultValue.ToString(CultureInfo.InvariantCulture)));
            }
            catch { }

            return result;
        }

        public bool IsHidden(System.Xml.XmlNode node)
        {
            // The check is case-insensitive, so "True" and "TRUE" count as hidden. Anything else,
            // or a missing attribute, does not. node must not be null.
            XmlAttribute attribute = (XmlAttribute)node.Attributes.GetNamedItem("hidden");

            if (attribute != null && attribute.Value != null && attribute.Value.ToLower() == "true")
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        #region private functions

        /// <summary>
        /// Gets a specific parameter from the desired node
        /// </summary>
        /// <param name="desiredNode">name of the node</param>
        /// <param name="desiredParameter">name of the desired parameter</param>
        /// <param name="defaultValue">Default if parameter is not present</param>
        /// <returns>value</returns>
        private string ConfigurationParameter(string desiredNode, string desiredParameter, string defaultValue)
        {
            string node = "";

            // if no node is given, look at driver level
            if (desiredNode != "")
            {
                node = "Configuration/Driver/" + desiredNode + "/Parameter[@name=\"" + desiredParameter + "\"]";
            }
            else
            {
                node = "Configuration/Driver/Parameter[@name=\"" + desiredParameter + "\"]";
            }

            // get the requested node list
            XmlNodeList parameterList = m_xmlDoc.SelectNodes(node);

            // No results? return default
            if (parameterList == null || parameterList.Count != 1)
            {
                // Reached for duplicates as well as for no match, so a parameter defined twice
                // falls back to defaultValue.
                return defaultValue;
            }

            // Return the first result
            return parameterList.Item(0).InnerText;
        }

        /// <summary>
        /// Get a configuration parameter as integer
        /// </summary>
        /// <param name="desiredNode">Node</param>
        /// <param name="desiredParameter">Parameter</param>
        /// <param name="defaultValue">Default</param>
        /// <returns>Value of the parameter. If not readable it returns a default value</returns>
        private int IntConfigurationParameter(string desiredNode, string desiredParameter, int defaultValue)
        {
            string retString = ConfigurationParameter(desiredNode, desiredParameter, defaultValue.ToString());
            int retValue = defaultValue;

            try
            {
                // Invariant-culture parse. Missing, duplicated or non-integer values keep
                // defaultValue.
                retValue = int.Parse(retString, CultureInfo.InvariantCulture);
            }
            catch { }
            return retValue;
        }
        #endregion
    }
}
