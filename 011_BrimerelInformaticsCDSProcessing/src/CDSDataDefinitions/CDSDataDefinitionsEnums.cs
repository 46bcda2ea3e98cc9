using System;
using Brimerel.DataImport.Utilities;

namespace Brimerel.Informatics.CDS.Processing.CDSDataDefinitions
{
	#region Helper classes for the declarations below

    /// <summary>
    /// Internal standard ratio types
    /// </summary>
    internal enum InternalStandardRatioType
    {
        /// <summary>
        /// The default value 0 is the non-linear ratio and "not set" is 2, so an uninitialised
        /// value reads as non-linear.
        /// </summary>
        CQ_NON_LINEAR_RATIO = 0,
        CQ_LINEAR_RATIO = 1,
        CQ_RATIO_NOT_SET = 2
    };

    ///
    /// Calibration bases
    ///
    internal enum CalibrationBaseEnum
    {
        NotSet = 0,
        Area = 1,
        Height = 2,
        /// <summary>
        /// AreaAndHeight equals Area plus Height in value, though the enum is not marked [Flags].
        /// </summary>
        AreaAndHeight = 3,
    };

    ///
    /// Calibration types
    ///
    internal enum CalibrationTypeEnum
    {
        Uncalibrated = 0,
        ExternalStandard = 1,
        NonLinearInternalStandard = 2,
        InternalQuantitation = 3,
        LinearInternalStandard = 4,
    };

    ///
    /// Keeps track of User or System Ownership of the CDS Method
    ///
    internal enum MethodType
    {
        Default = 0,
        Internal = 1,					// Beelongs to the item
        Shared = 2,						// Belongs to the user
        /// <summary>
        /// InternalAndShared equals Internal plus Shared in value, though the enum is not marked
        /// [Flags].
        /// </summary>
        InternalAndShared = 3			// Belongs to both item and user
    };

    ///
    /// Manual line commands
    ///
    internal enum ManualEditAction
    {
        NoAction = 0,
        AddBaseline = 1,
        InsertPerpendicular = 2,
        DeletePerpendicular = 3,
        DeleteBaseline = 4,
        DeleteGroup = 5,
        Undo = 6,
        MoveBaseline = 7,
        MovePerpendicular = 8
    };


    /// <summary>
    /// Integration events and their enum value
    /// </summary>
    internal enum IntegrationEventType
    {
        /// <summary>
        /// Integration Threshold Event, Start Threshold
        /// </summary>
        StartThreshold = 0,

        /// <summary>
        /// Integration Threshold Event, End Threshold
        /// </summary>
        EndThreshold = 1,

        /// <summary>
        /// Integration Suppress
        /// </summary>
        Suppress = 2,

        /// <summary>
        /// Integration Skim Sensitivity
        /// </summary>
        SkimSensitivity = 3,

        /// <summary>
        /// Integration Skim Type (INTEG_TAN, INTEG_EXP)
        /// </summary>
        SkimType = 4,

        /// <summary>
        /// Shoulder Detection
        /// </summary>
        ShoulderDetection = 5,

        /// <summary>
        /// Negative Detection
        /// </summary>
        Negative = 6,

        /// <summary>
        /// Force Baseline
        /// </summary>
        ForceBaseline = 7,

        /// <summary>
        /// Minimum Area
        /// </summary>
        MinimumArea = 8,

        /// <summary>
        /// Minimum Height
        /// </summary>
        MinimumHeight = 9,

        /// <summary>
        /// Minimum Width
        /// </summary>
        MinimumWidth = 10,

        /// <summary>
        /// Fit Maxima
        /// </summary>
        FitMaxima = 11,

        /// <summary>
        /// Fit Valleys at peak apex
        /// </summary>
        FitValleys = 12,

        /// <summary>
        /// Start of Fit Range
        /// </summary>
        FitStart = 13,

        /// <summary>
        /// End of Fit Range
        /// </summary>
        FitEnd = 14,

        /// <summary>
        /// Start Trend detection
        /// </summary>
        StartTrend = 15,

        /// <summary>
        /// End Trend detection
        /// </summary>
        EndTrend = 16,

        /// <summary>
        /// Number of points to bunch for trend detection
        /// </summary>
        BunchSize = 17,

        /// <summary>
        /// Horizontal Baseline
        /// </summary>
        HorizontalBaseline = 18,

        /// <summary>
        /// Split Peaks
        /// </summary>
        SplitPeak = 19,
    };

    /// <summary>
    /// Integration Trends State - Off, On, Immediate Supression, 
    /// </summary>
    internal enum IntegrationEventState
    {
        /// <summary>
        /// These numbers differ from the separate skim, suppress and fit enums below; Tan is 4 here
        /// but 0 in IntegrationSkimType. Converting between them needs a mapping, not a cast.
        /// </summary>
        Off = 0,
        On = 1,
        ImmediateSupression = 2,
        NextGroupSupression = 3,
        Tan = 4,
        Exp = 5,
        Raw = 6,
        Average = 7,
        Quadratic = 8,
        Start = 9,
        End = 10
    };

    internal enum IntegrationSkimType
    {
        /// <summary>
        /// Tan is 0 and Exp is 1 here, while IntegrationEventState uses 4 and 5 for the same names.
        /// </summary>
        Tan = 0,
        Exp = 1
    };

    internal enum IntegrationSuppress
    {
        Off = 0,
        On = 1,
        Immediately = 2
    };

    internal enum IntegrationSetBaseline
    {
        Off = 0,
        Start = 1,
        End = 2
    };

    internal enum IntegrationFit
    {
        /// <summary>
        /// Raw is 0 and Quadratic is 3 here, while IntegrationEventState has Raw 6 and Quadratic 8.
        /// </summary>
        Raw = 0,
        Smooth = 1,			/* Form B - Arithmetic average */
        Smooth_SG = 2,		/* Form A - Savitzky-Golay */
        Quadratic = 3		/* Form C - quadratic */
    };


    internal enum IntegrationSplitPeak
    {
        Off = 0,
        On = 1,
    };


    /// <summary>
    /// Peak Hit criteria
    /// </summary>
    internal enum IdentificationPeakIdMode
    {
        First = 0,
        Last = 1,
        Nearest = 2,
        Largest = 3,
        All = 4
    };

    /// <summary>
    /// Email options used in the AtlasReportingPage when sending an email address.
    /// </summary>
    internal enum EmailOption
    {
        CurrentUser = 0,
        AllUsers = 1,
        Specific = 2
    };

    /// <summary>
    /// Peaks values for correction 
    /// </summary>
    [Flags]
    internal enum PeakCorrectionsValues : uint
    {
        /// <summary>
        /// The zero value means no correction and shows as an empty display name.
        /// </summary>
        [EnumDisplayName("")]
        PP_NO_CORR = 0x00000000,			/* No corrections applied */
        /// <summary>
        /// A single bit, so further corrections can be combined with it as flags.
        /// </summary>
        [EnumDisplayName("CE")]
        PP_CORR_CE = 0x00001000				/* Systematic Error Correction */
    }; /* The entire Corrections Group */

    #region Reporting Method

    /// <summary>
    /// Flag definitions for reporting
    /// </summary>
    [Flags]
    internal enum CalculatedAmounts
    {
        /// <summary>
        /// Each amount is a separate bit, so several can be requested at once.
        /// </summary>
        Absolute = 1,
        Normalised = 2,
        Percent = 0x04,
        UserModified = 0x0008
    };

    #endregion

    #region Method String Values

    /// <summary>
    /// Atlas    ManualActionDataSource    Enum used to represent the sources of manual actions
    /// </summary>
    internal enum ManualActionDataSource
    {
        User,
        Processing,
        Method,
        ForceBaseline
    }
    internal interface ITableColumn
    {
        uint TableId
        {
            get;
        }
        string ColumnId
        {
            get;
        }
        string UserName
        {
            get;
        }
    };

    /// <summary>
    /// Atlas    AtlasStandardPatternType    Enum used to represnt sample types on standard patterns
    /// </summary>
    internal enum AtlasStandardPatternType
    {
        /// <summary>
        /// All takes 0 implicitly. The values 1 and 3 are not assigned.
        /// </summary>
        [EnumDisplayName("All")]
        All,
        [EnumDisplayName("Previous")]
        Previous = 2,
        [EnumDisplayName("Bracket")]
        Bracket = 4,
        [EnumDisplayName("Next sample")]
        NextSample = 5,
        [EnumDisplayName("Previous sample")]
        PreviousSample = 6
    }

    /// <summary>
    /// Atlas    GlobalSampleType    Enum used to represnt global sample types
    /// </summary>
    internal enum GlobalSampleType
    {
        Sample,
        Standard,
        Blank
    };



    /// <summary>
    /// Atlas    MethodScope     Varioual scopes for the methods display
    /// </summary>
    internal enum MethodScope
    {
        Single,
        Multiple,
        MultipleRunTimes
    };

    #endregion

    /// <summary>
    /// Atlas    MethodEvents    identifies the different mehod types that can be selected
    /// </summary>
    internal enum MethodEvent
    {
        Instrument,
        Integration,
        Calibration,
        Reporting
    };

    /// <summary>
    /// Reinjection types
    /// </summary>
    public enum IRCReinjectType
    {
        /// <summary>
        /// Start and Previous take 1 and 2 implicitly. This enum is public, unlike the others here.
        /// </summary>
        Single = 0,
        Start,
        Previous
    };

    /// <summary>
    /// Acquisition states
    /// </summary>
    internal enum AcquisitionState : uint
    {
        NotAcquired = 0,
        Acquired = 1,
        Acquiring = 2,
        Missing = 3
    };

    // Enums used when getting processing information for an injection.
    /// <summary>
    /// Identification of grouping type
    /// </summary>
    internal enum ComponentType
    {
        Peak = 0,
        Group = 1,
        UnidentifiedPeak = 2
    };

    /// <summary>
    /// Named and Timed grouping
    /// </summary>
    internal enum GroupIdentType
    {
        PP_ID_NAMED_GROUP = 0,
        PP_ID_TIMED_GROUP = 1,
        PP_ID_PARENT_GROUP = 2
    };

    /// <summary>
    /// Calibrate and Quantitate values
    /// </summary>
    internal enum GroupQuantType
    {
        CQ_QUANT_CALIBRATE_GROUP = 0,
        CQ_QUANT_REPORT_GROUP = 1
    };

    /// <summary>
    /// Group values
    /// </summary>
    [Flags]
    internal enum GroupFeaturesValues
    {
        /// <summary>
        /// Zero means no features. The bits 4 and 8 are not assigned.
        /// </summary>
        PP_GRP_NO_FEATURES = 0,
        PP_GRP_NEGATIVE_START = 1,
        PP_GRP_NEGATIVE_END = 2,
        PP_GRP_CHECK_BASE = 16,
        PP_GRP_CHECK_SKIM = 32,
        PP_GRP_BASE_CURVED = 64,
        PP_GRP_IMMEDIATE_SUPPRESS = 128
    };
    #endregion
}
