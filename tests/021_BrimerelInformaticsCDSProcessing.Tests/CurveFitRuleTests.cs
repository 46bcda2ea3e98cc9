/*
 * Checks the branches behind curve fitting: overfit handling, single points, forced zero,
 * replicates, splines, stepped and average-slope curves, extrapolation limits, transforms,
 * weights, moments, rescaling and equation text. Curve sets the type and overfit action without
 * fitting, so each test can change further fields before calling FitCurve. Points and Fit come
 * from CurveFitJobTests. Error paths are checked on CDSCurveFittingException messages.
 */
using System;
using Brimerel.Informatics.CDS.Processing.CDSCurveFittingUtilities;
using Xunit;
using static CurveFitting.Tests.CurveFitJobTests;

namespace CurveFitting.Tests
{
    /// <summary>The rules, branches and error paths the jobs rest on.</summary>
    public class CurveFitRuleTests
    {
        private static CurveType Curve(CurveFitType type, OverFitActions action, params double[] xy)
        {
            CurveType curve = CurveType.Create(Points(xy));
            curve.type = type;
            curve.overfit_action = action;
            return curve;
        }

        [Fact]
        public void OverfittedPolynomialIsLoweredOrThrowsOrKeptPerAction()
        {
            // A quadratic needs more than two points; OVER_ADJUST lowers it to linear (slope 2
            // through (1,2),(2,4)), OVER_FAIL throws, and OVER_NONE keeps the requested cubic.
            CurveType adjust = Curve(CurveFitType.QUADRATIC, OverFitActions.OVER_ADJUST, 1, 2, 2, 4);
            adjust.FitCurve();
            Assert.Equal(CurveFitType.LINEAR, adjust.type);
            Assert.Equal(2, adjust.fit_stats.fit_coeffs[1], 9);

            CurveType prohibit = Curve(CurveFitType.QUADRATIC, OverFitActions.OVER_FAIL, 1, 2, 2, 4);
            var ex = Assert.Throws<CDSCurveFittingException>(() => prohibit.FitCurve());
            Assert.StartsWith("Please add more points", ex.Message);

            CurveType keep = Curve(CurveFitType.CUBIC, OverFitActions.OVER_NONE, 1, 1, 2, 4, 3, 9);
            try { keep.FitCurve(); } catch (ArithmeticException) { } // the overfitted system may be singular
            Assert.Equal(CurveFitType.CUBIC, keep.type);
        }

        [Fact]
        public void SinglePointBecomesALineThroughTheOriginUnlessProhibitive()
        {
            CurveType adjust = Curve(CurveFitType.QUADRATIC, OverFitActions.OVER_ADJUST, 2, 4);
            // One point with OVER_ADJUST gets a line through the origin: slope 4/2 = 2, so
            // FindY(3) = 6.
            adjust.FitCurve();
            Assert.True(adjust.force_zero);
            Assert.Equal(6, adjust.FindY(3), 9);

            // The first check's exception is swallowed: no fit is made.
            CurveType prohibit = Curve(CurveFitType.QUADRATIC, OverFitActions.OVER_FAIL, 2, 4);
            prohibit.FitCurve();
            Assert.Null(prohibit.fit_stats.fit_coeffs);
        }

        [Fact]
        public void ForcedZeroFitsOnlyTheSlope()
        {
            CurveType curve = Curve(CurveFitType.LINEAR, OverFitActions.OVER_ADJUST, 1, 2, 2, 4.2);
            curve.force_zero = true;
            curve.FitCurve();
            // With force_zero only the slope is fitted, Σxy/Σx² = (2 + 8.4)/(1 + 4) = 2.08, and
            // the intercept stays exactly 0.
            Assert.Equal(0, curve.fit_stats.fit_coeffs[0]);
            Assert.Equal(2.08, curve.fit_stats.fit_coeffs[1], 9);
        }

        [Fact]
        public void ReplicatesAreAveragedIntoLevels()
        {
            // Levels x = 1, 2, 3 average to y = 2, 5, 8, a straight line with slope 3 and R² 1;
            // the first level, built from two points, carries weight 2.
            CurveType curve = Curve(CurveFitType.LINEAR, OverFitActions.OVER_ADJUST, 1, 1, 1, 3, 2, 4, 2, 6, 3, 8);
            curve.use_reps = true;
            curve.FitCurve();
            Assert.Equal(3, curve.replicates.num_points);
            Assert.Equal(2, curve.replicates.data[0].weight);
            Assert.Equal(1, curve.fit_stats.coeff_of_det, 9);
            Assert.Equal(3, curve.fit_stats.fit_coeffs[1], 9);
        }

        [Fact]
        public void SplinePassesThroughItsPointsBendsNaturallyBetweenAndFallsBackBelowFourLevels()
        {
            CurveType spline = Fit(CurveFitType.SPLINE, 1, 1, 2, 3, 3, 2, 4, 5, 5, 4);
            // A spline passes exactly through its points; between them, the natural spline on y =
            // x² gives 6.2321 at 2.5 instead of 6.25.
            Assert.Equal(2, spline.FindY(3), 9);
            Assert.Equal(5, spline.FindY(4), 9);
            // Between the points: a natural cubic spline on y = x² at x = 1..5.
            Assert.Equal(6.2321, Fit(CurveFitType.SPLINE, 1, 1, 2, 4, 3, 9, 4, 16, 5, 25).FindY(2.5), 4);

            // Three levels are fewer than four, so the spline request falls back to a quadratic.
            Assert.Equal(CurveFitType.QUADRATIC, Fit(CurveFitType.SPLINE, 1, 1, 2, 4, 3, 9).type);
        }

        [Fact]
        public void SplineOnRepeatedXNeedsReplicates()
        {
            // x = 2 appears twice; OVER_ADJUST switches on replicates so the spline can be built,
            // and OVER_FAIL throws instead.
            CurveType adjust = Curve(CurveFitType.SPLINE, OverFitActions.OVER_ADJUST, 1, 1, 2, 3, 2, 3, 3, 2, 4, 5);
            adjust.FitCurve();
            Assert.True(adjust.use_reps);

            CurveType prohibit = Curve(CurveFitType.SPLINE, OverFitActions.OVER_FAIL, 1, 1, 2, 3, 2, 3, 3, 2, 4, 5);
            var ex = Assert.Throws<CDSCurveFittingException>(() => prohibit.FitCurve());
            Assert.Equal("Please replicate one point on each side of the calibration point.", ex.Message);
        }

        [Fact]
        public void SteppedCurveInterpolatesBetweenLevelsAndIsSearchedForX()
        {
            // Points (1,10), (3,30), (5,20) are joined by straight segments: y is 20 at x = 2 and
            // 25 at x = 4, and y = 15 lies at x = 1.5; asking for y = 25 throws.
            CurveType curve = Fit(CurveFitType.STEPPED, 1, 10, 3, 30, 5, 20);
            Assert.Equal(20, curve.FindY(2), 9);
            Assert.Equal(25, curve.FindY(4), 9);
            Assert.Equal(1.5, curve.FindX(15), 8);
            var ex = Assert.Throws<CDSCurveFittingException>(() => curve.FindX(25));
            Assert.StartsWith("Extrapolation not allowed", ex.Message);
        }

        [Fact]
        public void AverageSlopeSkipsZeroYAndIsInvertedThroughTheOrigin()
        {
            // The zero y at x = 3 is skipped; the slopes 2/1 and 6/2 average to 2.5, giving
            // FindY(2) = 5 and FindX(5) = 2.
            CurveType curve = Fit(CurveFitType.AV_SLOPE, 1, 2, 2, 6, 3, 0);
            Assert.Equal(2.5, curve.fit_stats.fit_coeffs[1], 12);
            Assert.Equal(5, curve.FindY(2), 12);
            Assert.Equal(2, curve.FindX(5), 12);
            Assert.Equal(CurveFitType.AV_SLOPE, curve.type);

            // When every y is zero no slope is left, and the fit throws.
            var ex = Assert.Throws<CDSCurveFittingException>(() => Fit(CurveFitType.AV_SLOPE, 1, 0, 2, 0));
            Assert.StartsWith("Please add a point", ex.Message);
        }

        [Fact]
        public void ExtrapolationRulesBeyondTheData()
        {
            CurveType curve = Fit(CurveFitType.QUADRATIC, 1, 1, 2, 4, 3, 9, 4, 16);
            // By default the quadratic is followed beyond the data: 5² = 25.
            Assert.Equal(25, curve.FindY(5), 9);
            curve.hi_extrap = Extrapolation.LIN_EXTRAP;
            // LIN_EXTRAP goes on from the last point along the secant over the last 0.03 in x: (16
            // − 3.97²)/0.03 = 7.97, so 16 + 7.97 = 23.97 at x = 5.
            Assert.Equal(16 + (16 - 3.97 * 3.97) / 0.03, curve.FindY(5), 6);
            curve.hi_extrap = Extrapolation.NO_EXTRAP;
            var ex = Assert.Throws<CDSCurveFittingException>(() => curve.FindY(5));
            Assert.Equal("Extrapolation attempted above data limits.", ex.Message);
            // Each side has its own setting, so turning off low extrapolation makes x = 0.5 throw
            // as well.
            curve.lo_extrap = Extrapolation.NO_EXTRAP;
            Assert.Contains("below data limits", Assert.Throws<CDSCurveFittingException>(() => curve.FindY(0.5)).Message);
        }

        [Fact]
        public void FindXIsBoundedByTheExtrapolationLimit()
        {
            CurveType curve = Fit(CurveFitType.LINEAR, 1, 2, 2, 4, 3, 6);
            // y = 8 needs x = 4, beyond the data's largest x of 3, so it throws until hi_lim is
            // raised to 50.
            Assert.Throws<CDSCurveFittingException>(() => curve.FindX(8));
            curve.hi_lim = 50;
            Assert.Equal(4, curve.FindX(8), 9);
            Assert.Equal(3, Fit(CurveFitType.QUADRATIC, 1, 1, 2, 4, 3, 9, 4, 16).FindX(9), 8);
        }

        [Fact]
        public void FlatLineHasNoUniqueX()
        {
            // Every point has y = 2, so no single x can be returned.
            var ex = Assert.Throws<CDSCurveFittingException>(() => Fit(CurveFitType.LINEAR, 1, 2, 2, 2, 3, 2).FindX(2));
            Assert.Equal("The x value is not unique in the data set.", ex.Message);
        }

        [Fact]
        public void TooManyPointsNamesTheMaximum()
        {
            // A negative count is refused with the same message as too many points.
            var ex = Assert.Throws<CDSCurveFittingException>(() => new CurveData(-1));
            Assert.Equal("This function supports a maximum of " + CurveData.MAX_POINTS + " points", ex.Message);
        }

        /// <summary>
        /// Create gives USER_TRANSF the identity; LN maps e to 1, LOG maps 1000 to 3, SQRT maps 16
        /// to 4, and each goes back to the raw value.
        /// </summary>
        [Theory]
        [InlineData((int)TransformationType.NO_TRANSF, 5, 5)]
        [InlineData((int)TransformationType.USER_TRANSF, 5, 5)]
        [InlineData((int)TransformationType.LN_TRANSF, Math.E, 1)]
        [InlineData((int)TransformationType.LOG_TRANSF, 1000, 3)]
        [InlineData((int)TransformationType.SQRT_TRANSF, 16, 4)]
        public void TransformationsGoForwardAndBack(int type, double raw, double transformed)
        {
            Transformation t = Transformation.Create((TransformationType)type);
            Assert.Equal(transformed, t.CurveTransfForw(raw), 12);
            Assert.Equal(raw, t.CurveTransfBack(transformed), 9);
        }

        [Fact]
        public void UnknownTransformationsThrow()
        {
            Assert.Throws<CDSCurveFittingException>(() => Transformation.Create((TransformationType)99));
            // Create throws on an unknown type, and a USER_TRANSF built with the constructor
            // throws on its first forward call.
            Assert.Throws<CDSCurveFittingException>(() => new Transformation(TransformationType.USER_TRANSF).CurveTransfForw(1));
        }

        /// <summary>
        /// At the point (4,16) with preset weight 9, the stored weight is the root of the formula:
        /// CONST_WT gives √9 = 3, INV_X 1/√4, INV_Y 1/√16, INV_XSQ 1/4, INV_YSQ 1/16, while NO_WT
        /// and FORM_WT give 1.
        /// </summary>
        [Theory]
        [InlineData((int)WeightFormula.NO_WT, 1)]
        [InlineData((int)WeightFormula.CONST_WT, 3)]
        [InlineData((int)WeightFormula.FORM_WT, 1)]
        [InlineData((int)WeightFormula.INV_X_WT, 0.5)]
        [InlineData((int)WeightFormula.INV_Y_WT, 0.25)]
        [InlineData((int)WeightFormula.INV_XSQ_WT, 0.25)]
        [InlineData((int)WeightFormula.INV_YSQ_WT, 0.0625)]
        public void WeightsAreRootsOfTheirFormula(int formula, double expected)
        {
            CurveData data = Points(4, 16);
            data.data[0].weight = 9;
            new Weighting((WeightFormula)formula).CalcCurveWeights(data);
            Assert.Equal(expected, data.data[0].weight, 12);
        }

        [Fact]
        public void MomentsOfATrace()
        {
            double zeroth = 0, first = 0, second = 0, third = 0, fourth = 0;
            // Trace (0,0),(1,1),(2,1),(3,0): trapezoid area 2; ∫x·y = 3, so the centre is 1.5;
            // ∫(x−1.5)²·y = 0.5, so the second moment is 0.25.
            new Moments().Moment(Points(0, 0, 1, 1, 2, 1, 3, 0), Moments.OrdersOfMoment.SECOND_ORDER,
                Moments.OrdersOfMoment.SECOND_ORDER, ref zeroth, ref first, ref second, ref third, ref fourth);
            Assert.Equal(2, zeroth, 12);
            Assert.Equal(1.5, first, 12);
            Assert.Equal(0.25, second, 12);
            // In MC_COMPAT_MODE the same three points give 6, the sum of the y values at unit
            // spacing, where trapezoids would give 4.
            Assert.Equal(6, new Moments().Integrate(Points(0, 1, 1, 2, 2, 3), Moments.OrdersOfMoment.MC_COMPAT_MODE));
        }

        [Fact]
        public void MomentErrors()
        {
            double z = 0, f = 0, s = 0, t = 0, q = 0;
            // LEAD_FIRST_ORDER is refused as the second order argument.
            var order = Assert.Throws<CDSCurveFittingException>(() => new Moments().Moment(Points(0, 1, 1, 1), Moments.OrdersOfMoment.SECOND_ORDER,
                Moments.OrdersOfMoment.LEAD_FIRST_ORDER, ref z, ref f, ref s, ref t, ref q));
            Assert.Equal("Invalid moment order value supplied", order.Message);
            // An all-zero trace has zeroth moment 0, and the calculation throws rather than divide
            // by it.
            var zero = Assert.Throws<CDSCurveFittingException>(() => new Moments().Moment(Points(0, 0, 1, 0), Moments.OrdersOfMoment.SECOND_ORDER,
                Moments.OrdersOfMoment.FIRST_ORDER, ref z, ref f, ref s, ref t, ref q));
            Assert.StartsWith("A moment calculated resulted in 0", zero.Message);
        }

        [Fact]
        public void RescaleWithoutAnAxisThrows()
        {
            CurveType curve = Fit(CurveFitType.LINEAR, 1, 2, 2, 4, 3, 6);
            CurveData input = Points(1, 7), output = new CurveData(1);
            // LB_NONE names no axis, so Rescale throws.
            var ex = Assert.Throws<CDSCurveFittingException>(() => curve.Rescale(AxesToScale.LB_NONE, ref input, ref output));
            Assert.Equal("Invalid axis! 1 = X-axis and 2 = y-axis", ex.Message);
        }

        [Fact]
        public void EquationSignsAndZeroTerms()
        {
            var stats = new CurveStats();
            stats.Init(3);
            stats.fit_coeffs = new double[] { 1, 0, -2.5 };
            // Coefficients run from the constant term up; zero terms are left out, a negative one
            // is written as "- 2.5x2", and all zeros give "y = 0 ".
            Assert.Equal("y = - 2.5x2 + 1 ", stats.FormatEquation());
            stats.fit_coeffs = new double[] { 0, 0, 0 };
            Assert.Equal("y = 0 ", stats.FormatEquation());
        }
    }
}
