/*
 * Scans a temporary folder used as the drive, through the singleton view model from the shared
 * container, then checks the status, counts and threat list, and, after a clean, the files on
 * disk. Because the view model is a singleton, one test's results stay until the next scan clears
 * them.
 */
using System;
using System.IO;
using CommunityToolkit.Mvvm.DependencyInjection;
using Microsoft.WIC.WindowsMaster.AntiVirus.Models.Enums;
using Microsoft.WIC.WindowsMaster.AntiVirus.ViewModels;
using Xunit;

namespace USBScan.Tests
{
    /// <summary>
    /// Drives the view model as ScanPage does: CustomScanPath set, ScanStartCommand run with 2,
    /// then CleanStartCommand.
    /// </summary>
    [Collection(nameof(Services))]
    public class AntiVirusTests : IDisposable
    {
        /// <summary>
        /// A file holding this text is detected by the shipped EICAR signature; a prefix of it
        /// alone is not.
        /// </summary>
        private const string Eicar = "X5O!P%@AP[4\\PZX54(P^)7CC)7}$EICAR-STANDARD-ANTIVIRUS-TEST-FILE!$H+H*";

        /// <summary>
        /// Every test gets the same instance, so the tests share one collection and never run at
        /// once.
        /// </summary>
        private readonly AntiVirusViewModel _viewModel = Ioc.Default.GetRequiredService<AntiVirusViewModel>();
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own empty folder.
        /// </summary>
        private readonly string _drive = Directory.CreateTempSubdirectory().FullName;

        public AntiVirusTests()
        {
            // Signatures must be loaded before a scan, since Scan takes the longest marker's
            // length, which throws on an empty list.
            Assert.True(_viewModel.Initialize());
        }

        public void Dispose()
        {
            // Recursive, because tests leave subfolders, including one made at the infected file's
            // path.
            Directory.Delete(_drive, true);
        }

        private void Scan(string path)
        {
            UiThread.Run(() =>
            {
                // ScanStartAsync copies CustomScanPath when it starts, so the path must be set
                // before the command runs.
                _viewModel.CustomScanPath = path;
                return _viewModel.ScanStartCommand.ExecuteAsync(2);
            });
        }

        /// <summary>
        /// One clean file at the root and one infected file in a subfolder, so a scan reads two
        /// files and must recurse to find the threat.
        /// </summary>
        private string WriteInfected()
        {
            File.WriteAllText(Path.Combine(_drive, "clean.txt"), "nothing here");
            Directory.CreateDirectory(Path.Combine(_drive, "folder"));
            var infected = Path.Combine(_drive, "folder", "eicar.com");
            File.WriteAllText(infected, Eicar);
            return infected;
        }

        [Fact]
        public void ScanFindsTheInfectedFile()
        {
            var infected = WriteInfected();
            Scan(_drive);
            Assert.Equal(ScanStatus.CompletedThreatFound, _viewModel.ScanStatus);
            Assert.Equal(1u, _viewModel.ThreatCount);
            // Each file read is reported once, so both files count although only one holds a
            // threat.
            Assert.Equal(2, _viewModel.ScanCount);
            var threat = Assert.Single(_viewModel.ThreatList).Threat;
            Assert.Equal("Virus:DOS/EICAR_Test_File", threat.Name);
            Assert.Equal(infected, Assert.Single(threat.ThreatResources).Path);
            // A fast scan gives 00:00:00, which still matches.
            Assert.Matches(@"^\d\d:\d\d:\d\d$", _viewModel.TotalTimeText);
            Assert.False(_viewModel.IsScanActive);
        }

        [Fact]
        public void ScanOfCleanFilesFindsNothing()
        {
            // Only the first nine characters of the marker: a partial match is no detection.
            File.WriteAllText(Path.Combine(_drive, "a.txt"), "X5O!P%@AP");
            File.WriteAllText(Path.Combine(_drive, "b.txt"), "plain");
            Scan(_drive);
            Assert.Equal(ScanStatus.CompletedClean, _viewModel.ScanStatus);
            Assert.Equal(0u, _viewModel.ThreatCount);
            Assert.Equal(2, _viewModel.ScanCount);
        }

        [Fact]
        public void ScanOfAGoneDriveEndsIdle()
        {
            // Enumerating a missing folder throws; ScanStartAsync catches it and ends in Idle.
            Scan(Path.Combine(_drive, "gone"));
            Assert.Equal(ScanStatus.Idle, _viewModel.ScanStatus);
        }

        [Fact]
        public void CleanRemovesTheSelectedThreats()
        {
            var infected = WriteInfected();
            Scan(_drive);
            UiThread.Run(() => _viewModel.CleanStartCommand.ExecuteAsync(null));
            Assert.Equal(CleanStatus.CompletedClean, _viewModel.CleanStatus);
            Assert.Equal(0u, _viewModel.ThreatCount);
            Assert.Empty(_viewModel.ThreatList);
            Assert.False(File.Exists(infected));
            // Only detected files are deleted.
            Assert.True(File.Exists(Path.Combine(_drive, "clean.txt")));
        }

        [Fact]
        public void CleanLeavesAThreatThatIsNotSelected()
        {
            var infected = WriteInfected();
            Scan(_drive);
            // CleanStartAsync skips unselected threats, so the file and its row both stay.
            _viewModel.ThreatList[0].Threat.Selected = false;
            UiThread.Run(() => _viewModel.CleanStartCommand.ExecuteAsync(null));
            Assert.Equal(1u, _viewModel.ThreatCount);
            Assert.True(File.Exists(infected));
        }

        [Fact]
        public void CleanThatFailsKeepsTheThreatWithItsError()
        {
            var infected = WriteInfected();
            Scan(_drive);
            // A folder where the file was cannot be deleted as a file.
            File.Delete(infected);
            Directory.CreateDirectory(infected);
            UiThread.Run(() => _viewModel.CleanStartCommand.ExecuteAsync(null));
            Assert.Equal(CleanStatus.CompletedClean, _viewModel.CleanStatus);
            Assert.Equal(1u, _viewModel.ThreatCount);
            // Remove turned the failed delete into this message, and the clean still ended in
            // CompletedClean.
            Assert.False(string.IsNullOrEmpty(Assert.Single(_viewModel.ThreatList).Threat.ErrorMessage));
        }
    }
}
