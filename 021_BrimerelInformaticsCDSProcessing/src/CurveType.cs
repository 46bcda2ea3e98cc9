using System;
using System.Linq;
using Brimerel.Informatics.CDS.Processing.CDSMathsUtilities;

namespace Brimerel.Informatics.CDS.Processing.CDSCurveFittingUtilities
{
	/// <summary>
	/// The curveType class.
	/// </summary>
	[Serializable]
	class CurveType
	{
		/// <summary>
		/// The maximum polynomial.
		/// </summary>
		public const int MAX_POLY    =   6;
		/// <summary>
		/// The minimum spline.
		/// </summary>
		public const int SPLINE_MIN  =   4;
		/// <summary>
		/// The maximum curve.
		/// </summary>
		public const int MAX_CURVE   =   9;
		/// <summary>
		/// The maximum number of iterations when searching for an X value.
		/// </summary>
		public const int MAX_ITER_X  = 100;
		/// <summary>
		/// The tolerance used when searching for an X value.
		/// </summary>
		public const double X_TOLERANCE = 1e-10;
 
		#region Properties

		CurveFitType	m_type;
		bool			m_force_zero;
		bool			m_use_reps;
		Weighting		m_weighting;
		string			m_wt_formula;
		Transformation	m_x_transf;
		string			m_x_formula;
		Transformation	m_y_transf;
		string			m_y_formula;
		OverFitActions	m_overfit_action;
		Extrapolation	m_lo_extrap;
		Extrapolation	m_hi_extrap;
		double			m_lo_lim;
		double			m_hi_lim;
		CurveData		m_data_to_fit;
		CurveData		m_data_from_fit;
		CurveData		m_replicates;
		CurveStats		m_fit_stats;

		/// <summary>
		/// Gets or sets the type.
		/// </summary>
		public CurveFitType type { get => m_type; set => m_type = value; }

		/// <summary>
		/// Gets or sets a value indicating whether to force zero.
		/// </summary>
		public bool force_zero { get => m_force_zero; set => m_force_zero = value; }

		/// <summary>
		/// Gets or sets a value indicating whether to use reps.
		/// </summary>
		public bool use_reps { get => m_use_reps; set => m_use_reps = value; }

		/// <summary>
		/// Gets or sets the weighting.
		/// </summary>
		public Weighting weighting { get => m_weighting; set => m_weighting = value; }

		/// <summary>
		/// Gets or sets the wt formula.
		/// </summary>
		public string wt_formula { get => m_wt_formula; set => m_wt_formula = value; }

		/// <summary>
		/// Gets or sets the x transf.
		/// </summary>
		public Transformation x_transf { get => m_x_transf; set => m_x_transf = value; }

		/// <summary>
		/// Gets or sets the x formula.
		/// </summary>
		public string x_formula { get => m_x_formula; set => m_x_formula = value; }

		/// <summary>
		/// Gets or sets the y transf.
		/// </summary>
		public Transformation y_transf { get => m_y_transf; set => m_y_transf = value; }

		/// <summary>
		/// Gets or sets the y formula.
		/// </summary>
		public string y_formula { get => m_y_formula; set => m_y_formula = value; }

		/// <summary>
		/// Gets or sets the overfit action.
		/// </summary>
		public OverFitActions overfit_action { get => m_overfit_action; set => m_overfit_action = value; }

		/// <summary>
		/// Gets or sets the lo extrap.
		/// </summary>
		public Extrapolation lo_extrap { get => m_lo_extrap; set => m_lo_extrap = value; }

		/// <summary>
		/// Gets or sets the hi extrap.
		/// </summary>
		public Extrapolation hi_extrap { get => m_hi_extrap; set => m_hi_extrap = value; }

		/// <summary>
		/// Gets or sets the lo lim.
		/// </summary>
		public double lo_lim { get => m_lo_lim; set => m_lo_lim = value; }

		/// <summary>
		/// Gets or sets the hi lim.
		/// </summary>
		public double hi_lim { get => m_hi_lim; set => m_hi_lim = value; }

		/// <summary>
		/// Gets or sets the data to fit.
		/// </summary>
		public CurveData data_to_fit { get => m_data_to_fit; set => m_data_to_fit = value; }

		/// <summary>
		/// Gets or sets the data from fit.
		/// </summary>
		public CurveData data_from_fit { get => m_data_from_fit; set => m_data_from_fit = value; }

		/// <summary>
		/// Gets or sets the replicates.
		/// </summary>
		public CurveData replicates { get => m_replicates; set => m_replicates = value; }

		/// <summary>
		/// Gets or sets the fit stats.
		/// </summary>
		public CurveStats fit_stats { get => m_fit_stats; set => m_fit_stats = value; }

		#endregion Properties

		#region Methods

		/// <summary>
		/// Initializes a new instance of the <see cref="CurveType"/> class.
		/// </summary>
		public CurveType()
		{
			type					= CurveFitType.LINEAR;
			force_zero				= false;
			use_reps				= false;
			weighting				= new Weighting( WeightFormula.NO_WT );
			wt_formula				= "";
			x_transf				= new Transformation();
			x_formula				= "";
			y_transf				= new Transformation();
			y_formula				= "";
			overfit_action			= OverFitActions.OVER_ADJUST;
			// With CURVE_EXTRAP and zero limits, GetXMin and GetXMax equal the data ends, so
			// inverse lookups stay inside the data while FindPolyY still evaluates beyond.
			lo_extrap				= Extrapolation.CURVE_EXTRAP;
			hi_extrap				= Extrapolation.CURVE_EXTRAP;
			lo_lim					= 0.0;
			hi_lim					= 0.0;
		}

		/// <summary>
		/// A static function to create an instance of CurveType.
		/// </summary>
		/// <param name="data_to_fit">The replicates passed in the CurveData variable.</param>
		/// <returns></returns>
		public static CurveType	Create( CurveData data_to_fit )
		{
			CurveType	l_curve_type;

			l_curve_type = new CurveType();
			l_curve_type.m_data_to_fit = data_to_fit;
			l_curve_type.m_data_from_fit = new CurveData( data_to_fit.num_points );
			l_curve_type.m_replicates = new CurveData( data_to_fit.num_points );
			l_curve_type.m_fit_stats = new CurveStats();
			return l_curve_type;
		}

		/// <summary>
		/// The main curve fitting function. 
		/// </summary>
		public void FitCurve( )
		{
			// This first check runs on the raw points and is the only one whose exception is
			// swallowed, leaving fit_stats as it was. It can also change type and force_zero, and
			// those changes persist into later fits.
			try
			{
				CheckMinDataPoints(m_data_to_fit);
			}
			catch (CDSCurveFittingException)
			{
				// Not sufficient data - so nothing to do.
				return;
			}
			// data_from_fit is rebuilt from data_to_fit on every call, so an origin or sorting
			// from an earlier fit does not accumulate.
			TransformCurveData( ref m_data_to_fit, ref m_data_from_fit );
			// Weights are computed on transformed values and before the origin is appended; the
			// origin gets a fixed weight of 1.
			weighting.CalcCurveWeights( data_from_fit );
			if( force_zero )
			{
				// The origin is written into the slot after the last point, so the buffer must
				// hold one point more than the input count.
				data_from_fit.data[ data_from_fit.num_points ].x = 0.0;
				data_from_fit.data[ data_from_fit.num_points ].y = 0.0;
				data_from_fit.data[ data_from_fit.num_points ].weight = 1.0;
				++data_from_fit.num_points;
			}
			// Sorting must come before GetReplicateInfo, which merges only neighbouring equal x
			// values.
			data_from_fit.Sort();
			GetReplicateInfo( ref m_data_from_fit, ref m_replicates );
			// Unlike the first check, a failure here reaches the caller, for example when every
			// point lies at x = 0.
			CheckMinDataPoints( replicates );
			// This may lower the type, switch on use_reps or add the origin, so the branch below
			// reads the updated settings.
			CheckCurveAvailable( replicates, m_data_from_fit );
			if( type == CurveFitType.STEPPED)            // == stepped curve
			{
				// A stepped curve passes through every level, so it is reported as a perfect fit
				// with no coefficients.
				fit_stats.coeff_of_det = 1.0;
				fit_stats.std_err = 0;
				fit_stats.num_coeffs = 0;
			}
			else if( type == CurveFitType.SPLINE)            // == cubic spline
			{
				// The spline is always fitted on the replicate levels, whatever use_reps says. Its
				// fit_coeffs are per-level terms that FindSplineY reads by level index.
				replicates.FitCubicSpline( ref m_fit_stats );
				fit_stats.coeff_of_det = 1.0;
				fit_stats.std_err = 0.0;
			}
			else if( type == CurveFitType.AV_SLOPE)		   //  == average slope
			{
				data_from_fit.FitAvSlope( fit_stats);
			}
			else if( use_reps )
			{
				FitPolynomial( replicates );
			}
			else
			{
				FitPolynomial(data_from_fit);
			}
		}

		/// <summary>
		/// Fits the polynomial.
		/// </summary>
		/// <param name="l_data_from_fit">The replicates passed in the CurveData variable.</param>
		public void FitPolynomial(CurveData l_data_from_fit)
		{
			// The integer value of the fit type is used as the polynomial degree, so a degree-n
			// fit has n + 1 coefficients.
			var nummat = ( int )( type + 1 );
			var beta = new double[nummat]; 
			var covar = new double[nummat, nummat];
			SetUpCurveMatrices( beta, covar, l_data_from_fit );
			// GaussJordan solves only the top-left block. With force_zero there is one unknown
			// fewer, because the constant term is fixed at zero.
			if( force_zero )
			{
				nummat = ( int )( type );
			}
			else
			{
				nummat = ( int )( type + 1 );
			}
			Brimerel.Informatics.CDS.Processing.CDSMathsUtilities.CDSMaths.GaussJordan( ref covar, ref beta, nummat );
			CalcPolyStats(beta, l_data_from_fit);
		}

		/// <summary>
		/// A function to check the minimum data points in a supplied CurveData object.
		/// </summary>
		/// <param name="l_data_to_fit">The replicates passed in the CurveData variable.</param>
		public void CheckMinDataPoints( CurveData l_data_to_fit )
		{
			if( l_data_to_fit.num_points < 1  )
			{// no data points - so no point in fitting a curve - throw an exception
				throw new CDSCurveFittingException(Properties.Resources.CF_NoDataPoint);
			}
			// A single point at x = 0 gives no slope even through the origin. Otherwise, unless
			// PROHIBITIVE, the type becomes LINEAR and force_zero is set, so the line runs through
			// the origin and that point.
			if( l_data_to_fit.num_points == 1 )
			{
				if( Brimerel.Informatics.CDS.Processing.CDSMathsUtilities.CDSMaths.Equal( l_data_to_fit.data[0].x, 0.0 ) )
				{
					throw new CDSCurveFittingException(Properties.Resources.CF_InsufficientPointsCurve);
				}
				if( type != CurveFitType.LINEAR && type != CurveFitType.STEPPED && type != CurveFitType.AV_SLOPE )
				{
					if(overfit_action == OverFitActions.OVER_FAIL)
					{
						throw new CDSCurveFittingException(Properties.Resources.CF_InsufficientPointsCurveOverfit);
					}
					type = CurveFitType.LINEAR;
				}
				if( !force_zero )
				{
					if(overfit_action == OverFitActions.OVER_FAIL)
					{
						throw new CDSCurveFittingException(Properties.Resources.CF_InsufficientPointsCurveOverfit);
					}
					force_zero = true;
				}
			}
		}

		/// <summary>
		/// A function to transform data.
		/// </summary>
		/// <param name="l_data_to_fit">The replicates passed in the CurveData variable.</param>
		/// <param name="transformed_data">The transformed_data passed in the CurveData variable.</param>
		public void TransformCurveData( ref CurveData l_data_to_fit, ref CurveData transformed_data)
		{
			int number_points = l_data_to_fit.num_points;
			for( int p = 0; p < number_points; ++p )
			{
				transformed_data.data[p].x = x_transf.CurveTransfForw( l_data_to_fit.data[p].x );
				transformed_data.data[p].y = y_transf.CurveTransfForw( l_data_to_fit.data[p].y );
				transformed_data.data[p].weight = l_data_to_fit.data[p].weight;
			}
			// Resets the count to the input count, dropping any origin appended by an earlier fit.
			transformed_data.num_points = l_data_to_fit.num_points;
		}

		/// <summary>
		/// Gets the replicate info.
		/// </summary>
		/// <param name="l_data_from_fit">The replicates passed in the CurveData variable.</param>
		/// <param name="l_replicates">The replicates passed in the CurveData variable.</param>
		public void GetReplicateInfo( ref CurveData l_data_from_fit, ref CurveData l_replicates) 
		{
			// Averages each run of equal x into one level whose weight is the run's point count,
			// replacing the input weights. It needs at least one point and data sorted by x.
			// Example: x = 1, 1, 1, 2, 2 gives levels (1, mean y, 3) and (2, mean y, 2).
			int curr_val = 0;
			int curr_rep = 0;
			int number_points = l_data_from_fit.num_points;
			do
			{
				double total_x = 0;
				double total_y = 0;
				int num_reps = 0;
				do
				{
					total_x += l_data_from_fit.data[curr_val].x;
					total_y += l_data_from_fit.data[curr_val].y;
					++num_reps;
					++curr_val;
				}
				while((curr_val < number_points) && Brimerel.Informatics.CDS.Processing.CDSMathsUtilities.CDSMaths.Equal(l_data_from_fit.data[curr_val - 1].x, l_data_from_fit.data[curr_val].x ));
				l_replicates.data[ curr_rep ].x = total_x / num_reps;
				l_replicates.data[ curr_rep ].y = total_y / num_reps;
				l_replicates.data[ curr_rep ].weight = ( double )( num_reps );
				++curr_rep;
			}while( curr_val < number_points );
			l_replicates.num_points = curr_rep;
		}

		/// <summary>
		/// Checks the curve available.
		/// </summary>
		/// <param name="l_replicates">The replicates passed in the CurveData variable.</param>
		/// <param name="l_data_from_fit">The replicates passed in the CurveData variable.</param>
		public void CheckCurveAvailable( CurveData l_replicates, CurveData l_data_from_fit)
		{
			// num_levels counts distinct x values after averaging.
			var num_levels = ( int )( l_replicates.num_points );
			if( type == CurveFitType.STEPPED)         // == stepped curve
			{
				CheckSteppedCurveAvailable( l_data_from_fit, num_levels );
			}
			else if( type == CurveFitType.SPLINE )       // == cubic spline
			{
				CheckCubicSplineCurveAvailable( l_data_from_fit, num_levels );
			}
			else if( type >= CurveFitType.LINEAR && type <= CurveFitType.SEXIC )
			{
				CheckPolynomialCurveAvailable( l_data_from_fit, num_levels );
			}
			else if( type == CurveFitType.AV_SLOPE )
			{
				//No check needed for average slope is ok
			}
			else
			{
				throw new CDSCurveFittingException(Properties.Resources.CF_UnknownCurveType);
			}
		}

		/// <summary>
		/// A function to check a polynomial fit is available.
		/// </summary>
		/// <param name="l_data_from_fit">The replicates passed in the CurveData variable.</param>
		/// <param name="num_levels">The num_levels passed in the CurveData variable.</param>
		private void CheckPolynomialCurveAvailable( CurveData l_data_from_fit, int num_levels )
		{
			// A degree-n polynomial needs at least n + 1 distinct x levels. An origin appended for
			// force_zero before averaging counts as one of those levels.
			if( ( int )type >= num_levels)
			{
				if(overfit_action == OverFitActions.OVER_FAIL)
				{
					throw new CDSCurveFittingException(Properties.Resources.CF_InsufficientPointsSelectedCurve);
				}
				// OVER_NONE keeps the requested degree even when overfitted. Other non-prohibitive
				// actions lower the degree to levels - 1, so POLY_3 on 3 levels becomes POLY_2.
				if(overfit_action != OverFitActions.OVER_NONE)
				{
					type = ( CurveFitType )( CurveFitType.LINEAR + num_levels - 2 );
					// With one level the degree works out to 0. A line through the origin is used
					// instead, and the origin is added as a second point.
					if( ( int )type < 1 )
					{
						type = CurveFitType.LINEAR;
						force_zero = true;
						l_data_from_fit.data[ l_data_from_fit.num_points ].x = 0.0;
						l_data_from_fit.data[ l_data_from_fit.num_points ].y = 0.0;
						l_data_from_fit.data[ l_data_from_fit.num_points ].weight = 1.0;
						l_data_from_fit.num_points++;
						l_data_from_fit.Sort();
					}
				}
			}
		}

		/// <summary>
		/// A function to check a cubic spline curve is available.
		/// </summary>
		/// <param name="l_data_from_fit">The replicates passed in the CurveData variable.</param>
		/// <param name="num_levels">The num_levels passed in the CurveData variable.</param>
		private void CheckCubicSplineCurveAvailable( CurveData l_data_from_fit, int num_levels )
		{
			// A spline needs at least SPLINE_MIN distinct x levels. Below that the type drops to a
			// polynomial of degree levels - 1 (3 levels give POLY_2), and this happens even under
			// OVER_NONE.
			if( num_levels < (int)SPLINE_MIN )
			{
				if(overfit_action == OverFitActions.OVER_FAIL)
				{
					throw new CDSCurveFittingException(Properties.Resources.CF_InsufficientPointsSplineCurve);
				}
				type = ( CurveFitType )( CurveFitType.LINEAR + num_levels - 2 );
				return;
			}
			// Repeated x values would give zero-width spline intervals, which FindSplineY rejects,
			// so averaging is switched on when there are fewer levels than points.
			if( !use_reps )
			{
				if( num_levels != l_data_from_fit.num_points )
				{
					if(overfit_action == OverFitActions.OVER_FAIL)
					{
						throw new CDSCurveFittingException(Properties.Resources.CF_UseReplicatesSpline);
					}
					use_reps = true;
				}
			}
		}

		/// <summary>
		/// A function to check a stepped curve is available.
		/// </summary>
		/// <param name="l_data_from_fit">The replicates passed in the CurveData variable.</param>
		/// <param name="num_levels">The num_levels passed in the CurveData variable.</param>
		private void CheckSteppedCurveAvailable( CurveData l_data_from_fit, int num_levels )
		{
			if(( use_reps == false ) && ( num_levels != l_data_from_fit.num_points ) )
			{
				if(overfit_action == OverFitActions.OVER_FAIL)
				{
					throw new CDSCurveFittingException(Properties.Resources.CF_UseReplicatesStepped);
				}
				use_reps = true;
			}
			// One level cannot form a step, so the origin is added as a second point and the curve
			// is forced through it.
			if( num_levels < 2 )
			{
				if(overfit_action == OverFitActions.OVER_FAIL)
				{
					throw new CDSCurveFittingException(Properties.Resources.CF_InsufficientPointsSteppedCurve);
				}
				force_zero = true;
				l_data_from_fit.data[ l_data_from_fit.num_points ].x = 0.0;
				l_data_from_fit.data[ l_data_from_fit.num_points ].y = 0.0;
				l_data_from_fit.data[ l_data_from_fit.num_points ].weight = 1.0;
				++l_data_from_fit.num_points;
				l_data_from_fit.Sort();
			}
		}

		/// <summary>
		/// A function to setup curve matrices.
		/// </summary>
		/// <param name="beta">The beta passed in the double variable.</param>
		/// <param name="covar">The covar passed in the double variable.</param>
		/// <param name="l_data_from_fit">The replicates passed in the CurveData variable.</param>
		public void SetUpCurveMatrices( double[] beta, double[,] covar, CurveData l_data_from_fit)
		{
			// Builds the weighted least-squares normal equations: covar[j,k] is the sum of w^2 *
			// x^(j+k), and beta[j] is the sum of w^2 * x^j * y. With force_zero the powers run
			// from 1 to the degree, so the constant term drops out and the matrix is one size
			// smaller.
			int k, j, p;
			var matsize = 0;
			double weight_2;
			double x_temp;
			double sum_x;
			double sum_wtd_x;
			if(force_zero)
			{
				matsize = ( int )( type );
			}
			else
			{
				matsize = ( int )( type + 1 );
			}
			j = 0;
			while(j < matsize)
			{
				k = 0;
				while(k < matsize)
				{
					covar[ j, k ] = 0.0;
					++k;
				}
				beta[ j ] = 0.0;
				++j;
			}
			for( p = 0; p < l_data_from_fit.num_points; ++p )
			{
				// Each point counts with its weight squared. When replicates are fitted, a level
				// averaged from 3 points has weight 3 and counts 9 times as much as a single
				// point.
				weight_2 = Brimerel.Informatics.CDS.Processing.CDSMathsUtilities.CDSMaths.Sqr( l_data_from_fit.data[ p ].weight );
				j = 0;
				while(j < matsize)
				{
					int l;
					if( force_zero )
					{
						l = j + 1;
					}
					else
					{
						l = j;
					}
					sum_x = Brimerel.Informatics.CDS.Processing.CDSMathsUtilities.CDSMaths.IntPow( l_data_from_fit.data[ p ].x, l );
					sum_wtd_x = sum_x * weight_2;
					k = 0;
					while(k < matsize)
					{
						if( force_zero )
						{
							l = k + 1;
						}
						else
						{
							l = k;
						}
						x_temp = Brimerel.Informatics.CDS.Processing.CDSMathsUtilities.CDSMaths.IntPow( l_data_from_fit.data[ p ].x, l );
						covar[ j, k ] = covar[ j, k ] + x_temp * sum_wtd_x;
						++k;
					}
					beta[ j ] = beta[ j ] + l_data_from_fit.data[ p ].y * sum_wtd_x;
					++j;
				}
			}
			// The loops above already fill every cell; this copies the lower triangle over the
			// upper so the matrix is exactly symmetric.
			j = 1;
			while(j < matsize)
			{
				k = 0;
				while(k < j)
				{
					covar[ k, j ] = covar[ j, k ];
					++k;
				}
				++j;
			}				
		}
		
		/// <summary>
		/// A function to calculate polynomial stats.
		/// </summary>
		/// <param name="beta">The beta passed in the double variable.</param>
		/// <param name="l_data_from_fit">The replicates passed in the CurveData variable.</param>
		public void CalcPolyStats( double[] beta, CurveData l_data_from_fit )
		{
			int i, num_data;
			double mean_y, x_pow, poly_val, abs_res;
			double tot_var_sq, resid, resid_sq, max_resid, min_resid;
			m_fit_stats.Init( ( int )( type ) + 1 );
			// With force_zero the solved values fill coefficients 1 to the degree and the constant
			// stays 0; otherwise beta maps one to one.
			m_fit_stats.fit_coeffs[ 0 ] = 0.0;
			if( force_zero )
			{
				for( i = 1; i < (int)(type + 1) ; i++ )
				{
					m_fit_stats.fit_coeffs[ i ] = beta[ i - 1 ];
				}
			}
			else
			{
				for( i = 0; i < (int)(type + 1); i++ )
				{
					m_fit_stats.fit_coeffs[ i ] = beta[ i ];
				}
			}
			//mean y calculation
			mean_y = 0.0;
			// The mean and the residuals are unweighted, even when the fit itself was weighted.
			for( i = 0; i < l_data_from_fit.num_points; ++i )
			{
				mean_y += l_data_from_fit.data[ i ].y;
			}
			mean_y /= l_data_from_fit.num_points;
			//coefficient of determination
			tot_var_sq = 0.0;
			resid = 0.0;
			max_resid = double.MinValue;
			min_resid = double.MaxValue;

			for( i = 0; i < l_data_from_fit.num_points; ++i )
			{
				int j;
				poly_val = 0.0;
				for( j = 0; j <= ( int )type; ++j )
				{
					x_pow = Brimerel.Informatics.CDS.Processing.CDSMathsUtilities.CDSMaths.IntPow( l_data_from_fit.data[ i ].x, j );
					poly_val += m_fit_stats.fit_coeffs[ j ] * x_pow;
				}
				tot_var_sq += Brimerel.Informatics.CDS.Processing.CDSMathsUtilities.CDSMaths.Sqr( l_data_from_fit.data[ i ].y - mean_y );
				abs_res = l_data_from_fit.data[ i ].y - poly_val;  //this is the abs difference between y and y estimate
				resid_sq = Brimerel.Informatics.CDS.Processing.CDSMathsUtilities.CDSMaths.Sqr( abs_res );  //squared here
				resid += resid_sq;
				// The residual keeps its sign, so max_resid - min_resid is their spread; +0.3 and
				// -0.2 give 0.5.
				if(max_resid < abs_res)
				{
					max_resid = abs_res;
				}

				if(min_resid > abs_res)
				{
					min_resid = abs_res;
				}
			}
			// R^2 = (SStot - SSres) / SStot, so 10 and 2 give 0.8. Negative values are clamped to
			// 0, and all-equal y (SStot = 0) also reports 0.
			if( tot_var_sq > 0.0 )
			{
				m_fit_stats.coeff_of_det = ( tot_var_sq - resid ) / tot_var_sq;
				if( m_fit_stats.coeff_of_det < 0.0 )
				{
					m_fit_stats.coeff_of_det = 0.0;
				}
			}
			else
			{
				m_fit_stats.coeff_of_det = 0.0;
			}
			// Degrees of freedom are points minus degree minus 1, so 5 points on a line give 3. At
			// zero or below, both error figures are 0.
			num_data = l_data_from_fit.num_points - ( int )( type ) - 1;
			if( num_data > 0 )
			{
				m_fit_stats.std_err = Math.Sqrt( resid / num_data );
				m_fit_stats.astm_std_err = max_resid - min_resid;   // astm_std_err is desired y resid range
			}
			else
			{
				m_fit_stats.std_err = 0;
				m_fit_stats.astm_std_err = 0;   // astm_std_err is desired y resid range
			}
		}

		/// <summary>
		/// A function to find the Y value from a supplied X value.
		/// </summary>
		/// <param name="raw_x">The raw_x value.</param>
		/// <returns>
		/// The corresponding Y value.
		/// </returns>
		public double FindY( double raw_x )
		{
			// The curve lives in transformed space: x goes forward through x_transf and the result
			// comes back through y_transf.
			var temp_x = x_transf.CurveTransfForw( raw_x );
			var temp_y = FindCurveY( temp_x );
			return y_transf.CurveTransfBack( temp_y );
		}

		/// <summary>
		/// A function to find the Y value from a supplied X value.
		/// </summary>
		/// <param name="temp_x">The temp_x value.</param>
		/// <returns>
		/// The corresponding Y value.
		/// </returns>
		public double FindCurveY( double temp_x)
		{
			double yVal;

			if(type == CurveFitType.STEPPED)         // == stepped curve
			{
				yVal = FindSteppedY( temp_x );
			}
			else if(type == CurveFitType.SPLINE)       // == cubic spline
			{
				yVal = FindSplineY( temp_x );
			}
			else if(type >= CurveFitType.LINEAR && type <= CurveFitType.SEXIC)  // polynomial
			{
				yVal = FindPolyY( temp_x );
			}
			else if(type == CurveFitType.AV_SLOPE)		  // = average slope
			{
				// Same switch as in FindCurveX: evaluated as a line through the origin, with the
				// settings restored afterwards.
				CurveFitType saved_type = type;
				bool saved_force_zero = force_zero; 
				bool saved_use_reps = use_reps;
				type = CurveFitType.LINEAR;
				force_zero = true;
				use_reps = false;
				yVal = FindPolyY( temp_x );
				type = saved_type;
				force_zero = saved_force_zero;
				use_reps = saved_use_reps;
			}
			else
			{
				throw new CDSCurveFittingException(Properties.Resources.CF_UnknownCurveType);
			}
			return yVal;
		}

		/// <summary>
		/// A function to find the X value from a supplied Y value.
		/// </summary>
		/// <param name="raw_y">The raw_y value.</param>
		/// <returns>
		/// The corresponding X value.
		/// </returns>
		public double	FindX( double raw_y)
		{
			double raw_x;
			double tempY = y_transf.CurveTransfForw( raw_y );
			var tempX = FindCurveX( tempY );
			raw_x = x_transf.CurveTransfBack( tempX );
			return raw_x;
		}

		/// <summary>
		/// A function to find the X value from a supplied Y value.
		/// </summary>
		/// <param name="y_val">The y_val value.</param>
		/// <returns>
		/// The corresponding X value.
		/// </returns>
		public double FindCurveX( double y_val )
		{
			double temp_x;
			// Only a straight line is inverted in closed form; higher polynomials, stepped and
			// spline curves use the bracketed search.
			if(type == CurveFitType.LINEAR)
			{
				temp_x = FindLinearX( y_val );
			}
			else if(type == CurveFitType.AV_SLOPE)		 // == average slope
			{
				// Average slope is treated as a line through the origin using the fit_coeffs from
				// FitAvSlope, with the settings switched for the call and put back afterwards.
				CurveFitType saved_type = type;
				bool saved_force_zero = force_zero;
				bool saved_use_reps = use_reps;
				type = CurveFitType.LINEAR;
				force_zero = true;
				use_reps = false;
				temp_x = FindLinearX( y_val );
				type = saved_type;
				force_zero = saved_force_zero;
				use_reps = saved_use_reps;
			}
			else if( (type >= CurveFitType.QUADRATIC && type <= CurveFitType.SEXIC)
				|| type == CurveFitType.STEPPED || type == CurveFitType.SPLINE)
			{
				temp_x = FindGeneralX( y_val );
			}
			else
			{
				throw new CDSCurveFittingException(Properties.Resources.CF_UnknownCurveType);
			}
			return temp_x;
		}

		/// <summary>
		/// A function to find the general X value from a supplied Y value.
		/// </summary>
		/// <param name="y_val">The y_val value.</param>
		/// <returns>
		/// The corresponding X value.
		/// </returns>
		public double FindGeneralX( double y_val )
		{
			// This is Brent's root search on f(x) = FindCurveY(x) - y_val over [GetXMin(),
			// GetXMax()]. curr_x is the best estimate, low_x the previous estimate and
			// prevDeltaTemp the bracket end opposite curr_x; fmax, fmin and fc are f at those
			// three. currDelta is the last step and prevDelta the one before it.
			double prevDelta = 0;
			double currDelta = 0;
			double prevDeltaTemp = 0;
			// For spline and stepped curves FindCurveY throws outside the data unless LIN_EXTRAP
			// is set, so widened limits only take effect with that setting.
			double x_min = GetXMin();
			double x_max = GetXMax();
			double fmin = FindCurveY(x_min);
			fmin -= y_val;
			double fmax = FindCurveY(x_max);
			fmax -= y_val;
			// The two ends must give f of opposite sign, or zero, otherwise no crossing is
			// guaranteed. Where the curve crosses y_val more than once, only one crossing is
			// returned.
			if( fmin * fmax > 0.0 )
			{
				throw new CDSCurveFittingException(Properties.Resources.CF_DataDoesNotSpan);
			}
			var fc = fmax;
			var low_x = x_min;
			var curr_x = x_max;
			for( var curr_iter = 1; curr_iter <= MAX_ITER_X; ++curr_iter )
			{
				// When the new estimate and the far end share a sign, the bracket is rebuilt from
				// the previous estimate, and both step lengths reset to the full bracket width.
				if( fmax * fc > 0.0 )
				{
					//Rename prev_x = high_x, high_x = curr_x, curr_x = low_x
					prevDeltaTemp = low_x;
					fc = fmin;
					prevDelta = currDelta = curr_x - low_x;
				}
				// Swaps so that curr_x always holds the smaller |f|, with the bracket end holding
				// the worse value.
				if( Math.Abs( fc ) < Math.Abs( fmax ) )
				{
					low_x = curr_x;
					curr_x = prevDeltaTemp;
					prevDeltaTemp = low_x;
					fmin = fmax;
					fmax = fc;
					fc = fmin;
				}
				// Tolerance is relative plus absolute: 20 * PY_DOUBLE_DIFF * |x| plus half of
				// X_TOLERANCE, so near x = 0 it is 0.5e-10.
				var tolerance = ( 20.0 * Brimerel.Informatics.CDS.Processing.CDSMathsUtilities.CDSMaths.PY_DOUBLE_DIFF * Math.Abs( curr_x ) + 0.5 * X_TOLERANCE );
				// Half the distance to the far bracket end; a bisection step moves by this amount.
				var delta = ( 0.5 * ( prevDeltaTemp - curr_x ) );
				if( ( Math.Abs( delta ) <= tolerance ) || ( fmax == 0.0 ) )
				{
					return curr_x;
				}
				// Interpolation is tried only if the step before last was not below tolerance and
				// |f| shrank on the last step; otherwise it bisects.
				if( ( Math.Abs( prevDelta ) >= tolerance ) && ( Math.Abs( fmin ) > Math.Abs( fmax ) ) )
				{
					var ratio = ( fmax / fmin );
					double p;
					double q;
					// With only two distinct points a secant step is used; with three, inverse
					// quadratic interpolation.
					if(Brimerel.Informatics.CDS.Processing.CDSMathsUtilities.CDSMaths.Equal( low_x, prevDeltaTemp) )  // If there are only 2 data points
					{
						p = 2.0 * delta * ratio;
						q = 1.0 - ratio;
					}
					else
					{
						q = fmin / fc;
						var r = ( fmax / fc );
						p = ratio * ( 2.0 * delta * q * ( q - r ) - ( curr_x - low_x ) * ( r - 1.0 ) );
						q = ( q - 1.0 ) * ( r - 1.0 ) * ( ratio - 1.0 );
					}
					// The sign of p is moved onto q, so p can be taken as positive while p / q
					// keeps the right direction.
					if( p > 0.0 )
					{
						q = -q;
					}
					p = Math.Abs( p );
					double p_bound = 3.0 * delta * q - Math.Abs( tolerance * q );
					double tol_check = Math.Abs( prevDelta * q );
					// The interpolated step is accepted only if it stays under 3/4 of the way to
					// the far bracket end and is less than half the step before last. Otherwise it
					// falls back to bisection, so convergence is still guaranteed.
					if( 2.0 * p < ( p_bound < tol_check ? p_bound : tol_check ) )
					{
						prevDelta = currDelta;
						currDelta = p / q;
					}
					else
					{
						currDelta = delta;
						prevDelta = currDelta;
					}
				}
				else
				{
					currDelta = delta;
					prevDelta = currDelta;
				}
				low_x = curr_x;
				fmin = fmax;
				// A step smaller than tolerance is replaced by a tolerance-sized step toward the
				// far end, so each iteration still moves.
				if( Math.Abs( currDelta ) > tolerance )
				{
					curr_x = curr_x + currDelta;
				}
				else
				{
					curr_x += ( ( delta > 0.0 ) ? Math.Abs( tolerance ) : ( Math.Abs( tolerance ) * -1.0 ) );
				}
				fmax = FindCurveY( curr_x );
				fmax -= y_val;
			}
			// Reached only when MAX_ITER_X iterations pass without meeting the tolerance.
			throw new CDSCurveFittingException(Properties.Resources.CF_TooManyIterations);
		}

		/// <summary>
		/// A function to get the XMax
		/// </summary>
		/// <returns>
		/// XMax value
		/// </returns>
		private double GetXMax()
		{
			double XMax;
			if(hi_extrap == Extrapolation.NO_EXTRAP)
			{
				XMax = data_from_fit.data[data_from_fit.num_points - 1].x;
			}
			else    // (allow extrapolation)
			{
				// Widened by hi_lim percent of the data range, so x from 10 to 50 with hi_lim 20
				// gives 58. This applies to CURVE_EXTRAP and LIN_EXTRAP alike.
				XMax = data_from_fit.data[data_from_fit.num_points - 1].x + GetXRange() * hi_lim / 100.0;
			}
			return XMax;
		}

		/// <summary>
		/// A function to get the XMin
		/// </summary>
		/// <returns>
		/// XMin value
		/// </returns>
		private double GetXMin()
		{
			double XMin;
			if(lo_extrap == Extrapolation.NO_EXTRAP)
			{
				XMin = data_from_fit.data[0].x;
			}
			else  // (allow extrapolation)
			{
				// Lowered by lo_lim percent of the data range.
				XMin = data_from_fit.data[0].x - GetXRange() * lo_lim / 100.0;
			}
			return XMin;
		}

		/// <summary>
		/// A function to get the X range
		/// </summary>
		/// <returns>
		/// X range value
		/// </returns>
		private double GetXRange()
		{
			return data_from_fit.data[data_from_fit.num_points - 1].x - data_from_fit.data[0].x;
		}

		/// <summary>
		/// A function to find the spline Y value from a supplied X value.
		/// </summary>
		/// <param name="x_val">The x_val value.</param>
		/// <returns>
		/// The corresponding spline Y value.
		/// </returns>
		public double FindSplineY( double x_val )
		{
			double yVal;
			// Only LIN_EXTRAP gives a value outside the data; CURVE_EXTRAP throws just as
			// NO_EXTRAP does. The range is judged by the data_from_fit ends, while the lookup uses
			// replicates.
			if( x_val < data_from_fit.data[0].x )
			{
				if(lo_extrap == Extrapolation.NO_EXTRAP)
				{
					ThrowExtrapolationBelowDataRangeException();
				}
				else if(lo_extrap == Extrapolation.CURVE_EXTRAP)
				{
					ThrowExtrapolationBelowDataRangeException();
				}
				else if(lo_extrap == Extrapolation.LIN_EXTRAP)
				{
					return LoLinExtrapY(x_val);
				}
			}
			else if( x_val > data_from_fit.data[data_from_fit.num_points - 1].x )
			{
				if(hi_extrap == Extrapolation.NO_EXTRAP)
				{
					ThrowExtrapolationAboveDataRangeException();
				}
				else if(hi_extrap == Extrapolation.CURVE_EXTRAP)
				{
					ThrowExtrapolationAboveDataRangeException();
				}
				else if(hi_extrap == Extrapolation.LIN_EXTRAP)
				{
					return HiLinExtrapY(x_val);
				}
			}
			var low_pt = 0;
			var high_pt = replicates.num_points - 1;
			// Narrows [low_pt, high_pt] until the two are adjacent. The search starts from the
			// whole range, so an x at either end falls in the first or last interval.
			while( (high_pt - low_pt) > 1 )
			{
				var pt = (high_pt + low_pt) >> 1;  // This does rounding
				if(replicates.data[pt].x > x_val)
				{
					high_pt = pt;
				}
				else
				{
					low_pt = pt;
				}
			}
			var diff = replicates.data[high_pt].x - replicates.data[low_pt].x;
			if(Brimerel.Informatics.CDS.Processing.CDSMathsUtilities.CDSMaths.Equal(diff, 0.0 ) )
			{
				throw new CDSCurveFittingException(Properties.Resources.CF_DuplicateXValues);
			}
			// Cubic spline form: A = (x_high - x) / h and B = (x - x_low) / h weight the two y
			// values. Each fit_coeffs term is scaled by A^3 - A or B^3 - B, times h^2 / 6. At the
			// midpoint A = B = 0.5 and both factors are -0.375.
			var fract_low = (replicates.data[high_pt].x - x_val) / diff;
			var fract_high = (x_val - replicates.data[low_pt].x) / diff;
			var cube_part = (diff * diff);
			yVal = fract_low * replicates.data[low_pt].y + fract_high * replicates.data[high_pt].y +
						((fract_low * fract_low * fract_low  - fract_low) * fit_stats.fit_coeffs[low_pt] +
						(fract_high * fract_high * fract_high - fract_high) * fit_stats.fit_coeffs[high_pt])  *
						cube_part / 6.0;
			return yVal;
		}

		/// <summary>
		/// A function to throw an exception if extrapolation below data range.
		/// </summary>
		private static void ThrowExtrapolationBelowDataRangeException()
		{
			throw new CDSCurveFittingException(Properties.Resources.CF_ExtrapolationBelow);
		}

		/// <summary>
		/// A function to throw an exception if extrapolation above data range.
		/// </summary>
		private static void ThrowExtrapolationAboveDataRangeException()
		{
			throw new CDSCurveFittingException(Properties.Resources.CF_ExtrapolationAbove);
		}

		/// <summary>
		/// A function to find the polynomial Y value from a supplied X value.
		/// </summary>
		/// <param name="x_val">The x_val value.</param>
		/// <returns>
		/// The corresponding polynomial Y value.
		/// </returns>
		public double FindPolyY( double x_val )
		{
			double yVal;
			var num_coeffs = fit_stats.num_coeffs;
			// Under CURVE_EXTRAP the polynomial itself is evaluated beyond the data; only
			// NO_EXTRAP throws.
			if( x_val < data_from_fit.data[ 0 ].x )
			{
				if (lo_extrap == Extrapolation.NO_EXTRAP)
				{
					ThrowExtrapolationBelowDataRangeException();
				}
				else if(lo_extrap == Extrapolation.LIN_EXTRAP)
				{
					yVal = LoLinExtrapY( x_val );
					return yVal;
				}
			}
			else if( x_val > data_from_fit.data[ data_from_fit.num_points - 1 ].x )
			{
				if(hi_extrap == Extrapolation.NO_EXTRAP)
				{
					ThrowExtrapolationAboveDataRangeException();
				}
				else if(hi_extrap == Extrapolation.LIN_EXTRAP)
				{
					yVal = HiLinExtrapY( x_val );
					return yVal;
				}
			}
			yVal = 0.0;
			for( var i = 0; i < num_coeffs; ++i )
			{
				var x_pow = Brimerel.Informatics.CDS.Processing.CDSMathsUtilities.CDSMaths.IntPow( x_val, i );
				yVal += x_pow * fit_stats.fit_coeffs[i];
			}
			return yVal;
		}

		/// <summary>
		/// A function to find the stepped Y value from a supplied X value.
		/// </summary>
		/// <param name="x_val">The x_val value.</param>
		/// <returns>
		/// The corresponding stepped Y value.
		/// </returns>
		public double FindSteppedY( double x_val )
		{
			if( x_val < data_from_fit.data[ 0 ].x )
			{
				if(lo_extrap == Extrapolation.NO_EXTRAP)
				{
					ThrowExtrapolationBelowDataRangeException();
				}
				else if(lo_extrap == Extrapolation.CURVE_EXTRAP)
				{
					ThrowExtrapolationBelowDataRangeException();
				}
				else if(lo_extrap == Extrapolation.LIN_EXTRAP)
				{
					return LoLinExtrapY(x_val);
				}
			}
			else if( x_val > data_from_fit.data[ data_from_fit.num_points - 1 ].x )
			{
				if(hi_extrap == Extrapolation.NO_EXTRAP)
				{
					ThrowExtrapolationAboveDataRangeException();
				}
				else if(hi_extrap == Extrapolation.CURVE_EXTRAP)
				{
					ThrowExtrapolationAboveDataRangeException();
				}
				else if(hi_extrap == Extrapolation.LIN_EXTRAP)
				{
					return HiLinExtrapY(x_val);
				}
			}
			var low_pt = 0;
			var high_pt =  ( replicates.num_points - 1 );
			while((high_pt - low_pt) > 1)
			{
				var pt = (high_pt + low_pt) >> 1;  // This does rounding
				if(replicates.data[pt].x > x_val)
				{
					high_pt = pt;
				}
				else
				{
					low_pt = pt;
				}
			}
			if( Brimerel.Informatics.CDS.Processing.CDSMathsUtilities.CDSMaths.Equal( (replicates.data[ high_pt ].x - replicates.data[ low_pt ].x), 0.0 ) )
			{
				throw new CDSCurveFittingException(Properties.Resources.CF_DuplicateXValues);
			}
			// Straight-line interpolation between the bracketing levels; for example, levels (1,
			// 10) and (3, 30) give 20 at x = 2.
			return replicates.data[ low_pt ].y + ((x_val - replicates.data[ low_pt ].x) * (replicates.data[ high_pt ].y - replicates.data[ low_pt ].y)) /
									(replicates.data[ high_pt ].x - replicates.data[ low_pt ].x);
		}

		/// <summary>
		/// A function to find lower extrapolation.
		/// </summary>
		/// <param name="x_val">The x_val value.</param>
		/// <returns>
		/// The corresponding extrapolation value.
		/// </returns>
		public double LoLinExtrapY( double x_val )
		{
			double yVal;
			double x_min = data_from_fit.data[ 0 ].x;
			var x_max = data_from_fit.data[ data_from_fit.num_points - 1 ].x;
			// The second point lies 1% of the data range above the lowest x, so x from 0 to 100
			// gives 1. Both points are inside the data, so FindCurveY does not extrapolate again.
			var x_max_95 = ( x_min + ( x_max - x_min ) / 100.0 );
			// A zero-width data range cannot define a slope.
			if( Brimerel.Informatics.CDS.Processing.CDSMathsUtilities.CDSMaths.Equal( x_min, x_max_95 ) )
			{
				throw new CDSCurveFittingException(Properties.Resources.CF_ExtrapolationEqual);
			}
			double y1 = FindCurveY( x_min );
			double y2 = FindCurveY( x_max_95 );
			yVal = y1 + ( x_val - x_min ) * ( y2 - y1 ) / ( x_max_95 - x_min );
			return yVal;
		}

		/// <summary>
		///  A function to find higher extrapolation.
		/// </summary>
		/// <param name="x_val">The x_val value.</param>
		/// <returns>
		/// The corresponding extrapolation value.
		/// </returns>
		public double HiLinExtrapY( double x_val )
		{
			double yVal;
			double x_min = data_from_fit.data[ 0 ].x;
			var x_max    = data_from_fit.data[ data_from_fit.num_points - 1 ].x;
			// Mirror of the low side: the slope is taken over the last 1% of the range, here 99 to
			// 100.
			var x_min_95 = x_max - ( x_max - x_min ) / 100.0;
			if( Brimerel.Informatics.CDS.Processing.CDSMathsUtilities.CDSMaths.Equal( x_max, x_min_95) )
			{
				throw new CDSCurveFittingException(Properties.Resources.CF_ExtrapolationEqual);
			}
			var y1 = FindCurveY( x_max );
			var y2 = FindCurveY( x_min_95 );
			yVal = y1 + ( x_val - x_max ) * ( y1 - y2 ) / ( x_max - x_min_95 );
			return yVal;
		}

		/// <summary>
		/// A function to find the linear X value from a supplied Y value.
		/// </summary>
		/// <param name="y_val">The y_val value.</param>
		/// <returns>
		/// The linear X value.
		/// </returns>
		public double FindLinearX( double y_val )
		{
			CheckLinearCurveValid();

			// x = (y - c0) / c1, so c0 = 2, c1 = 4 and y = 10 give 2. Results outside GetXMin and
			// GetXMax throw.
			var x_val = GetLinearX(y_val);

			CheckResultBelowExtrapolation(x_val);

			CheckResultAboveExtrapolation(x_val);

			return x_val;
		}

		/// <summary>
		/// A function to check result above extrapolation.
		/// </summary>
		/// <param name="result">The result passed as double variable.</param>
		private void CheckResultAboveExtrapolation(double result)
		{
			if (result > GetXMax())
			{
				ThrowExtrapolationAboveDataRangeException();
			}
		}

		/// <summary>
		/// A function to check result below extrapolation.
		/// </summary>
		/// <param name="result">The result passed as double variable.</param>
		private void CheckResultBelowExtrapolation(double result)
		{
			if (result < GetXMin())
			{
				ThrowExtrapolationBelowDataRangeException();
			}
		}

		/// <summary>
		/// A function to check the linear curve valid.
		/// </summary>
		private void CheckLinearCurveValid()
		{
			// A zero slope gives no single x for a y.
			if (fit_stats == null || Brimerel.Informatics.CDS.Processing.CDSMathsUtilities.CDSMaths.Equal(fit_stats.fit_coeffs[1], 0.0 ) )
			{
				throw new CDSCurveFittingException(Properties.Resources.CF_NoUniqueX);
			}
		}

		/// <summary>
		/// A function to check the linear X value.
		/// </summary>
		/// <param name="y_val">The y_val value.</param>
		/// <returns>
		/// The linear X value.
		/// </returns>
		private double GetLinearX(double y_val)
		{
			return (y_val - fit_stats.fit_coeffs[0]) / 
				fit_stats.fit_coeffs[1];
		}

		/// <summary>
		/// A function to do the necessary scaling.
		/// </summary>
		/// <param name="axis">The axis passed via the AxesToScale enum.</param>
		/// <param name="data_in">The data_in passed in the CurveData variable.</param>
		/// <param name="data_out">The data_out passed  in the CurveData variable.</param>
		/// <exception cref="CDSCurveFittingException">Values are not valid.</exception>
		public void Rescale( AxesToScale axis, ref CurveData data_in, ref CurveData data_out)
		{
			// Refits on every call, so changes the checks made to type or flags carry over. If a
			// point is out of range, the throw leaves earlier points already written.
			FitCurve();
			switch( axis )
			{
				case AxesToScale.LB_X_AXIS:
					for( var i = 0; i < data_in.num_points; ++i )
					{
						data_out.data[ i ].x = FindY( data_in.data[ i ].x );
						data_out.data[ i ].y = data_in.data[ i ].y;
						data_out.data[ i ].weight = 1.0;
					}
					break;
				case AxesToScale.LB_Y_AXIS:
					for( var i = 0; i < data_in.num_points; ++i )
					{
						data_out.data[ i ].x = data_in.data[ i ].x;
						data_out.data[ i ].y = FindY( data_in.data[ i ].y );
						data_out.data[ i ].weight = 1.0;
					}
					break;
				case AxesToScale.LB_NONE:
				default :
					throw new CDSCurveFittingException(Properties.Resources.CF_InvalidAxes);
			}
		}

		#endregion Methods	
	};  // curveType class 
}
