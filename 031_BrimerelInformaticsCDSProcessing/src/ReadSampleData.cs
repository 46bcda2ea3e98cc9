/*
 * Builds a SampleData for one sample from its vsam record, its internal standards and one
 * InjectionData per injection. The constructor fetches the injection table once. For each sequence
 * position it rewinds the table and scans for the row matching the sample and position, then hands
 * that row to ReadInjectionData.
 */
using Brimerel.Informatics.CDS.Processing.AtlasDataReaders;
using Brimerel.Informatics.CDS.Processing.AtlasDataId;
using Brimerel.Informatics.CDS.Processing.AtlasWorkbookData;
using Brimerel.Informatics.CDS.Processing.CDSDataDefinitions;

namespace Brimerel.Informatics.CDS.Processing.ReadAtlasWorkbookData
{
	class ReadSampleData
	{
		public SampleData SD
		{
			get
			{
				return _SD;
			}
			set
			{
				_SD = value;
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
		SampleData _SD = new SampleData();
		AtlasDataReader _ADR;
		DataId _DataId;
		public ReadSampleData(AtlasDataReader adr, DataId dataId, cfs_vsam_data vsam_data, bool isIstdMethod)
		{
			ADR = adr;
			DataId = dataId;

			SD.SetVsamData(vsam_data);
			
			ReadInternalStandards(ADR, dataId, isIstdMethod);

			// Fetched once; each loop pass rewinds it with MoveFirst.
			ADR_INJTable injlist = (ADR_INJTable)ADR.GetSpecificRS(1, DataId.Sample, 1, 1);
			injlist.MoveFirst();
			int vials_in_sequence = vsam_data.num_inj;
			SD.InjectionDataEntries = new InjectionData[vials_in_sequence];
			for (int positionInSequence = 1; positionInSequence <= vials_in_sequence; positionInSequence++)
			{
				injlist.MoveFirst();
				// The scan stops at the first matching row or at the end of the table.
				while ((injlist.current.sam_no != DataId.Sample || (injlist.current.sam_inj_no != positionInSequence)) && (!injlist.RSEOF))
					injlist.MoveNext();

				dataId.Injection = positionInSequence;
				ReadInjectionData ri = new ReadInjectionData(ADR, DataId, injlist.current);
				SD.InjectionDataEntries[positionInSequence-1] = ri.ReadData();
				// Both injection numbers are offset by the position minus one, e.g. position 3
				// adds 2.
				SD.InjectionDataEntries[positionInSequence-1].InjEntries.inj_no += (positionInSequence - 1);
				SD.InjectionDataEntries[positionInSequence-1].InjEntries.sam_inj_no += (positionInSequence - 1);
			}
		}

		void ReadInternalStandards(AtlasDataReader ADR, DataId Id, bool isIstdMethod)
		{
			// Non-ISTD methods get an empty array, so IstdEntries is never null.
			if (isIstdMethod)
			{
				ADR_ISTDTable istdTable = (ADR_ISTDTable)ADR.GetSpecificRS(3, Id.Sample, Id.Injection, Id.Channel);
				istdTable.MoveFirst();
				SD.IstdEntries = istdTable.GetArray();
			}
			else
			{
				SD.IstdEntries = new cfs_istd_data[0];
			}
		}

		public SampleData ReadData()
		{
			return(SD);
		}
	}
}
