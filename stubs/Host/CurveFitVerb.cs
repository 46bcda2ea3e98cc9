// The start of part 021 (curve fitting): fits a calibration curve to points the user gives and
// evaluates it, or integrates the points as a trace.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Brimerel.Informatics.CDS.Processing.CDSCurveFittingUtilities;

namespace Host
{
    /// <summary>
    /// <c>curvefit [type=LINEAR] [zero] [reps] [weight=NO_WT] [xtransf=NO_TRANSF] [ytransf=NO_TRANSF]
    /// [overfit=OVER_ADJUST] [lo=CURVE_EXTRAP] [hi=CURVE_EXTRAP] [lolim=%] [hilim=%] [findy=X]... [findx=Y]...
    /// [rescale=LB_X_AXIS|LB_Y_AXIS] [integrate=ORDER] FILE|x,y...</c>; FILE holds one point "x y" or "x,y" a line.
    /// </summary>
    public static class CurveFitVerb
    {
        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        public static int Run(string[] args)
        {
            try
            {
                return Fit(args);
            }
            catch (CDSCurveFittingException ex)
            {
                Console.WriteLine("error: " + ex.Message);
                return 1;
            }
        }

        private static int Fit(string[] args)
        {
            var opts = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
            var points = new List<double[]>();
            foreach (string arg in args)
            {
                int eq = arg.IndexOf('=');
                if (eq > 0)
                    Add(opts, arg.Substring(0, eq), arg.Substring(eq + 1));
                else if (arg == "zero" || arg == "reps")
                    Add(opts, arg, "");
                else if (File.Exists(arg))
                    foreach (string line in File.ReadAllLines(arg))
                        AddPoint(points, line);
                else
                    AddPoint(points, arg);
            }
            if (points.Count == 0)
            {
                Console.Error.WriteLine("usage: curvefit [options] FILE|x,y ... (see CurveFitVerb.cs)");
                return 2;
            }
            var data = new CurveData(points.Count);
            for (int i = 0; i < points.Count; i++)
            {
                data.data[i].x = points[i][0];
                data.data[i].y = points[i][1];
                data.data[i].weight = points[i].Length > 2 ? points[i][2] : 1.0;
            }
            if (opts.ContainsKey("integrate"))
            {
                double corrected = 0;
                var order = Parse<Moments.OrdersOfMoment>(opts, "integrate", Moments.OrdersOfMoment.SECOND_ORDER);
                double area = new Moments().Integrate(data, order, ref corrected);
                Console.WriteLine("integral ({0}) = {1}, corrected area = {2}", order, F(area), F(corrected));
                return 0;
            }

            CurveType curve = CurveType.Create(data);
            curve.type = Parse(opts, "type", CurveFitType.LINEAR);
            curve.force_zero = opts.ContainsKey("zero");
            curve.use_reps = opts.ContainsKey("reps");
            curve.weighting = new Weighting(Parse(opts, "weight", WeightFormula.NO_WT));
            curve.x_transf = Transformation.Create(Parse(opts, "xtransf", TransformationType.NO_TRANSF));
            curve.y_transf = Transformation.Create(Parse(opts, "ytransf", TransformationType.NO_TRANSF));
            curve.overfit_action = Parse(opts, "overfit", OverFitActions.OVER_ADJUST);
            curve.lo_extrap = Parse(opts, "lo", Extrapolation.CURVE_EXTRAP);
            curve.hi_extrap = Parse(opts, "hi", Extrapolation.CURVE_EXTRAP);
            curve.lo_lim = opts.ContainsKey("lolim") ? double.Parse(opts["lolim"][0], Inv) : 0;
            curve.hi_lim = opts.ContainsKey("hilim") ? double.Parse(opts["hilim"][0], Inv) : 0;

            curve.FitCurve();
            CurveData fitted = curve.data_from_fit;
            Console.WriteLine("fitted points (transformed x, y, weight):");
            for (int i = 0; i < fitted.num_points; i++)
                Console.WriteLine("  {0}\t{1}\t{2}", F(fitted.data[i].x), F(fitted.data[i].y), F(fitted.data[i].weight));
            CurveStats stats = curve.fit_stats;
            Console.WriteLine("type: {0}, through origin: {1}", curve.type, curve.force_zero);
            var coeffs = new List<string>();
            for (int i = 0; stats.fit_coeffs != null && i < stats.num_coeffs; i++)
                coeffs.Add(F(stats.fit_coeffs[i]));
            Console.WriteLine("coefficients: [{0}]", string.Join(", ", coeffs));
            Console.WriteLine("r2: {0}, std error: {1}, ASTM std error: {2}", F(stats.coeff_of_det), F(stats.std_err), F(stats.astm_std_err));
            if (curve.type != CurveFitType.SPLINE && curve.type != CurveFitType.STEPPED)
                Console.WriteLine("equation: {0}", stats.FormatEquation());
            foreach (string x in Values(opts, "findy"))
                Report("FindY(" + x + ")", () => curve.FindY(double.Parse(x, Inv)));
            foreach (string y in Values(opts, "findx"))
                Report("FindX(" + y + ")", () => curve.FindX(double.Parse(y, Inv)));
            if (opts.ContainsKey("rescale"))
            {
                CurveData output = new CurveData(data.num_points);
                CurveData input = data;
                curve.Rescale(Parse(opts, "rescale", AxesToScale.LB_NONE), ref input, ref output);
                Console.WriteLine("rescaled points:");
                for (int i = 0; i < output.num_points; i++)
                    Console.WriteLine("  {0}\t{1}", F(output.data[i].x), F(output.data[i].y));
            }
            return 0;
        }

        private static void Report(string what, Func<double> find)
        {
            try
            {
                Console.WriteLine("{0} = {1}", what, F(find()));
            }
            catch (CDSCurveFittingException ex)
            {
                Console.WriteLine("{0}: {1}", what, ex.Message);
            }
        }

        private static void AddPoint(List<double[]> points, string text)
        {
            string[] parts = text.Split(new[] { ',', ' ', '\t', ';' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length < 2 || parts[0].StartsWith("#"))
                return;
            var p = new double[parts.Length];
            for (int i = 0; i < parts.Length; i++)
                p[i] = double.Parse(parts[i], Inv);
            points.Add(p);
        }

        private static void Add(Dictionary<string, List<string>> opts, string key, string value)
        {
            if (!opts.ContainsKey(key))
                opts[key] = new List<string>();
            opts[key].Add(value);
        }

        private static IEnumerable<string> Values(Dictionary<string, List<string>> opts, string key)
        {
            return opts.ContainsKey(key) ? opts[key] : new List<string>();
        }

        private static T Parse<T>(Dictionary<string, List<string>> opts, string key, T fallback) where T : struct
        {
            return opts.ContainsKey(key) ? (T)Enum.Parse(typeof(T), opts[key][0], true) : fallback;
        }

        private static string F(double v)
        {
            return v.ToString("G6", Inv);
        }
    }
}
