using System;

namespace Brimerel.Informatics.CDS.Core.Server.RawData
{
	/// <summary>
	/// One spectrum block of a spectral raw data file (DS_COMM_FILE_BLOCK_SPECTRUM_DATA_DOUBLE):
	/// its retention time, summary values and m_dwDataPointCount data points.
	/// </summary>
	internal class CDSCommFileSpectrumDataBlock
	{
		public double m_dRT;
		public double m_dTIC;
		public double m_dBPM;
		public double m_dBPI;
		public double m_dYMin;
		public double m_dYMax;
		public double m_dYFsdMin;
		public double m_dYFsdMAX;
		public int m_dwDataPointCount;
		public double[] m_dataPoints;
	}
}
