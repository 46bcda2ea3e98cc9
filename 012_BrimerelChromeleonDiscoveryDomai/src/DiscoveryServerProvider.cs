using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Mivotor.Common.Utilities;
using Microsoft.Extensions.Logging;
using Brimerel.Chromeleon.Discovery.Data;
using Brimerel.Chromeleon.Discovery.Data.DomainResources;
using Brimerel.Chromeleon.Discovery.Data.Entities;
using Brimerel.Chromeleon.Discovery.Data.Shared;
using Brimerel.Chromeleon.Discovery.DomainResources.Server.Internals;

namespace Brimerel.Chromeleon.Discovery.DomainResources.Server
{
    /// <summary>
    /// Keeps publisher and subscriber services in memory, answers client requests from there and
    /// persists changes through a background watcher plus a daily cleanup.
    /// </summary>
    public sealed class DiscoveryServerProvider : IDomainResourcesDataProvider, IDisposable
    {
        private readonly IDomainResourcesStorage _storageProvider;

        private readonly ILogger<DiscoveryServerProvider> _logger;

        // A lock object to ensure that if the background Task is executing a database write, then client queries
        // received in the meantime will wait until the write is complete.
        private readonly SemaphoreSlim _writerLocker = new SemaphoreSlim(1, 1);

        // A lock object that is interlocked so that database saves can only occur one at a time.
        private readonly SemaphoreSlim _saveLocker = new SemaphoreSlim(1, 1);
        private readonly PublisherSubscriberServicesManager _servicesManager;
        private const int ChromeleonConsolesConsideredOldInDays = 3;
        private const int ChromeleonDeletedRecordsConsideredOldInDays = 7;

        /// <summary>
        /// 86,400,000 ms = 24 h, the interval of the cleanup timer.
        /// </summary>
        private const double intervalOneDay = 86400000; // 1 day
        // A flag to indicate that a modification has been made to the publisher data structure and the background Task needs to update the database soon.
        private int _changesPending;

        // The delay between the background task check for _changesPending.
        private readonly TimeSpan _delayTime = TimeSpan.FromSeconds(5);

        // The number of Task-wait events that passes before the background Task commits any changes to the database.
        private readonly int m_SaveCheckInterval;

        // The background Task that writes the publisher services to the database.
        private Task _saveWorker;

        // The last time the publisher services were saved.
        private DateTime _lastSave = DateTime.MinValue;
        private readonly System.Timers.Timer dailyIntervalTimer;

        public DiscoveryServerProvider(ILogger<DiscoveryServerProvider> logger, IDomainResourcesStorage serverStorage,
            string remoteHost)
        {
            _logger = logger;
            // Two minutes divided by the 5 s delay gives 120000 / 5000 = 24 waits.
            m_SaveCheckInterval = (int)Math.Round(TimeSpan.FromMinutes(2).TotalMilliseconds / _delayTime.TotalMilliseconds);

            _storageProvider = serverStorage;
            // The loads block the constructor; a null result passes a null dictionary on to the
            // manager.
            var publishers = _storageProvider.LoadServices().GetAwaiter().GetResult()?.ToServiceComponentConcurrentDictionary();
            var subscribers = _storageProvider.LoadSubscriberData().GetAwaiter().GetResult()?.ToServiceInfoConcurrentDictionary(ServiceType.Undefined);
            _servicesManager = new PublisherSubscriberServicesManager(logger, publishers, subscribers, remoteHost);
            this.dailyIntervalTimer = new System.Timers.Timer(intervalOneDay);

        }

        public void Dispose()
        {
            // Disposal errors are only logged at Debug and are not rethrown.
            try
            {
                this.dailyIntervalTimer.Stop();
                this.dailyIntervalTimer.Dispose();
                _saveWorker?.Dispose();
                _saveLocker?.Dispose();
                _writerLocker?.Dispose();
            }
            catch (Exception ex)
            {
                _logger.LogDebug($"Error disposing DiscoveryServerProvider: {ex.Message}");
            }
        }

        public Task<GetServicesResponse> GetServices(GetServicesRequest servicesRequest,
            CancellationToken cancellationToken)
        {
            return Task.FromResult(new GetServicesResponse
            {
                Services = _servicesManager.ServiceComponents.ToServiceConnectionInfoCollectionPaged(
                    servicesRequest.FilterParameters, _servicesManager.InvalidationTags,
                    servicesRequest.IncludeDeletedEntries)
            });
        }

        public void Init(CancellationToken cancellationToken)
        {
            // Timer for clean up of temporary records
            this.dailyIntervalTimer.Elapsed += this.DailyTimerHandler;
            this.dailyIntervalTimer.Enabled = true;
            this.dailyIntervalTimer.Start();

            // Cleanup runs synchronously before the watcher starts, so Init blocks until any
            // resulting save completes.
            CleanOldRecords().ConfigureAwait(false).GetAwaiter().GetResult();

            _saveWorker = StartWatcher(cancellationToken);
        }

        public async Task<PublishResponse> Publish(PublishRequest publishRequest,
            CancellationToken cancellationToken)
        {
            return await PublishOrUnpublish<PublishResponse, PublishRequest>(publishRequest, true);
        }

        public async Task<SyncServicesResponse> SyncServices(SyncServicesRequest syncRequest,
            CancellationToken cancellationToken = default)
        {
            SyncServicesResponse syncResponse = new SyncServicesResponse();

            // Mutations hold the writer lock so they do not interleave with each other.
            await _writerLocker.WaitAsync(cancellationToken);

            try
            {
                syncResponse.PublishStatuses = _servicesManager.SyncServices(syncRequest.Services,
                    syncRequest.IsDomainServerSideSync, syncRequest.Members);

                // Nothing is marked pending when every status failed, so unchanged data is not
                // rewritten.
                if (syncResponse.PublishStatuses.Any(ps => ps.IsSuccessful))
                {
                    // There can only be successful updates from a sync (also because at this moment opposite results ong domain level will erase previous status)
                    // I.e., no change does not need to be saved.
                    SignalToSavePublishers();
                }
            }
            finally
            {
                _writerLocker.Release();
            }
            return syncResponse;
        }

        public async Task<PublishResponse> Unpublish(PublishRequest unpublishRequest,
            CancellationToken cancellationToken)
        {
            return await PublishOrUnpublish<PublishResponse, PublishRequest>(unpublishRequest, false);
        }

        // Returns the response (the publish results).
        private async Task<TResponse> PublishOrUnpublish<TResponse, TRequest>(TRequest request, bool isPublish)
            where TResponse : PublishResponse, new()
            where TRequest : PublishRequest
        {
            Stopwatch sw = new Stopwatch();
            sw.Start();

            TResponse publishResponse = new TResponse(); // Contains the operation result

            var type = isPublish ? "Publish" : "Unpublish";

            await _writerLocker.WaitAsync();
            try
            {
                publishResponse.PublishStatuses = _servicesManager.UpdatePublisherServiceComponents(request.ServiceConnectionInfos, isPublish);

                // Schedule saving the publisher services only if at least one publisher service is now different.
                if (publishResponse.PublishStatuses.Any(ps => ps.IsSuccessful))
                {
                    SignalToSavePublishers();

                    // If the watcher is canceled, the pending flag set above may never be written
                    // by it, so successes are reported back as failures.
                    if (_saveWorker?.IsCanceled == true)
                    {
                        _logger.LogInformation("{type} during shutdown: could not guarantee persistence.  Sender = {sender}", type, "RemoteHost");
                        // Only the successful entries are flipped, so callers can still tell which
                        // items never changed.
                        lock (publishResponse.PublishStatuses)
                        {
                            publishResponse.PublishStatuses.Where(ps => ps.IsSuccessful ).ToList().ForEach( ps => ps.IsSuccessful = false);
                        }
                    }
                }
            }
            catch (Exception ex)
            {

                // Format arguments are reversed: {1} is the operation type and {0} the sender.
                var msg = string.Format(CultureInfo.InvariantCulture, "{1} Exception: sender = {0}", "RemoteHost", type);
                _logger.LogError(ex, msg);
            }
            finally
            {
                sw.Stop();
                _logger.LogDebug(
                    "{type}: result = {result}, elapsed time = {elapsed_Time}", type, publishResponse, sw.Elapsed);
                _writerLocker.Release();
            }

            return publishResponse;
        }

        // Hook for server.  Allow developer to modify list of subscribers on the fly (without making a service request).
        public void UpdateSubscriptions(ServiceInfo subscriberInfo)
        {
            // Update subscription list
            var updatedResult = _servicesManager.UpdateSubscriberList(subscriberInfo);

            _storageProvider.SaveSubscriberData(_servicesManager.SubscriberServices.Select(s => s.Value).ToList());

            LogChange(subscriberInfo, updatedResult);
        }

        public Task UpdateSubscriptions(SubscribeRequest subscribeRequest,
            CancellationToken cancellationToken = default)
        {
            if (subscribeRequest == null || subscribeRequest.ServiceInfo == null)
            {
                throw new ArgumentNullException("Invalid subscriber info");
            }

            // Only the host is required here; the rest of the subscriber info is passed through
            // unchecked.
            if (string.IsNullOrEmpty(subscribeRequest.ServiceInfo.Host)) // valid discoveryId is not required at this point
            {
                throw new ArgumentException("Invalid host name");
            }

            // Update subscription list
            var updatedResult = _servicesManager.UpdateSubscriberList(subscribeRequest.ServiceInfo);

            _storageProvider.SaveSubscriberData(
                _servicesManager.SubscriberServices.Select(s => s.Value).SafeToList());

            LogChange(subscribeRequest.ServiceInfo, updatedResult);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Cleans up records older than the allowed time.
        /// </summary>
        private async Task CleanOldRecords()
        {
            // Both cleanups are evaluated into variables first so that both always run, and a
            // single save covers either change.
            var allowDeleteFromStorage = _servicesManager.CleanOldDeletedRecords(ChromeleonDeletedRecordsConsideredOldInDays); ;
            // Consoles whose timestamp is more than 3 days before now are purged; deleted entries
            // use a 7-day limit.
            var result = _servicesManager.CleanOldRecords(ServiceType.ChromeleonConsole, DateTimeOffset.Now.AddDays(-ChromeleonConsolesConsideredOldInDays));
            if ( result || allowDeleteFromStorage)
            {
                await SaveServices();
            }
        }

        /// <summary>
        /// Timers.Elapsed needs a void handler, so nothing awaits this cleanup; its exceptions
        /// are logged here.
        /// </summary>
        private async void DailyTimerHandler(object sender, System.Timers.ElapsedEventArgs e)
        {
            try
            {
                await CleanOldRecords();
            }
            catch (Exception ex)
            {
                _logger.LogWarning(ex, "Daily cleanup of old records failed");
            }

        }

        private void LogChange(ServiceInfo subscriberInfo, UpdateResult result)
        {
            var subscribedServicesLog = _servicesManager.GetSubscribedTypes(subscriberInfo);
            string logMessage;

            bool isPing = false;

            switch (result)
            {
                case UpdateResult.NoChange:
                    logMessage = string.Format(CultureInfo.InvariantCulture,
                        $"No change for subscriber host {subscriberInfo.Host}.");
                    isPing = true;
                    break;
                case UpdateResult.ItemAdded:
                    logMessage = string.Format(CultureInfo.InvariantCulture,
                        $"Added subscriber host {subscriberInfo.Host} ({string.Join(", ", subscribedServicesLog.Where(item => item.Value).Select(item => item.Key))}).  Total subscriber count = {_servicesManager.SubscriberServices.Count}");
                    break;
                case UpdateResult.ItemChanged:
                    logMessage = string.Format(CultureInfo.InvariantCulture,
                        $"Updated subscriber host {subscriberInfo.Host} ({string.Join(", ", subscribedServicesLog.Where(item => item.Value).Select(item => item.Key))}).");
                    break;
                case UpdateResult.ItemRemoved:
                    logMessage = string.Format(CultureInfo.InvariantCulture,
                        $"Removed subscriber host {subscriberInfo.Host}.  Total Subscriber count = {_servicesManager.SubscriberServices.Count}");
                    break;
                case UpdateResult.ItemUpgraded:

                    logMessage = string.Format(CultureInfo.InvariantCulture,

                        $"Upgraded subscriber host {subscriberInfo.Host} ({string.Join(", ", subscribedServicesLog.Where(item => item.Value).Select(item => item.Key))}).");

                    break;

                default:

                    logMessage = "Unknown updated result.";

                    break;
            }

            // An unchanged subscription is a repeat registration, logged at Debug to keep
            // Information quiet.
            _logger.Log(isPing ? LogLevel.Debug : LogLevel.Information, logMessage);
        }

        private async Task PerformCheck()
        {
            // Serialises checks so two saves from this path never overlap.
            await _saveLocker.WaitAsync();
            try
            {
                bool saveNow = false;

                // Time to write the publisher services?
                if ((DateTime.UtcNow - _lastSave).TotalSeconds > m_SaveCheckInterval * _delayTime.TotalSeconds &&
                    Interlocked.CompareExchange(ref _changesPending, 0, 1) == 1)
                {
                    saveNow = true;
                }

                if (saveNow)
                {
                    await SaveServices();
                    // The timestamp is taken after the save finishes, so the interval counts from
                    // completion.
                    _lastSave = DateTime.UtcNow;
                }
            }
            catch (Exception ex)
            {
                _logger.LogWarning(ex, "Saving resurces failed");
                SignalToSavePublishers();
            }

            _saveLocker.Release();
        }

        private async Task SaveServices()
        {
            await _storageProvider.SaveServices(
                _servicesManager.ServiceComponents.ToServiceConnectionInfoCollection());
        }

        // Tell the background task to save the publishers at the next opportunity.
        private void SignalToSavePublishers()
        {
            // New changes are present so save the publisher service to the database at the next opportunity in the background task.
            Interlocked.CompareExchange(ref _changesPending, 1, 0);
        }

        // Starts the background task.
        private Task StartWatcher(CancellationToken cancellationToken)
        {
            return
                Task.Run(async () =>
                {
                    while (!cancellationToken.IsCancellationRequested)
                    {
                        await PerformCheck();
                        await Task.Delay(_delayTime);
                    }

                    // Task.Delay ignores the token, so the loop ends up to 5 s after cancellation,
                    // and this final save writes whatever is still in memory.
                    await SaveServices();
                }, cancellationToken);
        }
    }
}
