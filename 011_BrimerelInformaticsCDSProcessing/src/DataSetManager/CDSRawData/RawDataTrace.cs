using Brimerel.Informatics.CDS.Processing.Common;

namespace Brimerel.Informatics.CDS.Processing.DataSetManager.CDSRawData
{
	/// <summary>
	/// This object carries the x,y value pairs of a raw data stream.
	/// </summary>
	internal class RawDataTrace
	{
		/////////////////////////////////////////////////////////////////////////////
		// Data members -
		private RawDataPoints	m_DataPoints;					// value pairs
		private tagDATASPACING	m_DataSpacing;					// is spacing even or uneven in the x-axis ?

		/// <summary>
		/// Stays unknown until SetTrace marks the trace acquired.
		/// </summary>
		private tagACQUISITIONSTATE m_AcquisitionState = tagACQUISITIONSTATE.ACQUISITIONSTATE_UNKNOWN;

		/// <summary>
		/// CommRawTrace XML Data Members
		/// </summary>
		#region CommRawTrace XML Data Members

		/// <summary>
		/// Dynamic Range for the x axis in RIC
		/// </summary>
		private double m_xFactor;

		/// <summary>
		/// minimum x value guaranteed by instrument
		/// </summary>
		private double m_xFSDMin;

		/// <summary>
		/// maximum x value guaranteed by
		/// </summary>
		private double m_xFSDMax;

		/// <summary>
		/// minimum y value guaranteed by
		/// </summary>
		private double m_yFSDMin;

		/// <summary>
		/// maximum y value guaranteed by
		/// </summary>
		private double m_yFSDMax;

		/// <summary>
		/// min x value measured
		/// </summary>
		private double m_xMin;

		/// <summary>
		/// max x value measured
		/// </summary>
		private double m_xMax;
		
		/// <summary>
		/// min y value measured
		/// </summary>
		private double m_yMin;

		/// <summary>
		/// max y value measured
		/// </summary>
		private double m_yMax;

		#endregion

		/////////////////////////////////////////////////////////////////////////////
		// Properties -
		public tagDATASPACING DataSpacing
		{
			get { return m_DataSpacing; }
			set { m_DataSpacing = value; }
		}
		
		public tagACQUISITIONSTATE AcquisitionState
		{
			get { return m_AcquisitionState; }
			set { m_AcquisitionState = value; }
		}

		#region CommRawTrace XML Data Properties

		/// <summary>
		/// X Factor
		/// </summary>
		public double xFactor
		{
			get { return m_xFactor; }
			set { m_xFactor = value; }
		}

		/// <summary>
		/// Minimum value (x) never zero, supported for fixed-rate record mode only
		/// </summary>
		public double xFSDMin
		{
			get { return m_xFSDMin; }
			set	{ m_xFSDMin = value; }
		}
		
		/// <summary>
		/// Maximum value (x) never zero, supported for fixed-rate record mode only
		/// </summary>
		public double xFSDMax
		{
			get { return m_xFSDMax; }
			set	{ m_xFSDMax = value; }
		}

		/// <summary>
		/// Minimum value (y) never zero, supported for fixed-rate record mode only
		/// </summary>
		public double yFSDMin
		{
			get { return m_yFSDMin; }
			set	{ m_yFSDMin = value; }
		}

		/// <summary>
		/// Maximum value (y) never zero, supported for fixed-rate record mode only
		/// </summary>
		public double yFSDMax
		{
			get { return m_yFSDMax; }
			set	{ m_yFSDMax = value; }
		}

		/// <summary>
		/// Minimum value (x) never zero, supported for fixed-rate record mode only
		/// </summary>
		public double xMin
		{
			get { return m_xMin; }
			set	{ m_xMin = value; }
		}
		
		/// <summary>
		/// Maximum value (x) never zero, supported for fixed-rate record mode only
		/// </summary>
		public double xMax
		{
			get { return m_xMax; }
			set	{ m_xMax = value; }
		}

		/// <summary>
		/// Minimum value (y) never zero, supported for fixed-rate record mode only
		/// </summary>
		public double yMin
		{
			get { return m_yMin; }
			set	{ m_yMin = value; }
		}

		/// <summary>
		/// Maximum value (y) never zero, supported for fixed-rate record mode only
		/// </summary>
		public double yMax
		{
			get { return m_yMax; }
			set	{ m_yMax = value; }
		}

		/// <summary>
		/// RICDataPoints class...
		/// </summary>
		public RawDataPoints DataPoints
        {
			get { return m_DataPoints; }
            set { m_DataPoints = value; }
		}
		#endregion CommRawTrace XML Data Properties

		/////////////////////////////////////////////////////////////////////////////
		// Functions -

		/// <summary>
		/// caller does not wish to use CommRawTrace object primarily, welll we will make one
		/// Caller does not supply the XML sizing information only the values
		/// </summary>
		public void SetTrace(
			  RawDataPair[] dataPairs				// x,y:value pairs
			, double	_xFactor						// Dynamic Range for the x axis in RIC
			, double	_xFSDMin						// minimum x value guaranteed by instrument
			, double	_xFSDMax						// maximum x value guaranteed by
			, double	_yFSDMin						// minimum y value guaranteed by
			, double	_yFSDMax						// maximum y value guaranteed by
			, double	_xMin							// min x value measured
			, double	_xMax							// max x value measured
			, double	_yMin							// min y value measured
			, double	_yMax							// max y value measured
		)
		{
			
			// Every trace set here is marked acquired with even x spacing, whatever the pairs
			// contain.
			AcquisitionState = tagACQUISITIONSTATE.ACQUISITIONSTATE_ACQUIRED;
			DataSpacing		= tagDATASPACING.DATASPACING_EVEN;

			// CommRawTrace XML Values
			xFactor	= _xFactor;		// Dynamic Range for the x axis in RIC
			xFSDMin = _xFSDMin;		// minimum x value guaranteed by instrument
			xFSDMax = _xFSDMax;		// maximum x value guaranteed by
			yFSDMin = _yFSDMin;		// minimum y value guaranteed by
			yFSDMax = _yFSDMax;		// maximum y value guaranteed by
			xMin	= _xMin;		// min x value measured
			xMax	= _xMax;		// max x value measured
			yMin	= _yMin;		// min y value measured
			yMax	= _yMax;		// max y value measured

			// A fresh points object replaces any earlier one, so previous pairs are dropped.
			m_DataPoints = new RawDataPoints();
			m_DataPoints.SetTrace(dataPairs);
		}  

		#region For serialization


		/// <summary>
		/// Method to read raw data in a text for to allow storing Raw Data as Text in Testing Framework
		/// </summary>
		/// <param name="fileName">file name</param>
		public void ReadRawTraceFromText(string fileName)
        {
			// The first line holds ten comma-separated fields in the order count, xFactor, xMin,
			// xMax, yMin, yMax, xFSDMin, xFSDMax, yFSDMin, yFSDMax. Each later line holds one x,y
			// pair. WriteRawTraceToText writes the same layout, so the two must change together.
			System.IO.StreamReader sr = System.IO.File.OpenText(fileName);
			string line = sr.ReadLine();
			char[] delimiterChars = {','};
			string[] values = line.Split(delimiterChars);
			// The count sizes the pair array before any pair line is read.
			int pairCount = int.Parse(values[0]);
			xFactor = double.Parse(values[1], System.Globalization.CultureInfo.InvariantCulture);
			xMin = double.Parse(values[2], System.Globalization.CultureInfo.InvariantCulture);
			xMax = double.Parse(values[3], System.Globalization.CultureInfo.InvariantCulture);
			yMin = double.Parse(values[4], System.Globalization.CultureInfo.InvariantCulture);
			yMax = double.Parse(values[5], System.Globalization.CultureInfo.InvariantCulture);
			xFSDMin = double.Parse(values[6], System.Globalization.CultureInfo.InvariantCulture);
			xFSDMax = double.Parse(values[7], System.Globalization.CultureInfo.InvariantCulture);
			yFSDMin = double.Parse(values[8], System.Globalization.CultureInfo.InvariantCulture);
			yFSDMax = double.Parse(values[9], System.Globalization.CultureInfo.InvariantCulture);

			// Unlike SetTrace, reading leaves AcquisitionState and DataSpacing unchanged.
			RawDataPair[] dataPairs = new RawDataPair[pairCount];
			int count = 0;
			// Reads one pair per line up to end of file. A line with fewer than two fields throws.
			while ((line = sr.ReadLine()) != null)
			{
				values = line.Split(delimiterChars);
				dataPairs[count] = new RawDataPair(double.Parse(values[0], System.Globalization.CultureInfo.InvariantCulture),
					double.Parse(values[1], System.Globalization.CultureInfo.InvariantCulture));
                count++;
			}

            m_DataPoints = new RawDataPoints();
            m_DataPoints.SetTrace(dataPairs);
			sr.Close();
		}

		/// <summary>
		/// Method to write raw data to a text file to allow storing Raw Data as Text in Testing Framework
		/// </summary>
		/// <param name="fileName">file name</param>
		public void WriteRawTraceToText(string fileName)
        {
			System.IO.FileInfo rawDataFile = new System.IO.FileInfo(fileName);
			System.IO.StreamWriter rawDataStream = rawDataFile.CreateText();
			// The header count comes from the points object, which matches the array length after
			// SetTrace or a read.
			rawDataStream.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0},{1},{2},{3},{4},{5},{6},{7},{8},{9}", 
				m_DataPoints.Count, xFactor, xMin, xMax, yMin, yMax, xFSDMin, xFSDMax, yFSDMin, yFSDMax));
			// Each pair goes on its own line after the header, in array order.
			foreach (RawDataPair dataPair in m_DataPoints.DataPoints)
            {
                rawDataStream.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0},{1}", dataPair.x, dataPair.y));
            }
            rawDataStream.Close();
		}

		#endregion
	}
}
