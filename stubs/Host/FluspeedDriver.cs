// Stand-in for the Fluspeed pump driver (DriverID "Brimerel.PumpLPG3400XRS"), which the project lacks: answers its configuration dialog (013).
using System;
using System.Linq;
using Flux.Chromeleon.Fluspeed.Shared;
using Flux.Rheos.Driver;
using Mivotor.Chromeleon.DDK;

namespace Host
{
    /// <summary>
    /// Answers the dialog's compressed, serialized requests as the driver would: the device enumeration finds one
    /// simulated pump, and the hardware capabilities are those of the pump on the connection asked about.
    /// </summary>
    [DriverID("Brimerel.PumpLPG3400XRS")]
    public class FluspeedDriver : IDriverSendReceive
    {
        /// <summary>The pumps this host finds: one simulated pump with four digital inputs.</summary>
        public static readonly DeviceInfo[] Devices =
        {
            new DeviceInfo
            {
                ConnectionInfo = new ConnectionInfo { CommType = new CommType { Code = CommTypeCode.Simulated }, Address = "FLUSPEED-SIM-1" },
                HardwareCapabilities = new HardwareCapabilities { DigInCount = 4 },
            },
        };

        public void OnSendReceive(IDDK cmDDK, string inputString, out string outputString)
        {
            var request = ObjectSerializer.Deserialize<SendReceiveRequest>(StringCompressor.Decompress(inputString));
            var response = new SendReceiveResponse { Code = SendReceiveResponse.ResponseCode.Success };
            if (request.Code == SendReceiveRequest.RequestCode.DeviceEnumeration)
            {
                response.Response = ObjectSerializer.Serialize(new DeviceEnumerationResponse { DeviceInfos = Devices.ToList() });
            }
            else
            {
                var connection = ObjectSerializer.Deserialize<HardwareCapabilitiesRequest>(request.Request).ConnectionInfo;
                DeviceInfo device = Devices.FirstOrDefault(d => d.ConnectionInfo.ToString() == connection.ToString());
                if (device == null)
                {
                    response.Code = SendReceiveResponse.ResponseCode.Failure;
                    response.Description = "No pump at " + connection;
                }
                else
                {
                    response.Response = ObjectSerializer.Serialize(new HardwareCapabilitiesResponse { HardwareCapabilities = device.HardwareCapabilities });
                }
            }
            Console.WriteLine("fluspeed driver: " + request.Code + " -> " + response.Code + " " + (response.Description ?? response.Response));
            outputString = StringCompressor.Compress(ObjectSerializer.Serialize(response));
        }
    }
}
