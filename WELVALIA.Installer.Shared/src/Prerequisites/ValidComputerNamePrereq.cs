/*
 * Fails when the first label of the local host name is longer than 15 characters.
 */
using System;
using System.Net;
using WELVALIA.Installer.Shared.Tasks;
using NLog;

namespace WELVALIA.Installer.Shared.Prerequisites
{
    /// <summary>
    /// 15 characters is netbios (uppercase) name limit, because AD uses the NetBIOS name to identify a domain when interoperating with NT domains
    /// </summary>
    public class ValidComputerNamePrereq : PrerequisiteBase
    {
        private static readonly NLog.Logger Logger = LogManager.GetCurrentClassLogger();

        public override string Title { get { return "Valid computer name"; } }

        private const int lengthLimit = 15;

        protected override TaskBase.ResultWrapper ExecuteInternal()
        {
            string computerName = GetFullComputerName();

            // A name of exactly 15 characters passes; a 16-character name such as SRV-APPLICATION1
            // fails.
            if (computerName.Length <= lengthLimit) return Success;

            return Failure(string.Format("This computer name ({0}) is more than {1} characters long. This can cause problems when running Authentication Server.", computerName, lengthLimit));
        }

        private static string GetFullComputerName()
        {
            // An empty name makes Dns.GetHostEntry resolve the local host, and HostName may
            // include the domain suffix.
            string fullName = Dns.GetHostEntry("").HostName;
            Logger.Info("Hostname with domain: {0}", fullName);

            // Takes the text before the first dot, so web01.corp.local gives web01; a name without
            // dots is returned unchanged.
            string firstPart = fullName.Split('.')[0];
            Logger.Info("Hostname: {0}", firstPart);

            return firstPart;
        }
    }
}
