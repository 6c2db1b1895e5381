using System.Collections.Generic;
using CommunityToolkit.Mvvm.ComponentModel;

namespace Microsoft.WIC.WindowsMaster.AntiVirus.Models
{
    /// <summary>
    /// A threat found by a scan, with the files that hold it.
    /// </summary>
    public partial class Threat : ObservableObject
    {
        public string Name { get; set; }

        public string SeverityName { get; set; }

        /// <summary>
        /// Why the last clean could not remove this threat; null until then.
        /// </summary>
        [ObservableProperty]
        private string errorMessage;

        /// <summary>
        /// Only selected threats are cleaned; every threat is selected when found.
        /// </summary>
        [ObservableProperty]
        private bool selected = true;

        public List<ThreatResource> ThreatResources { get; set; } = new List<ThreatResource>();

        public int ResourceCount => ThreatResources.Count;
    }
}
