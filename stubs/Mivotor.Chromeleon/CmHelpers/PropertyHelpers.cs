// Stand-in for the host kit's CmHelpers property helpers: create a device property with its type, audit level and
// whether the host may set it, in one call.
using System;
using System.Globalization;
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

        /// <summary>An int property whose values are the members of an enumeration.</summary>
        public static IIntProperty CreateIntProperty(IDDK ddk, IDevice device, string name, string helpText, AuditLevel auditLevel, Type enumType, bool writeable)
        {
            int min = int.MaxValue, max = int.MinValue;
            foreach (object v in Enum.GetValues(enumType))
            {
                int value = Convert.ToInt32(v, CultureInfo.InvariantCulture);
                min = Math.Min(min, value);
                max = Math.Max(max, value);
            }
            ITypeInt type = ddk.CreateInt(min, max);
            foreach (object v in Enum.GetValues(enumType))
                type.AddNamedValue(Enum.GetName(enumType, v), Convert.ToInt32(v, CultureInfo.InvariantCulture));
            IIntProperty property = device.CreateProperty(name, helpText, type);
            property.AuditLevel = auditLevel;
            property.Writeable = writeable;
            return property;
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
