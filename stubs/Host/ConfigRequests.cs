// Stand-in for the drivers the project lacks: the host's own answers to what their configuration dialogs ask.
using System;
using System.IO.Ports;

namespace Host
{
    /// <summary>Answers a configuration dialog's request where the project has no driver for its DriverID.</summary>
    public static class ConfigRequests
    {
        public static string Answer(string request)
        {
            switch (request)
            {
                case "ListComPorts":
                    // The serial ports of this machine, '#'-separated, as the drivers list them.
                    return string.Join("#", SerialPort.GetPortNames());
                default:
                    throw new NotSupportedException("no answer to " + request);
            }
        }
    }
}
