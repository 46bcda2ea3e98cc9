// Stand-in for the discovery service host (parts 006 and 012): serves typed requests from a DiscoveryServerProvider behind 006's header check.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml.Linq;
using Brimerel.Chromeleon.Discovery.Common.Auth;
using Brimerel.Chromeleon.Discovery.Data;
using Brimerel.Chromeleon.Discovery.Data.DomainResources;
using Brimerel.Chromeleon.Discovery.Data.Entities;
using Brimerel.Chromeleon.Discovery.Data.Shared;
using Brimerel.Chromeleon.Discovery.DomainResources.Server;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Primitives;

namespace Host
{
    /// <summary>
    /// <c>discovery --store FILE (--key KEY | --cert PFX --cert-password PW) [--remote-host NAME] [--verbose] [COMMANDFILE]</c>.
    /// Commands, one a line (standard input without a file):
    /// <c>headers [key=K] [cert=PFX password=PW] [caller=NAME]</c> (what the following requests carry),
    /// <c>publish RECORD [| RECORD ...]</c>, <c>unpublish RECORD [| RECORD ...]</c>,
    /// <c>sync [proxy] [members=HOST,...] [RECORD | ...]</c>, <c>subscribe RECORD</c>,
    /// <c>get [TYPE] [tag=N] [since=TIME] [page=N size=N] [deleted]</c>, <c>save [SECONDS]</c>,
    /// <c>tls PFX PASSWORD [ignore=FLAGS]</c> (the client's check of a server certificate), <c>quit</c>.
    /// RECORD: <c>TYPE name=.. host=.. address=.. version=.. updated=TIME deleted=true data='XML' SUBSCRIBEDTYPE=true|false ...</c>;
    /// TIME: <c>now</c>, <c>-30m</c>, <c>-2h</c>, <c>-4d</c> or a date.
    /// </summary>
    public static class DiscoveryVerb
    {
        public static int Run(string[] args)
        {
            var options = new Dictionary<string, string>();
            string commandFile = null;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--verbose")
                    options["verbose"] = "true";
                else if (args[i].StartsWith("--") && i + 1 < args.Length)
                    options[args[i].Substring(2)] = args[++i];
                else
                    commandFile = args[i];
            }
            options.TryGetValue("key", out string key);
            options.TryGetValue("cert", out string certPath);
            options.TryGetValue("cert-password", out string certPassword);
            if (!options.ContainsKey("store") || (key == null && (certPath == null || certPassword == null)))
            {
                Console.Error.WriteLine("usage: discovery --store FILE (--key KEY | --cert PFX --cert-password PW) [--remote-host NAME] [--verbose] [COMMANDFILE]");
                return 2;
            }

            var storage = new FileDomainResourcesStorage(options["store"]);
            var saved = new AutoResetEvent(false);
            storage.Saved += (sender, what) =>
            {
                Console.WriteLine("storage: saved " + what);
                if (what.StartsWith("services")) saved.Set();
            };
            var logger = new ConsoleLogger(options.ContainsKey("verbose") ? LogLevel.Debug : LogLevel.Information);
            var stop = new CancellationTokenSource();
            var headers = new Dictionary<string, StringValues>();

            using (var provider = new DiscoveryServerProvider(logger, storage, options.TryGetValue("remote-host", out string remoteHost) ? remoteHost : "unknown"))
            using (TextReader input = commandFile == null ? Console.In : File.OpenText(commandFile))
            {
                provider.Init(stop.Token);
                string line;
                while ((line = input.ReadLine()) != null)
                {
                    line = line.Trim();
                    if (line.Length == 0 || line.StartsWith("#"))
                        continue;
                    Console.WriteLine("> " + line);
                    var tokens = Regex.Matches(line, @"(?:[^\s']|'[^']*')+").Cast<Match>().Select(m => m.Value.Replace("'", "")).ToList();
                    string command = tokens[0].ToLowerInvariant();
                    tokens.RemoveAt(0);
                    if (command == "quit")
                        break;
                    try
                    {
                        if (command == "headers")
                            headers = MakeHeaders(Fields(tokens));
                        else if (command == "save")
                            Console.WriteLine(saved.WaitOne(TimeSpan.FromSeconds(tokens.Count > 0 ? int.Parse(tokens[0]) : 10)) ? "save: done" : "save: nothing saved");
                        else if (command == "tls")
                            CheckServerCertificate(tokens);
                        else if (!DiscoveryHttpMessageHandler.IsValidAuthHeaderValue(headers, key, certPath, certPassword))
                            Console.WriteLine("refused: invalid auth header from " + DiscoveryHttpMessageHandler.GetCallerHeaderValue(headers));
                        else
                        {
                            Console.WriteLine("request from " + DiscoveryHttpMessageHandler.GetCallerHeaderValue(headers) + ": accepted");
                            if (command.EndsWith("publish") || command == "sync")
                                saved.Reset(); // "save" waits for a save of what this request changes
                            Serve(provider, command, tokens, stop.Token);
                        }
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("error: " + ex.GetBaseException().Message);
                    }
                }

                // What the service host does at shutdown: stop the watcher and let it write what is in memory.
                saved.Reset();
                stop.Cancel();
                Console.WriteLine(saved.WaitOne(TimeSpan.FromSeconds(15)) ? "quit: final save done" : "quit: no final save");
            }
            return 0;
        }

        private static void Serve(DiscoveryServerProvider provider, string command, List<string> tokens, CancellationToken token)
        {
            switch (command)
            {
                case "publish":
                    PrintStatuses(provider.Publish(new PublishRequest { ServiceConnectionInfos = Records(tokens) }, token).Result.PublishStatuses);
                    break;
                case "unpublish":
                    PrintStatuses(provider.Unpublish(new PublishRequest { ServiceConnectionInfos = Records(tokens) }, token).Result.PublishStatuses);
                    break;
                case "sync":
                    var proxy = tokens.Remove("proxy");
                    var members = tokens.FirstOrDefault(t => t.StartsWith("members="));
                    tokens.Remove(members);
                    PrintStatuses(provider.SyncServices(new SyncServicesRequest
                    {
                        Services = Records(tokens),
                        IsDomainServerSideSync = proxy,
                        Members = members?.Substring(8).Split(',') ?? new string[0]
                    }, token).Result.PublishStatuses);
                    break;
                case "subscribe":
                    provider.UpdateSubscriptions(new SubscribeRequest { ServiceInfo = Record(tokens, out _) }, token).Wait();
                    Console.WriteLine("subscribe: done");
                    break;
                case "get":
                    var fields = Fields(tokens);
                    var type = tokens.FirstOrDefault(t => !t.Contains("=") && t != "deleted");
                    var request = new GetServicesRequest { IncludeDeletedEntries = tokens.Contains("deleted") };
                    if (type != null)
                        request.FilterParameters = new[]
                        {
                            new DomainFetchPagingRequest
                            {
                                ServiceType = (ServiceType)Enum.Parse(typeof(ServiceType), type, true),
                                InvalidationTag = fields.TryGetValue("tag", out string tag) ? int.Parse(tag) : 0,
                                LastUpdate = fields.TryGetValue("since", out string since) ? ParseTime(since) : default,
                                PageIndex = fields.TryGetValue("page", out string page) ? int.Parse(page) : (int?)null,
                                PageSize = fields.TryGetValue("size", out string size) ? int.Parse(size) : (int?)null
                            }
                        };
                    foreach (var info in provider.GetServices(request, token).Result.Services.Where(s => type != null || s.TotalRecordsCount > 0))
                    {
                        Console.WriteLine($"{info.ServiceType}: tag={info.InvalidationTag} total={info.TotalRecordsCount} page={info.CurrentPage} next={info.HasNextPage} oldest={Time(info.OldestRecordTime)}");
                        foreach (var s in info.Services)
                            Console.WriteLine($"  {s.Name} host={s.Host} address={s.Address} version={s.Version} updated={Time(s.LastUpdated)} deleted={s.IsDeleted}{(s.ServiceData == null ? "" : " data=" + s.ServiceData)}");
                    }
                    break;
                default:
                    Console.WriteLine("unknown command '" + command + "'");
                    break;
            }
        }

        private static Dictionary<string, StringValues> MakeHeaders(Dictionary<string, string> fields)
        {
            fields.TryGetValue("key", out string key);
            fields.TryGetValue("cert", out string cert);
            fields.TryGetValue("password", out string password);
            fields.TryGetValue("caller", out string caller);
            var auth = DiscoveryHttpMessageHandler.GetAuthHeader(key, cert, password);
            var callerHeader = DiscoveryHttpMessageHandler.GetCallerHeader(caller);
            Console.WriteLine($"headers: {auth.Key} = {auth.Value.Length} bytes, {callerHeader.Key} = {callerHeader.Value}");
            return new Dictionary<string, StringValues>
            {
                { auth.Key, Convert.ToBase64String(auth.Value) },
                { callerHeader.Key, callerHeader.Value }
            };
        }

        // 006's MessageHandler puts its check on the HTTP handler; here the handler's callback is asked
        // about the certificate as the TLS handshake would ask it.
        private static void CheckServerCertificate(List<string> tokens)
        {
            var certificate = new X509Certificate2(tokens[0], tokens[1]);
            var ignored = Fields(tokens).TryGetValue("ignore", out string flags)
                ? (X509ChainStatusFlags)Enum.Parse(typeof(X509ChainStatusFlags), flags)
                : DiscoveryHttpMessageHandler.DefaultCertIgnorredErrors;
            var handler = (HttpClientHandler)DiscoveryHttpMessageHandler.MessageHandler(new HttpClientHandler(), ignored);
            var chain = new X509Chain();
            var errors = chain.Build(certificate) ? SslPolicyErrors.None : SslPolicyErrors.RemoteCertificateChainErrors;
            var accepted = handler.ServerCertificateCustomValidationCallback(
                new HttpRequestMessage(HttpMethod.Get, "https://localhost/"), certificate, chain, errors);
            Console.WriteLine($"tls: {certificate.Subject} chain={string.Join(",", chain.ChainStatus.Select(s => s.Status))} ignored={ignored}: {(accepted ? "accepted" : "refused")}");
        }

        private static void PrintStatuses(IEnumerable<PublishStatus> statuses)
        {
            foreach (var status in statuses)
                Console.WriteLine($"  {status.ServiceType}: {(status.IsSuccessful ? "ok" : "failed")}{(status.Exception == null ? "" : " (" + status.Exception.Message + ")")}");
        }

        /// <summary>Records separated by "|", grouped by type; a type without fields stands for an empty list.</summary>
        private static List<ServiceConnectionInfo> Records(List<string> tokens)
        {
            var result = new List<ServiceConnectionInfo>();
            for (int start = 0; start < tokens.Count;)
            {
                int end = tokens.IndexOf("|", start);
                if (end < 0) end = tokens.Count;
                var part = tokens.GetRange(start, end - start);
                var record = Record(part, out ServiceType type);
                var group = result.FirstOrDefault(r => r.ServiceType == type);
                if (group == null) result.Add(group = new ServiceConnectionInfo(type));
                if (part.Any(t => t.Contains("="))) group.Services.Add(record);
                start = end + 1;
            }
            return result;
        }

        private static ServiceInfo Record(List<string> tokens, out ServiceType type)
        {
            type = ServiceType.Undefined;
            var info = new ServiceInfo { LastUpdated = DateTimeOffset.Now };
            var subscriptions = new XElement("Subscriptions");
            foreach (var token in tokens.Where(t => !t.Contains("=")))
                type = (ServiceType)Enum.Parse(typeof(ServiceType), token, true);
            foreach (var field in Fields(tokens))
            {
                switch (field.Key)
                {
                    case "name": info.Name = field.Value; break;
                    case "host": info.Host = field.Value; break;
                    case "address": info.Address = field.Value; break;
                    case "version": info.Version = field.Value; break;
                    case "updated": info.LastUpdated = field.Value == "none" ? (DateTimeOffset?)null : ParseTime(field.Value); break;
                    case "deleted": info.IsDeleted = bool.Parse(field.Value); break;
                    case "data": info.ServiceData = field.Value; break;
                    default:
                        subscriptions.Add(new XElement(Enum.Parse(typeof(ServiceType), field.Key, true).ToString(),
                            new XAttribute("subscribed", bool.Parse(field.Value))));
                        break;
                }
            }
            if (subscriptions.HasElements)
                info.ServiceData = new XElement("ServiceData", subscriptions).ToString(SaveOptions.DisableFormatting);
            return info;
        }

        private static Dictionary<string, string> Fields(IEnumerable<string> tokens)
        {
            return tokens.Where(t => t.Contains("="))
                .ToDictionary(t => t.Substring(0, t.IndexOf('=')), t => t.Substring(t.IndexOf('=') + 1));
        }

        private static DateTimeOffset ParseTime(string value)
        {
            var relative = Regex.Match(value, @"^([+-]\d+)([smhd])$");
            if (value == "now")
                return DateTimeOffset.Now;
            if (!relative.Success)
                return DateTimeOffset.Parse(value, CultureInfo.InvariantCulture);
            double n = double.Parse(relative.Groups[1].Value, CultureInfo.InvariantCulture);
            switch (relative.Groups[2].Value)
            {
                case "s": return DateTimeOffset.Now.AddSeconds(n);
                case "m": return DateTimeOffset.Now.AddMinutes(n);
                case "h": return DateTimeOffset.Now.AddHours(n);
                default: return DateTimeOffset.Now.AddDays(n);
            }
        }

        private static string Time(DateTimeOffset? time)
        {
            return time?.ToString("yyyy-MM-dd HH:mm:ss zzz", CultureInfo.InvariantCulture) ?? "none";
        }

        /// <summary>The host's log, written in line with the printed results (the package's console logger writes from a queue of its own).</summary>
        private sealed class ConsoleLogger : ILogger<DiscoveryServerProvider>
        {
            private readonly LogLevel _minimum;

            public ConsoleLogger(LogLevel minimum)
            {
                _minimum = minimum;
            }

            /// <summary>
            /// BeginScope returns null rather than a scope object, so any scope a caller opens is
            /// neither kept nor shown in the output. The package's console logger instead pushes
            /// the state onto its scope provider, or returns its own empty scope.
            /// </summary>
            public IDisposable BeginScope<TState>(TState state) => null;

            /// <summary>
            /// Filtering is only by the minimum level given to the constructor, so LogLevel.None
            /// also counts as enabled. The package's console logger reports None as disabled and
            /// leaves minimum levels to the configured filter rules.
            /// </summary>
            public bool IsEnabled(LogLevel logLevel) => logLevel >= _minimum;

            public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
            {
                // Each line is written with only the level, the formatted message and the base
                // exception's message. It carries no category name or event id, both of which the
                // package's console logger includes in its default format.
                if (IsEnabled(logLevel))
                    Console.WriteLine($"log {logLevel}: {formatter(state, exception)}{(exception == null ? "" : " (" + exception.GetBaseException().Message + ")")}");
            }
        }
    }
}
