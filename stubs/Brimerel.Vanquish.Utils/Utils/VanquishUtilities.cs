// Stand-in for the Vanquish framework's utilities: the response parsing is the common pump utilities' (040's
// Pump4000Utilities, which it extends); here only what needs the host kit (audit flags, logging a value).
using Mivotor.Chromeleon.Symbols;
using Mivotor.Pump4000Utils;

namespace Brimerel.Vanquish.Utils
{
    public class VanquishUtilities : Pump4000Utilities
    {
        /// <summary>Audit flags: the change goes to the instrument log, and to the audit trail.</summary>
        public const AuditLevel AuditLog = AuditLevel.OperationalStatus;
        public const AuditLevel AuditTrail = AuditLevel.Normal;

        /// <summary>"Device.Property" of a property (as the host names it).</summary>
        public static string GetSymbolPathAndName(IProperty property)
        {
            return property.Device == null ? property.Name : property.Device.Name + "." + property.Name;
        }

        /// <summary>Whether a configuration dialog may be closed with its module address as it stands.</summary>
        public enum DialogState
        {
            NoError,
            /// <summary>The configuration fits, but names no module address (accepted only in demo mode).</summary>
            HasExitAndFitsButNoAddress,
        }

        /// <summary>Writes a date/time property's value to the device's audit trail.</summary>
        public static void LogTimeInDateTimeLocalFormat(IStringProperty property, IDevice device)
        {
            if (property != null && !string.IsNullOrEmpty(property.Value))
                device.AuditMessage(AuditLevel.Normal, property.Name + " = " + property.Value);
        }
    }
}
