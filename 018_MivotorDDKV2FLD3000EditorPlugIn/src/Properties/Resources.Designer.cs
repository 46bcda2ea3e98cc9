using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Resources;

namespace Mivotor.DDK.V2.FLD3000.EditorPlugIn.Properties
{
    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [DebuggerNonUserCode]
    internal class Resources
    {
        private static ResourceManager resourceMan;
        private static CultureInfo resourceCulture;

        internal Resources()
        {
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new ResourceManager("Mivotor.DDK.V2.FLD3000.EditorPlugIn.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static Icon Exclamation
        {
            get { return (Icon)ResourceManager.GetObject("Exclamation", resourceCulture); }
        }

        internal static Bitmap Help_16x16
        {
            get { return (Bitmap)ResourceManager.GetObject("Help_16x16", resourceCulture); }
        }

        internal static Bitmap PeakWidth
        {
            get { return (Bitmap)ResourceManager.GetObject("PeakWidth", resourceCulture); }
        }

        internal static Bitmap Warning_16x16
        {
            get { return (Bitmap)ResourceManager.GetObject("Warning_16x16", resourceCulture); }
        }

        internal static string CaptionInfo
        {
            get { return ResourceManager.GetString("CaptionInfo", resourceCulture); }
        }

        internal static string ColumnName_Emission
        {
            get { return ResourceManager.GetString("ColumnName_Emission", resourceCulture); }
        }

        internal static string ColumnName_Excitation
        {
            get { return ResourceManager.GetString("ColumnName_Excitation", resourceCulture); }
        }

        internal static string ColumnName_FilterWheel
        {
            get { return ResourceManager.GetString("ColumnName_FilterWheel", resourceCulture); }
        }

        internal static string ColumnName_Pmt
        {
            get { return ResourceManager.GetString("ColumnName_Pmt", resourceCulture); }
        }

        internal static string ColumnName_Sensitivity
        {
            get { return ResourceManager.GetString("ColumnName_Sensitivity", resourceCulture); }
        }

        internal static string DataCollectionRateDisplayName
        {
            get { return ResourceManager.GetString("DataCollectionRateDisplayName", resourceCulture); }
        }

        internal static string ErrAcquisitionSettingsSelection
        {
            get { return ResourceManager.GetString("ErrAcquisitionSettingsSelection", resourceCulture); }
        }

        internal static string ErrDifferenceBetweenEmissionAndFilterWheelTooSmall
        {
            get { return ResourceManager.GetString("ErrDifferenceBetweenEmissionAndFilterWheelTooSmall", resourceCulture); }
        }

        internal static string ErrDifferenceBetweenEmissionAndFilterWheelTooSmallEx
        {
            get { return ResourceManager.GetString("ErrDifferenceBetweenEmissionAndFilterWheelTooSmallEx", resourceCulture); }
        }

        internal static string ErrDifferenceBetweenExAndEmTooSmall
        {
            get { return ResourceManager.GetString("ErrDifferenceBetweenExAndEmTooSmall", resourceCulture); }
        }

        internal static string ErrDifferenceBetweenExAndEmTooSmallEx
        {
            get { return ResourceManager.GetString("ErrDifferenceBetweenExAndEmTooSmallEx", resourceCulture); }
        }

        internal static string ErrDifferenceBetweenSumAndFilterWheelTooSmall
        {
            get { return ResourceManager.GetString("ErrDifferenceBetweenSumAndFilterWheelTooSmall", resourceCulture); }
        }

        internal static string ErrEmWaveLengthMinimum
        {
            get { return ResourceManager.GetString("ErrEmWaveLengthMinimum", resourceCulture); }
        }

        internal static string ErrInvalidSteps
        {
            get { return ResourceManager.GetString("ErrInvalidSteps", resourceCulture); }
        }

        internal static string ErrScanOffsetValue
        {
            get { return ResourceManager.GetString("ErrScanOffsetValue", resourceCulture); }
        }

        internal static string ErrScanRangeToSmall
        {
            get { return ResourceManager.GetString("ErrScanRangeToSmall", resourceCulture); }
        }

        internal static string ErrStartWlGreaterOrEqualEndWl
        {
            get { return ResourceManager.GetString("ErrStartWlGreaterOrEqualEndWl", resourceCulture); }
        }

        internal static string ErrWrongEmWavelengthForPMT1
        {
            get { return ResourceManager.GetString("ErrWrongEmWavelengthForPMT1", resourceCulture); }
        }

        internal static string ErrWrongExWavelengthForPMT1
        {
            get { return ResourceManager.GetString("ErrWrongExWavelengthForPMT1", resourceCulture); }
        }

        internal static string ErrWrongSumWavelengthForPMT1
        {
            get { return ResourceManager.GetString("ErrWrongSumWavelengthForPMT1", resourceCulture); }
        }

        internal static string Err_InvalidScanPmt
        {
            get { return ResourceManager.GetString("Err_InvalidScanPmt", resourceCulture); }
        }

        internal static string Err_InvalidValue
        {
            get { return ResourceManager.GetString("Err_InvalidValue", resourceCulture); }
        }

        internal static string Err_MinNumberOfScans
        {
            get { return ResourceManager.GetString("Err_MinNumberOfScans", resourceCulture); }
        }

        internal static string InvalidPeakWidthValue
        {
            get { return ResourceManager.GetString("InvalidPeakWidthValue", resourceCulture); }
        }

        internal static string Label_Hz
        {
            get { return ResourceManager.GetString("Label_Hz", resourceCulture); }
        }

        internal static string Label_ScanEndEmWavelength
        {
            get { return ResourceManager.GetString("Label_ScanEndEmWavelength", resourceCulture); }
        }

        internal static string Label_ScanEndExWavelength
        {
            get { return ResourceManager.GetString("Label_ScanEndExWavelength", resourceCulture); }
        }

        internal static string Label_ScanFilterWheel
        {
            get { return ResourceManager.GetString("Label_ScanFilterWheel", resourceCulture); }
        }

        internal static string Label_ScanMode
        {
            get { return ResourceManager.GetString("Label_ScanMode", resourceCulture); }
        }

        internal static string Label_ScanPmt
        {
            get { return ResourceManager.GetString("Label_ScanPmt", resourceCulture); }
        }

        internal static string Label_ScanSensitivity
        {
            get { return ResourceManager.GetString("Label_ScanSensitivity", resourceCulture); }
        }

        internal static string Label_ScanSpeed
        {
            get { return ResourceManager.GetString("Label_ScanSpeed", resourceCulture); }
        }

        internal static string Label_ScanStartEmWavelength
        {
            get { return ResourceManager.GetString("Label_ScanStartEmWavelength", resourceCulture); }
        }

        internal static string Label_ScanStartExWavelength
        {
            get { return ResourceManager.GetString("Label_ScanStartExWavelength", resourceCulture); }
        }

        internal static string Label_ScanSyncOffset
        {
            get { return ResourceManager.GetString("Label_ScanSyncOffset", resourceCulture); }
        }

        internal static string Label_Unit_Sec
        {
            get { return ResourceManager.GetString("Label_Unit_Sec", resourceCulture); }
        }

        internal static string MessageCommitAcquisitionModeChange
        {
            get { return ResourceManager.GetString("MessageCommitAcquisitionModeChange", resourceCulture); }
        }

        internal static string PageCaptionChannelSettings
        {
            get { return ResourceManager.GetString("PageCaptionChannelSettings", resourceCulture); }
        }

        internal static string PageCaptionFlField
        {
            get { return ResourceManager.GetString("PageCaptionFlField", resourceCulture); }
        }

        internal static string PageCaptionGeneralSettigns
        {
            get { return ResourceManager.GetString("PageCaptionGeneralSettigns", resourceCulture); }
        }

        internal static string PageCaptionTimeTableSettings
        {
            get { return ResourceManager.GetString("PageCaptionTimeTableSettings", resourceCulture); }
        }

        internal static string RecommendedValueDcr
        {
            get { return ResourceManager.GetString("RecommendedValueDcr", resourceCulture); }
        }

        internal static string RecommendedValueRespTime
        {
            get { return ResourceManager.GetString("RecommendedValueRespTime", resourceCulture); }
        }

        internal static string ResponseTimeDisplayName
        {
            get { return ResourceManager.GetString("ResponseTimeDisplayName", resourceCulture); }
        }

        internal static string ToolTipLampModeChangedToHighPower
        {
            get { return ResourceManager.GetString("ToolTipLampModeChangedToHighPower", resourceCulture); }
        }

        internal static string ToolTipLampModeChangedToStandard
        {
            get { return ResourceManager.GetString("ToolTipLampModeChangedToStandard", resourceCulture); }
        }

        internal static string WarningLampModeLongLife
        {
            get { return ResourceManager.GetString("WarningLampModeLongLife", resourceCulture); }
        }

        internal static string WarningLampModeStandard
        {
            get { return ResourceManager.GetString("WarningLampModeStandard", resourceCulture); }
        }

        internal static string Warning_ComputedValuesNoUpdate
        {
            get { return ResourceManager.GetString("Warning_ComputedValuesNoUpdate", resourceCulture); }
        }

        internal static string Warning_LimitNumberOfScansFast
        {
            get { return ResourceManager.GetString("Warning_LimitNumberOfScansFast", resourceCulture); }
        }

        internal static string Warning_LimitNumberOfScansMedium
        {
            get { return ResourceManager.GetString("Warning_LimitNumberOfScansMedium", resourceCulture); }
        }

        internal static string Warning_LimitNumberOfScansSlow
        {
            get { return ResourceManager.GetString("Warning_LimitNumberOfScansSlow", resourceCulture); }
        }

        internal static string Warning_LimitNumberOfScansUltraFast
        {
            get { return ResourceManager.GetString("Warning_LimitNumberOfScansUltraFast", resourceCulture); }
        }
    }
}
