/*
 * License page of the wizard: its next and back commands raise MoveNext and MoveBack for the
 * wizard to act on, and it exposes the path of the RTF license file to display.
 */
using System;
using WELVALIA.Installer.WpfUi.Utility;

namespace WELVALIA.Installer.WpfUi.ViewModels
{
    public class LicenseControlVM : BaseViewModel, IWizardControlVM
    {
        public event EventHandler MoveNext;

        public event EventHandler MoveBack;

        public LicenseControlVM()
        {
            MoveNextCommand = new RelayCommand(() => RaiseEvent(MoveNext));
            MoveBackCommand = new RelayCommand(() => RaiseEvent(MoveBack));
        }

        public RelayCommand MoveNextCommand { get; set; }

        public RelayCommand MoveBackCommand { get; set; }

        private string _licenseRtfFile;

        public string LicenseRtfFile
        {
            get { return _licenseRtfFile; }
            set { UpdateAndNotify(ref _licenseRtfFile, value, () => LicenseRtfFile); }
        }
    }
}
