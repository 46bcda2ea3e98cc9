/*
 * Tests the provider's background saving through the Server wrapper. Each test publishes a record,
 * waits for a services save, then reads the store back through a fresh storage object. Other tests
 * cover a failed save followed by another attempt, the purge that Init performs, and the gap
 * between saves, which is set up by writing the private _lastSave field through reflection. The
 * last test covers publishing after the stop token was cancelled.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Brimerel.Chromeleon.Discovery.Data;
using Brimerel.Chromeleon.Discovery.Data.Entities;
using Brimerel.Chromeleon.Discovery.Data.Shared;
using Brimerel.Chromeleon.Discovery.DomainResources.Server;
using Xunit;
using static Discovery.Server.Tests.Server;

namespace Discovery.Server.Tests
{
    public class WatcherTests
    {
        /// <summary>
        /// Reads the file anew rather than asking the provider, so only what reached disk is seen.
        /// Single requires exactly one entry for the type.
        /// </summary>
        private static ServiceInfo[] Stored(Server server, ServiceType type) =>
            new FileDomainResourcesStorage(server.StorePath).LoadServices().Result.Single(c => c.ServiceType == type).Services.ToArray();

        [Fact]
        public void WatcherSavesPublishedRecordsToTheStore()
        {
            using (var server = new Server())
            {
                server.Init();
                server.Publish(ServiceType.ChromeleonConsole, Record("PC1"));

                // Blocks for up to 10 s until the Saved signal arrives.
                Assert.True(server.WaitForSave(10));
                Assert.Equal("PC1", Stored(server, ServiceType.ChromeleonConsole).Single().Name);
            }
        }

        [Fact]
        public void WatcherSavesRecordsDatedTheMinimumDateToo()
        {
            using (var server = new Server())
            {
                server.Init();
                // A record dated DateTimeOffset.MinValue must still be written.
                server.Publish(ServiceType.DatabaseServer, Record("DB1", DateTimeOffset.MinValue));

                Assert.True(server.WaitForSave(10));
                Assert.Equal("DB1", Stored(server, ServiceType.DatabaseServer).Single().Name);
            }
        }

        [Fact]
        public void WatcherSavesAgainAfterASaveFailed()
        {
            using (var server = new Server())
            {
                server.Init();
                // The store cannot be written while a folder stands in its place.
                Directory.CreateDirectory(server.StorePath);
                // This publish lets the next save run into the folder.
                server.Publish(ServiceType.ChromeleonConsole, Record("PC1"));
                // Polls up to 100 times at 100 ms, about 10 s, for the failure message before
                // removing the folder, so that the following save can succeed.
                for (int i = 0; i < 100 && !server.Log.Contains("Saving resurces failed"); i++)
                    Thread.Sleep(100);
                Directory.Delete(server.StorePath);

                Assert.True(server.WaitForSave(10));
                Assert.Equal("PC1", Stored(server, ServiceType.ChromeleonConsole).Single().Name);
            }
        }

        [Fact]
        public void InitPurgesOldConsolesAndOldDeletedRecords()
        {
            var january = new DateTimeOffset(2026, 1, 5, 9, 0, 0, TimeSpan.Zero);
            var deletedAudit = Record("AUD1", january);
            deletedAudit.IsDeleted = true;
            // The store is seeded before the provider exists and before the Saved handler is
            // attached, so these saves give no WaitForSave signal.
            using (var server = new Server(storage => storage.SaveServices(new[]
                   {
                       new ServiceConnectionInfo(ServiceType.ChromeleonConsole) { Services = { Record("OLDPC", january), Record("PC1", DateTimeOffset.Now.AddDays(-2)) } },
                       new ServiceConnectionInfo(ServiceType.Audit) { Services = { deletedAudit } },
                       new ServiceConnectionInfo(ServiceType.DatabaseServer) { Services = { Record("DB1", january) } }
                   })))
            {
                // No wait follows Init: the purge is expected on disk as soon as Init returns.
                server.Init();

                // The old console record goes and the two-day-old one stays. The deleted audit
                // record goes, while the equally old database record stays.
                Assert.Equal(new[] { "PC1" }, Stored(server, ServiceType.ChromeleonConsole).Select(s => s.Name));
                Assert.Empty(Stored(server, ServiceType.Audit));
                Assert.Single(Stored(server, ServiceType.DatabaseServer));
                // The console type's invalidation tag reads 1 after the purge.
                Assert.Equal(1, server.Get(ServiceType.ChromeleonConsole).InvalidationTag);
            }
        }

        [Fact]
        public void WatcherWaitsTwoMinutesBetweenSaves()
        {
            using (var server = new Server())
            {
                server.Init();
                // As if the last save was a minute ago.
                typeof(DiscoveryServerProvider).GetField("_lastSave", BindingFlags.NonPublic | BindingFlags.Instance)
                    .SetValue(server.Provider, DateTime.UtcNow.AddMinutes(-1));
                server.Publish(ServiceType.ChromeleonConsole, Record("PC1"));

                // Seven seconds is longer than the watcher's tick, yet no save may come, because
                // only a minute has passed since the last save.
                Assert.False(server.WaitForSave(7));
            }
        }

        [Fact]
        public void PublishDuringShutdownIsReportedAsNotPersisted()
        {
            using (var server = new Server())
            {
                // The token is cancelled before Init and _started stays false, so Dispose does not
                // wait for a save.
                server.Init(shuttingDown: true);

                // The publish is reported as unsuccessful, yet Get still lists the one record.
                Assert.False(server.Publish(ServiceType.ChromeleonConsole, Record("PC1")).Single().IsSuccessful);
                Assert.Single(server.Get(ServiceType.ChromeleonConsole).Services);
            }
        }
    }
}
