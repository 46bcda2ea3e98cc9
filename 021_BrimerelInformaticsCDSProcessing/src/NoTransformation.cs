/*
 * Passes values through unchanged in both directions; Transformation.Create returns it for
 * NO_TRANSF.
 */
using System;

namespace Brimerel.Informatics.CDS.Processing.CDSCurveFittingUtilities
{
[Serializable]
internal class NoTransformation : Transformation
{
	/// <summary>
	/// Replaces the NO_TRANSF set by the base constructor with the given type.
	/// </summary>
	public NoTransformation(TransformationType TransType)
		{
			m_Transform = TransType;
		}

	public override double CurveTransfForw(double RawValue)
		{
			return RawValue;
		}

	public override double CurveTransfBack(double RawValue)
		{
			return RawValue;
		}
}
}
