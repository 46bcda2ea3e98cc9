namespace Brimerel.Informatics.CDS.Processing.CDSDataDefinitions
{
    /**
    ** These are the units that are defined for use in 
    ** the XDbTable class.
    */
    internal enum XdbUnit : sbyte
    {
        /// CD Units
        NoUnit = -1,

        /// Time
        Millisecond = 1,
        /// <summary>
        /// Each quantity restarts at 1, so Millisecond, Microlitre and Nanogram all equal 1. A
        /// value names a unit only together with its quantity, and Enum.GetName or ToString may
        /// return any member sharing that value.
        /// </summary>
        Second, 
        MinuteDecimal,
        MinuteSecond,

        /// Volume     
        Microlitre = 1,
        Millilitre,
        Litre,
    
        // Weight
        Nanogram = 1,
        Microgram,
        Milligram,
        Gram,
        Kilogram,
    
        /// Voltage
        Microvolt = 1,
        Millivolt,
        Volt,
        /// <summary>
        /// Nanovolt is 4, after Volt, so numeric order does not follow magnitude. The same holds
        /// for NanovoltSecond and NanovoltPerSecond.
        /// </summary>
        Nanovolt,
    
        /// Length
        Millimetre = 1,
        Centimetre,
        Metre,
        Inch,
    
        /// Frequency
        Hertz = 1,
    
        /// Temperature
        Celsius = 1,
        Fahrenheit,
    
    
        // Individual Units - not appearing in above generic levels
        MicrovoltSecond = 1,
        MillivoltSecond,
        VoltSecond,
        NanovoltSecond,

        /// <summary>
        /// Concentrations run 1 to 7. MilligramPerMillilitre counts up to 5, the value
        /// StoredConcentration takes below.
        /// </summary>
        NanogramPerMicrolitre = 1,
        NanogramPerMillilitre,
        MicrogramPerMicrolitre,
        MicrogramPerMillilitre,
        MilligramPerMillilitre,
        MilligramPerLitre,
        GramPerLitre,

        CelsiusPerSecond = 1,
        CelsiusPerMinute,
        FahrenheitPerSecond,
        FahrenheitPerMinute,

        MicrovoltPerSecond = 1,
        MillivoltPerSecond,
        VoltPerSecond,
        NanovoltPerSecond,

        // Final legacy stored value definitions. 
        // 
        // Retained for backwards compatability, where units changed, because 
        // data could be stored as a mix of units.
        
        // Time 
        StoredTime = Second,                // = 2

        // Volume
        StoredVolume = Millilitre,          // = 2

        // Weight
        StoredWeight = Milligram,           // = 3

        // Voltage
        StoredVoltage = Millivolt,          // = 2

        // Length
        StoredLength = Millimetre,          // = 1

        // Frequency
        StoredFrequency = Hertz,            // = 1

        // Temperature
        StoredTemperature = Celsius,        // = 1

        // Area
        StoredPeakArea = MillivoltSecond,   // = 2

        // Concentrations
        StoredConcentration = MilligramPerMillilitre, // = 5

        // Ramp rate
        StoredRampRate = CelsiusPerMinute,  // = 2

        // Peak gradient
        StoredPeakGradient = MillivoltPerSecond //= 2
    }
}
