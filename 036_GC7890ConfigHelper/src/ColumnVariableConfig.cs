/*
 * Records whether a column is present in its Variable section, taking the value from a
 * GC_ColumnInfo when creating and from the Present parameter when reloading.
 */
using Agilent.Analytical.WS7890.Client;
using System.Xml;

namespace GC7890ConfigHelper
{
    public class ColumnVariableConfig : VariableConfig
    {
        /// <summary>
        /// Null when built with the one-argument constructor; Create reads from it, so creation
        /// needs the two-argument form.
        /// </summary>
        protected GC_ColumnInfo m_VariableConfig;

        #region class members
        bool m_Present;
        #endregion


        public bool Present { get { return m_Present; } }



        public ColumnVariableConfig(XmlNode VariableNode, GC_ColumnInfo VariableConfig)
            : base(VariableNode)
        {
            m_VariableConfig = VariableConfig;
        }

        /// <summary>
        /// Writes Present as "True" or "False", the same text GetParameterValueAsBool reads back.
        /// </summary>
        internal override bool Create()
        {
            bool bCreateSuccessful = true;

            bCreateSuccessful &= base.Create();

            m_Present = m_VariableConfig.Present;
            bCreateSuccessful &= AssignParameterValue("Present",m_Present.ToString());

            return bCreateSuccessful;
        }



        /// <summary>
        /// Reload form: InitializeFromXml is the method meant for instances made this way.
        /// </summary>
        public ColumnVariableConfig(XmlNode FixedNode) : base(FixedNode)
        {
        }

        public override bool InitializeFromXml()
        {
            bool bCreateSuccessful = true;

            bCreateSuccessful &= base.InitializeFromXml();

            bCreateSuccessful &= GetParameterValueAsBool("Present", out m_Present);

            return bCreateSuccessful;
        }
    }
}
