// Stand-in for Brimerel.Chromeleon.Discovery.Data.Entities.ServiceInfo: one published service record.
using System;
using System.Net;
using System.Runtime.Serialization;

namespace Brimerel.Chromeleon.Discovery.Data.Entities
{
    [DataContract(Namespace = "")]
    public class ServiceInfo
    {
        [DataMember] public string Name { get; set; }
        [DataMember] public string Host { get; set; }
        [DataMember] public string Address { get; set; }
        [DataMember] public string Version { get; set; }
        [DataMember] public string ServiceData { get; set; }
        [DataMember] public DateTimeOffset? LastUpdated { get; set; }
        [DataMember] public bool IsDeleted { get; set; }

        /// <summary>The host part of <see cref="Address"/>, or null when the address is no absolute URI.</summary>
        public string UriHost => Uri.TryCreate(Address, UriKind.Absolute, out Uri uri) ? uri.Host : null;

        /// <summary>True when the address names no host that other machines can reach (none, or a loopback one).</summary>
        public bool HasPoorlySpecifiedHost =>
            !Uri.TryCreate(Address, UriKind.Absolute, out Uri uri) || string.IsNullOrEmpty(uri.Host) || uri.IsLoopback;

        /// <summary>True when the address names its host fully qualified (dotted, not an IP address).</summary>
        public bool IsHostCanonical =>
            !HasPoorlySpecifiedHost && UriHost.Contains(".") && !IPAddress.TryParse(UriHost, out IPAddress _);
    }
}
