// Stand-in for Brimerel.Informatics.CDS.Processing.CDSMathsUtilities.CDSMaths (the maker's maths library):
// the members 021 and 011 call, doing the real calculations.
using System;
using System.Globalization;

namespace Brimerel.Informatics.CDS.Processing.CDSMathsUtilities
{
    public static class CDSMaths
    {
        /// <summary>Marker of a result that was not calculated; no real result takes this value.</summary>
        public const double NOT_CALCULATED = -1.0e30;

        /// <summary>Relative spacing of doubles (machine epsilon).</summary>
        public const double PY_DOUBLE_DIFF = 2.220446049250313e-16;

        // Two values are equal when they differ by less than this many epsilons of the larger
        // magnitude, or of 1 for magnitudes below 1.
        private const double EQUAL_TOLERANCE = 1000 * PY_DOUBLE_DIFF;

        public static bool Equal(double a, double b)
        {
            if (a == b)
                return true;
            double scale = Math.Max(1.0, Math.Max(Math.Abs(a), Math.Abs(b)));
            return Math.Abs(a - b) <= EQUAL_TOLERANCE * scale;
        }

        /// <summary>a / b, or 0 where b is zero.</summary>
        public static double Div(double a, double b)
        {
            return Equal(b, 0.0) ? 0.0 : a / b;
        }

        public static double Sqr(double x) { return x * x; }

        public static double Sqrt(double x) { return Math.Sqrt(x); }

        /// <summary>x to a whole power by repeated multiplication; negative powers give 1 / x^-n.</summary>
        public static double IntPow(double x, int n)
        {
            double result = 1.0;
            for (int i = Math.Abs(n); i > 0; --i)
                result *= x;
            return n < 0 ? Div(1.0, result) : result;
        }

        public static double Log(double x) { return Math.Log10(x); }

        public static double Ln(double x) { return Math.Log(x); }

        public static double Exp(double x) { return Math.Exp(x); }

        public static double Antilog(double x) { return Math.Pow(10.0, x); }

        /// <summary>1 / x, or 0 where x is zero.</summary>
        public static double Inv(double x) { return Div(1.0, x); }

        /// <summary>1 / sqrt(x), or 0 where x is zero.</summary>
        public static double InvSqrt(double x) { return Div(1.0, Math.Sqrt(x)); }

        /// <summary>
        /// Solves a x = b over the top-left n by n block by Gauss-Jordan elimination with partial
        /// pivoting: b is replaced by the solution and that block of a by its inverse.
        /// </summary>
        public static void GaussJordan(ref double[,] a, ref double[] b, int n)
        {
            var inv = new double[n, n];
            var m = new double[n, n];
            var x = new double[n];
            for (int i = 0; i < n; i++)
            {
                x[i] = b[i];
                inv[i, i] = 1.0;
                for (int j = 0; j < n; j++)
                    m[i, j] = a[i, j];
            }
            for (int col = 0; col < n; col++)
            {
                int pivot = col;
                for (int r = col + 1; r < n; r++)
                    if (Math.Abs(m[r, col]) > Math.Abs(m[pivot, col]))
                        pivot = r;
                if (m[pivot, col] == 0.0)
                    throw new ArithmeticException("GaussJordan: singular matrix");
                if (pivot != col)
                {
                    for (int j = 0; j < n; j++)
                    {
                        Swap(ref m[pivot, j], ref m[col, j]);
                        Swap(ref inv[pivot, j], ref inv[col, j]);
                    }
                    Swap(ref x[pivot], ref x[col]);
                }
                double p = m[col, col];
                for (int j = 0; j < n; j++)
                {
                    m[col, j] /= p;
                    inv[col, j] /= p;
                }
                x[col] /= p;
                for (int r = 0; r < n; r++)
                {
                    if (r == col || m[r, col] == 0.0)
                        continue;
                    double f = m[r, col];
                    for (int j = 0; j < n; j++)
                    {
                        m[r, j] -= f * m[col, j];
                        inv[r, j] -= f * inv[col, j];
                    }
                    x[r] -= f * x[col];
                }
            }
            for (int i = 0; i < n; i++)
            {
                b[i] = x[i];
                for (int j = 0; j < n; j++)
                    a[i, j] = inv[i, j];
            }
        }

        private static void Swap(ref double a, ref double b)
        {
            double t = a;
            a = b;
            b = t;
        }

        /// <summary>
        /// value to sigFigs significant figures (invariant culture); where that text is longer
        /// than maxLength it is written in exponent form.
        /// </summary>
        public static string FormatSigFigs(double value, int sigFigs, int maxLength)
        {
            string s = value.ToString("G" + sigFigs, CultureInfo.InvariantCulture);
            if (s.Length > maxLength)
                s = value.ToString("0." + new string('#', Math.Max(sigFigs - 1, 0)) + "E+0", CultureInfo.InvariantCulture);
            return s;
        }

        /// <summary>value to 6 significant figures, as test output writes it.</summary>
        public static string FormatTestSigFigs(double value)
        {
            return FormatSigFigs(value, 6, 12);
        }
    }
}
