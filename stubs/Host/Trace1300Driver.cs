// Stand-in for the TRACE 1300 GC driver (DriverID "TRACE1300Series"), which the project lacks: answers its configuration dialog (033).
using System;
using System.IO;
using System.Linq;
using Mivotor.Chromeleon.DDK;
using Trace1300Utils;

namespace Host
{
    /// <summary>
    /// Answers the dialog's serialized requests as the driver would: the demo files (those in the folder
    /// <see cref="ConfigRequests.SimulationDirVariable"/> names), the GC's configuration (the one the driver holds,
    /// as the instrument reports it), and taking a new configuration.
    /// </summary>
    [DriverID("TRACE1300Series")]
    public class Trace1300Driver : IDriver, IDriverSendReceive
    {
        private readonly ConfigHelper m_Helper = new ConfigHelper();

        public string Configuration { get; set; }

        public void Init(IDDK ddk)
        {
        }

        public void Connect()
        {
        }

        public void Disconnect()
        {
        }

        public void Exit()
        {
        }

        public void OnSendReceive(IDDK cmDDK, string inputString, out string outputString)
        {
            var helper = new SendReceiveHelper();
            SendReceiveRequest request = helper.Deserialize(inputString);
            request.Success = true;
            switch (request.RequestType)
            {
                case SendReceiveRequestType.RequestFileNames:
                    string dir = Environment.GetEnvironmentVariable(ConfigRequests.SimulationDirVariable);
                    request.DemoFileNames = dir == null || !Directory.Exists(dir) ? new System.Collections.Generic.List<string>()
                        : Directory.GetFiles(dir).Select(Path.GetFileName).OrderBy(f => f).ToList();
                    break;
                case SendReceiveRequestType.GetConfiguration:
                    request.Config = m_Helper.ExtractConfiguration(Configuration);
                    break;
                case SendReceiveRequestType.SetConfiguration:
                    Configuration = m_Helper.SetConfiguration(Configuration, request.Config);
                    break;
            }
            Console.WriteLine("trace1300 driver: " + request.RequestType + " -> " + (request.Success ? "success" : request.ErrorMessage));
            outputString = helper.Serialize(request);
        }
    }
}
