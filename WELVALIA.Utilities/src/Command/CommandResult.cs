namespace WELVALIA.Utilities.Command {
    /// <summary>
    /// Carries the executable and its already quoted argument string as two separate values.
    /// </summary>
    public class CommandResult {
        public string FileName { get; set; }
        public string Arguments { get; set; }

        /// <summary>
        /// We can't use a constructor with two string arguments because we couldn't tell them apart at the call site.
        /// </summary>
        public CommandResult() { }
    }
}
