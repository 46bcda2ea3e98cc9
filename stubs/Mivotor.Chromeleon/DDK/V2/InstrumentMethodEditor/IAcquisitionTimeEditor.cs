// Stand-in for the host kit's editor of a channel's acquisition start or stop time (V2 editor).
namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor
{
    public interface IAcquisitionTimeEditor
    {
        /// <summary>True while the time is the one a new method gives it.</summary>
        bool Default { get; }
        /// <summary>Puts the time back to the one a new method gives it.</summary>
        void SetDefault();
    }
}
