/*
 * Tests pressure unit handling. Unit texts are parsed with Tools.StringToUnit and formatted back,
 * values are converted with PressureConversion and Tools.ConvertPressure and clamped to Bounds,
 * and bounds are shown as text. Other tests cover how a precision changes with the unit and the
 * messages of the exceptions for unsupported units, unknown texts and unparsable numbers.
 */
using System;
using System.Globalization;
using System.Threading;
using Brimerel.Drivers.Libraries;
using Brimerel.Drivers.Libraries.Units;
using Xunit;

namespace DriversLibraries.Tests
{
    public class UnitsTests
    {
        [Fact]
        public void TwoBarAreTwoHundredKiloPascal()
        {
            Unit from = Tools.StringToUnit("bar");
            Unit to = Tools.StringToUnit("kPa");

            // 2 bar is 200 kPa. The double result is compared to nine decimal places, and the int
            // overload must give exactly 200.
            Assert.Equal(200, PressureConversion.ConvertTo(2, from, to), 9);
            Assert.Equal(200, Tools.ConvertPressure<int>(2, from, to));
        }

        [Fact]
        public void EveryUnitHasATextThatReadsBackToIt()
        {
            // Every value of the Unit enum must round-trip through its text, so adding a unit
            // without a text fails here.
            foreach (Unit unit in Enum.GetValues(typeof(Unit)))
                Assert.Equal(unit, Tools.StringToUnit(Tools.UnitToString(unit)));
        }

        [Fact]
        public void AConversionIsClampedToTheBoundsSnappedInward()
        {
            // In kPa these bounds are 50.1 to 123.456, and at 0 decimals they snap inward to 51
            // and 123. So 1.3 bar (130) is clamped to 123, 0.2 bar (20) is raised to 51, and 1.1
            // bar (110) passes unchanged.
            var bounds = new Bounds<double>(0.501, 1.23456);

            Assert.Equal(123, Tools.ConvertPressure(1.3, 0, bounds, Unit.Bar, Unit.KPascal), 9);
            Assert.Equal(51, Tools.ConvertPressure(0.2, 0, bounds, Unit.Bar, Unit.KPascal), 9);
            Assert.Equal(110, Tools.ConvertPressure(1.1, 0, bounds, Unit.Bar, Unit.KPascal), 9);
        }

        [Fact]
        public void BoundsAreShownRoundedInward()
        {
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // The invariant culture fixes the decimal point, so the expected texts do not depend
            // on the machine's culture; the finally block puts the old culture back.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            try
            {
                // At 2 decimals, 0.123 rounds up to 0.13 and 9.876 rounds down to 9.87, so the
                // shown range stays inside the real one. 1.5 is padded to 1.50.
                StringBounds shown = new Bounds<double>(0.123, 9.876).ToStringBounds(2);

                Assert.Equal("0.13", shown.Min);
                Assert.Equal("9.87", shown.Max);
                Assert.Equal("1.50", new Bounds<double>(1.5, 2).MinToString(2));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void UnsupportedUnitsAndBadTextsAreRefusedWithTheirMessages()
        {
            Assert.Equal("mbar is an invalid unit.", Assert.Throws<InvalidUnitException>(() => PressureConversion.ConvertTo(1, Unit.Millibar, Unit.Bar)).Message);
            Assert.Equal("Cannot convert from unit: °C to unit: kPa.", Assert.Throws<CannotConvertFromToException>(() => Tools.ConvertPressure<double>(1, Unit.DegreeCelsius, Unit.KPascal)).Message);
            // Unit texts are case-sensitive: "Bar" is refused although "bar" parses.
            Assert.Equal("Bar is an invalid unit.", Assert.Throws<InvalidUnitStringException>(() => Tools.StringToUnit("Bar")).Message);
            Assert.Equal("Failed to format the value: 2x.", Assert.Throws<FormattingException>(() => Formatting.StringToValue<double>("2x", CultureInfo.InvariantCulture)).Message);
            Assert.Equal("Failed to format the value: 2{x.", Assert.Throws<FormattingException>(() => Formatting.StringToValue<double>("2{x", CultureInfo.InvariantCulture)).Message);
        }

        [Fact]
        public void APrecisionMovesWithTheUnitAndStopsAtZero()
        {
            // 1 kPa is 0.01 bar, so 2 decimals in kPa become 4 in bar. Toward Pa the factor 1000
            // would give 2 − 3 = −1, which stops at 0.
            Assert.Equal(4, PressureConversion.ConvertPrecision(2, Unit.KPascal, Unit.Bar));
            Assert.Equal(0, PressureConversion.ConvertPrecision(2, Unit.KPascal, Unit.Pascal));
        }
    }
}
