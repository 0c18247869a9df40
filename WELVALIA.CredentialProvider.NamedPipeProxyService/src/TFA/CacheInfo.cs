namespace WELVALIA.CredentialProvider.NamedPipeProxyService.TFA {
    /// <summary>
    /// The offline-cache notice to show the user with the answer; a later Set replaces it.
    /// </summary>
    public class CacheInfo {
        public string infoMessage;

        public void Set(string message) {
            infoMessage = message;
        }
    }
}
