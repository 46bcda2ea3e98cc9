// Stand-in for the host kit's property display attributes: how the host shows a value (an interval as hh:mm, a wide
// text field). The host kit keeps them with the property.
using System.Collections.Generic;
using CmHelpers;

namespace Mivotor.Chromeleon.Symbols
{
    /// <summary>A symbol that takes display attributes.</summary>
    public interface IAttributeDefinition
    {
        /// <summary>A numeric attribute (by id) of the symbol.</summary>
        void AddSmall(int id, bool value);
    }

    public static class PropertyAttributes
    {
        private static readonly Dictionary<IProperty, EIntervalFormat> s_IntervalFormats = new Dictionary<IProperty, EIntervalFormat>();

        /// <summary>The host shows the value (seconds, hours) as an interval in this format.</summary>
        public static void AddIntervalFormatAttribute(this IProperty property, EIntervalFormat format)
        {
            lock (s_IntervalFormats)
                s_IntervalFormats[property] = format;
        }

        /// <summary>Writes the property's current value to its device's audit trail.</summary>
        public static void LogValue(this IProperty property)
        {
            Kit.Property p = property as Kit.Property;
            if (p != null)
                p.Device.AuditMessage(AuditLevel.Normal, p.Name + " = " + p.Text);
        }

        public static EIntervalFormat? IntervalFormatOf(IProperty property)
        {
            lock (s_IntervalFormats)
            {
                EIntervalFormat format;
                return s_IntervalFormats.TryGetValue(property, out format) ? format : (EIntervalFormat?)null;
            }
        }
    }
}
