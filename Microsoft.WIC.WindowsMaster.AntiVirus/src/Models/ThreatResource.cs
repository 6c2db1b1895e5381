namespace Microsoft.WIC.WindowsMaster.AntiVirus.Models
{
    /// <summary>
    /// A file that holds a threat.
    /// </summary>
    public class ThreatResource
    {
        public string Path { get; set; }
    }
}
