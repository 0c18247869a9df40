/*
 * Drives a picker that chooses one schema property from a list, with a default, a search box and a
 * preferred-only toggle. Setting DefaultSchemaProperty sets both default and selection and clears
 * dirty; changing the selection marks dirty whenever it differs from the default, which is what
 * enables Save and Cancel. SchemaPropertiesFiltered rebuilds the visible list on each read from
 * the full list, reusing the last search result when the search only grows. Turning the
 * preferred-only toggle off first calls LoadOtherProperties so the caller can add the remaining
 * properties.
 */
using WELVALIA.Management.MMC.UI.Utility;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELVALIA.Management.MMC.UI.ViewModels
{
    class MobileFieldOverrideViewModel : DirtyViewModel
    {
        private string _defaultSchemaProperty;
        private string _selectedSchemaProperty;
        private string _previousSchemaPropertySearch;
        private List<SchemaPropertyViewModel> _previousFilteredSchemaProperties;
        private string _overrideStatusMessage;

        public RelayCommand SaveCommand { get; protected set; }
        public RelayCommand CancelCommand { get; protected set; }
        public event EventHandler OnSave;
        /// <summary>
        /// Invoked each time OnlyPreferredSchemaProperties is set to false, without a null check,
        /// so it must be assigned before that toggle can be turned off.
        /// </summary>
        public Action LoadOtherProperties;
        private List<SchemaPropertyViewModel> _schemaProperties = new List<SchemaPropertyViewModel>();
        private bool _onlyPreferredSchemaProperties = true;
        private string _schemaPropertySearch = string.Empty;
        public bool PreferredPropertiesLoaded = false;
        public bool OtherPropertiesLoaded = false;

        public MobileFieldOverrideViewModel()
        {
            // Enabled only while IsDirty; executing it just raises OnSave, so saving is done by
            // subscribers.
            this.SaveCommand = new RelayCommand(() => {
                RaiseEvent(OnSave);
            }, () => {
                return IsDirty;
            });
            this.CancelCommand = new RelayCommand(() => {
                // Restoring the default makes the SelectedSchemaProperty setter recompute IsDirty
                // as false.
                SelectedSchemaProperty = DefaultSchemaProperty;
            }, () => {
                return IsDirty;
            });
        }
        
        /// <summary>
        /// Setting DefaultSchemaProperty to null also clears the selection; IsDirty is then forced
        /// false.
        /// </summary>
        public void Reset()
        {
            SchemaProperties = new List<SchemaPropertyViewModel>(); 
            DefaultSchemaProperty = null;
            IsDirty = false;
        }

        public string DefaultSchemaProperty
        {
            get
            {
                return _defaultSchemaProperty;
            }

            set
            {
                // The default is stored before the selection is assigned, so the selection setter
                // compares against the new default; IsDirty is then forced false because that
                // setter does nothing when the selection already equals the value.
                _defaultSchemaProperty = value;
                SelectedSchemaProperty = value;
                IsDirty = false;
            }
        }
        public string SelectedSchemaProperty
        {
            get
            {
                return _selectedSchemaProperty;
            }

            set
            {
                if (_selectedSchemaProperty != value)
                {
                    _selectedSchemaProperty = value;
                    // Dirty means the selection differs from the default: with default "a",
                    // selecting "b" sets it true and selecting "a" again sets it false.
                    this.IsDirty = (value != DefaultSchemaProperty);
                    // The filtered list re-inserts the selected item and the VM is looked up by
                    // name, so both depend on the new selection.
                    Notify(() => this.SchemaPropertiesFiltered);
                    Notify(() => this.SelectedSchemaPropertyVM);
                }
            }
        }
        public SchemaPropertyViewModel SelectedSchemaPropertyVM
        {
            get { 
                // Searches the full list by name, so a selected name that is not in the list
                // yields null.
                return _schemaProperties.FirstOrDefault(p => p.Name == SelectedSchemaProperty);
            }
            set
            {
                // Null assignments are ignored, so clearing the picker's selection leaves
                // SelectedSchemaProperty as it was.
                if(value != null)
                {
                    this.SelectedSchemaProperty = value.Name;
                }
            }
        }
        /// <summary>
        /// True when the search text occurs anywhere in Name or DisplayName, ignoring case under
        /// the invariant culture; e.g. "mail" matches Name "otherMailbox". Null or empty names are
        /// skipped rather than searched.
        /// </summary>
        private static bool MatchesSearch(SchemaPropertyViewModel schemaProperty, string searchString) { 

                if ( !string.IsNullOrEmpty(schemaProperty.Name) 
                    && schemaProperty.Name.IndexOf(searchString, System.StringComparison.InvariantCultureIgnoreCase) >= 0)
                {
                    return true;
                }

                if ( !string.IsNullOrEmpty(schemaProperty.DisplayName)
                    && schemaProperty.DisplayName.IndexOf(searchString, System.StringComparison.InvariantCultureIgnoreCase) >= 0)
                {
                    return true;
                }

                return false;
        }
        public List<SchemaPropertyViewModel> SchemaProperties
        {
            get { return _schemaProperties; }
            set
            {
                _schemaProperties = value;
                // The cached search result holds items from the old list, so it is dropped along
                // with the old list.
                _previousSchemaPropertySearch = null;
                _previousFilteredSchemaProperties = null;
                Notify(() => SchemaPropertiesFiltered);
                Notify(() => SelectedSchemaPropertyVM);
            }
        }
        public List<SchemaPropertyViewModel> SchemaPropertiesFiltered
        {
            get
            {
                var ret = _schemaProperties;

                // The search applies only while the preferred-only filter is off; with it on, the
                // search text is ignored.
                if ( !string.IsNullOrEmpty(SchemaPropertySearch) && !OnlyPreferredSchemaProperties)
                {
                    // If the new search extends the previous one, e.g. "ma" then "mai", every
                    // match of "mai" also contains "ma", so filtering the previous result is
                    // enough.
                    if (!string.IsNullOrEmpty(_previousSchemaPropertySearch) 
                        && SchemaPropertySearch.StartsWith(_previousSchemaPropertySearch)
                        && _previousFilteredSchemaProperties != null)
                    {
                        ret = _previousFilteredSchemaProperties;
                    }

                    ret = ret.Where(p => MatchesSearch(p, SchemaPropertySearch)).ToList();
                    // The cache is refreshed on each filtered read, whether or not an earlier
                    // result was reused.
                    _previousSchemaPropertySearch = SchemaPropertySearch;
                    _previousFilteredSchemaProperties = ret;
                }

                // Keeps the current selection at the top even when it does not match the search;
                // when no search ran, ret is the full list and already contains it.
                if(SelectedSchemaPropertyVM != null && ! ret.Contains(SelectedSchemaPropertyVM))
                {
                    ret.Insert(0, SelectedSchemaPropertyVM);
                }

                // This filter runs last, so a non-preferred selection is dropped again after being
                // inserted.
                if(OnlyPreferredSchemaProperties)
                {
                    ret = ret.Where(p => p.Preferred).ToList();
                }

                return ret;
            }
        }
        public bool OnlyPreferredSchemaProperties
        {
            get { return _onlyPreferredSchemaProperties; }
            set
            {
                // LoadOtherProperties runs before the flag changes and before NotifyAll, so
                // whatever it loads is in place when notifications go out.
                if (!value)
                {
                    this.LoadOtherProperties();
                }

                _onlyPreferredSchemaProperties = value;
                NotifyAll();
            }
        }
        public string SchemaPropertySearch
        {
            get { return _schemaPropertySearch; }
            set
            {
                // No equality check, so each set raises NotifyAll even when the text is the same.
                _schemaPropertySearch = value;

                NotifyAll();
            }
        }
        public string OverrideStatusMessage
        {
            get { return _overrideStatusMessage; }
            set
            {
                _overrideStatusMessage = value;
                NotifyAll();
            }
        }
    }
}
