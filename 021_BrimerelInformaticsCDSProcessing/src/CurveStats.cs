using System;
using Brimerel.Informatics.CDS.Processing.CDSMathsUtilities;

namespace Brimerel.Informatics.CDS.Processing.CDSCurveFittingUtilities
{
#region CurveStats

	/// <summary>
	/// A class to hold the statistics of a fitted curve
	/// </summary>
	[Serializable()]
	internal class CurveStats
	{
	#region members

		private double m_coeff_of_det; // the coefficient of determination (r squared)
		private double m_std_err; // the standard error of the fit
		private double m_astm_std_err; // the ASTM standard error of the fit
		private int m_num_coeffs; // the number of fit coefficients
		private double[] m_fit_coeffs; // the actual coefficients of the equation
									  // index zero is the lowest order x^0 term
		private double[] m_coeff_err; // the error in the coefficient, ie ( +- c )
									  // index zero is the lowest order x^0 term

	#endregion

	#region properties

		/// <summary>
		/// Property to get and set the coefficient of determination (r^2)
		/// </summary>
		public double coeff_of_det { get { return m_coeff_of_det; } set { m_coeff_of_det = value; } }
		/// <summary>
		/// Property to get and set the standard error of the fit
		/// </summary>
		public double std_err { get { return m_std_err; } set { m_std_err = value; } }
		/// <summary>
		/// Property to get and set the ASTM standard error of the fit
		/// </summary>
		public double astm_std_err { get { return m_astm_std_err; } set { m_astm_std_err = value; } }
		/// <summary>
		/// Property to get and set the number of fit coefficients
		/// </summary>
		public int num_coeffs { get { return m_num_coeffs; } set { m_num_coeffs = value; } }
		/// <summary>
		/// Property to get and set the fit coefficients. Index zero is the lowest value
		/// where coefficient[0]x^0 + coeff[1]x + coeff[2]x^2...
		/// </summary>
		public double[] fit_coeffs { get { return m_fit_coeffs; } set { m_fit_coeffs = value; } }
		/// <summary>
		/// Property to get and set the errors of the fit coefficients. Index zero is the lowest value
		/// where coefficient[0]x^0 + coeff[1]x + coeff[2]x^2...
		/// </summary>
		public double[] coeff_err { get { return m_coeff_err; } set { m_coeff_err = value; } }

	#endregion

	#region methods

		/// <summary>
		/// Initialize the curve statistics, this creates the array which
		/// holds the fit coefficients
		/// </summary>
		/// <param name="size">number of fit coefficients</param>
		public void Init(int size)
		{
			// intialize the fit coefficient array
			m_fit_coeffs = new double[size];
			// num_coeffs must match the array length, since FormatEquation indexes fit_coeffs up
			// to num_coeffs-1. Setting fit_coeffs directly does not update it, and coeff_err and
			// the error values are not reset here.
			m_num_coeffs = size;
		}

		/// <summary>
		/// Format the fitted curve so that the curve equation can be displayed in a
		/// formatted way
		/// </summary>
		/// <returns>formatted string to display the curve equation</returns>
		public string FormatEquation()
		{
			// With fit_coeffs {1, 0, -2.5} this gives "y = - 2.5x2 + 1 ", with the numbers as
			// FormatSigFigs renders them. The text always ends with a space.
			string s_return = "y = ";
			bool b_first_coeff = true;

			// construct the equation from the largest power down,
			// skip any zero terms
			for (int i=num_coeffs-1; i >= 0; --i)
			{	
				// Terms that CDSMaths.Equal counts as zero are left out.
				if (!CoefficientIsZero(fit_coeffs[i]))
				{
					s_return += GetSignStr(b_first_coeff, fit_coeffs[i]) +
						GetCoefficientValueStr(fit_coeffs[i]) + GetPowerStr(i);

					b_first_coeff = false;
				}
			}
			// Also taken when num_coeffs is 0, so the text is never just "y = ".
			if (b_first_coeff)
			{
				// all the terms were const 0, so display the constant 0
				s_return += GetCoefficientValueStr(0.0) + GetPowerStr(0);
			}

			return s_return;
		}

		/// <summary>
		/// Determine if a fitted coefficent is zero
		/// </summary>
		/// <param name="coeff">the coefficient</param>
		/// <returns>true if the coeff is 0, else returns false</returns>
		static bool CoefficientIsZero(double coeff)
		{
			return  CDSMaths.Equal(coeff, 0.0);
		}

		/// <summary>
		/// Get a string with + or - to indicate the sign of the coefficient
		/// </summary>
		/// <param name="b_first_coeff">is this the first coefficient added to
		/// the formatted equation</param>
		/// <param name="coeff">the curve fit coefficient</param>
		/// <returns>formatted string "+ " or "- " or ""</returns>
		static string GetSignStr(bool b_first_coeff, double coeff)
		{
			string s_sign = "";

			// The sign is written here because the value is printed as an absolute. A negative
			// leading term gets "- ", while a positive one gets nothing.
			if (coeff < 0.0)
			{
				s_sign = "- ";
			}
			else if (!b_first_coeff)
			{
				s_sign = "+ ";
			}

			return s_sign;
		}

		/// <summary>
		/// Get a string with the absolute value of the coefficient, formatted to 6 significant
		/// figures
		/// </summary>
		/// <param name="coeff">the coefficient of the fit</param>
		/// <returns>string with the formatted coefficient value</returns>
		static string GetCoefficientValueStr(double coeff)
		{
			return CDSMaths.FormatSigFigs(Math.Abs(coeff), 6, 8);
		}

		/// <summary>
		/// Get the power of the x value in power format, ie x2, with the addition
		/// of a trailing space to pad out the equation. For power zero, only a
		/// a space is returned. For power one, only "x " is returned.
		/// </summary>
		/// <param name="p">the power of the x-variable</param>
		/// <returns>string with power of x-variable, in equation format</returns>
		static string GetPowerStr(int p)
		{
			if (p == 0)
			{
				return " ";
			}
			else if (p == 1)
			{
				return "x ";
			}
			else
			{
				// Powers above one have no caret, so 3 gives "x3 ".
				return "x" + p + " ";
			}
		}

	#endregion	
	}
#endregion
}
