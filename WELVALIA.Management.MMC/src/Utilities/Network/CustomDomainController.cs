/*
 * Pairs a domain controller with a flag saying whether it is the local one; both values are fixed
 * at construction.
 */
using System.DirectoryServices.ActiveDirectory;


namespace WELVALIA.Utilities.Network
{
    public class CustomDomainController 
    {
        public bool IsLocalDomainController { get; }

        public DomainController DomainController { get; }

        /// <summary>
        /// Neither argument is checked, so a null DomainController is stored as given.
        /// </summary>
        public CustomDomainController(bool isLocalDomainController, DomainController domainController)
        {
            this.IsLocalDomainController = isLocalDomainController;
            this.DomainController = domainController;
        }
    }
}
