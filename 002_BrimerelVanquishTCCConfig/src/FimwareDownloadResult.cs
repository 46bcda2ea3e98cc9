/*
 * XML result holding one flag that tells whether a firmware download started.
 */
namespace Brimerel.Vanquish.TCC.Config
{
    using System.Xml.Serialization;

    [XmlRoot]
    public class FimwareDownloadResult
    {
        public bool DownloadStarted { get; set; }
    }
}
