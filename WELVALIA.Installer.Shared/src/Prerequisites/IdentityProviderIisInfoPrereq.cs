/*
 * Always returns an informational result describing the application pool, site, port 443 and
 * self-signed certificate that the installer will create in IIS. Nothing on the machine is
 * checked.
 */
using System.Text;
using WELVALIA.Installer.Shared.Tasks;
using NLog;

namespace WELVALIA.Installer.Shared.Prerequisites
{
    public class IdentityProviderIisInfoPrereq : PrerequisiteBase
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public override string Title
        {
            get { return "Identity Provider Connector"; }
        }

        protected override TaskBase.ResultWrapper ExecuteInternal()
        {
            var stringBuilder = new StringBuilder();
            stringBuilder.Append($"The installer will create \"{"AlrilixIdentityProviderAppPool"}\" application pool and \"{"ALRILIX Identity Provider Connector"}\" site in IIS.");
            stringBuilder.Append($" The site will be configured with port 443 and an automatically generated self-signed \"{"ALRILIX Identity Provider Connector"}\" certificate.");
            stringBuilder.Append($" After the installation finishes, please change these settings using Internet Information Services (IIS) Manager if needed.");

            // The result is Info, so the message is shown without counting as a warning or a
            // failure.
            return TaskBase.Info(stringBuilder.ToString());
        }
    }
}
