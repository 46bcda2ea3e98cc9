// Stand-in for the host kit's PortTypes: the kinds of port a configuration dialog may ask the host to list.
namespace Mivotor.Chromeleon.DDK
{
    public enum PortTypes
    {
        SerialPort,
        PumpStroke,
        Input,
    }
}
