/*
 * Describes the XML reply to a hardware browse request as a list of Hardware entries, each holding
 * address, Ethernet, serial number and server name strings. XmlSerializer fills the list from the
 * reply, and entries count as equal when their Address strings match.
 */
namespace Brimerel.Vanquish.TCC.Config
{
    using System.Collections.Generic;
    using System.Xml.Serialization;

    /// <summary>
    /// The root element is named SendReceiveResponse rather than after the class, so XmlSerializer
    /// expects and writes that element name.
    /// </summary>
    [XmlRoot("SendReceiveResponse")]
    public class BrowseForHardwareResponse
    {
        public List<Hardware> HardwareList;
    }

    public class Hardware
    {
        private string m_Address;
        private string m_Ethernet;
        private string m_SerialNumber;
        private string m_ServerName;

        /// <summary>
        /// Sets every field to an empty string, so an entry whose XML lacks an element still has a
        /// non-null Address for Equals and GetHashCode.
        /// </summary>
        public Hardware()
        {
            this.m_Address = string.Empty;
            this.m_Ethernet = string.Empty;
            this.m_SerialNumber = string.Empty;
            this.m_ServerName = string.Empty;
        }

        public Hardware(string address, string ethernet, string serialNumber, string serverName)
        {
            this.m_Address = address;
            this.m_Ethernet = ethernet;
            this.m_SerialNumber = serialNumber;
            this.m_ServerName = serverName;
        }

        public string Address
        {
            get
            {
                return this.m_Address;
            }

            set
            {
                this.m_Address = value;
            }
        }

        public string SerialNumber
        {
            get
            {
                return this.m_SerialNumber;
            }

            set
            {
                this.m_SerialNumber = value;
            }
        }

        public string ServerName
        {
            get
            {
                return this.m_ServerName;
            }

            set
            {
                this.m_ServerName = value;
            }
        }

        public string Ethernet
        {
            get
            {
                return this.m_Ethernet;
            }

            set
            {
                this.m_Ethernet = value;
            }
        }

        /// <summary>
        /// Only Address is compared, with an invariant-culture comparison, so two entries with the
        /// same address but different server names count as one in Contains or IndexOf.
        /// </summary>
        public override bool Equals(object obj)
        {
            bool retVal = false;
            Hardware other = obj as Hardware;
            if (other == null)
            {
                return false;
            }

            if (this.Address.Equals(other.Address, System.StringComparison.InvariantCulture) == true)
            {
                retVal = true;
            }

            return retVal;
        }

        /// <summary>
        /// The hash comes from Address alone, matching Equals, so equal entries always get equal
        /// hash codes.
        /// </summary>
        public override int GetHashCode()
        {
            return this.Address.GetHashCode();
        }
    }
}
