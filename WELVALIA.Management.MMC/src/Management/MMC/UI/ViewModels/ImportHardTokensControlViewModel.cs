/*
 * Backs the PSKC import view: it holds the file path and password, and turns the Browse and Load
 * buttons into events for the owner.
 */
using WELVALIA.Management.MMC.UI.Utility;
using System;

namespace WELVALIA.Management.MMC.UI.ViewModels
{
	public class ImportHardTokensControlViewModel : ValidatedViewModel
	{
		public string _pathToPskcFile = "";
		public string _password = "";
		public RelayCommand SelectFileCommand { get; set; }
		public RelayCommand LoadHardTokensCommand { get; set; }

		public event EventHandler OnSelectFile;
		public event EventHandler OnLoadHardTokens;

		public ImportHardTokensControlViewModel()
		{
			SelectFileCommand = new RelayCommand(() => RaiseEvent(OnSelectFile));
			LoadHardTokensCommand = new RelayCommand(() => RaiseEvent(OnLoadHardTokens));
		}
		
		#region Properties
		/// <summary>
		/// Editing the path or password raises change notifications but does not set IsDirty.
		/// </summary>
		public string PathToPskcFile
		{
			get => _pathToPskcFile;
			set => UpdateAndNotify(ref _pathToPskcFile, value, () => PathToPskcFile);
		}

		public string Password
		{
			get => _password;
			set => UpdateAndNotify(ref _password, value, () => Password);
		}

		#endregion
	}
}
