/*
 * Keeps the main device's extended settings as typed fields mirrored to named parameters of the
 * XML node given at construction. Each property setter stores the value in its field and then
 * hands the parameter name and the value's string form to AssignParameterValue. Field and
 * parameter therefore stay in step whenever callers go through the properties. InitializeFromXml
 * goes the other way: after the base class has done its part, it reads every parameter back into
 * the fields. BuildDeviceName takes the device name from a parameter inside the same node.
 */
using System.Xml;

namespace GC7890ConfigHelper
{
	public class MainDeviceExtendedConfig : ExtendedConfig
	{
		#region Declarations

		// Initialization parameters
		protected string m_sIP="";
		/// <summary>
		/// The three string fields start out empty. PressureUnit and SignalSinkIP start out null
		/// until they are set or read from XML.
		/// </summary>
		protected string m_sDemoFilename="";
		protected string m_sFrontTimebaseName="";
		protected string m_sBackTimebaseName="";
		/// <summary>
		/// Port has no public setter. In this class it gets its value only from InitializeFromXml.
		/// </summary>
		protected uint m_Port;
		protected bool m_bDemoMode;

		protected string m_PressureUnit;
		protected string m_SignalSinkIP;
		protected bool m_AbortVialNotFound;
		protected int m_FrontInstrument;
		protected int m_BackInstrument;
		protected bool m_EnableFlexibleDualControl;
		protected int m_DualTimeout;

		public string IP
		{
			get { return m_sIP; }
			set
			{
				m_sIP = value;
				// Every setter follows this pattern: field first, then the string form under the
				// same parameter name. Bools go through ToString, so true is written as "True".
				AssignParameterValue("IP", m_sIP);
			}
		}
		public uint Port
		{
			get { return m_Port; }
		}
		public bool DemoMode
		{
			get { return m_bDemoMode; }
			set
			{
				m_bDemoMode = value;
				AssignParameterValue("DemoMode", m_bDemoMode.ToString());
			}
		}
		public string DemoFilename
		{
			get { return m_sDemoFilename; }
			set
			{
				m_sDemoFilename = value;
				AssignParameterValue("DemoFilename", m_sDemoFilename);
			}
		}
		public string FrontTimebaseName
		{
			get { return m_sFrontTimebaseName; }
			set
			{
				m_sFrontTimebaseName = value;
				AssignParameterValue("FrontTimebaseName", m_sFrontTimebaseName);
			}
		}
		public string BackTimebaseName
		{
			get { return m_sBackTimebaseName; }
			set
			{
				m_sBackTimebaseName = value;
				AssignParameterValue("BackTimebaseName", m_sBackTimebaseName);
			}
		}
		public string PressureUnit
		{
			get { return m_PressureUnit; }
			set
			{
				m_PressureUnit = value;
				AssignParameterValue("PressureUnit", m_PressureUnit);
			}
		}
		public string SignalSinkIP
		{
			get { return m_SignalSinkIP; }
			set
			{
				m_SignalSinkIP = value;
				AssignParameterValue("SignalSinkIP", m_SignalSinkIP);
			}
		}
		public bool AbortVialNotFound
		{
			get { return m_AbortVialNotFound; }
			set
			{
				m_AbortVialNotFound = value;
				AssignParameterValue("AbortVialNotFound", m_AbortVialNotFound.ToString());
			}
		}
		public int FrontInstrument
		{
			get { return m_FrontInstrument; }
			set
			{
				m_FrontInstrument = value;
				AssignParameterValue("FrontInstrument", m_FrontInstrument.ToString());
			}
		}
		public int BackInstrument
		{
			get { return m_BackInstrument; }
			set
			{
				m_BackInstrument = value;
				AssignParameterValue("BackInstrument", m_BackInstrument.ToString());
			}
		}
		public bool EnableFlexibleDualControl
		{
			get { return m_EnableFlexibleDualControl; }
			set
			{
				m_EnableFlexibleDualControl = value;
				AssignParameterValue("EnableFlexibleDualControl", m_EnableFlexibleDualControl.ToString());
			}
		}
		public int DualTimeout
		{
			get { return m_DualTimeout; }
			set
			{
				m_DualTimeout = value;
				AssignParameterValue("DualTimeout", m_DualTimeout.ToString());
			}
		}
		#endregion
		#region Constructor
		/// <summary>
		/// The node is handed to the ExtendedConfig base. This class adds no setup of its own, so
		/// the fields keep their defaults until InitializeFromXml or a setter runs.
		/// </summary>
		public MainDeviceExtendedConfig(XmlNode ExtendedNode) : base(ExtendedNode) { }

		#endregion
		#region initialization/persistence
		/// <summary>
		/// No parameter is written here. Values for this class reach the node through the property
		/// setters.
		/// </summary>
		internal override bool Create()
		{
			bool bSuccess = true;
			bSuccess &= base.Create();
			return bSuccess;
		}

		/// <summary>
		/// Searches m_Node with XmlHelper for a Parameter element whose name attribute is
		/// DeviceName and returns its inner text. For example, &lt;Parameter
		/// name="DeviceName"&gt;GC1&lt;/Parameter&gt; gives "GC1". Without such an element, the
		/// fixed text IllegalMainDeviceName is returned.
		/// </summary>
		protected override string BuildDeviceName()
		{
			XmlTools.XmlHelper Helper = new XmlTools.XmlHelper(m_Node);
			XmlNode DeviceNameNode = Helper.FindNodeWithNameAndAttribute("Parameter", "name", "DeviceName");
			if (DeviceNameNode == null)
				return "IllegalMainDeviceName";
			return DeviceNameNode.InnerText;
		}
		
		public override bool InitializeFromXml()
		{
			bool bSuccess = true;
			// &= does not short-circuit, so every parameter is read even after one fails. The
			// result is true only if the base step and all thirteen reads succeed.
			bSuccess &= base.InitializeFromXml();
			// Because these are out arguments, the reader overwrites each field on every call,
			// whatever it returns. The setters are bypassed, so nothing is written back to the
			// node.
			bSuccess &= GetParameterValueAsString("IP", out m_sIP);
			bSuccess &= GetParameterValueAsUint("Port", out m_Port);
			bSuccess &= GetParameterValueAsBool("DemoMode", out m_bDemoMode);
			bSuccess &= GetParameterValueAsString("DemoFilename", out m_sDemoFilename);
			bSuccess &= GetParameterValueAsString("FrontTimebaseName", out m_sFrontTimebaseName);
			bSuccess &= GetParameterValueAsString("BackTimebaseName", out m_sBackTimebaseName);
			bSuccess &= GetParameterValueAsString("PressureUnit", out m_PressureUnit);
			bSuccess &= GetParameterValueAsString("SignalSinkIP", out m_SignalSinkIP);
			bSuccess &= GetParameterValueAsBool("AbortVialNotFound", out m_AbortVialNotFound);
			bSuccess &= GetParameterValueAsInt("FrontInstrument", out m_FrontInstrument);
			bSuccess &= GetParameterValueAsInt("BackInstrument", out m_BackInstrument);
			bSuccess &= GetParameterValueAsBool("EnableFlexibleDualControl", out m_EnableFlexibleDualControl);
			bSuccess &= GetParameterValueAsInt("DualTimeout", out m_DualTimeout);
			return bSuccess;
		}
		#endregion
	}
}
