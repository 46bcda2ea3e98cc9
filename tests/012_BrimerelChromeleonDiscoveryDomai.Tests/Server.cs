/*
 * Wraps a DiscoveryServerProvider over a file store at a fresh temp path and also serves as its
 * logger, queuing every formatted message in Log. The store's Saved event releases a semaphore for
 * each save whose name starts with services, so WaitForSave can block until the provider writes.
 * Init cancels the token first when asked to act as at shutdown. After a normal Init, Dispose
 * drains old signals, cancels and waits up to 10 s for a save before disposing the provider and
 * deleting the file. Publish, Unpublish and Get call the provider synchronously with requests
 * built by the static helpers.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Brimerel.Chromeleon.Discovery.Data;
using Brimerel.Chromeleon.Discovery.Data.DomainResources;
using Brimerel.Chromeleon.Discovery.Data.Entities;
using Brimerel.Chromeleon.Discovery.Data.Shared;
using Brimerel.Chromeleon.Discovery.DomainResources.Server;
using Microsoft.Extensions.Logging;

namespace Discovery.Server.Tests
{
    /// <summary>A provider on a file store of its own, as the host verb makes it; Dispose stops what Init started.</summary>
    public sealed class Server : IDisposable, ILogger<DiscoveryServerProvider>
    {
        /// <summary>
        /// A GUID in the name gives every instance its own store file.
        /// </summary>
        public readonly string StorePath = Path.Combine(Path.GetTempPath(), "discovery-test-" + Guid.NewGuid() + ".xml");
        public readonly FileDomainResourcesStorage Storage;
        public readonly ConcurrentQueue<string> Log = new ConcurrentQueue<string>();
        /// <summary>
        /// Starts at zero. Each services save adds one count, and WaitForSave takes one count away.
        /// </summary>
        private readonly SemaphoreSlim _saves = new SemaphoreSlim(0);
        private readonly CancellationTokenSource _stop = new CancellationTokenSource();
        private DiscoveryServerProvider _provider;
        /// <summary>
        /// True only after Init without shuttingDown. Dispose uses it to decide whether to wait for
        /// a last save.
        /// </summary>
        private bool _started;

        public Server(Action<FileDomainResourcesStorage> prefill = null)
        {
            Storage = new FileDomainResourcesStorage(StorePath);
            // The prefill runs before the Saved handler is attached, so its own saves never count
            // toward WaitForSave.
            prefill?.Invoke(Storage);
            Storage.Saved += (s, what) => { if (what.StartsWith("services")) _saves.Release(); };
        }

        /// <summary>
        /// Created on first use, with this object as the provider's logger, so a test may reach
        /// Provider before Init.
        /// </summary>
        public DiscoveryServerProvider Provider => _provider ?? (_provider = new DiscoveryServerProvider(this, Storage, "ds-main"));

        /// <summary>Init as the host calls it; with <paramref name="shuttingDown"/> the token is cancelled already.</summary>
        public void Init(bool shuttingDown = false)
        {
            // Cancelling before Init hands the provider a token that is already cancelled.
            if (shuttingDown) _stop.Cancel();
            _started = !shuttingDown;
            Provider.Init(_stop.Token);
        }

        public bool WaitForSave(int seconds) => _saves.Wait(TimeSpan.FromSeconds(seconds));

        /// <summary>
        /// Result blocks on the provider's task. A failure surfaces as an AggregateException.
        /// </summary>
        public ICollection<PublishStatus> Publish(ServiceType type, params ServiceInfo[] services) =>
            Provider.Publish(Request(type, services), CancellationToken.None).Result.PublishStatuses;

        public ICollection<PublishStatus> Unpublish(ServiceType type, params ServiceInfo[] services) =>
            Provider.Unpublish(Request(type, services), CancellationToken.None).Result.PublishStatuses;

        /// <summary>
        /// Asks for a single service type with the given paging filter. Single then requires
        /// exactly one result set back.
        /// </summary>
        public ServiceConnectionInfoPaged Get(ServiceType type, bool deleted = false, int tag = 0, DateTimeOffset since = default, int? page = null, int? size = null) =>
            Provider.GetServices(new GetServicesRequest
            {
                FilterParameters = new[] { new DomainFetchPagingRequest { ServiceType = type, InvalidationTag = tag, LastUpdate = since, PageIndex = page, PageSize = size } },
                IncludeDeletedEntries = deleted
            }, CancellationToken.None).Result.Services.Single();

        public static ServiceInfo Record(string name, DateTimeOffset? updated = null, string version = "7.3", string data = null) => new ServiceInfo
        {
            Name = name,
            Host = name.ToLowerInvariant(),
            Address = $"net.tcp://{name.ToLowerInvariant()}:5000/cm",
            Version = version,
            LastUpdated = updated ?? DateTimeOffset.Now,
            ServiceData = data
        };

        public static PublishRequest Request(ServiceType type, params ServiceInfo[] services) =>
            new PublishRequest { ServiceConnectionInfos = new[] { new ServiceConnectionInfo(type) { Services = services.ToList() } } };

        public void Dispose()
        {
            if (_started)
            {
                // The watcher ends at its next 5 s tick after the cancel, with a final save.
                while (_saves.Wait(0)) { }
                // The drain above removed earlier signals, so the wait below counts only a save
                // made after this cancel. If none comes within 10 s, disposal goes on anyway.
                _stop.Cancel();
                WaitForSave(10);
            }
            _provider?.Dispose();
            File.Delete(StorePath);
        }

        /// <summary>
        /// Logger members: scopes are ignored, every level is enabled, and each message is queued
        /// in Log for the tests to search.
        /// </summary>
        IDisposable ILogger.BeginScope<TState>(TState state) => null;
        bool ILogger.IsEnabled(LogLevel logLevel) => true;
        void ILogger.Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter) =>
            Log.Enqueue(formatter(state, exception));
    }
}
