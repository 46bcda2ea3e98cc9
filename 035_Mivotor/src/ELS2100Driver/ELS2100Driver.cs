/*
 * Loads a default XML configuration from an embedded resource at construction, which the host may
 * replace through the Configuration property. Init must run before Connect, Disconnect or Exit,
 * because it creates the ELS2100Device those calls forward to. Each configuration accessor
 * reparses the current XML string and reads one node by XPath, so a replaced configuration takes
 * effect on the next call. OnSendReceive answers '#'-delimited text requests with '#'-joined
 * results for listing serial ports, listing demo files and probing the cooling option over a
 * serial connection.
 */
using System;
using System.IO;
using System.IO.Ports;
using System.Xml;
using System.Reflection;
using System.Diagnostics;
using Mivotor.Chromeleon.DDK;

namespace Mivotor.ELS2100Driver
{
	[DriverID("Mivotor.GarriTro.ELS2100")]
    public class ELS2100Driver : IDriver, IDriverSendReceive
	{
		#region Private data

		/// <summary>
		/// Raw XML text that every accessor below parses anew. It must stay well-formed and contain
		/// the queried nodes, otherwise LoadXml throws or SelectSingleNode returns null and reading
		/// InnerText throws.
		/// </summary>
		private string m_Configuration;
		private IDDK m_DDK;
		/// <summary>
		/// Null until Init runs; Connect, Disconnect and Exit dereference it without a check.
		/// </summary>
		private ELS2100Device m_ELSDevice;

		#endregion

		#region Properties

		public string Configuration
		{
			get
			{
				Trace.WriteLine("ELS2100Driver::GetConfiguration - called");
				return m_Configuration;
			}
			set
			{
				Trace.WriteLine("ELS2100Driver::SetConfiguration - called");
				m_Configuration = value;
			}
		}

		#endregion

		#region Public methods

		public ELS2100Driver()
		{
			Stream strm = null;
			try
			{
				// The name must match the embedded file's namespace-qualified resource name. If it
				// is not found, strm is null and the StreamReader constructor throws, which is
				// logged and rethrown below.
				strm = GetType().Assembly.GetManifestResourceStream("Mivotor.ELS2100Driver.DefaultConfiguration.xml");
				using (StreamReader rdr = new StreamReader(strm))
				{
					m_Configuration = rdr.ReadToEnd();
				}
			}
			catch (Exception e)
			{
				Trace.WriteLine(e.Message);
				// Rethrowing means no driver instance exists without a configuration.
				throw;
			}
			finally
			{
				// Disposing the reader already closes the stream; this covers the case where the
				// reader was never created.
				if (strm != null)
				{
					strm.Close();
				}
			}
		}

		public void Connect()
		{
			m_ELSDevice.OnConnect();
		}

        public void Disconnect()
		{
			m_ELSDevice.OnDisconnect();
		}

        public void Exit()
		{
			m_ELSDevice.Exit();
		}

        public void Init(IDDK ddk)
		{
            m_DDK = ddk;
			// The device is created first and then given the DDK and the configured detector name,
			// so m_Configuration must already hold valid XML at this point.
			m_ELSDevice = new ELS2100Device(this);
			m_ELSDevice.Create(ddk, DetectorName());
			m_ELSDevice.Init();
		}
		#endregion


		#region Helper methods
		internal string DetectorName()
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(m_Configuration);
			string xpath = @"Configuration/Driver/Device[@name=""MainDevice""]/Parameter[@name=""Device Name""]";
			XmlNode node = doc.SelectSingleNode(xpath);
			return node.InnerText;
		}

        public string ChannelName(int ChannelId)
		{
			// The channel id becomes part of the XPath key; for example, 2 selects the channel
			// named "ELS_2".
			string sChannelName = "ELS_" + ChannelId.ToString();
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(m_Configuration);
			string xpath = "Configuration/Driver/Channels/Channel[@name=\"" + sChannelName + "\"]/Parameter[@name=\"Device Name\"]";
			XmlNode node = doc.SelectSingleNode(xpath);
			return node.InnerText;
		}

		public bool IsChannelUsed(int ChannelId)
		{
			string sChannelName = "ELS_" + ChannelId.ToString();
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(m_Configuration);
			string xpath = "Configuration/Driver/Channels/Channel[@name=\"" + sChannelName + "\"]/Parameter[@name=\"Used\"]";
			XmlNode node = doc.SelectSingleNode(xpath);
			// Boolean.Parse accepts only "true" or "false", ignoring case, and throws on anything
			// else, such as "1".
			return Boolean.Parse(node.InnerText);
		}

        public string ComPortName()
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(m_Configuration);
            string sXPath = @"Configuration/Driver/Communication[@name=""Communication""]/Parameter[@name=""Port""]";
            XmlNode node = doc.SelectSingleNode(sXPath);
            return node.InnerText;
        }

        public string DemoModeFileName()
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(m_Configuration);
            string sXPath = @"Configuration/Driver/Parameter[@name=""Demo Filename""]";
            XmlNode node = doc.SelectSingleNode(sXPath);
            return node.InnerText;
        }

		public DemoModeType DemoMode()
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(m_Configuration);
            string sXPath = @"Configuration/Driver/Parameter[@name=""Demo Mode""]";
            XmlNode node = doc.SelectSingleNode(sXPath);
            // Int32.Parse throws on non-numeric text. Numbers outside 0 to 2, for example 3, fall
            // to the default branch and mean demo mode off.
            int iDemoMode = Int32.Parse(node.InnerText);
            switch(iDemoMode)
            {
                case 0:
                    return DemoModeType.DemoModeOff;
                case 1:
                    return DemoModeType.DemoModeRead;
                case 2:
                    return DemoModeType.DemoModeWrite;
                default:
                    return DemoModeType.DemoModeOff;
            }
        }

		public bool HasCooledEvaporator()
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(m_Configuration);
            string sXPath = @"Configuration/Driver/Device[@name=""MainDevice""]/EvaporatorCooling";
            XmlNode node = doc.SelectSingleNode(sXPath);
            bool bCooledEvaporator = Boolean.Parse(node.InnerText);
            return bCooledEvaporator;
		}

		public void OnSendReceive(IDDK cmDDK, string inputString, out string outputString)
		{
            outputString = "";
            // The first token is the command and the rest are arguments. For example,
            // "DetectCoolingOption#COM3" yields the port "COM3". An unknown command leaves the
            // output empty.
            string[] strTokens = inputString.Split('#');
			switch (strTokens[0])
			{
				case "ListComPorts":
					outputString = ListComPorts();
					break;
				case "ListDemoFileNames":
                    outputString = ListDemoFileNames();
					break;
				case "DetectCoolingOption":
                    outputString = DetectCoolingOption(strTokens[1]);
					break;
				default:
                    break;
			}
        }
		#endregion

        #region Helper methods
		
        private string ListComPorts()
		{
			string[] saPorts = SerialPort.GetPortNames();
			if ((saPorts == null) || (saPorts.Length == 0))
			{
				return "";
			}
			string sPorts = "";
			foreach (string sPort in saPorts)
			{
				sPorts += (sPort + "#");
			}
			// Ports COM1 and COM3 build "COM1#COM3#", and the trailing separator is trimmed to
			// give "COM1#COM3".
			return sPorts.TrimEnd('#');
		}

        private string ListDemoFileNames()
		{
			string sThisAssemblyPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
			// Only the directory holding this assembly is searched, and only file names without
			// their paths are returned.
			string[] saFiles = Directory.GetFiles(sThisAssemblyPath, "*.ELS2100");
			if((saFiles == null) || (saFiles.Length == 0))
			{
				return "";
			}
			string sFileNames = "";
			foreach (string sFileName in saFiles)
			{
				sFileNames += (Path.GetFileName(sFileName) + "#");
			}
			return sFileNames.TrimEnd('#');
		}

        private string DetectCoolingOption(string sComPort)
        {
            // The first field tells whether a status was read, and the second whether the cooler
            // is on. "false#false" remains if connecting or reading the status fails.
            string strResult = "false#false";
            ELSCommunication els = new ELSCommunication(sComPort);
            if (els != null)
            {
                if (els.Connect())
                {
                    ComError ce = ComError.Err_NoError;
                    ElsError ee = ElsError.Err_NoError;
                    // These are only starting values passed by ref. Only bCoolerOn affects the
                    // result.
                    bool bValveBusy = true;
                    bool bAutoZeroBusy = false;
                    bool bOvenBusy = false;
                    bool bNebOvenHot = false;
                    bool bCoolerOn = false;
                    if (els.GetStatus(ref ce, ref bValveBusy, ref bAutoZeroBusy, ref bOvenBusy, 
                                          ref bNebOvenHot, ref bCoolerOn, ref ee))
                    {
                        if (bCoolerOn)
                        {
                            strResult = "true#true";
                        }
                        else
                        {
                            strResult = "true#false";
                        }
                    }
                    // Reached only after a successful Connect, so every opened connection is
                    // closed before returning.
                    els.Disconnect();
                }
            }
            return strResult;
        }
        #endregion
	}
}
