/*
 * Models an oven as three configuration pieces (fixed, variable and extended), each bound to its
 * own child of the oven's device node. OvenConfig either builds them from supplied device info
 * objects with Create, or rebuilds them from an existing node with CreateFromDeviceNode. On
 * creation, the fixed and variable parts turn the info objects into strings and store them as
 * named parameters. The extended part's limits are written only through its property setters.
 * After creation, the cryo type is copied from the fixed part into the extended part. Every step
 * reports success as a bool combined with &=.
 */
using System;
using System.Xml;
using Agilent.Analytical.WS7890.Client;

using System.Globalization;

namespace GC7890ConfigHelper
{
	public class OvenConfig : DeviceConfig
	{
		/// <summary>
		/// The two source objects from the constructor. They are kept until Create passes them to
		/// the fixed and variable sub-configs.
		/// </summary>
		private CryoTypeID m_FixedConfig;
		private OvenInfo m_VariableConfig;
		private OvenFixedConfig m_OvenFixedConfig;
		private OvenVariableConfig m_OvenVariableConfig;
		private OvenExtendedConfig m_OvenExtendedConfig;

		public OvenConfig(XmlNode OvenListNode, XmlNode OvenTemplateNode, CryoTypeID FixedConfig, OvenInfo VariableConfig) : base(OvenListNode, OvenTemplateNode)
		{
			m_FixedConfig = FixedConfig;
			m_VariableConfig = VariableConfig;
		}

		/// <summary>
		/// Builds the fixed, then the variable, then the extended part, each on its own child of
		/// m_DeviceNode. base.Create runs only when all three have succeeded.
		/// </summary>
		internal override bool Create()
		{
			bool bSuccess = true;			

			// create fixed config node
            m_OvenFixedConfig = new OvenFixedConfig(GetFixedNode(m_DeviceNode), m_FixedConfig);
            bSuccess &= m_OvenFixedConfig.Create();

			//create variable config node
            m_OvenVariableConfig = new OvenVariableConfig(GetVariableNode(m_DeviceNode), m_VariableConfig);
            bSuccess &= m_OvenVariableConfig.Create();

			// create extended config node

            m_OvenExtendedConfig = new OvenExtendedConfig(GetExtendedNode(m_DeviceNode));
            bSuccess &= m_OvenExtendedConfig.Create();
		    if (bSuccess)
			    base.Create();

		    // Runs whether or not creation succeeded. It needs m_OvenFixedConfig.CryoType, which
		    // OvenFixedConfig.Create has just set, and writes it to the extended node through the
		    // CryoType setter.
		    UpdateExtendedFromFixedAndVariableConfig();
			return bSuccess;

		}

		/// <summary>
		/// Leaves both info objects unset. CreateFromDeviceNode fills the sub-configs without them.
		/// </summary>
		public OvenConfig()
		{
		}

		/// <summary>
		/// The base call comes first, and the sub-config nodes are then looked up from m_DeviceNode
		/// and read from XML. Unlike Create, this path does not copy the cryo type across, so the
		/// extended CryoType is whatever the node already holds.
		/// </summary>
		public override bool CreateFromDeviceNode(XmlNode WorkingConfigurationDeviceNode)
		{
			bool bSuccess = true;
			bSuccess &= base.CreateFromDeviceNode(WorkingConfigurationDeviceNode);

			// create fixed config node
			m_OvenFixedConfig = new OvenFixedConfig(GetFixedNode(m_DeviceNode));
			bSuccess &= m_OvenFixedConfig.InitializeFromXml();

			//create variable config node
			m_OvenVariableConfig = new OvenVariableConfig(GetVariableNode(m_DeviceNode));
			bSuccess &= m_OvenVariableConfig.InitializeFromXml();

			// create extended config node
			m_OvenExtendedConfig = new OvenExtendedConfig(GetExtendedNode(m_DeviceNode));
			bSuccess &= m_OvenExtendedConfig.InitializeFromXml();

			return bSuccess;
		}

		/// <summary>
		/// These accessors return null until Create or CreateFromDeviceNode has run.
		/// </summary>
		public OvenFixedConfig FixedConfiguration { get { return m_OvenFixedConfig; } }
		public OvenVariableConfig VariableConfiguration { get { return m_OvenVariableConfig; } }
		public OvenExtendedConfig ExtendedConfiguration { get { return m_OvenExtendedConfig; } }

		internal void UpdateExtendedFromFixedAndVariableConfig()
		{
		    m_OvenExtendedConfig.CryoType = m_OvenFixedConfig.CryoType;
		}
	}

	// configuration helper for the oven fixed config
	public class OvenFixedConfig : FixedConfig
	{
		/// <summary>
		/// On Create, the cryo type comes from the CryoTypeID passed in; on InitializeFromXml, it
		/// comes from the node's CryoType parameter.
		/// </summary>
		protected CryoTypeID m_FixedConfig;
		private string m_CryoType;
		public string CryoType { get { return m_CryoType; } }

		public OvenFixedConfig(XmlNode FixedNode, CryoTypeID FixedConfig) : base(FixedNode)
		{
			m_FixedConfig = FixedConfig;
		}

		internal override bool Create()
		{
			bool bSuccess = true;
			bSuccess &= base.Create();
			// The stored string is the ToString form of the CryoTypeID. OvenConfig later copies
			// this same text into the extended config.
			m_CryoType = m_FixedConfig.ToString();
			bSuccess &= AssignParameterValue("CryoType", m_CryoType);
			return bSuccess;
		}

		/// <summary>
		/// Constructor for reading an existing node. m_FixedConfig stays unset, so this form pairs
		/// with InitializeFromXml rather than Create.
		/// </summary>
		public OvenFixedConfig(XmlNode FixedNode) : base(FixedNode) {}

		public override bool InitializeFromXml()
		{
			bool bSuccess = true;
			bSuccess &= base.InitializeFromXml();
			bSuccess &= GetParameterValueAsString("CryoType", out m_CryoType);
			return bSuccess;
		}
	}

	// configuration helper for the oven variable config
	public class OvenVariableConfig : VariableConfig
	{
		// Initialized in constructor
		protected OvenInfo m_VariableConfig;
		/// <summary>
		/// Voltage and Type are kept as the strings produced by ToString on the info values,
		/// SlowFan as a bool and MaximumTemperature as a double.
		/// </summary>
		protected string m_Voltage;
		public string Voltage {get {return m_Voltage;}}

		protected string m_Type;
		public string Type {get {return m_Type;}}

		protected bool m_SlowFan;
		public bool SlowFan {get {return m_SlowFan;}}

		protected double m_MaximumTemperature;
		public double MaximumTemperature {get {return m_MaximumTemperature;}}

		public OvenVariableConfig(XmlNode VariableNode, OvenInfo VariableConfig) : base(VariableNode)
		{
			m_VariableConfig = VariableConfig;
		}

		internal override bool Create()
		{
			bool bSuccess = true;
			bSuccess &= base.Create();
			// The four values are copied out of the OvenInfo before any parameter is written, so
			// the getters answer even if an assignment fails. A failing AssignParameterValue makes
			// the result false, but the remaining ones still run.
			m_Voltage = m_VariableConfig.Voltage.ToString();
			m_Type = m_VariableConfig.Type.ToString();
			m_SlowFan = m_VariableConfig.SlowFan;
			m_MaximumTemperature = m_VariableConfig.MaximumTemperature;
			bSuccess &= AssignParameterValue("Voltage", m_Voltage);
			bSuccess &= AssignParameterValue("Type", m_Type);
			bSuccess &= AssignParameterValue("SlowFan", m_SlowFan.ToString());
			// InvariantCulture keeps the decimal point fixed, so 325.5 is written as "325.5" even
			// where the current culture would use a comma. Every double setter in this file
			// formats the same way.
			bSuccess &= AssignParameterValue("MaximumTemperature", m_MaximumTemperature.ToString(CultureInfo.InvariantCulture));
			return bSuccess;
		}

		public OvenVariableConfig(XmlNode FixedNode) : base(FixedNode) {}

		public override bool InitializeFromXml()
		{
			bool bSuccess = true;
			bSuccess &= base.InitializeFromXml();
			bSuccess &= GetParameterValueAsString("Voltage", out m_Voltage);
			bSuccess &= GetParameterValueAsString("Type", out m_Type);
			bSuccess &= GetParameterValueAsBool("SlowFan", out m_SlowFan);
			bSuccess &= GetParameterValueAsDouble("MaximumTemperature", out m_MaximumTemperature);
			return bSuccess;
		}
	}

	// configuration helper for the oven extended config
	public class OvenExtendedConfig : ExtendedConfig
	{
		/// <summary>
		/// Each limit setter writes the field and assigns the parameter at once, formatting doubles
		/// in the invariant culture. For example, setting MinTemperature to -80.5 writes "-80.5".
		/// </summary>
		private double m_MinTemperature;
		public double MinTemperature { get { return m_MinTemperature; } set { m_MinTemperature = value; AssignParameterValue("MinTemperature", m_MinTemperature.ToString(CultureInfo.InvariantCulture)); } }

		private double m_MaxTemperature;
		public double MaxTemperature { get { return m_MaxTemperature; } set { m_MaxTemperature = value; AssignParameterValue("MaxTemperature", m_MaxTemperature.ToString(CultureInfo.InvariantCulture)); } }

		private string m_CryoType;
		public string CryoType { get { return m_CryoType; } set { m_CryoType = value; AssignParameterValue("CryoType", m_CryoType); } }

		private double m_MinEquilibrationTime;
		public double MinEquilibrationTime { get { return m_MinEquilibrationTime; } set { m_MinEquilibrationTime = value; AssignParameterValue("MinEquilibrationTime", m_MinEquilibrationTime.ToString(CultureInfo.InvariantCulture)); } }

		private double m_MaxEquilibrationTime;
		public double MaxEquilibrationTime { get { return m_MaxEquilibrationTime; } set { m_MaxEquilibrationTime = value; AssignParameterValue("MaxEquilibrationTime", m_MaxEquilibrationTime.ToString(CultureInfo.InvariantCulture)); } }

		private double m_MinCryoTimeout;
		public double MinCryoTimeout { get { return m_MinCryoTimeout; } set { m_MinCryoTimeout = value; AssignParameterValue("MinCryoTimeout", m_MinCryoTimeout.ToString(CultureInfo.InvariantCulture)); } }

		private double m_MaxCryoTimeout;
		public double MaxCryoTimeout { get { return m_MaxCryoTimeout; } set { m_MaxCryoTimeout = value; AssignParameterValue("MaxCryoTimeout", m_MaxCryoTimeout.ToString(CultureInfo.InvariantCulture)); } }

		private double m_MaxTemperatureRate;
		public double MaxTemperatureRate { get { return m_MaxTemperatureRate; } set { m_MaxTemperatureRate = value; AssignParameterValue("MaxTemperatureRate", m_MaxTemperatureRate.ToString(CultureInfo.InvariantCulture)); } }

		private double m_MinNoneCryo;
		public double MinNoneCryo { get { return m_MinNoneCryo; } set { m_MinNoneCryo = value; AssignParameterValue("MinNoneCryo", m_MinNoneCryo.ToString(CultureInfo.InvariantCulture)); } }

		private double m_MinCO2Cryo;
		public double MinCO2Cryo { get { return m_MinCO2Cryo; } set { m_MinCO2Cryo = value; AssignParameterValue("MinCO2Cryo", m_MinCO2Cryo.ToString(CultureInfo.InvariantCulture)); } }

        private double m_MinN2Cryo;
        public double MinN2Cryo { get { return m_MinN2Cryo; } set { m_MinN2Cryo = value; AssignParameterValue("MinN2Cryo", m_MinN2Cryo.ToString(CultureInfo.InvariantCulture)); } }


		public OvenExtendedConfig(XmlNode ExtendedNode) : base(ExtendedNode) {}

		/// <summary>
		/// Only the base creation runs, so none of the limits is assigned here. CryoType is set
		/// afterwards by OvenConfig, and the others are set by whoever calls the setters.
		/// </summary>
		internal override bool Create()
		{
			bool bSuccess = true;
			bSuccess &= base.Create();
			return bSuccess;
		}

		public override bool InitializeFromXml()
		{
			bool bSuccess = true;
			// Reads all eleven parameters even if one fails, because &= evaluates each call. The
			// out arguments mean every field is replaced on each call.
			bSuccess &= base.InitializeFromXml();
			bSuccess &= GetParameterValueAsDouble("MinTemperature", out m_MinTemperature);
			bSuccess &= GetParameterValueAsDouble("MaxTemperature", out m_MaxTemperature);
			bSuccess &= GetParameterValueAsString("CryoType", out m_CryoType);
			bSuccess &= GetParameterValueAsDouble("MinEquilibrationTime", out m_MinEquilibrationTime);
			bSuccess &= GetParameterValueAsDouble("MaxEquilibrationTime", out m_MaxEquilibrationTime);
			bSuccess &= GetParameterValueAsDouble("MinCryoTimeout", out m_MinCryoTimeout);
			bSuccess &= GetParameterValueAsDouble("MaxCryoTimeout", out m_MaxCryoTimeout);
			bSuccess &= GetParameterValueAsDouble("MaxTemperatureRate", out m_MaxTemperatureRate);
			bSuccess &= GetParameterValueAsDouble("MinNoneCryo", out m_MinNoneCryo);
			bSuccess &= GetParameterValueAsDouble("MinCO2Cryo", out m_MinCO2Cryo);
			bSuccess &= GetParameterValueAsDouble("MinN2Cryo", out m_MinN2Cryo);
			return bSuccess;
		}

		/// <summary>
		/// Returns the fixed name DummyOven rather than looking anything up in the node.
		/// </summary>
		protected override string BuildDeviceName()
		{
			return "DummyOven";
		}
	}
}
