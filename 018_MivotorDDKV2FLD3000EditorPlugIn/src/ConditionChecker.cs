using System;
using Mivotor.Chromeleon.DDK.V2.Symbols;
using Mivotor.DDK.V2.FLD3000.EditorPlugIn.Properties;

namespace Mivotor.DDK.V2.FLD3000.EditorPlugIn
{
    /// <summary>
    /// This class provides a set of static methods that can be called to when you want to check parameters for validity.
    /// </summary>
    internal class ConditionChecker
    {
        /// <summary>
        /// The same 20 is both the minimum gap between emission and excitation and the minimum scan
        /// offset.
        /// </summary>
        private const double SDifferenceEmExWaveLength = 20.0;
        /// <summary>
        /// This 650 limit also caps the excitation wavelength in CheckScanPmtLimitationsEx.
        /// </summary>
        private const double SEmWaveLengthMaxValueWithPmt1Active = 650.0;
        private const double SEmWaveLengthMinimumRs = 220.0;
        private const double SEmWaveLengthMinimumNoneRs = 265.0;
        private const double SMinDistanceEmissionFilterWheel = 15.0;
        private const double MinScanRange = 40.0;
        private const int ScanPmt1 = 1;
        private const int MinNumberOfSpectra = 6;

        private const int LimitNumberOfScansUltraFast = 100;
        private const int LimitNumberOfScansFast = 60;
        private const int LimitNumberOfScansMedium = 50;
        private const int LimitNumberOfScansSlow = 20;

        /// <summary>
        /// The filter wheel value is used as an index into this table. Indexes 0 and 1 are never
        /// checked against emission, because the checks below need more than 1. Indexes 2 to 5 give
        /// the limit, and the wavelength must stay at or above the limit minus 15. For example,
        /// index 3 gives 370, so emission must be at least 355.
        /// </summary>
        private static readonly double[] SAllowedFilterWheelValues = {0, 1, 280, 370, 435, 530};

        /// <summary>
        /// One shared calculator is used by every call to CheckScanDuration.
        /// </summary>
        private static readonly ScanTimeCalculator ScanTimeCalc = new ScanTimeCalculator();

        /// <summary>
        /// Returns if the combination of filter wheel and emission wave length is valid.
        /// </summary>
        /// <param name="filterWheel">The numeric symbol fo the filter wheel</param>
        /// <param name="emWaveLength">The numeric symbol of the emission wave length.</param>
        /// <param name="extendedErrMsg">If true and the combination is invalid, an error message is set for filter wheel and for emission wave length.</param>
        /// <returns>True if the combination is valid, false if not.</returns>
        public static bool CheckFilterWheelLimitations(INumericSymbolValue filterWheel,
            INumericSymbolValue emWaveLength, bool extendedErrMsg)
        {
            // Unset or null inputs count as valid. This returns before the reset, so any error
            // already on these symbols stays.
            if (filterWheel == null || emWaveLength == null || !filterWheel.Value.HasValue || !emWaveLength.Value.HasValue)
            {
                return true;
            }

            ((ISupportConstraintError) filterWheel).ConstraintError.ResetError();
            ((ISupportConstraintError) emWaveLength).ConstraintError.ResetError();
            // Errors were reset above, so an emission of zero or less clears old errors on both
            // symbols and is treated as valid.
            if (emWaveLength.Value.Value <= 0.0)
            {
                return true;
            }

            // The index is the truncated value, so 2.7 uses index 2. Out-of-range indexes are
            // rejected here before the array read.
            if (filterWheel.Value > 1.0 && IsIndexValidForAllowedFilterWheelValues((int) filterWheel.Value.Value))
            {
                double limit;
                try
                {
                    limit = SAllowedFilterWheelValues[(int) filterWheel.Value.Value];
                }
                catch (Exception)
                {
                    // the index which was set by the user is not allowed. that is not the filter wheel checkers job.
                    return true;
                }

                // The boundary is allowed. With limit 280, an emission of 265 passes and 264.9
                // fails.
                if (emWaveLength.Value.Value < limit - SMinDistanceEmissionFilterWheel)
                {
                    if (extendedErrMsg)
                    {
                        ((ISupportConstraintError) filterWheel).ConstraintError.SetError(string.Format(
                            Resources.ErrDifferenceBetweenEmissionAndFilterWheelTooSmallEx,
                            SMinDistanceEmissionFilterWheel,
                            emWaveLength.Value.Value,
                            limit));

                        ((ISupportConstraintError) emWaveLength).ConstraintError.SetError(string.Format(
                            Resources.ErrDifferenceBetweenEmissionAndFilterWheelTooSmallEx,
                            SMinDistanceEmissionFilterWheel,
                            emWaveLength.Value.Value,
                            limit));
                    }
                    else
                    {
                        ((ISupportConstraintError) filterWheel).ConstraintError.SetError(
                            string.Format(Resources.ErrDifferenceBetweenEmissionAndFilterWheelTooSmall,
                                SMinDistanceEmissionFilterWheel));
                        ((ISupportConstraintError) emWaveLength).ConstraintError.SetError(
                            string.Format(Resources.ErrDifferenceBetweenEmissionAndFilterWheelTooSmall,
                                SMinDistanceEmissionFilterWheel));
                    }

                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Returns if the combination od PMT and emission wave length is valid.
        /// </summary>
        /// <param name="emWaveLength">The numeric symbol of the emission wave length.</param>
        /// <param name="pmt">The numeric symbol of the PMT.</param>
        /// <returns>True if the combination is valid, false if not.</returns>
        public static bool CheckPmtLimitations(INumericSymbolValue emWaveLength, INumericSymbolValue pmt)
        {
            if (emWaveLength == null || pmt == null || !emWaveLength.Value.HasValue || !pmt.Value.HasValue)
            {
                return true;
            }

            ((ISupportConstraintError) emWaveLength).ConstraintError.ResetError();
            ((ISupportConstraintError) pmt).ConstraintError.ResetError();
            // This is an exact double compare, so only a PMT value of exactly 1.0 is checked. The
            // scan checks below truncate to int instead, so any value from 1.0 to just under 2.0
            // counts there.
            if (pmt.Value != 1.0)
            {
                return true;
            }

            // Exactly 650 is allowed. Each check resets its own symbols, so a later checker on the
            // same symbol clears an error set by an earlier one.
            if (emWaveLength.Value > SEmWaveLengthMaxValueWithPmt1Active)
            {
                ((ISupportConstraintError) emWaveLength).ConstraintError.SetError(
                    string.Format(Resources.ErrWrongEmWavelengthForPMT1, SEmWaveLengthMaxValueWithPmt1Active));
                ((ISupportConstraintError) pmt).ConstraintError.SetError(
                    string.Format(Resources.ErrWrongEmWavelengthForPMT1, SEmWaveLengthMaxValueWithPmt1Active));
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns if the difference between the excitation and emission wave length is valid.
        /// </summary>
        /// <param name="exWaveLength">The numeric symbol of the excitation wave length to compare.</param>
        /// <param name="emWaveLength">The numeric symbol of the emission wave length to compare.</param>
        /// <param name="extendedErrMsg">If true and the combination is invalid, an error message is set for excitation wave length and for emission wave length.</param>
        /// <returns>True if the combination is valid, false if not.</returns>
        public static bool CheckDifferenceExEmWavelength(INumericSymbolValue exWaveLength, INumericSymbolValue emWaveLength, bool extendedErrMsg)
        {
            if (exWaveLength == null || emWaveLength == null || !exWaveLength.Value.HasValue || !emWaveLength.Value.HasValue)
            {
                return true;
            }

            ((ISupportConstraintError) exWaveLength).ConstraintError.ResetError();
            ((ISupportConstraintError) emWaveLength).ConstraintError.ResetError();
            // Errors were reset first, so an unset emission of zero or less clears errors on both
            // symbols and passes.
            if (emWaveLength.Value.Value <= 0.0)
            {
                return true;
            }

            // Emission must be at least excitation plus 20. With excitation 300, an emission of
            // 320 passes and 319 fails.
            if (emWaveLength.Value < exWaveLength.Value + SDifferenceEmExWaveLength)
            {
                if (extendedErrMsg)
                {
                    ((ISupportConstraintError) exWaveLength).ConstraintError.SetError(string.Format(
                        Resources.ErrDifferenceBetweenExAndEmTooSmallEx,
                        SDifferenceEmExWaveLength,
                        emWaveLength.Value.Value,
                        exWaveLength.Value.Value));
                    ((ISupportConstraintError) emWaveLength).ConstraintError.SetError(string.Format(
                        Resources.ErrDifferenceBetweenExAndEmTooSmallEx,
                        SDifferenceEmExWaveLength,
                        emWaveLength.Value.Value,
                        exWaveLength.Value.Value));
                }
                else
                {
                    ((ISupportConstraintError) exWaveLength).ConstraintError.SetError(
                        string.Format(Resources.ErrDifferenceBetweenExAndEmTooSmall,
                            SDifferenceEmExWaveLength));
                    ((ISupportConstraintError) emWaveLength).ConstraintError.SetError(
                        string.Format(Resources.ErrDifferenceBetweenExAndEmTooSmall,
                            SDifferenceEmExWaveLength));
                }

                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns if the input value is valid for the minimum emission wave length (greater than zero).
        /// </summary>
        /// <param name="emWaveLength">The numeric symbol of the emission wave length.</param>
        /// <param name="rsDevice">If true the minimum wave length for an RS detector is checked.</param>
        /// <returns>True if the combination is valid, false if not.</returns>
        public static bool CheckEmWavelengthMinimum(INumericSymbolValue emWaveLength, bool rsDevice)
        {
            if (emWaveLength == null || !emWaveLength.Value.HasValue)
            {
                return true;
            }

            ((ISupportConstraintError) emWaveLength).ConstraintError.ResetError();
            if (rsDevice)
            {
                // Zero or less is exempt. An RS detector needs at least 220, so 219 fails.
                if (emWaveLength.Value > 0.0 && emWaveLength.Value < SEmWaveLengthMinimumRs)
                {
                    ((ISupportConstraintError) emWaveLength).ConstraintError.SetError(
                        string.Format(Resources.ErrEmWaveLengthMinimum, SEmWaveLengthMinimumRs));
                    return false;
                }
            }
            else
            {
                // Other detectors need at least 265. Both fields get the same resource message
                // with a different number.
                if (emWaveLength.Value > 0.0 && emWaveLength.Value < SEmWaveLengthMinimumNoneRs)
                {
                    ((ISupportConstraintError) emWaveLength).ConstraintError.SetError(
                        string.Format(Resources.ErrEmWaveLengthMinimum, SEmWaveLengthMinimumNoneRs));
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Returns if the scan range is valid.
        /// </summary>
        /// <param name="startWaveLength">The numeric symbol of the start wave length.</param>
        /// <param name="endWaveLength">The numeric symbol of the end wave length.</param>
        /// <returns>True if the combination is valid, false if not.</returns>
        public static bool CheckScanRange(INumericSymbolValue startWaveLength, INumericSymbolValue endWaveLength)
        {
            if (startWaveLength == null || endWaveLength == null || !startWaveLength.Value.HasValue ||
                !endWaveLength.Value.HasValue)
            {
                return true;
            }

            ((ISupportConstraintError) startWaveLength).ConstraintError.ResetError();
            ((ISupportConstraintError) endWaveLength).ConstraintError.ResetError();
            // This runs before the range-width check, so equal or reversed values get the
            // start-and-end message rather than the range-too-small one.
            if (startWaveLength.Value >= endWaveLength.Value)
            {
                ((ISupportConstraintError) startWaveLength).ConstraintError.SetError(
                    Resources.ErrStartWlGreaterOrEqualEndWl);
                ((ISupportConstraintError) endWaveLength).ConstraintError.SetError(
                    Resources.ErrStartWlGreaterOrEqualEndWl);
                return false;
            }

            // The end must be at least start plus 40. With start 300, an end of 340 passes and 339
            // fails.
            if (startWaveLength.Value + MinScanRange > endWaveLength.Value)
            {
                ((ISupportConstraintError) startWaveLength).ConstraintError.SetError(
                    string.Format(Resources.ErrScanRangeToSmall, MinScanRange));
                ((ISupportConstraintError) endWaveLength).ConstraintError.SetError(
                    string.Format(Resources.ErrScanRangeToSmall, MinScanRange));
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns if the combination of emission wave length and PMT for scan timetable is valid.
        /// </summary>
        /// <param name="emWaveLength">The numeric symbol of the emission wave length.</param>
        /// <param name="scanPmt">The numeric symbol of the PMT.</param>
        /// <returns>True if the combination is valid, false if not.</returns>
        public static bool CheckScanPmtLimitations(INumericSymbolValue emWaveLength, INumericSymbolValue scanPmt)
        {
            if (emWaveLength == null || scanPmt == null || !emWaveLength.Value.HasValue || !scanPmt.Value.HasValue)
            {
                return true;
            }

            ((ISupportConstraintError) emWaveLength).ConstraintError.ResetError();
            if (scanPmt.Value != null)
            {
                if ((int) scanPmt.Value.Value == ScanPmt1)
                {
                    if (emWaveLength.Value > SEmWaveLengthMaxValueWithPmt1Active)
                    {
                        ((ISupportConstraintError) emWaveLength).ConstraintError.SetError(
                            string.Format(Resources.ErrWrongEmWavelengthForPMT1,
                                SEmWaveLengthMaxValueWithPmt1Active));
                        return false;
                    }
                }
                else
                {
                    return true;
                }
            }

            return true;
        }

        /// <summary>
        /// Returns if the combination of excitation wave length and PMT for scan timetable is valid.
        /// </summary>
        public static bool CheckScanPmtLimitationsEx(INumericSymbolValue exWaveLength, INumericSymbolValue scanPmt)
        {
            if (exWaveLength == null || scanPmt == null || !exWaveLength.Value.HasValue || !scanPmt.Value.HasValue)
            {
                return true;
            }

            ((ISupportConstraintError) exWaveLength).ConstraintError.ResetError();
            if (scanPmt.Value != null)
            {
                if ((int) scanPmt.Value.Value == ScanPmt1)
                {
                    if (exWaveLength.Value > SEmWaveLengthMaxValueWithPmt1Active)
                    {
                        ((ISupportConstraintError) exWaveLength).ConstraintError.SetError(
                            string.Format(Resources.ErrWrongExWavelengthForPMT1,
                                SEmWaveLengthMaxValueWithPmt1Active));
                        return false;
                    }
                }
                else
                {
                    return true;
                }
            }

            return true;
        }

        /// <summary>
        /// Returns if the combination of wave length, scan offset and PMT for scan timetable is valid.
        /// </summary>
        /// <param name="waveLength">The numeric symbol of the wave length.</param>
        /// <param name="scanOffset">The numeric symbol of the scan offset.</param>
        /// <param name="scanPmt">The numeric symbol of the PMT.</param>
        /// <returns>True if the combination is valid, false if not.</returns>
        public static bool CheckScanPmtLimitations(INumericSymbolValue waveLength, INumericSymbolValue scanOffset,
            INumericSymbolValue scanPmt)
        {
            if (waveLength == null || scanPmt == null || !waveLength.Value.HasValue || !scanPmt.Value.HasValue ||
                scanOffset == null || !scanOffset.Value.HasValue)
            {
                return true;
            }

            ((ISupportConstraintError) waveLength).ConstraintError.ResetError();
            ((ISupportConstraintError) scanOffset).ConstraintError.ResetError();
            if (scanPmt.Value != null)
            {
                if ((int) scanPmt.Value.Value == ScanPmt1)
                {
                    // The sum of wavelength and offset is what must stay within 650. For example,
                    // 600 + 60 = 660 fails, and 590 + 60 = 650 passes.
                    if (waveLength.Value + scanOffset.Value > SEmWaveLengthMaxValueWithPmt1Active)
                    {
                        ((ISupportConstraintError) waveLength).ConstraintError.SetError(
                            string.Format(Resources.ErrWrongSumWavelengthForPMT1,
                                SEmWaveLengthMaxValueWithPmt1Active));
                        ((ISupportConstraintError) scanOffset).ConstraintError.SetError(
                            string.Format(Resources.ErrWrongSumWavelengthForPMT1,
                                SEmWaveLengthMaxValueWithPmt1Active));
                        return false;
                    }
                }
                else
                {
                    return true;
                }
            }

            return true;
        }

        /// <summary>
        /// Returns if the input for the scan offset is valid.
        /// </summary>
        /// <param name="scanOffset">The numeric symbol of the scan offset.</param>
        /// <returns>True if the combination is valid, false if not.</returns>
        public static bool CheckScanOffset(INumericSymbolValue scanOffset)
        {
            if (scanOffset == null || scanOffset.Value == null)
            {
                return true;
            }

            ((ISupportConstraintError) scanOffset).ConstraintError.ResetError();
            // Unlike the wavelength checks, zero and negative offsets are not exempt. Any offset
            // under 20 fails.
            if (scanOffset.Value.Value < SDifferenceEmExWaveLength)
            {
                ((ISupportConstraintError) scanOffset).ConstraintError.SetError(
                    string.Format(Resources.ErrScanOffsetValue, SDifferenceEmExWaveLength));
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns if emission wave length and filter wheel are valid for scan timetable.
        /// </summary>
        /// <param name="filterWheel">The numeric symbol of the filter wheel.</param>
        /// <param name="emStartWaveLength">The numeric symbol of the emission start wave length.</param>
        /// <returns>True if the combination is valid, false if not.</returns>
        public static bool CheckScanFilterWheelLimitations(double? filterWheel, INumericSymbolValue emStartWaveLength)
        {
            // The filter wheel is a plain value here, not a symbol, so only the emission start
            // wavelength is reset and flagged.
            if (filterWheel == null || emStartWaveLength == null || emStartWaveLength.Value == null)
            {
                return true;
            }

            ((ISupportConstraintError) emStartWaveLength).ConstraintError.ResetError();
            // Indexes 0 and 1 carry no emission limit, and out-of-range indexes are left to the
            // filter wheel's own check.
            if (filterWheel < 2 || !IsIndexValidForAllowedFilterWheelValues((int) filterWheel.Value))
            {
                return true;
            }

            double limit;
            try
            {
                limit = SAllowedFilterWheelValues[(int) filterWheel.Value];
            }
            catch (Exception)
            {
                // the index which was set by the user is not allowed. that is not the filter wheel checkers job.
                return true;
            }

            if (emStartWaveLength.Value.Value < limit - SMinDistanceEmissionFilterWheel)
            {
                ((ISupportConstraintError) emStartWaveLength).ConstraintError.SetError(
                    string.Format(Resources.ErrDifferenceBetweenEmissionAndFilterWheelTooSmall,
                        SMinDistanceEmissionFilterWheel));
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns if the emission wave length and filter wheel of the dataset are valid for scan timetable.
        /// </summary>
        /// <param name="filterWheel">The current value of the filter wheel.</param>
        /// <param name="startWaveLength">The numeric symbol of the start wave length.</param>
        /// <param name="scanOffset">The numeric symbol of the scan offset.</param>
        /// <returns>True if the combination is valid, false if not.</returns>
        public static bool CheckScanFilterWheelLimitations(double? filterWheel, INumericSymbolValue startWaveLength,
            INumericSymbolValue scanOffset)
        {
            // Any missing value counts as valid. This returns before the reset, so existing errors
            // on the start and offset stay.
            if (filterWheel == null || startWaveLength == null || scanOffset == null || startWaveLength.Value == null ||
                scanOffset.Value == null)
            {
                return true;
            }

            ((ISupportConstraintError) startWaveLength).ConstraintError.ResetError();
            ((ISupportConstraintError) scanOffset).ConstraintError.ResetError();
            if (filterWheel < 2 || !IsIndexValidForAllowedFilterWheelValues((int) filterWheel.Value))
            {
                return true;
            }

            double limit;
            try
            {
                limit = SAllowedFilterWheelValues[(int) filterWheel.Value];
            }
            catch (Exception)
            {
                // the index which was set by the user is not allowed. that is not the filter wheel checkers job.
                return true;
            }

            // The check uses the sum of start and offset. With index 4 the limit is 435, so the
            // sum must be at least 420. A start of 350 with an offset of 60 gives 410, which
            // fails.
            if (startWaveLength.Value.Value + scanOffset.Value.Value < limit - SMinDistanceEmissionFilterWheel)
            {
                ((ISupportConstraintError) startWaveLength).ConstraintError.SetError(
                    string.Format(Resources.ErrDifferenceBetweenSumAndFilterWheelTooSmall,
                        SMinDistanceEmissionFilterWheel));
                ((ISupportConstraintError) scanOffset).ConstraintError.SetError(
                    string.Format(Resources.ErrDifferenceBetweenSumAndFilterWheelTooSmall,
                        SMinDistanceEmissionFilterWheel));
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns if the combination of wave lengths and scan speed for scan timetable is valid.
        /// </summary>
        /// <param name="startWaveLength">The numeric symbol of the start wave length.</param>
        /// <param name="scanOffset">The numeric symbol of the scan offset.</param>
        /// <param name="endWaveLength">The numeric symbol of the end wave length.</param>
        /// <param name="scanPmt">The numeric symbol of the PMT.</param>
        /// <param name="scanSpeed">The int symbol of the scan speed.</param>
        /// <param name="mode">The current scan mode.</param>
        /// <param name="methodRuntime">Method run-time.</param>
        /// <param name="duration">The duration of a single scan in milliseconds.</param>
        /// <param name="message">Error message. String.Empty if there is no error.</param>
        /// <returns>True if the combination is valid, false if not.</returns>
        public static bool CheckScanDuration(INumericSymbolValue startWaveLength, INumericSymbolValue scanOffset,
            INumericSymbolValue endWaveLength, INumericSymbolValue scanPmt, int scanSpeed, ScanTimeCalculator.ScanModes mode, double methodRuntime, out long duration,
            out string message)
        {
            // The out values are set first, so an early return always gives a duration of 0 and an
            // empty message.
            duration = 0;
            message = String.Empty;
            if (startWaveLength == null || !startWaveLength.Value.HasValue || endWaveLength == null ||
                !endWaveLength.Value.HasValue)
            {
                return true;
            }

            // calculate the scan time in millisecond
            var scanPmtTemp = scanPmt != null && scanPmt.Value != null ? scanPmt.Value.Value : 1.0;
            // A missing offset is passed as 0.0, and a missing PMT is passed as 1.0 above, so the
            // calculator always gets numbers.
            if (scanOffset != null && scanOffset.Value != null)
            {
                duration = ScanTimeCalc.GetScanDuration(startWaveLength.Value.Value, endWaveLength.Value.Value,
                    scanOffset.Value.Value, scanSpeed, scanPmtTemp, mode);
            }
            else
            {
                duration = ScanTimeCalc.GetScanDuration(startWaveLength.Value.Value, endWaveLength.Value.Value, 0.0, scanSpeed,
                    scanPmtTemp, mode);
            }

            var numberOfScans = 0;
            // A duration of zero or less skips the count. The count then stays 0, so every speed
            // from 0 to 3 below still sets its warning.
            if (duration > 0)
            {
                // Rounded scan count: runtime is divided by the scan time in seconds, plus 0.5,
                // then truncated. A runtime of 10 with 1500 ms gives 6.67 + 0.5, so 7 scans. A
                // runtime of 8 gives 5.33 + 0.5, so 5 scans, which is below the minimum.
                numberOfScans = (int) (methodRuntime / (duration/1000.0) + 0.5);
                if (numberOfScans < MinNumberOfSpectra)
                {
                    message = Resources.Err_MinNumberOfScans;
                    // Only too few spectra returns false. The per-speed warnings below still
                    // return true with a non-empty message, so callers must check both the result
                    // and the message.
                    return false;
                }
            }

            // Speeds outside 0 to 3 set no warning. The warning thresholds are 100, 60, 50 and 20
            // scans from fastest to slowest.
            switch (scanSpeed)
            {
                case 0:
                    if (numberOfScans < LimitNumberOfScansUltraFast)
                    {
                        message = Resources.Warning_LimitNumberOfScansUltraFast;
                    }

                    break;

                case 1:
                    if (numberOfScans < LimitNumberOfScansFast)
                    {
                        message = Resources.Warning_LimitNumberOfScansFast;
                    }

                    break;

                case 2:
                    if (numberOfScans < LimitNumberOfScansMedium)
                    {
                        message = Resources.Warning_LimitNumberOfScansMedium;
                    }

                    break;

                case 3:
                    if (numberOfScans < LimitNumberOfScansSlow)
                    {
                        message = Resources.Warning_LimitNumberOfScansSlow;
                    }

                    break;
            }

            return true;
        }

        private static bool IsIndexValidForAllowedFilterWheelValues(int idx)
        {
            // Negative indexes and indexes past the table end are rejected, so 0 to 5 pass.
            return SAllowedFilterWheelValues.Length > idx && !(idx < 0);
        }
    }
}
