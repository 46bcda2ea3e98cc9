// Stand-in for the host kit's description of a data channel (V2).
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor
{
    public interface IChannelDescription
    {
        ISymbol Symbol { get; }
        /// <summary>A new method acquires the channel.</summary>
        bool InitiallyActivated { get; set; }
        /// <summary>The channel's command that starts its acquisition.</summary>
        ICommand AcquisitionOnCommand { get; }
        string Name { get; }
        /// <summary>An editor of the channel's acquisition in the component's method.</summary>
        IChannelEditor CreateChannelEditor(IEditorComponent component);
    }
}
