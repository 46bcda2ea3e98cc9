/*
 * Identity transform in both directions, returned by Transformation.Create for USER_TRANSF, so the
 * data is fitted as raw values.
 */
using System;

namespace Brimerel.Informatics.CDS.Processing.CDSCurveFittingUtilities
{
[Serializable]
internal class UserTransformation : Transformation
{
	public UserTransformation(TransformationType TransType)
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
