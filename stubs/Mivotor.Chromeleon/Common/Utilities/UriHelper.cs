// Stand-in for Mivotor.Common.Utilities.UriHelper (host kit): matches host names and URIs; a short host name stands for the fixed (fully qualified) name it was told of.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace Mivotor.Common.Utilities
{
    public static class UriHelper
    {
        private static readonly HashSet<string> FixedHostNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        public static void AddFixedHostNames(params string[] hostNames)
        {
            lock (FixedHostNames)
            {
                FixedHostNames.UnionWith(hostNames.Where(h => !string.IsNullOrEmpty(h)));
            }
        }

        /// <summary>The address as a Uri whose host is the fixed name of its short host name, where one is known.</summary>
        public static Uri CreateNetworkAppropriateUri(string address)
        {
            var uri = new Uri(address);
            return new UriBuilder(uri) { Host = FixedName(uri.Host) }.Uri;
        }

        /// <summary>Equal names match, and so does a short name with the first label of a dotted one.</summary>
        public static bool IsHostMatch(string leftHost, string rightHost)
        {
            leftHost = FixedName(leftHost);
            rightHost = FixedName(rightHost);
            return string.Equals(leftHost, rightHost, StringComparison.OrdinalIgnoreCase)
                   || (IsShortName(leftHost) && string.Equals(leftHost, FirstLabel(rightHost), StringComparison.OrdinalIgnoreCase))
                   || (IsShortName(rightHost) && string.Equals(rightHost, FirstLabel(leftHost), StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>Same scheme, port and path, on matching hosts.</summary>
        public static bool IsUriMatch(Uri left, Uri right)
        {
            return left != null && right != null
                   && string.Equals(left.Scheme, right.Scheme, StringComparison.OrdinalIgnoreCase)
                   && left.Port == right.Port
                   && string.Equals(left.AbsolutePath.TrimEnd('/'), right.AbsolutePath.TrimEnd('/'), StringComparison.OrdinalIgnoreCase)
                   && IsHostMatch(left.Host, right.Host);
        }

        private static string FixedName(string host)
        {
            if (!IsShortName(host))
            {
                return host;
            }

            lock (FixedHostNames)
            {
                return FixedHostNames.FirstOrDefault(f => string.Equals(FirstLabel(f), host, StringComparison.OrdinalIgnoreCase)) ?? host;
            }
        }

        private static bool IsShortName(string host)
        {
            return !string.IsNullOrEmpty(host) && !host.Contains(".") && !IPAddress.TryParse(host, out IPAddress _);
        }

        private static string FirstLabel(string host)
        {
            return IPAddress.TryParse(host ?? "", out IPAddress _) ? host : host?.Split('.')[0];
        }
    }
}
