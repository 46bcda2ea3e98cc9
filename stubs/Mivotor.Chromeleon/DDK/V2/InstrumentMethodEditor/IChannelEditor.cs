// Stand-in for the host kit's editor of one channel in a channel grid (V2 editor).
using System;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor
{
    public interface IChannelEditor
    {
        string Name { get; }
        IChannelDescription ChannelDescription { get; }
        /// <summary>True when the method acquires the channel.</summary>
        bool Activated { get; set; }
        /// <summary>Raised before the activation changes.</summary>
        event EventHandler<EventArgs> ActivatedChanging;
        /// <summary>The time the channel's acquisition starts (its AcqOn step).</summary>
        IAcquisitionTimeEditor AcquisitionOnEditor { get; }
        /// <summary>The time the channel's acquisition stops (its AcqOff step).</summary>
        IAcquisitionTimeEditor AcquisitionOffEditor { get; }
        event EventHandler<EventArgs> ActivatedChanged;
    }
}
