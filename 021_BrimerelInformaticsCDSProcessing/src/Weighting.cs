/*
 * Sets the weight of every point in a CurveData in place from the chosen WeightFormula, using the
 * point's x, its y or its existing weight.
 */
using System;
using Brimerel.Informatics.CDS.Processing.CDSMathsUtilities;

namespace Brimerel.Informatics.CDS.Processing.CDSCurveFittingUtilities
{
[Serializable]
internal class Weighting
{
	/// <summary>
	/// Matches the seven WeightFormula members.
	/// </summary>
	public const int MAX_WT = 7;

	private WeightFormula m_Weight;

	public WeightFormula Weight
	{
		get
		{
			return m_Weight;
		}
		set
		{
			m_Weight = value;
		}
	}

	public Weighting(WeightFormula setWeight)
		{
			Weight = setWeight;
		}
	/// <summary>
	/// Overwrites the weights, so a second call works on the results of the first: under CONST_WT a
	/// weight of 16 becomes 4, then 2.
	/// </summary>
	public void CalcCurveWeights(CurveData data_from_fit)
		{
			for (int i = 0; i < data_from_fit.num_points; i++)
			{
				switch (Weight)
				{
					case WeightFormula.NO_WT:
						data_from_fit.data[i].weight = 1;
						break;
					case WeightFormula.CONST_WT:
						data_from_fit.data[i].weight = CDSMaths.Sqrt(data_from_fit.data[i].weight);
						break;
					// FORM_WT gives every point weight 1 here, the same as NO_WT and the default.
					case WeightFormula.FORM_WT:
						data_from_fit.data[i].weight = 1;
						break;
					case WeightFormula.INV_X_WT:
						data_from_fit.data[i].weight = CDSMaths.InvSqrt(data_from_fit.data[i].x);
						break;
					case WeightFormula.INV_XSQ_WT:
						data_from_fit.data[i].weight = CDSMaths.Inv(data_from_fit.data[i].x);
						break;
					case WeightFormula.INV_Y_WT:
						data_from_fit.data[i].weight = CDSMaths.InvSqrt(data_from_fit.data[i].y);
						break;
					case WeightFormula.INV_YSQ_WT:
						data_from_fit.data[i].weight = CDSMaths.Inv(data_from_fit.data[i].y);
						break;
					default:
						data_from_fit.data[i].weight = 1;
						break;
				}
			}
		}
}
}
