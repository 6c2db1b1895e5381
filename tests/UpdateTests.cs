/*
 * Runs the update check end to end. It builds services with AddUSBScanService and adds a recording
 * IUpdateClient aimed at a loopback feed on a free port. It writes an update.json offering a
 * chosen version, serves the file with FeedServer unless that version is null, and then awaits
 * AutoUpdateService.UpdateCheck. The tests read the prompts the client recorded: a newer version
 * asks once with the feed's title and description, an equal version asks nothing, and with no
 * server the check finishes without throwing or asking.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.WIC.CommonLibs.AutoUpdate;
using Microsoft.WIC.CommonLibs.Interfaces;
using Microsoft.WIC.CommonLibs.Schema;
using Microsoft.WIC.USBScan.Service.Extensions;
using UpdateServer;
using Xunit;

namespace USBScan.Tests
{
    public class UpdateTests
    {
        /// <summary>
        /// Takes its name and version from AppTelemetry, as UpdateClient does, and records each
        /// prompt, answering no.
        /// </summary>
        private class Client : IUpdateClient
        {
            public Client(AppTelemetry appTelemetry, string source)
            {
                AppName = appTelemetry.Name;
                AppVersion = appTelemetry.Version;
                Source = source;
            }

            public string AppName { get; }
            public string AppVersion { get; }
            public string Source { get; }
            public List<(string, string)> Asked { get; } = new List<(string, string)>();

            public Task<bool> ConfirmUpdate(string title, string content)
            {
                Asked.Add((title, content));
                return Task.FromResult(false);
            }
        }

        /// <summary>
        /// Binding port 0 makes the OS pick an unused loopback port, and stopping the probe frees
        /// it for FeedServer.
        /// </summary>
        private static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        /// <summary>
        /// Runs the update check through AddUSBScanService against a feed that offers the given
        /// version (from the app's own AppTelemetry), or against nothing when it is null.
        /// </summary>
        private static async Task<(Client, AppTelemetry)> Check(Func<AppTelemetry, string> feedVersion)
        {
            var port = FreePort();
            Client client = null;
            // Registered after AddUSBScanService, so this IUpdateClient is the one resolved, and
            // the factory keeps the instance in client for the assertions.
            var services = new ServiceCollection().AddUSBScanService()
                .AddSingleton<IUpdateClient>(s => client = new Client(s.GetRequiredService<AppTelemetry>(), $"http://127.0.0.1:{port}/update.json"))
                .BuildServiceProvider();
            var appTelemetry = services.GetRequiredService<AppTelemetry>();
            var folder = Directory.CreateTempSubdirectory().FullName;
            var version = feedVersion(appTelemetry);
            File.WriteAllText(Path.Combine(folder, "update.json"), JsonSerializer.Serialize(new UpdateFeed
            {
                Version = version,
                Title = "New version",
                Description = "Download it?",
                Url = "http://127.0.0.1/download"
            }));
            // A null version starts no server, leaving the source URL unreachable, and using
            // disposes any listener once the check ends.
            using var listener = version == null ? null : FeedServer.Start(folder, port);
            // Awaiting the check ensures every prompt is recorded before the temporary folder is
            // deleted and the results are read.
            await services.GetRequiredService<AutoUpdateService>().UpdateCheck;
            Directory.Delete(folder, true);
            return (client, appTelemetry);
        }

        [Fact]
        public async Task NewerVersionAsksWithTheFeedsTitleAndDescription()
        {
            var (client, _) = await Check(x => "99.0.0");
            Assert.Equal(("New version", "Download it?"), Assert.Single(client.Asked));
        }

        [Fact]
        public async Task SameVersionAsksNothing()
        {
            var (client, appTelemetry) = await Check(x => x.Version);
            // Pins the app version at 1.0.0, so the feed offers exactly the installed version.
            Assert.Equal("1.0.0", appTelemetry.Version);
            Assert.Empty(client.Asked);
        }

        [Fact]
        public async Task UnreachableSourceThrowsNothingAndAsksNothing()
        {
            var (client, _) = await Check(x => null);
            Assert.Empty(client.Asked);
        }
    }
}
