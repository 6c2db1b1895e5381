namespace Microsoft.WIC.CommonLibs.Schema
{
    /// <summary>
    /// The app's name, version and update feed URL (Source), read from appsettings.json.
    /// </summary>
    public class AppTelemetry
    {
        public string Name { get; set; }

        public string Version { get; set; }

        public string Source { get; set; }
    }
}
