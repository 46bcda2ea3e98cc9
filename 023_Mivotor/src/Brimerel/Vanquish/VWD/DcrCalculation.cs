/*
 * Estimates the highest data collection rate a detector can keep while its grating cycles between
 * several enabled wavelengths, and snaps a rate down to a legal setting. CalculateMaxDCR takes the
 * enabled wavelengths from the first numberOfUvChannels rows, sorts them and checks their range,
 * turns each into a grating position in micro steps, and adds up the drive time of every move in
 * the cycle plus 80 ms per stop. That grating cycle is compared with a shutter switch time found
 * from the lowest and highest wavelength. The larger of the two, in milliseconds, gives the rate
 * 1000 / cycle. Drive times come from the s_GratingTableRecords lookup with linear interpolation,
 * or from a straight-line formula above 300 micro steps.
 */
using System;

using System.Diagnostics;
using System.Windows.Forms;
using System.Collections.Generic;
using Mivotor.DDK.V2.VVWD.EditorPlugIn.MethodTransfer;

namespace Brimerel.Vanquish.VWD
{
    /// <summary>
    /// Holds only static methods and nested types; nothing here keeps state between calls.
    /// </summary>
    public class DcrCalculation
    {
        /// <summary>
        /// One sample of the drive-time curve: a move of MicroSteps micro steps takes
        /// TimeEstimation units, which CalculateMaxDCR divides by 1000 and treats as milliseconds.
        /// </summary>
        public class GratingTableRecord
        {
            public GratingTableRecord(int microSteps, int timeEstimation)
            {
                TimeEstimation = timeEstimation;
                MicroSteps = microSteps;
            }
            /// <summary>
            /// Leaves both values at zero.
            /// </summary>
            public GratingTableRecord() { }

            public int TimeEstimation { get; set; }

            public int MicroSteps { get; set; }
        }

        /// <summary>
        /// Estimated grating drive time for a position change of the given number of micro steps.
        /// </summary>
        public static GratingTableRecord[] s_GratingTableRecords = new GratingTableRecord[]
        {
            new GratingTableRecord(1, 100),
            new GratingTableRecord(10, 10900),
            new GratingTableRecord(20, 20000),
            new GratingTableRecord(30, 26000),
            new GratingTableRecord(40, 30000),
            new GratingTableRecord(50, 32600),
            new GratingTableRecord(60, 34600),
            new GratingTableRecord(70, 36200),
            new GratingTableRecord(80, 37600),
            new GratingTableRecord(90, 38700),
            new GratingTableRecord(100, 39800),
            new GratingTableRecord(110, 40800),
            new GratingTableRecord(120, 41700),
            new GratingTableRecord(140, 43600),
            new GratingTableRecord(160, 45500),
            new GratingTableRecord(200, 49200),
            new GratingTableRecord(300, 58600),
        };

        /// <summary>
        /// One row of the wavelength table passed to CalculateMaxDCR. A row joins the calculation
        /// only when it has a Value and at least one of the three channel flags is set.
        /// </summary>
        internal class EntryWavelength
        {
            internal bool EnabledChannelUvVis;
            internal bool EnabledChannelRef;
            internal bool EnabledChannelMeas;
            internal double? Value;
            /// <summary>
            /// Holds Int32.MinValue after construction or ResetTimeLastChange, which marks the time
            /// as not set.
            /// </summary>
            internal int TimeLastChange;

            public EntryWavelength(double? value = null)
            {
                Value = value;
                EnabledChannelUvVis = false;
                EnabledChannelRef = false;
                EnabledChannelMeas = false;

                ResetTimeLastChange();
            }

            /// <summary>
            /// True when any of the three channel flags is set. GetNumberOfActiveWavelengths counts
            /// rows by this alone, whether or not Value is present.
            /// </summary>
            internal bool IsEnabled
            {
                get
                {
                    return (EnabledChannelUvVis || EnabledChannelRef || EnabledChannelMeas);
                }
            }

            internal void ResetTimeLastChange()
            {
                TimeLastChange = InvalidValue;
            }

            private static int InvalidValue
            {
                get
                {
                    return Int32.MinValue;
                }
            }

        }

        /// <summary>
        /// Inputs for CalculateMaxDCR: the grid and transmission-ratio constants that turn a
        /// wavelength into a micro step position, and the rate returned when no grating movement
        /// limits it. Grid and ratio start from VwdConstants. DcrLimit starts at the dual-channel
        /// maximum of 125 whatever the model, and the constructor does not change it.
        /// </summary>
        public class MaxDcrCalculationSettings
        {
            private double m_GratingConstant_Grid = VwdConstants.CGratingConstant_Grid;
            private double m_CGratingConstant_TransmissionRatio = VwdConstants.CGratingConstant_TransmissionRatio;
            private double m_DcrLimit = VwdConstants.CDcrMaxDualChannelDetector;

            public MaxDcrCalculationSettings()
            {
                m_GratingConstant_Grid = VwdConstants.CGratingConstant_Grid;
                m_CGratingConstant_TransmissionRatio = VwdConstants.CGratingConstant_TransmissionRatio;
            }

            internal double GratingConstantGrid
            {
                get
                {
                    return m_GratingConstant_Grid;
                }
                set
                {
                    m_GratingConstant_Grid = value;
                }
            }

            internal double GratingConstantTransmissionRatio
            {
                get
                {
                    return m_CGratingConstant_TransmissionRatio;
                }
                set
                {
                    m_CGratingConstant_TransmissionRatio = value;
                }
            }

            internal double DcrLimit
            {
                get
                {
                    return m_DcrLimit;
                }
                set
                {
                    m_DcrLimit = value;
                }
            }
        }

        /// <summary>
        /// Outcome of CalculateMaxDCR. value holds the rate in Hz on success and is null on either
        /// failure. errorMsg holds the text of the out-of-range wavelength for a range failure, and
        /// an empty string when no wavelength remains.
        /// </summary>
        internal struct CalculationResult
        {
            internal CalculationResultEnum code;
            internal Double? value;
            internal string errorMsg;
        }

        internal enum CalculationResultEnum
        {
            Success,
            Failed_CheckWavelengthRange,
            Failed_CheckWavelengthCount0,
        }

        /// <summary>
        /// Picks the largest legal rate that does not exceed the calculated one. Multi-channel
        /// detectors use the 250 Hz table and all other models the 125 Hz table. The scan relies on
        /// the table being ascending: each entry not above the input overwrites the result, so 37.4
        /// becomes 25.0 and 300 becomes the last entry. An input below the first entry still
        /// returns that entry, 0.2.
        /// </summary>
        internal static double GetProposedDCRFromCalculatedDCR(double calculatedDCR, ModelSelectorModelType typeModel) 
        {
            double[] dcrTable; 

            if (typeModel == ModelSelectorModelType.MultiChannelDetector)
                dcrTable = VwdConstants.DcrsLegal250;
            else
                dcrTable = VwdConstants.DcrsLegal125;

            //UpperRangeIsNearestDcrInSteps
            double proposedDcr = dcrTable[0];
            foreach (var item in dcrTable)
            {
                if (calculatedDCR >= item)
                    proposedDcr = item;
            }

            return proposedDcr;
        }

        /// <summary>
        /// Estimates the drive time of a move in units the caller divides by 1000 to get
        /// milliseconds. Up to 300 steps it takes the last row whose MicroSteps does not exceed the
        /// input; this depends on the rows being ascending and on the break. It then interpolates
        /// linearly towards the next row. Example: 25 steps selects the 20 and 30 rows and gives
        /// 20000 + 5 / 10 * 6000 = 23000.
        /// </summary>
        private static double DetermineEstimatedTimeForPositionChange(double positionDifferenceInMicroSteps)
        {
            double timeEstimated;

            if (positionDifferenceInMicroSteps <= 300)
            {
                var selectedTimeRange = 0;
                for (int i = 0; i < s_GratingTableRecords.Length; i++)
                {
                    if (s_GratingTableRecords[i].MicroSteps <= positionDifferenceInMicroSteps)
                    {
                        selectedTimeRange = i;
                    }
                    else
                        break;
                }

                var timeRangeEntry = s_GratingTableRecords[selectedTimeRange];
                timeEstimated = s_GratingTableRecords[selectedTimeRange].TimeEstimation;

                // An exact hit, including 300 itself, uses the row value directly. Otherwise the
                // input lies below the last row's 300, so selectedTimeRange + 1 is always a valid
                // index.
                if (timeRangeEntry.MicroSteps != positionDifferenceInMicroSteps)
                {
                    //interpolation
                    //y = y_lowerRange + (positionDifferenceInMicroSteps - x_lowerRange) / deltaMicroSteps * deltaTime
                    var x_lowerRange = s_GratingTableRecords[selectedTimeRange].MicroSteps; ;
                    var x_upperRange = s_GratingTableRecords[selectedTimeRange + 1].MicroSteps;
                    var y_lowerRange = s_GratingTableRecords[selectedTimeRange].TimeEstimation;
                    var y_upperRange = s_GratingTableRecords[selectedTimeRange + 1].TimeEstimation;

                    var deltaTime = Math.Abs(y_upperRange - y_lowerRange);
                    var deltaMicroSteps = Math.Abs(x_upperRange - x_lowerRange);
                    // positionDifferenceInMicroSteps is a double, so this division is done in
                    // floating point even though both table columns are int.
                    var quotient = (Math.Abs(positionDifferenceInMicroSteps - x_lowerRange) / deltaMicroSteps) * deltaTime;
                    timeEstimated = y_lowerRange + quotient;
                }
            }
            else
            {
                // Beyond the table the time grows by 188 per step from a base of 122900, so 310
                // steps gives 122900 + 188 * 10 = 124780.
                timeEstimated = 122900 + 188D * (positionDifferenceInMicroSteps - 300);
            }



            return timeEstimated;
        }

        /// <summary>
        /// Counts rows with any channel flag set across the whole list. It does not stop at the
        /// first numberOfUvChannels rows and does not check Value.
        /// </summary>
        private static int GetNumberOfActiveWavelengths(List<EntryWavelength> tableWavelengths)
        {
            var tableWavelengthsActive = 0;
            foreach (var item in tableWavelengths)
            {
                if (item.IsEnabled)
                    tableWavelengthsActive++;
            }

            return tableWavelengthsActive;
        }

        /// <summary>
        /// tableWavelengths must hold at least numberOfUvChannels rows, since those rows are
        /// indexed directly. The result starts as Success carrying DcrLimit. It is returned
        /// unchanged when at most one row is enabled, or when the cycle time works out not
        /// positive. For example, a wavelength count other than two to four leaves the grating time
        /// at zero, and wavelengths all in one range give a shutter time of zero.
        /// </summary>
        internal static CalculationResult CalculateMaxDCR(ModelSelectorModelType modelSelectorModelType, int numberOfUvChannels, MaxDcrCalculationSettings maxDcrCalculationSettings, List<EntryWavelength> tableWavelengths)
        {
            double wavelength_limitMax = modelSelectorModelType == ModelSelectorModelType.DualChannelDetector ? VwdConstants.CWavelengthMax_DualChannelDetector : VwdConstants.CWavelengthMax_MultiChannelDetector;
            var calculation = new CalculationResult();
            calculation.value = maxDcrCalculationSettings.DcrLimit;
            calculation.code = CalculationResultEnum.Success;
            // Divides a fixed numerator by the grid constant. With the default 1800 this is about
            // 1044.1, which keeps wavelength / gratingConstantGrid below 1 for Asin up to the 900
            // nm maximum.
            double gratingConstantGrid = 1879385.2416 / maxDcrCalculationSettings.GratingConstantGrid;

            // Radians per micro step: 2π over 3200 times the transmission ratio. The default 4.2
            // gives 2π / 13440 ≈ 0.0004675, so dividing an Asin angle by it gives a position in
            // micro steps.
            double gratingConstantRatio = (2 * Math.PI) / (3200 * maxDcrCalculationSettings.GratingConstantTransmissionRatio);

            //only one active wavelength -> no positions has to be approached
            if (GetNumberOfActiveWavelengths(tableWavelengths) <= 1)
            {
                return calculation;
            }

            List<double> listWavelengths = new List<double>();

            //===============================================================
            for (int i = 0; i < numberOfUvChannels; i++)
            {
                // An enabled row without a Value is skipped here even though it was counted above.
                // That is how the list can still end up empty.
                if (tableWavelengths[i].Value.HasValue && tableWavelengths[i].IsEnabled)
                    listWavelengths.Add(tableWavelengths[i].Value.Value);
            }

            // Sorting puts the extreme wavelengths first and last for the shutter time, and fixes
            // the order in which the grating cycle visits the positions.
            listWavelengths.Sort();

            Trace.WriteLine("CheckMaxDCR() ------------ Sorted Wavelengths ");
            foreach (var wav in listWavelengths)
            {
                Trace.WriteLine("\t Wavelength: " + wav.ToString());

                // Stops at the first sorted wavelength outside the range from 190 to the model
                // maximum (750 for the dual-channel detector, 900 otherwise).
                if (wav < VwdConstants.CWavelengthMin || wav > wavelength_limitMax)
                {
                    calculation.value = null;
                    calculation.code = CalculationResultEnum.Failed_CheckWavelengthRange;
                    calculation.errorMsg = wav.ToString();
                    return calculation;
                }
            }

            // The range loop above does nothing on an empty list, so an empty list is caught here.
            if (listWavelengths.Count == 0)
            {
                calculation.value = null;
                calculation.code = CalculationResultEnum.Failed_CheckWavelengthCount0;
                calculation.errorMsg = "";
                return calculation;
            }
            //===============================================================
            double timeCycleShutterInMs = GetShutterSwitchTimeForWavelengthChangeInMs(listWavelengths[0], listWavelengths[(listWavelengths.Count - 1)]);
            // Stays zero unless the count is two, three or four; in that case the shutter time
            // alone sets the cycle.
            double timeCycleGratingInMs = 0;

            Trace.WriteLine("CheckMaxDCR() ------------ listWavelengths.Count = " + listWavelengths.Count.ToString());
            // With two wavelengths the grating goes out and back over the same gap, so the rounded
            // move time counts twice, plus 80 ms per stop. Example: 254 and 280 nm give positions
            // of about 525.6 and 580.7, a gap of 55 steps, 32600 + 5 / 10 * 2000 = 33600 units, 34
            // ms after division and rounding, and a cycle of 34 * 2 + 160 = 228 ms.
            if (listWavelengths.Count == 2)
            {
                //---
                var p_1 = Math.Asin(listWavelengths[0] / gratingConstantGrid) / gratingConstantRatio;
                var p_2 = Math.Asin(listWavelengths[1] / gratingConstantGrid) / gratingConstantRatio;

                var differenceInMicroSteps_12 =
                    Math.Abs((p_1) - (p_2));
                // Gaps are rounded to whole micro steps before the lookup and times to whole
                // milliseconds after it, with halves rounded away from zero.
                differenceInMicroSteps_12 = Math.Round(differenceInMicroSteps_12, 0, MidpointRounding.AwayFromZero);
                var timeEstimated_12 =
                        DetermineEstimatedTimeForPositionChange(differenceInMicroSteps_12);
                timeEstimated_12 = Math.Round(timeEstimated_12 / 1000.0, 0, MidpointRounding.AwayFromZero);
                timeCycleGratingInMs = timeEstimated_12 * 2 + 80 + 80;

                Trace.WriteLine("CheckMaxDCR() ------------ p_1                    = " + p_1.ToString());
                Trace.WriteLine("CheckMaxDCR() ------------ p_2                    = " + p_2.ToString());
                Trace.WriteLine("CheckMaxDCR() ------------ positionDifference_1_2 = " + differenceInMicroSteps_12.ToString());
                Trace.WriteLine("CheckMaxDCR() ------------ timeEstimated_12       = " + timeEstimated_12.ToString());
            }
            else if (listWavelengths.Count == 3)
            {
                //---
                var p_1 = Math.Asin(listWavelengths[0] / gratingConstantGrid) / gratingConstantRatio;     //Pos_TC2
                var p_2 = Math.Asin(listWavelengths[1] / gratingConstantGrid) / gratingConstantRatio;     //Pos_TC1
                var p_3 = Math.Asin(listWavelengths[2] / gratingConstantGrid) / gratingConstantRatio;     //Pos_TC3

                // Three wavelengths form a closed loop 1 to 2 to 3 and back to 1. Each leg's time
                // is summed with 80 ms per stop.
                var differenceInMicroSteps_12 =
                    Math.Abs((p_1) - (p_2));
                var differenceInMicroSteps_23 =
                    Math.Abs((p_2) - (p_3));
                var differenceInMicroSteps_31 =
                    Math.Abs((p_3) - (p_1));

                differenceInMicroSteps_12 = Math.Round(differenceInMicroSteps_12, 0, MidpointRounding.AwayFromZero);
                differenceInMicroSteps_23 = Math.Round(differenceInMicroSteps_23, 0, MidpointRounding.AwayFromZero);
                differenceInMicroSteps_31 = Math.Round(differenceInMicroSteps_31, 0, MidpointRounding.AwayFromZero);

                var timeEstimated_12 =
                        DetermineEstimatedTimeForPositionChange(differenceInMicroSteps_12);
                var timeEstimated_23 =
                        DetermineEstimatedTimeForPositionChange(differenceInMicroSteps_23);
                var timeEstimated_31 =
                        DetermineEstimatedTimeForPositionChange(differenceInMicroSteps_31);

                timeEstimated_12 = Math.Round(timeEstimated_12 / 1000.0, 0, MidpointRounding.AwayFromZero);
                timeEstimated_23 = Math.Round(timeEstimated_23 / 1000.0, 0, MidpointRounding.AwayFromZero);
                timeEstimated_31 = Math.Round(timeEstimated_31 / 1000.0, 0, MidpointRounding.AwayFromZero);

                timeCycleGratingInMs =
                    timeEstimated_12 + 80 +
                    timeEstimated_23 + 80 +
                    timeEstimated_31 + 80;


                Trace.WriteLine("CheckMaxDCR() ------------ p_1                    = " + p_1.ToString());
                Trace.WriteLine("CheckMaxDCR() ------------ p_2                    = " + p_2.ToString());
                Trace.WriteLine("CheckMaxDCR() ------------ p_3                    = " + p_3.ToString());

                Trace.WriteLine("CheckMaxDCR() ------------ positionDifference_1_2 = " + differenceInMicroSteps_12.ToString());
                Trace.WriteLine("CheckMaxDCR() ------------ timeEstimated_12       = " + timeEstimated_12.ToString());

                Trace.WriteLine("CheckMaxDCR() ------------ positionDifference_2_3 = " + differenceInMicroSteps_23.ToString());
                Trace.WriteLine("CheckMaxDCR() ------------ timeEstimated_23       = " + timeEstimated_23.ToString());

                Trace.WriteLine("CheckMaxDCR() ------------ positionDifference_3_1 = " + differenceInMicroSteps_31.ToString());
                Trace.WriteLine("CheckMaxDCR() ------------ timeEstimated_31       = " + timeEstimated_31.ToString());
                //---
            }
            else if (listWavelengths.Count == 4)
            {
                //---
                var p_1 = Math.Asin(listWavelengths[0] / gratingConstantGrid) / gratingConstantRatio;
                var p_2 = Math.Asin(listWavelengths[1] / gratingConstantGrid) / gratingConstantRatio;
                var p_3 = Math.Asin(listWavelengths[2] / gratingConstantGrid) / gratingConstantRatio;
                var p_4 = Math.Asin(listWavelengths[3] / gratingConstantGrid) / gratingConstantRatio;

                // Four sorted wavelengths are visited in the order 1, 2, 4, 3 and back to 1. The
                // legs are therefore 1-2, 2-4, 4-3 and 3-1, not neighbours in sorted order.
                var differenceInMicroSteps_12 =
                    Math.Abs((p_1) - (p_2));
                var differenceInMicroSteps_24 =
                    Math.Abs((p_2) - (p_4));
                var differenceInMicroSteps_43 =
                    Math.Abs((p_4) - (p_3));
                var differenceInMicroSteps_31 =
                Math.Abs((p_3) - (p_1));

                differenceInMicroSteps_12 = Math.Round(differenceInMicroSteps_12, 0, MidpointRounding.AwayFromZero);
                differenceInMicroSteps_24 = Math.Round(differenceInMicroSteps_24, 0, MidpointRounding.AwayFromZero);
                differenceInMicroSteps_43 = Math.Round(differenceInMicroSteps_43, 0, MidpointRounding.AwayFromZero);
                differenceInMicroSteps_31 = Math.Round(differenceInMicroSteps_31, 0, MidpointRounding.AwayFromZero);

                var timeEstimated_12 =
                    DetermineEstimatedTimeForPositionChange(differenceInMicroSteps_12);
                var timeEstimated_24 =
                    DetermineEstimatedTimeForPositionChange(differenceInMicroSteps_24);
                var timeEstimated_43 =
                    DetermineEstimatedTimeForPositionChange(differenceInMicroSteps_43);
                var timeEstimated_31 =
                    DetermineEstimatedTimeForPositionChange(differenceInMicroSteps_31);

                timeEstimated_12 = Math.Round(timeEstimated_12 / 1000.0, 0, MidpointRounding.AwayFromZero);
                timeEstimated_24 = Math.Round(timeEstimated_24 / 1000.0, 0, MidpointRounding.AwayFromZero);
                timeEstimated_43 = Math.Round(timeEstimated_43 / 1000.0, 0, MidpointRounding.AwayFromZero);
                timeEstimated_31 = Math.Round(timeEstimated_31 / 1000.0, 0, MidpointRounding.AwayFromZero);

                timeCycleGratingInMs =
                    timeEstimated_12 + 80 +
                    timeEstimated_24 + 80 +
                    timeEstimated_43 + 80 +
                    timeEstimated_31 + 80;


                Trace.WriteLine("CheckMaxDCR() ------------ p_1 = " + p_1.ToString());
                Trace.WriteLine("CheckMaxDCR() ------------ p_2 = " + p_2.ToString());
                Trace.WriteLine("CheckMaxDCR() ------------ p_3 = " + p_3.ToString());
                Trace.WriteLine("CheckMaxDCR() ------------ p_4 = " + p_4.ToString());

                Trace.WriteLine("CheckMaxDCR() ------------ positionDifference_1_2 = " + differenceInMicroSteps_12.ToString());
                Trace.WriteLine("CheckMaxDCR() ------------ timeEstimated_12       = " + timeEstimated_12.ToString());

                Trace.WriteLine("CheckMaxDCR() ------------ positionDifference_2_4 = " + differenceInMicroSteps_24.ToString());
                Trace.WriteLine("CheckMaxDCR() ------------ timeEstimated_24       = " + timeEstimated_24.ToString());

                Trace.WriteLine("CheckMaxDCR() ------------ positionDifference_4_3 = " + differenceInMicroSteps_43.ToString());
                Trace.WriteLine("CheckMaxDCR() ------------ timeEstimated_43       = " + timeEstimated_43.ToString());

                Trace.WriteLine("CheckMaxDCR() ------------ positionDifference_3_1 = " + differenceInMicroSteps_31.ToString());
                Trace.WriteLine("CheckMaxDCR() ------------ timeEstimated_31       = " + timeEstimated_31.ToString());
            }
            //---

            //Calculate MaxDCR
            Trace.WriteLine("CheckMaxDCR() ------------ timeCycleGratingInMs       = " + timeCycleGratingInMs.ToString());
            Trace.WriteLine("CheckMaxDCR() ------------ timeCycleShutterInMs       = " + timeCycleShutterInMs.ToString());

            // The slower of grating and shutter sets the cycle. In the 228 ms example both
            // wavelengths are below 360 nm, so the shutter time is 0 and the cycle stays 228 ms.
            var timeCycleInMs = timeCycleGratingInMs > timeCycleShutterInMs ? timeCycleGratingInMs : timeCycleShutterInMs;
            Trace.WriteLine("CheckMaxDCR() ------------ timeCycleInMs = " + timeCycleInMs.ToString());
            if (timeCycleInMs <= 0)
            {
                return calculation;
            }

            Trace.WriteLine("CheckMaxDCR() ------------ 1/timeCycle*1000 -  MaxDCR(inHz) " + ((1 / timeCycleInMs) * 1000).ToString());
            calculation.code = CalculationResultEnum.Success;
            // Converts the cycle in milliseconds to a rate in Hz, for example 1 / 228 * 1000 ≈
            // 4.39. No snapping to a legal rate happens here; GetProposedDCRFromCalculatedDCR does
            // that.
            calculation.value = (1 / timeCycleInMs) * 1000;
            return calculation;
        }

        /// <summary>
        /// The shutter time depends only on the ranges of the two wavelengths given, which
        /// CalculateMaxDCR passes as the lowest and highest. The same range gives 0, UV with SO1
        /// gives 85 ms, SO1 with SO2 gives 115 ms, and UV with SO2 gives 135 ms, in either order.
        /// Example: 250 and 600 nm give 135 even if a middle wavelength lies in SO1.
        /// </summary>
        private static double GetShutterSwitchTimeForWavelengthChangeInMs(double wavelength1, double wavelength2)
        {
            double result = 0.0;
            var t1 = GetWavelengthRangeType(wavelength1);
            var t2 = GetWavelengthRangeType(wavelength2);
            if (t1 == t2)
            {
                result = 0.0;
            }
            else if ((IsWavelengthRangeUV(wavelength1) && IsWavelengthRangeSO1(wavelength2)) ||
                     (IsWavelengthRangeUV(wavelength2) && IsWavelengthRangeSO1(wavelength1)))
            {
                result = 85.0;
            }
            else if ((IsWavelengthRangeSO1(wavelength1) && IsWavelengthRangeSO2(wavelength2)) ||
                     (IsWavelengthRangeSO1(wavelength2) && IsWavelengthRangeSO2(wavelength1)))
            {
                result = 115.0;
            }
            else if ((IsWavelengthRangeUV(wavelength1) && IsWavelengthRangeSO2(wavelength2)) ||
                     (IsWavelengthRangeUV(wavelength2) && IsWavelengthRangeSO2(wavelength1)))
            {
                result = 135.0;
            }

            return result;
        }
        private static bool IsWavelengthRangeUV(double wavelength)
        {
            return GetWavelengthRangeType(wavelength) == WavelengthRangeType.UV;
        }
        private static bool IsWavelengthRangeSO1(double wavelength)
        {
            return (WavelengthRangeType.SO1 == GetWavelengthRangeType(wavelength));
        }
        private static bool IsWavelengthRangeSO2(double wavelength)
        {
            return (WavelengthRangeType.SO2 == GetWavelengthRangeType(wavelength));
        }
        private enum WavelengthRangeType
        {
            UV,
            SO1,
            SO2
        }
        /// <summary>
        /// Below 360 is UV, 580 and above is SO2, and everything in between, including exactly 360,
        /// is SO1.
        /// </summary>
        private static WavelengthRangeType GetWavelengthRangeType(double wavelength)
        {
            WavelengthRangeType result = WavelengthRangeType.SO1;
            if (wavelength < 360.0)
            {
                result = WavelengthRangeType.UV;
            }
            else if (wavelength >= 580.0)
            {
                result = WavelengthRangeType.SO2;
            }
            return result;
        }
    }
}
