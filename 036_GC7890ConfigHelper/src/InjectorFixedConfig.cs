/*
 * Holds the fixed, read-only part of an injector's configuration: status flags, turret capacity,
 * number of sample stops and syringe volume. In the build path, the constructor that takes an
 * ALSInjectorInfo is followed by Create. Create copies each value into a field and writes it as a
 * named text parameter. In the load path, the node-only constructor is followed by
 * InitializeFromXml, which parses those parameters back into the same fields. The public
 * properties are getters only.
 */
using System.Xml;
using System.Globalization;
using Agilent.Analytical.WS7890.Client;
using GC7890Client;

namespace GC7890ConfigHelper
{
    public class InjectorFixedConfig : StandardFixedConfig
    {
        /// <summary>
        /// Assigned only by the two-argument constructor. Create reads from it, so Create needs
        /// that constructor. After the node-only constructor this field is null.
        /// </summary>
        protected ALSInjectorInfo            m_FixedConfig;
        protected bool                       m_bMounted;
        protected bool                       m_bAligned;
        protected bool                       m_bDoorClosed;
        protected bool                       m_bCompatibleWithTray;
        protected int                        m_TurretMaxSamples;
        protected NumberOfStops              m_NumberOfSampleStops;
        protected double                     m_SyringeVolume;

        public bool Mounted
        {
            get { return m_bMounted; }
        }
        public bool Aligned
        {
            get { return m_bAligned; }
        }
        public bool DoorClosed
        {
            get { return m_bDoorClosed; }
        }
        public bool CompatibleWithTray
        {
            get { return m_bCompatibleWithTray; }
        }
        public int TurretMaxSamples
        {
            get { return m_TurretMaxSamples; }
        }
        public NumberOfStops NumberOfSampleStops
        {
            get { return m_NumberOfSampleStops; }
        }
        public double SyringeVolume
        {
            get { return m_SyringeVolume; }
        }
        /************************************************************************/
        public InjectorFixedConfig(XmlNode FixedNode, ALSInjectorInfo FixedConfig)
            : base(FixedNode, FixedConfig)
        {
            m_FixedConfig = FixedConfig;
        }
        internal override bool Create()
        {
            bool bResult = true;

            bResult &= base.Create();

            // The fields are filled before the XML is written, so the getters return the source
            // values right after Create without reading the XML again.
            m_bMounted               = m_FixedConfig.Mounted;
            m_bAligned               = m_FixedConfig.Aligned;
            m_bDoorClosed            = m_FixedConfig.DoorClosed;
            m_bCompatibleWithTray    = m_FixedConfig.CompatibleWithTray;
            m_TurretMaxSamples       = m_FixedConfig.TurretMaxSamples;
            m_NumberOfSampleStops    = m_FixedConfig.NumberOfSampleStops;
            m_SyringeVolume          = m_FixedConfig.SyringeVolume;

            // bool.ToString() writes "True" or "False". InitializeFromXml reads these back with
            // GetParameterValueAsBool.
            bResult &= AssignParameterValue("Mounted",               m_FixedConfig.Mounted.ToString());
            bResult &= AssignParameterValue("Aligned",               m_FixedConfig.Aligned.ToString());
            bResult &= AssignParameterValue("DoorClosed",            m_FixedConfig.DoorClosed.ToString());
            bResult &= AssignParameterValue("CompatibleWithTray",    m_FixedConfig.CompatibleWithTray.ToString());
            bResult &= AssignParameterValue("TurretMaxSamples",      m_FixedConfig.TurretMaxSamples.ToString());
            // An enum's ToString() writes its member name. InitializeFromXml turns that text back
            // into a value through GC7890Converter.
            bResult &= AssignParameterValue("NumberOfSampleStops",   m_FixedConfig.NumberOfSampleStops.ToString());
            // Uses the invariant culture, so the decimal separator is always a period.
            bResult &= AssignParameterValue("SyringeVolume",         m_FixedConfig.SyringeVolume.ToString(CultureInfo.InvariantCulture));

            return bResult;
        }
        /************************************************************************/
        public InjectorFixedConfig(XmlNode FixedNode)
            : base(FixedNode)
        {
        }
        /// <summary>
        /// Runs the base part first, then reads each parameter. Every read runs whether or not an
        /// earlier one failed.
        /// </summary>
        public override bool InitializeFromXml()
        {
            bool bResult = true;

            bResult &= base.InitializeFromXml();

            bResult &= GetParameterValueAsBool("Mounted",           out m_bMounted);
            bResult &= GetParameterValueAsBool("Aligned",           out m_bAligned);
            bResult &= GetParameterValueAsBool("DoorClosed",        out m_bDoorClosed);
            bResult &= GetParameterValueAsBool("CompatibleWithTray",    out m_bCompatibleWithTray);
            bResult &= GetParameterValueAsInt("TurretMaxSamples",       out m_TurretMaxSamples);

            string sTemp;
            // sTemp is handed to the converter even when this read returns false. The converter
            // then gets whatever the failed read left in it.
            bResult &= GetParameterValueAsString("NumberOfSampleStops", out sTemp);
            m_NumberOfSampleStops = GC7890Converter.Get_NumberOfStops_FromString(sTemp);

            bResult &= GetParameterValueAsDouble("SyringeVolume",   out m_SyringeVolume);

            return bResult;
        }
    }
}
