namespace Garlarel.Mobile.Interfaces
{
    /// <summary>
    /// Launch Platform specific settings
    /// </summary>
    public interface ISetting
    {
        /// <summary>
        /// Opens the platform's settings screen for the app. Each platform implements it.
        /// </summary>
        void OpenSettings();
    }
}
