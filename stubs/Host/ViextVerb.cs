// Start of 026 (BrimerelFisher.Foundation.VIExtension): hosts the VI extension service as the enterprise
// host does and drives extensions on it from a script.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.ServiceModel;
using System.Text;
using System.Threading;
using BrimerelFisher.Foundation.Acquisition;
using BrimerelFisher.Foundation.VIExtension;

namespace Host
{
    /// <summary>
    /// <c>viext [SCRIPT]</c>: runs the script's lines (else standard input):
    /// <c>open</c> (a VIExtensionService with its EnterpriseServiceAccessor; its own net.pipe endpoint does
    /// not work under Mono, so each extension reaches it in this process through a ViextChannel),
    /// <c>register NAME TYPE</c> (an extension with its session channel; TYPE is a default peer type such as
    /// AllDevices, any other text an entity-mode id), <c>list NAME</c>, <c>exists NAME TYPE</c>,
    /// <c>event NAME TO TEXT</c>, <c>request NAME TO TEXT</c>, <c>respond NAME TO TEXT</c> (to the last
    /// request NAME received), <c>send TO TEXT</c> (host to extensions), <c>ping TO</c>, <c>log NAME TEXT</c>,
    /// <c>close NAME</c>, <c>wait MS</c>. The host prints each request the service forwards to it and
    /// hands a RaiseEvent on to its addressees, as the enterprise bus does; each extension prints what arrives.
    /// </summary>
    public static class ViextVerb
    {
        public static int Run(string[] args)
        {
            Trace.Listeners.Add(new ConsoleTraceListener());
            TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
            using (var bus = new ViextBus())
            {
                string line;
                while ((line = input.ReadLine()) != null)
                {
                    string[] w = line.Trim().Split(new[] { ' ' }, 4, StringSplitOptions.RemoveEmptyEntries);
                    if (w.Length == 0 || w[0].StartsWith("#"))
                        continue;
                    string a = w.Length > 1 ? w[1] : "", b = w.Length > 2 ? w[2] : "", c = w.Length > 3 ? w[3] : "";
                    switch (w[0])
                    {
                        case "open": bus.Open(); break;
                        case "register": bus.Register(a, b); break;
                        case "list": bus.List(a); break;
                        case "exists": Console.WriteLine(a + ": exists " + b + " = " + bus[a].Call(s => s.DeviceExists(ViextBus.Peer(b).StringRepresentation))); break;
                        case "event": bus.Send(a, b, c, ExchangeType.Register, Guid.Empty); break;
                        case "request": bus.Send(a, b, c, ExchangeType.Request, Guid.NewGuid()); break;
                        case "respond": bus.Send(a, b, c, ExchangeType.Response, bus[a].LastRequestId); break;
                        case "send": bus.HostSend(a, w.Length > 2 ? line.Trim().Split(new[] { ' ' }, 3)[2] : ""); break;
                        case "ping": bus.Accessor.OnPinged(PeerType.PlatformEnterpriseService, new List<PeerType> { ViextBus.Peer(a) }); break;
                        case "log": bus[a].Call(s => { s.WriteLog(Severity.Information, line.Trim().Split(new[] { ' ' }, 3)[2]); return true; }); break;
                        case "close": bus.Close(a); break;
                        case "wait": Thread.Sleep(int.Parse(a)); break;
                        default: Console.Error.WriteLine("unknown command: " + line); return 2;
                    }
                }
            }
            return 0;
        }
    }

    /// <summary>The enterprise host's side of the bus, and the extensions that the script registers.</summary>
    public sealed class ViextBus : IDisposable
    {
        private readonly Dictionary<string, ViextExtension> _extensions = new Dictionary<string, ViextExtension>();
        private readonly ManualResetEvent _shutdown = new ManualResetEvent(false);
        public VIExtensionService Service { get; private set; }

        public EnterpriseServiceAccessor Accessor { get; } = new EnterpriseServiceAccessor();

        public EntityToServiceRegionMap Regions { get; } = new EntityToServiceRegionMap();

        /// <summary>Each request the service forwards to the host.</summary>
        public List<CommandSignature> Requests { get; } = new List<CommandSignature>();

        public ViextExtension this[string name] => _extensions[name];

        /// <summary>A default peer type by name, else an entity named by the text.</summary>
        public static PeerType Peer(string name)
        {
            var field = typeof(PeerType).GetField(name);
            return field != null ? (PeerType)field.GetValue(null) : new PeerType(SystemIdentityUtility.ToDeterministicGuid(name));
        }

        public static string Name(PeerType peer)
        {
            return peer.IsEntity ? "entity " + peer.EntityId : PeerType.GetPeerType(peer.Id).Name;
        }

        public void Open()
        {
            Accessor.OnVIExtensionRequestHandler += OnRequest;
            Service = new VIExtensionService(Regions, Accessor, _shutdown);
            Console.WriteLine("host: service open");
        }

        public bool Register(string name, string type)
        {
            var peer = Peer(type);
            ViextExtension extension;
            if (!_extensions.TryGetValue(name, out extension))
                _extensions[name] = extension = new ViextExtension(name, Service);
            bool ok = extension.Call(s => s.Register(peer.IsEntity ? peer.EntityId.ToString() : peer.StringRepresentation, peer.IsEntity));
            Console.WriteLine(name + ": registered as " + Name(peer) + " = " + ok);
            return ok;
        }

        public void List(string name)
        {
            Console.WriteLine(name + ": extensions [" + string.Join(", ", this[name].Call(s => s.GetExtensionList()).Select(s => Name(new PeerType(new Guid(s))))) + "]"
                + ", entity mode [" + string.Join(", ", this[name].Call(s => s.GetEntityModeExtensionList())) + "]");
        }

        /// <summary>An extension raises a message on the bus, as VIExtensionClient.RaiseEventThreadProc sends it.</summary>
        public void Send(string name, string to, string text, ExchangeType pattern, Guid requestId)
        {
            var message = new VIExtensionMessage(DateTime.Now, null, pattern, "Text", text);
            var transport = new VIExtensionMessageTransport(requestId, message.XmlMessage);
            this[name].Call(s => { s.RaiseEvent(new[] { new DataContractPeerType(Peer(to)).JSon }, transport.ToXml()); return true; });
        }

        public void HostSend(string to, string text)
        {
            var message = new VIExtensionMessage(DateTime.Now, PeerType.PlatformEnterpriseService, ExchangeType.Register, "Text", text);
            Accessor.OnMessageReceived(PeerType.PlatformEnterpriseService, -1, new List<PeerType> { Peer(to) }, Guid.Empty, message.XmlMessage);
        }

        public void Close(string name)
        {
            this[name].Close();
            _extensions.Remove(name);
            Console.WriteLine(name + ": closed");
        }

        /// <summary>The enterprise host: prints the request and hands a RaiseEvent on to its addressees.</summary>
        private void OnRequest(object source, VIExtensionRequestArgs e)
        {
            CommandSignature command = e.Command;
            lock (Requests)
                Requests.Add(command);
            var addressees = ((string[])command.Parameters[0]).Select(FromJSon).ToList();
            var message = new VIExtensionMessage((string)command.Parameters[1]);
            Console.WriteLine("host: " + command.MethodName + " from " + Name(command.Originator) + " to [" + string.Join(", ", addressees.Select(Name))
                + "]: " + message.ExchangePattern + " " + message.MessageType + " '" + message.MessageBody + "'" + (command.RequestId == Guid.Empty ? "" : " request " + command.RequestId));
            Accessor.OnMessageReceived(command.Originator, command.OriginatorCallbackHashCode, addressees, command.RequestId, (string)command.Parameters[1]);
        }

        private static PeerType FromJSon(string json)
        {
            using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(json)))
            {
                return new PeerType(((DataContractPeerType)new DataContractJsonSerializer(typeof(DataContractPeerType)).ReadObject(stream)).Id);
            }
        }

        public void Dispose()
        {
            foreach (var extension in _extensions.Values)
                extension.Close();
            _shutdown.Set();
        }
    }

    /// <summary>An extension: its callback prints what arrives; its calls reach the service through its session channel.</summary>
    public sealed class ViextExtension : VIExtensionCallbackImp, IVIExtensionCallback
    {
        private readonly string _name;
        private readonly VIExtensionService _service;

        public ViextExtension(string name, VIExtensionService service)
        {
            _name = name;
            _service = service;
            Channel = new ViextChannel(this);
        }

        public ViextChannel Channel { get; }

        public Guid LastRequestId { get; private set; }

        public List<string> Received { get; } = new List<string>();

        /// <summary>Calls the service inside an operation context on this extension's channel, as a WCF dispatcher does.</summary>
        public T Call<T>(Func<IVIExtension, T> call)
        {
            using (new OperationContextScope(Channel))
                return call(_service);
        }

        public new void OnPinged(string originator)
        {
            Print("pinged by " + ViextBus.Name(new PeerType(new Guid(originator))));
        }

        public override void OnMessageReceived(string originator, string xmlMessage)
        {
            var transport = xmlMessage.FromXml<VIExtensionMessageTransport>();
            var message = new VIExtensionMessage(transport.VIExtensionMessage);
            if (message.ExchangePattern == ExchangeType.Request)
                LastRequestId = transport.RequestId;
            Print("from " + ViextBus.Name(new PeerType(new Guid(originator))) + ": " + message.ExchangePattern + " " + message.MessageType + " '" + message.MessageBody + "'"
                + (transport.RequestId == Guid.Empty ? "" : " request " + transport.RequestId));
        }

        private void Print(string text)
        {
            lock (Received)
                Received.Add(text);
            Console.WriteLine(_name + ": " + text);
        }

        public void Close()
        {
            Channel.Close();
        }
    }
}
