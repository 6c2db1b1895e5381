namespace Microsoft.WIC.WindowsMaster.Common.Interfaces
{
    /// <summary>
    /// A service that must be made ready at start; the app runs every registered one before it
    /// shows its page.
    /// </summary>
    public interface IInitializable
    {
        /// <summary>
        /// Returns false when the service cannot work, so the app shows its error page instead.
        /// </summary>
        bool Initialize();
    }
}
