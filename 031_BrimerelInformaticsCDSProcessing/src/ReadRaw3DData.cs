/*
 * Reads one sample channel's three-dimensional raw data into a WorkbookRawData. For a channel
 * whose provider is Unknown, the constructor reads every spectrum through XCALRIOLib into a
 * Spectra backed by a temporary file. For any other provider it only probes the DS2K raw file for
 * a readable trace. Either way ReadIIFData turns the success flag into zero or one IIF entry built
 * from the channel data. The temporary file is kept as the raw data file only when spectra were
 * read.
 */
using System;
using System.Globalization;
using System.IO;
using log4net;
using XCALRIOLib;
using Brimerel.Informatics.CDS.Processing.CDSDataDefinitions;
using Spectra = Brimerel.Informatics.CDS.Processing.DataSetManager.CDSRawData.Spectra; 
using Spectrum = Brimerel.Informatics.CDS.Processing.DataSetManager.CDSRawData.Spectrum;

using Brimerel.Informatics.CDS.Processing.AtlasDataReaders;
using Brimerel.Informatics.CDS.Processing.AtlasDataId;
using Brimerel.Informatics.CDS.Processing.AtlasWorkbookData;

namespace Brimerel.Informatics.CDS.Processing.ReadAtlasWorkbookData
{
	/// <summary>
	/// Reads all the raw data for one sample alone
	/// </summary>
	class ReadRaw3DData
	{
		public WorkbookRawData RD
		{
			get
			{
				return _RD;
			}
			set
			{
				_RD = value;
			}
		}
		public AtlasDataReader ADR
		{
			get
			{
				return _ADR;
			}
			set
			{
				_ADR = value;
			}
		}
		public DataId DataId
		{
			get
			{
				return _DataId;
			}
			set
			{
				_DataId = value;
			}
		}
		/// <summary>
		/// Passes an empty file name, so ReadRawBlob builds the default name from the channel,
		/// sample and injection numbers.
		/// </summary>
		public ReadRaw3DData(AtlasDataReader adr, DataId dataId, cfs_channel_data channel_data)
			: this(adr, dataId, channel_data, String.Empty)
		{
		}

		WorkbookRawData _RD = new WorkbookRawData();
		AtlasDataReader _ADR;
		DataId _DataId;
		cfs_channel_data Channel_data;
		string _FileName = String.Empty;

		public ReadRaw3DData(AtlasDataReader adr, DataId dataId, cfs_channel_data channel_data, string fileName)
		{
			// Only channels whose provider is Unknown take the spectrum-reading path; all others
			// just check that a DS2K trace can be read.
			bool blobDataRead   = channel_data.provider_no == RawDataProvider.Unknown;
			bool iifDataRead    = false;

			// GetTempFileName already creates an empty file; FileMode.Create below truncates it.
			string tempFileName = System.IO.Path.GetTempFileName();
			// Work on the temporary file
			using (FileStream   tempStream = new FileStream(tempFileName, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite))
			{
				Spectra tempSpectra = new Spectra(tempStream, true);

				ADR            = adr;
				DataId         = dataId;
				Channel_data   = channel_data;
                _FileName = fileName;
				
				if(blobDataRead)
					iifDataRead = ReadRawBlob(tempSpectra);
				else
				{
					cfs_iif_data iif;
					bool openedTrace;
					// Only the success flag is used; the entry read here is discarded, and
					// ReadIIFData builds its own entry from the channel data.
					iifDataRead = ReadRawData.TryReadFormat<DS2KRIOLib.DS2KRawDataClass>(dataId, out iif, out openedTrace);
				}

				ReadIIFData(iifDataRead);
			}

			// The temporary file survives only when spectra were read without error; in every
			// other case it is deleted below.
			if (blobDataRead && iifDataRead)
			{
				using (FileStream tempStream = new FileStream(tempFileName, FileMode.Open, FileAccess.Read, FileShare.Read))
				{
					Spectra tempSpectra = new Spectra(tempStream, false);
					RD.RawDataFile = tempFileName;
					RD.RawDataFileIsTemp = true;
				}
			}
			// The temporary file stays while the result names it; Cleanup deletes it then.
			if (!RD.RawDataFileIsTemp)
				File.Delete(tempFileName);
		}    // ReadRaw3DData() 

		private static readonly ILog Log = LogManager.GetLogger(typeof(ReadRaw3DData));

		/// <summary>
		/// When rawDataExists is false the result gets an empty array rather than null.
		/// </summary>
		void ReadIIFData(bool rawDataExists)
		{
			// Create the DAD field
			if (rawDataExists)
			{
				cfs_iif_data iif = new cfs_iif_data();

				iif.YAxisLabel   = "Absorbance";
				iif.DataDescriptor = Channel_data.channel_descr;
				iif.ThreedFlag   = Channel_data.threed_flag;
				iif.ProviderNo   = Channel_data.provider_no;

				RD.IifEntries    = new cfs_iif_data[] { iif };
			}
			else
			{
				RD.IifEntries = new cfs_iif_data[0];
			}
		}

		/// <summary>
		/// Any exception in any step returns false, and the constructor then deletes the temporary
		/// file.
		/// </summary>
		bool ReadRawBlob(Spectra spectra)
		{
			bool success = true;
			try
			{
				XcalRawData rawdatactl   = new XCALRIOLib.XcalRawData();
				IRawDataTrace trace;
				XcalRawDataSpectra rawdataspectra;

				IRawDataTrace rawdataspectrum;
				IRawDataPoints rawpoint;
				string new_chan_name, id;
				int j;
				long acq_time;
				int NumberOfPoints;
				Spectrum currentspectrum;
				double[] yvalue;

				int pointno;
				double rtim = 0.0;
				double ab_val_d = 0.0;

				// Example: base channel 3, sample 12 and injection 1 give "00030012.r01".
				if (_FileName.Length == 0)
					_FileName = String.Format("{0:0000}{1:0000}.r{2:00}", Channel_data.base_channel, DataId.Sample,   DataId.Injection);

				new_chan_name = Channel_data.channel_descr;
				if (new_chan_name.StartsWith("UV;", true, CultureInfo.InvariantCulture))
						   new_chan_name = new_chan_name.Replace("UV;", "PDA;");

                id = string.Format(@"{0}\{5}!{1},{2},{3}!{4}", DataId.WorkbookFolder, DataId.Sample, 
									DataId.Injection, DataId.Channel, new_chan_name, _FileName);

				rawdatactl.Open(id);

				rawdatactl.GetSpectra(id, out rawdataspectra);
				int numSpectra = rawdataspectra.Count;

				j = 1;
				// The x range and factor come from the first spectrum alone and are stored once
				// for the whole set; the collection is 1-based.
				rawdataspectrum = (IRawDataTrace) rawdataspectra.Item(j);
				spectra.xMax = rawdataspectrum.xMax;
				spectra.xMin = rawdataspectrum.xMin;
				try
				{
					//The xf value will not exist for NRD providers 
					spectra.xFactor = rawdataspectrum.xFactor;
				}
				catch
				{}

				for(j = 1; j <= numSpectra; j++)
				{
					rawdataspectrum = (IRawDataTrace) rawdataspectra.Item(j);
					rawpoint = rawdataspectrum.RawDataPoints;

					NumberOfPoints = rawpoint.Count;

					currentspectrum = spectra.CreateSpectrum((uint) NumberOfPoints);
					currentspectrum.yMax = rawdataspectrum.yMax;
					currentspectrum.yMin = rawdataspectrum.yMin;
					currentspectrum.yFSDMax = rawdataspectrum.yFSDMax;
					currentspectrum.yFSDMin = rawdataspectrum.yFSDMin;
					currentspectrum.RT   = Convert.ToDouble(rawdataspectrum.get_Property("RT"));
					currentspectrum.TIC  = Convert.ToDouble(rawdataspectrum.get_Property("TIC"));
					currentspectrum.BPM  = Convert.ToDouble(rawdataspectrum.get_Property("BPM"));
					
					yvalue = new double[NumberOfPoints];
					for(pointno = 1; pointno <= NumberOfPoints; pointno++)
					{
						// Only the y value is kept; the retention time written to rtim is dropped.
						rawpoint.get_Point(pointno, ref rtim, ref ab_val_d);
						yvalue[pointno-1] = ab_val_d;
					}
					currentspectrum.Data = yvalue;
					// Turns TIC into a per-point mean, e.g. 500 over 250 points becomes 2.
					currentspectrum.TIC  = currentspectrum.TIC / rawpoint.Count;
				}

				rawdatactl.OpenTrace(id, out trace);
				spectra.RTSpacing = trace.xFactor;

				acq_time = Convert.ToInt64(trace.get_Property("ACQ_TIME"));
				// An acquisition time too large for the int field is stored as 0 rather than
				// truncated.
				if( acq_time > Int32.MaxValue) // in case there is an exceptionally long run
					acq_time = 0; 
				spectra.AcquTime = (int) acq_time;

				spectra.Close();
				rawdatactl.Close(id);
				
			}
			catch (Exception)
			{
				success = false;
			}

			return success;
		}    // ReadRawBlob() 

		public WorkbookRawData ReadData()
		{
			return RD;
		}    // ReadData() 
	}
}
