using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Defender;
using Microsoft.WIC.WindowsMaster.AntiVirus.Models;
using Microsoft.WIC.WindowsMaster.AntiVirus.Models.Enums;
using Microsoft.WIC.WindowsMaster.Common.Interfaces;

namespace Microsoft.WIC.WindowsMaster.AntiVirus.ViewModels
{
    /// <summary>
    /// Scans a folder and cleans the threats found. The engine works off the UI thread; every
    /// property changes on the thread that ran the command.
    /// </summary>
    public partial class AntiVirusViewModel : ObservableObject, IInitializable
    {
        private readonly DefenderEngine _engine;

        public AntiVirusViewModel(DefenderEngine engine)
        {
            _engine = engine;
        }

        [ObservableProperty]
        private ScanStatus scanStatus;

        [ObservableProperty]
        private CleanStatus cleanStatus;

        /// <summary>
        /// The folder that a custom scan reads.
        /// </summary>
        [ObservableProperty]
        private string customScanPath;

        [ObservableProperty]
        private bool isShowUSBThreatList;

        [ObservableProperty]
        private uint threatCount;

        [ObservableProperty]
        private bool isScanActive;

        [ObservableProperty]
        private string currentScanObject;

        [ObservableProperty]
        private int scanCount;

        /// <summary>
        /// How long the last scan took, as hh:mm:ss.
        /// </summary>
        [ObservableProperty]
        private string totalTimeText;

        [ObservableProperty]
        private string currentCleanObject;

        public ObservableCollection<AntiVirusThreatViewModel> ThreatList { get; } = new ObservableCollection<AntiVirusThreatViewModel>();

        /// <summary>
        /// The engine must have its signatures before anything is scanned.
        /// </summary>
        public bool Initialize()
        {
            return _engine.LoadSignatures();
        }

        /// <summary>
        /// Scans CustomScanPath; a scan that fails (the drive is gone) ends in Idle.
        /// </summary>
        /// <param name="scanType">2, the only type there is: a custom scan of CustomScanPath.</param>
        [RelayCommand]
        private async Task ScanStartAsync(int? scanType)
        {
            ThreatList.Clear();
            ThreatCount = 0;
            ScanCount = 0;
            IsShowUSBThreatList = false;
            CleanStatus = CleanStatus.Idle;
            ScanStatus = ScanStatus.Scanning;
            IsScanActive = true;
            var stopwatch = Stopwatch.StartNew();
            var path = CustomScanPath;
            var progress = new Progress<string>(file =>
            {
                CurrentScanObject = file;
                ScanCount++;
            });
            try
            {
                var detections = await Task.Run(() => _engine.Scan(path, progress));
                foreach (var detection in detections.GroupBy(x => x.Name))
                {
                    ThreatList.Add(new AntiVirusThreatViewModel(new Threat
                    {
                        Name = detection.Key,
                        SeverityName = detection.First().Severity,
                        ThreatResources = detection.Select(x => new ThreatResource { Path = x.Path }).ToList()
                    }));
                }
                ThreatCount = (uint)ThreatList.Count;
                TotalTimeText = stopwatch.Elapsed.ToString(@"hh\:mm\:ss");
                ScanStatus = ThreatCount > 0 ? ScanStatus.CompletedThreatFound : ScanStatus.CompletedClean;
            }
            catch (Exception)
            {
                ScanStatus = ScanStatus.Idle;
            }
            finally
            {
                IsScanActive = false;
            }
        }

        /// <summary>
        /// Removes the selected threats; one whose removal fails stays in the list with its error.
        /// </summary>
        [RelayCommand]
        private async Task CleanStartAsync()
        {
            CleanStatus = CleanStatus.Cleaning;
            var progress = new Progress<string>(file => CurrentCleanObject = file);
            var selected = ThreatList.Where(x => x.Threat.Selected).ToList();
            var errors = await Task.Run(() => selected.Select(x => Remove(x.Threat, progress)).ToList());
            for (int i = 0; i < selected.Count; i++)
            {
                if (errors[i] == null)
                {
                    ThreatList.Remove(selected[i]);
                }
                else
                {
                    selected[i].Threat.ErrorMessage = errors[i];
                }
            }
            ThreatCount = (uint)ThreatList.Count;
            CleanStatus = CleanStatus.CompletedClean;
        }

        /// <summary>
        /// Runs off the UI thread; returns the error, or null when every file was removed.
        /// </summary>
        private string Remove(Threat threat, IProgress<string> progress)
        {
            try
            {
                foreach (var resource in threat.ThreatResources)
                {
                    progress.Report(resource.Path);
                    _engine.Remove(resource.Path);
                }
                return null;
            }
            catch (Exception e)
            {
                return e.Message;
            }
        }
    }
}
