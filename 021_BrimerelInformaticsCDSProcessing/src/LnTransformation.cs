/*
 * Converts values into natural-log space with CDSMaths.Ln and back with CDSMaths.Exp;
 * Transformation.Create builds it for LN_TRANSF.
 */
using System;
using Brimerel.Informatics.CDS.Processing.CDSMathsUtilities;

namespace Brimerel.Informatics.CDS.Processing.CDSCurveFittingUtilities
{
[Serializable]
internal class LnTransformation : Transformation
{
	public LnTransformation(TransformationType TransType)
		{
			m_Transform = TransType;
		}

	public override double CurveTransfForw(double RawValue)
		{
			return CDSMaths.Ln(RawValue);
		}

	/// <summary>
	/// Undoes CurveTransfForw, so Back(Forw(v)) returns v.
	/// </summary>
	public override double CurveTransfBack(double RawValue)
		{
			return CDSMaths.Exp(RawValue);
		}
}
}
