using System;

namespace Mivotor.Pump4000Utils
{

    /// <summary>
    /// Pump generations
    /// </summary>
    public enum PumpGenerations
    {
        Unknown = 0,
        First,
        Second
    };

    /// <summary>
    /// Types of channels
    /// </summary>
    public enum Pump4000_ChannelTypes
    {
        /// <summary>
        /// ChannelType parses these names from the channel "Type" parameter, and Pressure is its
        /// default.
        /// </summary>
        Pressure = 0,
        Position,
        Current,
        Temperature
    };

    /// <summary>
    /// Types of available degasser
    /// </summary>
    public enum Pump4000_DegasserTypes
    {
        /// <summary>
        /// Names are matched case-sensitively against the "Degasser" parameter text, so renaming a
        /// member changes which text is accepted.
        /// </summary>
        None = 0,
        External,
        Internal
    }

    /// <summary>
    /// Values that represent Valve Types
    /// </summary>
    public enum Pump4000_SupportedValveTypes
    {
        None = 0,
        Valco_06_2 = 118,
        Valco_10_2 = 122
    }

    /// <summary>
    /// Driver Type ID ( from pump driver group )
    /// </summary>
    public enum Pump4000_DriverTypes
    {
        /// <summary>
        /// Member names must match the "Type" text after its first dash is removed, so renaming a
        /// member changes which configurations parse.
        /// </summary>
        Unknown = 0,
        HPG3x00RS,
        LPG3x00RS,
        DGP3x00RS,
        ISO3100SD,
        HPG3x00SD,
        LPG3x00SD,
        DGP3x00SD,
        NCP3200RS,
        NCS3500RS,
        DGP3x00BM,
        LPG3x00BM,
        ISO3100BM,
        HPG3200BX
    }

    /// <summary>
    /// Model ID of pump drivers
    /// </summary>
    public enum Pump4000_ModelIDs
    {
        /// <summary>
        /// Names are matched against the "Subtype" text the same way. Values count on from the
        /// explicit ones: DGP3600BM is 12, NCP3200RS 13, NCS3500RS 14 and ISO3100BM 15, while 10
        /// and 16 to 18 have no member.
        /// </summary>
        Unknown = 0,
        HPG3200RS,
        HPG3400RS,
        LPG3400RS,
        DGP3600RS,
        ISO3100SD,
        LPG3400SD,
        DGP3600SD,
        HPG3200SD,
        HPG3400SD,
        LPG3400BM = 11,
        DGP3600BM,
        NCP3200RS,
        NCS3500RS,
        ISO3100BM,
        HPG3200BX = 19
    }

    /// <summary>
    /// Some Pump Utilitary Functions
    /// </summary>
    public class Pump4000Utilities
    {
        /// <summary>
        /// Converts a ascii hex overflow char array to a nullable integer
        /// </summary>
        /// <param name="field">ascii hex overflow field char array</param>
        /// <param name="startIdx">start index of the field, if other information is precedent to the field</param>
        /// <returns></returns>
        public static int? ConvertToInteger(char[] field, int startIdx)
        {
            // Exactly four characters starting at startIdx are read as hexadecimal, so "00FF"
            // gives 255 and "FFFF" gives 65535. A null or too short array, or non-hex characters,
            // give null.
            if (field == null || field.Length < (startIdx + 4))
            {
                return null;
            }

            string valueStr = new string(field, startIdx, 4);

            if (!string.IsNullOrEmpty(valueStr))
            {
                try
                {
                    return Convert.ToInt32(valueStr, 16);
                }
                catch
                {
                    return null;
                }
            }

            return null;
        }

        /// <summary>
        /// Converts an array of byte values to an array of 32-bit values.
        /// The most significant byte must be the first byte (big-endian format).
        /// The input array length has to be a multiple of 4.
        /// </summary>
        public static int[] ConvertByteArrayToIntArray(byte[] byArray)
        {
            // A length that is not a multiple of 4 gives null, an empty array gives an empty
            // result, and a null array throws.
            if (byArray.Length % 4 == 0)
            {
                int[] iArray = new int[byArray.Length / 4];
                for (int i = 0; i < byArray.Length; i += 4)
                {
                    // Big-endian: {0x00, 0x00, 0x01, 0x02} gives 258. A first byte of 0x80 or more
                    // wraps into a negative int in the default unchecked context, so four 0xFF
                    // bytes give -1.
                    iArray[i / 4] = (byArray[i] * 0x01000000) + (byArray[i + 1] * 0x00010000) + (byArray[i + 2] * 0x0100) + byArray[i + 3];
                }
                return iArray;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Gets an integer parameter value from the response string (param=value).
        /// </summary>
        /// <param name="response">String containing param=value</param>
        /// <returns>value as integer</returns>
        public static int? GetIntParameterFromResponse(string response)
        {
            if (response.Contains("="))
            {
                // Everything after the first '=' must be one integer. Surrounding white space such
                // as a final newline is accepted, so "Flow=42\n" gives 42, but "X=1,2" gives null.
                // A null response throws.
                int pos = 1 + response.IndexOf('=');
                try
                {
                    return Convert.ToInt32(response.Substring(pos));
                }
                catch
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Gets an integer parameter value from a multiple value response at a given position (param=value1,value2,...).
        /// </summary>
        /// <param name="response">String containing param=value</param>
        /// <param name="index"></param>
        /// <returns>value as integer</returns>
        public static int? GetIntParameterFromResponse(string response, int index)
        {
            if (!string.IsNullOrEmpty(response) && response.Contains("="))
            {
                // Quotes and newlines are trimmed before splitting, so index 1 of "X=1,2,3" gives
                // 2. An index past the end gives null.
                string[] parameters = GetStringParameterFromResponse(response).Split(new char[] { ',' });
                if (null != parameters && parameters.Length > index)
                {
                    try
                    {
                        return Convert.ToInt32(parameters[index]);
                    }
                    catch 
                    {
                        return null;
                    }
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Gets a time parameter from a response ( param=time) string
        /// </summary>
        /// <param name="response">String containg param=time</param>
        /// <returns>time as Timespan( TimeSpan.Hours = Hour, TimeSpan.Minutes = Minutes, Time.Seconds = Seconds)</returns>
        public static TimeSpan? GetTimeFromResponse(string response)
        {
            if (response.Contains("="))
            {
                try
                {
                    // Only trailing newlines are removed before the part after the first '=' is
                    // parsed. A null response throws.
                    string responseTrimmed = response.TrimEnd(new char[] { '\n' });
                    int pos = 1 + responseTrimmed.IndexOf('=');

                    return GetTimeSpanFromString(responseTrimmed.Substring(pos));
                }
                catch
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Gets a time parameter from a multiple value response ( param=time1,time2,...) string at a given position
        /// </summary>
        /// <param name="response">String containg param=time</param>
        /// <param name="index">position of the desired in the response, value list separated by comma</param>
        /// <returns>time as Timespan( TimeSpan.Hours = Hour, TimeSpan.Minutes = Minutes, Time.Seconds = Seconds)</returns>
        public static TimeSpan? GetTimeFromResponse(string response, int index)
        {
            if (!string.IsNullOrEmpty(response) && response.Contains("="))
            {
                string[] parameters = GetStringParameterFromResponse(response).Split(new char[] { ',' });
                if (null != parameters && parameters.Length > index)
                {
                    try
                    {
                        return GetTimeSpanFromString(parameters[index]);
                    }
                    catch
                    {
                        return null;
                    }
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Parse a time from string using ":" as delimiter.
        /// Expected string format: hh:mm[:ss]
        /// </summary>
        /// <param name="timeStr">input string</param>
        /// <returns>time as Timespan( TimeSpan.Hours = Hour, TimeSpan.Minutes = Minutes, Time.Seconds = Seconds)</returns>
        private static TimeSpan? GetTimeSpanFromString(string timeStr)
        {
            try
            {
                // Minutes are required, and a missing part throws inside the try and gives null.
                // Seconds are optional. Hours of 24 or more become days: "25:30" yields 1 day, 1
                // hour and 30 minutes.
                string[] strArray = timeStr.Split(new char[] { ':' });
                int hours = Convert.ToInt32(strArray[0]);
                int min = Convert.ToInt32(strArray[1]);
                int sec = strArray.Length > 2 ? Convert.ToInt32(strArray[2]) : 0;

                return new TimeSpan(hours / 24, hours % 24, min, sec);

            }
            catch { }

            return null;
        }

        /// <summary>
        /// Converts a given string in seconds to a date format string
        /// </summary>
        /// <param name="value">Input string that contains seconds since 1970</param>
        /// <returns>The date string</returns>
        public static string GetDateFormatFromString(string value)
        {
            try
            {
                // Non-numeric text gives null. Null text converts to 0 and so also gives null.
                return GetDateFormatFromReferenceSeconds(Convert.ToInt32(value));
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Converts a given int in seconds to a date format string
        /// </summary>
        /// <param name="sec">seconds since 1970</param>
        /// <returns>The date string</returns>
        public static string GetDateFormatFromReferenceSeconds(int sec)
        {
            try
            {
                // 0 is treated as no date and returns null. Seconds count from midnight UTC on the
                // reference day, so 86400 gives the following day.
                if (0 != sec)
                {
                    DateTime refTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                    TimeSpan diff = new TimeSpan(0, 0, sec);
                    DateTime converted = refTime + diff;

                    return String.Format("{0:d4}-{1:d2}-{2:d2}", converted.Date.Year, converted.Date.Month, converted.Date.Day);
                }

            }
            catch { }
            return null;
        }

        /// <summary>
        /// Gets the seconds since 00:00:00 01.01.1970
        /// </summary>
        public static int SecondsSinceTimeReference
        {
            get
            {
                DateTime refTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                TimeSpan diff;

                diff = DateTime.UtcNow - refTime;

                // Convert.ToInt32 rounds the fractional seconds to the nearest integer rather than
                // truncating. It throws OverflowException once the count exceeds Int32.MaxValue.
                return Convert.ToInt32(diff.TotalSeconds);
            }
        }

        /// <summary>
        /// Returns a parameter value from a respsonse string.
        /// String format expected: ID=VALUE(,VALUE)* where VALUE may be enclosed in quotes, e.g.: ID="VALUE"
        /// </summary>
        /// <param name="response">The response string</param>
        /// <returns>The parameter string</returns>
        public static string GetStringParameterFromResponse(string response)
        {
            if (response.Contains("="))
            {
                string parameter;
                int pos = 1 + response.IndexOf('=');

                try
                {
                    // Only leading and trailing quotes and newlines are trimmed. For ID="A","B"
                    // the result is A","B. A null response throws.
                    parameter = response.Substring(pos).Trim(new char[] { '"', '\n' });
                    return parameter;
                }
                catch
                {
                    return null;
                }
            }
            else
            {
                return null;

            }
        }

        /// <summary>
        /// Returns the string parameter at a position of a response (without quotes), or null where there is none
        /// </summary>
        public static string GetStringParameterFromResponse(string response, int index)
        {
            string[] values = GetStringParametersFromResponse(response);
            return values != null && index >= 0 && index < values.Length ? values[index].Trim('"') : null;
        }

        /// <summary>
        /// Gets raw string parameters from response (without quotes)
        /// </summary>
        /// <param name="response">The response string</param>
        /// <returns>The string array</returns>
        public static string[] GetStringParametersFromResponse(string response)
        {
            if (!string.IsNullOrEmpty(response) && response.Contains("="))
            {
                string[] parameters = GetStringParameterFromResponse(response).Split(new char[] { ',' });
                for (int i = 0; i < parameters.Length; i++)
                {
                    parameters[i] = parameters[i].Trim(new char[] { '"' });
                }
                return parameters;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// How strings travel in a response: as they are (TokenInData), or Base64 of their UTF-8 bytes, bare or in quotes.
        /// </summary>
        public enum StringEncodingMode
        {
            TokenInData,
            Base64,
            QuotedBase64,
        }

        /// <summary>
        /// Gets the string parameters from a response, each decoded from the given encoding
        /// </summary>
        public static string[] GetStringParametersFromResponse(string response, StringEncodingMode mode)
        {
            if (string.IsNullOrEmpty(response) || !response.Contains("="))
            {
                return null;
            }
            string[] values = response.Substring(1 + response.IndexOf('=')).TrimEnd('\n').Split(new char[] { ',' });
            for (int i = 0; i < values.Length; i++)
            {
                values[i] = DecodeString(values[i].Trim('"'), mode);
            }
            return values;
        }

        /// <summary>
        /// Encodes a string for sending (without the quotes of QuotedBase64, which the caller adds)
        /// </summary>
        public static string EncodeString(string value, StringEncodingMode mode)
        {
            if (mode == StringEncodingMode.TokenInData || value == null)
            {
                return value;
            }
            return Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(value));
        }

        /// <summary>
        /// Decodes a string as received (quotes already removed); text that is no Base64 stays as it is
        /// </summary>
        public static string DecodeString(string value, StringEncodingMode mode)
        {
            if (mode == StringEncodingMode.TokenInData || string.IsNullOrEmpty(value))
            {
                return value;
            }
            try
            {
                return System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(value));
            }
            catch (FormatException)
            {
                return value;
            }
        }

        /// <summary>
        /// The offset of local time to UTC now, in seconds
        /// </summary>
        public static int GetUTCOffsetInSeconds()
        {
            return (int)TimeZoneInfo.Local.GetUtcOffset(DateTime.Now).TotalSeconds;
        }

        /// <summary>
        /// A time as the device sends it (seconds since 1970 UTC, and the UTC offset in seconds) as local date and time text
        /// </summary>
        public static string ParseTimeT(string seconds, string utcOffsetSeconds)
        {
            long sec;
            int offset;
            if (!long.TryParse(seconds, out sec))
            {
                return string.Empty;
            }
            int.TryParse(utcOffsetSeconds, out offset);
            DateTime time = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(sec + offset);
            return time.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Gets gradient composition of all four channels in post gradient correction mixer factor.
        /// </summary>
        /// <param name="response">The response string from PMp#.GradBCD</param>
        /// <param name="gradFactor">The gradient correction mixer factor (gradmix)</param>
        /// <returns>The gradient composition array</returns>
        public static double[] GetCompositionFromResponse(string response, double gradFactor)
        {
            // Div by zero is not our friend..
            if (gradFactor == 0)
            {
                // A zero factor returns null before any division.
                return null;
            }

            double[] ret = null;
            if (!string.IsNullOrEmpty(response) && response.Contains(".GradBCD="))
            {
                // B, C and D come from the response divided by gradFactor, and A is the remainder
                // to 100. For example, "P.GradBCD=20,30,10" with factor 2 gives B 10, C 15, D 5
                // and A 70. A is not clamped, so values summing above 100 make it negative.
                ret = new double[4];
                // Calculate Channel A from B+C+D
                ret[0] = 100.0;

                string[] parameters = GetStringParameterFromResponse(response).Split(new char[] { ',' });

                for (int i = 1; i < 4; i++)
                {
                    if (parameters.Length > (i - 1) && !string.IsNullOrEmpty(parameters[(i - 1)]))
                    {
                        // Value calculation by post gradient correction mixer factor!
                        ret[i] = Convert.ToDouble(parameters[(i - 1)]) / gradFactor;
                        ret[0] -= ret[i];
                    }
                    else
                    {
                        // Response is not filled for all 4 channels
                        return null;
                    }
                }
            }

            // Null when the response is empty or lacks ".GradBCD=".
            return ret;
        }
    }

}
