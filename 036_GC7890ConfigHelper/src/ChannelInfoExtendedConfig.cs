/*
 * Holds the extended settings of one detector signal channel: its ID, device name, scaling factor
 * and offset, unit and port. The ID constructor sets the ID and a port derived from it through the
 * property setters, which write to the extended node at once. The node-only constructor writes
 * nothing and relies on InitializeFromXml to read all six values back. Create only calls the base.
 */
using System;
using System.Xml;
using System.Globalization;

using Agilent.Analytical.WS7890.Client;


namespace GC7890ConfigHelper
{
    public class ChannelInfoExtendedConfig : ExtendedConfig
    {
        #region Construction/Initialization

        public ChannelInfoExtendedConfig(
            XmlNode ExtendedNode,
            int channelID) : base(ExtendedNode)
        {
            // Going through the setters writes ChannelInfoID, DeviceName and Port right away; ID 3
            // gives DeviceName "GC_3" and Port 10003.
            ChannelInfoID = channelID;
            Port = 10000 + channelID;
        }
        /// <summary>
        /// Loading path: the fields stay at their defaults until InitializeFromXml runs.
        /// </summary>
        public ChannelInfoExtendedConfig(XmlNode ExtendedNode) : base(ExtendedNode)
        {
        }

        override internal bool Create()
        {
            bool bSuccess = true;
            bSuccess &= base.Create();

            return bSuccess;
        }

        public override bool InitializeFromXml()
        {
			bool bSuccess = true;

            bSuccess &= base.InitializeFromXml();

            // All six reads run even when one fails, and the result is false if any read failed.
            bSuccess &= GetParameterValueAsInt("ChannelInfoID", out m_ChannelInfoID);
            bSuccess &= GetParameterValueAsString("DeviceName", out m_ChannelInfoName);
            bSuccess &= GetParameterValueAsDouble("Factor", out m_ChannelInfoFactor);
            bSuccess &= GetParameterValueAsDouble("Offset", out m_ChannelInfoOffset);
            bSuccess &= GetParameterValueAsString("Unit", out m_ChannelInfoUnit);
            bSuccess &= GetParameterValueAsInt("Port", out m_ChannelInfoPort);

			return bSuccess;
        }

        #endregion

        #region Member Access

        public int ChannelInfoID
        {
            get { return m_ChannelInfoID;  }
			// The field is assigned before BuildDeviceName runs, because the name is built from
			// it. Setting the ID therefore also replaces any name set through ChannelDeviceName.
			set
			{
				m_ChannelInfoID = value;
				AssignParameterValue("ChannelInfoID", m_ChannelInfoID.ToString());
                AssignParameterValue("DeviceName", BuildDeviceName());
			}
        } 
        public string ChannelDeviceName
        {
            get { return m_ChannelInfoName; }
            set
            {
                m_ChannelInfoName = value;
                
				// have to overwrite the currently set devicename 
				// because the name for channelinfo signals is on the signal element
                AssignParameterValue("DeviceName", m_ChannelInfoName);
            }
        }
        public double ChannelFactor
        {
            get { return m_ChannelInfoFactor;  }
			set
			{
				m_ChannelInfoFactor = value;
				// Invariant culture writes 0.5 as "0.5" on every locale.
				AssignParameterValue("Factor", Convert.ToString(m_ChannelInfoFactor, CultureInfo.InvariantCulture));
			}
        } 
        public double ChannelOffset  
        {
            get { return m_ChannelInfoOffset;  }
			set
			{
				m_ChannelInfoOffset = value;
				AssignParameterValue("Offset", Convert.ToString(m_ChannelInfoOffset, CultureInfo.InvariantCulture));
			}
        } 
        public string ChannelUnit    
        {
            get { return m_ChannelInfoUnit;  }
			set
			{
				m_ChannelInfoUnit = value;
				AssignParameterValue("Unit", m_ChannelInfoUnit);
			}
        } 
        /// <summary>
        /// Also set by the ID constructor, as 10000 plus the ID.
        /// </summary>
        public int Port
        {
            get { return m_ChannelInfoPort; }
            set
            {
                m_ChannelInfoPort = value;
                AssignParameterValue("Port", Convert.ToString(m_ChannelInfoPort));
            }
        }

        #endregion

        #region Implementation


		/// <summary>
		/// Uses the ID without any offset, so ID 0 gives "GC_0".
		/// </summary>
		override protected string BuildDeviceName()
		{
			return "GC_" + m_ChannelInfoID;
		}

        #endregion

        #region Members

        int m_ChannelInfoID;
        // readonly properties
        string m_ChannelInfoName;
        double m_ChannelInfoFactor;
        double m_ChannelInfoOffset;
        string m_ChannelInfoUnit;
        // readwrite properties
        int m_ChannelInfoPort;
        #endregion
    } // ChannelInfoExtendedConfig
} // namespace GC7890ConfigHelper
