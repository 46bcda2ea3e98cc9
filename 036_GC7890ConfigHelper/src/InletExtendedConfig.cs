/*
 * Holds an inlet's extended settings: its location, its device type and 39 numeric limits for
 * temperature, pressure, flow, split ratio, purge, pulse, gas saver, sampling and vent values.
 * Each public setter stores the value in its field and at once hands it as text to
 * AssignParameterValue under the property's own name. InitializeFromXml reads every one of those
 * names back. Create() writes only Location and TypeID, so the limit parameters reach the
 * parameter store one by one through their setters. The device name is built from the location.
 */
using System;
using System.Xml;
using GC7890Client;
using Agilent.Analytical.WS7890.Client;

namespace GC7890ConfigHelper
{
    public class InletExtendedConfig : ExtendedConfig
    {
        // device management data
        protected string m_sLocation;
        /// <summary>
        /// Set from text by the TypeID setter and by InitializeFromXml; until one of them runs, it
        /// holds the enum's zero value.
        /// </summary>
        protected DeviceTypeID m_TypeID;

        // The extended configuration attributes determine how GUI controls representing the device are displayed.
        // Fixed min and max values determine the domain of the corresponding data field in the user interface.
        // Because there can be more than one GUI control for each device, there are also Gui min and max values.
        private double m_MinTemperature;
        private double m_MaxTemperature;
        /// <summary>
        /// Pressure, flow and temperature limits come in Min/Max pairs. Nothing here checks that a
        /// Min stays at or below its Max, so either side can be set alone and in any order.
        /// </summary>
        private double m_MinPressure;
        private double m_MaxPressure;
        private double m_MinFlow;
        private double m_MaxFlow;
        /// <summary>
        /// The only integer limit: its setter and loader use int conversion instead of the
        /// invariant double formatting used for the other limits.
        /// </summary>
        private int m_MaxInjectCount;
        private double m_MinSplitRatio;
        private double m_MaxSplitRatio;
        private double m_MinPurgeFlow;
        private double m_MaxPurgeFlow;
        private double m_MinPurgeTime;
        private double m_MaxPurgeTime;
        private double m_MinPulseTime;
        private double m_MaxPulseTime;
        private double m_MinGasSaverFlow;
        private double m_MaxGasSaverFlow;
        private double m_MinGasSaverTime;
        private double m_MaxGasSaverTime;
        private double m_MinSeptumPurgeFlow;
        private double m_MaxSeptumPurgeFlow;
        /// <summary>
        /// The two rate limits have only a maximum, with no matching minimum field or parameter.
        /// </summary>
        private double m_MaxTemperatureRate;
        private double m_MaxFlowRate;
        /// <summary>
        /// Unlike pressure and flow, the GUI temperature bounds come as four values: a Min and a
        /// Max for each of GuiMinTemperature and GuiMaxTemperature.
        /// </summary>
        private double m_GuiMinTemperatureMin;
        private double m_GuiMinTemperatureMax;
        private double m_GuiMaxTemperatureMin;
        private double m_GuiMaxTemperatureMax;
        private double m_GuiMinPressure;
        private double m_GuiMaxPressure;
        private double m_GuiMinFlow;
        private double m_GuiMaxFlow;
        /// <summary>
        /// The sampling-end and vent limits are Min/Max pairs stored and loaded the same way as the
        /// earlier limits.
        /// </summary>
        private double m_MinSamplingEnd;
        private double m_MaxSamplingEnd;
        private double m_MinVentFlow;
        private double m_MaxVentFlow;
        private double m_MinVentPressure;
        private double m_MaxVentPressure;
        private double m_MinVentEndTime;
        private double m_MaxVentEndTime;

        /// <summary>
        /// BuildDeviceName reads m_sLocation, so any name built after this setter runs uses the new
        /// location.
        /// </summary>
        public string Location
        {
            get
            {
                return m_sLocation;
            }
            set
            {
                m_sLocation = value;
                // The string goes to the parameter unchanged, with no culture conversion; a null
                // location is passed on as null.
                AssignParameterValue("Location", value);
            }
        }
        /// <summary>
        /// Exposed as text so callers can set it from a string. The getter returns the enum
        /// member's name, or the plain number when the stored value matches no member.
        /// </summary>
        public string TypeID
        {
            get
            {
                return m_TypeID.ToString();
            }
            set
            {
                try
                {
                    // Parsing ignores case, so a differently cased name is accepted and stored
                    // with the enum's own spelling. A numeric string also parses, even to a value
                    // that no member names.
                    m_TypeID = (DeviceTypeID)Enum.Parse(typeof(DeviceTypeID), value, true);
                    AssignParameterValue("TypeID", m_TypeID.ToString());
                }
                catch (Exception ex)
                {
                    // Enum.Parse throws before the field is assigned, so an invalid or null string
                    // leaves both the previous type and its parameter in place, and the caller
                    // receives the exception.
                    throw ex;
                }
            }
        }
        /// <summary>
        /// Every double limit below follows this pattern: update the field, then pass
        /// invariant-culture text. For example, 37.5 is stored as "37.5" on any locale.
        /// </summary>
        public double MinTemperature
        {
            get
            {
                return m_MinTemperature;
            }
            set
            {
                m_MinTemperature = value;
                AssignParameterValue("MinTemperature", m_MinTemperature.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
        }
        /// <summary>
        /// Setting MaxTemperature below MinTemperature is accepted as it is; no comparison is made.
        /// </summary>
        public double MaxTemperature
        {
            get
            {
                return m_MaxTemperature;
            }
            set
            {
                m_MaxTemperature = value;
                AssignParameterValue("MaxTemperature", m_MaxTemperature.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
        }
        /// <summary>
        /// A pressure of 0.25 becomes "0.25". Very small values switch to exponent form, so 1e-7
        /// becomes "1E-07".
        /// </summary>
        public double MinPressure
        {
            get
            {
                return m_MinPressure;
            }
            set
            {
                m_MinPressure = value;
                AssignParameterValue("MinPressure", m_MinPressure.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
        }
        /// <summary>
        /// The field is updated before AssignParameterValue runs, so the getter returns the new
        /// value whatever that call reports.
        /// </summary>
        public double MaxPressure
        {
            get
            {
                return m_MaxPressure;
            }
            set
            {
                m_MaxPressure = value;
                AssignParameterValue("MaxPressure", m_MaxPressure.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
        }
        /// <summary>
        /// NaN is not rejected: it is stored and passed on as the text "NaN".
        /// </summary>
        public double MinFlow
        {
            get
            {
                return m_MinFlow;
            }
            set
            {
                m_MinFlow = value;
                AssignParameterValue("MinFlow", m_MinFlow.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
        }
        /// <summary>
        /// Written under the parameter name MaxFlow, as the upper side of the MinFlow pair.
        /// </summary>
        public double MaxFlow
        {
            get
            {
                return m_MaxFlow;
            }
            set
            {
                m_MaxFlow = value;
                AssignParameterValue("MaxFlow", m_MaxFlow.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
        }
        /// <summary>
        /// Default int formatting is used, so 3 becomes "3" and -1 becomes "-1"; no bound on the
        /// count is applied.
        /// </summary>
        public int MaxInjectCount
        {
            get
            {
                return m_MaxInjectCount;
            }
            set
            {
                m_MaxInjectCount = value;
                AssignParameterValue("MaxInjectCount", m_MaxInjectCount.ToString());
            }
        }
        /// <summary>
        /// Split ratio limits are doubles, so a fractional ratio such as 7.5 is kept as "7.5"
        /// rather than rounded.
        /// </summary>
        public double MinSplitRatio
        {
            get
            {
                return m_MinSplitRatio;
            }
            set
            {
                m_MinSplitRatio = value;
                AssignParameterValue("MinSplitRatio", m_MinSplitRatio.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
        }
        public double MaxSplitRatio
        {
            get
            {
                return m_MaxSplitRatio;
            }
            set
            {
                m_MaxSplitRatio = value;
                AssignParameterValue("MaxSplitRatio", m_MaxSplitRatio.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
        }
        /// <summary>
        /// Purge flow and purge time are two separate Min/Max pairs, each written under its own
        /// parameter name.
        /// </summary>
        public double MinPurgeFlow
        {
            get
            {
                return m_MinPurgeFlow;
            }
            set
            {
                m_MinPurgeFlow = value;
                AssignParameterValue("MinPurgeFlow", m_MinPurgeFlow.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
        }
        public double MaxPurgeFlow
        {
            get
            {
                return m_MaxPurgeFlow;
            }
            set
            {
                m_MaxPurgeFlow = value;
                AssignParameterValue("MaxPurgeFlow", m_MaxPurgeFlow.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
        }
        /// <summary>
        /// A time of 0 is stored as "0"; negative values pass through unchanged, for example -2
        /// becomes "-2".
        /// </summary>
        public double MinPurgeTime
        {
            get
            {
                return m_MinPurgeTime;
            }
            set
            {
                m_MinPurgeTime = value;
                AssignParameterValue("MinPurgeTime", m_MinPurgeTime.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
        }
        public double MaxPurgeTime
        {
            get
            {
                return m_MaxPurgeTime;
            }
            set
            {
                m_MaxPurgeTime = value;
                AssignParameterValue("MaxPurgeTime", m_MaxPurgeTime.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
        }
        /// <summary>
        /// The pulse time pair is independent of the purge time pair; setting one never touches the
        /// other.
        /// </summary>
        public double MinPulseTime
        {
            get
            {
                return m_MinPulseTime;
            }
            set
            {
                m_MinPulseTime = value;
                AssignParameterValue("MinPulseTime", m_MinPulseTime.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
        }
        public double MaxPulseTime
        {
            get
            {
                return m_MaxPulseTime;
            }
            set
            {
                m_MaxPulseTime = value;
                AssignParameterValue("MaxPulseTime", m_MaxPulseTime.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
        }
        /// <summary>
        /// Gas saver flow and gas saver time are two pairs; loading reads all four names, flow
        /// before time.
        /// </summary>
        public double MinGasSaverFlow
        {
            get
            {
                return m_MinGasSaverFlow;
            }
            set
            {
                m_MinGasSaverFlow = value;
                AssignParameterValue("MinGasSaverFlow", m_MinGasSaverFlow.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
        }
        public double MaxGasSaverFlow
        {
            get
            {
                return m_MaxGasSaverFlow;
            }
            set
            {
                m_MaxGasSaverFlow = value;
                AssignParameterValue("MaxGasSaverFlow", m_MaxGasSaverFlow.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
        }
        public double MinGasSaverTime
        {
            get
            {
                return m_MinGasSaverTime;
            }
            set
            {
                m_MinGasSaverTime = value;
                AssignParameterValue("MinGasSaverTime", m_MinGasSaverTime.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
        }
        public double MaxGasSaverTime
        {
            get
            {
                return m_MaxGasSaverTime;
            }
            set
            {
                m_MaxGasSaverTime = value;
                AssignParameterValue("MaxGasSaverTime", m_MaxGasSaverTime.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
        }
        /// <summary>
        /// Septum purge flow has its own pair, separate from MinPurgeFlow and MaxPurgeFlow.
        /// </summary>
        public double MinSeptumPurgeFlow
        {
            get
            {
                return m_MinSeptumPurgeFlow;
            }
            set
            {
                m_MinSeptumPurgeFlow = value;
                AssignParameterValue("MinSeptumPurgeFlow", m_MinSeptumPurgeFlow.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
        }
        public double MaxSeptumPurgeFlow
        {
            get
            {
                return m_MaxSeptumPurgeFlow;
            }
            set
            {
                m_MaxSeptumPurgeFlow = value;
                AssignParameterValue("MaxSeptumPurgeFlow", m_MaxSeptumPurgeFlow.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
        }
        /// <summary>
        /// A rate of 120 is stored as "120", with no decimal point, because the invariant
        /// formatting drops trailing zeros.
        /// </summary>
        public double MaxTemperatureRate
        {
            get
            {
                return m_MaxTemperatureRate;
            }
            set
            {
                m_MaxTemperatureRate = value;
                AssignParameterValue("MaxTemperatureRate", m_MaxTemperatureRate.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
        }
        public double MaxFlowRate
        {
            get
            {
                return m_MaxFlowRate;
            }
            set
            {
                m_MaxFlowRate = value;
                AssignParameterValue("MaxFlowRate", m_MaxFlowRate.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
        }
        /// <summary>
        /// The four GUI temperature setters are independent; each writes only its own named
        /// parameter.
        /// </summary>
        public double GuiMinTemperatureMin
        {
            get
            {
                return m_GuiMinTemperatureMin;
            }
            set
            {
                m_GuiMinTemperatureMin = value;
                AssignParameterValue("GuiMinTemperatureMin", m_GuiMinTemperatureMin.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
        }
        public double GuiMinTemperatureMax
        {
            get
            {
                return m_GuiMinTemperatureMax;
            }
            set
            {
                m_GuiMinTemperatureMax = value;
                AssignParameterValue("GuiMinTemperatureMax", m_GuiMinTemperatureMax.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
        }
        public double GuiMaxTemperatureMin
        {
            get
            {
                return m_GuiMaxTemperatureMin;
            }
            set
            {
                m_GuiMaxTemperatureMin = value;
                AssignParameterValue("GuiMaxTemperatureMin", m_GuiMaxTemperatureMin.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
        }
        public double GuiMaxTemperatureMax
        {
            get
            {
                return m_GuiMaxTemperatureMax;
            }
            set
            {
                m_GuiMaxTemperatureMax = value;
                AssignParameterValue("GuiMaxTemperatureMax", m_GuiMaxTemperatureMax.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
        }
        /// <summary>
        /// The GUI pressure and flow bounds are separate from MinPressure, MaxPressure, MinFlow and
        /// MaxFlow; changing one set leaves the other unchanged.
        /// </summary>
        public double GuiMinPressure
        {
            get
            {
                return m_GuiMinPressure;
            }
            set
            {
                m_GuiMinPressure = value;
                AssignParameterValue("GuiMinPressure", m_GuiMinPressure.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
        }
        public double GuiMaxPressure
        {
            get
            {
                return m_GuiMaxPressure;
            }
            set
            {
                m_GuiMaxPressure = value;
                AssignParameterValue("GuiMaxPressure", m_GuiMaxPressure.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
        }
        public double GuiMinFlow
        {
            get
            {
                return m_GuiMinFlow;
            }
            set
            {
                m_GuiMinFlow = value;
                AssignParameterValue("GuiMinFlow", m_GuiMinFlow.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
        }
        public double GuiMaxFlow
        {
            get
            {
                return m_GuiMaxFlow;
            }
            set
            {
                m_GuiMaxFlow = value;
                AssignParameterValue("GuiMaxFlow", m_GuiMaxFlow.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
        }
        /// <summary>
        /// A value of 1e16 is written in exponent form as "1E+16", so readers of the parameter must
        /// accept exponent notation.
        /// </summary>
        public double MinSamplingEnd
        {
            get
            {
                return m_MinSamplingEnd;
            }
            set
            {
                m_MinSamplingEnd = value;
                AssignParameterValue("MinSamplingEnd", m_MinSamplingEnd.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
        }
        public double MaxSamplingEnd
        {
            get
            {
                return m_MaxSamplingEnd;
            }
            set
            {
                m_MaxSamplingEnd = value;
                AssignParameterValue("MaxSamplingEnd", m_MaxSamplingEnd.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
        }
        /// <summary>
        /// The vent flow, vent pressure and vent end time pairs are loaded last, in the order their
        /// setters appear.
        /// </summary>
        public double MinVentFlow
        {
            get
            {
                return m_MinVentFlow;
            }
            set
            {
                m_MinVentFlow = value;
                AssignParameterValue("MinVentFlow", m_MinVentFlow.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
        }
        public double MaxVentFlow
        {
            get
            {
                return m_MaxVentFlow;
            }
            set
            {
                m_MaxVentFlow = value;
                AssignParameterValue("MaxVentFlow", m_MaxVentFlow.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
        }
        public double MinVentPressure
        {
            get
            {
                return m_MinVentPressure;
            }
            set
            {
                m_MinVentPressure = value;
                AssignParameterValue("MinVentPressure", m_MinVentPressure.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
        }
        public double MaxVentPressure
        {
            get
            {
                return m_MaxVentPressure;
            }
            set
            {
                m_MaxVentPressure = value;
                AssignParameterValue("MaxVentPressure", m_MaxVentPressure.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
        }
        public double MinVentEndTime
        {
            get
            {
                return m_MinVentEndTime;
            }
            set
            {
                m_MinVentEndTime = value;
                AssignParameterValue("MinVentEndTime", m_MinVentEndTime.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
        }
        public double MaxVentEndTime
        {
            get
            {
                return m_MaxVentEndTime;
            }
            set
            {
                m_MaxVentEndTime = value;
                AssignParameterValue("MaxVentEndTime", m_MaxVentEndTime.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
        }

        /// <summary>
        /// Creation path: the location is stored here but not yet written; Create() writes it,
        /// together with whatever TypeID holds at that moment.
        /// </summary>
        public InletExtendedConfig(System.Xml.XmlNode ExtendedNode, string sLocation) : base(ExtendedNode)
        {
            m_sLocation = sLocation;
        }

        /// <summary>
        /// Only Location and TypeID are pushed here, so set TypeID beforehand, or the enum's zero
        /// value is written. The &amp;= chain keeps running after a failed step and returns false
        /// if any step failed.
        /// </summary>
        internal override bool Create()
        {
            bool bSuccess = true; ;
            bSuccess &= base.Create();
            bSuccess &= AssignParameterValue("Location", m_sLocation);
            bSuccess &= AssignParameterValue("TypeID", m_TypeID.ToString());

            return bSuccess;
        }

        /// <summary>
        /// Loading path: all fields stay at zero or null until InitializeFromXml runs.
        /// </summary>
        public InletExtendedConfig(XmlNode ExtendedNode) : base(ExtendedNode)
        { }

        public override bool InitializeFromXml()
        {
            bool bSuccess = true;

            // The base class reads first. Each of the 41 lookups then runs even if an earlier one
            // failed, and the method returns true only when every call returned true.
            bSuccess &= base.InitializeFromXml();
            bSuccess &= GetParameterValueAsString("Location", out m_sLocation);
            // TypeID text goes through a dedicated DeviceTypeID lookup, not through the property's
            // Enum.Parse.
            bSuccess &= GetParameterValueAsDeviceTypeID("TypeID", out m_TypeID);
            bSuccess &= GetParameterValueAsDouble("MinTemperature", out m_MinTemperature);
            bSuccess &= GetParameterValueAsDouble("MaxTemperature", out m_MaxTemperature);
            bSuccess &= GetParameterValueAsDouble("MinPressure", out m_MinPressure);
            bSuccess &= GetParameterValueAsDouble("MaxPressure", out m_MaxPressure);
            bSuccess &= GetParameterValueAsDouble("MinFlow", out m_MinFlow);
            bSuccess &= GetParameterValueAsDouble("MaxFlow", out m_MaxFlow);
            bSuccess &= GetParameterValueAsInt("MaxInjectCount", out m_MaxInjectCount);
            bSuccess &= GetParameterValueAsDouble("MinSplitRatio", out m_MinSplitRatio);
            bSuccess &= GetParameterValueAsDouble("MaxSplitRatio", out m_MaxSplitRatio);
            bSuccess &= GetParameterValueAsDouble("MinPurgeFlow", out m_MinPurgeFlow);
            bSuccess &= GetParameterValueAsDouble("MaxPurgeFlow", out m_MaxPurgeFlow);
            bSuccess &= GetParameterValueAsDouble("MinPurgeTime", out m_MinPurgeTime);
            bSuccess &= GetParameterValueAsDouble("MaxPurgeTime", out m_MaxPurgeTime);
            bSuccess &= GetParameterValueAsDouble("MinPulseTime", out m_MinPulseTime);
            bSuccess &= GetParameterValueAsDouble("MaxPulseTime", out m_MaxPulseTime);
            bSuccess &= GetParameterValueAsDouble("MinGasSaverFlow", out m_MinGasSaverFlow);
            bSuccess &= GetParameterValueAsDouble("MaxGasSaverFlow", out m_MaxGasSaverFlow);
            bSuccess &= GetParameterValueAsDouble("MinGasSaverTime", out m_MinGasSaverTime);
            bSuccess &= GetParameterValueAsDouble("MaxGasSaverTime", out m_MaxGasSaverTime);
            bSuccess &= GetParameterValueAsDouble("MinSeptumPurgeFlow", out m_MinSeptumPurgeFlow);
            bSuccess &= GetParameterValueAsDouble("MaxSeptumPurgeFlow", out m_MaxSeptumPurgeFlow);
            bSuccess &= GetParameterValueAsDouble("MaxTemperatureRate", out m_MaxTemperatureRate);
            bSuccess &= GetParameterValueAsDouble("MaxFlowRate", out m_MaxFlowRate);
            bSuccess &= GetParameterValueAsDouble("GuiMinTemperatureMin", out m_GuiMinTemperatureMin);
            bSuccess &= GetParameterValueAsDouble("GuiMinTemperatureMax", out m_GuiMinTemperatureMax);
            bSuccess &= GetParameterValueAsDouble("GuiMaxTemperatureMin", out m_GuiMaxTemperatureMin);
            bSuccess &= GetParameterValueAsDouble("GuiMaxTemperatureMax", out m_GuiMaxTemperatureMax);
            bSuccess &= GetParameterValueAsDouble("GuiMinPressure", out m_GuiMinPressure);
            bSuccess &= GetParameterValueAsDouble("GuiMaxPressure", out m_GuiMaxPressure);
            bSuccess &= GetParameterValueAsDouble("GuiMinFlow", out m_GuiMinFlow);
            bSuccess &= GetParameterValueAsDouble("GuiMaxFlow", out m_GuiMaxFlow);
            bSuccess &= GetParameterValueAsDouble("MinSamplingEnd", out m_MinSamplingEnd);
            bSuccess &= GetParameterValueAsDouble("MaxSamplingEnd", out m_MaxSamplingEnd);
            bSuccess &= GetParameterValueAsDouble("MinVentFlow", out m_MinVentFlow);
            bSuccess &= GetParameterValueAsDouble("MaxVentFlow", out m_MaxVentFlow);
            bSuccess &= GetParameterValueAsDouble("MinVentPressure", out m_MinVentPressure);
            bSuccess &= GetParameterValueAsDouble("MaxVentPressure", out m_MaxVentPressure);
            bSuccess &= GetParameterValueAsDouble("MinVentEndTime", out m_MinVentEndTime);
            bSuccess &= GetParameterValueAsDouble("MaxVentEndTime", out m_MaxVentEndTime);

            return bSuccess;
        }

        protected override string BuildDeviceName()
        {
            // A location of "Front" gives "FrontInlet". A null location gives just "Inlet",
            // because string concatenation treats null as empty.
            return m_sLocation + "Inlet";
        }
    }
}
