/*
 * Wraps an injector's extended-configuration XML node and keeps typed fields in step with the
 * named parameters inside it. There are two ways to fill it. To build it, use the constructor that
 * takes a location, then call Create. To load it, use the node-only constructor, then call
 * InitializeFromXml. After either path, each property setter writes its new value straight back
 * into the parameter of the same name. The unit properties read a unit attribute from the XML on
 * every call instead of caching it.
 */
using System;
using System.Xml;
using System.Globalization;
using Agilent.Analytical.WS7890.Client;
using GC7890Client;

namespace GC7890ConfigHelper
{
    /// <summary>
    /// Min/Max pairs cover depth offset, dwell time, viscosity delay, repetition, inject count and
    /// inject delay. The code does not check that Min is at most Max.
    /// </summary>
    public class InjectorExtendedConfig : ExtendedConfig
    {
        /// <summary>
        /// Set by the location constructor or read from XML in InitializeFromXml. BuildDeviceName
        /// uses it to build the device name.
        /// </summary>
        protected   string      m_sLocation;
        public string Location
        {
            get {   return m_sLocation; }
            // Each setter follows the same pattern: update the field, then write the value's text
            // form into the parameter. The bool that AssignParameterValue returns is ignored here,
            // whereas Create folds it into its result.
            set { m_sLocation = value; AssignParameterValue("Location", m_sLocation);}
        }

        private double m_SyringeVolume;
        public double SyringeVolume
        {
            get {   return m_SyringeVolume; }
            // Doubles are written with the invariant culture, so the text does not change with the
            // current culture. For example, 10.5 is written as "10.5" and never as "10,5".
            set {   m_SyringeVolume = value; AssignParameterValue("SyringeVolume", m_SyringeVolume.ToString(CultureInfo.InvariantCulture));}
        }

        private string m_Model;
        public string Model
        {
            get { return m_Model; }
            set { m_Model = value; AssignParameterValue("Model", m_Model); }
        }

        private int m_TurretMaxSamples;
        public int TurretMaxSamples
        {
            get { return m_TurretMaxSamples; }
            // Written with a plain ToString(), with no culture given. The inject count and inject
            // delay setters below pass the invariant culture.
            set { m_TurretMaxSamples = value; AssignParameterValue("TurretMaxSamples", m_TurretMaxSamples.ToString()); }
        }

        // MinimumDepth
        private double m_MinDepthOffset;
        public double MinDepthOffset
        {
            get { return m_MinDepthOffset; }
            set { m_MinDepthOffset = value; AssignParameterValue("MinDepthOffset", m_MinDepthOffset.ToString(CultureInfo.InvariantCulture)); }
        }

        private double m_MaxDepthOffset;
        public double MaxDepthOffset
        {
            get { return m_MaxDepthOffset; }
            set { m_MaxDepthOffset = value; AssignParameterValue("MaxDepthOffset", m_MaxDepthOffset.ToString(CultureInfo.InvariantCulture));}
        }

        public string DepthDriverUnit
        {
            // The unit comes from the 'unit' attribute of the MinDepthOffset parameter, and the
            // Max value shares it. If there is no such parameter or attribute, SelectSingleNode
            // returns null and reading InnerXml throws a NullReferenceException.
            get { return m_Node.SelectSingleNode("Parameter[@name='MinDepthOffset']/@unit").InnerXml; }
        }

        // Dwell
        private double m_MinDwellTime;
        public double MinDwellTime
        {
            get { return m_MinDwellTime; }
            set { m_MinDwellTime = value; AssignParameterValue("MinDwellTime", m_MinDwellTime.ToString(CultureInfo.InvariantCulture));}
        }

        private double m_MaxDwellTime;
        public double MaxDwellTime
        {
            get { return m_MaxDwellTime; }
            set { m_MaxDwellTime = value; AssignParameterValue("MaxDwellTime", m_MaxDwellTime.ToString(CultureInfo.InvariantCulture)); }
        }

        public string DwellTimeDriverUnit
        {
            // Same lookup as DepthDriverUnit, taken from MinDwellTime's unit attribute, so the
            // same node and attribute must exist.
            get { return m_Node.SelectSingleNode("Parameter[@name='MinDwellTime']/@unit").InnerXml; }
        }

        // Viscosity
        private int m_MinViscosityDelay;
        public int MinViscosityDelay
        {
            get { return m_MinViscosityDelay; }
            set { m_MinViscosityDelay = value; AssignParameterValue("MinViscosityDelay", m_MinViscosityDelay.ToString()); }
        }

        private int m_MaxViscosityDelay;
        public int MaxViscosityDelay
        {
            get { return m_MaxViscosityDelay; }
            set { m_MaxViscosityDelay = value; AssignParameterValue("MaxViscosityDelay", m_MaxViscosityDelay.ToString()); }

        }
        public string ViscosityDelayDriverUnit
        {
            // Taken from MinViscosityDelay's unit attribute. It throws in the same way if the
            // parameter or attribute is missing.
            get { return m_Node.SelectSingleNode("Parameter[@name='MinViscosityDelay']/@unit").InnerXml; }
        }

        // Repetition
        private int m_MinRepetition;
        public int MinRepetition
        {
            get { return m_MinRepetition;}
            set { m_MinRepetition = value; AssignParameterValue("MinRepetition", m_MinRepetition.ToString()); }
        }

        private int m_MaxRepetition;
        public int MaxRepetition
        {
            get { return m_MaxRepetition; }
            set { m_MaxRepetition = value; AssignParameterValue("MaxRepetition", m_MaxRepetition.ToString()); }
        }

        // Inject Count
        private int m_MinInjectCount;
        public int MinInjectCount
        {
            get { return m_MinInjectCount; }
            set { m_MinInjectCount = value; AssignParameterValue("MinInjectCount", m_MinInjectCount.ToString(CultureInfo.InvariantCulture)); }
        }

        private int m_MaxInjectCount;
        public int MaxInjectCount
        {
            get { return m_MaxInjectCount; }
            set { m_MaxInjectCount = value; AssignParameterValue("MaxInjectCount", m_MaxInjectCount.ToString(CultureInfo.InvariantCulture)); }
        }

        // Inject Delay
        private int m_MinInjectDelay;
        public int MinInjectDelay
        {
            get { return m_MinInjectDelay; }
            set { m_MinInjectDelay = value; AssignParameterValue("MinInjectDelay", m_MinInjectDelay.ToString(CultureInfo.InvariantCulture)); }
        }
        private int m_MaxInjectDelay;
        public int MaxInjectDelay
        {
            get { return m_MaxInjectDelay; }
            set { m_MaxInjectDelay = value; AssignParameterValue("MaxInjectDelay", m_MaxInjectDelay.ToString(CultureInfo.InvariantCulture)); }
        }

        /************************************************************************/
        public InjectorExtendedConfig(XmlNode ExtendedNode, string sLocation)
            : base(ExtendedNode)
        {
            // The location is only stored here. Create writes it into the XML.
            m_sLocation         = sLocation;
        }
        /// <summary>
        /// The base part runs first, then Location is written. Because &amp; does not
        /// short-circuit, Location is still written when the base step fails, but the result is
        /// true only if both steps succeed. No other parameter is written here; the property
        /// setters write them.
        /// </summary>
        internal override bool Create()
        {
            bool bResult = true;

            bResult &= base.Create();

            bResult &= AssignParameterValue("Location",             m_sLocation);

            return bResult;
        }
        /************************************************************************/
        public InjectorExtendedConfig(XmlNode ExtendedNode)
            : base(ExtendedNode)
        {
        }
        /// <summary>
        /// Load path. Each parameter is read into its backing field directly rather than through
        /// the setters, so nothing is written back. Every read runs even after an earlier one
        /// fails, and the method returns false if any read failed.
        /// </summary>
        public override bool InitializeFromXml()
        {
            bool bResult = true;

            bResult &= base.InitializeFromXml();

            // Initialize member variables and parameter values from Xml
            bResult &= GetParameterValueAsString("Location",    out m_sLocation);
            bResult &= GetParameterValueAsDouble("SyringeVolume",   out m_SyringeVolume);
            bResult &= GetParameterValueAsString("Model",           out m_Model);
            bResult &= GetParameterValueAsInt("TurretMaxSamples",   out m_TurretMaxSamples);

            // Depth
            bResult &= GetParameterValueAsDouble("MinDepthOffset",  out m_MinDepthOffset);
            bResult &= GetParameterValueAsDouble("MaxDepthOffset",  out m_MaxDepthOffset);
            // Dwell
            bResult &= GetParameterValueAsDouble("MinDwellTime",    out m_MinDwellTime);
            bResult &= GetParameterValueAsDouble("MaxDwellTime",    out m_MaxDwellTime);
            // Viscosity
            bResult &= GetParameterValueAsInt("MinViscosityDelay",  out m_MinViscosityDelay);
            bResult &= GetParameterValueAsInt("MaxViscosityDelay",  out m_MaxViscosityDelay);
            // Repetition
            bResult &= GetParameterValueAsInt("MinRepetition",      out m_MinRepetition);
            bResult &= GetParameterValueAsInt("MaxRepetition",      out m_MaxRepetition);
            // Inject Count
            bResult &= GetParameterValueAsInt("MinInjectCount",     out m_MinInjectCount);
            bResult &= GetParameterValueAsInt("MaxInjectCount",     out m_MaxInjectCount);
            // Inject Delay
            bResult &= GetParameterValueAsInt("MinInjectDelay",     out m_MinInjectDelay);
            bResult &= GetParameterValueAsInt("MaxInjectDelay",     out m_MaxInjectDelay);

            return bResult;
        }
        /// <summary>
        /// Appends "Injector" to the location. For example, "Front" gives "FrontInjector". A null
        /// location, as before InitializeFromXml on the load path, gives just "Injector".
        /// </summary>
        protected override System.String BuildDeviceName()
        {
            string sDeviceName = m_sLocation + "Injector";
            return sDeviceName;
        }
    }
}
