using System;

namespace Brimerel.Informatics.CDS.Core.Server.RawData
{
	/// <summary>
	/// The header block of a spectral raw data file (DS_COMM_FILE_BLOCK_SPECTRAL_HEADER): the X
	/// axis of every spectrum, the retention time spacing and the acquisition start time.
	/// </summary>
	internal class CDSCommFileSpectralHeader
	{
		public double m_dXFactor;
		public double m_dXMin;
		public double m_dXMax;
		public double m_dRTSpacing;
		public int m_dwStartTime;
	}
}
