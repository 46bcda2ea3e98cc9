/*
 * Converts values into base-10 log space with CDSMaths.Log and back with CDSMaths.Antilog;
 * Transformation.Create builds it for LOG_TRANSF.
 */
using System;
using Brimerel.Informatics.CDS.Processing.CDSMathsUtilities;

namespace Brimerel.Informatics.CDS.Processing.CDSCurveFittingUtilities
{
[Serializable]
internal class LogTransformation : Transformation
{
	public LogTransformation(TransformationType TransType)
		{
			m_Transform = TransType;
		}

	public override double CurveTransfForw(double RawValue)
		{
			return CDSMaths.Log(RawValue);
		}

	/// <summary>
	/// Undoes CurveTransfForw, so Back(Forw(v)) returns v.
	/// </summary>
	public override double CurveTransfBack(double RawValue)
		{
			return CDSMaths.Antilog(RawValue);
		}
}
}
