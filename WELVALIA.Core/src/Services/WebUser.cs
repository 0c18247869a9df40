namespace WELVALIA.Core.Services
{
    /// <summary>
    /// A web console admin who passed the first login step: a domain user (with domain and SID) or
    /// a web admin credentials user (no domain, no id).
    /// </summary>
    public class WebUser
    {
        public string userName;
        public string domainName;
        public string id;

        public WebUser(string userName, string domainName, string id)
        {
            this.userName = userName;
            this.domainName = domainName;
            this.id = id;
        }

        public bool IsDomainUser
        {
            get { return domainName != null; }
        }
    }
}
