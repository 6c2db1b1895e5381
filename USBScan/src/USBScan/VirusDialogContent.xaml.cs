/*
 * Page that holds a detected threat for display in a dialog. The threat is set before
 * InitializeComponent, so markup loading can read it.
 */
using Microsoft.UI.Xaml.Controls;
using Windows.Foundation;
using Windows.Foundation.Collections;

namespace USBScan
{
    public sealed partial class VirusDialogContent : Page
    {
        public Microsoft.WIC.WindowsMaster.AntiVirus.Models.Threat Threat;
        public VirusDialogContent(Microsoft.WIC.WindowsMaster.AntiVirus.Models.Threat threat)
        {
            Threat = threat;
            this.InitializeComponent();
        }
    }
}
