/*
 * Scan stages: Scanning, then CompletedThreatFound or CompletedClean by threat count, or Idle when
 * the scan throws.
 */
namespace Microsoft.WIC.WindowsMaster.AntiVirus.Models.Enums
{
    public enum ScanStatus
    {
        Idle,
        Scanning,
        CancelingScan,
        CompletedClean,
        CompletedCleanCanceled,
        CompletedThreatFound
    }
}
