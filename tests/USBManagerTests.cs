/*
 * Checks that USBManager, taken from the shared container, raises OnUSBDriveChanged with Inserted
 * when a file is written in WatchPath. Any later non-Inserted event after the file is renamed is
 * expected to report the same folder path.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.DependencyInjection;
using Microsoft.WIC.Library.USBManager;
using Xunit;

namespace USBScan.Tests
{
    [Collection(nameof(Services))]
    public class USBManagerTests
    {
        private const string WatchPath = "C:\\6f49b138-0ef2-11ec-82a8-0242ac130003";

        [Fact]
        public async Task DebugFolderFileRaisesInsertedThenRenameRaisesRemoved()
        {
            var usbManager = Ioc.Default.GetRequiredService<USBManager>();
            // Each TaskCompletionSource lets the test await one event, and TrySetResult ignores
            // repeats, so extra events do not throw.
            var inserted = new TaskCompletionSource<string>();
            var removed = new TaskCompletionSource<string>();
            usbManager.OnUSBDriveChanged += (eventType, path) =>
                (eventType == EventType.Inserted ? inserted : removed).TrySetResult(path);

            // A fresh GUID name keeps runs from colliding with files left behind earlier.
            var file = Path.Combine(WatchPath, Guid.NewGuid().ToString());
            File.WriteAllText(file, "drive");
            // The ten-second limit turns a missing event into a failure rather than a hang.
            Assert.Equal(WatchPath, await inserted.Task.WaitAsync(TimeSpan.FromSeconds(10)));
            File.Move(file, file + ".renamed");
            Assert.Equal(WatchPath, await removed.Task.WaitAsync(TimeSpan.FromSeconds(10)));
            File.Delete(file + ".renamed");
        }
    }
}
