namespace Brimerel.Informatics.CDS.Processing.DataSetManager.CDSRawData
{
	/// <summary>
	/// This object carries the x,y value pairs of a raw data stream. This is the raw data as is used for
	/// RawDataTrace.
	/// </summary>
	internal class RawDataPoints
	{
		/////////////////////////////////////////////////////////////////////////////
		// Data members -

		private int m_count;
		private RawDataPair[] _dataPairs;
		/// <summary>
		/// Positions are 1-based: point i is DataPoints[i - 1]. The first get_NextPoint call on a
		/// new instance therefore returns the first pair.
		/// </summary>
		private int currentPoint; // state of the iterator

		/////////////////////////////////////////////////////////////////////////////
		// Properties -

		public int Count
		{
			// Count is kept separately from the array. SetTrace keeps the two in step.
			get { return m_count; }
			set { m_count = value; }
		}

		public RawDataPair[] DataPoints
        {
			get { return _dataPairs; }
            set { _dataPairs = value; }
		}

		/////////////////////////////////////////////////////////////////////////////
		// Functions - Iterator
		
		
		/// <summary>
		/// Move the internal iterator to point i.
		/// Parameters:
		/// x, y: out ordinates of the datapoint
		/// </summary>
		public void get_Point(int i, out double x, out double y) 
        {
            x = 0;
            y = 0;

			// The position moves even when i is out of range, and get_NextPoint carries on from
			// it.
			currentPoint = i;
			int idx = i - 1;
			// Point 0 or any index past the end yields (0, 0) rather than an exception.
			if(idx >= 0 && idx < DataPoints.Length)
            {
				x = DataPoints[idx].x;
				y = DataPoints[idx].y;
			}
        }


		/// <summary>
		/// Move the internal iterator to the next point. If there is no next point, x and y are set to 0.
		/// Parameters:
		/// x, y: out ordinates of the datapoint
		/// </summary>
		public void get_NextPoint(out double x, out double y) 
        {
			currentPoint++;
			get_Point(currentPoint, out x, out y); 
		}

		/////////////////////////////////////////////////////////////////////////////
		// Functions -
		
		
		/// <summary>
		/// Accepts an array of data and internally creates the datapoint class
		/// </summary>
		public void SetTrace(RawDataPair[] dataPairs)
        {
			DataPoints = dataPairs;
			Count = 0;
			// A null array gives a count of zero.
			if( dataPairs != null )
            {
				Count = dataPairs.Length;
			}				
		}
	}
}
