/*
 * Keeps the logged-in user on the current WCF operation, so code running within one call can set
 * the user and later read it back without passing it along. Attach and Detach do nothing, and the
 * extension lives as long as its OperationContext.
 */
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace WELVALIA.Core.Services.Security
{
    public class WcfContextLoggedInUserExtension : IExtension<OperationContext>
    {
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        private LoggedInUser user;
        public LoggedInUser GetUser()
        {
            if (this.user == null)
            {
                Logger.Trace("Current WCF user is null");
            }
            else
            {
                Logger.Trace("Current WCF user: {0}", this.user.CreateGenericText());
            }
            return this.user;
        }
        /// <summary>
        /// user must be non-null, because it is rendered for the trace before it is stored.
        /// </summary>
        public void SetUser(LoggedInUser user)
        {
            Logger.Trace("Setting current WCF user: {0}", user.CreateGenericText());
            this.user = user;
        }
        /// <summary>
        /// Created and added lazily on first access, so each operation gets its own instance. An
        /// active OperationContext is required, since Current is dereferenced.
        /// </summary>
        public static WcfContextLoggedInUserExtension Current
        {
            get
            {
                WcfContextLoggedInUserExtension ext = OperationContext.Current.Extensions.Find<WcfContextLoggedInUserExtension>();
                if (ext == null)
                {
                    ext = new WcfContextLoggedInUserExtension();
                    OperationContext.Current.Extensions.Add(ext);
                }
                return ext;
            }
        }

        public void Attach(OperationContext owner)
        {
        }
        public void Detach(OperationContext owner)
        {
        }
    }
}
