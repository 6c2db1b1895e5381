namespace Microsoft.WIC.CommonLibs.Schema
{
    /// <summary>
    /// The update feed: the newest version, the prompt's title and text, and where to download it.
    /// </summary>
    public class UpdateFeed
    {
        public string Version { get; set; }

        public string Title { get; set; }

        public string Description { get; set; }

        public string Url { get; set; }
    }
}
