/*
 * Converts between the server's stored service components, keyed by ServiceType and then by
 * service id, and the ServiceConnectionInfo shapes exchanged with callers. Incoming connection
 * info becomes components through ToServiceComponent, and outgoing results pass through
 * ToServiceConnectionInfo or ToServiceConnectionInfoPaged. Both outgoing paths compare the
 * server's invalidation tag with the caller's. When they match, only records changed after the
 * caller's LastUpdate are sent, otherwise the full set goes out with OldestRecordTime at
 * DateTimeOffset.MinValue.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Brimerel.Chromeleon.Discovery.Data.DomainResources;
using Brimerel.Chromeleon.Discovery.Data.Entities;
using Brimerel.Chromeleon.Discovery.Data.Shared;

namespace Brimerel.Chromeleon.Discovery.DomainResources.Server.Internals
{
	internal static class Extensions
	{
		/// <summary>
		/// An id seen more than once is dropped entirely, e.g. ids A, B, A, A yield only B: the
		/// second A fails TryAdd, removes the first and is noted as a duplicate, so the third is
		/// skipped.
		/// </summary>
		public static ServiceComponent ToServiceComponent(this ServiceConnectionInfo connectionInfo)
		{
			var services = new ConcurrentDictionary<string, ServiceInfo>();
			var serviceInfos = connectionInfo?.Services;

			if (serviceInfos != null)
			{
				var duplicates = new List<string>();

				foreach (var serviceInfo in serviceInfos)
				{
					var serviceId = serviceInfo.GetServiceId(connectionInfo.ServiceType);

					if (duplicates.Contains(serviceId))
					{
						continue;
					}

					if (!services.TryAdd(serviceId, serviceInfo) && services.TryRemove(serviceId, out var _))
					{
						duplicates.Add(serviceId);
					}
				}
			}

			return new ServiceComponent
			{
				InvalidationTag = connectionInfo.InvalidationTag,
				ServiceType = connectionInfo.ServiceType,
				Services = services,
				OldestRecordTime = connectionInfo.OldestRecordTime
			};
		}

		/// <summary>
		/// A ServiceType that appears twice in the input makes the ConcurrentDictionary constructor
		/// throw.
		/// </summary>
		public static ConcurrentDictionary<ServiceType, ServiceComponent> ToServiceComponentConcurrentDictionary(
			this ICollection<ServiceConnectionInfo> services)
		{
			return new ConcurrentDictionary<ServiceType, ServiceComponent>(services.Select(s =>
				new KeyValuePair<ServiceType, ServiceComponent>(s.ServiceType, s.ToServiceComponent())));
		}

		public static ServiceConnectionInfo ToServiceConnectionInfo(this ServiceComponent serviceComponent,
			int serverInvalidationTag,
			DateTimeOffset lastUpdate,
			int tag)
		{
			var result = new ServiceConnectionInfo(serviceComponent.ServiceType);

			var services = serviceComponent.Services.Select(item => item.Value);

			// Equal tags mean the caller's cache is still valid, so records with no LastUpdated or
			// newer than lastUpdate are sent as a delta; any other tag sends every record, deleted
			// ones included.
			if (serverInvalidationTag == tag)
			{
				result.OldestRecordTime = lastUpdate;

				services = services
					.Where(item => !item.LastUpdated.HasValue || item.LastUpdated.Value > lastUpdate);
			}
			else
			{
				result.OldestRecordTime = DateTimeOffset.MinValue;
			}

			result.InvalidationTag = serverInvalidationTag;
			result.Services = services.ToList();

			return result;
		}

		public static ICollection<ServiceConnectionInfo> ToServiceConnectionInfoCollection(
			this ConcurrentDictionary<ServiceType, ServiceComponent> services,
			ICollection<ServiceParameterPaged> filterParameters,
			ConcurrentDictionary<ServiceType, int> invalidationTags)
		{
			if (filterParameters != null && filterParameters.Any())
			{
				var result = new List<ServiceConnectionInfo>();
				// Requested types the server does not hold are skipped; invalidationTags must hold
				// every type that services holds, or its indexer throws.
				foreach (var filterParameter in filterParameters.Where(fp => services.ContainsKey(fp.ServiceType)))
				{
					result.Add(services[filterParameter.ServiceType].ToServiceConnectionInfo(
						invalidationTags[filterParameter.ServiceType],
						filterParameter.LastUpdate,
						filterParameter.InvalidationTag));
				}

				return result;
			}

			// With no filter, the paged defaults apply: server tag 0 against int.MinValue, so all
			// non-deleted records and no paging.
			return services.Select(s => s.Value.ToServiceConnectionInfoPaged()).ToArray();
		}

		public static ICollection<ServiceConnectionInfo> ToServiceConnectionInfoCollection(
			this ConcurrentDictionary<ServiceType, ServiceComponent> services)
		{
			// The caller tag is the component's tag plus one, wrapping at int.MaxValue, so it
			// never matches and every record, deleted ones included, is returned.
			return services.Select(s => s.Value.ToServiceConnectionInfo(s.Value.InvalidationTag, DateTimeOffset.MinValue, unchecked(s.Value.InvalidationTag + 1))).ToArray();
		}

		public static ICollection<ServiceConnectionInfoPaged> ToServiceConnectionInfoCollectionPaged(
			this ConcurrentDictionary<ServiceType, ServiceComponent> services,
			ICollection<DomainFetchPagingRequest> filterParameters,
			ConcurrentDictionary<ServiceType, int> invalidationTags,
			bool includeDeleted = false)
		{
			if (filterParameters != null && filterParameters.Any())
			{
				var result = new List<ServiceConnectionInfoPaged>();
				foreach (var filterParameter in filterParameters.Where(fp => services.ContainsKey(fp.ServiceType)))
				{
					result.Add(services[filterParameter.ServiceType].ToServiceConnectionInfoPaged(
						invalidationTags[filterParameter.ServiceType],
						filterParameter.InvalidationTag,
						filterParameter.LastUpdate,
						filterParameter.PageIndex,
						filterParameter.PageSize,
						includeDeleted));
				}

				return result;
			}

			return services
				.Select(s => s.Value.ToServiceConnectionInfoPaged(0, int.MinValue, includeDeleted: includeDeleted)).ToArray();
		}

		/// <summary>
		/// A null serviceComponent leaves records null, and the count below then reads as 0.
		/// </summary>
		public static ServiceConnectionInfoPaged ToServiceConnectionInfoPaged(this ServiceComponent serviceComponent,
			int serverInvalidationTag = 0,
			int invalidationTag = int.MinValue,//important, Users may update record with DateTimeOffset.MinValue and 0 used as invalidation tag for all. So default value need to be different than 0
			DateTimeOffset lastUpdate = default,
			int? pageIndex = null,
			int? pageSize = null,
			bool includeDeleted = false)
		{
			var resultOldestRecordTime = DateTimeOffset.MinValue;
			var records = includeDeleted ?
				serviceComponent?.Services.Select(s => s.Value)
				: serviceComponent?.Services.Where(s => !s.Value.IsDeleted).Select(s => s.Value);

			if (serverInvalidationTag == invalidationTag)
			{
				// A default lastUpdate disables the delta even when the tags match, so the full
				// set is counted.
				if (lastUpdate != default)
				{
					records = records.Where(s => !s.LastUpdated.HasValue || s.LastUpdated.Value > lastUpdate);
					resultOldestRecordTime = lastUpdate;
				}
			}

			// TotalRecordsCount is taken after deletion and delta filtering but before paging; the
			// query is enumerated again by ToList.
			var totalRecords = records?.Count() ?? 0;
			var resultTotalCount = totalRecords;

			if (pageIndex.HasValue && pageSize.HasValue && pageSize.Value > 0 && pageIndex >= 0 && records != null)
			{
				// resultTotalCount here is the number of records skipped, e.g. page 2 of size 10
				// skips 20.
				resultTotalCount = pageIndex.Value * pageSize.Value;
				records = records.Skip(resultTotalCount).Take(pageSize.Value);
			}

			// With 25 records, page 1 of size 10 gives 25 > 20, so HasNextPage is true, while page
			// 2 gives 25 > 30, so it is false; with no pageSize the sum is null and the comparison
			// is false.
			return new ServiceConnectionInfoPaged(serviceComponent.ServiceType,
				records.ToList())
			{
				TotalRecordsCount = totalRecords,
				HasNextPage = totalRecords > resultTotalCount + pageSize,
				CurrentPage = pageIndex ?? 0,
				OldestRecordTime = resultOldestRecordTime,
				InvalidationTag = serverInvalidationTag,
			};
		}

		public static ConcurrentDictionary<string, ServiceInfo> ToServiceInfoConcurrentDictionary(
			this ICollection<ServiceInfo> services, ServiceType serviceType)
		{
			// Unlike ToServiceComponent, a repeated service id makes the constructor throw instead
			// of being dropped.
			return new ConcurrentDictionary<string, ServiceInfo>(services.Select(s =>
				new KeyValuePair<string, ServiceInfo>(s.GetServiceId(serviceType), s)));
		}
	}
}
