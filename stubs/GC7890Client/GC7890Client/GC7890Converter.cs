// Stand-in for GC7890Client.GC7890Converter of the maker's GC7890 driver library.
using System;
using Agilent.Analytical.WS7890.Client;

namespace GC7890Client
{
    /// <summary>
    /// Turns the client enums into the text kept in the configuration and back. Text that names no
    /// member (also null or "") gives the enum's first member.
    /// </summary>
    public static class GC7890Converter
    {
        public static string Get_PressureUnitsEnum_AsString(PressureUnitsEnum value)
        {
            return value.ToString();
        }

        public static CryoTypeID Get_CryoTypeID_FromString(string text)
        {
            return FromString<CryoTypeID>(text);
        }

        public static DeviceTypeID Get_DeviceTypeID_FromString(string text)
        {
            return FromString<DeviceTypeID>(text);
        }

        public static GasID Get_GasID_FromString(string text)
        {
            return FromString<GasID>(text);
        }

        public static NumberOfStops Get_NumberOfStops_FromString(string text)
        {
            return FromString<NumberOfStops>(text);
        }

        private static T FromString<T>(string text) where T : struct
        {
            T value;
            return Enum.TryParse(text, true, out value) && Enum.IsDefined(typeof(T), value) ? value : default(T);
        }
    }
}
