using System;
using System.Globalization;
using Brimerel.Vanquish.Utils;
using Mivotor.Pump4000Utils;

namespace Brimerel.Vanquish.Pump
{
    /// <summary>
    /// The Vanquish pump's configuration: the common parser's members plus what the pump driver reads of its
    /// MainDevice (model, line, driver type), its device ID and the registry place of the isocratic degasser type.
    /// </summary>
    public class VanquishPump_ConfigurationParser : ConfigurationParser
    {
        public VanquishPump_ConfigurationParser(string configuration)
            : base(configuration)
        {
        }

        /// <summary>The model the module reports as "ModelID" (MainDevice ModelID; 0 when not yet read).</summary>
        public VPUMP_ModelIDs PumpModelID
        {
            get { return (VPUMP_ModelIDs)IntDeviceParameter("MainDevice", "ModelID", (int)VPUMP_ModelIDs.Unspecified); }
        }

        /// <summary>The product line (MainDevice Line: Horizon, Flex, Core or Inline).</summary>
        public VPUMP_Line PumpLine
        {
            get { return ParseEnum(DeviceParameter("MainDevice", "Line", "Core"), VPUMP_Line.Core); }
        }

        /// <summary>The driver type (MainDevice Type).</summary>
        public new VPUMP_DriverTypes PumpDriverType
        {
            get { return ParseEnum(DeviceParameter("MainDevice", "Type", "VanquishPump"), VPUMP_DriverTypes.VanquishPump); }
        }

        /// <summary>The type of a signal channel (Type; Pressure_COL when not given).</summary>
        public new VPUMP_ChannelTypes ChannelType(string channelName)
        {
            return ParseEnum(ChannelParameter(channelName, "Type", "Pressure_COL"), VPUMP_ChannelTypes.Pressure_COL);
        }

        /// <summary>The ID that tells the module apart on a shared link (Driver DeviceID).</summary>
        public string DeviceID
        {
            get { return DriverParameter("DeviceID", ""); }
        }

        /// <summary>Registry key of this driver's settings.</summary>
        public string RegKey()
        {
            return @"HKEY_CURRENT_USER\Software\Mivotor\Chromeleon\Drivers\Brimerel.Vanquish.Pump";
        }

        /// <summary>Registry value of the degasser type of the module at this address.</summary>
        public string RegValueDegasserType()
        {
            return "DegasserType_" + USBAddress;
        }

        /// <summary>The highest pressure of the module in bar (MainDevice PressMaxBar, as text).</summary>
        public string GetPressMaxBar()
        {
            return DeviceParameter("MainDevice", "PressMaxBar", DoubleLimitParameter("Pump", "Pressure", "Maximum", 1034.22).ToString(CultureInfo.InvariantCulture));
        }

        private static T ParseEnum<T>(string text, T defaultValue) where T : struct
        {
            T value;
            return Enum.TryParse(text, out value) ? value : defaultValue;
        }
    }
}
