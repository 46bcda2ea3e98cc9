using System;
using Brimerel.DataImport.Utilities;

namespace Brimerel.Informatics.CDS.Processing.CDSDataDefinitions
{
    /// <summary>
    /// The underlying type is uint because CQ_PEAK_FAIL is 0x80000000, which is above int.MaxValue.
    /// </summary>
    [Flags]
    internal enum QuantWarningValues : uint
    {
        /// <summary>
        /// Zero means no warning, and HasFlag with this member is true for any value.
        /// </summary>
        [EnumDisplayName("No Error")]
        CQ_NO_WARNINGS = 0x00000, ///< No warnings 

        //
        // "Cause of warning" bits - the first 8 bits. These are typically the warnings written to the XML file.
        //
        [EnumDisplayName("A")]
        CQ_WARN_EVALUATE = 0x00001, ///< Peak type allowed evaluate ??? For future use
        [EnumDisplayName("B")]
        CQ_WARN_INV = 0x00002, ///< Peak type allowed inverted ??? For future use
        [EnumDisplayName("C")]
        CQ_WARN_PEAK_NOT_FOUND = 0x00004,    ///< Check peak was splitted
        [EnumDisplayName("D")]
        CQ_WARN_NO_CAL_PEAKS = 0x00008,      ///< No calibration peaks were found
        [EnumDisplayName("E")]
        CQ_USER_EQ_FAIL = 0x00010 , ///< User-defined equation give error
        [EnumDisplayName("F")]
        CQ_ZERO_AREA_HGHT = 0x00020,         ///< Standard area or height is zero
        [EnumDisplayName("G")]
        CQ_ZERO_INJ_VOL = 0x00040,           //!< Standard injection volume is zero
        [EnumDisplayName("H")]
        CQ_ZERO_SAM_CONC = 0x00080, //!< Standard amount/concentration is zero
        [EnumDisplayName("")]
        CQ_REJECTED_PEAK = 0x00100,   ///< Used for setting the warning to be HTML Italics.
        [EnumDisplayName("N")]
        CQ_BAD_ISTD_RATIO = 0x02000000,      ///< ISTD ratios were out of range
        [EnumDisplayName("M")]
        CQ_CAL_PK_NOT_FOUND = 0x04000000,    ///< One or more needed standards were not found
        [EnumDisplayName("")]
        CQ_PK_NOT_FOUND = 0x08000000,        ///< Peak was not found where expected
        [EnumDisplayName("L")]
        CQ_CURVE_WARN = 0x10000000, ///< Calibration curve had less than 4 points
        [EnumDisplayName("K")]
        CQ_CURVE_FAIL = 0x20000000, ///< Calibration curve failed 
        [EnumDisplayName("J")]
        CQ_PEAK_WARN = 0x40000000,   ///< Peak had errors 
        [EnumDisplayName("I")]
        CQ_PEAK_FAIL = 0x80000000,             ///< Peak was not quantified.


        // 
        // Enhanced Quant Warning values
        //

        //
        // Quant error codes are stored as integers in the first 4 bytes of the warning value
        //
        [EnumDisplayName("O")]
        EU_ERR_BAD_TRANSF = 257 << 8,  ///< Bad transform         Q_ERR_BAD_TRANSF
        /// <summary>
        /// These members are codes shifted left by 8, not single bits. For example, 257 &lt;&lt; 8
        /// = 0x10100 and 258 &lt;&lt; 8 = 0x10200, so compare the shifted field instead of using
        /// HasFlag. The largest, 0xF1FF &lt;&lt; 8 = 0xF1FF00, stays below 0x02000000, clear of the
        /// high flags.
        /// </summary>
        [EnumDisplayName("P")]
        EU_ERR_BAD_CURVE_TYPE = 258 << 8,  ///< Bad curve type        Q_ERR_BAD_CURVE_TYPE       
        [EnumDisplayName("Q")]
        EU_ERR_LO_EXTRAP = 259 << 8,  ///< Below calib. range    Q_ERR_LO_EXTRAP            
        [EnumDisplayName("R")]
        EU_ERR_HI_EXTRAP = 260 << 8,  ///< Above calib. range    Q_ERR_HI_EXTRAP            
        [EnumDisplayName("S")]
        EU_ERR_DUPLICATE_X = 261 << 8,  ///< Duplicate x value     Q_ERR_DUPLICATE_X          
        [EnumDisplayName("T")]
        EU_ERR_BAD_Y_BRACKET = 262 << 8,  ///< Bad y bracketing      Q_ERR_BAD_Y_BRACKET        
        [EnumDisplayName("U")]
        EU_ERR_EXTRAP_LO_LIM = 263 << 8,  ///< Below extrapolat'n    Q_ERR_EXTRAP_LO_LIM        
        [EnumDisplayName("V")]
        EU_ERR_EXTRAP_HI_LIM = 264 << 8,  ///< Above extrapolat'n    Q_ERR_EXTRAP_HI_LIM        
        [EnumDisplayName("W")]
        EU_ERR_CURVE_FIT = 0xF1FF << 8,  ///< Curve fit error            
    }
}
