/*
 * Wraps a list of file names for XML serialization.
 */
namespace Brimerel.Vanquish.TCC.Config
{
    using System.Collections.Generic;
    using System.Xml.Serialization;

    [XmlRoot]
    public class VirtualModeFiles
    {
        public List<string> FileNames;
    }
}
