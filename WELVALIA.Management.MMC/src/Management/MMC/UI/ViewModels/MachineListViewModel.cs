/*
 * Backs a sortable, filterable machine list. Load keeps the caller's list as the master and fills
 * VisibleItems with copies, which the UI edits through a CollectionViewSource view. Before
 * filtering, resetting or returning the list, UpdateComputers writes the copies' two flags back to
 * master entries matched by SettingsKey, so edits survive when the visible set is rebuilt.
 * Commands run sorting, filtering and filter reset.
 */
using WELVALIA.Management.MMC.UI.Utility;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Data;
using System.Windows.Input;

namespace WELVALIA.Management.MMC.UI.ViewModels
{
    public class MachineListViewModel : ValidatedViewModel
    {
        /// <summary>
        /// The same list object passed to Load, so deletions also change the caller's list;
        /// SettingsKey must be unique in it because UpdateComputers looks entries up with
        /// SingleOrDefault.
        /// </summary>
        List<ComputerData> Computers;

        public MachineListViewModel()
        {
            Logger.Debug("MachineListViewModel created");
            SortCommand = new CommandHandler(DoSort);
            FilterCommand = new CommandHandler(DoFilter);
            ResestFilterCommand = new CommandHandler(DoResetFilter);
        }

        public string Filter
        {
            get
            {
                return _filter;
            }
            set
            {
                UpdateAndNotify<string>(ref _filter, value, () => Filter);
            }
        }

        public bool FilterActive
        {
            get
            {
                // Depends on the applied filter, not the typed text, so editing Filter alone does
                // not mark the list as filtered.
                return !String.IsNullOrEmpty(CurrentFilter);
            }
        }

        public string CurrentFilter
        {
            get
            {
                return _currentFilter;
            }
            set
            {
                UpdateAndNotify<string>(ref _currentFilter, value, () => CurrentFilter);
                // FilterActive has no setter of its own, so its change is raised here whenever the
                // applied filter changes.
                Notify("FilterActive");
            }
        }

        public string ActiveTitle
        {
            get
            {
                return _activeTitle;
            }
            set
            {
                UpdateAndNotify<string>(ref _activeTitle, value, () => ActiveTitle);
            }
        }

        ObservableCollection<ComputerData> _visibleItems;
        public ObservableCollection<ComputerData> VisibleItems
        {
            get
            {
                return _visibleItems;
            }
            set
            {
                _visibleItems = value;

                // Each new collection gets a fresh CollectionViewSource, which drops any earlier
                // sort; bindings then need a change notice for ListViewData, as Load raises.
                _dataCollection = new CollectionViewSource();
                _dataCollection.Source = _visibleItems;
            }
        }

        public ListCollectionView ListViewData
        {
            get
            {
                // VisibleItems must be set before this is read, because the view source is created
                // in its setter.
                return (ListCollectionView)_dataCollection.View;
            }
            set
            {
            }
        }

        public ICommand SortCommand { get; private set; }
        public ICommand FilterCommand { get; private set; }
        public ICommand ResestFilterCommand { get; private set; }
        
        
        /// <summary>
        /// Pushes pending edits from the visible copies back first, so the returned list carries
        /// the current flag values.
        /// </summary>
        public List<ComputerData> GetComputers()
        {
            UpdateComputers();
            return this.Computers;
        }

        public void Load(List<ComputerData> ComputerList, bool Sorted = true)
        {
            Logger.Debug("Loading");
            this.Computers = ComputerList;

            VisibleItems = new ObservableCollection<ComputerData>();

            int counter = 0;
            foreach (ComputerData cd in this.Computers)
            {
                {
                    // Each row is a copy, so view edits touch only the copy until UpdateComputers
                    // writes them back.
                    ComputerData newCD = new ComputerData()
                    {
                        AllowNon2FaUsers = cd.AllowNon2FaUsers,
                        Enabled = cd.Enabled,
                        MachineName = cd.MachineName,
                        SettingsKey = cd.SettingsKey
                    };
                    VisibleItems.Add(newCD);
                    counter++;
                }
            }


            // Both the typed and the applied filter are cleared, since every machine is now
            // visible.
            Filter = "";
            CurrentFilter = "";
            
            
            // Cleared after the rows and filter fields are filled, so a fresh load counts as
            // unchanged.
            IsDirty = false;
            Notify("ListViewData");

            // If the list is already sorted, only the column is recorded, so the next MachineName
            // sort flips the default Ascending direction to descending. Otherwise DoSort runs with
            // no previous column and applies an ascending MachineName sort.
            if (Sorted)
            {                
                _sortColumn = "MachineName";
            }
            else
            {                
                _sortColumn = "";
                DoSort("MachineName");
            }

        }

        public void DeleteComputers(List<ComputerData> computersToDelete)
        {
            // An empty list returns without marking the view model dirty; otherwise IsDirty is set
            // even when no key matched.
            if (computersToDelete.Count == 0)
                return;
            foreach (var computerToDelete in computersToDelete)
            {
                // Every master entry with the key is removed, but only the first matching visible
                // copy, because the loop breaks after one removal.
                Computers.RemoveAll(x => x.SettingsKey == computerToDelete.SettingsKey);

                for (Int32 i = 0; i < VisibleItems.Count; i++)
                {
                    if (VisibleItems[i].SettingsKey == computerToDelete.SettingsKey)
                    {
                        VisibleItems.RemoveAt(i);
                        break;
                    }
                }
            }
            IsDirty = true;
        }


        /// <summary>
        /// Returns true as soon as two neighbouring visible rows differ in the column; for example,
        /// Enabled values true, true, false give true at the third row, while fewer than two rows
        /// give false.
        /// </summary>
        private bool NeedSort(string columnName)
        {
            // columnName must be a ComputerDataColumn name; Enum.Parse throws on null or an
            // unknown name.
            ComputerDataColumn columnType = (ComputerDataColumn)Enum.Parse(typeof(ComputerDataColumn), columnName);

            ComputerData lastItem = null;

            foreach (ComputerData item in VisibleItems)
            {
                if (lastItem != null)
                {
                    switch (columnType)
                    {
                        case ComputerDataColumn.MachineName:
                            {
                                if (lastItem.MachineName != item.MachineName)
                                    return true;
                            }
                            break;
                        case ComputerDataColumn.Enabled:
                            {
                                if (lastItem.Enabled != item.Enabled)
                                    return true;
                            }
                            break;
                        case ComputerDataColumn.AllowNon2FaUsers:
                            {
                                if (lastItem.AllowNon2FaUsers != item.AllowNon2FaUsers)
                                    return true;
                            }
                            break;
                    }

                }
                lastItem = item;
            }

            return false;
                
        }


        private void DoSort(Object parameter)
        {
            Logger.Debug("Sorting");
            string columnName = parameter as string;
            
            // Choosing the current column again flips the direction, and a new column starts
            // ascending; when nothing needs ordering, even the recorded column stays unchanged.
            if (NeedSort(columnName))
            {
                if (_sortColumn == columnName)
                    //switch ascending and descending
                    _sortDirection = _sortDirection == ListSortDirection.Ascending ? ListSortDirection.Descending : ListSortDirection.Ascending;
                else
                {
                    _sortColumn = columnName;
                    _sortDirection = ListSortDirection.Ascending;
                }

                // Only one sort description is kept, so each sort replaces the previous one.
                _dataCollection.SortDescriptions.Clear();
                _dataCollection.SortDescriptions.Add(new SortDescription(_sortColumn, _sortDirection));
            }
        }

        private void DoFilter(Object parameter)
        {
            // An empty filter acts as a reset and shows all machines.
            if (String.IsNullOrEmpty(Filter))
            {
                DoResetFilter(parameter);
                return;
            }

            Logger.Debug("Filtering");
            
            // The lock object is static, so filtering and resetting are serialized across all
            // instances.
            lock (_filterProcessing)
            {
                using (new WaitCursor())
                {
                    var compareInfo = CultureInfo.InvariantCulture.CompareInfo;
                    // Case, accents and symbols are ignored: the filter "web01" matches "WEB-01",
                    // and "e" matches "é".
                    CompareOptions compareOptions = CompareOptions.IgnoreCase | CompareOptions.IgnoreNonSpace | CompareOptions.IgnoreSymbols;

                    // Edits are written back before the copies are discarded. The same collection
                    // is refilled rather than replaced, so the view and its sort stay in place.
                    UpdateComputers();
                    VisibleItems.Clear();
                    foreach (ComputerData item in Computers)
                    {
                        if (compareInfo.IndexOf(item.MachineName, Filter, compareOptions) >= 0)
                        {
                            this.VisibleItems.Add(new ComputerData(item));
                        }
                    }

                    CurrentFilter = Filter;
                }
            }
        }

        private void DoResetFilter(Object parameter)
        {
            lock (_filterProcessing)
            {
                WaitCursor wc = new WaitCursor();

                UpdateComputers();
                VisibleItems.Clear();
                foreach (ComputerData item in Computers)
                {
                    this.VisibleItems.Add(new ComputerData(item));
                }
                Filter = "";
                CurrentFilter = "";

                wc.Dispose();
            }
        }

        private void UpdateComputers()
        {
            // Each visible copy needs a master with the same SettingsKey; MachineName and
            // SettingsKey are never written back.
            foreach (ComputerData item in VisibleItems)
            {
                var computerToUpdate = Computers.SingleOrDefault(x => x.SettingsKey == item.SettingsKey);
                computerToUpdate.Enabled = item.Enabled;
                computerToUpdate.AllowNon2FaUsers = item.AllowNon2FaUsers;
            }
        }

        static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        private ListSortDirection _sortDirection;
        private String _sortColumn;
        private String _activeTitle;

        private String _filter;
        static readonly object _filterProcessing = new object();
        private string _currentFilter;

        private CollectionViewSource _dataCollection;
    }
}
