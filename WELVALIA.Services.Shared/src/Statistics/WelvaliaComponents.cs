namespace WELVALIA.Services.Shared.Statistics
{
    /// <summary>
    /// The component a statistics event comes from; the member name is the component text of the
    /// event.
    /// </summary>
    public enum WelvaliaComponents
    {
        Core,
        ManagementConsole,
        IisFilterPlugin,
        AdfsPlugin,
        TwoFactorAdUpn
    }
}
