/*
 * Holds firmware files for XML serialization, each with a name and a version string, under a root
 * element named after the class.
 */
namespace Brimerel.Vanquish.TCC.Config
{
    using System.Collections.Generic;
    using System.Xml.Serialization;

    [XmlRoot]
    public class FirmwareList
    {
        public List<FirmwareFile> Firmwares;
    }

    public class FirmwareFile
    {
        private string m_Name;
        private string m_Version;

        /// <summary>
        /// Starts both fields as empty strings, so a new entry never reports null before the
        /// serializer fills it in.
        /// </summary>
        public FirmwareFile()
        {
            this.m_Name = string.Empty;
            this.m_Version = string.Empty;
        }

        public FirmwareFile(string name, string version)
        {
            this.m_Name = name;
            this.m_Version = version;
        }

        public string Name
        {
            get
            {
                return this.m_Name;
            }

            set
            {
                this.m_Name = value;
            }
        }

        public string Version
        {
            get
            {
                return this.m_Version;
            }

            set
            {
                this.m_Version = value;
            }
        }
    }
}
