/*
 * Drives a test Server's discovery provider through publish, unpublish, get, sync and subscription
 * calls, and checks what GetServices returns, what the file store holds and what the server log
 * records. Each test creates and disposes its own Server in a using block. The private helpers
 * build the request shapes. Sync sends console records with a member list and asserts the single
 * publish status. Subscribe sends a DS2 record whose ServiceData carries the given subscription
 * elements. StoredSubscribers reads the subscriber file back without going through the provider.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Brimerel.Chromeleon.Discovery.Data;
using Brimerel.Chromeleon.Discovery.Data.DomainResources;
using Brimerel.Chromeleon.Discovery.Data.Entities;
using Brimerel.Chromeleon.Discovery.Data.Shared;
using Xunit;
using static Discovery.Server.Tests.Server;

namespace Discovery.Server.Tests
{
    public class ProviderTests
    {
        /// <summary>
        /// Sorting the names lets the tests compare sets of records without depending on the order
        /// GetServices returns them in.
        /// </summary>
        private static string[] Names(ServiceConnectionInfo info) => info.Services.Select(s => s.Name).OrderBy(n => n).ToArray();

        /// <summary>
        /// A new FileDomainResourcesStorage on the server's store path reads what was written to
        /// disk rather than what the provider holds, and .Result blocks until the load finishes.
        /// </summary>
        private static ServiceInfo[] StoredSubscribers(Server server) =>
            new FileDomainResourcesStorage(server.StorePath).LoadSubscriberData().Result.ToArray();

        /// <summary>
        /// fromProxy sets IsDomainServerSideSync. All records are sent as one console type, so
        /// exactly one publish status is expected, and it must be successful.
        /// </summary>
        private static void Sync(Server server, bool fromProxy, string[] members, params ServiceInfo[] consoles) =>
            Assert.True(server.Provider.SyncServices(new SyncServicesRequest
            {
                Services = Request(ServiceType.ChromeleonConsole, consoles).ServiceConnectionInfos,
                IsDomainServerSideSync = fromProxy,
                Members = members
            }).Result.PublishStatuses.Single().IsSuccessful);

        /// <summary>
        /// Subscribe is called several times in a row, and each logged outcome follows from
        /// comparing a call with the state the earlier calls left.
        /// </summary>
        private static void Subscribe(Server server, string version, string subscriptions) =>
            server.Provider.UpdateSubscriptions(new SubscribeRequest
            {
                ServiceInfo = Record("DS2", version: version, data: "<ServiceData><Subscriptions>" + subscriptions + "</Subscriptions></ServiceData>")
            }).Wait();

        [Fact]
        public void PublishAddsOrReplacesRecordsThatGetServicesReturns()
        {
            using (var server = new Server())
            {
                // Both records go in one request, so one status comes back for the type.
                Assert.True(server.Publish(ServiceType.ChromeleonConsole, Record("PC1"), Record("PC2")).Single().IsSuccessful);
                // Publishing PC1 again replaces its record instead of adding a second one, as the
                // name and version checks below show.
                server.Publish(ServiceType.ChromeleonConsole, Record("PC1", version: "7.4"));

                var consoles = server.Get(ServiceType.ChromeleonConsole);
                Assert.Equal(new[] { "PC1", "PC2" }, Names(consoles));
                Assert.Equal("7.4", consoles.Services.Single(s => s.Name == "PC1").Version);
            }
        }

        [Fact]
        public void PublishRefusesTypeAllEmptyListsTypesWithoutRecordsAndLoopbackHosts()
        {
            using (var server = new Server())
            {
                // ServiceType.All is refused as a publish target even when a record is given.
                Assert.False(server.Publish(ServiceType.All, Record("PC1")).Single().IsSuccessful);
                // A request with a type but no records is refused and is logged as "no services".
                Assert.False(server.Publish(ServiceType.DatabaseServer).Single().IsSuccessful);
                var custom = server.Publish(ServiceType.CustomService, Record("C1")).Single();
                Assert.False(custom.IsSuccessful);
                // The CustomService failure comes back as a KeyNotFoundException carried in the
                // status, not thrown to the caller.
                Assert.IsType<KeyNotFoundException>(custom.Exception);

                var local = Record("PC1");
                // A loopback address is dropped without an exception, so the console list stays
                // empty.
                local.Address = "net.tcp://localhost:5000/cm";
                server.Publish(ServiceType.ChromeleonConsole, local);
                Assert.Empty(server.Get(ServiceType.ChromeleonConsole).Services);

                // The log names the action and then the sender.
                Assert.Contains("UpdateServices - Invalid Publish request: type = All, sender = ds-main", server.Log);
                Assert.Contains("UpdateServices - Invalid Publish request: no services, sender = ds-main", server.Log);
            }
        }

        [Fact]
        public void UnpublishMarksTheRecordDeletedAndRaisesTheTag()
        {
            using (var server = new Server())
            {
                server.Publish(ServiceType.ChromeleonConsole, Record("PC1"));

                Assert.True(server.Unpublish(ServiceType.ChromeleonConsole, Record("PC1")).Single().IsSuccessful);

                Assert.Empty(server.Get(ServiceType.ChromeleonConsole).Services);
                // Deleted records are listed only when asked for. The unpublish raised the
                // invalidation tag to 1, and the record it kept has its ServiceData rewritten with
                // a LastUpdated element.
                var deleted = server.Get(ServiceType.ChromeleonConsole, deleted: true);
                Assert.Equal(1, deleted.InvalidationTag);
                Assert.True(deleted.Services.Single().IsDeleted);
                Assert.StartsWith("<ServiceData>", deleted.Services.Single().ServiceData);
                Assert.Contains("<LastUpdated>", deleted.Services.Single().ServiceData);
            }
        }

        [Fact]
        public void GetServicesReturnsPagesOfTheAskedSize()
        {
            using (var server = new Server())
            {
                // Five records paged by two give pages 0, 1 and 2 holding 2, 2 and 1 records,
                // because page numbers start at zero.
                server.Publish(ServiceType.ChromeleonConsole, Enumerable.Range(1, 5).Select(i => Record("PC" + i)).ToArray());

                var first = server.Get(ServiceType.ChromeleonConsole, page: 0, size: 2);
                var last = server.Get(ServiceType.ChromeleonConsole, page: 2, size: 2);

                Assert.Equal(2, first.Services.Count);
                Assert.True(first.HasNextPage);
                Assert.Equal(5, first.TotalRecordsCount);
                // The third page holds only the fifth record, so there is no next page.
                Assert.Single(last.Services);
                Assert.False(last.HasNextPage);
                Assert.Equal(2, last.CurrentPage);
            }
        }

        [Fact]
        public void GetServicesSendsOnlyTheDeltaWhenTheClientHoldsTheServerTag()
        {
            using (var server = new Server())
            {
                var now = DateTimeOffset.Now;
                server.Publish(ServiceType.ChromeleonConsole, Record("PC1", now.AddMinutes(-30)), Record("PC2", now.AddMinutes(-10)));
                // Unpublishing a PC9 that was never published still raises the invalidation tag to
                // 1, which the delta request below has to match.
                server.Unpublish(ServiceType.ChromeleonConsole, Record("PC9"));
                var since = now.AddMinutes(-20);

                // With the matching tag, only records newer than since come back: PC2 at -10 min
                // passes and PC1 at -30 min does not, and OldestRecordTime echoes since. With tag
                // 0, the server sends everything and reports MinValue as the oldest time.
                var delta = server.Get(ServiceType.ChromeleonConsole, tag: 1, since: since);
                var whole = server.Get(ServiceType.ChromeleonConsole, tag: 0, since: since);

                Assert.Equal(new[] { "PC2" }, Names(delta));
                Assert.Equal(since, delta.OldestRecordTime);
                Assert.Equal(new[] { "PC1", "PC2" }, Names(whole));
                Assert.Equal(DateTimeOffset.MinValue, whole.OldestRecordTime);
            }
        }

        [Fact]
        public void SyncFromTheDomainServerMergesNewerAndOutsideRecordsAndDropsUnsentOutsideOnesAndUnsentTypes()
        {
            using (var server = new Server())
            {
                var now = DateTimeOffset.Now;
                server.Publish(ServiceType.ChromeleonConsole, Record("PC1", now.AddMinutes(-10)), Record("PC2", now.AddMinutes(-10)), Record("PC8", now.AddMinutes(-10)));
                server.Publish(ServiceType.DatabaseServer, Record("PC9", now.AddMinutes(-10)));

                // PC1, sent newer than the stored record, replaces it. PC7 is not a member but is
                // added. PC8 was stored but not sent, and it disappears.
                Sync(server, false, new[] { "pc1", "pc2" },
                    Record("PC1", now.AddMinutes(-1), "7.4"), Record("PC2", now.AddDays(-1), "7.2"), Record("PC7", now.AddMinutes(-1)));

                var consoles = server.Get(ServiceType.ChromeleonConsole).Services;
                Assert.Equal(new[] { "PC1", "PC2", "PC7" }, consoles.Select(s => s.Name).OrderBy(n => n));
                Assert.Equal("7.4", consoles.Single(s => s.Name == "PC1").Version);
                // 7.3 is the version of the stored PC2, so the 7.2 record sent a day old did not
                // replace it.
                Assert.Equal("7.3", consoles.Single(s => s.Name == "PC2").Version);
                // A type the sender left out loses its records, and no error is logged.
                var databases = server.Provider.GetServices(new GetServicesRequest
                {
                    FilterParameters = new[] { new DomainFetchPagingRequest { ServiceType = ServiceType.DatabaseServer } }
                }, CancellationToken.None).Result.Services;
                // PC9 was published as a DatabaseServer before the sync, and every page result for
                // that type must now be empty.
                Assert.DoesNotContain(databases, c => c.Services.Any());
                Assert.DoesNotContain(server.Log, l => l.Contains("Exception"));

                // A record refused for its loopback host fails the type; the records after it are still merged.
                var local = Record("LAB", now);
                local.Address = "net.tcp://localhost:5000/cm";
                // This request leaves IsDomainServerSideSync false, so it takes the same path as
                // the first sync.
                Assert.False(server.Provider.SyncServices(new SyncServicesRequest
                {
                    Services = Request(ServiceType.ChromeleonConsole, local, Record("PC1", now, "7.5"), Record("PC6", now)).ServiceConnectionInfos,
                    Members = new[] { "pc1", "pc2" }
                }).Result.PublishStatuses.Single().IsSuccessful);
                consoles = server.Get(ServiceType.ChromeleonConsole).Services;
                // Only PC1 and PC6 remain: PC2 and PC7 were not sent this time and are gone, and
                // LAB was refused.
                Assert.Equal(new[] { "PC1", "PC6" }, consoles.Select(s => s.Name).OrderBy(n => n));
                Assert.Equal("7.5", consoles.Single(s => s.Name == "PC1").Version);
            }
        }

        [Fact]
        public void SyncFromAProxyAddsRegionRecordsOnlyWhenNewerAndKeepsUnsentOnesInsideTheWindow()
        {
            using (var server = new Server())
            {
                var now = DateTimeOffset.Now;
                server.Publish(ServiceType.ChromeleonConsole, Record("PC1", now.AddHours(-1)), Record("PC5", now.AddHours(-30)));
                // All four names are members, so every record sent here counts as region data; PC5
                // still drops because of its age, not its membership.
                var members = new[] { "pc1", "pc2", "pc3", "pc5" };

                // Older region data than ours: PC2 is not taken; PC5 lies outside the 25 h window.
                Sync(server, true, members, Record("PC2", now.AddHours(-2)));
                Assert.Equal(new[] { "PC1" }, Names(server.Get(ServiceType.ChromeleonConsole)));

                // Newer region data: PC3 is taken, and PC1, older than what was sent, goes.
                Sync(server, true, members, Record("PC3", now.AddMinutes(-10)));
                Assert.Equal(new[] { "PC3" }, Names(server.Get(ServiceType.ChromeleonConsole)));
            }
        }

        [Fact]
        public void SubscriptionsAreAddedToTheStoreChangedUpgradedLeftAloneAndRemoved()
        {
            using (var server = new Server())
            {
                // The first subscription creates DS2's stored record and logs "Added". The host
                // appears lower-cased in the log, and the double space before "Total" is part of
                // the message.
                Subscribe(server, "7.3", "<Audit subscribed=\"true\"/>");
                Assert.Equal("DS2", StoredSubscribers(server).Single().Name);
                Assert.Contains("Added subscriber host ds2 (Audit).  Total subscriber count = 1", server.Log);
                // Repeating the same set changes nothing and logs a line starting with "No".
                Subscribe(server, "7.3", "<Audit subscribed=\"true\"/>");
                // Sending only LicenseManager adds it beside the stored Audit rather than
                // replacing it, and this logs "Updated".
                Subscribe(server, "7.3", "<LicenseManager subscribed=\"true\"/>");
                // The change rewrites the stored XML in place: one Subscriptions element, nothing nested as text.
                Assert.Equal("<ServiceData><Subscriptions><Audit subscribed=\"true\" /><LicenseManager subscribed=\"true\" /></Subscriptions></ServiceData>",
                    XElement.Parse(StoredSubscribers(server).Single().ServiceData).ToString(SaveOptions.DisableFormatting));
                // A new version with the same subscriptions logs "Upgraded", and the stored
                // version follows it.
                Subscribe(server, "7.4", "<Audit subscribed=\"true\"/><LicenseManager subscribed=\"true\"/>");
                Assert.Equal("7.4", StoredSubscribers(server).Single().Version);
                // Setting every subscription to false removes DS2 from the store and logs
                // "Removed".
                Subscribe(server, "7.4", "<Audit subscribed=\"false\"/><LicenseManager subscribed=\"false\"/>");

                // Taking the first word of each ds2 log line maps the five calls to five outcome
                // words, in call order.
                var outcomes = server.Log.Where(l => l.Contains("subscriber host ds2")).Select(l => l.Split(' ')[0]).ToArray();
                Assert.Equal(new[] { "Added", "No", "Updated", "Upgraded", "Removed" }, outcomes);
                Assert.Empty(StoredSubscribers(server));
            }
        }

        [Fact]
        public async Task SubscribeRefusesRequestsWithoutSubscriberOrHost()
        {
            using (var server = new Server())
            {
                var noHost = Record("DS2");
                noHost.Host = "";

                // Assert.ThrowsAsync matches the exact type. A missing ServiceInfo must throw
                // ArgumentNullException, and an empty Host must throw the base ArgumentException.
                await Assert.ThrowsAsync<ArgumentNullException>(() => server.Provider.UpdateSubscriptions(new SubscribeRequest(), CancellationToken.None));
                await Assert.ThrowsAsync<ArgumentException>(() => server.Provider.UpdateSubscriptions(new SubscribeRequest { ServiceInfo = noHost }, CancellationToken.None));
            }
        }
    }
}
