// Stand-in for the host kit's detector of the instrument system (V2).
using System;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor
{
    public interface IDetector
    {
        IChannelDescriptionCollection Channels { get; }
        /// <summary>True when the method uses the detector.</summary>
        bool Selected { get; }
        event EventHandler SelectedChanged;
    }
}
