// Stand-in for the host kit's editor of a channel's acquisition start or stop time (V2 editor).
using Mivotor.Chromeleon.DDK.V2.Symbols;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor
{
    public interface IAcquisitionTimeEditor
    {
        /// <summary>The time (min) of the channel's AcqOn or AcqOff step; setting it moves the step; null while the channel is not acquired.</summary>
        INumericSymbolValue AcquisitionTimeValue { get; }
        /// <summary>True without a step, or with the step at its default time.</summary>
        bool Default { get; }
        /// <summary>Puts the step back at its default time (AcqOn 0, AcqOff where the other channels stop).</summary>
        void SetDefault();
    }
}
