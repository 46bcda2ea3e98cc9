/*
 * Converts values to and from the transformed space that a curve is fitted in. Create maps each
 * TransformationType to a subclass that overrides both directions. A plain Transformation instead
 * switches on its stored type. CurveTransfBack is meant to undo CurveTransfForw, so that value =
 * Back(Forw(value)).
 */
using System;
using Brimerel.Informatics.CDS.Processing.CDSMathsUtilities;
using Brimerel.Informatics.CDS.Processing.CDSCurveFittingUtilities.Properties;

namespace Brimerel.Informatics.CDS.Processing.CDSCurveFittingUtilities
{
[Serializable]
internal class Transformation
{
	/// <summary>
	/// Matches the five TransformationType members.
	/// </summary>
	public const int MAX_TRANSF = 5;

	protected TransformationType m_Transform;

	public TransformationType Transform
	{
		get
		{
			return m_Transform;
		}
	}
	
	/// <summary>
	/// Any value outside the five named members, such as a cast integer, throws
	/// CF_InvalidTransformationType.
	/// </summary>
	public static Transformation Create(TransformationType Transform)
	{
		switch (Transform)
		{
			case TransformationType.NO_TRANSF:
				return(new NoTransformation(Transform));
			case TransformationType.USER_TRANSF:
				return(new UserTransformation(Transform));
			case TransformationType.LN_TRANSF:
				return(new LnTransformation(Transform));
			case TransformationType.LOG_TRANSF:
				return(new LogTransformation(Transform));
			case TransformationType.SQRT_TRANSF:
				return(new SqrtTransformation(Transform));
			default:
				throw new CDSCurveFittingException(Resources.CF_InvalidTransformationType);
		}
	}
	/// <summary>
	/// Subclass constructors run this first and then overwrite the type with their own.
	/// </summary>
	public Transformation()
		{
			m_Transform = TransformationType.NO_TRANSF;
		}

	public Transformation(TransformationType TransType)
		{
			m_Transform = TransType;
		}

	/// <summary>
	/// The subclasses shown here override this. In the base, USER_TRANSF and unknown types throw,
	/// unlike in CurveTransfBack.
	/// </summary>
	public virtual double CurveTransfForw(double RawValue)
		{
			double tempCurveTransfForw;
			switch (Transform)
			{
				case TransformationType.NO_TRANSF:
					tempCurveTransfForw = RawValue;
					break;
				case TransformationType.LN_TRANSF:
					tempCurveTransfForw = CDSMaths.Ln(RawValue);
					break;
				case TransformationType.LOG_TRANSF:
					tempCurveTransfForw = CDSMaths.Log(RawValue);
					break;
				case TransformationType.SQRT_TRANSF:
					tempCurveTransfForw = CDSMaths.Sqrt(RawValue);
					break;
				default:
					throw new CDSCurveFittingException(Resources.CF_InvalidTransformationTypePassed);
			}
			return tempCurveTransfForw;
		}

	public virtual double CurveTransfBack(double transf_value)
		{
			double tempCurveTransfBack;
			switch (Transform)
			{
				case TransformationType.NO_TRANSF:
					tempCurveTransfBack = transf_value;
					break;
				case TransformationType.LN_TRANSF:
					tempCurveTransfBack = CDSMaths.Exp(transf_value);
					break;
				case TransformationType.LOG_TRANSF:
					tempCurveTransfBack = CDSMaths.Antilog(transf_value);
					break;
				case TransformationType.SQRT_TRANSF:
					tempCurveTransfBack = CDSMaths.Sqr(transf_value);
					break;
				// USER_TRANSF and unknown types come back unchanged here rather than throwing.
				default:
					tempCurveTransfBack = transf_value;
					break;
			}
			return tempCurveTransfBack;
		}
	}
}
