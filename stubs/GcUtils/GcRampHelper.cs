// Stand-in for the maker's GcUtils.GcRampHelper: the ramp syntax (rates, iso times, limits) a GC driver gives a struct symbol.
using Mivotor.Chromeleon.Symbols;

namespace GcUtils
{
    public static class GcRampHelper
    {
        public class RampAttributes
        {
            public int MaxRampNo { get; set; }
            public int RateDigits { get; set; }
            public double RateStep { get; set; }
            public float RateMaximum { get; set; }
            public float CoolingRateMax { get; set; }
            public float RateConversionFactor { get; set; }
            public float IsoTimeMax { get; set; }
            public int IsoTimeDigits { get; set; }
            public float IsoTimeEpsilon { get; set; }
            public float IsoTimeRound { get; set; }
            public float IsoTimeStep { get; set; }

            /// <summary>One ramp, rates and iso times to two digits in steps of 0.01.</summary>
            public void ApplyDefaultValues()
            {
                MaxRampNo = 1;
                RateDigits = 2;
                RateStep = 0.01;
                RateMaximum = 100;
                CoolingRateMax = 100;
                RateConversionFactor = 1;
                IsoTimeMax = 999;
                IsoTimeDigits = 2;
                IsoTimeEpsilon = 0.005f;
                IsoTimeRound = 0.005f;
                IsoTimeStep = 0.01f;
            }

            /// <summary>Hands the ramp syntax to the host's method editor, which is not rebuilt (README): nothing here reads it.</summary>
            public void AttachGcRampAttributesToSymbol(ISymbol symbol)
            {
            }
        }
    }
}
