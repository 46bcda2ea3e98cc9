/*
 * Extended subsection of an EPC node that adds nothing to ExtendedConfig besides a fixed device
 * name; its one constructor serves both the firmware Create path and the InitializeFromXml path.
 */
using System.Xml;

namespace GC7890ConfigHelper
{
    public class EPCExtendedConfig : ExtendedConfig
    {
        #region Constructor for firmware create
        public EPCExtendedConfig(XmlNode ExtendedNode)
            : base(ExtendedNode)
        {
        }
        internal override bool Create()
        {
            bool bSuccess = true;
            bSuccess &= base.Create();
            return bSuccess;
        }
        #endregion

        #region Constructor for non-firmware create
        public override bool InitializeFromXml()
        {
            bool bSuccess = true;
            bSuccess &= base.InitializeFromXml();
            return bSuccess;
        }
        #endregion

        protected override string BuildDeviceName()
        {
            // The same name is returned for every EPC section.
            return "DummyEPC";
        }
    }
}
