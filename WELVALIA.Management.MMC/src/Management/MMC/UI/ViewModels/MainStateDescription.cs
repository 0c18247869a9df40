/*
 * Status record holding a message, a sub-message and an OverviewState, plus a license subtype that
 * supplies a ready-made not-activated state.
 */
namespace WELVALIA.Management.MMC.UI.ViewModels
{
    public class MainStateDescription
    {
        public string Message { get; set; }
        public string SubMessage { get; set; }
        public OverviewState OverviewState { get; set; }

        public MainStateDescription(string message, string subMessage, OverviewState overviewState)
        {
            Message = message;
            SubMessage = subMessage;
            OverviewState = overviewState;
        }
    }

    public class MainStateDescription_License : MainStateDescription
    {
        public MainStateDescription_License(string message, string subMessage, OverviewState overviewState) : base(message, subMessage, overviewState)
        {
        }

        /// <summary>
        /// One static instance shared by every caller; the message is built with string.Format, and
        /// the sub-message is an interpolated string with no placeholders.
        /// </summary>
        public static MainStateDescription_License NotActivated = new MainStateDescription_License(
            string.Format("{0} has not been activated.", "SOLVEREN Secure Authentication"),
            $"To enable maximum protection, please activate your system.",
            OverviewState.Unknown
        );
    }
}
