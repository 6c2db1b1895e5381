using System.Threading.Tasks;

namespace Microsoft.WIC.CommonLibs.Interfaces
{
    /// <summary>
    /// The app as the update service sees it: what it is, where its update feed is, and how it asks
    /// the user.
    /// </summary>
    public interface IUpdateClient
    {
        string AppName { get; }

        string AppVersion { get; }

        /// <summary>
        /// The URL of the update feed.
        /// </summary>
        string Source { get; }

        /// <summary>
        /// Asks the user whether to update; true means yes.
        /// </summary>
        Task<bool> ConfirmUpdate(string title, string content);
    }
}
