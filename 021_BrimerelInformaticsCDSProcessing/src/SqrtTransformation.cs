/*
 * Converts values with CDSMaths.Sqrt and back with CDSMaths.Sqr; Transformation.Create builds it
 * for SQRT_TRANSF.
 */
using System;
using Brimerel.Informatics.CDS.Processing.CDSMathsUtilities;

namespace Brimerel.Informatics.CDS.Processing.CDSCurveFittingUtilities
{
[Serializable]
internal class SqrtTransformation : Transformation
{
	public SqrtTransformation(TransformationType TransType)
		{
			m_Transform = TransType;
		}

	public override double CurveTransfForw(double RawValue)
		{
			return CDSMaths.Sqrt(RawValue);
		}

	/// <summary>
	/// Undoes CurveTransfForw, so Back(Forw(v)) returns v.
	/// </summary>
	public override double CurveTransfBack(double RawValue)
		{
			return CDSMaths.Sqr(RawValue);
		}
}
}
