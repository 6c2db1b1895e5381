/*
 * Error page shown when startup initialization fails; it displays the given message, and its
 * button exits the application.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace USBScan
{
    public sealed partial class ExitDialog : Page
    {
        public ExitDialog(string message)
        {
            InitializeComponent();
            information.Text = message;
        }

        private void confirmButton_Click(object sender, RoutedEventArgs e)
        {
            App.Current.Exit();
        }
    }
}
