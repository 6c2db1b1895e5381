namespace USBScan
{
    /// <summary>
    /// The buttons of ScanPage, each shown in its own states.
    /// </summary>
    public enum ButtonType
    {
        StartScan,
        Scaning,
        OpenUSB,
        ProvideFeedback,
        CleanThreat,
        OpenDirectly,
        Cleaning
    }
}
