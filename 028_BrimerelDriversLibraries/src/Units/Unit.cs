namespace Brimerel.Drivers.Libraries.Units
{
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// Unit enum used by scans
    /// </summary>
    public enum Unit
    {
        /// <summary>
        /// No unit
        /// </summary>
        None = 0,

        /// <summary>
        /// Degree Celsius
        /// </summary>
        DegreeCelsius = 1,

        /// <summary>
        /// Volt
        /// </summary>
        Volt = 2,

        /// <summary>
        /// Milli Volt
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "m", Justification = "No local dictionary")]
        mVolt = 3,

        /// <summary>
        /// Milli Volt per minute
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "m", Justification = "No local dictionary")]
        mVoltPerMinute = 4,

        /// <summary>
        /// Hertz
        /// </summary>
        Hertz = 5,

        /// <summary>
        /// Bar
        /// </summary>
        Bar = 6,

        /// <summary>
        /// Bar per minute
        /// </summary>
        BarPerMinute = 7,

        /// <summary>
        /// Millibar
        /// </summary>
        Millibar = 8,

        /// <summary>
        /// Millibar per minute
        /// </summary>
        MillibarPerMinute = 9,

        /// <summary>
        /// Pascal
        /// </summary>
        Pascal = 10,

        /// <summary>
        /// KPascal
        /// </summary>
        KPascal = 11,

        /// <summary>
        /// KPascal per minute
        /// </summary>
        KPascalPerMinute = 12,

        /// <summary>
        /// PSI
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "PSI", Justification = "No local dictionary")]
        PSI = 13,

        /// <summary>
        /// Milli PSI
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "MilliPSI", Justification = "No local dictionary")]
        MilliPSI = 14,

        /// <summary>
        /// PSI per minute
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "PSIPerMinute", Justification = "No local dictionary")]
        PSIPerMinute = 15,

        /// <summary>
        /// Milli PSI per minute
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "MilliPSIPerMinute", Justification = "No local dictionary")]
        MilliPSIPerMinute = 16,

        /// <summary>
        /// Millisecond
        /// </summary>
        Millisecond = 17,

        /// <summary>
        /// Second
        /// </summary>
        Second = 18,

        /// <summary>
        /// Minute
        /// </summary>
        Minute = 19,

        /// <summary>
        /// Milliliter
        /// </summary>
        Milliliter = 20,

        /// <summary>
        /// Milliliter per minute
        /// </summary>
        MilliliterPerMinute = 21,

        /// <summary>
        /// Milliliter per second
        /// </summary>
        MilliliterPerSecond = 22,

        /// <summary>
        /// Percent
        /// </summary>
        Percent = 23,

        /// <summary>
        /// Meter
        /// </summary>
        Meter = 24,

        /// <summary>
        /// Millimeter
        /// </summary>
        Millimeter = 25,

        /// <summary>
        /// Micrometer
        /// </summary>
        Micrometer = 26,

        /// <summary>
        /// Nanometer
        /// </summary>
        Nanometer = 27,

        /// <summary>
        /// Absorbance unit
        /// </summary>
        AbsorbanceUnit = 28,

        /// <summary>
        /// mBar Compressibility
        /// </summary>
        MbarCompressibilityUnit = 29,

        /// <summary>
        /// Mega Pascal
        /// </summary>
        MegaPascal = 30,

        /// <summary>
        /// AU --> mAU
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Milli")]
        MilliAbsorbanceUnit = 31,

        /// <summary>
        /// Microliter
        /// </summary>
        MicroLiter = 32,

        /// <summary>
        /// AU/min --> mAU/min
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Milli")]
        MilliAbsorbancePerMinuteUnit = 33,

        [SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "sounit", Justification = "No local dictionary")]
        sounit = 34
    }
}
