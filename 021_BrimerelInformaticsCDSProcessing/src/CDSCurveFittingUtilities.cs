using System;
using Brimerel.DataImport.Utilities;

namespace Brimerel.Informatics.CDS.Processing.CDSCurveFittingUtilities
{

/// <summary>
/// Members after NONE take consecutive values from 1 in the order listed.
/// </summary>
internal enum CurveFitType
{
	NONE = 0,
	LINEAR,
	QUADRATIC,
	CUBIC,
	QUARTIC,
	QUINTIC,
	SEXIC,
	SPLINE,
	STEPPED,
	AV_SLOPE
}

internal enum Extrapolation
{

	[EnumDisplayName("No extrapolation")]
	NO_EXTRAP,

	// Extrapolates linearly beyond data limits. 
	[EnumDisplayName("Linear extrapolation")]
	LIN_EXTRAP,

	//Uses curve beyond data limits.
	[EnumDisplayName("User curve beyond data limits")]
	CURVE_EXTRAP
}

internal enum OverFitActions
{
	OVER_FAIL,
	OVER_ADJUST,
	OVER_NONE
}

[Serializable]
internal enum WeightFormula { NO_WT, CONST_WT, FORM_WT, INV_X_WT, INV_Y_WT, INV_XSQ_WT, INV_YSQ_WT };

internal enum TransformationType
{
	[EnumDisplayName("None (use raw data)")]
	NO_TRANSF,

	[EnumDisplayName("User Defined")]
	USER_TRANSF,

	[EnumDisplayName("Natural log of data")]
	LN_TRANSF,

	[EnumDisplayName("Base 10 log of data")]
	LOG_TRANSF,

	[EnumDisplayName("Square root of data")]
	SQRT_TRANSF
}

/// <summary>
/// Values 1 and 2 match the axis numbers in the invalid-axis message; LB_NONE (0) names no axis.
/// </summary>
internal enum AxesToScale
{
	LB_NONE = 0,
	LB_X_AXIS = 1,
	LB_Y_AXIS = 2
}

}
