// Stand-in for the host kit's IDriverSendReceive: text requests (e.g. from a configuration dialog) answered by the driver.
namespace Mivotor.Chromeleon.DDK
{
    public interface IDriverSendReceive
    {
        void OnSendReceive(IDDK cmDDK, string inputString, out string outputString);
    }
}
