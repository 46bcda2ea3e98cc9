/*
 * Base for Fixed sections: Create writes nothing and reloading only rebuilds the parameter lookup,
 * so subclasses add their own parameters.
 */
using System.Xml;

namespace GC7890ConfigHelper
{
    public class FixedConfig : BaseConfig
    {
        public FixedConfig(XmlNode FixedNode) : base(FixedNode) 
        {
        }

        internal override bool Create()
        {
            return true;
        }

        public override bool InitializeFromXml()
        {
            bool bCreateSuccessful = true;
            bCreateSuccessful &= base.InitializeFromXml();
            return bCreateSuccessful;
        }
    }
}
