/*
 * Holds a detector's extended parameters as typed fields mirrored into named parameters. Every
 * setter stores the value and passes its text form to AssignParameterValue under a parameter name;
 * this is how DetectorConfig's copied channel, type and inlet data reaches the node. On the
 * firmware path, the constructor only stores the location and Create writes it. On the other path,
 * InitializeFromXml reads every parameter back into the fields. HasFuel and HasEPC are not stored;
 * they are derived from TypeID on each read.
 */
using System;
using System.Xml;
using System.Globalization;
using GC7890Client;
using Agilent.Analytical.WS7890.Client;

namespace GC7890ConfigHelper
{
    public class DetectorExtendedConfig : ExtendedConfig
    {
        // data 
        #region Data
        string m_sLocation;
        /// <summary>
        /// Channel ids copied by DetectorConfig from elements 0 and 1 of its channel array.
        /// </summary>
        int m_ChannelRef_0;
        int m_ChannelRef_1;
        /// <summary>
        /// Written as the enum member name and read back through
        /// GC7890Converter.Get_DeviceTypeID_FromString.
        /// </summary>
        DeviceTypeID m_TypeID;
        /// <summary>
        /// Integer limits; the temperature pair is kept under the parameter names MinTemperature
        /// and MaxTemperature, the others under their own names without the m_ prefix.
        /// </summary>
        int m_MinTemp;
        int m_MaxTemp;
        int m_MaxFuel;
        int m_MaxUtil;
        int m_MaxMakeup;
        int m_MinFuel;
        int m_MinUtil;
        int m_MinMakeup;
        /// <summary>
        /// Floating-point limits, read with GetParameterValueAsDouble and written with the
        /// invariant culture.
        /// </summary>
        double m_MinFlow;
        double m_MaxFlow;
        double m_MinLitOffset;
        double m_MaxLitOffset;
        double m_MinBeadVoltage;
        double m_MaxBeadVoltage;
        double m_GuiMinTemperatureMin;
        double m_GuiMinTemperatureMax;
        double m_GuiMaxTemperatureMin;
        double m_GuiMaxTemperatureMax;
        double m_GuiMaxFuelMin;
        double m_GuiMaxFuelMax;
        double m_GuiMaxUtilMin;
        double m_GuiMaxUtilMax;
        double m_GuiMaxMakeupMin;
        double m_GuiMaxMakeupMax;

        #endregion
        #region Accessor
        /// <summary>
        /// Each setter updates the field before calling AssignParameterValue and ignores that
        /// call's result, so the field changes even if writing the parameter fails.
        /// </summary>
        public string Location { get { return m_sLocation; } set { m_sLocation = value;  AssignParameterValue("Location", m_sLocation); } }
        public int ChannelRef_0 { get { return m_ChannelRef_0; } set {m_ChannelRef_0 = value; AssignParameterValue("ChannelRef_0", m_ChannelRef_0.ToString()); } }
        public int ChannelRef_1 { get { return m_ChannelRef_1; } set { m_ChannelRef_1 = value; AssignParameterValue("ChannelRef_1", m_ChannelRef_1.ToString()); } }
        /// <summary>
        /// HasFuel and HasEPC follow a new TypeID at once because they read m_TypeID directly.
        /// </summary>
        public DeviceTypeID TypeID { get { return m_TypeID; } set { m_TypeID = value; AssignParameterValue("TypeID", m_TypeID.ToString()); } }

        /// <summary>
        /// MinTemp and MaxTemp are stored under MinTemperature and MaxTemperature, unlike the other
        /// properties, whose parameter name matches the property name.
        /// </summary>
        public int MinTemp { get { return m_MinTemp; } set { m_MinTemp = value; AssignParameterValue("MinTemperature", m_MinTemp.ToString()); } }
        public int MaxTemp { get { return m_MaxTemp; } set { m_MaxTemp = value; AssignParameterValue("MaxTemperature", m_MaxTemp.ToString()); } }
        public int MaxFuel { get { return m_MaxFuel; } set { m_MaxFuel = value; AssignParameterValue("MaxFuel", m_MaxFuel.ToString()); } }
        public int MaxUtil { get { return m_MaxUtil; } set { m_MaxUtil = value; AssignParameterValue("MaxUtil", m_MaxUtil.ToString()); } }
        public int MinFuel { get { return m_MinFuel; } set { m_MinFuel = value; AssignParameterValue("MinFuel", m_MinFuel.ToString(CultureInfo.InvariantCulture)); } }
        public int MinUtil { get { return m_MinUtil; } set { m_MinUtil = value; AssignParameterValue("MinUtil", m_MinUtil.ToString(CultureInfo.InvariantCulture)); } }
        public int MinMakeup { get { return m_MinMakeup; } set { m_MinMakeup = value; AssignParameterValue("MinMakeup", m_MinMakeup.ToString(CultureInfo.InvariantCulture)); } }
        public int MaxMakeup { get { return m_MaxMakeup; } set { m_MaxMakeup = value; AssignParameterValue("MaxMakeup", m_MaxMakeup.ToString()); } }
        public bool HasFuel 
        { 
            get 
            {
                // True for every TypeID except the four listed, so any type not named here counts
                // as having fuel.
                return (m_TypeID != DeviceTypeID.SIM_microECD && 
                        m_TypeID != DeviceTypeID.SIMMAKEUPECD && 
                        m_TypeID != DeviceTypeID.SIM_microTCD && 
                        m_TypeID != DeviceTypeID.SIMMAKEUPTCD);
            } 
        }
        public bool HasEPC
        {
            get
            {
                // True only for the five types listed; every other TypeID reports no EPC.
                return (m_TypeID == DeviceTypeID.TYPE_FID ||
                        m_TypeID == DeviceTypeID.SIMMAKEUPTCD || 
                        m_TypeID == DeviceTypeID.UNIQUE_20 ||
                        m_TypeID == DeviceTypeID.UNIQUE_19 ||
                        m_TypeID == DeviceTypeID.UNIQUE_21);
            }
        }
        /// <summary>
        /// Doubles are written with the invariant culture, so 0.5 becomes "0.5" whatever the
        /// machine's decimal separator is.
        /// </summary>
        public double MinFlow { get { return m_MinFlow; } set { m_MinFlow = value; AssignParameterValue("MinFlow", m_MinFlow.ToString(CultureInfo.InvariantCulture)); } }
        public double MaxFlow { get { return m_MaxFlow; } set { m_MaxFlow = value; AssignParameterValue("MaxFlow", m_MaxFlow.ToString(CultureInfo.InvariantCulture)); } }
        public double MinLitOffset { get { return m_MinLitOffset; } set { m_MinLitOffset = value; AssignParameterValue("MinLitOffset", m_MinLitOffset.ToString(CultureInfo.InvariantCulture)); } }
        public double MaxLitOffset { get { return m_MaxLitOffset; } set { m_MaxLitOffset = value; AssignParameterValue("MaxLitOffset", m_MaxLitOffset.ToString(CultureInfo.InvariantCulture)); } }
        public double MinBeadVoltage { get { return m_MinBeadVoltage; } set { m_MinBeadVoltage = value; AssignParameterValue("MinBeadVoltage", m_MinBeadVoltage.ToString(CultureInfo.InvariantCulture)); } }
        public double MaxBeadVoltage { get { return m_MaxBeadVoltage; } set { m_MaxBeadVoltage = value; AssignParameterValue("MaxBeadVoltage", m_MaxBeadVoltage.ToString(CultureInfo.InvariantCulture)); } }
        public double GuiMinTemperatureMin { get { return m_GuiMinTemperatureMin; } set { m_GuiMinTemperatureMin = value; AssignParameterValue("GuiMinTemperatureMin", m_GuiMinTemperatureMin.ToString(CultureInfo.InvariantCulture)); } }
        public double GuiMinTemperatureMax { get { return m_GuiMinTemperatureMax; } set { m_GuiMinTemperatureMax = value; AssignParameterValue("GuiMinTemperatureMax", m_GuiMinTemperatureMax.ToString(CultureInfo.InvariantCulture)); } }
        public double GuiMaxTemperatureMin { get { return m_GuiMaxTemperatureMin; } set { m_GuiMaxTemperatureMin = value; AssignParameterValue("GuiMaxTemperatureMin", m_GuiMaxTemperatureMin.ToString(CultureInfo.InvariantCulture)); } }
        public double GuiMaxTemperatureMax { get { return m_GuiMaxTemperatureMax; } set { m_GuiMaxTemperatureMax = value; AssignParameterValue("GuiMaxTemperatureMax", m_GuiMaxTemperatureMax.ToString(CultureInfo.InvariantCulture)); } }
        public double GuiMaxFuelMin { get { return m_GuiMaxFuelMin; } set { m_GuiMaxFuelMin = value; AssignParameterValue("GuiMaxFuelMin", m_GuiMaxFuelMin.ToString(CultureInfo.InvariantCulture)); } }
        public double GuiMaxFuelMax { get { return m_GuiMaxFuelMax; } set { m_GuiMaxFuelMax = value; AssignParameterValue("GuiMaxFuelMax", m_GuiMaxFuelMax.ToString(CultureInfo.InvariantCulture)); } }
        public double GuiMaxUtilMin { get { return m_GuiMaxUtilMin; } set { m_GuiMaxUtilMin = value; AssignParameterValue("GuiMaxUtilMin", m_GuiMaxUtilMin.ToString(CultureInfo.InvariantCulture)); } }
        public double GuiMaxUtilMax { get { return m_GuiMaxUtilMax; } set { m_GuiMaxUtilMax = value; AssignParameterValue("GuiMaxUtilMax", m_GuiMaxUtilMax.ToString(CultureInfo.InvariantCulture)); } }
        public double GuiMaxMakeupMin { get { return m_GuiMaxMakeupMin; } set { m_GuiMaxMakeupMin = value; AssignParameterValue("GuiMaxMakeupMin", m_GuiMaxMakeupMin.ToString(CultureInfo.InvariantCulture)); } }
        public double GuiMaxMakeupMax { get { return m_GuiMaxMakeupMax; } set { m_GuiMaxMakeupMax = value; AssignParameterValue("GuiMaxMakeupMax", m_GuiMaxMakeupMax.ToString(CultureInfo.InvariantCulture)); } }
        #endregion

        #region Constructor for firmware create
        /// <summary>
        /// Firmware path: only the location is taken here; channel references, type and
        /// installation values are set later through the properties by
        /// DetectorConfig.UpdateExtendedFromFixedAndVariableConfig.
        /// </summary>
        public DetectorExtendedConfig(XmlNode ExtendedNode, string sLocation)
            : base(ExtendedNode)
        {
            m_sLocation = sLocation;
        }
        internal override bool Create()
        {
            bool bSuccess = true;
            bSuccess &= base.Create();
            // Location is written only after base.Create, and its result joins the base result
            // with &=.
            bSuccess &= AssignParameterValue("Location", m_sLocation);
            return bSuccess;
        }
        #endregion

        #region Constructor for non-firmware create
        /// <summary>
        /// Non-firmware path: every field stays at its default until InitializeFromXml runs.
        /// </summary>
        public DetectorExtendedConfig(XmlNode ExtendedNode)
            : base(ExtendedNode)
        {
        }
        public override bool InitializeFromXml()
        {
            bool returnValue = true;
            returnValue &= base.InitializeFromXml();
            // Every read runs even after an earlier failure because the results are folded with
            // &=; a missing parameter only makes the overall result false.
            returnValue &= GetParameterValueAsString("Location", out m_sLocation);
            returnValue &= GetParameterValueAsInt("ChannelRef_0", out m_ChannelRef_0);
            returnValue &= GetParameterValueAsInt("ChannelRef_1", out m_ChannelRef_1);
			
            string tid;
            returnValue &= GetParameterValueAsString("TypeID", out tid);
            // The conversion runs even when reading TypeID failed, using whatever text the out
            // parameter received.
            m_TypeID = GC7890Converter.Get_DeviceTypeID_FromString(tid);
            // These parameter names must match those used by the setters; MinTemperature and
            // MaxTemperature feed MinTemp and MaxTemp.
            returnValue &= GetParameterValueAsInt("MinTemperature", out m_MinTemp);
            returnValue &= GetParameterValueAsInt("MaxTemperature", out m_MaxTemp);
            returnValue &= GetParameterValueAsInt("MaxFuel", out m_MaxFuel);
            returnValue &= GetParameterValueAsInt("MaxUtil", out m_MaxUtil);
            returnValue &= GetParameterValueAsInt("MaxMakeup", out m_MaxMakeup);
            returnValue &= GetParameterValueAsInt("MinFuel", out m_MinFuel);
            returnValue &= GetParameterValueAsInt("MinUtil", out m_MinUtil);
            returnValue &= GetParameterValueAsInt("MinMakeup", out m_MinMakeup);
            returnValue &= GetParameterValueAsDouble("MinFlow", out m_MinFlow);
            returnValue &= GetParameterValueAsDouble("MaxFlow", out m_MaxFlow);
            returnValue &= GetParameterValueAsDouble("MinLitOffset", out m_MinLitOffset);
            returnValue &= GetParameterValueAsDouble("MaxLitOffset", out m_MaxLitOffset);
            returnValue &= GetParameterValueAsDouble("MinBeadVoltage", out m_MinBeadVoltage);
            returnValue &= GetParameterValueAsDouble("MaxBeadVoltage", out m_MaxBeadVoltage);
            returnValue &= GetParameterValueAsDouble("GuiMinTemperatureMin", out m_GuiMinTemperatureMin);
            returnValue &= GetParameterValueAsDouble("GuiMinTemperatureMax", out m_GuiMinTemperatureMax);
            returnValue &= GetParameterValueAsDouble("GuiMaxTemperatureMin", out m_GuiMaxTemperatureMin);
            returnValue &= GetParameterValueAsDouble("GuiMaxTemperatureMax", out m_GuiMaxTemperatureMax);
            returnValue &= GetParameterValueAsDouble("GuiMaxFuelMin", out m_GuiMaxFuelMin);
            returnValue &= GetParameterValueAsDouble("GuiMaxFuelMax", out m_GuiMaxFuelMax);
            returnValue &= GetParameterValueAsDouble("GuiMaxUtilMin", out m_GuiMaxUtilMin);
            returnValue &= GetParameterValueAsDouble("GuiMaxUtilMax", out m_GuiMaxUtilMax);
            returnValue &= GetParameterValueAsDouble("GuiMaxMakeupMin", out m_GuiMaxMakeupMin);
            returnValue &= GetParameterValueAsDouble("GuiMaxMakeupMax", out m_GuiMaxMakeupMax);
            return returnValue;
        }
        #endregion

        /// <summary>
        /// The name is GC_ followed by the location index plus one: a location that
        /// GC789DetectorInfo.IndexFromLocationStr maps to 0 gives GC_1, and index 1 gives GC_2.
        /// </summary>
        protected override string BuildDeviceName()
        {
            string prefix = "GC_";
            return prefix + Convert.ToString(GC789DetectorInfo.IndexFromLocationStr(m_sLocation) + 1);
        }
    }
}
