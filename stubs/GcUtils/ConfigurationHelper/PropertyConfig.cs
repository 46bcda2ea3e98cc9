// Stand-in for the maker's GcUtils.ConfigurationHelper.PropertyConfig: a module setting's limits in its unit.
using CmHelpers;
using PhysUnitEnum = CmHelpers.UnitConversion.PhysUnitEnum;

namespace GcUtils.ConfigurationHelper
{
    public class PropertyConfig
    {
        public double UpperLimit { get; set; }
        public double LowerLimit { get; set; }
        public int Digits { get; set; }
        /// <summary>The limits the user may choose between (the range shown), in the unit.</summary>
        public double RangeLabelUpperLimitUser { get; set; }
        public double RangeLabelLowerLimitUser { get; set; }
        public PhysUnitEnum UserDefinedUnit { get; set; }

        /// <summary>Converts the limits into <paramref name="unit"/>, shown with <paramref name="digits"/> digits.</summary>
        public void UpdateUnit(PhysUnitEnum unit, int digits)
        {
            if (UserDefinedUnit != unit && UserDefinedUnit != PhysUnitEnum.Unknown)
            {
                UpperLimit = UnitConversionEx.PhysUnitConvert(UserDefinedUnit, unit, UpperLimit);
                LowerLimit = UnitConversionEx.PhysUnitConvert(UserDefinedUnit, unit, LowerLimit);
                RangeLabelUpperLimitUser = UnitConversionEx.PhysUnitConvert(UserDefinedUnit, unit, RangeLabelUpperLimitUser);
                RangeLabelLowerLimitUser = UnitConversionEx.PhysUnitConvert(UserDefinedUnit, unit, RangeLabelLowerLimitUser);
            }
            UserDefinedUnit = unit;
            Digits = digits;
        }

        public PropertyConfig Clone()
        {
            return (PropertyConfig)MemberwiseClone();
        }
    }

    /// <summary>A detector signal: its device unit, the unit the user shows it in, and factor and offset between them.</summary>
    public class SignalConfig
    {
        public PhysUnitEnum DeviceUnit { get; set; }
        public PhysUnitEnum UserDefinedUnit { get; set; }
        public string UnknownUnitName { get; set; }
        public int Digits { get; set; }
        public double LowerLimit { get; set; }
        public double UpperLimit { get; set; }
        public double Factor { get; set; } = 1;
        public double Offset { get; set; }

        public SignalConfig Clone()
        {
            return (SignalConfig)MemberwiseClone();
        }
    }
}
