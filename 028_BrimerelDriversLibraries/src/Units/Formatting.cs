using System;
using System.Globalization;
using Brimerel.Drivers.Libraries.Units;

namespace Brimerel.Drivers.Libraries.Units
{
    /// <summary>
    /// This class is a helper class used to parse a string to an unit type.
    /// </summary>
    public static class Formatting
    {
        /// <summary>
        /// This method converts the provided string value in a T value.
        /// The string must be formatted using the current culture, see the
        /// <see cref="Brimerel.Drivers.Libraries.Units.Formatting.ValueToString{T}(T,System.Int32,System.IFormatProvider)">
        /// </see>
        /// method.
        /// <para />
        /// Exceptions to catch :
        /// <list type = "bullet">
        /// <item>FormattingException if the provided string cannot be
        /// converted to a T value.</item>
        /// </list>
        /// </summary>
        /// <typeparam name="T">The expected result type.</typeparam>
        /// <param name="value">The string value to parse.</param>
        /// <returns>The value corresponding to the provided string.</returns>
        /// <exception cref="Brimerel.Drivers.Libraries.FormattingException" />
        public static T StringToValue<T>(string value)
        {
            // Uses the current culture, so it reads text produced by ValueToString on the same
            // machine and locale.
            return StringToValue<T>(value, CultureInfo.CurrentCulture);
        }

      /// <summary>
      /// This method converts the provided string value in a T value.
      /// The string must be formatted using the provided culture, see the
      /// <see cref="Brimerel.Drivers.Libraries.Units.Formatting.ValueToString{T}(T,System.Int32,System.IFormatProvider)">
      /// </see>
      /// method.
      /// <para />
      /// Exceptions to catch :
      /// <list type = "bullet">
      /// <item>FormattingException if the provided string cannot be
      /// converted to a T value.</item>
      /// </list>
      /// </summary>
      /// <typeparam name="T">The expected result type.</typeparam>
      /// <param name="value">The string value to parse.</param>
      /// <param name="culture">String culture.</param>
      /// <returns>The value corresponding to the provided string.</returns>
      /// <exception cref="Brimerel.Drivers.Libraries.FormattingException" />
        public static T StringToValue<T>(string value, IFormatProvider culture)
        {
            try
            {
                // The culture decides the separators. For example, "1,5" reads as 1.5 under a
                // comma-decimal culture but as 15 under the invariant culture, where the comma is
                // a group separator.
                return (T)Convert.ChangeType(value, typeof(T), culture);
            }
            catch (FormatException ex)
            {
      		    // Only FormatException and OverflowException are wrapped. An InvalidCastException,
      		    // e.g. for a T that string cannot convert to, passes through unwrapped.
      		    throw new FormattingException(ex, value);
            }
            catch (OverflowException ex)
            {
      		    throw new FormattingException(ex, value);
            }
        }

        /// <summary>
        /// This method converts the provided T value in a string, respecting
        /// the current culture format and precision.
        /// </summary>
        /// <param name="value">The T value to convert to a string.</param>
        /// <param name="precision">Number of decimals used to convert the value.</param>
        /// <returns>The string corresponding to the provided value.</returns>
        public static string ValueToString<T>(T value, int precision)
        {
            // Uses the current culture, so the output may use a comma separator. Read it back with
            // the StringToValue overload that uses the same culture.
            return ValueToString(value, precision, CultureInfo.CurrentCulture);
        }

	  /// <summary>
	  /// This method converts the provided T value in a string, respecting
	  /// the provided culture format and precision.
	  /// </summary>
	  /// <param name="value">The T value to convert to a string.</param>
	  /// <param name="precision">Number of decimals used to convert the value.</param>
	  /// <param name="culture">String culture.</param>
	  /// <returns>The string corresponding to the provided value.</returns>
        public static string ValueToString<T>(T value, int precision, IFormatProvider culture)
        {
            // Precision 2 builds "{0:0.00}", which always shows two decimals and rounds beyond
            // them: 3.14159 gives "3.14" and 2 gives "2.00". A negative precision makes the String
            // constructor throw ArgumentOutOfRangeException.
            return String.Format(culture, "{0:0." + new String('0', precision) + "}", value);
        }
    }
}
