/*
 * Extended heater settings that add no parameters of their own. Create and InitializeFromXml only
 * forward to the base class, and the device name is the fixed text "DummyHeater", whatever node
 * the object wraps.
 */
using System.Xml;
using GC7890Client;
using Agilent.Analytical.WS7890.Client;

namespace GC7890ConfigHelper
{
    public class HeaterExtendedConfig : ExtendedConfig
    {
        public HeaterExtendedConfig(XmlNode ExtendedNode) : base(ExtendedNode)
        { }

        internal override bool Create()
        {
            bool bSuccess = true;
            bSuccess &= base.Create();
            return bSuccess;
        }

        public override bool InitializeFromXml()
        {
            bool bSuccess = true;

            bSuccess &= base.InitializeFromXml();
            return bSuccess;
        }

        protected override string BuildDeviceName()
        {
            return "DummyHeater";
        }

    }
}
