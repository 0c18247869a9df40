using Newtonsoft.Json;

namespace WELVALIA.IISFilter.Assets
{
    /// <summary>
    /// Answer of the login screen endpoint when the action ran: {"response": ...}.
    /// </summary>
    public class WebLoginScreenHandlerResultSuccess<T>
    {
        public WebLoginScreenHandlerResultSuccess(T response)
        {
            Response = response;
        }

        [JsonProperty("response")]
        public T Response { get; private set; }
    }

    /// <summary>
    /// Answer of the login screen endpoint when the action failed: {"error": ...}.
    /// </summary>
    public class WebLoginScreenHandlerResultError<T>
    {
        public WebLoginScreenHandlerResultError(T error)
        {
            Error = error;
        }

        [JsonProperty("error")]
        public T Error { get; private set; }
    }
}
