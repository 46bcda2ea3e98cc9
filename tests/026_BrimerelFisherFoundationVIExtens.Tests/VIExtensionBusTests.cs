/*
 * Drives an in-process ViextBus, which carries a VIExtensionService with its
 * EnterpriseServiceAccessor and named test extensions on session channels. The tests cover
 * registration and the extension lists it yields, extension events reaching the host and their
 * addressees, host messages, and request–response pairing by request id. They also cover the
 * accessor's stored responses, pings, and channels leaving on close or fault, plus the
 * device-user-control XML helper and FileSerializer. xUnit builds a new instance per test, so each
 * test gets a freshly opened bus that Dispose tears down. Delivery is asynchronous, so received
 * messages are read through the polling Arrived helper.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using BrimerelFisher.Foundation.Acquisition;
using BrimerelFisher.Foundation.VIExtension;
using Host;
using Xunit;

namespace Tests
{
    /// <summary>The bus as the viext start drives it: VIExtensionService with its accessor, extensions on session channels.</summary>
    public class VIExtensionBusTests : IDisposable
    {
        private readonly ViextBus _bus = new ViextBus();

        public VIExtensionBusTests()
        {
            _bus.Open();
        }

        public void Dispose()
        {
            _bus.Dispose();
        }

        /// <summary>What reached the extension; the service's own ping pass at start may add a ping, which is left out unless asked for.</summary>
        private static List<string> Arrived(ViextExtension extension, int count, string kind = "from")
        {
            // Received is read under a lock on itself. Only entries starting with kind are kept,
            // so "from" messages and "pinged" entries are counted separately.
            Func<List<string>> arrived = () => { lock (extension.Received) return extension.Received.Where(s => s.StartsWith(kind)).ToList(); };
            // Polls up to 500 times at 10 ms, about five seconds, until count entries are there.
            // On timeout it returns what it has and leaves the failure to the assertion.
            for (int i = 0; i < 500 && arrived().Count < count; i++)
                Thread.Sleep(10);
            // The extra 50 ms lets surplus deliveries land, so a test expecting one entry or none
            // can see unwanted extras. With a count of 0 the loop is skipped and this is the only
            // wait.
            Thread.Sleep(50);
            return arrived();
        }

        private string[] Extensions(string name)
        {
            // The service lists extensions as guid strings; each is turned back into a readable
            // name through PeerType.
            return _bus[name].Call(s => s.GetExtensionList()).Select(s => ViextBus.Name(new PeerType(new Guid(s)))).ToArray();
        }

        [Fact]
        public void Register_lists_default_and_entity_extensions_and_refuses_unknown_types()
        {
            Assert.True(_bus.Register("sampler", "AllDevices"));
            Assert.True(_bus.Register("pump", "FUSIONID_0001_0002"));
            string entity = SystemIdentityUtility.ToDeterministicGuid("FUSIONID_0001_0002").ToString();

            // The sampler sees its default AllDevices type plus the pump's entity. The entity's
            // guid is derived deterministically from FUSIONID_0001_0002, and the entity-mode list
            // holds only that guid.
            Assert.Equal(new[] { "AllDevices", "entity " + entity }, Extensions("sampler"));
            Assert.Equal(new[] { entity }, _bus["sampler"].Call(s => s.GetEntityModeExtensionList()));
            Assert.True(_bus["pump"].Call(s => s.DeviceExists(PeerType.AllDevices.StringRepresentation)));
            // DeviceExists is false for Applications, which no extension registered in this test.
            Assert.False(_bus["pump"].Call(s => s.DeviceExists(PeerType.Applications.StringRepresentation)));
            // Registering a random guid as a type is refused.
            Assert.False(_bus["pump"].Call(s => s.Register(Guid.NewGuid().ToString(), false)));
        }

        [Fact]
        public void An_extension_event_reaches_the_host_and_the_addressees_but_not_its_sender()
        {
            _bus.Register("sampler", "AllDevices");
            _bus.Register("app", "Applications");
            // An empty request id goes with a plain Register exchange sent from the sampler to
            // All.
            _bus.Send("sampler", "All", "injection done", ExchangeType.Register, Guid.Empty);

            Assert.Equal(new[] { "from AllDevices: Register Text 'injection done'" }, Arrived(_bus["app"], 1));
            // The sender gets nothing back. A count of 0 means only the 50 ms settle wait is spent
            // before checking.
            Assert.Empty(Arrived(_bus["sampler"], 0));
            // The host's Requests holds exactly one RaiseEvent. Parameter 0 is the addressee list
            // as JSON peer types, and parameter 1 is the message whose body is checked.
            CommandSignature command = _bus.Requests.Single();
            Assert.Equal(VIExtensionMethod.RaiseEvent, command.MethodName);
            Assert.Equal(PeerType.AllDevices, command.Originator);
            Assert.Equal(new[] { new DataContractPeerType(PeerType.All).JSon }, (string[])command.Parameters[0]);
            Assert.Equal("injection done", new VIExtensionMessage((string)command.Parameters[1]).MessageBody);
        }

        [Fact]
        public void An_unregistered_caller_or_an_empty_message_raises_nothing()
        {
            _bus.Register("app", "Applications");
            // The stranger's extension is never registered, so its event is dropped. The app's
            // calls with an empty addressee list and with an empty message are dropped too.
            var stranger = new ViextExtension("stranger", _bus.Service);
            var transport = new VIExtensionMessageTransport(Guid.Empty, new VIExtensionMessage(DateTime.Now, null, ExchangeType.Register, "Text", "x").XmlMessage);
            stranger.Call(s => { s.RaiseEvent(new[] { new DataContractPeerType(PeerType.All).JSon }, transport.ToXml()); return true; });
            _bus["app"].Call(s => { s.RaiseEvent(new string[0], transport.ToXml()); s.RaiseEvent(new[] { "x" }, ""); return true; });

            // There is nothing positive to wait for here, so a fixed 300 ms pause comes before
            // asserting the host saw no requests.
            Thread.Sleep(300);
            Assert.Empty(_bus.Requests);
        }

        [Fact]
        public void A_host_message_reaches_only_the_matching_extensions()
        {
            _bus.Register("sampler", "AllDevices");
            _bus.Register("app", "Applications");
            _bus.HostSend("Applications", "for applications");
            _bus.HostSend("AllDevices", "for everyone");

            Assert.Equal(new[] { "from PlatformEnterpriseService: Register Text 'for applications'", "from PlatformEnterpriseService: Register Text 'for everyone'" },
                Arrived(_bus["app"], 2).OrderBy(s => s));
            // The Applications message reaches only the app; the AllDevices message reaches both.
            Assert.Equal(new[] { "from PlatformEnterpriseService: Register Text 'for everyone'" }, Arrived(_bus["sampler"], 1));
        }

        [Fact]
        public void A_response_carries_the_request_id_back_to_the_requester()
        {
            _bus.Register("pump", "FUSIONID_0001_0002");
            _bus.Register("app", "Applications");
            Guid id = Guid.NewGuid();
            _bus.Send("app", "FUSIONID_0001_0002", "what is the flow", ExchangeType.Request, id);
            Arrived(_bus["pump"], 1);
            // The pump records the id of the request it received.
            Assert.Equal(id, _bus["pump"].LastRequestId);

            // Sending that id back with a Response lets the app see the answer tagged with the
            // pump's entity name and the original request id.
            _bus.Send("pump", "Applications", "1.0", ExchangeType.Response, _bus["pump"].LastRequestId);
            Assert.Equal(new[] { "from entity " + SystemIdentityUtility.ToDeterministicGuid("FUSIONID_0001_0002") + ": Response Text '1.0' request " + id }, Arrived(_bus["app"], 1));
        }

        [Fact]
        public void The_accessor_returns_a_stored_response_once_and_only_when_asked_for()
        {
            var accessor = new EnterpriseServiceAccessor();
            // The handler answers at once, through ProcessResponse, with the session id of the
            // request it was given.
            accessor.OnVIExtensionRequestHandler += (s, e) => accessor.ProcessResponse(this, new VIExtensionResponseArgs(DateTime.Now, e.SessionId, "answer " + e.Command.MethodName));

            // A stored answer is returned only when RequireReturnValue is set. A fresh accessor
            // with no handler returns null even when an answer is asked for.
            Assert.Equal("answer DeviceExists", accessor.SendRequest(new CommandSignature { MethodName = VIExtensionMethod.DeviceExists, RequireReturnValue = true }));
            Assert.Null(accessor.SendRequest(new CommandSignature { MethodName = VIExtensionMethod.Log, RequireReturnValue = false }));
            Assert.Null(new EnterpriseServiceAccessor().SendRequest(new CommandSignature { RequireReturnValue = true }));
        }

        [Fact]
        public void Pings_reach_the_addressees_and_closed_or_faulted_channels_leave_the_list()
        {
            _bus.Register("sampler", "AllDevices");
            _bus.Register("app", "Applications");
            _bus.Register("pump", "FUSIONID_0001_0002");
            // Waits for the service's start-up ping pass, then takes the existing ping counts as a
            // baseline, so only the new ping is counted.
            Thread.Sleep(200);
            int app = Arrived(_bus["app"], 0, "pinged").Count, sampler = Arrived(_bus["sampler"], 0, "pinged").Count;
            // A ping addressed to Applications adds exactly one entry for the app and none for the
            // sampler.
            _bus.Accessor.OnPinged(PeerType.PlatformEnterpriseService, new List<PeerType> { PeerType.Applications });
            Assert.Equal(app + 1, Arrived(_bus["app"], app + 1, "pinged").Count);
            Assert.Equal(sampler, Arrived(_bus["sampler"], 0, "pinged").Count);

            _bus["pump"].Channel.Fault();
            _bus.Close("sampler");
            // After the pump's channel faults and the sampler closes, only Applications is left in
            // the list.
            Assert.Equal(new[] { "Applications" }, Extensions("app"));
            Assert.True(_bus.Accessor.AnyExtensionDeviceConnected);
            _bus.Close("app");
            // AnyExtensionDeviceConnected reads false only once the app's channel is closed too.
            Assert.False(_bus.Accessor.AnyExtensionDeviceConnected);
        }

        [Fact]
        public void The_device_user_control_event_xml_goes_both_ways()
        {
            var e = new DeviceUserControlEvent("WpfDeviceStatus.dll");
            e.Add("StatusValue", "Ready");
            e.Add("ScanSpeedValue", 12.5);
            string xml = XmlDeviceUserControlEventHelper.CreateDeviceUserControlEvent(e);

            var helper = new XmlDeviceUserControlEventHelper(xml);
            Assert.Equal("WpfDeviceStatus.dll", helper.DeviceUserControlId);
            // After the round trip every property value is a string, so 12.5 comes back as "12.5".
            Assert.Equal(new Dictionary<string, string> { { "StatusValue", "Ready" }, { "ScanSpeedValue", "12.5" } }, helper.EventProperties);
            Assert.Equal("empty", new XmlDeviceUserControlEventHelper(XmlDeviceUserControlEventHelper.CreateDeviceUserControlEvent(new DeviceUserControlEvent("empty"))).DeviceUserControlId);
            // An event without properties keeps its id. Null XML yields an empty id instead of
            // throwing.
            Assert.Equal("", new XmlDeviceUserControlEventHelper(null).DeviceUserControlId);
        }

        [Fact]
        public void File_bytes_are_written_and_read_back()
        {
            string path = Path.GetTempFileName();
            // Writing three bytes returns true and reads back unchanged, while writing an empty
            // array returns false.
            Assert.True(FileSerializer.ToFile(path, new byte[] { 1, 2, 3 }));
            Assert.Equal(new byte[] { 1, 2, 3 }, FileSerializer.ToStream(path));
            Assert.False(FileSerializer.ToFile(path, new byte[0]));
            File.Delete(path);
            // Reading a deleted file returns null rather than throwing.
            Assert.Null(FileSerializer.ToStream(path));
        }
    }
}
