// Stand-in for the host kit's questions about an edited method (V2).
namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor
{
    public interface IMethodQueries
    {
        /// <summary>True when the method acquires the channel (it holds the channel's AcqOn step).</summary>
        bool IsChannelActivated(IChannelDescription channel);
    }
}
