/*
 * Property page that shows one hard token's details through a WPF control and passes its revoke
 * and resync button clicks on as events. The token is given at construction and copied into a view
 * model in OnInitialize. The list view subscribes to OnRevoke and OnResync before adding the page,
 * and it handles both by casting the sender back to this page.
 */
using System;
using NLog;
using WELVALIA.Management.MMC.WpfInterop;
using WELVALIA.Management.MMC.UI.Controls;
using WELVALIA.Management.MMC.UI.ViewModels;

using WELVALIA.Services.Interfaces.DTOs;

namespace WELVALIA.Management.MMC.HardTokens
{
    internal class HardTokenPropertyPage : WpfPropertyPageFor<HardTokenPropertyPageControl, HardTokenPropertiesViewModel>
    {
        /// <summary>
        /// Read only in OnInitialize. Later changes to the token object do not update the view
        /// model.
        /// </summary>
        private readonly HardToken _hardToken;
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        public event EventHandler OnRevoke;
        public event EventHandler OnResync;

        /// <summary>
        /// Falls back to a new HOTPHardToken when no token is supplied.
        /// </summary>
        public HardTokenPropertyPage()
            : this(new HOTPHardToken())
        {
        }

        public HardTokenPropertyPage(HardToken hardToken)
            : base(354, 378)
        {
            _hardToken = hardToken;
            Title = "General";
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();

            ViewModel = new HardTokenPropertiesViewModel
            {
                AssignedUserName = CreateAssignedUserName(_hardToken.AssignedUserGuid, _hardToken.AssignedUserName),
                ExpiryDate = _hardToken.ExpiryDate,
                Issuer = _hardToken.Issuer,
                Manufacturer = _hardToken.Manufacturer,
                SerialNumber = _hardToken.SerialNumber,
                StartDate = _hardToken.StartDate
            };

            // The view model is created first and then subscribed to, so the button clicks reach
            // the handlers below.
            ViewModel.RevokeButtonClicked += RevokeButtonClicked;
            ViewModel.ResyncButtonClicked += ResyncButtonClicked;
        }

        private void RevokeButtonClicked(object sender, EventArgs e)
        {
            Logger.Trace("Revoke Button Clicked event fired");

            // The sender is this page, which lets the list view reach ParentSheet for its dialogs.
            OnRevoke(this, new EventArgs());
        }

        private void ResyncButtonClicked(object sender, EventArgs e)
        {
            Logger.Trace("Resync Button Clicked");

            OnResync(this, new EventArgs());
        }

        /// <summary>
        /// Null GUID gives "(none)", a GUID with a null name gives "(not found)", and otherwise the
        /// name is returned. Only null counts as unassigned here, so an empty GUID moves on to the
        /// name check.
        /// </summary>
        private static string CreateAssignedUserName(string assignedUserGuid, string assignedUserName)
        {
            if (assignedUserGuid == null)
                return "(none)";

            if (assignedUserName == null)
                return "(not found)";

            return assignedUserName;
        }
    }
}
