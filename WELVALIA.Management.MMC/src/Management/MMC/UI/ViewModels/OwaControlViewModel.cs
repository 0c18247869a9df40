namespace WELVALIA.Management.MMC.UI.ViewModels
{
    /// <summary>
    /// Models OWA  UI control.
    /// </summary>
    public class OwaControlViewModel : ValidatedViewModel
    {
        private bool _allowNon2FaUsers;
        
        /// <summary>
        /// Gets or sets a flag indicating whether non-2FA protected users are allowed.
        /// </summary>
        public bool AllowNon2FaUsers
        {
            get
            {
                return _allowNon2FaUsers;
            }

            set
            {
                // The settings are marked changed only when the stored value actually differs, so
                // assigning the same value leaves IsDirty untouched.
                if (UpdateAndNotify(ref _allowNon2FaUsers, value, () => AllowNon2FaUsers))
                {
                    IsDirty = true;
                }
            }
        }
        
    }
}
