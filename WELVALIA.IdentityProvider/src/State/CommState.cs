namespace WELVALIA.IdentityProvider
{
    /// <summary>
    /// The exchange with a service provider in progress: the request to answer and where.
    /// </summary>
    public class ServiceProviderCommState
    {
        public string AuthRequestId { get; set; }
        public string RelayState { get; set; }
        public RelyingParty RelyingParty { get; set; }
        public string SessionIndex { get; set; }
    }

    /// <summary>
    /// The request sent to the upstream identity provider whose answer is awaited.
    /// </summary>
    public class IdentityProviderCommState
    {
        public string RequestId { get; set; }
    }
}
