using Microsoft.WIC.WindowsMaster.AntiVirus.Models;

namespace Microsoft.WIC.WindowsMaster.AntiVirus.ViewModels
{
    /// <summary>
    /// A row of the threat list.
    /// </summary>
    public class AntiVirusThreatViewModel
    {
        public AntiVirusThreatViewModel(Threat threat)
        {
            Threat = threat;
        }

        public Threat Threat { get; }
    }
}
