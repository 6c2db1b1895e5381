using Windows.Foundation;

namespace Microsoft.WIC.WindowsMaster.Common.Interfaces
{
    /// <summary>
    /// The app's main window, as the pages that track its events see it.
    /// </summary>
    public interface IBaseWindow
    {
        /// <summary>
        /// Raised when the user closes the window; the window only hides.
        /// </summary>
        event TypedEventHandler<object, object> Closing;

        /// <summary>
        /// Raised when the window is resized; the argument is the WM_SIZE type (1 is minimized).
        /// </summary>
        event TypedEventHandler<object, int> Resizing;
    }
}
