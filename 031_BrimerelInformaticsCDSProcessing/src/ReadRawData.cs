/*
 * Reads the header properties of one injection channel's trace, plus a copy of its raw file, into
 * a WorkbookRawData. The constructor first calls ReadIifData, which tries the DS2K provider with a
 * raw file path and falls back to the Neo provider with a workbook identifier. If neither provider
 * can open a trace, it throws; otherwise the trace properties become the single IIF entry. It then
 * calls ReadRawBlob, which copies the raw file to a writable temporary file and records it on the
 * result. ReadRaw3DData also uses the static TryReadFormat to probe DS2K traces.
 */
using System;
using System.IO;
using System.IO.Compression;

using DS2KRIOLib;
using IRawData = DS2KRIOLib.IRawData;
using IRawDataTrace = DS2KRIOLib.IRawDataTrace;
using RawData = DS2KRIOLib.RawData;
using RawDataTrace = DS2KRIOLib.RawDataTrace;

using Brimerel.Informatics.CDS.Processing.CDSDataDefinitions;
using Brimerel.Informatics.CDS.Processing.DataSetManager.CDSRawData;

using Brimerel.Informatics.CDS.Processing.AtlasDataReaders;
using Brimerel.Informatics.CDS.Processing.AtlasDataId;
using Brimerel.Informatics.CDS.Processing.AtlasWorkbookData;

namespace Brimerel.Informatics.CDS.Processing.ReadAtlasWorkbookData
{
	/// <summary>
	/// Reads all the raw data for one sample alone
	/// </summary>
	class ReadRawData
	{
		/// <summary>
		/// Arguments are folder, channel, sample and injection, e.g. folder "W", channel 2, sample
		/// 15 and injection 3 give "W\00020015.r03".
		/// </summary>
		const string RawFileIdentifierFormat = @"{0}\{1:0000}{2:0000}.r{3:00}";
		/// <summary>
		/// Arguments are folder, file name, sample, injection and channel, giving
		/// folder\name.ana!sample,injection,channel.
		/// </summary>
		const string AtlasWorkbookIdentifierFormat = @"{0}\{1}.ana!{2},{3},{4}";
		const string LineFrequencyPropertyName         = "LINE_FREQ";
		const string FsdPropertyName                   = "FSD";
		const string DataRatePropertyName              = "DATA_RATE";
		const string AcquisitionTimePropertyName       = "ACQ_TIME";
		const string RunTimePropertyName               = "RUN_TIME";
		const string WaitSolventTimePropertyName       = "WAIT_SOLV_TIME";
		const string WaitNextTimePropertyName          = "WAIT_NEXT_TIME";
		const string AcquisitionDataRatePropertyName   = "ACQ_DATA_RATE";
		const string DataPointsPropertyName            = "DATA_POINTS";
		const string DataMaxPropertyName               = "DATA_MAX";
		const string DataMinPropertyName               = "DATA_MIN";
		const string DigitalPropertyName               = "DIGITAL";
		const string BottleNumberPropertyName          = "BOTTLE";
		const string CrcValuePropertyName              = "CRC_VALUE";
		const string CrcFlagPropertyName               = "CRC_FLAG";
		const string PosMaxPropertyName                = "POSMAX";
		const string PosMinPropertyName                = "POSMIN";
		const string NegMaxPropertyName                = "NEGMAX";
		const string NegMinPropertyName                = "NEGMIN";
		const string NoisePropertyName                 = "NOISE";
		const string SerialNumberPropertyName          = "SERIAL_NO";
		const string VersionPropertyName               = "VERSION";
		const string AcquisitionFrequencyPropertyName  = "ACQ_FREQ";
		const string YAxisLabelPropertyName            = "Y_AXIS";

		public ReadRawData(AtlasDataReader atlasDataReader, DataId dataId)
		{
			WorkbookRawData = new WorkbookRawData();

			AtlasDataReader = atlasDataReader;
			DataId          = dataId;

			// ReadIifData either returns true or throws, so ReadRawBlob runs for every constructed
			// instance.
			if(ReadIifData())
				ReadRawBlob();
		}
		public WorkbookRawData WorkbookRawData
		{
			get;
			set;
		}
		public AtlasDataReader AtlasDataReader
		{
			get;
			set;
		}
		public DataId DataId
		{
			get;
			set;
		}
		private bool ReadIifData()
		{
			// First we assume that the raw data provider is iDS2K, i.e. the RawData file format is currently being used
			string identifier = string.Format(RawFileIdentifierFormat,
				DataId.WorkbookFolder, DataId.Channel, DataId.Sample, DataId.Injection);

			cfs_iif_data iifData;
			bool openedTrace;
			// The Neo provider is tried only when DS2K failed before opening a trace. If the DS2K
			// trace opened but then failed, for example because it had no points, the fallback is
			// skipped and iifData stays null.
			if(!TryReadFormat<DS2KRIOLib.DS2KRawDataClass>(identifier, out iifData, out openedTrace) && !openedTrace)
			{
				// Try the Neo provider
				identifier = string.Format(AtlasWorkbookIdentifierFormat,
					DataId.WorkbookFolder, DataId.FileName, DataId.Sample, DataId.Injection, DataId.Channel);

				if (!TryReadFormat<NEORIOLib.AtlasRawDataClass>(identifier, out iifData, out openedTrace) && !openedTrace)
				{
					// Reached only when neither provider got as far as opening a trace.
					throw new FormatException(string.Format(Properties.Resources.ReadRawData_ReadIifDataExceptionFormat, identifier));
				}
			}

			if(iifData != null)
			{
				// Traces older than version 3 have FSD scaled down by 1000, e.g. 5000 becomes 5.
				if (iifData.Version < 3)
					iifData.FSD /= 1000;

				WorkbookRawData.IifEntries = new cfs_iif_data[] { iifData };
			}
			else
			{
				// A trace that opened but could not be read yields an empty array rather than
				// null.
				WorkbookRawData.IifEntries = new cfs_iif_data[0];
			}
			return true;
		}	// ReadIifData()

		
		/// <summary>
		/// Builds the DS2K raw file path from dataId and probes it with provider T.
		/// </summary>
		internal static bool TryReadFormat<T>(DataId dataId, out cfs_iif_data iifData, out bool openedTrace) where T : class, new()
		{
			string identifier = string.Format(RawFileIdentifierFormat,
				dataId.WorkbookFolder, dataId.Channel, dataId.Sample, dataId.Injection);

			return TryReadFormat<T>(identifier, out iifData, out openedTrace);
		}
		/// <typeparam name="T">DS2KRIOLib.DS2KRawDataClass or NEORIOLib.AtlasRawDataClass</typeparam>
		private static bool TryReadFormat<T>(string identifier, out cfs_iif_data iifData, out bool openedTrace) where T : class, new()
		{
			// openedTrace tells the caller whether the failure came before or after the trace
			// opened; ReadIifData uses this to decide whether to try another provider.
			openedTrace = false;
			IRawData raw = null;
			try
			{
				// If T does not implement IRawData, raw is null and the Open call throws, which
				// ends in a false return with openedTrace still false.
				raw = new T() as IRawData;

				raw.Open(identifier);

				IRawDataTrace trace;
				raw.OpenTrace(identifier, out trace);
				openedTrace = true;

				// An empty trace counts as a failure after opening, so the caller sees false with
				// openedTrace true.
				if(trace.RawDataPoints.Count < 1)
					throw new InvalidDataException();

				PopulateIifData(trace, out iifData);

				return true;
			}
			catch
			{
				iifData = null;
				return false;
			}
			finally
			{
				// Close runs on both outcomes and only NotImplementedException is swallowed, so
				// any other error from Close reaches the caller.
				try
				{
					if (raw != null)
						raw.Close(identifier);
				}
				catch(NotImplementedException)
				{
					// NeoRaw does not implement Close()
				}
			}
		}	// TryReadFormat()


		/// <summary>
		/// Each field is read on its own, so a missing or unconvertible property leaves 0 for
		/// numbers and null for strings instead of failing the whole read.
		/// </summary>
		private static void PopulateIifData(DS2KRIOLib.IRawDataTrace trace, out cfs_iif_data iifData)
		{
			iifData = new cfs_iif_data();

			iifData.LineFrequency        = GetProperty<Int32>(trace, LineFrequencyPropertyName         );
			iifData.FSD                  = GetProperty<Int32>(trace, FsdPropertyName                   );
			iifData.DataRate             = GetProperty<Int32>(trace, DataRatePropertyName              );
			iifData.AcquisitionTime      = GetProperty<Int64>(trace, AcquisitionTimePropertyName       );
			iifData.RunTime              = GetProperty<Int64>(trace, RunTimePropertyName               );
			iifData.WaitSolventTime      = GetProperty<Int64>(trace, WaitSolventTimePropertyName       );
			iifData.WaitNextTime         = GetProperty<Int64>(trace, WaitNextTimePropertyName          );
			iifData.AcquisitionDataRate  = GetProperty<Int32>(trace, AcquisitionDataRatePropertyName   );
			iifData.DataPoints           = GetProperty<Int64>(trace, DataPointsPropertyName            );
			iifData.DataMax              = GetProperty<Int64>(trace, DataMaxPropertyName               );
			iifData.DataMin              = GetProperty<Int64>(trace, DataMinPropertyName               );
			iifData.Digital              = GetProperty<Int32>(trace, DigitalPropertyName               );
			iifData.BottleNumber         = GetProperty<Int32>(trace, BottleNumberPropertyName          );
			iifData.CRCValue             = GetProperty<Int32>(trace, CrcValuePropertyName              );
			iifData.CRCFlag              = GetProperty<Int32>(trace, CrcFlagPropertyName               );
			iifData.PosMax               = GetProperty<Int32>(trace, PosMaxPropertyName                );
			iifData.PosMin               = GetProperty<Int32>(trace, PosMinPropertyName                );
			iifData.NegMax               = GetProperty<Int32>(trace, NegMaxPropertyName                );
			iifData.NegMin               = GetProperty<Int32>(trace, NegMinPropertyName                );
			iifData.Noise                = GetProperty<Int32>(trace, NoisePropertyName                 );
			iifData.Version              = GetProperty<Int32>(trace, VersionPropertyName               );
			iifData.AcquisitionFrequency = GetProperty<float>(trace, AcquisitionFrequencyPropertyName  );
			iifData.YAxisLabel           = GetProperty<string>(trace, YAxisLabelPropertyName);
			iifData.SerialNumber         = GetProperty<string>(trace, SerialNumberPropertyName);
		}

		/// <summary>
		/// Any exception from the lookup or the conversion returns default(T).
		/// </summary>
		private static T GetProperty<T>(IRawDataTrace trace, string name)
		{
			try
			{
				object o = trace.get_Property(name);
				return (T) Convert.ChangeType(o, typeof(T));
			}
			catch(Exception)
			{
				return default(T);
			}
		}

		/// <summary>
		/// Always copies the file at the DS2K raw file path, whichever provider read the trace.
		/// </summary>
		private void ReadRawBlob()
		{
			string tempFileName = string.Empty;
			try
			{
				string identifier = string.Format(RawFileIdentifierFormat, DataId.WorkbookFolder, DataId.Channel, DataId.Sample, DataId.Injection);
					
				tempFileName = Path.GetTempFileName();
				// Overwrite is needed because GetTempFileName has already created the empty target
				// file.
				File.Copy(identifier, tempFileName, true);

				// Clear the ReadOnly flag to avoid issues with external applications accessing the file it opens:
				FileAttributes tempFileAttrs = File.GetAttributes(tempFileName);
				// File.Copy carries the source's attributes across, so a read-only source would
				// otherwise leave a read-only temporary file.
				if((tempFileAttrs & FileAttributes.ReadOnly) != 0)
				{
					tempFileAttrs = tempFileAttrs & ~FileAttributes.ReadOnly;
					File.SetAttributes(tempFileName, tempFileAttrs);
				}

				WorkbookRawData.RawDataFile = tempFileName;
				WorkbookRawData.RawDataFileIsTemp = true;
			}
			catch
			{
				// On failure, any partial copy is removed, errors while deleting are ignored, and
				// RawDataFile is cleared so the result names no file.
				if(!string.IsNullOrEmpty(tempFileName) && File.Exists(tempFileName))
				{
					try
					{
						File.Delete(tempFileName);
					}
					catch
					{}
				}
				WorkbookRawData.RawDataFile = null;
			}
		}	// ReadRawBlob()
		public WorkbookRawData ReadData()
		{
			return WorkbookRawData;
		}	// ReadData()
	}
}
