// Stand-in for the host kit's CmHelpers property helpers: create a device property with its type, audit level and
// whether the host may set it, in one call.
using System;
using System.Globalization;
using System.Linq;
using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.Symbols;

namespace CmHelpers
{
    public static class PropertyHelpers
    {
        public static IIntProperty CreateIntProperty(IDDK ddk, IDevice device, string name, string helpText, AuditLevel auditLevel, int min, int max)
        {
            return CreateIntProperty(ddk, device, name, helpText, auditLevel, min, max, false);
        }

        public static IIntProperty CreateIntProperty(IDDK ddk, IDevice device, string name, string helpText, AuditLevel auditLevel, int min, int max, bool writeable)
        {
            IIntProperty property = device.CreateProperty(name, helpText, ddk.CreateInt(min, max));
            property.AuditLevel = auditLevel;
            property.Writeable = writeable;
            return property;
        }

        /// <summary>An int property with a unit.</summary>
        public static IIntProperty CreateIntProperty(IDDK ddk, IDevice device, string name, string helpText, AuditLevel auditLevel, int min, int max, string unit, bool writeable)
        {
            return CreateIntProperty(ddk, device, name, helpText, auditLevel, min, max, unit, null, writeable);
        }

        /// <summary>An int property with a unit, and named values from an enumeration (null: none).</summary>
        public static IIntProperty CreateIntProperty(IDDK ddk, IDevice device, string name, string helpText, AuditLevel auditLevel, int min, int max, string unit, Type enumType, bool writeable)
        {
            ITypeInt type = ddk.CreateInt(min, max);
            type.Unit = unit;
            if (enumType != null)
                foreach (object v in Enum.GetValues(enumType))
                    type.AddNamedValue(Enum.GetName(enumType, v), Convert.ToInt32(v, CultureInfo.InvariantCulture));
            IIntProperty property = device.CreateProperty(name, helpText, type);
            property.AuditLevel = auditLevel;
            property.Writeable = writeable;
            return property;
        }

        /// <summary>An int property whose values are the members of an enumeration.</summary>
        public static IIntProperty CreateIntProperty(IDDK ddk, IDevice device, string name, string helpText, AuditLevel auditLevel, Type enumType, bool writeable)
        {
            int[] values = Enum.GetValues(enumType).Cast<object>().Select(v => Convert.ToInt32(v, CultureInfo.InvariantCulture)).ToArray();
            return CreateIntProperty(ddk, device, name, helpText, auditLevel, values.Min(), values.Max(), null, enumType, writeable);
        }

        public static IDoubleProperty CreateDoubleProperty(IDDK ddk, IDevice device, string name, string helpText, AuditLevel auditLevel, double min, double max, int digits, string unit, bool writeable)
        {
            ITypeDouble type = ddk.CreateDouble(min, max, digits);
            type.Unit = unit;
            IDoubleProperty property = device.CreateProperty(name, helpText, type);
            property.AuditLevel = auditLevel;
            property.Writeable = writeable;
            return property;
        }

        /// <summary>An int type whose values are the members of an enumeration.</summary>
        public static ITypeInt CreateIntFromEnum(IDDK ddk, Type enumType)
        {
            int[] values = Enum.GetValues(enumType).Cast<object>().Select(v => Convert.ToInt32(v, CultureInfo.InvariantCulture)).ToArray();
            ITypeInt type = ddk.CreateInt(values.Min(), values.Max());
            foreach (object v in Enum.GetValues(enumType))
                type.AddNamedValue(Enum.GetName(enumType, v), Convert.ToInt32(v, CultureInfo.InvariantCulture));
            return type;
        }

        /// <summary>A value rounded to the digits of the property's type.</summary>
        public static double RoundValueAccordingToDigits(IProperty property, double value)
        {
            ITypeDouble type = property.DataType as ITypeDouble;
            return type == null ? value : Math.Round(value, type.Digits, MidpointRounding.AwayFromZero);
        }

        /// <summary>Compares two values of the property at the digits of its type (-1, 0, 1).</summary>
        public static int CompareDoubles(IProperty property, double a, double b)
        {
            return RoundValueAccordingToDigits(property, a).CompareTo(RoundValueAccordingToDigits(property, b));
        }

        public static IStringProperty CreateStringProperty(IDDK ddk, IDevice device, string name, string helpText, AuditLevel auditLevel, int maxLength, bool writeable)
        {
            IStringProperty property = device.CreateProperty(name, helpText, ddk.CreateString(maxLength));
            property.AuditLevel = auditLevel;
            property.Writeable = writeable;
            return property;
        }
    }
}
