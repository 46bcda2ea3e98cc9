using System;
using System.Runtime.Serialization;
using System.Collections;
using Brimerel.Informatics.CDS.Processing.CDSMathsUtilities;

namespace Brimerel.Informatics.CDS.Processing.CDSCurveFittingUtilities
{
	/// <summary>
	/// Exception class for errors thrown from a curve fitting operation
	/// </summary> 
	[Serializable()]
	internal class CDSCurveFittingException : Exception
	{
		/// <summary>
		/// Creates a new exception
		/// </summary>
		public CDSCurveFittingException()
		{
		}
		/// <summary>
		/// Creates a new exception
		/// </summary>
		/// <param name="auxMessage">message</param>
		public CDSCurveFittingException(string auxMessage) 
			: base(auxMessage)
		{
		}
		/// <summary>
		/// Creates a new exception
		/// </summary>
		/// <param name="auxMessage">message</param>
		/// <param name="inner">inner exception</param>
		public CDSCurveFittingException(string auxMessage, Exception inner) 
			: base(auxMessage, inner)
		{
		}
		/// <summary>
		/// Creates a new exception
		/// </summary>
		/// <param name="info">serialization info</param>
		/// <param name="context">streaming context</param>
		protected CDSCurveFittingException(SerializationInfo info, StreamingContext context) 
		{
		}
	}

	/// <summary>
	/// Structure to hold an (x, y) data pair with a weight
	/// </summary>
	[Serializable()]
	internal struct DataPair
	{
	#region members

		private double m_x; //  x value of the point
		private double m_y; //  y value of the point
		private double m_weight; // point weight

	#endregion

	#region properties
		
		/// <summary>
		/// Property to get and set the x-value of the data point
		/// </summary>
		public double x { get { return m_x; } set { m_x = value; } }
		/// <summary>
		/// Property to get and set the y-value of the data point
		/// </summary>
		public double y { get { return m_y; } set { m_y = value; } }
		/// <summary>
		/// Property to get and set the point weight
		/// </summary>
		public double weight { get { return m_weight; } set { m_weight = value; } }

	#endregion

	#region methods

		/// <summary>
		/// Compare function to calculate if one data pair is less than another
		/// by examining the x-values
		/// </summary>
		/// <param name="elem1">the first data pair</param>
		/// <param name="elem2">the second data pair</param>
		/// <returns>1 if the first data pair should come after the second pair
		/// when numerically sorted by x-value, -1 if the first data pair
		/// should come before the second, otherwise 0</returns>
		public static int CompareDataPairs(DataPair elem1, DataPair elem2)
		{
			// A NaN x makes both tests false, so it compares equal to every point and its place
			// after sorting is not defined.
			if (elem1.x > elem2.x) return 1;
			if (elem1.x < elem2.x) return -1;

			return 0;
		}

	#endregion
	}

	/// <summary>
	/// Class to hold a set of data points
	/// </summary>
	[Serializable()]
	internal class CurveData
	{
		/// <summary>
		/// The maximum number of data points that can be manipulated
		/// </summary>
		public const int MAX_POINTS = 16777216-256;
	#region members

		private int m_num_points; // the number of data points
		private DataPair[] m_data; // the array of data points

	#endregion

	#region properties

		/// <summary>
		/// Property to get and set the number of data points
		/// </summary>
		public int num_points { get { return m_num_points; } set { m_num_points = value; } }
		/// <summary>
		/// Property to get and set the array of data points
		/// </summary>
		public DataPair[] data { get { return m_data; } set { m_data = value; } }

	#endregion

	#region methods

		/// <summary>
		/// Constructor, creates and initializes a new set of data points,
		/// allocating an array of points when done
		/// </summary>
		/// <param name="numPoints">the number of data points</param>
		public CurveData(int numPoints)
		{
			num_points = numPoints;

			// Zero points is accepted. The check runs before allocation, so an out-of-range count
			// never reaches the array size.
			if(num_points < 0 || num_points > MAX_POINTS)
			{
				throw new CDSCurveFittingException(string.Format(Properties.Resources.CF_ExceedsMaximumPoints, MAX_POINTS));
			}

			// One spare slot past num_points. Sort only orders the first num_points entries, so
			// the spare slot always stays last.
			m_data = new DataPair[num_points+1];

			// need this for some ranking functions (to simplify)
			for (int i=0; i<num_points+1; ++i)
			{
				m_data[i] = new DataPair();
			}
		}  // CurveData

		/// <summary>
		/// Sort the points into numerical order, by x-value
		/// </summary>
		public void Sort()
		{
			// create the comparison class
			IComparer compareObj = new CompareClass();

			// sort the data points with the comparison class
			Array.Sort(m_data, 0, num_points, compareObj);
		} // Sort

		/// <summary>
        /// Fit a cubic spline to the data points
        /// </summary>
        /// <param name="fit_stats">the computed fit parameters</param>
		public void FitCubicSpline(ref CurveStats fit_stats)
		{
		    // Needs at least two points already sorted by x. With fewer, the scratch array is too
		    // short for the first write, and equal x-values are only looked for between
		    // neighbouring points. On return fit_coeffs holds one value per point, in point order.
		    int k_n, k_n_less_1, k_n_less_2;
			double d_f, d_e;
    
		    k_n = num_points;
		    double[] p_scratch = new double[k_n-1];

			fit_stats.Init(k_n);
        
			// Both index 0 entries start at zero, and the back substitution keeps fit_coeffs[0] at
			// zero, so both end values stay zero.
			p_scratch[0] = 0.0;
			fit_stats.fit_coeffs[0] = 0.0;
        
			// Runs over interior points only. With two points it is skipped and every value stays
			// zero.
			for (k_n_less_1=1; k_n_less_1<=k_n-2; ++k_n_less_1)
			{
				if (CDSMaths.Equal(data[k_n_less_1+1].x, data[k_n_less_1-1].x) ||
					CDSMaths.Equal(data[k_n_less_1+1].x, data[k_n_less_1].x) ||
					CDSMaths.Equal(data[k_n_less_1].x, data[k_n_less_1-1].x))
				{
					// there cannot be duplicate x-values
					throw new CDSCurveFittingException(Properties.Resources.CF_DuplicateXValues );
				}

				// This is the fraction of the span from the previous to the next point that lies
				// before this point, between 0 and 1 for increasing x. For x = 1, 2, 4 it is
				// (2-1)/(4-1) = 1/3. With a previous value of 0, d_f = 2 and the coefficient is
				// (1/3-1)/2 = -1/3.
				d_e = (data[k_n_less_1].x - data[k_n_less_1-1].x) / (data[k_n_less_1+1].x - data[k_n_less_1-1].x);
				d_f = d_e * fit_stats.fit_coeffs[k_n_less_1-1] + 2.0;

				if (CDSMaths.Equal(d_f, 0.0))
				{
					throw new CDSCurveFittingException(Properties.Resources.CF_ZeroDivide);
				}
				fit_stats.fit_coeffs[k_n_less_1] = (d_e-1.0) / d_f;

				// Change in slope across this point. For y = 1, 3, 4 at x = 1, 2, 4 this is
				// (4-3)/2 - (3-1)/1 = -1.5.
				p_scratch[k_n_less_1] = (data[k_n_less_1+1].y-data[k_n_less_1].y) / (data[k_n_less_1+1].x-data[k_n_less_1].x)
					- (data[k_n_less_1].y-data[k_n_less_1-1].y) / (data[k_n_less_1].x-data[k_n_less_1-1].x);

				p_scratch[k_n_less_1] = ((6.0 * p_scratch[k_n_less_1] / (data[k_n_less_1+1].x-data[k_n_less_1-1].x)) - d_e * p_scratch[k_n_less_1-1]) / d_f;
			}

			fit_stats.fit_coeffs[k_n-1] = 0.0;

			// Must run downward, because each value uses the one above it, which is already final.
			for (k_n_less_2=k_n-2; k_n_less_2>=0; --k_n_less_2)
			{
				fit_stats.fit_coeffs[k_n_less_2] = fit_stats.fit_coeffs[k_n_less_2] * fit_stats.fit_coeffs[k_n_less_2+1] 
				   + p_scratch[k_n_less_2];
			}
		} // FitCubicSpline

		/// <summary>
		/// Fit a line with a zero y-intercept to the data points, to do
		/// this, find the average slope
		/// </summary>
		/// <param name="fit_stats">the computed fit parameters</param>
		public void FitAvSlope(CurveStats fit_stats)
		{
			// Each counted point adds y/x as its own slope, and weights are not used. Points (1,
			// 2), (2, 6) and (3, 0) give (2 + 3)/2 = 2.5.
			double av_grad = 0.0;
			int count=0;

			for (int i=0; i<num_points; ++i)
			{
				// do not add points at zero to the average gradient, they will
				// lower it
				if (!CDSMaths.Equal(data[i].y, 0.0))
				{
					double grad = CDSMaths.Div(data[i].y, data[i].x);
					av_grad += grad;
					count ++;
				}
			}

			// Reached when there are no points or when every y is zero.
			if (count == 0)
			{
				throw new CDSCurveFittingException(Properties.Resources.CF_InsufficientPointsAvSlope);
			}

			// average the gradient
			av_grad /= count;

			// allocate the params
			fit_stats.Init(2);

			// The fit is y = av_grad * x. r squared and standard error are set to zero, not
			// computed, while astm_std_err and coeff_err keep what they held.
			fit_stats.fit_coeffs[0] = 0.0;
			fit_stats.fit_coeffs[1] = av_grad;
			fit_stats.coeff_of_det = 0.0;
			fit_stats.std_err = 0.0;
		} // FitAvSlope

	#endregion
	} // CurveData

	/// <summary>
	/// A comparison class for the Array::Sort function, this will compare two 
	/// objects as if they're DataPairs
	/// </summary>
	[Serializable()]
	internal class CompareClass : IComparer
	{
		/// <summary>
		/// Compare two data pairs to work out which one is greater
		/// </summary>
		/// <param name="x">the first data pair</param>
		/// <param name="y">the second data pair</param>
		/// <returns>a negative value if x should precede y when sorted, a positive
		/// value if y should come before x, otherwise 0</returns>
		/// <remarks>This function will help when using a sort function on the data pairs</remarks>
		public int Compare(Object x, Object y)
		{
			// Unboxing throws InvalidCastException for anything that is not a DataPair.
			DataPair elem1=(DataPair) x;   
			DataPair elem2 = (DataPair) y;
   
			return DataPair.CompareDataPairs(elem1, elem2); 
		} 
	}
} // namespace
