/*
 * Tracks which installable components the user has ticked, as a collection of component key
 * strings. Each bool property checks whether its key is in the collection, and its setter adds or
 * removes that key. Any change to the collection, including replacing it, raises PropertyChanged
 * for every property, so all checkboxes, NextEnabled and AnyWebAppIsChecked are read again. Next
 * is allowed only while at least one component is selected. Turning ChangeMode on snapshots the
 * current selection so SelectedSameAsInitial can tell whether the user altered it.
 */
using System;
using System.Linq.Expressions;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using NLog;
using WELVALIA.Installer.WpfUi.Utility;
using WELVALIA.Services.Interfaces;

namespace WELVALIA.Installer.WpfUi.ViewModels
{
    public class ComponentSelectionControlVM : BaseViewModel, IWizardControlVM
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// The setter subscribes to the assigned collection right away, so it must be given a
        /// non-null collection.
        /// </summary>
        private ObservableCollection<string> _selectedComponents;
        private IntegrationMode _integrationMode;
        private bool _changeMode;
        /// <summary>
        /// Copy of the selection taken when ChangeMode is set to true; null whenever change mode is
        /// off.
        /// </summary>
        private ObservableCollection<string> _initialComponents_changeMode;

        public ComponentSelectionControlVM()
        {
            // Assigning through the setter subscribes to the collection and raises the first
            // notification.
            this.SelectedComponents = new ObservableCollection<string>();
            _changeMode = false;
            _initialComponents_changeMode = null;

            this.MoveBackCommand = new RelayCommand(() =>
                {
                    this.RaiseEvent(this.MoveBack);
                }
            );
            this.MoveNextCommand = new RelayCommand(() =>
                {
                    this.RaiseEvent(this.MoveNext);
                }, () =>
                {
                    // CanExecute rule: Next can run only while at least one component key is
                    // selected.
                    return this._selectedComponents.Count > 0;
                });
        }

        public IntegrationMode IntegrationMode
        {
            set
            {
                // Write-only; only ManagementToolsVisibility reads the stored mode, so it is the
                // one property notified.
                _integrationMode = value;

                Notify(() => ManagementToolsVisibility);
            }
        }

        // use an observable collection of string rather than a bunch of individual properties
        //  because that is how Identity Manager (and probably others) was implemented in the base.
        public ObservableCollection<string> SelectedComponents
        {
            get
            {
                Logger.Trace("Getting selected components: {0}", _selectedComponents != null ? string.Join(", ", _selectedComponents) : null);
                return _selectedComponents;
            }

            set
            {
                Logger.Trace("Setting selected components: {0}", value != null ? string.Join(", ", value) : null);
                _selectedComponents = value;
                    // Removing before adding keeps exactly one subscription when the same
                    // collection instance is assigned again.
                    _selectedComponents.CollectionChanged -= SelectedComponentsOnCollectionChanged;
                    _selectedComponents.CollectionChanged += SelectedComponentsOnCollectionChanged;

                    // A Reset notification makes all bindings read the new collection's contents.
                    SelectedComponentsOnCollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }
        }

        private void SelectedComponentsOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            // Every IsChecked property is derived from the collection, so each add, remove or
            // reset refreshes all of them.
            NotifyAll();
        }

        private void UpdateComponent(string component, bool add)
        {
            // Example: setting RdpIsChecked to true while "Credential_Provider" is absent adds it,
            // setting it true again does nothing, and setting it false removes it.
            bool found = _selectedComponents.Contains(component);
            if (add && !found)
            {
                // Only the add path rejects null; removing a null key is a no-op because it is
                // never found.
                if (component == null)
                {
                    Logger.Error("Attempting to add null component");
                    throw new Exception("Attempting to add null component");
                }
                _selectedComponents.Add(component);
            }
            else if (!add && found)
            {
                _selectedComponents.Remove(component);
            }
        }

        public event EventHandler MoveNext;
        public event EventHandler MoveBack;
        public RelayCommand MoveNextCommand { get; private set; }
        public RelayCommand MoveBackCommand { get; private set; }

        public bool SelectedSameAsInitial()
        {
            // Outside change mode the snapshot is null, so the result is false. Order is ignored:
            // snapshot {A, B} against current {B, A} gives true, while current {A, C} gives false.
            if (_initialComponents_changeMode == null || _initialComponents_changeMode.Count != _selectedComponents.Count)
            {
                return false;
            }

            foreach (var initialComponent in _selectedComponents)
            {
                if (!_initialComponents_changeMode.Contains(initialComponent))
                {
                    return false;
                }
            }

            return true;
        }

        public bool ChangeMode {
            get
            {
                return _changeMode;
            }

            set
            {
                _changeMode = value;

                // Setting true again retakes the snapshot from the current selection; setting
                // false drops it.
                _initialComponents_changeMode = _changeMode ? new ObservableCollection<string>(_selectedComponents) : null;
                Notify(() => NextEnabled);
            }
        }

        public bool NextEnabled
        {
            // Same rule as the CanExecute of MoveNextCommand.
            get { return _selectedComponents.Count > 0; }
        }

        public bool ManagementToolsIsChecked
        {
            get { return _selectedComponents.Contains("Management_Tools"); }
            set { UpdateComponent("Management_Tools", value); }
        }

        public bool ManagementToolsVisibility
        {
            // The management tools option is shown only in ActiveDirectory integration mode.
            get { return (_integrationMode == IntegrationMode.ActiveDirectory);}
        }

        public bool AuthenticationServiceIsChecked
        {
            get { return _selectedComponents.Contains("Core_Service"); }
            set { UpdateComponent("Core_Service", value); }
        }

        public bool ElasticsearchIsChecked
        {
            get { return _selectedComponents.Contains("Reports_Elasticsearch"); }
            set { UpdateComponent("Reports_Elasticsearch", value); }
        }

        public bool WindowsLocalIsChecked
        {
            get { return _selectedComponents.Contains("Win_Credential_Provider"); }
            set { UpdateComponent("Win_Credential_Provider", value); }
        }

        public bool RadiusServerIsChecked
        {
            get { return _selectedComponents.Contains("Radius_Server"); }
            set { UpdateComponent("Radius_Server", value); }
        }

        public bool RdpIsChecked
        {
            get { return _selectedComponents.Contains("Credential_Provider"); }
            set { UpdateComponent("Credential_Provider", value); }
        }

        public bool ExchangeIsChecked
        {
            get { return _selectedComponents.Contains("Web_Exchange"); }
            set { UpdateComponent("Web_Exchange", value); }
        }

        public bool SharepointIsChecked
        {
            get { return _selectedComponents.Contains("Web_SharePoint"); }
            set { UpdateComponent("Web_SharePoint", value); }
        }

        public bool RemoteDesktopWebIsChecked
        {
            get { return _selectedComponents.Contains("Web_RemoteDesktop"); }
            set { UpdateComponent("Web_RemoteDesktop", value); }
        }

        public bool RemoteWebAccessIsChecked
        {
            get { return _selectedComponents.Contains("Web_RemoteAccess"); }
            set { UpdateComponent("Web_RemoteAccess", value); }
        }

        public bool DynamicsIsChecked
        {
            get { return _selectedComponents.Contains("Web_Dynamics"); }
            set { UpdateComponent("Web_Dynamics", value); }
        }

        public bool AnyWebAppIsChecked
        {
            // Read-only and derived from the five web component keys, so it is refreshed by the
            // same NotifyAll as they are.
            get { return DynamicsIsChecked ||
                    RemoteDesktopWebIsChecked ||
                    SharepointIsChecked ||
                    ExchangeIsChecked ||
                    RemoteWebAccessIsChecked;}
        }

        public bool ADFS3IsChecked
        {
            get { return _selectedComponents.Contains("ADFS3"); }
            set { UpdateComponent("ADFS3", value); }
        }

        public bool IdentityProviderIsChecked
        {
            get { return _selectedComponents.Contains("Identity_Provider_Connector"); }
            set { UpdateComponent("Identity_Provider_Connector", value); }
        }
    }
}
