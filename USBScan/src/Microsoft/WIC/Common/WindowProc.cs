using System;

namespace Microsoft.WIC.Common
{
    /// <summary>
    /// A window procedure, with the arguments that WindowNative.CallWindowProc hands on.
    /// </summary>
    public delegate IntPtr WindowProc(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);
}
