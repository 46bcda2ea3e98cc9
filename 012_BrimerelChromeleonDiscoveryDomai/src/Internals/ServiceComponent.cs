/*
 * Mutable holder for services of one ServiceType, keyed by string, with an integer invalidation
 * tag and the oldest record time.
 */
using System;
using System.Collections.Concurrent;
using Brimerel.Chromeleon.Discovery.Data.Entities;
using Brimerel.Chromeleon.Discovery.Data.Shared;

namespace Brimerel.Chromeleon.Discovery.DomainResources.Server.Internals;

internal class ServiceComponent
{
    public int InvalidationTag { get; set; }

    public DateTimeOffset OldestRecordTime { get; set; }

    /// <summary>
    /// The concurrent dictionary allows reads and writes from several threads without external
    /// locking.
    /// </summary>
    public ConcurrentDictionary<string, ServiceInfo> Services { get; set; }

    public ServiceType ServiceType { get; set; }
}
