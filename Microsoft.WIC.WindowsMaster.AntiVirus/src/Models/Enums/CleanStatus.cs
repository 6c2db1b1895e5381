/*
 * Clean stages: a scan resets to Idle; a clean runs Cleaning, then CompletedClean.
 */
namespace Microsoft.WIC.WindowsMaster.AntiVirus.Models.Enums
{
    public enum CleanStatus
    {
        Idle,
        Cleaning,
        CancelingClean,
        CompletedClean,
        CompletedCleanCanceled
    }
}
