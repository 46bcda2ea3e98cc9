using System;
using System.IO;
using System.Resources;
using Brimerel.Informatics.CDS.Processing.AtlasDataId;
using Brimerel.Informatics.CDS.Processing.AtlasDataReaders;
using Brimerel.Informatics.CDS.Processing.AtlasWorkbookData;
using Brimerel.Informatics.CDS.Processing.CDSDataDefinitions;
using Brimerel.Informatics.CDS.Processing.DataSetManager.CDSRawData;

namespace Brimerel.Informatics.CDS.Processing.ReadAtlasWorkbookData
{
    /// <summary>
    /// Reads a ChromQuest channel through the CHROMQUESTRIOLib COM component. 3D traces go into a
    /// Spectra; 2D traces are serialised to a temporary file named in RD.RawDataFile.
    /// </summary>
    internal class ReadChromQuestData
    {
        static readonly log4net.ILog Log = log4net.LogManager.GetLogger(typeof(ReadChromQuestData));

        public ReadChromQuestData(DataId dataId, cfs_channel_data channel_data) : this(dataId, channel_data , string.Empty )
        {
        }

        private WorkbookRawData  _RD = new WorkbookRawData();
        private string _FileName = string.Empty;

        public ReadChromQuestData(DataId dataId, cfs_channel_data channel_data, string FileName)
        {
            // GetTempFileName already creates an empty file, and FileMode.Create truncates it.
            string tempFile = Path.GetTempFileName();
            using (FileStream raw_data_file = new FileStream(tempFile, FileMode.Create, FileAccess.ReadWrite))
            {
                Spectra spectra = new Spectra(raw_data_file, true);

                DataId = dataId;
                Channel_data = channel_data;
                _FileName = FileName;
                // The IIF data is set before the channel check, so derived channels also get an
                // IifEntries record.
                ReadIIFData();

                // A derived channel reads no trace and leaves RD.RawDataFile unset.
                if (channel_data.base_channel != channel_data.channel_no)
                {
                    //Don't need to read anything as it will reference the parent trace.
                }
                else if (channel_data.threed_flag)
                {
                    ReadIn3DTrace(_FileName, spectra);
                    RD.RawDataFile = raw_data_file.Name;
                    RD.RawDataFileIsTemp = true;
                }
                else
                {
                    ReadIn2DTrace(_FileName);
                }
            }
            // The temporary file stays while the result names it; Cleanup deletes it then.
            if (RD.RawDataFile != tempFile)
                File.Delete(tempFile); //note : only the current process will have access to this temporary file

        }

        private cfs_channel_data Channel_data;

        public WorkbookRawData RD
        {
            set
            {
                _RD = value;
            }
            get { return _RD; }
        }

        private AtlasDataReader _ADR;

        public AtlasDataReader ADR
        {
            set
            {
                _ADR = value;
            }
            get { return _ADR; }
        }
        private DataId _DataId;

        public DataId DataId
        {
            set
            {
                _DataId = value;
            }
            get { return _DataId; }
        }
        #region IIF
        private void ReadIIFData()
        {
            //Note the GUID, motor number etc are not used in the current visualise Chrom but are stored here
            //for compatibility and possible future expansion.
            cfs_iif_data IIF = new cfs_iif_data();
            // Every channel gets the same Y axis label, regardless of detector.
            IIF.YAxisLabel = "Absorbance"; 
            IIF.DataDescriptor = Channel_data.channel_descr;
            IIF.ThreedFlag = Channel_data.threed_flag;
            IIF.ProviderNo = Channel_data.provider_no;
            RD.IifEntries = new cfs_iif_data[1];
            RD.IifEntries[0] = IIF;
        }
        #endregion
        #region Trace Data

        private bool ReadRawBlob(Spectra spectra)
        {
            const bool result = true;
            if (Channel_data.threed_flag == true)
            {
                ReadIn3DTrace(_FileName,spectra);
            }
            else
            {
                ReadIn2DTrace(_FileName);
            }
            return result;
        }

        private void ReadIn3DTrace(string DataFile, DataSetManager.CDSRawData.Spectra spectra )
        {
            CHROMQUESTRIOLib.CQRawData rawdata = new CHROMQUESTRIOLib.CQRawData();
            CHROMQUESTRIOLib.IRawDataTrace rawDataTrace;
            CHROMQUESTRIOLib.CQRawDataSpectra qchSpectra;
            CHROMQUESTRIOLib.IRawDataTrace rawDataTraceOut;
            CHROMQUESTRIOLib.IRawDataPoints rawDataPoints;

            // rawNm selects the trace used for Open, Close and ACQ_TIME. trcName selects this
            // channel's trace and spectra.
            string rawNm = DataFile + "!1,1,1!NoScan;;";
            string trcName = DataFile + "!1,1,1!" + Channel_data.channel_descr;

            rawdata.Open(rawNm);

            // retrieve retention time - spacing between pairs, 
            rawdata.OpenTrace(rawNm, out rawDataTrace);

            // go back to the spectrum name
            rawdata.OpenTrace(trcName, out rawDataTrace);

            // open the spectra, for writing into raw data
            rawdata.GetSpectra(trcName, out qchSpectra);

            int indxSpec =  1; //Note QCH uses 1 based indexing
            int Spectra_Count = qchSpectra.Count;
            // rawDataTrace here is the one opened with trcName, because the second OpenTrace
            // replaced the first.
            spectra.RTSpacing = rawDataTrace.xFactor;

            // Sets the overall Minimum and Maximum values of the Scan dimension
            rawDataTraceOut = qchSpectra.Item(indxSpec);

            spectra.xMax = rawDataTraceOut.xMax;
            spectra.xMin = rawDataTraceOut.xMin;
            spectra.xFactor = rawDataTraceOut.xFactor;

            for (indxSpec = 1; indxSpec <= Spectra_Count; indxSpec++)
            {
                int scan = 0;
                rawDataTraceOut = qchSpectra.GetSpectrumAtScanNumber(indxSpec, ref scan);
                rawDataPoints = rawDataTraceOut.RawDataPoints;
                int points_count = rawDataPoints.Count;
                Spectrum spectrum = spectra.CreateSpectrum((uint)points_count);
                
                spectrum.yMax = rawDataTraceOut.yMax;
                spectrum.yMin = rawDataTraceOut.yMin;
                spectrum.yFSDMax = rawDataTraceOut.yFSDMax;
                spectrum.yFSDMin = rawDataTraceOut.yFSDMin;
                // InvariantCulture keeps any text parsing independent of the user's locale: "1.5"
                // reads as 1.5, not 15, on a machine that uses a comma as the decimal separator.
                spectrum.RT = Convert.ToDouble(rawDataTraceOut.get_Property("RT"),System.Globalization.CultureInfo.InvariantCulture);

                double[] Signal = new double[points_count];

                // get_Point is 1-based, so point 1 lands in Signal[0]. Only y is kept.
                for (int indxPoints = 1; indxPoints <= points_count; indxPoints++)
                {
                    double x = 0.0, y = 0.0;
                    rawDataPoints.get_Point(indxPoints, ref x, ref y);
                    Signal[indxPoints - 1] = y;
                }
                spectrum.Data = Signal;
                // Released on each pass so that COM objects for every spectrum are not held until
                // garbage collection.
                System.Runtime.InteropServices.Marshal.FinalReleaseComObject(rawDataPoints);
                System.Runtime.InteropServices.Marshal.FinalReleaseComObject(rawDataTraceOut);
            }
            // Reopened so that ACQ_TIME is read from the rawNm trace rather than the channel
            // trace.
            rawdata.OpenTrace(rawNm, out rawDataTrace);

            spectra.AcquTime = Convert.ToInt64 (rawDataTrace.get_Property("ACQ_TIME"), System.Globalization.CultureInfo.InvariantCulture);

            // close everything properly
            rawdata.Close(rawNm);

            // rawDataTrace now refers to the last trace opened.
            System.Runtime.InteropServices.Marshal.FinalReleaseComObject(qchSpectra);
            System.Runtime.InteropServices.Marshal.FinalReleaseComObject(rawDataTrace);
        }

        /// <summary>
        /// Refactor Note
        /// The purpose of this file is to remove the dependency of 
        /// this project on Visualise for reading Chrom3D data. ie
        /// This project references the Chrom classes for performance and file
        /// storage reasons.
        /// The file that we create is big endian so that we can use 
        /// the existing reading code in C# which uses binary serialisation.
        /// 
        /// The big end of the bargain is that we gain the ability to read 2D workbooks
        /// which previously required that the user oupled the figment to the workbook
        /// or used cds.exe -v which was very inconvenient.
        /// </summary>
        /// <param name="DataFile"></param>
        private void ReadIn2DTrace(string DataFile ) 
        {
            CHROMQUESTRIOLib.CQRawData rawdata = new CHROMQUESTRIOLib.CQRawData();
            CHROMQUESTRIOLib.IRawDataTrace rawDataTraceOut;
        
            string DataDescriptor = DataFile + "!1,1,1!" + Channel_data.channel_descr;

            // Open the raw data and the trace
     
            rawdata.Open(DataDescriptor);
            rawdata.OpenTrace(DataDescriptor, out rawDataTraceOut);

            int points_count = rawDataTraceOut.RawDataPoints.Count;

            RawDataPairs pairs = new RawDataPairs(points_count);

            double x = 0.0, y = 0.0;
            for (int indxPoints = 0; indxPoints < points_count; indxPoints++)
            {
                // get_Point is 1-based while pairs is 0-based. Both x and y are kept, unlike in
                // the 3D reader.
                rawDataTraceOut.RawDataPoints.get_Point(indxPoints + 1, ref x, ref y);
                pairs.RawData[indxPoints ] = new RawDataPair(x, y);
            }
            // Writes a second temporary file, separate from the one the constructor creates.
            // Cleanup deletes it.
            Save2DDataToDisk(pairs);
        }

        private void Save2DDataToDisk(RawDataPairs pairs)
        {
            using (FileStream raw_data_file = new FileStream(Path.GetTempFileName(), FileMode.Create, FileAccess.Write))
            {
                System.Runtime.Serialization.Formatters.Binary.BinaryFormatter binaryformatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                // The simple assembly style records assembly names without a version, so a reader
                // built against a different version of the defining assembly can still deserialise
                // the pairs.
                binaryformatter.AssemblyFormat = System.Runtime.Serialization.Formatters.FormatterAssemblyStyle.Simple;
                binaryformatter.Serialize(raw_data_file, pairs);
                RD.RawDataFile = raw_data_file.Name;
                RD.RawDataFileIsTemp = true;
            }
        }
        #endregion
        public WorkbookRawData  ReadData()
        {
            return RD;
        }

    }
}
