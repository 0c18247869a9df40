/*
 * Holds the state of a wizard page where a multi-line invitation text is entered and certificate
 * hashes may need accepting. Next and Back only raise events for the wizard; the remaining
 * properties are bindable state set from outside. Reset returns the message and hash state to
 * empty. The _Ext properties form a second, independent set of the same hash fields.
 */
using WELVALIA.Installer.WpfUi.Utility;
using System;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;

namespace WELVALIA.Installer.WpfUi.ViewModels
{
    public class IntegrationConfigControlVM : BaseViewModel, IWizardControlVM
    {
        public event EventHandler MoveNext;
        public event EventHandler MoveBack;

        public IntegrationConfigControlVM()
        {
            MoveNextCommand = new RelayCommand(() =>
            {
                RaiseEvent(MoveNext);
            });
            MoveBackCommand = new RelayCommand(() =>
            {
                RaiseEvent(MoveBack);
            });

            // Seeds the text box with three key= lines, code, certificate and server, each with an
            // empty value. Reset runs after this and leaves the invitation text as it is.
            MultilineInvitation = "code=\ncertificate=\nserver=";
            Reset();

        }

        /// <summary>
        /// Clears the messages, the previously validated invitation, and both sets of hashes and
        /// acceptance flags; HashCheckboxMessage_Ext is not touched here.
        /// </summary>
        public void Reset()
        {
            MultilineInvitationValidatedPreviously = "";
            Messages = "";
            HashCheckboxMessage = "";
            CertHashToAccept = "";
            CertHashNeedsAccept = false;
            CertHashAccepted = false;
            CertHashToAccept_Ext = "";
            CertHashNeedsAccept_Ext = false;
            CertHashAccepted_Ext = false;
        }

        public RelayCommand MoveNextCommand { get; set; }
        public RelayCommand MoveBackCommand { get; set; }

        private string _multilineInvitation;
        public string MultilineInvitation
        {
            get { return _multilineInvitation; }
            set { UpdateAndNotify(ref _multilineInvitation, value); }
        }

        private string _multilineInvitationValidatedPreviously;
        public string MultilineInvitationValidatedPreviously
        {
            get { return _multilineInvitationValidatedPreviously; }
            set { UpdateAndNotify(ref _multilineInvitationValidatedPreviously, value); }
        }

        private string _messages;
        public string Messages
        {
            get { return _messages; }
            set
            {
                UpdateAndNotify(ref _messages, value);
                // HasMessages is derived from this field and has no setter, so it must be notified
                // here for its bindings to refresh.
                Notify(() => HasMessages);
            }
        }
        /// <summary>
        /// Only the empty string counts as no messages, and a null value counts as having messages;
        /// Reset sets "" so the page starts with none.
        /// </summary>
        public bool HasMessages { get { return _messages != ""; } }

        private string _hashCheckboxMessage;
        public string HashCheckboxMessage
        {
            get { return _hashCheckboxMessage; }
            set { UpdateAndNotify(ref _hashCheckboxMessage, value); }
        }

        private string _certHashToAccept;
        public string CertHashToAccept
        {
            get { return _certHashToAccept; }
            set { UpdateAndNotify(ref _certHashToAccept, value); }
        }

        private bool _certHashNeedsAccept;
        public bool CertHashNeedsAccept
        {
            get { return _certHashNeedsAccept; }
            set { UpdateAndNotify(ref _certHashNeedsAccept, value); }
        }

        /// <summary>
        /// Both acceptance flags start false, and Reset sets them false again.
        /// </summary>
        private bool _certHashAccepted = false;
        public bool CertHashAccepted
        {
            get { return _certHashAccepted; }
            set { UpdateAndNotify(ref _certHashAccepted, value); }
        }

        private string _hashCheckboxMessage_Ext;
        public string HashCheckboxMessage_Ext
        {
            get { return _hashCheckboxMessage_Ext; }
            set { UpdateAndNotify(ref _hashCheckboxMessage_Ext, value); }
        }

        private string _certHashToAccept_Ext;
        public string CertHashToAccept_Ext
        {
            get { return _certHashToAccept_Ext; }
            set { UpdateAndNotify(ref _certHashToAccept_Ext, value); }
        }

        private bool _certHashNeedsAccept_Ext;
        public bool CertHashNeedsAccept_Ext
        {
            get { return _certHashNeedsAccept_Ext; }
            set { UpdateAndNotify(ref _certHashNeedsAccept_Ext, value); }
        }

        private bool _certHashAccepted_Ext = false;
        public bool CertHashAccepted_Ext
        {
            get { return _certHashAccepted_Ext; }
            set { UpdateAndNotify(ref _certHashAccepted_Ext, value); }
        }
    }

}
