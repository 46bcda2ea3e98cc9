/*
 * Builds and reloads the sampler configuration as a tree of helpers over XML nodes. SamplerConfig
 * owns an extended part plus a controller and a tray. Each of these is itself a DeviceConfig with
 * fixed and extended parts, and the tray has a variable part too. On the create path, device info
 * objects become named parameters, and selected fixed values are then copied into the extended
 * parts. On the reload path, each helper is constructed from an existing node and reads its
 * parameters back. If the sampler info has no controller, no sub-config is built at all.
 */
using System.Xml;
using Agilent.Analytical.WS7890.Client;

namespace GC7890ConfigHelper
{
	public class SamplerConfig : DeviceConfig
	{
		private ALSInfo m_FixedConfig;
		private ALSVariableInfo m_VariableConfig;
		/// <summary>
		/// Name returned by the sampler extended config's BuildDeviceName on the create path.
		/// </summary>
		private string m_sDefaultDeviceName;

		private SamplerExtendedConfig m_ExtendedConfig;
		private SamplerControllerConfig m_SamplerControllerConfig;
		private TrayConfig m_TrayConfig;

		public SamplerConfig(XmlNode SamplerListNode, XmlNode SamplerTemplateNode, ALSInfo FixedConfig, ALSVariableInfo VariableConfig, string sDefaultDeviceName) : base(SamplerListNode, SamplerTemplateNode)
		{
			m_FixedConfig = FixedConfig;
			m_VariableConfig = VariableConfig;
			m_sDefaultDeviceName = sDefaultDeviceName;
		}

		/// <summary>
		/// When the fixed info has no controller, nothing is built and true is returned, so all
		/// three configuration accessors stay null.
		/// </summary>
		internal override bool Create()
		{
			// special case - there is no sampler!
			if (m_FixedConfig.Controller == null)
				return true;

			bool bSuccess = true;

			// create controller
			m_SamplerControllerConfig = new SamplerControllerConfig(GetSamplerConfigSubNode(@"Controller"), m_FixedConfig.Controller);
			bSuccess &= m_SamplerControllerConfig.Create();

			// create tray
			m_TrayConfig = new TrayConfig(GetSamplerConfigSubNode(@"Tray"), m_FixedConfig.Tray, m_VariableConfig.Tray);
			bSuccess &= m_TrayConfig.Create();

			// create sampler extended config
			m_ExtendedConfig = new SamplerExtendedConfig(GetExtendedNode(m_DeviceNode), m_sDefaultDeviceName);
			bSuccess &= m_ExtendedConfig.Create();

			// if this succeeded, do the baseclass extended set up
			if (bSuccess)
				base.Create();

			return bSuccess;
		}
		/// <summary>
		/// Leaves the info objects and the default name unset. Such an instance is filled by
		/// CreateFromDeviceNode.
		/// </summary>
		public SamplerConfig()
		{
		}

		/// <summary>
		/// Controller and tray read their own XML inside their constructors. Only the base call and
		/// the sampler extended read feed the returned flag.
		/// </summary>
		public override bool CreateFromDeviceNode(XmlNode WorkingConfigurationDeviceNode)
		{
			bool bSuccess = true;
			bSuccess &= base.CreateFromDeviceNode(WorkingConfigurationDeviceNode);

			// create controller
			m_SamplerControllerConfig = new SamplerControllerConfig(GetSamplerConfigSubNode(@"Controller"));

			// create tray
			m_TrayConfig = new TrayConfig(GetSamplerConfigSubNode(@"Tray"));

			// create sampler extended config
			m_ExtendedConfig = new SamplerExtendedConfig(GetExtendedNode(m_DeviceNode));
			bSuccess &= m_ExtendedConfig.InitializeFromXml();

			return bSuccess;
		}

	    public SamplerExtendedConfig ExtendedConfiguration
		{
			get{return m_ExtendedConfig;}
		}
		public SamplerControllerConfig ControllerConfiguration
		{
			get{return m_SamplerControllerConfig;}
		}
		public TrayConfig TrayConfiguration
		{
			get{return m_TrayConfig;}
		}

		/// <summary>
		/// Thin wrapper over the base GetConfigSubNode, called with the names Controller and Tray.
		/// </summary>
		private XmlNode GetSamplerConfigSubNode(string sKindOfTemplate)
		{
			return GetConfigSubNode(sKindOfTemplate);
		}
	}

	// configuration helper for the sampler extended config
	public class SamplerExtendedConfig : ExtendedConfig
	{
		/// <summary>
		/// Set only by the two-argument constructor. After the one-argument constructor it stays
		/// null, and BuildDeviceName returns null.
		/// </summary>
		protected string m_sDefaultDeviceName;

		public SamplerExtendedConfig(XmlNode ExtendedNode, string sDefaultDeviceName) : base(ExtendedNode)
		{
			m_sDefaultDeviceName = sDefaultDeviceName;
		}

		internal override bool Create()
		{
			bool bSuccess = true;
			bSuccess &= base.Create();
			return bSuccess;
		}

		public SamplerExtendedConfig(XmlNode ExtendedNode) : base(ExtendedNode) {}

		public override bool InitializeFromXml()
		{
			bool bSuccess = true;
			bSuccess &= base.InitializeFromXml();
			return bSuccess;
		}

		protected override string BuildDeviceName()
		{
			return m_sDefaultDeviceName;
		}
	}

	public class SamplerControllerConfig : DeviceConfig
	{
		private SamplerControllerFixedConfig m_FixedConfig;
		private SamplerControllerExtendedConfig m_ExtendedConfig;


		/// <summary>
		/// Both helpers are built here rather than in Create, so Create only fills nodes that
		/// already have their helpers.
		/// </summary>
		public SamplerControllerConfig(XmlNode ControllerNode, ALSControllerInfo FixedConfig) : base(ControllerNode)
		{
			m_FixedConfig = new SamplerControllerFixedConfig(GetFixedNode(ControllerNode), FixedConfig);
			// The extended helper gets the placeholder NotNeeded, which is exactly what its
			// BuildDeviceName returns.
			m_ExtendedConfig = new SamplerControllerExtendedConfig(GetExtendedNode(ControllerNode), @"NotNeeded");
		}

		/// <summary>
		/// Fixed is created first and the Model copy runs last, after both parts exist. The
		/// returned flag reflects the extended Create.
		/// </summary>
		internal override bool Create()
		{
			m_FixedConfig.Create();
			bool bSuccess = m_ExtendedConfig.Create();
			UpdateExtendedFromFixedAndVariableConfig();
			return bSuccess;
		}

		/// <summary>
		/// Copies the model reported by the fixed part into the extended part. The Model setter
		/// also assigns the Model parameter.
		/// </summary>
		internal void UpdateExtendedFromFixedAndVariableConfig()
		{
			m_ExtendedConfig.Model = m_FixedConfig.Model;
		}

		/// <summary>
		/// Reload path: both parts are read from the working-configuration node during
		/// construction. A constructor cannot return a value, so the read results are not reported
		/// to the caller.
		/// </summary>
		public SamplerControllerConfig(XmlNode ControllerWorkingConfigNode) : base(ControllerWorkingConfigNode)
		{
			m_FixedConfig = new SamplerControllerFixedConfig(GetFixedNode(ControllerWorkingConfigNode));
			m_FixedConfig.InitializeFromXml();
			m_ExtendedConfig = new SamplerControllerExtendedConfig(GetExtendedNode(ControllerWorkingConfigNode));
			m_ExtendedConfig.InitializeFromXml();
		}


		public SamplerControllerFixedConfig FixedConfiguration
		{
			get{return m_FixedConfig;}
		}
		public SamplerControllerExtendedConfig ExtendedConfiguration
		{
			get{return m_ExtendedConfig;}
		}
	}


	// configuration helper for the standard fixed config
	public class SamplerControllerFixedConfig : StandardFixedConfig
	{
		/// <summary>
		/// Adds no parameters of its own. Both constructors forward to StandardFixedConfig, and
		/// InitializeFromXml only runs the base read.
		/// </summary>
		public SamplerControllerFixedConfig(XmlNode FixedNode, ALSControllerInfo FixedConfig) : base(FixedNode, FixedConfig) {}
		public SamplerControllerFixedConfig(XmlNode FixedNode) : base(FixedNode) {}

		public override bool InitializeFromXml()
		{
			bool bSuccess = true;
			bSuccess &= base.InitializeFromXml();
			return bSuccess;
		}
	}

	// configuration helper for the sampler controller extended config
	public class SamplerControllerExtendedConfig : ExtendedConfig
	{
		protected string m_sDefaultDeviceName;

		private string m_Model;
		/// <summary>
		/// Model is the controller's only extended parameter. The owner's copy step sets it on
		/// creation, and InitializeFromXml reads it back.
		/// </summary>
		public string Model { get { return m_Model; } set { m_Model = value; AssignParameterValue("Model", m_Model); } }

		public SamplerControllerExtendedConfig(XmlNode ExtendedNode, string sDefaultDeviceName) : base(ExtendedNode)
		{
			m_sDefaultDeviceName = sDefaultDeviceName;
		}

		internal override bool Create()
		{
			bool bSuccess = true;
			bSuccess &= base.Create();
			return bSuccess;
		}

		public SamplerControllerExtendedConfig(XmlNode ExtendedNode) : base(ExtendedNode) {}

		public override bool InitializeFromXml()
		{
			bool bSuccess = true;
			bSuccess &= base.InitializeFromXml();
			bSuccess &= GetParameterValueAsString("Model", out m_Model);
			return bSuccess;
		}


		protected override string BuildDeviceName()
		{
			return m_sDefaultDeviceName;
		}
	}


	public class TrayConfig : DeviceConfig
	{
		private TrayFixedConfig m_FixedConfig;
		private TrayVariableConfig m_VariableConfig;
		private TrayExtendedConfig m_ExtendedConfig;

		/// <summary>
		/// All three helpers are made here from the tray node's children. The extended one gets the
		/// placeholder name NotNeeded.
		/// </summary>
		public TrayConfig(XmlNode TrayNode, ALSTrayInfo FixedConfig, ALSVariableInfoTray VariableConfig) : base(TrayNode)
		{
			m_FixedConfig = new TrayFixedConfig(GetFixedNode(TrayNode), FixedConfig);
			m_VariableConfig = new TrayVariableConfig(GetVariableNode(TrayNode), VariableConfig);
			m_ExtendedConfig = new TrayExtendedConfig(GetExtendedNode(TrayNode), @"NotNeeded");
		}

		/// <summary>
		/// All three parts are created, and then fixed values are copied into the extended part.
		/// Because the copy runs after TrayExtendedConfig.Create, its InstallRequest value replaces
		/// the one Create wrote from Installed.
		/// </summary>
		internal override bool Create()
		{
			bool bSuccess = true;
			bSuccess &= m_FixedConfig.Create();
			bSuccess &= m_VariableConfig.Create();
			bSuccess &= m_ExtendedConfig.Create();
			UpdateExtendedFromFixedAndVariableConfig();
			return bSuccess;
		}

		internal void UpdateExtendedFromFixedAndVariableConfig()
		{
			// Installed and InstallRequest both take the fixed Present flag. For example, a fixed
			// part with Present true and 100 positions leaves the extended part with Installed
			// true, InstallRequest true and Positions 100.
			m_ExtendedConfig.Positions = m_FixedConfig.Positions;
			m_ExtendedConfig.Installed = m_FixedConfig.Present;
			m_ExtendedConfig.InstallRequest = m_FixedConfig.Present;
			m_ExtendedConfig.Model = m_FixedConfig.Model;
			m_ExtendedConfig.BCRInstalled = m_FixedConfig.BCRPresent;
		}

		/// <summary>
		/// Reload path, mirroring SamplerControllerConfig: each part is built on its child node and
		/// read at once, and the read results are not passed on.
		/// </summary>
		public TrayConfig(XmlNode TrayWorkingConfigNode) : base(TrayWorkingConfigNode)
		{
			m_FixedConfig = new TrayFixedConfig(GetFixedNode(TrayWorkingConfigNode));
			m_FixedConfig.InitializeFromXml();
			m_VariableConfig = new TrayVariableConfig(GetVariableNode(TrayWorkingConfigNode));
			m_VariableConfig.InitializeFromXml();
			m_ExtendedConfig = new TrayExtendedConfig(GetExtendedNode(TrayWorkingConfigNode));
			m_ExtendedConfig.InitializeFromXml();
		}

		public TrayFixedConfig FixedConfiguration
		{
			get{return m_FixedConfig;}
		}
		public TrayVariableConfig VariableConfiguration
		{
			get{return m_VariableConfig;}
		}
		public TrayExtendedConfig ExtendedConfiguration
		{
			get{return m_ExtendedConfig;}
		}
	}


	public class TrayFixedConfig : StandardFixedConfig
	{
		protected ALSTrayInfo m_FixedConfig;

		protected bool m_bBCRPresent;
		/// <summary>
		/// BCR presence and position count. They are set from the ALSTrayInfo on Create, or from
		/// the BCRPresent and Positions parameters on reload.
		/// </summary>
		protected int m_Positions;

		public int Positions {get {return m_Positions;}}

		public bool BCRPresent {get {return m_bBCRPresent;}}

		public TrayFixedConfig(XmlNode FixedNode, ALSTrayInfo FixedConfig) : base(FixedNode, FixedConfig)
		{
			m_FixedConfig = FixedConfig;
		}
		internal override bool Create()
		{
			bool bSuccess = true;
			// Base creation runs first, then the two tray values are cached. The parameters take
			// their text from the same info object that the cached values came from.
			bSuccess &= base.Create();
			m_bBCRPresent = m_FixedConfig.BCRPresent;
			m_Positions = m_FixedConfig.Positions;
			// A bool is written as "True" or "False" and an int in decimal digits, so 96 positions
			// becomes "96".
			bSuccess &= AssignParameterValue("BCRPresent", m_FixedConfig.BCRPresent.ToString());
			bSuccess &= AssignParameterValue("Positions", m_FixedConfig.Positions.ToString());
			return bSuccess;
		}
		public TrayFixedConfig(XmlNode FixedNode) : base(FixedNode) {}
		public override bool InitializeFromXml()
		{
			bool bSuccess = true;
			bSuccess &= base.InitializeFromXml();
			bSuccess &= GetParameterValueAsBool("BCRPresent", out m_bBCRPresent);
			bSuccess &= GetParameterValueAsInt("Positions", out m_Positions);
			return bSuccess;
		}
	}

	// configuration helper for the sample tray variable config
	public class TrayVariableConfig : VariableConfig
	{
		protected ALSVariableInfoTray m_VariableConfig;

		public TrayVariableConfig(XmlNode VariableNode, ALSVariableInfoTray VariableConfig) : base(VariableNode)
		{
			m_VariableConfig = VariableConfig;
		}

		/// <summary>
		/// Returns true without calling the base Create or writing any parameter. The tray info in
		/// m_VariableConfig is not read here.
		/// </summary>
		internal override bool Create()
		{
			bool bSuccess = true;
			// no options in the current revision
			return bSuccess;
		}

		public TrayVariableConfig(XmlNode VariableNode) : base(VariableNode) {}
		public override bool InitializeFromXml()
		{
			bool bSuccess = true;
			bSuccess &= base.InitializeFromXml();
			return bSuccess;
		}
	}

	// configuration helper for the sample tray extended config
	public class TrayExtendedConfig : ExtendedConfig
	{
		/// <summary>
		/// NotNeeded on the create path. The one-argument constructor leaves it null, and
		/// BuildDeviceName returns it as is.
		/// </summary>
		protected string m_sDefaultDeviceName;

		private bool m_InstallRequest;
		/// <summary>
		/// Each setter writes the field and the parameter together. TrayConfig drives Positions,
		/// Model, BCRInstalled and InstallRequest through these setters after creation.
		/// </summary>
		public bool InstallRequest { get { return m_InstallRequest; } set { m_InstallRequest = value; AssignParameterValue("InstallRequest", m_InstallRequest.ToString()); } }

		private int m_Positions;
		public int Positions { get { return m_Positions; } set { m_Positions = value; AssignParameterValue("Positions", m_Positions.ToString()); } }

		private string m_Model;
		public string Model { get { return m_Model; } set { m_Model = value; AssignParameterValue("Model", m_Model); } }

		private bool m_BCRInstalled;
		public bool BCRInstalled { get { return m_BCRInstalled; } set { m_BCRInstalled = value; AssignParameterValue("BCRInstalled", m_BCRInstalled.ToString()); } }

		public TrayExtendedConfig(XmlNode ExtendedNode, string sDefaultDeviceName) : base(ExtendedNode)
		{
			m_sDefaultDeviceName = sDefaultDeviceName;
		}

		internal override bool Create()
		{
			bool bSuccess = true;
			bSuccess &= base.Create();
			// InstallRequest is seeded from the base Installed value and written after the base
			// creation. TrayConfig overwrites it afterwards with the fixed Present flag.
			m_InstallRequest = Installed;
			bSuccess &= AssignParameterValue("InstallRequest", m_InstallRequest.ToString());
			return bSuccess;
		}

		public TrayExtendedConfig(XmlNode ExtendedNode) : base(ExtendedNode) { }

		public override bool InitializeFromXml()
		{
			bool bSuccess = true;
			// Reads the four tray parameters. Every read runs because &= does not short-circuit,
			// and each out field is replaced even when its read fails.
			bSuccess &= base.InitializeFromXml();
			bSuccess &= GetParameterValueAsBool("InstallRequest", out m_InstallRequest);
			bSuccess &= GetParameterValueAsInt("Positions", out m_Positions);
			bSuccess &= GetParameterValueAsString("Model", out m_Model);
			bSuccess &= GetParameterValueAsBool("BCRInstalled", out m_BCRInstalled);
			return bSuccess;
		}

		protected override string BuildDeviceName()
		{
			return m_sDefaultDeviceName;
		}

	}
}
