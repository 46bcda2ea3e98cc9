// Stand-in for the database behind IDomainResourcesStorage: keeps a discovery server's services and subscribers in one XML file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using System.Xml;
using Brimerel.Chromeleon.Discovery.Data.Entities;

namespace Brimerel.Chromeleon.Discovery.Data
{
    public class FileDomainResourcesStorage : IDomainResourcesStorage
    {
        [DataContract(Name = "DiscoveryStore", Namespace = "")]
        private class Store
        {
            [DataMember(Order = 1)] public List<ServiceConnectionInfo> Services = new List<ServiceConnectionInfo>();
            [DataMember(Order = 2)] public List<ServiceInfo> Subscribers = new List<ServiceInfo>();
        }

        private static readonly DataContractSerializer Serializer = new DataContractSerializer(typeof(Store));
        private readonly object _lock = new object();

        public FileDomainResourcesStorage(string path)
        {
            Path = path;
        }

        public string Path { get; }

        /// <summary>Raised after each write, with what was written.</summary>
        public event EventHandler<string> Saved;

        public Task<ICollection<ServiceConnectionInfo>> LoadServices()
        {
            return Task.FromResult<ICollection<ServiceConnectionInfo>>(Read().Services);
        }

        public Task<ICollection<ServiceInfo>> LoadSubscriberData()
        {
            return Task.FromResult<ICollection<ServiceInfo>>(Read().Subscribers);
        }

        public Task SaveServices(ICollection<ServiceConnectionInfo> services)
        {
            Write(store => store.Services = services.ToList(),
                $"services: {services.Sum(s => s.Services.Count)} records of {services.Count(s => s.Services.Count > 0)} types");
            return Task.CompletedTask;
        }

        public Task SaveSubscriberData(ICollection<ServiceInfo> subscribers)
        {
            Write(store => store.Subscribers = subscribers.ToList(), $"subscribers: {subscribers.Count}");
            return Task.CompletedTask;
        }

        private Store Read()
        {
            lock (_lock)
            {
                if (!File.Exists(Path))
                {
                    return new Store();
                }

                using (var stream = File.OpenRead(Path))
                {
                    var store = (Store)Serializer.ReadObject(stream);
                    store.Services = store.Services ?? new List<ServiceConnectionInfo>();
                    store.Subscribers = store.Subscribers ?? new List<ServiceInfo>();
                    return store;
                }
            }
        }

        private void Write(Action<Store> change, string what)
        {
            lock (_lock)
            {
                var store = Read();
                change(store);
                using (var writer = XmlWriter.Create(Path, new XmlWriterSettings { Indent = true }))
                {
                    Serializer.WriteObject(writer, store);
                }
            }

            Saved?.Invoke(this, what);
        }
    }
}
