using System;
using System.DirectoryServices.ActiveDirectory;
using WELVALIA.Utilities.Collections;
using NLog;

namespace WELVALIA.Utilities.DomainInfo.Sources
{
    public class Source_GetComputerDomain
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Gives only the DNS name; the NetBIOS name and GUID are always None.
        /// </summary>
        public static DomainInfoResult GetCurrentDomainInfo()
        {
            Logger.Trace("Getting current domain info using Domain.GetComputerDomain");

            try
            {
                var domain = Domain.GetComputerDomain();
                return new DomainInfoResult
                {
                    Name_Fqdn = new Some<string>(domain.ToString()),
                    Name_Netbios = new None<string>(),
                    Guid = new None<System.Guid>(),
                };
            }
            catch (ActiveDirectoryObjectNotFoundException ex) // only this exception from the docs
            {
                Logger.Trace(ex, "Not joined to domain.");
                throw new NotJoinedToDomainException();
            }
            catch (NotImplementedException ex) // Mono has no Active Directory: never joined there
            {
                Logger.Trace(ex, "Not joined to domain (no Active Directory on this platform).");
                throw new NotJoinedToDomainException();
            }
        }
    }
}
