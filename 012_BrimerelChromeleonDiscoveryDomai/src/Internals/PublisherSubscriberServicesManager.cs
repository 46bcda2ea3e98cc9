/*
 * Keeps an in-memory registry of published service records per service type, plus the list of
 * subscribing servers, in concurrent dictionaries that the caller hands in. Publish and unpublish
 * batches go through UpdatePublisherServiceComponents to UpdateServiceComponent, which adds
 * records or soft-deletes them. SyncServices merges a peer's full record set, adding newer records
 * and removing local ones the peer no longer sends, according to sync direction and region
 * membership. Removals and deletions raise a per-type invalidation counter. Subscriptions live as
 * XML in each subscriber's ServiceData: GetSubscribedTypes parses them, SetSubscribedTypes writes
 * them and CacheSubscribedTypes keeps them per subscriber.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

using Mivotor.Common.Utilities;

using Microsoft.Extensions.Logging;

using Brimerel.Chromeleon.Discovery.Data.DomainResources;
using Brimerel.Chromeleon.Discovery.Data.Entities;
using Brimerel.Chromeleon.Discovery.Data.Shared;

using Version = System.Version;

namespace Brimerel.Chromeleon.Discovery.DomainResources.Server.Internals
{
    internal class PublisherSubscriberServicesManager
    {
        /// <summary>
        /// Records of these types with a poorly specified host are rejected by AddOrUpdateService
        /// and purged at construction. DictionarySystem and LicenseManager are in ServiceTypes but
        /// not here, so they escape both checks.
        /// </summary>
        private static readonly ServiceType[] MovableServiceTypes =
        {
            ServiceType.ChromeleonConsole,
            ServiceType.ChromeleonServerSystem,
            ServiceType.DatabaseServer,
            ServiceType.Audit,
            ServiceType.DiscoveryServer,
            ServiceType.ADSSPortService,
            ServiceType.GetProperty,
            ServiceType.PdoApiInbound,
            ServiceType.PdoApiOutbound,
            ServiceType.SetProperty
        };

        public const string LastUpdatedTag = "LastUpdated";

        /// <summary>
        /// Types that get a component and a zero invalidation tag at construction. These are also
        /// the only types GetSubscribedTypes reads from a subscriber's Subscriptions element.
        /// </summary>
        private static readonly ServiceType[] ServiceTypes =
        {
            ServiceType.ChromeleonConsole,
            ServiceType.ChromeleonServerSystem,
            ServiceType.DatabaseServer,
            ServiceType.Audit,
            ServiceType.DiscoveryServer,
            ServiceType.DictionarySystem,
            ServiceType.LicenseManager,
            ServiceType.ADSSPortService,
            ServiceType.GetProperty,
            ServiceType.PdoApiInbound,
            ServiceType.PdoApiOutbound,
            ServiceType.SetProperty
        };

        /// <summary>
        /// The ServiceData XML has a ServiceData element holding a Subscriptions element. Its
        /// children are named after service types and carry a subscribed attribute. LastUpdated is
        /// the only child written for a soft-deleted record.
        /// </summary>
        public const string ServiceDataTag = "ServiceData";
        public const string SubscribedTag = "subscribed";
        public const string SubscriptionsTag = "Subscriptions";
        /// <summary>
        /// Per-type counters raised when records of that type are removed or marked deleted. The
        /// indexer increments read the key first, so the type must already be present, as
        /// EnsureAllServiceTypes arranges for ServiceTypes.
        /// </summary>
        private readonly ConcurrentDictionary<ServiceType, int> _invalidationTags = new ConcurrentDictionary<ServiceType, int>();
        private readonly ILogger<DiscoveryServerProvider> _logger;
        private readonly ConcurrentDictionary<ServiceType, ServiceComponent> _publisherServiceComponents;
        private readonly string m_RemoteHost;
        private readonly ConcurrentDictionary<string, ServiceInfo> _subscriberServices;
        /// <summary>
        /// Parsed subscriptions keyed by subscriber record. Entries are set and cleared only
        /// through CacheSubscribedTypes and are read by GetSubscribedTypes before it falls back to
        /// parsing ServiceData.
        /// </summary>
        private readonly ConcurrentDictionary<ServiceInfo, IDictionary<ServiceType, bool>> _subscribedTypesCache = new ConcurrentDictionary<ServiceInfo, IDictionary<ServiceType, bool>>();

        /// <summary>
        /// Stores the caller's dictionaries by reference, so the owner and this manager see the
        /// same records. remoteHost is used only in log messages. EnsureAllServiceTypes runs last
        /// so missing components and tags exist before any method increments a tag.
        /// </summary>
        public PublisherSubscriberServicesManager(
            ILogger<DiscoveryServerProvider> logger,
            ConcurrentDictionary<ServiceType, ServiceComponent> publisherServiceComponents,
            ConcurrentDictionary<string, ServiceInfo> subscriberServices,
            string remoteHost)
        {
            _logger = logger;
            m_RemoteHost = remoteHost;
            _publisherServiceComponents = publisherServiceComponents;
            _subscriberServices = subscriberServices;
            EnsureAllServiceTypes();
        }

        /// <summary>
        /// These properties expose the same dictionary instances this manager works on, not copies.
        /// </summary>
        public ConcurrentDictionary<ServiceType, int> InvalidationTags => _invalidationTags;

        public ConcurrentDictionary<ServiceType, ServiceComponent> ServiceComponents => _publisherServiceComponents;

        public ConcurrentDictionary<string, ServiceInfo> SubscriberServices => _subscriberServices;

        /// <summary>
        /// Hard-removes soft-deleted records whose LastUpdated is at or before the cutoff, across
        /// every component. Returns true if any component lost records. Unlike CleanOldRecords, it
        /// does not raise invalidation tags.
        /// </summary>
        public bool CleanOldDeletedRecords(int daysOld)
        {
            var result = false;
            // A non-positive daysOld falls back to seven days. With daysOld 30 the cutoff is 30
            // days back; with daysOld 0 or -2 it is 7 days back.
            DateTimeOffset olderThanDate = DateTimeOffset.Now.AddDays(daysOld > 0 ? -daysOld : -7);

            foreach (var serviceComponent in _publisherServiceComponents.Values)
            {
                // The query is lazy, so Any and the loop each run it again. A record with a null
                // LastUpdated never compares at or before the cutoff and is kept.
                var deletedSet = serviceComponent.Services.Where(c => c.Value.IsDeleted && c.Value.LastUpdated <= olderThanDate);
                if (deletedSet.Any())
                {
                    foreach (var removeItem in deletedSet)
                    {
                        // Removing while enumerating is allowed because ConcurrentDictionary
                        // enumerators tolerate concurrent changes.
                        serviceComponent.Services.TryRemove(removeItem.Key, out ServiceInfo removedRecord);
                        _logger.LogDebug($"Old (deleted) Chromeleon Record removed from list: - Name: {removedRecord.Name} Address: {removedRecord.Address} Last Updated: {removedRecord.LastUpdated}");
                    }

                    result = true;
                }
            }

            return result;
        }

        /// <summary>
        /// Delete records older than certain time.
        /// </summary>
        public bool CleanOldRecords(ServiceType serviceType, DateTimeOffset olderThan)
        {
            // Only a type that already has a component is cleaned; an unknown type returns false.
            // Records strictly older than olderThan go whether deleted or not. The tag is raised
            // once per call when at least one record is removed.
            if (_publisherServiceComponents.ContainsKey(serviceType))
            {
                var current = _publisherServiceComponents[serviceType];
                var removeSet = current.Services.Where(c => c.Value.LastUpdated < olderThan);
                if (removeSet.Any())
                {
                    foreach (var removeItem in removeSet)
                    {
                        current.Services.TryRemove(removeItem.Key, out ServiceInfo removedRecord);
                        _logger.LogInformation($"Old Chromeleon Record removed from list: - Name: {removedRecord.Name} Address: {removedRecord.Address} Last Updated: {removedRecord.LastUpdated}");
                    }

                    _invalidationTags[serviceType]++;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the subscriber's type-to-flag map, taken from the cache when present. Otherwise
        /// it is parsed from the Subscriptions element under the first ServiceData element. A
        /// parsed map is not cached here; UpdateSubscriberList does that through
        /// CacheSubscribedTypes.
        /// </summary>
        public IDictionary<ServiceType, bool> GetSubscribedTypes(ServiceInfo subscriberInfo)
        {
            if (subscriberInfo == null)
            {
                throw new ArgumentNullException("info");
            }

            _subscribedTypesCache.TryGetValue(subscriberInfo, out var subscribedTypes);
            if (subscribedTypes == null)
            {
                subscribedTypes = new Dictionary<ServiceType, bool>();
                XElement subscriptions = XDocument.Parse(subscriberInfo.ServiceData)
                                                   .Descendants()
                                                   .FirstOrDefault(d => d.Name.LocalName.Equals(PublisherSubscriberServicesManager.ServiceDataTag))
                                                  .Element(PublisherSubscriberServicesManager.SubscriptionsTag);

                if (subscriptions != null)
                {
                    // Only types in ServiceTypes are read. A type element without a subscribed
                    // attribute, or with a value bool.TryParse rejects, is left out:
                    // subscribed="yes" is skipped, while "True" or "false" is kept.
                    foreach (var type in ServiceTypes)
                    {
                        var element = subscriptions.Element(type.ToString());

                        if (element != null)
                        {
                            var subscribedAttr = element.Attribute(PublisherSubscriberServicesManager.SubscribedTag);
                            if (subscribedAttr != null && bool.TryParse(subscribedAttr.Value, out var subscribed))
                            {
                                subscribedTypes.Add(type, subscribed);
                            }
                        }
                    }
                }
            }

            return subscribedTypes;
        }

        /// <summary>
        /// Merges a peer's full record set into the local components, type by type, and returns one
        /// status for each type the peer sent. Records from hosts listed in
        /// hostNamesOfRegionMembers count as this region's own. The direction flag decides which
        /// side wins for new and missing records.
        /// </summary>
        public ICollection<PublishStatus> SyncServices(ICollection<ServiceConnectionInfo> incomingServices,
                                                           bool isFromProxyToDomainServer,
                                                           ICollection<string> hostNamesOfRegionMembers)
        {
            var result = new List<PublishStatus>();

            // Sets how far back local records survive a proxy-to-domain sync: 25 hours that way, 3
            // hours otherwise. At 12:00, a 3-hour window gives 09:00. The same time is the
            // fallback for lastSplitTime.
            var syncPreserveIntervalInHours = isFromProxyToDomainServer ? 25 : 3;
            DateTimeOffset syncPreserveTime = DateTimeOffset.Now.AddHours(-syncPreserveIntervalInHours);
            // Newest LastUpdated among region-member records on each side, or
            // DateTimeOffset.MinValue when a side has none. Comparing the two decides whether the
            // peer's region data is fresher than ours.
            var latestIncomingUpdateTime = GetLatestRecordTime(incomingServices.SelectMany(s => s.Services).ToArray(), hostNamesOfRegionMembers);
            var latestUpdateTime = GetLatestRecordTime(_publisherServiceComponents.SelectMany(sc => sc.Value.Services.Select(s => s.Value)).ToArray(), hostNamesOfRegionMembers);

            // Walks every ServiceType value, not only the types sent. Local records of a type the
            // peer omitted therefore still go through the removal pass below.
            foreach (ServiceType serviceType in Enum.GetValues(typeof(ServiceType)).Cast<ServiceType>())
            {
                var incomingServiceConnectionInfo = incomingServices.FirstOrDefault(s => s.ServiceType == serviceType);

                var status = new PublishStatus {ServiceType = serviceType};

                // A status is reported only for types present in the incoming set, though each
                // type is processed either way.
                if (incomingServiceConnectionInfo != null)
                {
                    result.Add(status);
                }

                try
                {
                    _publisherServiceComponents.TryGetValue(serviceType, out var currentServiceComponent);
                    // A type with no local component gets a fresh empty one for this pass only. It
                    // is not stored in _publisherServiceComponents.
                    if (currentServiceComponent == null)
                    {
                        currentServiceComponent = new ServiceComponent
                        {
                            ServiceType = serviceType,
                            InvalidationTag = incomingServiceConnectionInfo?.InvalidationTag ?? -1,
                            Services = new ConcurrentDictionary<string, ServiceInfo>()
                        };
                    }

                    // For a proxy-to-domain sync with region members given, only two kinds of
                    // local record take part in matching and removal: those hosted by a region
                    // member, and every record of a SyncIncludeTypes type. Other local records are
                    // left alone.
                    var unmatchedSourceServiceSet = hostNamesOfRegionMembers?.Any() == true && isFromProxyToDomainServer
                                                        ? currentServiceComponent.Services.Where(
                                                            s => ServerExtensions.SyncIncludeTypes.Contains(currentServiceComponent.ServiceType) ||
                                                                 hostNamesOfRegionMembers.Any(h => s.Value.Host.Equals(h, StringComparison.OrdinalIgnoreCase)))
                                                        : currentServiceComponent.Services;

                    // Copies into a plain dictionary so matched ids can be dropped from the
                    // working set without touching the live component.
                    var unmatchedSourceServices = unmatchedSourceServiceSet.ToDictionary(k => k.Key, v => v.Value);

                    var isMovableType = MovableServiceTypes.Contains(serviceType);
                    var messageElements = new List<string>();

                    // Earliest LastUpdated the peer sent for this type. Min over nullable values
                    // gives null for an empty or missing list, which falls back to
                    // syncPreserveTime.
                    var lastSplitTime = incomingServiceConnectionInfo?.Services.Min(s => s.LastUpdated) ?? syncPreserveTime; // best use the split time

                    var success = true;
                    if (incomingServiceConnectionInfo?.Services != null)
                    {
                        foreach (var service in incomingServiceConnectionInfo.Services)
                        {
                            // Ids are built from the incoming type, which equals serviceType
                            // because the info was selected by that type.
                            var id = service.GetServiceId(incomingServiceConnectionInfo.ServiceType);

                            unmatchedSourceServices.TryGetValue(id, out var matchedService);

                            if (matchedService != null)
                            {
                                // A matched record leaves the working set, so the removal pass
                                // below never touches it. It is replaced only when the peer's copy
                                // is strictly newer: 10:05 over 10:00 replaces, while equal times
                                // keep ours.
                                unmatchedSourceServices.Remove(id);
                                if (service.LastUpdated > matchedService.LastUpdated)
                                {
                                    // Every record is applied; a failed add leaves the type's
                                    // status failed.
                                    success = AddOrUpdateService(currentServiceComponent, service, isMovableType, messageElements, service.LastUpdated) && success;
                                }
                            }

                            if (matchedService == null)
                            {
                                // add new 
                                if (isFromProxyToDomainServer)
                                {
                                    // Proxy to domain: a record we lack is added only when the
                                    // peer's region data is newer than ours, or always for
                                    // SyncIncludeTypes.
                                    if (latestIncomingUpdateTime > latestUpdateTime ||
                                        ServerExtensions.SyncIncludeTypes.Contains(incomingServiceConnectionInfo.ServiceType))
                                    {
                                        success = AddOrUpdateService(currentServiceComponent, service, isMovableType, messageElements, service.LastUpdated) && success;
                                    }
                                }

                                if (!isFromProxyToDomainServer)
                                {
                                    // Other direction: a record from a non-region host is always
                                    // added. One from a region host is added only when the peer's
                                    // region data is newer than ours.
                                    var isCurrentAtLocal = hostNamesOfRegionMembers.Any(h => service.Host.Equals(h, StringComparison.OrdinalIgnoreCase));
                                    if ((isCurrentAtLocal && latestIncomingUpdateTime > latestUpdateTime) || !isCurrentAtLocal)
                                    {
                                        success = AddOrUpdateService(currentServiceComponent, service, isMovableType, messageElements, service.LastUpdated) && success;
                                    }
                                }
                            }

                            // A deleted incoming record raises the tag when our copy was not
                            // already deleted. This includes having no copy at all, since null
                            // differs from true.
                            if (service.IsDeleted)
                            {
                                _logger.LogDebug($"Service IsDeleted received [{serviceType}, {service.Address}]");
                                var currentStateIsDeleted = matchedService?.IsDeleted;
                                if (currentStateIsDeleted != service.IsDeleted)
                                {
                                    _logger.LogDebug($"IsDeleted - Service to remove: [{service.Name} - {service.Address} - {incomingServiceConnectionInfo.ServiceType}]");
                                    UpdateInvalidationTags(service, serviceType);
                                }
                            }
                        }
                    }

                    // Local records the peer did not send. Records of SyncIncludeTypes types are
                    // always removed. Otherwise proxy to domain keeps a record stamped at or after
                    // both lastSplitTime and syncPreserveTime and removes older ones. The other
                    // direction keeps a region-host record while our region data is at least as
                    // new as the peer's, and removes the rest.
                    foreach (KeyValuePair<string, ServiceInfo> service in unmatchedSourceServices)
                    {
                        if (!ServerExtensions.SyncIncludeTypes.Contains(serviceType))
                        {
                            var isCurrentAtLocal = hostNamesOfRegionMembers.Any(h => service.Value.Host.Equals(h, StringComparison.OrdinalIgnoreCase));
                            // Example, proxy to domain at 12:00 with peer records starting at
                            // 10:00: the 25-hour window ends at 11:00 the day before, so
                            // lastSplitTime decides. A local record stamped 11:30 today is kept,
                            // one stamped 09:00 today is removed, and a null stamp fails both
                            // tests and is removed.
                            if (!isFromProxyToDomainServer ||
                                (service.Value.LastUpdated >= lastSplitTime && service.Value.LastUpdated >= syncPreserveTime))
                            {
                                if (isFromProxyToDomainServer || isCurrentAtLocal)
                                {
                                    if ((isFromProxyToDomainServer || !isCurrentAtLocal) || (!isFromProxyToDomainServer && latestIncomingUpdateTime <= latestUpdateTime))
                                    {
                                        continue;
                                    }
                                }
                            }
                        }

                        _logger.LogDebug($"Service to remove: [{service.Value.Name} - {service.Value.Address} - {serviceType}]");
                        // Hard removal; RemoveService also raises this type's tag.
                        RemoveService(currentServiceComponent, service.Value, messageElements);
                    }

                    status.IsSuccessful = success;
                }
                catch (Exception ex)
                {
                    // An exception fails only this type and the loop moves on. The status reaches
                    // the caller only if the type was sent.
                    status.Exception = ex;
                    status.IsSuccessful = false;

                    var endpoint = $"UpdateServices Exception: sender = {m_RemoteHost}";
                    _logger.LogError(ex, endpoint);
                }
            }

            return result;
        }

        /// <summary>
        /// Publish or un-publish services.
        /// </summary>
        public ICollection<PublishStatus> UpdatePublisherServiceComponents(ICollection<ServiceConnectionInfo> serviceConnectionInfos, bool isPublish)
        {
            // Returns one status per incoming entry, in order. Entries of type All or without
            // services are logged, and their IsSuccessful is left at its default. An exception,
            // including the lookup of a type with no component, is stored on that entry's status,
            // and the remaining entries still run.
            var publishStatuses = new List<PublishStatus>();

            var action = isPublish ? "Publish" : "Unpublish";
            foreach (var serviceConnectionInfo in serviceConnectionInfos)
            {
                var publishStatus = new PublishStatus {ServiceType = serviceConnectionInfo.ServiceType};
                publishStatuses.Add(publishStatus);
                try
                {
                    if (serviceConnectionInfo.ServiceType == ServiceType.All)
                    {
                        _logger.LogInformation("UpdateServices - Invalid {action} request: type = All, sender = {sender}", action, m_RemoteHost);
                    }
                    else if (serviceConnectionInfo.Services?.Any() == true)
                    {
                        publishStatus.IsSuccessful = UpdateServiceComponent(serviceConnectionInfo, isPublish);
                    }
                    else
                    {
                        _logger.LogInformation("UpdateServices - Invalid {action} request: no services, sender = {sender}", action, m_RemoteHost);
                    }
                }
                catch (Exception ex)
                {
                    publishStatus.Exception = ex;
                    var endpoint = string.Format(CultureInfo.InvariantCulture, "UpdateServices Exception: sender = {0}", m_RemoteHost);
                    _logger.LogError(ex, endpoint);
                }
            }

            return publishStatuses;
        }

        /// <summary>
        /// Adds, merges, upgrades or removes one subscriber, keyed by
        /// GetServiceId(ServiceType.All), and reports which of these happened. The lock on
        /// _subscriberServices serializes calls on this manager so lookup and change act as one
        /// step.
        /// </summary>
        public UpdateResult UpdateSubscriberList(ServiceInfo subscriberInfo)
        {
            IDictionary<ServiceType, bool> subscribedTypes;
            ServiceInfo match;
            UpdateResult result;

            lock (_subscriberServices)
            {
                subscribedTypes = GetSubscribedTypes(subscriberInfo);
                // The existing subscriber is found by host, including IsHostMatch's prefix
                // fallback, not by id; the first match wins.
                var subscriptionMatch = _subscriberServices.FirstOrDefault(item => IsHostMatch(item.Value.Host, subscriberInfo.Host));
                match = subscriptionMatch.Value;
                if (match != null) // update existing in Services
                {
                    var existingSubscribedTypes = GetSubscribedTypes(match);
                    var existingUri = GetUri(match.Address);
                    var subscriberUri = GetUri(subscriberInfo.Address);
                    // Same endpoint and same version count as the same subscriber. Any difference
                    // is handled as an upgrade that replaces the whole record.
                    if (UriHelper.IsUriMatch(existingUri, subscriberUri) && match.Version == subscriberInfo.Version)
                    {
                        // SequenceEqual compares the two maps pair by pair in their enumeration
                        // order.
                        if (existingSubscribedTypes.SequenceEqual(subscribedTypes))
                        {
                            result = UpdateResult.NoChange;
                        }
                        else // update what's added, ignore what's removed
                        {
                            // Incoming flags overwrite matching keys, and types absent from the
                            // request keep their old flag. Stored {Audit: true, GetProperty: true}
                            // merged with incoming {Audit: false} gives {Audit: false,
                            // GetProperty: true}. When the map came from the cache, this writes
                            // into the cached instance.
                            foreach (KeyValuePair<ServiceType, bool> pair in subscribedTypes)
                            {
                                existingSubscribedTypes[pair.Key] = pair.Value;
                            }

                            // With at least one true flag, the subscriber stays and the merged map
                            // is written back to its ServiceData XML and the cache. With all flags
                            // false, the subscriber is removed and its cache entry cleared.
                            if (existingSubscribedTypes.Any(pair => pair.Value)) // any true
                            {
                                SetSubscribedTypes(match, existingSubscribedTypes);
                                CacheSubscribedTypes(match, existingSubscribedTypes);
                                result = UpdateResult.ItemChanged;
                            }
                            else // all false
                            {
                                _subscriberServices.TryRemove(match.GetServiceId(ServiceType.All), out ServiceInfo existingInfo);
                                CacheSubscribedTypes(match, null); // clear cache
                                result = UpdateResult.ItemRemoved;
                            }
                        }
                    }
                    else // upgrade service version info
                    {
                        _logger.LogDebug("SubscriptionManager.UpdateSubscriberList: UPGRADE: match.address={0}, match.version={1}, sub.address={2}, sub.Version={3}",
                                            match.Address, match.Version, subscriberInfo.Address, subscriberInfo.Version);
                        _subscriberServices.TryRemove(match.GetServiceId(ServiceType.All), out ServiceInfo existingInfo); // remove old
                        _subscriberServices.TryAdd(subscriberInfo.GetServiceId(ServiceType.All), subscriberInfo); // replace new
                        // The new record is stored under its own id. The old cache entry is
                        // dropped and the new one cached with the flags just parsed.
                        CacheSubscribedTypes(match, null); // clear old match cache
                        CacheSubscribedTypes(subscriberInfo, subscribedTypes);
                        result = UpdateResult.ItemUpgraded;
                    }
                }
                else if (subscribedTypes.Any(pair => pair.Value)) // new Discovery Server Subscription, add to _subscriberServices
                {
                    // A new host is added only if it subscribes to at least one type. A request
                    // with all flags false, or none, gives NoChange.
                    _subscriberServices.TryAdd(subscriberInfo.GetServiceId(ServiceType.All), subscriberInfo);
                    CacheSubscribedTypes(subscriberInfo, subscribedTypes);
                    result = UpdateResult.ItemAdded;
                }
                else // don't want to add nor remove
                {
                    result = UpdateResult.NoChange;
                }
            }

            return result;
        }

        /// <summary>
        /// Adds or replaces one record under its id for the component's type and logs an Added,
        /// Updated or Cannot process message. Returns false when a movable type has a poorly
        /// specified host, or when removing the old record or adding the new one fails. A failed
        /// remove skips the add.
        /// </summary>
        private bool AddOrUpdateService(ServiceComponent currentServiceComponent, ServiceInfo serviceInfo, bool isMovableType, List<string> messageElements, DateTimeOffset? lastUpdate = null)
        {
            bool result = true;

            if (isMovableType && serviceInfo.HasPoorlySpecifiedHost)
            {
                result = false;
                messageElements.Add(string.Format(CultureInfo.InvariantCulture, "Cannot process {0} with address {1}", serviceInfo.Name, serviceInfo.Address));
            }
            else
            {
                if (serviceInfo.IsHostCanonical)
                {
                    // Canonical hosts are registered with UriHelper as fixed host names before the
                    // record is stored.
                    UriHelper.AddFixedHostNames(serviceInfo.UriHost);
                }

                var serviceId = serviceInfo.GetServiceId(currentServiceComponent.ServiceType);

                var existingRecord = currentServiceComponent.Services.ContainsKey(serviceId) ? currentServiceComponent.Services[serviceId] : null;
                if (existingRecord != null)
                {
                    // Uses remove-then-add rather than an overwrite. If another caller removes or
                    // adds the same id in between, TryRemove or TryAdd returns false and that
                    // becomes the result.
                    result = currentServiceComponent.Services.TryRemove(serviceId, out ServiceInfo oldValue);
                    if (result)
                    {
                        messageElements.Add(string.Format(CultureInfo.InvariantCulture, "Updated {0}", serviceInfo.Name));
                    }
                }
                else
                {
                    messageElements.Add(string.Format(CultureInfo.InvariantCulture, "Added {0}", serviceInfo.Name));
                }

                result = result && currentServiceComponent.Services.TryAdd(serviceId, serviceInfo);
            }

            return result;
        }

        /// <summary>
        /// A null map clears the subscriber's entry. Otherwise the map is added, or replaces the
        /// existing entry, so the cache holds the last map passed in.
        /// </summary>
        private void CacheSubscribedTypes(ServiceInfo subscriberInfo, IDictionary<ServiceType, bool> subscribedTypes)
        {
            if (subscribedTypes == null)
            {
                _subscribedTypesCache.TryRemove(subscriberInfo, out var dummy);
            }
            else if (!_subscribedTypesCache.ContainsKey(subscriberInfo))
            {
                _subscribedTypesCache.TryAdd(subscriberInfo, subscribedTypes);
            }
            else
            {
                _subscribedTypesCache[subscriberInfo] = subscribedTypes;
            }
        }

        private void EnsureAllServiceTypes()
        {
            // Runs from the constructor over ServiceTypes. The tag TryAdd keeps any counter
            // already present; a new type starts at 0.
            foreach (ServiceType serviceType in PublisherSubscriberServicesManager.ServiceTypes)
            {
                _publisherServiceComponents.TryGetValue(serviceType, out var existingServiceComponent);

                // Add services list for any missing service type.
                if (existingServiceComponent == null)
                {
                    _publisherServiceComponents.TryAdd(serviceType, new ServiceComponent
                    {
                        ServiceType = serviceType,
                        Services = new ConcurrentDictionary<string, ServiceInfo>()
                    });
                }

                // Purge any movable services that use addresses with name resolution errors.
                else if (MovableServiceTypes.Contains(serviceType))
                {
                    // ToList snapshots the matching entries before removal. This purge applies
                    // only to movable types that already had a component.
                    existingServiceComponent
                        .Services
                        .Where(s => s.Value.HasPoorlySpecifiedHost)
                        .ToList()
                        .ForEach(service => existingServiceComponent.Services.TryRemove(service.Key, out var removedService));
                }

                // Initialize tags.
                _invalidationTags.TryAdd(serviceType, 0);
            }
        }

        /// <summary>
        /// Gives the timestamp for a soft delete: the current UTC time when lastUpdated is earlier
        /// or null, otherwise lastUpdated plus one minute. The stamp is therefore always later than
        /// the stored one. With lastUpdated 10:00 and now 12:00 it returns 12:00; with lastUpdated
        /// 12:05 it returns 12:06.
        /// </summary>
        private DateTimeOffset GetLastUpdatedForRemovedService(DateTimeOffset? lastUpdated)
        {
            var lastUpdatedExpected = DateTimeOffset.UtcNow;

            return lastUpdated < lastUpdatedExpected
                       ? lastUpdatedExpected
                       : lastUpdated?.AddMinutes(1) ?? lastUpdatedExpected;
        }

        /// <summary>
        /// Returns the newest LastUpdated among records whose host equals a region member name,
        /// ignoring case. Max skips null stamps. No matching record, or only null stamps, gives
        /// DateTimeOffset.MinValue, so that side is never newer than the other in SyncServices.
        /// </summary>
        private DateTimeOffset GetLatestRecordTime(ICollection<ServiceInfo> services, ICollection<string> hostNamesOfRegionMembers)
        {
            var dateTimes = services.Where(i => hostNamesOfRegionMembers.Any(h => h.Equals(i.Host, StringComparison.OrdinalIgnoreCase))).Select(s => s.LastUpdated);
            if (!dateTimes.Any())
            {
                return DateTimeOffset.MinValue;
            }

            var max = dateTimes.Max();

            return max ?? DateTimeOffset.MinValue;
        }

        /// <summary>
        /// Prefers UriHelper's network-appropriate form. When that throws, the plain parse of
        /// address is returned and the failure is logged at debug level.
        /// </summary>
        private Uri GetUri(string address)
        {
            Uri result = new Uri(address);

            try
            {
                result = UriHelper.CreateNetworkAppropriateUri(address);
            }
            catch (Exception e)
            {
                _logger.LogDebug(e, "Failed to resolve host from address: " + address);
            }

            return result;
        }

        /// <summary>
        /// When UriHelper throws instead of comparing the hosts, falls back to case-insensitive
        /// equality, then a prefix test in either direction. A short host name thus matches a
        /// longer qualified name that starts with it. A null or empty name matches only the same
        /// value.
        /// </summary>
        private bool IsHostMatch(string leftHost, string rightHost)
        {
            // First for canonical match.
            try
            {
                return UriHelper.IsHostMatch(leftHost, rightHost);
            }
            catch
            {
                if (string.Equals(leftHost, rightHost, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }

                if (!string.IsNullOrEmpty(leftHost) && !string.IsNullOrEmpty(rightHost))
                {
                    return leftHost.IndexOf(rightHost, StringComparison.OrdinalIgnoreCase) == 0 ||
                           rightHost.IndexOf(leftHost, StringComparison.OrdinalIgnoreCase) == 0;
                }
            }

            return false;
        }

        /// <summary>
        /// Hard delete removes the record. Soft delete keeps it, sets IsDeleted and replaces its
        /// ServiceData with a ServiceData element holding only a LastUpdated stamp, which drops any
        /// subscriptions XML. The type's tag is raised even when no record had that id.
        /// </summary>
        private bool RemoveService(ServiceComponent currentServiceComponent, ServiceInfo serviceInfo, List<string> messageElements, bool isSoftDelete = false)
        {
            var result = true;

            var serviceId = serviceInfo.GetServiceId(currentServiceComponent.ServiceType);

            var existingRecord = currentServiceComponent.Services.ContainsKey(serviceId) ? currentServiceComponent.Services[serviceId] : null;
            if (existingRecord != null)
            {
                if (!isSoftDelete)
                {
                    result = currentServiceComponent.Services.TryRemove(serviceId, out ServiceInfo removedValue);
                }
                else
                {
                    existingRecord.IsDeleted = true;
                    existingRecord.ServiceData = new XDocument(new XElement(ServiceDataTag, new XElement(LastUpdatedTag, GetLastUpdatedForRemovedService(existingRecord.LastUpdated)))).ToString();
                }

                if (result)
                {
                    messageElements.Add(string.Format(CultureInfo.InvariantCulture, "Updated {0}", serviceInfo.Name));
                }
            }

            _invalidationTags[currentServiceComponent.ServiceType]++;

            return result;
        }

        /// <summary>
        /// Rewrites the Subscriptions element inside the first ServiceData element, in the format
        /// GetSubscribedTypes reads. First throws when ServiceData has no such element. A null map
        /// leaves an empty Subscriptions element.
        /// </summary>
        private void SetSubscribedTypes(ServiceInfo subscriberInfo, IDictionary<ServiceType, bool> subscribedTypes)
        {
            XDocument serviceData = XDocument.Parse(subscriberInfo.ServiceData);
            XElement serviceDataElement = serviceData.Descendants().First(d => d.Name.LocalName.Equals(ServiceDataTag));

            var subscriptions = serviceDataElement.Element(SubscriptionsTag);

            if (subscriptions != null)
            {
                subscriptions.Remove();
            }

            var subscriptionsElement = new XElement(SubscriptionsTag);
            if (subscribedTypes != null)
            {
                foreach (var pair in subscribedTypes)
                {
                    // Each type becomes an element named after the enum value with
                    // subscribed="true" or "false", which bool.TryParse reads back.
                    subscriptionsElement.Add(new XElement(pair.Key.ToString(), new XAttribute(SubscribedTag, pair.Value)));
                }
            }

            serviceDataElement.Add(subscriptionsElement);
            subscriberInfo.ServiceData = serviceData.ToString();
        }

        /// <summary>
        /// Raises the tag only for a deleted record; a null or live record leaves it unchanged.
        /// </summary>
        private void UpdateInvalidationTags(ServiceInfo serviceInfo, ServiceType serviceType)
        {
            if (serviceInfo?.IsDeleted == true)
            {
                _invalidationTags[serviceType]++;
                _logger.LogDebug($"Invalidation tag updated [{serviceType}, {serviceInfo.Address}, tag: {_invalidationTags[serviceType]}]");
            }
        }

        /// <summary>
        /// Applies one publish or unpublish batch to the existing component of its type. The
        /// indexer throws for a type with no component, and UpdatePublisherServiceComponents
        /// catches that. Publish adds or replaces records; unpublish soft-deletes them, leaving
        /// them with IsDeleted set until CleanOldDeletedRecords drops them.
        /// </summary>
        private bool UpdateServiceComponent(ServiceConnectionInfo connectionInfo, bool isPublish)
        {
            var result = true;

            var sw = new Stopwatch();
            sw.Start();
            var messageElements = new List<string>();

            var count = connectionInfo.Services.Count;
            var endpoint = string.Format(CultureInfo.InvariantCulture, "UpdateServiceComponent type = {0}: count = {1}: ", connectionInfo.ServiceType, count);

            var currentServiceComponent = _publisherServiceComponents[connectionInfo.ServiceType];
            try
            {
                var serviceType = connectionInfo.ServiceType;

                var isMovableType = MovableServiceTypes.Contains(serviceType);

                // Per-record outcomes appear only in messageElements for the debug log. The
                // returned value is true whenever the batch held any services.
                if (count > 0)
                {
                    foreach (var service in connectionInfo.Services)
                    {
                        if (isPublish)
                        {
                            AddOrUpdateService(currentServiceComponent, service, isMovableType, messageElements);
                        }
                        else
                        {
                            RemoveService(currentServiceComponent, service, messageElements, true);
                        }
                    }
                }
            }
            finally
            {
                // The finally block logs the outcome and elapsed time even when a record throws;
                // the exception still reaches the caller afterwards.
                messageElements.Add(string.Format(CultureInfo.InvariantCulture, "Elapsed = {0}", sw.Elapsed));

                result = count > 0 && result;
                var verb = result ? "Success: " : "Fail: ";
                var debugOutput = $"{verb}{endpoint}{messageElements.ToDelimitedString()}";

                _logger.LogDebug("UpdateServiceComponent: result = {0}, elapsed time = {1}", debugOutput, sw.Elapsed);
            }

            return result;
        }
    }
}
