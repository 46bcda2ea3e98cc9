// Stand-in for the maker's GcUtils.GcRampHelper: the ramp syntax (rates, iso times, limits) a GC driver gives a struct symbol.
using System.Runtime.CompilerServices;
using Mivotor.Chromeleon.Symbols;

namespace GcUtils
{
    public static class GcRampHelper
    {
        private static readonly ConditionalWeakTable<ISymbol, RampAttributes> Attached = new ConditionalWeakTable<ISymbol, RampAttributes>();

        /// <summary>The ramp attributes attached to the symbol, or null.</summary>
        public static RampAttributes Of(ISymbol symbol)
        {
            RampAttributes attributes;
            return Attached.TryGetValue(symbol, out attributes) ? attributes : null;
        }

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

            public void AttachGcRampAttributesToSymbol(ISymbol symbol)
            {
                Attached.Remove(symbol);
                Attached.Add(symbol, this);
            }
        }
    }
}
