/*
 * Turns the non-mass-spectrometry traces of an open Xcalibur raw file into Chromeleon signals and,
 * for PDA scan traces, a spectral field, all tied to one injection. CreateNonMSChannels walks a
 * fixed list of instrument types. For each type, GetSupportedChannels or GetA2DSupportedChannels
 * supplies trace types with display names, and CreateChannelsForType selects each instrument of
 * that type in turn and reads one chromatogram per trace. Create2DChannel rejects malformed traces
 * and builds signal metadata through the two axis helpers, and Create3DChannel then reads every
 * scan behind a PDA trace. The raw file's selected instrument is shared state, so every read
 * depends on the SelectInstrument call before it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.RawData;
using BrimerelFisher.Foundation.IO;
using ChromatogramSettings = BrimerelFisher.Foundation.IO.ChromatogramSettings;
using ChromTraceType = BrimerelFisher.Foundation.IO.ChromatogramSettings.TraceType;
using ScanData = BrimerelFisher.Foundation.IO.ScanData;
using XcaliburDetectorType = BrimerelFisher.Foundation.IO.XcaliburDetectorType;
using ChromatogramData = BrimerelFisher.Foundation.IO.ChromatogramData;
using Brimerel.DataImport.XcaliburImportPlugin.Properties;

namespace Brimerel.DataImport.XcaliburImportPlugin
{
    /// <summary>
    /// Stateless helpers; every method works only on the RawFile and IInjection passed in.
    /// </summary>
    static class NonMSChannelCreator
    {
        #region Methods

        /// <summary>
        /// Mass_Analog is processed twice, first with the four analog traces and then with the four
        /// A2D traces. Each channel list is built before CreateChannelsForType checks whether the
        /// file has any instrument of that type.
        /// </summary>
        public static void CreateNonMSChannels(RawFile rawFile, IInjection injection)
        {
            CreateChannelsForType(InstrumentType.DiodeArray, rawFile, injection, GetSupportedChannels(rawFile, InstrumentType.DiodeArray));
            CreateChannelsForType(InstrumentType.Analog, rawFile, injection, GetSupportedChannels(rawFile, InstrumentType.Analog));
            CreateChannelsForType(InstrumentType.Mass_Analog, rawFile, injection, GetSupportedChannels(rawFile, InstrumentType.Mass_Analog));
            CreateChannelsForType(InstrumentType.Mass_Analog, rawFile, injection, GetA2DSupportedChannels());
            CreateChannelsForType(InstrumentType.Mass_UVAnalog, rawFile, injection, GetSupportedChannels(rawFile, InstrumentType.Mass_UVAnalog));
        }

        /// <summary>
        /// Returns an empty list for any type other than DiodeArray, Analog, Mass_Analog and
        /// Mass_UVAnalog.
        /// </summary>
        static List<XcaliburRawImporter.TraceChannel> GetSupportedChannels(RawFile rawFile, InstrumentType instrType)
        {
            // Get the device types we are interested in and create an appropriate channel set
            var numInst = rawFile.InstrumentCount; // This is the total number of instruments in this file
            var numInstOfType = rawFile.GetInstrumentCountOfType(instrType);

            var result = new List<XcaliburRawImporter.TraceChannel>();

            if (instrType == InstrumentType.DiodeArray)
            {
                // When every instrument in the file is of this type, the channels get the numbered
                // names; otherwise they get the lettered names, which keeps them apart from other
                // instruments' channels.
                if (numInstOfType == numInst)
                {
                    result.Add(new XcaliburRawImporter.TraceChannel(ChromTraceType.DiodeArraySignal1, Resources.Chan_Name_Channel_1));
                    result.Add(new XcaliburRawImporter.TraceChannel(ChromTraceType.DiodeArraySignal2, Resources.Chan_Name_Channel_2));
                    result.Add(new XcaliburRawImporter.TraceChannel(ChromTraceType.DiodeArraySignal3, Resources.Chan_Name_Channel_3));
                    result.Add(new XcaliburRawImporter.TraceChannel(ChromTraceType.DiodeArraySignal4, Resources.Chan_Name_Channel_4));
                }
                else
                {
                    result.Add(new XcaliburRawImporter.TraceChannel(ChromTraceType.DiodeArraySignal1, Resources.Chan_Name_Channel_A));
                    result.Add(new XcaliburRawImporter.TraceChannel(ChromTraceType.DiodeArraySignal2, Resources.Chan_Name_Channel_B));
                    result.Add(new XcaliburRawImporter.TraceChannel(ChromTraceType.DiodeArraySignal3, Resources.Chan_Name_Channel_C));
                    result.Add(new XcaliburRawImporter.TraceChannel(ChromTraceType.DiodeArraySignal4, Resources.Chan_Name_Channel_D));
                }
            }

            if (instrType == InstrumentType.Analog || instrType == InstrumentType.Mass_Analog)
            {
                // Same naming rule as the diode array branch, with analog-specific names in the
                // mixed case.
                if (numInstOfType == numInst)
                {
                    result.Add(new XcaliburRawImporter.TraceChannel(ChromTraceType.Analog1, Resources.Chan_Name_Channel_1));
                    result.Add(new XcaliburRawImporter.TraceChannel(ChromTraceType.Analog2, Resources.Chan_Name_Channel_2));
                    result.Add(new XcaliburRawImporter.TraceChannel(ChromTraceType.Analog3, Resources.Chan_Name_Channel_3));
                    result.Add(new XcaliburRawImporter.TraceChannel(ChromTraceType.Analog4, Resources.Chan_Name_Channel_4));
                }
                else
                {
                    result.Add(new XcaliburRawImporter.TraceChannel(ChromTraceType.Analog1, Resources.Chan_Name_Channel_Analog1));
                    result.Add(new XcaliburRawImporter.TraceChannel(ChromTraceType.Analog2, Resources.Chan_Name_Channel_Analog2));
                    result.Add(new XcaliburRawImporter.TraceChannel(ChromTraceType.Analog3, Resources.Chan_Name_Channel_Analog3));
                    result.Add(new XcaliburRawImporter.TraceChannel(ChromTraceType.Analog4, Resources.Chan_Name_Channel_Analog4));
                }
            }

            if (instrType == InstrumentType.Mass_UVAnalog)
            {
                // A single trace covering the whole scan; CreateChannelsForType also builds a 3D
                // spectral field from this trace type.
                result.Add(new XcaliburRawImporter.TraceChannel(ChromTraceType.PDAScan, "Total Scan"));
            }

            return result;
        }

        /// <summary>
        /// A2D channels use fixed names, whatever the instrument mix.
        /// </summary>
        static List<XcaliburRawImporter.TraceChannel> GetA2DSupportedChannels()
        {
            var result = new List<XcaliburRawImporter.TraceChannel>
            {
                new XcaliburRawImporter.TraceChannel(ChromTraceType.A2D1, Resources.Chan_Name_Channel_A2D1),
                new XcaliburRawImporter.TraceChannel(ChromTraceType.A2D2, Resources.Chan_Name_Channel_A2D2),
                new XcaliburRawImporter.TraceChannel(ChromTraceType.A2D3, Resources.Chan_Name_Channel_A2D3),
                new XcaliburRawImporter.TraceChannel(ChromTraceType.A2D4, Resources.Chan_Name_Channel_A2D4)
            };
            return result;
        }

        //For creating 3D file
        static void Create3DChannel(RawFile rawFile, IInjection injection, string channelName, int[] scanNumbers)

        {
            ISpectralFieldWriter sfWriter;
            // The three axes are created here so that the unit and quantity assignments below have
            // objects to fill in.
            var spectralFieldMetadata = new SpectralFieldMetadata
            {
                ScanAxis = new Axis(),
                SignalAxis = new Axis(),
                TimeAxis = new Axis(),
                Name = channelName,
            };

            //Units
            spectralFieldMetadata.ScanAxis.Unit = Resources.Axis_Unit_NM;
            spectralFieldMetadata.ScanAxis.Quantity = Resources.Axis_Label_Wavelength;

            spectralFieldMetadata.SignalAxis.Unit = Resources.Axis_Unit_UAU;
            spectralFieldMetadata.SignalAxis.Quantity = Resources.Axis_Label_Absorbtion;

            spectralFieldMetadata.TimeAxis.Unit = Resources.Axis_Unit_MIN;
            spectralFieldMetadata.TimeAxis.Quantity = Resources.Axis_Label_Time;

            //Data
            spectralFieldMetadata.DriverId = Resources.Xcalibur_Plugin_DriverID;
            spectralFieldMetadata.DetectorDevice = TranslateXcaliburDeviceType(rawFile.GetRunHeader().EnumVirtualDeviceType);
            // The name is passed through the item-name sanitiser with "_" as the replacement.
            spectralFieldMetadata.Name = DataItemArgumentTester.SanitiseItemName(spectralFieldMetadata.Name, ItemTypeId.ItemSpectralField, "_");
            spectralFieldMetadata.IsFinished = true;
            spectralFieldMetadata.IsTimeContinuous = true;
            spectralFieldMetadata.DetectorSerialNumber = null;

            var version = DataItem.CommonMinimumTypeVersion;
            // The writer collects spectra one at a time; it is only handed on when the
            // SpectralField is constructed after the loop.
            sfWriter = new SpectralFieldWriter(spectralFieldMetadata, version);

            int totalScans = scanNumbers.Count();

            // count runs from 1 to totalScans, so scanNumbers is read at count - 1, which covers
            // indices 0 through totalScans - 1.
            for (int count = 1; count <= totalScans; count++)
            {

                ScanData scanData = rawFile.GetRawScan(scanNumbers[count - 1]).ToScanData();

                var newPointList = new DataPointList();

                for (int i = 0; i < scanData.PositionsArray.Count(); i++)
                {
                    // Pairs each position with the intensity at the same index, giving one
                    // wavelength/signal point per entry.
                    newPointList.Add(new DataPoint(scanData.PositionsArray[i], scanData.IntensitiesArray[i]));

                }

                // SpectrumMetaData
                var time = rawFile.RTFromScanNumber(scanNumbers[count - 1]);
                // Each spectrum is stamped with the retention time of its own scan, so the field's
                // time axis follows the scan order in scanNumbers.
                var spectrumMetaData = new SpectrumMetadata(time)
                {
                    ScanAxis = new Axis(),
                    SignalAxis = new Axis()
                };

                spectrumMetaData.ScanAxis.Unit = Resources.Axis_Unit_NM;
                spectrumMetaData.SignalAxis.Unit = Resources.Axis_Unit_UAU;

                sfWriter.AppendSpectrum(newPointList, (ISpectrumMetadata)spectrumMetaData);
            }

            // The object is created only for its constructor's work with the writer and injection;
            // no reference to it is kept.
            new SpectralField(sfWriter, injection);

        }

        //For creating 2D file
        static bool Create2DChannel(RawFile rawFile, IInjection injection, ChromatogramData chromData, string channelName, InstrumentType instrType)
        {
            //There are some non-conformant data types that actually have 0 points, or 1 point for a
            //time axis.  Drop those things.
            if (chromData.PositionsArray[0].Length == 0
                || (chromData.PositionsArray[0].Length > 1
                    && chromData.PositionsArray[0][1] <= chromData.PositionsArray[0][0]))
            {
                // Only the first trace of chromData is examined. For example, positions [0.5, 0.5]
                // or [1.0, 0.8] give false here, so the caller skips the channel.
                return false;
            }
            // The capacity comes from the position count, but the loop length below comes from the
            // intensity count.
            var dataPointList = new DataPointList(chromData.PositionsArray[0].Length);
            var dataLength = chromData.IntensitiesArray[0].Length;
            for (int i = 0; i < dataLength; ++i)
            {
                dataPointList.Add(new DataPoint(chromData.PositionsArray[0][i], chromData.IntensitiesArray[0][i]));
            }
            // A single-point trace passes the check above but creates no signal here, and the
            // method still returns true.
            if (dataPointList.Count > 1)
            {
                var signalMetadata = new SignalMetadata { ChannelName = channelName };
                // Unlike the spectral field name, which uses "_", the signal name is sanitised
                // with an empty replacement string.
                signalMetadata.ChannelName = DataItemArgumentTester.SanitiseItemName(signalMetadata.ChannelName, ItemTypeId.ItemSignal, string.Empty);

                signalMetadata.User = rawFile.CreatorId;

                //X axis fields
                SetXAxisUnitAndString(rawFile, signalMetadata);

                //Y Axis fields
                SetSignalAxisUnitAndString(rawFile, signalMetadata, instrType);

                signalMetadata.LegacyFactor = 1;
                // Reads the run header of whichever instrument the caller last selected.
                signalMetadata.LegacyDetectorRangeMax = rawFile.GetRunHeader().MaxIntegIntensity;

                signalMetadata.Label = string.Empty;
                signalMetadata.IsFinished = true;
                signalMetadata.IsEvaluated = true;

                //These are always set to true (Trace data) and always evaluated (as trace data is inherently evaluated) no matter what type the xcalibur data file used to be (evaluated or raw)
                signalMetadata.IsContinuous = true;

                signalMetadata.DriverId = Resources.Xcalibur_Plugin_DriverID;
                signalMetadata.DetectorDevice = TranslateXcaliburDeviceType(rawFile.GetRunHeader().EnumVirtualDeviceType);

                new Signal(new NativeSignalReader(dataPointList, signalMetadata), injection);
            }
            return true;
        }

        private static void SetXAxisUnitAndString(RawFile rawFile, SignalMetadata signalmetadata)
        {
            // The unit is always minutes; only the label falls back, to the time label, when the
            // instrument gives no X-axis text.
            var xAxis = rawFile.GetInstID().Xaxis;
            if (string.IsNullOrEmpty(xAxis))
            {
                xAxis = Resources.Axis_Label_Time;
            }

            signalmetadata.TimeAxis = new Axis(Resources.Axis_Unit_MIN, xAxis);
        }

        /// <summary>
        /// Default unit is micro-AU. Worked cases: DiodeArray with Yaxis "mAU" gives quantity "mAU"
        /// and unit micro-AU. Analog with Yaxis "mV" gives quantity intensity and unit "mV".
        /// Mass_Analog with Yaxis "mV" gives quantity "mV" and no unit. Unknown or Mass give no
        /// quantity and no unit. A type not in the switch keeps micro-AU with an empty quantity.
        /// </summary>
        private static void SetSignalAxisUnitAndString(RawFile rawFile, SignalMetadata signalmetadata, InstrumentType instrType)
        {
            var yAxis = rawFile.GetInstID().Yaxis;
            var quantity3D = string.Empty;
            var unit = Resources.Axis_Unit_UAU;

            switch (instrType)
            {
                case InstrumentType.Mass_UVAnalog:
                case InstrumentType.DiodeArray:
                    quantity3D = string.IsNullOrEmpty(yAxis) ? Resources.Axis_Label_Absorbtion : yAxis;
                    break;

                case InstrumentType.Analog:
                    quantity3D = Resources.Axis_Label_Intensity;
                    unit = string.IsNullOrEmpty(yAxis) ? string.Empty : yAxis;
                    break;

                case InstrumentType.Mass_Analog:
                    quantity3D = string.IsNullOrEmpty(yAxis) ? Resources.Axis_Label_Intensity : yAxis;
                    unit = string.Empty;
                    break;

                case InstrumentType.Unknown:
                case InstrumentType.Mass:
                    {
                        unit = string.Empty;
                        break;
                    }
            }

            var signalAxisUnit = unit;

            signalmetadata.SignalAxis = new Axis(signalAxisUnit, quantity3D);
        }

        private static void CreateChannelsForType(InstrumentType instrType, RawFile rawFile,
                                                  IInjection injection,
                                                  List<XcaliburRawImporter.TraceChannel> supportedChannels)
        {
            // The count is re-read here, so types with no instruments return before any collection
            // or file access.
            var numInstOfType = rawFile.GetInstrumentCountOfType(instrType);
            if (numInstOfType == 0)
            {
                return;
            }
            //We need to flush the DataItem cache or we are at risk with opening LOADS of files due to .net using a lot of memory when parsing.
            GC.Collect();

            // Only used in channel names: Analog channels are labelled as Mass_Analog.
            InstrumentType finalName = instrType;
            if (finalName == InstrumentType.Analog)
            {
                finalName = InstrumentType.Mass_Analog;
            }

            ChromatogramData chromData = null;
            // For each of the device types, add the traces 
            for (var i = 0; i < numInstOfType; ++i)
            {
                // Instrument indices are 1-based here, so loop index i maps to i + 1.
                rawFile.SelectInstrument(instrType, i + 1);
                for (int j = 0; j < supportedChannels.Count; ++j)
                {
                    var chromSettings = new ChromatogramSettings(supportedChannels[j].TraceType);
                    try
                    {
                        chromData = rawFile.GetChromatogramData(new[] { chromSettings });
                        // With two diode arrays, the second instrument's first channel is named
                        // "DiodeArray2 - " plus the channel name. With a single instrument, the
                        // number is dropped.
                        var channelName = numInstOfType > 1 ? $"{finalName}{(i + 1)} - {supportedChannels[j].ChannelName}" : $"{finalName} - {supportedChannels[j].ChannelName}";
                        if (!Create2DChannel(rawFile, injection, chromData, channelName, instrType))
                        {
                            // continue jumps past the reset after the catch, so the reading count
                            // is cleared here for rejected traces.
                            chromData.SetReadingCount(0, 0);
                            continue;
                        }
                        if (supportedChannels[j].TraceType == ChromatogramSettings.TraceType.PDAScan)
                        {
                            // Uses the scan numbers of the first trace, which are the scans behind
                            // the already created 2D PDA signal.
                            int[] scanNumbers = chromData.ScanNumbersArray[0];
                            Create3DChannel(rawFile, injection, channelName, scanNumbers);
                        }
                    }
                    catch
                    {
                    }
                    // chromData keeps the last value it was given, so this reset applies to
                    // whatever chromatogram was read most recently.
                    if (chromData != null)
                    {
                        chromData.SetReadingCount(0, 0);
                    }
                }
            }
        }

        /// <summary>
        /// Translate the Xcalibur detector type into its Chromeleon equivalent.
        /// </summary>
        /// <param name="xcalType"></param>
        /// <returns></returns>
        static string TranslateXcaliburDeviceType(XcaliburDetectorType xcalType)
        {
            // Both enumerations share their numbering, so the detector value carries straight over.
            string result = string.Empty;
            var detectorValue = (int)xcalType;
            // Values below -1 or above Mass give an empty device string instead of a name.
            if (detectorValue >= -1 && detectorValue <= (int)InstrumentType.Mass)
            {
                result = ((InstrumentType)detectorValue).ToString();
            }
            return result;
        }
        #endregion
    }
}
