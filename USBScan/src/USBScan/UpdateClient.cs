/*
 * Shows a yes/no Windows Forms task dialog to confirm an update. UpdateClient copies the app name,
 * version and source from the telemetry object when it is built. Its ConfirmUpdate runs the dialog
 * synchronously and returns the answer as an already completed task.
 */
using Microsoft.WIC.CommonLibs.Interfaces;
using Microsoft.WIC.CommonLibs.Schema;
using System;
using System.Threading.Tasks;
using Windows.UI.Popups;
using System.Windows.Forms;
namespace USBScan
{
    internal class UpdateClient : IUpdateClient
    {
        public UpdateClient(AppTelemetry appTelemetry)
        {
            AppName = appTelemetry.Name;
            AppVersion = appTelemetry.Version;
            Source = appTelemetry.Source;
        }
        public string AppName { get; set; }
        public string AppVersion { get; set; }
        public string Source { get; set; }
        public Task<bool> ConfirmUpdate(string title, string content)
        {
            // The dialog blocks the calling thread until it closes, and Task.FromResult only wraps
            // that known answer.
            return Task.FromResult(UpdateTool.onShowUpdateDialog(title, content));
        }
    }
    public static class UpdateTool
    {
        public static bool onShowUpdateDialog(string title, string description)
        {
            TaskDialogButton yesButton = new TaskDialogButton("是", true, true);
            TaskDialogButton noButton = new TaskDialogButton("否", true, true);

            TaskDialogPage page = new TaskDialogPage
            {
                Caption = title,
                Heading = description,
                AllowCancel = false,
                Buttons =
                {
                    noButton,
                    yesButton
                },
                DefaultButton = yesButton
            };
            Application.EnableVisualStyles();
            // No owner window handle is passed.
            var result = TaskDialog.ShowDialog(IntPtr.Zero, page,TaskDialogStartupLocation.CenterOwner);
            // Only the yes button instance yields true; any other result, including the no button,
            // returns false.
            if (result == yesButton)
            {
                return true;
            }
            return false;
        }
    }
}
