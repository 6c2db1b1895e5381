namespace USBScan
{
    /// <summary>
    /// The view that ScanPage shows, named in its telemetry events.
    /// </summary>
    public enum ViewType
    {
        Idle,
        Scanning,
        ScanCompletedClean,
        ScanCompletedThreatFound,
        Cleaning,
        CleanCompleted
    }
}
