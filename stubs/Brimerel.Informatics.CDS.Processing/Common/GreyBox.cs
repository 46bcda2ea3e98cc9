// Stand-in for Brimerel.Informatics.CDS.Processing.Common.GreyBox and GreyBoxTest (maker's library):
// the switch that selects which detailed test output the processing code writes to standard output.
using System;

namespace Brimerel.Informatics.CDS.Processing.Common
{
    public enum GreyBoxTest : uint
    {
        None = 0,
        FullPeakIdentificationOutput = 1,
        DetailedCalibrationData = 2
    }

    public static class GreyBox
    {
        /// <summary>The output selected; None writes nothing.</summary>
        public static GreyBoxTest GreyValue { get; set; }

        public static void Write(string format, params object[] args)
        {
            Console.Write(format, args);
        }

        public static void WriteLine(string format, params object[] args)
        {
            Console.WriteLine(format, args);
        }
    }
}
