namespace WELVALIA.Management.MMC.UI.ViewModels
{
    /// <summary>
    /// Mobile application settings: whether a PIN is enforced and the name of the token in the
    /// application. Each real change marks the page dirty.
    /// </summary>
    public class MobileControlViewModel : ValidatedViewModel
    {
        private bool _isPinRequired;
        private string _tokenName;

        public bool IsPinRequired
        {
            get { return _isPinRequired; }
            set
            {
                if (UpdateAndNotify(ref _isPinRequired, value, () => IsPinRequired))
                    IsDirty = true;
            }
        }

        public string TokenName
        {
            get { return _tokenName; }
            set
            {
                if (_tokenName != value)
                {
                    _tokenName = value;
                    Notify(() => TokenName);
                    IsDirty = true;
                }
            }
        }
    }
}
