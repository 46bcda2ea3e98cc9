using System;
using Agilent.Analytical.WS7890.Client;
using System.IO;              // cause of the Resource.
using System.Xml;             // cause of the Configuration file.
using System.Reflection;      // cause of the Resource
using System.Diagnostics;     // cause of the Trace.
using XmlTools;
using GC7890Toolbox;
using System.Collections.Generic;


namespace GC7890ConfigHelper
{
	public class ConfigManager
	{
		#region Private members
		private XmlDocument m_XmlDriverConfig = null;
		private MainDeviceConfig m_MainDeviceConfig = null;
		private List<InjectorConfig> m_InjectorConfig = new List<InjectorConfig>();
		private SamplerConfig m_SamplerConfig = null;
		private List<InletConfig> m_InletConfig = new List<InletConfig>();
		private List<DetectorConfig> m_DetectorConfig = new List<DetectorConfig>();
		private List<ChannelInfoConfig> m_ChannelInfoConfig = new List<ChannelInfoConfig>();
		private OvenConfig m_OvenConfig = null;
		private List<ColumnConfig> m_ColumnConfig = new List<ColumnConfig>();
		private List<AuxEPCConfig> m_AuxEPCConfig = new List<AuxEPCConfig>();
		private List<AuxPCMConfig> m_AuxPCMConfig = new List<AuxPCMConfig>();
		private List<ValveConfig> m_ValveConfig = new List<ValveConfig>();

		private static readonly int DEFAULT_CONFIG_VERSION;

		/// <summary>
		/// Holds OLDER, the first enum value, until a document is loaded.
		/// </summary>
		private ConfigurationVersionState m_ConfigVersionState;
		#endregion

		#region Public members
		/// <summary> This Method gets the <see cref="MainDeviceConfig"/>. </summary>
		/// <returns> <see cref="MainDeviceConfig"/></returns>
		public MainDeviceConfig GetMainDeviceConfig()
		{
			return m_MainDeviceConfig;
		}

		/// <summary> This Method gets the list of <see cref="InjectorConfig"/>. </summary>
		/// <returns> List of <see cref="InjectorConfig"/></returns>
		public List<InjectorConfig> GetInjectorConfig()
		{
			// The getters hand out the live lists; later loads clear and refill these same
			// instances.
			return m_InjectorConfig;
		}

		/// <summary> This Method gets the <see cref="SamplerConfig"/>. </summary>
		/// <returns> <see cref="SamplerConfig"/></returns>
		public SamplerConfig GetSamplerConfig()
		{
			return m_SamplerConfig;
		}

		/// <summary> This Method gets the list of <see cref="InletConfig"/>. </summary>
		/// <returns> List of <see cref="InletConfig"/></returns>
		public List<InletConfig> GetInletConfig()
		{
			return m_InletConfig;
		}

		/// <summary> This Method gets the list of <see cref="DetectorConfig"/>. </summary>
		/// <returns> List of <see cref="DetectorConfig"/></returns>
		public List<DetectorConfig> GetDetectorConfig()
		{
			return m_DetectorConfig;
		}

		/// <summary> This Method gets the list of <see cref="ChannelInfoConfig"/>. </summary>
		/// <returns> List of <see cref="ChannelInfoConfig"/></returns>
		public List<ChannelInfoConfig> GetChannelInfoConfig()
		{
			return m_ChannelInfoConfig;
		}

		/// <summary> This Method gets the <see cref="OvenConfig"/>. </summary>
		/// <returns> <see cref="OvenConfig"/></returns>
		public OvenConfig GetOvenConfig()
		{
			return m_OvenConfig;
		}

		/// <summary> This Method gets the list of <see cref="ColumnConfig"/>. </summary>
		/// <returns> List of <see cref="ColumnConfig"/></returns>
		public List<ColumnConfig> GetColumnConfig()
		{
			return m_ColumnConfig;
		}

		/// <summary> This Method gets the list of <see cref="AuxEPCConfig"/>. </summary>
		/// <returns> List of <see cref="AuxEPCConfig"/></returns>
		public List<AuxEPCConfig> GetAuxEPCConfig()
		{
			return m_AuxEPCConfig;
		}

		/// <summary> This Method gets the list of <see cref="AuxPCMConfig"/>. </summary>
		/// <returns> List of <see cref="AuxPCMConfig"/></returns>
		public List<AuxPCMConfig> GetAuxPCMConfig()
		{
			return m_AuxPCMConfig;
		}

		/// <summary> This Method gets the list of <see cref="ValveConfig"/>. </summary>
		/// <returns> List of <see cref="ValveConfig"/></returns>
		public List<ValveConfig> GetValveConfig()
		{
			return m_ValveConfig;
		}

		/// <summary>
		/// -1 when the embedded default is empty or has no Version attribute.
		/// </summary>
		public static int DefaultConfigVersion
		{
			get { return DEFAULT_CONFIG_VERSION; }
		}

		/// <summary>
		/// Throws NullReferenceException when no document is loaded, for example after
		/// CreateConfigFromHardware failed.
		/// </summary>
		public int ActualConfigVersion
		{
			get { return GetVersionNumber(m_XmlDriverConfig); }
		}

		public ConfigurationVersionState ConfigVersionState
		{
			get { return m_ConfigVersionState; }
		}
        #endregion

        #region Constructor
        /// <summary>
        /// Runs once per process. A missing resource makes ReadDefaultConfig throw, which surfaces
        /// as TypeInitializationException on first use of the class. An empty resource gives -1.
        /// </summary>
        static ConfigManager()
		{
			string config = ReadDefaultConfig();
			if (!string.IsNullOrEmpty(config))
			{
				XmlDocument driverConfig = new XmlDocument();
				driverConfig.LoadXml(config);
				DEFAULT_CONFIG_VERSION = GetVersionNumber(driverConfig);
			}
			else
			{
				DEFAULT_CONFIG_VERSION = -1;
			}
		}

		#endregion

		#region Methods

		/// <summary> This Method is the class constructor. </summary>
		public ConfigManager()
		{
			// With no document loaded yet, the whole default document is taken, so the version
			// state becomes EQUAL.
			string config = ReadDefaultConfig();
			if (!string.IsNullOrEmpty(config))
			{
		        CreateXmlDocument(config);
			}
		}

		/// <summary> Reads the Default Configuration from the Resource. </summary>
		/// <exception cref="Exception">A General Exception.</exception>
		private static string ReadDefaultConfig()
		{
			Stream ResourceStream = null;
			string DefaultConfig = null;

			try
			{
				// Initialize Stream object with the embedded resource stream
				ResourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("GC7890ConfigHelper.DefaultConfiguration.xml");

				// read out the content
				using (StreamReader rdr = new StreamReader(ResourceStream))
				{
					DefaultConfig = rdr.ReadToEnd();
				}
			}
			catch (Exception Ex)
			{
				DefaultConfig = null;
				Trace.WriteLine(Ex.Message); // Version can't be read.
				throw;
			}
			finally
			{
				// Disposing the reader already closed the stream. Closing again is harmless and
				// covers a failure before the reader existed.
				if (ResourceStream != null) ResourceStream.Close();
			}
			return DefaultConfig;
		}

		/// <summary> Gets the Driver Configuration. </summary>
		/// <returns>Xml as string.</returns>
		/// <exception cref="Exception">A General Exception.</exception>
		public string GetXmlDriverConfig()
		{
			// Throws NullReferenceException when no document is loaded.
			return m_XmlDriverConfig.InnerXml;
		}

		/// <summary> Sets the Driver Configuration. </summary>
		/// <param name="sXmlDriverConfig">Xml as string.</param>
		/// <returns>Void</returns>
		/// <Contract>
		/// <Requires name="sXmlDriverConfig">Pass a valid Xml file as string.</Requires>
		/// <Ensures>The m_XmlDriverCpnfig object contains the given configuration.</Ensures>
		/// </Contract>
		public void SetXmlDriverConfig(string sXmlDriverConfig)
		{
			// When a document is already loaded and the given one has no timebase attribute on
			// Driver, only its WorkingConfiguration is taken over.
			CreateXmlDocument(sXmlDriverConfig);
		}

		/// <summary> Creates all existing config objects from the ConfigTree. </summary>
		/// <returns>True, if all config objects were successfully created, otherwise False.</returns>
		/// <exception cref="Exception">A General Exception.</exception>
		public bool CreateConfigObjectsFromXmlDocument()
		{
			// Only some members are reset here. The other lists are cleared inside their own
			// builders, and the oven object is replaced by its builder.
			ClearWorkingConfigurationObjects();
			bool b_Success = true;

			// MainDevice
			b_Success = CreateMainDeviceObjectFromXmlDocument() && b_Success;

			// Sampler
			b_Success = CreateSamplerDeviceObjectFromXmlDocument() && b_Success;

			// Injector
			b_Success = CreateInjectorDeviceObjectFromXmlDocument() && b_Success;

			// Inlet
			b_Success = CreateInletDeviceObjectFromXmlDocument() && b_Success;

			// Detector
			b_Success = CreateDetectorDeviceObjectFromXmlDocument() && b_Success;

			// ChannelInfo
			b_Success = CreateChannelInfoDeviceObjectFromXmlDocument() && b_Success;

			// Oven
			b_Success = CreateOvenDeviceObjectFromXmlDocument() && b_Success;

			// Column
			b_Success = CreateColumnDeviceObjectFromXmlDocument() && b_Success;

			// Aux EPC
			b_Success = CreateAuxEPCDeviceObjectFromXmlDocument() && b_Success;

			// Aux PCM
			b_Success = CreateAuxPCMDeviceObjectFromXmlDocument() && b_Success;

			// Valve
			b_Success = CreateValveDeviceObjectFromXmlDocument() && b_Success;

			return b_Success;
		}

		/// <summary> This Method Creates the config changer from the hardware. </summary>
		/// <exception cref="Exception">A General Exception.</exception>
		public bool CreateConfigFromHardware(GC_Configuration GC7890Config)
		{
			// Returns false without touching the document when the hardware data is incomplete.
			if (null == GC7890Config || null == GC7890Config.Fixed || null == GC7890Config.Variable) return false;

			// empty old and create new empty config.
			ClearWorkingConfiguration();
			// Refills the working tree from the template's own WorkingConfiguration. This needs a
			// loaded document.
			CreateEmptyWorkingConfiguration();

			bool b_Success = true;

			// MainDevice
			b_Success = CreateMainDeviceConfig(GC7890Config) && b_Success;

			// Injector
			b_Success = CreateInjectorConfigFromHardware(GC7890Config) && b_Success;

			// Sampler
			b_Success = CreateSamplerConfigFromHardware(GC7890Config) && b_Success;

			// Inlet
			b_Success = CreateInletConfigFromHardware(GC7890Config) && b_Success;

			// Detector
			b_Success = CreateDetectorConfigFromHardware(GC7890Config) && b_Success;

			// ChannelInfo
			b_Success = CreateChannelInfoConfigFromHardware(GC7890Config) && b_Success;

			// Oven
			b_Success = CreateOvenConfigFromHardware(GC7890Config) && b_Success;

			// Columns
			b_Success = CreateColumnConfigFromHardware(GC7890Config) && b_Success;

			// Aux EPC
			b_Success = CreateAuxEPCConfigFromHardware(GC7890Config) && b_Success;

			// Aux PCM
			b_Success = CreateAuxPCMConfigFromHardware(GC7890Config) && b_Success;

			// Valves
			b_Success = CreateValveConfigFromHardware(GC7890Config) && b_Success;

			// Any failure discards the whole document, templates included. A later
			// SetXmlDriverConfig then loads its string in full, and GetXmlDriverConfig throws
			// until then.
			if (!b_Success) m_XmlDriverConfig = null;
			return b_Success;
		}

        /// <summary>
        /// Swaps a device's node for a deep copy of the template matching type and subtype, at the
        /// same place in its list, and rebinds the device object to the copy. The device node must
        /// belong to this manager's document and have a parent.
        /// </summary>
        public void ReconfigureDevice(DeviceConfig device, string type, string subtype)
        {
            XmlNode deviceNode = device.DeviceNode;
            // Cloning keeps the template itself in ConfigurationTemplate for later use. The clone
            // is owned by the same document, which ReplaceChild requires.
            XmlNode templateNode = GetTemplateNode(type, subtype).Clone();
            deviceNode.ParentNode.ReplaceChild(templateNode, deviceNode);
            device.CreateFromDeviceNode(templateNode);
            return;
        }

        /// <summary>
        /// Replaces the content of the Driver element in place with its GZip-compressed,
        /// Base64-encoded inner XML, split over CDATA sections. The reference itself is never
        /// reassigned. Running it twice packs the already packed text, which then needs two decodes
        /// to undo.
        /// </summary>
        public static void EncodeDriverConfig(ref XmlDocument XmlDriverConfig)
        {
            XmlHelper helper = new XmlHelper(XmlDriverConfig.FirstChild);
            XmlNode node = helper.RecursiveFindNodeWithName(XmlDriverConfig.FirstChild, "Driver");
            string xmlstring = node.InnerXml;
            // Compress using CompressionMethod.Gzip
            byte[] compressed = Compressor.Compress(xmlstring, Compressor.CompressionMethod.Gzip);
            // Convert into Base64-coded string
            string serialized = Convert.ToBase64String(compressed);
            // The Base64 alphabet holds only letters, digits, '+', '/' and '=', so this text
            // itself never contains "]]>".
            XmlCData cdataXml = new XmlCData(serialized);
            // Clear inner xml
            node.InnerXml = "";
            string[] cdataArray = cdataXml.CDataStrings;
            foreach (string element in cdataArray)
            {
                XmlCDataSection CDATA;
                // Empty pieces become empty CDATA sections, which DecodeDriverConfig reads back as
                // "]]>". Keep the two sides matching.
                if(String.IsNullOrEmpty(element))
                {
                    CDATA = XmlDriverConfig.CreateCDataSection("");
                }
                else
                {
                    CDATA = XmlDriverConfig.CreateCDataSection(element);
                }
                node.AppendChild(CDATA);

            }
        }

        /// <summary>
        /// Reverses EncodeDriverConfig. It joins the CDATA children of Driver in document order and
        /// ignores any other child nodes. It then Base64-decodes, unzips and puts the XML back as
        /// the inner content. Text that is not valid Base64 throws FormatException.
        /// </summary>
        public static void DecodeDriverConfig(ref XmlDocument XmlDriverConfig)
        {
            XmlHelper helper = new XmlHelper(XmlDriverConfig.FirstChild);
            XmlNode node = helper.RecursiveFindNodeWithName(XmlDriverConfig.FirstChild, "Driver");
            string decodeString = "";
            // Pieces must be joined in the order they were appended, otherwise the Base64 text no
            // longer matches.
            foreach (XmlNode childNode in node.ChildNodes)
            {
                if(childNode.NodeType == XmlNodeType.CDATA)
                {
                    string content = childNode.Value;
                    if(String.IsNullOrEmpty(content))
                    {
                        // An empty CDATA section stands for the text "]]>", which cannot sit
                        // inside one section. EncodeDriverConfig writes an empty section for an
                        // empty piece, so both methods must keep this same mapping.
                        decodeString += "]]>";
                    }
                    else
                    {
                        decodeString += content;
                    }
                }
            }
            byte[] serialized = Convert.FromBase64String(decodeString);
            string xmlstring = Compressor.DecompressToString(serialized, Compressor.CompressionMethod.Gzip);
            node.InnerXml = xmlstring;
        }
		#endregion 

		#region Private Methods

        /// <summary> This Method creates the Xml document. </summary>
        /// <param name="sXmlDriverConfig">The xml object, that contains the driver configuration.</param>
        /// <returns>Void</returns>
        /// <exception cref="Exception">A General Exception.</exception>
        private void CreateXmlDocument(string sXmlDriverConfig)
		{
			try
			{
				XmlDocument newXmlDriverConfig = new XmlDocument();
				newXmlDriverConfig.LoadXml(sXmlDriverConfig);

                XmlHelper helper = new XmlHelper(newXmlDriverConfig.FirstChild);
                //decode the driverconfig
                XmlNode node = helper.RecursiveFindNodeWithName(newXmlDriverConfig.FirstChild, "Driver");
                string timebase;
                // Only the presence of the timebase attribute decides the path; its value is not
                // used.
                bool b_OldDriverConfig = helper.FindAttribute(node, "timebase", out timebase);
                if (m_XmlDriverConfig != null && !b_OldDriverConfig)
                {
                    XmlHelper helper2 = new XmlHelper(node);
                    XmlNode oldWorkingConfiguration = helper2.FindNodeWithName(node, "WorkingConfiguration");
                    XmlNode newWorkingConfiguration = GetWorkingConfigurationNode();
                    // Assigning InnerXml builds new nodes, so config objects created earlier still
                    // point at the removed ones. Rebuild them with
                    // CreateConfigObjectsFromXmlDocument.
                    newWorkingConfiguration.InnerXml = oldWorkingConfiguration.InnerXml;
                }
                else
                {
                    m_XmlDriverConfig = new XmlDocument();
                    m_XmlDriverConfig.LoadXml(sXmlDriverConfig);
                }

                // In the merge path this is the version of the document already loaded, not of the
                // incoming string. Example: default 4, loaded 4, incoming 6 without timebase gives
                // EQUAL.
                var Version = GetVersionNumber(m_XmlDriverConfig);
                // Example: with DefaultConfigVersion 5, Version 7 gives NEWER and Version 3 gives
                // OLDER. A document without Version reads as -1.
                if (Version != DefaultConfigVersion)
                {
                    if (Version > DefaultConfigVersion)
                    {
                        m_ConfigVersionState = ConfigurationVersionState.NEWER;
                    }
                    else
                    {
                        m_ConfigVersionState = ConfigurationVersionState.OLDER;
                    }
                }
                else
                {
                    m_ConfigVersionState = ConfigurationVersionState.EQUAL;
                }

                return;
			}
			catch (Exception Ex)
			{
				// Any failure, including a non-numeric Version, leaves no document loaded.
				// GetXmlDriverConfig and ActualConfigVersion then throw NullReferenceException
				// until a load succeeds.
				m_XmlDriverConfig = null;
				Trace.WriteLine(Ex.Message);
				throw;
			}
		}

        /// <summary> Gets the root node of the WorkingConfiguration. </summary>
        /// <returns>The root node of the wanted configuration in the Configurations.</returns>
        private XmlNode GetWorkingConfigurationNode()
        {
            XmlHelper helper = new XmlHelper();
            XmlNode nodeConfiguration = helper.FindNodeWithName(m_XmlDriverConfig, "Configuration");
            XmlNode node = helper.FindNodeWithName(nodeConfiguration, "Driver");
            // The path is Configuration/Driver/WorkingConfiguration, so this works only while the
            // Driver content is decoded.
            node = helper.FindNodeWithName(node, "WorkingConfiguration");
            return node;
        }

        /// <summary> Gets the root node of the ConfigurationTemplate. </summary>
        /// <returns>The root node of the wanted configuration in the Configurations.</returns>
        private XmlNode GetConfigurationTemplateNode()
		{
			XmlHelper helper = new XmlHelper();
			XmlNode nodeConfiguration = helper.FindNodeWithName(m_XmlDriverConfig, "Configuration");
			XmlNode node = helper.FindNodeWithName(nodeConfiguration, "Driver");
			node = helper.FindNodeWithName(node, "ConfigurationTemplate");
			return node;
		}

		/// <summary> Clears the whole Configuration tree.</summary>
		private void ClearWorkingConfiguration()
		{
			XmlNode node = GetWorkingConfigurationNode();
			// RemoveAll also removes the attributes of the WorkingConfiguration element, not just
			// its children.
			node.RemoveAll();
		}

		/// <summary> Creates a new working Configuration, containging he default values from the Template Configuration.</summary>
		private void CreateEmptyWorkingConfiguration()
		{
			XmlHelper helper = new XmlHelper(GetConfigurationTemplateNode());
            // The template holds a nested WorkingConfiguration with the starting lists. Its
            // content is copied, not the element itself.
            String InnerXml = helper.FindNodeWithName("WorkingConfiguration").InnerXml;
			GetWorkingConfigurationNode().InnerXml = InnerXml;
		}

		/// <summary> Gets a List of devices of a certain type </summary>
		/// <param name="sKindOfList">Kind of device list (DetectorList, OvenList, ...)</param>
		/// <returns><see cref="XmlNode"/> with name "(Device)List"</returns>
		private XmlNode GetWorkingConfigurationListNode(string sKindOfList)
		{
            XmlHelper helper = new XmlHelper();
            // The name is the device container name plus "List", e.g. "Inlet" gives "InletList".
            return helper.FindNodeWithName(GetWorkingConfigurationNode(), sKindOfList);
		}

        private static int GetVersionNumber(XmlDocument doc)
        {
            int result;
            // Only a Version attribute on a root element named Configuration counts. Example:
            // <Configuration Version="12"> gives 12, and no attribute gives -1. A non-integer
            // value throws FormatException.
            XmlNode node = doc.SelectSingleNode("/Configuration/@Version");
            if (node != null)
            {
                result = int.Parse(node.InnerXml);
            }
            else
            {
                result = -1;
            }
            return result;
        }
		/// <summary> This Method gets the wanted template for the device. </summary>
		/// <param name="sKindOfTemplate">Name of device (Detector, Oven, ...)</param>
		/// <param name="sInitialisationType">Device type.</param>
		/// <returns>Requested <see cref="XmlNode"/>.</returns>
		private XmlNode GetTemplateNode(string sKindOfTemplate, string sInitialisationType)
		{
			XmlHelper helper = new XmlHelper();
			return helper.FindNodeWithNameAndAttribute_WhereInitializationTypeContains(GetConfigurationTemplateNode(), "Device", "name", sKindOfTemplate, sInitialisationType);
		}

		/// <summary> This Method creates the MainDevice config-<see cref="XmlNode"/> from the hardware.</summary>
		/// <param name="GC7890Config">The wanted Configuration from the GC.</param>
		/// <returns>True, if all goes well.</returns>
		/// <exception cref="Exception">A General Exception.</exception>
		private bool CreateMainDeviceConfig(GC_Configuration GC7890Config)
		{
			// MainDevice config.
			m_MainDeviceConfig = new MainDeviceConfig(GetWorkingConfigurationListNode("MainDeviceList"), GetTemplateNode("MainDevice", "default"), GC7890Config.Variable);
            // On failure the member is reset to null so callers never get a half-built object.
            if (!m_MainDeviceConfig.Create())
            {
                m_MainDeviceConfig = null;
                return false;
            };
			return true;
		}

		/// <summary> This Method creates the Injector config-<see cref="XmlNode"/> from the hardware.</summary>
		/// <param name="GC7890Config">The wanted Configuration from the GC.</param>
		/// <returns>True, if all goes well.</returns>
		/// <exception cref="Exception">A General Exception.</exception>
		private bool CreateInjectorConfigFromHardware(GC_Configuration GC7890Config)
		{
			m_InjectorConfig.Clear();
			XmlHelper helper = new XmlHelper();
			// No ALS means no injectors, and an empty list counts as success.
			if (null == GC7890Config.Fixed.ALS) return true;

			bool b_Success = true;
			InjectorConfig InjectorConf = null;
			string sContainerName = "Injector";

            //front injector
            if (null != GC7890Config.Fixed.ALS.FrontInjector && GC7890Config.Fixed.ALS.FrontInjector.Present)
            {
                // Variable.ALS must be set whenever a fixed injector is present.
                InjectorConf = new InjectorConfig(
                    GetWorkingConfigurationListNode(sContainerName + "List"),
                    GetTemplateNode(sContainerName, GC7890Config.Fixed.ALS.FrontInjector.Model),
                    GC7890Config.Fixed.ALS.FrontInjector,
                    GC7890Config.Variable.ALS.FrontInjector,
                    "Front");
                if (InjectorConf.Create())
                {
                    m_InjectorConfig.Add(InjectorConf);
                }
                else
                {
                    b_Success = false;
                }
            }

            // back injector, if any.
            if (null != GC7890Config.Fixed.ALS.BackInjector && GC7890Config.Fixed.ALS.BackInjector.Present)
            {
                InjectorConf = new InjectorConfig(
                    GetWorkingConfigurationListNode(sContainerName + "List"),
                    GetTemplateNode(sContainerName, GC7890Config.Fixed.ALS.BackInjector.Model),
                    GC7890Config.Fixed.ALS.BackInjector,
                    GC7890Config.Variable.ALS.BackInjector,
                    "Back");
                if (InjectorConf.Create())
                {
                    m_InjectorConfig.Add(InjectorConf);
                }
                else
                {
                    b_Success = false;
                }
            }

			return b_Success;
		}

        /// <summary> This Method creates the Sampler config-<see cref="XmlNode"/> from the hardware.</summary>
        /// <param name="GC7890Config">The wanted Configuration from the GC.</param>
        /// <returns>True, if all goes well.</returns>
        /// <exception cref="Exception">A General Exception.</exception>
        private bool CreateSamplerConfigFromHardware(GC_Configuration GC7890Config)
        {
            XmlHelper helper = new XmlHelper();
            m_SamplerConfig = null;
            //ALS configured
            if (null == GC7890Config.Fixed.ALS) return true;

            //Sampler controller configured
            if (null == GC7890Config.Fixed.ALS.Controller) return true;

            //Sampler controller present
            if (false == GC7890Config.Fixed.ALS.Controller.Present) return true;

            string sContainerName = "Sampler";
            // Built only when the sampler controller is present. The whole Fixed.ALS and
            // Variable.ALS are passed in.
            m_SamplerConfig = new SamplerConfig(
                GetWorkingConfigurationListNode(sContainerName + "List"),
                GetTemplateNode(sContainerName, GC7890Config.Fixed.ALS.Controller.Model),
                GC7890Config.Fixed.ALS, GC7890Config.Variable.ALS, "Sampler");
            if (!m_SamplerConfig.Create())
            {
                m_SamplerConfig = null;
                return false;
            }
            return true;
        }
        /// <summary> This Method creates the Inlet config-<see cref="XmlNode"/> from the hardware.</summary>
        /// <param name="GC7890Config">The wanted Configuration from the GC.</param>
        /// <returns>True, if all goes well.</returns>
        /// <exception cref="Exception">A General Exception.</exception>
        private bool CreateInletConfigFromHardware(GC_Configuration GC7890Config)
		{
			m_InletConfig.Clear();
			XmlHelper helper = new XmlHelper();
			//Inlets configured
            if (null == GC7890Config.Fixed.Inlet) return true;

			bool b_Success = true;
            string sContainerName = "Inlet";

            // Walks PRIMARY through SECONDARY inclusive, using the enum value as the index into
            // both Fixed.Inlet and Variable.Inlet.
            for (GC7890Client.InletPositionID InletPos = GC7890Client.InletPositionID.PRIMARY; InletPos <= GC7890Client.InletPositionID.SECONDARY; InletPos++)
			{
				if (GC7890Config.Fixed.Inlet[(int)InletPos].ConfiguredForGC)
				{
                    InletConfig InletConf = new InletConfig(
                        GetWorkingConfigurationListNode(sContainerName + "List"), 
                        GetTemplateNode(sContainerName, GC7890Config.Fixed.Inlet[(int)InletPos].TypeID.ToString()), 
                        GC7890Config.Fixed.Inlet[(int)InletPos], 
                        GC7890Config.Variable.Inlet[(int)InletPos], 
                        InletPos);
					if (InletConf.Create())
					{
						m_InletConfig.Add(InletConf);
					}
					else
					{
						b_Success = false;
					}
				}
			}
			return b_Success;
		}

        /// <summary> This Method creates the Detector config-<see cref="XmlNode"/> from the hardware.</summary>
        /// <param name="GC7890Config">The wanted Configuration from the GC.</param>
        /// <returns>True, if all goes well.</returns>
        /// <exception cref="Exception">A General Exception.</exception>
        private bool CreateDetectorConfigFromHardware(GC_Configuration GC7890Config)
		{
			m_DetectorConfig.Clear();
			XmlHelper helper = new XmlHelper();
            //Detectors configured
            if (null == GC7890Config.Fixed.Detector) return true;

			bool b_Success = true;
			DetectorConfig DetectorConf = null;
            string sContainerName = "Detector";

			// 4 detector locations possible.
			int DetectorIndex = 0;
			// Fixed.Detector and Variable.Detector need an entry with two signals for every
			// location in LocationList. The array index follows the list order.
			foreach (string Location in GC7890Client.GC789DetectorInfo.LocationList)
			{
				if (GC7890Config.Fixed.Detector[DetectorIndex].Signal[0].ConfiguredForGC || GC7890Config.Fixed.Detector[DetectorIndex].Signal[1].ConfiguredForGC)
				{
					
					// Each detector owns two channel IDs, 2*index and 2*index+1, and an
					// unconfigured signal gets -1. Example: index 2 with only signal 1 configured
					// gives {-1, 5}.
					int ChannelIdForSignal1 = GC7890Config.Fixed.Detector[DetectorIndex].Signal[0].ConfiguredForGC ? (DetectorIndex * 2) : -1; // 2 possible channels per detector.
					int ChannelIdForSignal2 = GC7890Config.Fixed.Detector[DetectorIndex].Signal[1].ConfiguredForGC ? (DetectorIndex * 2 + 1) : -1; // 2 possible channels per detector.

					DetectorConf = new DetectorConfig(
                        GetWorkingConfigurationListNode(sContainerName + "List"),
                        GetTemplateNode(sContainerName, GC7890Config.Fixed.Detector[DetectorIndex].Signal[0].TypeID.ToString()),
						GC7890Config.Fixed.Detector[DetectorIndex],
						GC7890Config.Variable.Detector[DetectorIndex],
						Location, new int[]{ChannelIdForSignal1, ChannelIdForSignal2}, 
						GC7890Config.Variable.Column);
					if (DetectorConf.Create())
					{
						m_DetectorConfig.Add(DetectorConf);
					}
					else
					{
						b_Success = false;
					}
				}
				DetectorIndex++;
			}
			return b_Success;
		}

        /// <summary> This Method creates the config changes for the ChannelInfo devices from the hardware.</summary>
        /// <param name="GC7890Config">The wanted Configuration from the GC.</param>
        /// <returns>True, if all goes well.</returns>
        /// <exception cref="Exception">A General Exception.</exception>
        private bool CreateChannelInfoConfigFromHardware(GC_Configuration GC7890Config)
		{
			m_ChannelInfoConfig.Clear();
			XmlHelper helper = new XmlHelper();
			if (null == GC7890Config.Fixed.Detector) return true;

			bool b_Success = true;
            ChannelInfoConfig ChannelInfoConf = null;
            string sContainerName = "ChannelInfo";

            int DetectorIndex = 0;
			// for max. four locations.
			foreach (string Location in GC7890Client.GC789DetectorInfo.LocationList)
			{
				for (int SignalIndex = 0; SignalIndex <= 1; SignalIndex++)
				{
					// for max. two signals
					if (GC7890Config.Fixed.Detector[DetectorIndex].Signal[SignalIndex].ConfiguredForGC )
					{
						ChannelInfoConf = new ChannelInfoConfig(
                            GetWorkingConfigurationListNode(sContainerName + "List"),
                            GetTemplateNode(sContainerName, GC7890Config.Fixed.Detector[DetectorIndex].Signal[SignalIndex].TypeID.ToString()),
                            GC7890Config.Fixed.Detector[DetectorIndex],
                            DetectorIndex * 2 + SignalIndex);
 						if (ChannelInfoConf.Create())
						{
							m_ChannelInfoConfig.Add(ChannelInfoConf);
						}
						else
						{
							b_Success = false;
						}
					}
				}
				DetectorIndex ++;
			}
			return b_Success;
		}

        /// <summary> This Method creates the Oven config-<see cref="XmlNode"/> from the hardware.</summary>
        /// <param name="GC7890Config">The wanted Configuration from the GC.</param>
        /// <returns>True, if all goes well.</returns>
        /// <exception cref="Exception">A General Exception.</exception>
        private bool CreateOvenConfigFromHardware(GC_Configuration GC7890Config)
		{
			XmlHelper helper = new XmlHelper();

            string sContainerName = "Oven";

            // The oven is always created from the default template; only the cryo type comes from
            // the fixed data.
            m_OvenConfig = new OvenConfig(
                GetWorkingConfigurationListNode(sContainerName + "List"),
                GetTemplateNode(sContainerName, "default"),
                GC7890Config.Fixed.CryoType,
                GC7890Config.Variable.Oven);
 			if (!m_OvenConfig.Create())
			{
				m_OvenConfig = null;
				return false;
			}
			return true;
		}

        /// <summary> This Method creates the Column config-<see cref="XmlNode"/> from the hardware.</summary>
        /// <param name="GC7890Config">The wanted Configuration from the GC.</param>
        /// <returns>True, if all goes well.</returns>
        /// <exception cref="Exception">A General Exception.</exception>
        private bool CreateColumnConfigFromHardware(GC_Configuration GC7890Config)
		{
			m_ColumnConfig.Clear();
			XmlHelper helper = new XmlHelper();

            // Columns come only from the variable data; presence is checked per entry.
            if (null == GC7890Config.Variable.Column) return true;

            string sContainerName = "Column";

			bool b_Success = true;
            for (int ColumnIndex = 0; ColumnIndex < GC7890Config.Variable.Column.Length; ColumnIndex++)
			{
				if (GC7890Config.Variable.Column[ColumnIndex].Present)
				{
                    ColumnConfig Conf = new ColumnConfig(
                        GetWorkingConfigurationListNode(sContainerName + "List"), 
                        GetTemplateNode(sContainerName, "default"), 
                        GC7890Config.Variable.Column[ColumnIndex], 
                        ColumnIndex);
					if (Conf.Create())
					{
						m_ColumnConfig.Add(Conf);
					}
					else
					{
						b_Success = false;
					}
				}
			}
			return b_Success;
		}

        /// <summary> This Method creates the AuxEPC config-<see cref="XmlNode"/> from the hardware.</summary>
        /// <param name="GC7890Config">The wanted Configuration from the GC.</param>
        /// <returns>True, if all goes well.</returns>
        /// <exception cref="Exception">A General Exception.</exception>
        private bool CreateAuxEPCConfigFromHardware(GC_Configuration GC7890Config)
		{
			m_AuxEPCConfig.Clear();
			XmlHelper helper = new XmlHelper();

			bool b_Success = true;
			// Fixed.APC must not be null here.
			for (int AuxIndex = 0; AuxIndex < GC7890Config.Fixed.APC.Length; AuxIndex++)
			{
				if (GC7890Config.Fixed.APC[AuxIndex].ConfiguredForGC)
				{
					// 3 AuxEPCConfigs per APC.
                    string sContainerName = "AuxEPC";
                    for (int Channel = 0; Channel < 3; Channel++)
					{
                        AuxEPCConfig Conf = new AuxEPCConfig(
                            GetWorkingConfigurationListNode(sContainerName + "List"), 
                            GetTemplateNode(sContainerName, "default"),
                            GC7890Config.Fixed.APC[AuxIndex], 
                            AuxIndex * 3 + Channel);
						if (Conf.Create())
						{
							m_AuxEPCConfig.Add(Conf);
						}
						else
						{
							b_Success = false;
						}
					}
				}
			}
			return b_Success;
		}

        /// <summary> This Method creates the AuxPCM config-<see cref="XmlNode"/> from the hardware.</summary>
        /// <param name="GC7890Config">The wanted Configuration from the GC.</param>
        /// <returns>True, if all goes well.</returns>
        /// <exception cref="Exception">A General Exception.</exception>
        private bool CreateAuxPCMConfigFromHardware(GC_Configuration GC7890Config)
		{
			m_AuxPCMConfig.Clear();
			XmlHelper helper = new XmlHelper();

			bool b_Success = true;
			for (int AuxIndex = 0; AuxIndex < GC7890Config.Fixed.PCM.Length; AuxIndex++)
			{
				// Fixed.PCM and each entry's EPC must not be null here.
				if (GC7890Config.Fixed.PCM[AuxIndex].EPC.ConfiguredForGC)
				{
					// 2 AuxPCMConfigs per PCM.
                    string sContainerName = "AuxPCM";
					for (int Channel = 0; Channel < 2; Channel++)
					{
                        AuxPCMConfig Conf = new AuxPCMConfig(
                            GetWorkingConfigurationListNode(sContainerName + "List"), 
                            GetTemplateNode(sContainerName, "default"),
                            GC7890Config.Fixed.PCM[AuxIndex], 
                            AuxIndex * 2 + Channel);
						if (Conf.Create())
						{
							m_AuxPCMConfig.Add(Conf);
						}
						else
						{
							b_Success = false;
						}
					}
				}

			}
			return b_Success;
		}

		/// <summary> This Method creates the Valve config-<see cref="XmlNode"/> from the hardware.</summary>
		/// <param name="GC7890Config">The wanted Configuration from the GC.</param>
		/// <returns>True, if all goes well.</returns>
		/// <exception cref="Exception">A General Exception.</exception>
		private bool CreateValveConfigFromHardware(GC_Configuration GC7890Config)
		{
			m_ValveConfig.Clear();
			XmlHelper helper = new XmlHelper();

			bool b_Success = true;
			// Fixed.Valve and Variable.Valve are indexed together, so Variable.Valve needs an
			// entry for every configured valve. The index is the valve ID.
			for (int ValveIndex = 0; ValveIndex < GC7890Config.Fixed.Valve.Length; ValveIndex++)
			{
				if (GC7890Config.Fixed.Valve[ValveIndex].ConfiguredForGC)
				{
                    string sContainerName = "Valve";
					ValveConfig Conf = new ValveConfig(
                        GetWorkingConfigurationListNode(sContainerName + "List"), 
                        GetTemplateNode(sContainerName, "default"),
                        GC7890Config.Fixed.Valve[ValveIndex], 
                        GC7890Config.Variable.Valve[ValveIndex], 
                        ValveIndex);
					if (Conf.Create())
					{
						m_ValveConfig.Add(Conf);
					}
					else
					{
						b_Success = false;
					}
				}
			}
			return b_Success;
		}

		/// <summary> This Method clears all config objects.</summary>
		private void ClearWorkingConfigurationObjects()
		{
			m_MainDeviceConfig = null;

			m_InjectorConfig.Clear();
			m_SamplerConfig = null;
			m_InletConfig.Clear();

			m_ColumnConfig.Clear();
		}

		/// <summary> This Method creates the config-object.</summary>
		/// <returns>True, if all goes well.</returns>
		/// <exception cref="Exception">A General Exception.</exception>
		private bool CreateMainDeviceObjectFromXmlDocument()
		{
			XmlNode nodeWorkingConfigList = GetWorkingConfigurationListNode("MainDeviceList");
			if (null == nodeWorkingConfigList) return false;

			bool b_Success = true;
			XmlHelper helper = new XmlHelper(nodeWorkingConfigList);
			XmlNode node = helper.FindNodeWithNameAndAttribute("Device", "name", "MainDevice");

			m_MainDeviceConfig = new MainDeviceConfig();
			b_Success = m_MainDeviceConfig.CreateFromDeviceNode(node) && b_Success;

			return b_Success;
		}

		/// <summary> This Method creates the config-object.</summary>
		/// <returns>True, if all goes well.</returns>
		/// <exception cref="Exception">A General Exception.</exception>
		private bool CreateSamplerDeviceObjectFromXmlDocument()
		{
			XmlNode nodeWorkingConfigList = GetWorkingConfigurationListNode("SamplerList");
			if (null == nodeWorkingConfigList) return false;

			bool b_Success = true;
			XmlHelper helper = new XmlHelper(nodeWorkingConfigList);
			XmlNode node = helper.FindNodeWithNameAndAttribute("Device", "name", "Sampler");
			// special case - there is no sampler!
			if (null == node) return true;

			m_SamplerConfig = new SamplerConfig();
			b_Success = m_SamplerConfig.CreateFromDeviceNode(node) && b_Success;

			return b_Success;
		}

		/// <summary> This Method creates the config-object.</summary>
		/// <returns>True, if all goes well.</returns>
		/// <exception cref="Exception">A General Exception.</exception>
		private bool CreateInjectorDeviceObjectFromXmlDocument()
		{
			XmlNode nodeWorkingConfigList = GetWorkingConfigurationListNode("InjectorList");
			// Cleared before the null check, so a missing InjectorList leaves the list empty and
			// reports failure.
			m_InjectorConfig.Clear();
			if (null == nodeWorkingConfigList) return false;

			bool b_Success = true;
			XmlHelper helper = new XmlHelper();
			foreach (XmlNode node in nodeWorkingConfigList.ChildNodes)
			{
				string attribValue = null;
				// Children that are not Device elements, or that carry another name attribute, are
				// skipped without counting as a failure.
				if (node.Name != "Device") continue;
				if (!helper.FindAttribute(node, "name", out attribValue)) continue;
				if (attribValue != "Injector") continue;

				// it is an Injector, create it.
				InjectorConfig config = new InjectorConfig();
				if (config.CreateFromDeviceNode(node))
				{
					m_InjectorConfig.Add(config);
				}
				else
				{
					b_Success = false;
				}
			}

			return b_Success;
		}

        /// <summary> This Method creates the config-object.</summary>
        /// <returns>True, if all goes well.</returns>
        /// <exception cref="Exception">A General Exception.</exception>
        private bool CreateInletDeviceObjectFromXmlDocument()
        {
            XmlNode nodeWorkingConfigList = GetWorkingConfigurationListNode("InletList");
            m_InletConfig.Clear();
            if (null == nodeWorkingConfigList) return false;

            bool b_Success = true;
            XmlHelper helper = new XmlHelper();
            foreach (XmlNode node in nodeWorkingConfigList.ChildNodes)
            {
                string attribValue = null;
                if (node.Name != "Device") continue;
                if (!helper.FindAttribute(node, "name", out attribValue)) continue;
                if (attribValue != "Inlet") continue;

                // it is an Inlet, create it.
                InletConfig config = new InletConfig();
                if (config.CreateFromDeviceNode(node))
                {
                    m_InletConfig.Add(config);
                }
                else
                {
                    b_Success = false;
                }
            }

            return b_Success;
        }
        /// <summary> This Method creates the config-object.</summary>
        /// <returns>True, if all goes well.</returns>
        /// <exception cref="Exception">A General Exception.</exception>
        private bool CreateDetectorDeviceObjectFromXmlDocument()
		{
			XmlNode nodeWorkingConfigList = GetWorkingConfigurationListNode("DetectorList");
			m_DetectorConfig.Clear();
			if (null == nodeWorkingConfigList) return false;

			bool b_Success = true;
			XmlHelper helper = new XmlHelper();
			foreach (XmlNode node in nodeWorkingConfigList.ChildNodes)
			{
                string attribValue = null;
				if (node.Name != "Device") continue;
				if (!helper.FindAttribute(node, "name", out attribValue)) continue;
				if (attribValue != "Detector") continue;

				// it is a Detector, create it.
				DetectorConfig config = new DetectorConfig();
				if (config.CreateFromDeviceNode(node))
				{
					m_DetectorConfig.Add(config);
				}
				else
				{
					b_Success = false;
				}
			}

			return b_Success;
		}

        /// <summary> This Method creates the config-object.</summary>
        /// <returns>True, if all goes well.</returns>
        /// <exception cref="Exception">A General Exception.</exception>
        private bool CreateChannelInfoDeviceObjectFromXmlDocument()
		{
			XmlNode nodeWorkingConfigList = GetWorkingConfigurationListNode("ChannelInfoList");
			m_ChannelInfoConfig.Clear();
			if (null == nodeWorkingConfigList) return false;

			bool b_Success = true;
			XmlHelper helper = new XmlHelper();

			foreach (XmlNode node in nodeWorkingConfigList.ChildNodes)
			{
                string attribValue = null;
				if (node.Name != "Device") continue;
				if (!helper.FindAttribute(node, "name", out attribValue)) continue;
				if (attribValue != "ChannelInfo") continue;

				// it is an ChannelInfo, create it.
				ChannelInfoConfig config = new ChannelInfoConfig();
				if (config.CreateFromDeviceNode(node))
				{
					m_ChannelInfoConfig.Add(config);
				}
				else
				{
					b_Success = false;
				}
			}
			return b_Success;
		}
        /// <summary> This Method creates the config-object.</summary>
        /// <returns>True, if all goes well.</returns>
        /// <exception cref="Exception">A General Exception.</exception>
        private bool CreateOvenDeviceObjectFromXmlDocument()
		{
			XmlNode nodeWorkingConfigList = GetWorkingConfigurationListNode("OvenList");
			// A missing OvenList returns false and leaves m_OvenConfig as it was.
			if (null == nodeWorkingConfigList) return false;

			bool b_Success = true;
			XmlHelper helper = new XmlHelper(nodeWorkingConfigList);
			XmlNode node = helper.FindNodeWithNameAndAttribute("Device", "name", "Oven");

			m_OvenConfig = new OvenConfig();
			b_Success = m_OvenConfig.CreateFromDeviceNode(node) && b_Success;

			return b_Success;
		}

        /// <summary> This Method creates the config-object.</summary>
        /// <returns>True, if all goes well.</returns>
        /// <exception cref="Exception">A General Exception.</exception>
        private bool CreateColumnDeviceObjectFromXmlDocument()
		{
			XmlNode nodeWorkingConfigList = GetWorkingConfigurationListNode("ColumnList");
			m_ColumnConfig.Clear();
			if (null == nodeWorkingConfigList) return false;

			bool b_Success = true;
			XmlHelper helper = new XmlHelper();
			foreach (XmlNode node in nodeWorkingConfigList.ChildNodes)
			{
                string attribValue = null;
				if (node.Name != "Device") continue;
				if (!helper.FindAttribute(node, "name", out attribValue)) continue;
				if (attribValue != "Column") continue;

				// it is a Column, create it.
				ColumnConfig config = new ColumnConfig();
				if (config.CreateFromDeviceNode(node))
				{
					m_ColumnConfig.Add(config);
				}
				else
				{
					b_Success = false;
				}
			}
			return b_Success;
		}

        /// <summary> This Method creates the config-object.</summary>
        /// <returns>True, if all goes well.</returns>
        /// <exception cref="Exception">A General Exception.</exception>
        private bool CreateAuxEPCDeviceObjectFromXmlDocument()
		{
			XmlNode nodeWorkingConfigList = GetWorkingConfigurationListNode("AuxEPCList");
			m_AuxEPCConfig.Clear();
			if (null == nodeWorkingConfigList) return false;

			bool b_Success = true;
			XmlHelper helper = new XmlHelper();
			foreach (XmlNode node in nodeWorkingConfigList.ChildNodes)
			{
                string attribValue = null;
				if (node.Name != "Device") continue;
				if (!helper.FindAttribute(node, "name", out attribValue)) continue;
				if (attribValue != "AuxEPC") continue;

				// it is a AuxEPC, create it.
				AuxEPCConfig config = new AuxEPCConfig();
				if (config.CreateFromDeviceNode(node))
				{
					m_AuxEPCConfig.Add(config);
				}
				else
				{
					b_Success = false;
				}
			}
			return b_Success;
		}

        /// <summary> This Method creates the config-object.</summary>
        /// <returns>True, if all goes well.</returns>
        /// <exception cref="Exception">A General Exception.</exception>
        private bool CreateAuxPCMDeviceObjectFromXmlDocument()
		{
			XmlNode nodeWorkingConfigList = GetWorkingConfigurationListNode("AuxPCMList");
			m_AuxPCMConfig.Clear();
			if (null == nodeWorkingConfigList) return false;

			bool b_Success = true;
			XmlHelper helper = new XmlHelper();
			foreach (XmlNode node in nodeWorkingConfigList.ChildNodes)
			{
                string attribValue = null;
				if (node.Name != "Device") continue;
				if (!helper.FindAttribute(node, "name", out attribValue)) continue;
				if (attribValue != "AuxPCM") continue;

				// it is a AuxPCM, create it.
				AuxPCMConfig config = new AuxPCMConfig();
				if (config.CreateFromDeviceNode(node))
				{
					m_AuxPCMConfig.Add(config);
				}
				else
				{
					b_Success = false;
				}
			}
			return b_Success;
		}

        /// <summary> This Method creates the config-object.</summary>
        /// <returns>True, if all goes well.</returns>
        /// <exception cref="Exception">A General Exception.</exception>
        private bool CreateValveDeviceObjectFromXmlDocument()
		{
			XmlNode nodeWorkingConfigList = GetWorkingConfigurationListNode("ValveList");
			m_ValveConfig.Clear();
			if (null == nodeWorkingConfigList) return false;

			bool b_Success = true;
			XmlHelper helper = new XmlHelper();
            foreach (XmlNode node in nodeWorkingConfigList.ChildNodes)
            {
                string attribValue = null;
                if (node.Name != "Device") continue;
                if (!helper.FindAttribute(node, "name", out attribValue)) continue;
                if (attribValue != "Valve") continue;

                // it is a Valve, create it.
                ValveConfig config = new ValveConfig();
                if (config.CreateFromDeviceNode(node))
                {
                    m_ValveConfig.Add(config);
                }
                else
                {
                    b_Success = false;
                }
            }


			return b_Success;
		}
		#endregion

        /// <summary>
        /// OLDER is the value m_ConfigVersionState holds before any load, because it comes first.
        /// </summary>
        public enum ConfigurationVersionState
        {
            OLDER,
            EQUAL,
            NEWER,
        }

    }
}
