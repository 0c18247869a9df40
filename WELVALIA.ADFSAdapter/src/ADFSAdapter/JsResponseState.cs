namespace WELVALIA.ADFSAdapter
{
    /// <summary>
    /// The push state the form's script reads from <see cref="JsResponseForm"/>: Waiting asks it
    /// to check again, Authorized to submit the form, Failed to stop checking.
    /// </summary>
    enum JsResponseState
    {
        Waiting,
        Authorized,
        Failed,
    }
}
