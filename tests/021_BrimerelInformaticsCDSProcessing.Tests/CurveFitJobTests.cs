/*
 * Fits calibration curves through CurveType the way a caller would: build point data, pick a type
 * or transform or weighting, call FitCurve, then query it. Points and Fit are shared with the rule
 * tests through a static import. Results are checked on fit_stats (coefficients, intercept first,
 * and statistics), on data_from_fit, and on FindY, FindX, Rescale and trapezoid integration.
 */
using Brimerel.Informatics.CDS.Processing.CDSCurveFittingUtilities;
using Xunit;

namespace CurveFitting.Tests
{
    /// <summary>One test per job of 021, through CurveType as a caller drives it.</summary>
    public class CurveFitJobTests
    {
        /// <summary>
        /// Takes x,y pairs in order and gives each point weight 1; an odd trailing value is dropped
        /// by the integer division.
        /// </summary>
        internal static CurveData Points(params double[] xy)
        {
            var data = new CurveData(xy.Length / 2);
            for (int i = 0; i < data.num_points; i++)
            {
                data.data[i].x = xy[2 * i];
                data.data[i].y = xy[2 * i + 1];
                data.data[i].weight = 1;
            }
            return data;
        }

        internal static CurveType Fit(CurveFitType type, params double[] xy)
        {
            CurveType curve = CurveType.Create(Points(xy));
            // The type has to be set before FitCurve, since the fit is made for the type in place
            // at that call.
            curve.type = type;
            curve.FitCurve();
            return curve;
        }

        [Fact]
        public void LinearFitOfThreePointsGivesSlopeTwoAndPerfectR2()
        {
            CurveType curve = Fit(CurveFitType.LINEAR, 1, 2, 2, 4, 3, 6);
            // Two coefficients, intercept first: y = 0 + 2x, which passes through every point, so
            // R² is 1.
            Assert.Equal(2, curve.fit_stats.num_coeffs);
            Assert.Equal(0, curve.fit_stats.fit_coeffs[0], 9);
            Assert.Equal(2, curve.fit_stats.fit_coeffs[1], 9);
            Assert.Equal(1, curve.fit_stats.coeff_of_det, 9);
        }

        [Fact]
        public void FindYAndFindXInvertEachOther()
        {
            CurveType curve = Fit(CurveFitType.LINEAR, 1, 2, 2, 4, 3, 6);
            // FindY(2.5) = 2·2.5 = 5, and FindX(4) inverts y = 2x to 2.
            Assert.Equal(5, curve.FindY(2.5), 9);
            Assert.Equal(2, curve.FindX(4), 9);
        }

        [Fact]
        public void LogTransformedYFitsAnExponentialAsALine()
        {
            CurveType curve = CurveType.Create(Points(1, 10, 2, 100, 3, 1000));
            curve.y_transf = Transformation.Create(TransformationType.LOG_TRANSF);
            curve.FitCurve();
            // LOG_TRANSF stores log10 of y, so 10, 100, 1000 become 1, 2, 3 in data_from_fit and
            // the line has slope 1; FindY transforms back: 10^2.5 ≈ 316.227766, and FindX(100)
            // gives 2.
            Assert.Equal(3, curve.data_from_fit.data[2].y, 9);
            Assert.Equal(1, curve.fit_stats.fit_coeffs[1], 9);
            Assert.Equal(316.227766, curve.FindY(2.5), 5);
            Assert.Equal(2, curve.FindX(100), 9);
        }

        [Fact]
        public void InverseXSquaredWeightingPullsTheLineToLowX()
        {
            CurveType curve = CurveType.Create(Points(1, 1, 2, 2, 3, 4));
            curve.weighting = new Weighting(WeightFormula.INV_XSQ_WT);
            curve.FitCurve();
            // The stored weight is 1/x, 0.5 at x = 2; squared in the fit it gives 1, 1/4 and 1/9,
            // and the weighted least squares over those yields slope 35/26 and intercept −5/13.
            Assert.Equal(0.5, curve.data_from_fit.data[1].weight, 12);
            Assert.Equal(35.0 / 26, curve.fit_stats.fit_coeffs[1], 9);
            Assert.Equal(-5.0 / 13, curve.fit_stats.fit_coeffs[0], 9);
        }

        [Fact]
        public void TrapezoidIntegrationAndUnsortedDataThrows()
        {
            var moments = new Moments();
            // Trapezoid from (0,1) to (2,3): 2·(1+3)/2 = 4.
            Assert.Equal(4, moments.Integrate(Points(0, 1, 2, 3), Moments.OrdersOfMoment.SECOND_ORDER));
            var ex = Assert.Throws<CDSCurveFittingException>(() => moments.Integrate(Points(2, 1, 0, 3), Moments.OrdersOfMoment.SECOND_ORDER));
            Assert.Equal("Data not sorted for calculation, sort the data.", ex.Message);
        }

        [Fact]
        public void StatisticsAndEquationOfAnImperfectLine()
        {
            // Fitted line y = 0.5x + 1 gives residuals −0.5, 1, −0.5, so the residual sum of
            // squares is 1.5 against a total of 2: R² = 1 − 1.5/2 = 0.25 and std_err =
            // √(1.5/(3−2)).
            CurveStats stats = Fit(CurveFitType.LINEAR, 1, 1, 2, 3, 3, 2).fit_stats;
            Assert.Equal(0.25, stats.coeff_of_det, 9);
            Assert.Equal(System.Math.Sqrt(1.5), stats.std_err, 9);
            Assert.Equal(1.5, stats.astm_std_err, 9);
            // The formatted equation ends with a space.
            Assert.Equal("y = 0.5x + 1 ", stats.FormatEquation());
        }

        [Fact]
        public void RescaleXAxisMapsXThroughTheCurve()
        {
            CurveType curve = Fit(CurveFitType.LINEAR, 1, 2, 2, 4, 3, 6);
            CurveData input = Points(1, 7, 2, 8);
            CurveData output = new CurveData(2);
            // Each input x is replaced by the curve's y at that x (1→2, 2→4) while y is left as it
            // was.
            curve.Rescale(AxesToScale.LB_X_AXIS, ref input, ref output);
            Assert.Equal(2, output.data[0].x, 9);
            Assert.Equal(4, output.data[1].x, 9);
            Assert.Equal(8, output.data[1].y);
        }
    }
}
