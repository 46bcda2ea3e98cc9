/*
 * Base for Variable sections: Create writes nothing and InitializeFromXml only rebuilds the
 * parameter lookup, so subclasses such as the column variant add their own parameters on top.
 */
using System.Xml;


namespace GC7890ConfigHelper
{
    public class VariableConfig : BaseConfig
    {
        public VariableConfig(XmlNode VariableNode) : base(VariableNode)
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
