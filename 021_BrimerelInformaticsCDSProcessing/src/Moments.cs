/*
 * Computes the area, mean and central moments of a sampled curve by summing strips between
 * consecutive points. Integrate takes each strip's height from the accuracy order: the left point,
 * the right point, the trapezoid average, or a left-point mode with one extra final strip. Moment
 * copies the points and integrates them for the area. It then integrates y·x for the mean and
 * y·(x−mean)^n for higher orders, dividing each result by the area. Points must be sorted by x,
 * and any decreasing step throws CF_DataNotSorted.
 */
using System;
using Brimerel.Informatics.CDS.Processing.CDSMathsUtilities;
using Brimerel.Informatics.CDS.Processing.CDSCurveFittingUtilities.Properties;

namespace Brimerel.Informatics.CDS.Processing.CDSCurveFittingUtilities
{

[Serializable]
internal class Moments
{
	/// <summary>
	/// Serves both as the moment order that Moment should return and as the rule Integrate uses for
	/// strip height.
	/// </summary>
	internal enum OrdersOfMoment
	{
		ZEROTH_ORDER, FIRST_ORDER,    // Zeroth, First,
		SECOND_ORDER, THIRD_ORDER,    // Second, Third,
		FOURTH_ORDER, LEAD_FIRST_ORDER, // Fourth, Leading first 
		TAIL_FIRST_ORDER,    MC_COMPAT_MODE // Trailing first moments of incomplete data
	};
	public double Integrate(CurveData function, OrdersOfMoment order)
		{
			double correctedArea = 0;
			return Integrate(function, order, ref correctedArea);
		}

	/// <summary>
	/// correctedArea sums only strips whose height is non-negative: for (0,2),(1,2),(2,−4) with
	/// SECOND_ORDER, the heights are 2 and −1, so sum is 1 and correctedArea is 2. Orders without a
	/// case return 0 for both.
	/// </summary>
	public double Integrate(CurveData function, OrdersOfMoment order, ref double correctedArea)
		{
			int i;
			double sum = 0;
			double diff;
			double integ_area;
			correctedArea = 0;
			switch (order)
			{
				// Left-point rule, where each strip uses the y at its left end: for (0,2),(2,4)
				// the sum is 4.
				case OrdersOfMoment.LEAD_FIRST_ORDER:
					for (i = 1; i < function.num_points; i++)
					{
						diff = function.data[i].x - function.data[i - 1].x;
						if (diff < 0)
						{
							throw new CDSCurveFittingException(Resources.CF_DataNotSorted);
						}
						integ_area = function.data[i - 1].y;
						sum += diff * integ_area;
						if (integ_area >= 0)
						{
							correctedArea += diff * integ_area;
						}
					}
					break;
				// Right-point rule over the same strips: for (0,2),(2,4) the sum is 8.
				case OrdersOfMoment.TAIL_FIRST_ORDER:
					for (i = 1; i < function.num_points; i++)
					{
						diff = function.data[i].x - function.data[i - 1].x;
						if (diff < 0)
						{
							throw new CDSCurveFittingException(Resources.CF_DataNotSorted);
						}
						integ_area = function.data[i].y;
						sum += diff * integ_area;
						if (integ_area >= 0)
						{
							correctedArea += diff * integ_area;
						}
					}
					break;
				// Trapezoid rule, averaging both ends of each strip: for (0,2),(2,4) the sum is 6.
				case OrdersOfMoment.SECOND_ORDER:
					for (i = 1; i < function.num_points; i++)
					{
						diff = function.data[i].x - function.data[i - 1].x;
						if (diff < 0)
						{
							throw new CDSCurveFittingException(Resources.CF_DataNotSorted);
						}
						integ_area = (function.data[i - 1].y +
						            function.data[i].y) / 2.0;
						sum += diff * integ_area;
						if (integ_area >= 0)
						{
							correctedArea += diff * integ_area;
						}
					}
					break;
				// Adds the left-point sum and one more strip of the last y times the last step
				// width: for (0,2),(2,4) that is 4 + 8 = 12. correctedArea here equals the full
				// sum, negatives included.
				case OrdersOfMoment.MC_COMPAT_MODE:
					diff = 0;
					for (i = 1; i < function.num_points; i++)
					{
						diff = function.data[i].x - function.data[i - 1].x;
						if (diff < 0)
						{
							throw new CDSCurveFittingException(Resources.CF_DataNotSorted);
						}
						integ_area = function.data[i - 1].y;
						sum += diff * integ_area;
					}
					// Compatibilty mode with MC code - repeat last value
					// This is not not certain if final y value is indeed 
					// the end. Suspected of being a bug in MC code.
					sum += function.data[i - 1].y * diff;
					correctedArea = sum;
					break;
				default:
					break;
			}

			return( sum);
		}

public void Moment(CurveData function, OrdersOfMoment accuracy,
	               OrdersOfMoment order, ref double zeroth, 
	               ref double first, ref double second, 
	               ref double third, ref double fourth)
	{
		double correctedArea = 0.0;
		Moment(function, accuracy, order, ref zeroth, ref first, ref second, ref third, ref fourth, ref correctedArea);
	}

	/// <summary>
	/// Only the outputs up to the requested order are written, and the rest keep the caller's
	/// values. correctedArea comes only from the area integration.
	/// </summary>
	public void Moment(CurveData function, OrdersOfMoment accuracy,
	                   OrdersOfMoment order, ref double zeroth, 
	                   ref double first, ref double second, 
	                   ref double third, ref double fourth, 
	                   ref double correctedArea)
	{
		double[] moment = new double[5];
		if (order > OrdersOfMoment.FOURTH_ORDER)
		{
			throw new CDSCurveFittingException(Resources.CF_InvalidMomentOrder);
		}
		int i, j;
		// Works on a copy, so the caller's y values are not overwritten when powers of x are
		// folded in.
		CurveData integrand = new CurveData(function.num_points);
		for (i = 0; i < function.num_points; i++)
		{
			integrand.data[i].x = function.data[i].x;
			integrand.data[i].y = function.data[i].y;
			integrand.data[i].weight = function.data[i].weight;
		}

		moment[0] = Integrate(integrand, accuracy, ref correctedArea);
		if (order == OrdersOfMoment.ZEROTH_ORDER)
		{
			zeroth = moment[0];
			return;
		}
		// The area divides every later moment. Integrate returns 0 for accuracy ZEROTH_ORDER,
		// FIRST_ORDER, THIRD_ORDER or FOURTH_ORDER, and that result reaches this check.
		if (CDSMaths.Equal(0, moment[0]))
		{
			throw new CDSCurveFittingException(Resources.CF_ZeroResult);
		}

		for (i = 0; i < function.num_points; i++)
		{
			integrand.data[i].y = integrand.data[i].y * integrand.data[i].x;
		}
		// Gives the y-weighted mean of x: with (0,2),(2,4) and SECOND_ORDER, ∫y·x is 8 and the
		// area is 6, so the mean is 1.333.
		moment[1] = Integrate(integrand, accuracy) / moment[0];
		if (order == OrdersOfMoment.FIRST_ORDER)
		{
			zeroth = moment[0];
			first = moment[1];
			return;
		}

		// Starts the central powers at y·(x−mean). Each pass of the loop below multiplies by
		// (x−mean) once more, so moment[j] holds the j-th central moment divided by the area.
		for (i = 0; i < function.num_points; i++)
		{
			integrand.data[i].y = function.data[i].y * (integrand.data[i].x - moment[1]);
		}
		for (j = 2; j <= (int) order; j++)
		{
			for (i = 0; i < function.num_points; i++)
			{
				integrand.data[i].y = integrand.data[i].y * (integrand.data[i].x - moment[1]);
			}
			moment[j] = Integrate(integrand, accuracy) / moment[0];
		}

		// Third and fourth are written only when requested, while SECOND_ORDER just breaks to the
		// shared assignments after the switch.
		switch (order)
		{
			case OrdersOfMoment.SECOND_ORDER:
				break;
		case OrdersOfMoment.THIRD_ORDER:
				third = moment[3];
				break;
		case OrdersOfMoment.FOURTH_ORDER:
				fourth = moment[4];
				third = moment[3];
				break;
			default:
				throw new CDSCurveFittingException(Resources.CF_InvalidMomentOrder);
		}
		second = moment[2];
		first = moment[1];
		zeroth = moment[0];
	}
}
}
