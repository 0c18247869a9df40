/*
 * Code-behind for a grid-style list of computers. Mouse handlers find the clicked column by adding
 * up column widths until they pass the cursor's X position. They store that column, and for
 * checkbox columns the clicked row item, in two shared fields. The context menu, Set/Unset and
 * checkbox handlers then read those fields to write one true/false value into that column across
 * rows. Deletion, dirty tracking and filtering are handed to the MachineListViewModel in
 * DataContext.
 */
using WELVALIA.Management.MMC.UI.ViewModels;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace WELVALIA.Management.MMC.UI.Controls
{
    /// <summary>
    /// Interaction logic for ComputerListControl.xaml
    /// </summary>
    public partial class ComputerListControl : UserControl
    {
        /// <summary>
        /// Column under the cursor at the last row click; every Set/Unset handler and the checkbox
        /// handler write to this column.
        /// </summary>
        ComputerDataColumn _activeColumn;
        /// <summary>
        /// Row item clicked in a checkbox column, or null when the click was elsewhere or the row
        /// was just selected; null hides most context menu entries and stops the multi-row checkbox
        /// toggle.
        /// </summary>
        ComputerData _activeItem;

        public ComputerListControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The delete entry is always left alone; every other Control entry is shown only when a
        /// checkbox cell was the click target, while non-Control entries are untouched.
        /// </summary>
        private void Window_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            bool popenUp = _activeItem != null;
            ContextMenu menu = ViewList.Resources["ItemContextMenu"] as ContextMenu;
            foreach (object el in menu.Items)
            {
                Control itemUI = el as Control;
                if (null != itemUI && itemUI.Name != "ContextMenu_DeleteSelected")
                {
                    itemUI.Visibility = popenUp ? Visibility.Visible : Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Writes to every row in Items, not just the selection.
        /// </summary>
        private void MenuClickSetAll(object sender, RoutedEventArgs e)
        {
            foreach (object el in ViewList.Items)
            {
                (el as ComputerData).SetByColumn(_activeColumn, true);
            }
        }

        private void MenuClickUnsetAll(object sender, RoutedEventArgs e)
        {
            foreach (object el in ViewList.Items)
            {
                (el as ComputerData).SetByColumn(_activeColumn, false);
            }
        }

        private void MenuClickSetSelected(object sender, RoutedEventArgs e)
        {
            foreach (object el in ViewList.SelectedItems)
            {
                (el as ComputerData).SetByColumn(_activeColumn, true);
            }
        }

        private void MenuClickUnsetSelected(object sender, RoutedEventArgs e)
        {
            foreach (object el in ViewList.SelectedItems)
            {
                (el as ComputerData).SetByColumn(_activeColumn, false);
            }
        }

        private void DeleteSelected(object sender, RoutedEventArgs e)
        {
            DeleteSelected_Internal();
        }

        private void ViewList_KeyDown(object sender, KeyEventArgs e)
        {
            if (Key.Delete == e.Key)
            {
                DeleteSelected_Internal();
                e.Handled = true;
            }
        }

        /// <summary>
        /// The selection is copied into a separate list, so the view model gets a fixed set rather
        /// than the live SelectedItems collection.
        /// </summary>
        private void DeleteSelected_Internal()
        {
            MachineListViewModel viewModel = this.DataContext as MachineListViewModel;
            List<ComputerData> selectedItems = new List<ComputerData>();
            foreach (object el in ViewList.SelectedItems)
            {
                selectedItems.Add(el as ComputerData);
            }
            viewModel.DeleteComputers(selectedItems);
        }

        private ComputerData ResolveCheckBoxClickedItem(object sender)
        {
            GridView gView = ViewList.View as GridView;
            MachineListViewModel viewModel = this.DataContext as MachineListViewModel;

            // The enum starts at MachineName and advances once per column passed, so column order
            // must match enum order. Example: widths 120, 80, 80 and X = 150 gives 120 < 150
            // (advance), then 200 >= 150 (stop) on the second column, whose header becomes
            // ActiveTitle. If X is past every column, the loop ends with no title set.
            _activeColumn = ComputerDataColumn.MachineName;
            double columnRange = 0;
            Point mousePoint = Mouse.GetPosition(ViewList);
            foreach (GridViewColumn column in gView.Columns)
            {
                columnRange += column.ActualWidth;
                if (columnRange >= mousePoint.X)
                {
                    viewModel.ActiveTitle = (column.Header as ContentControl).Content.ToString();
                    break;
                }
                _activeColumn += 1;
            }

            // Only these two columns yield an item; sender must be a ContentControl, such as the
            // ListViewItem, whose Content is the row's ComputerData.
            if (_activeColumn == ComputerDataColumn.Enabled || _activeColumn == ComputerDataColumn.AllowNon2FaUsers)
            {
                ContentControl cell = sender as ContentControl;
                if (null != cell)
                {
                    return cell.Content as ComputerData;
                }
            }

            return null;
        }

        private void ListItem_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Ctrl-clicks leave selection to the ListView's multi-select and keep the previous
            // _activeItem.
            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
            {
                return;
            }

            _activeItem = ResolveCheckBoxClickedItem(sender);
            ListViewItem row = sender as ListViewItem;
            // Clicking an unselected row makes it the only selection rather than acting on the
            // earlier selection.
            if (!row.IsSelected)
            {
                // Only active this item
                ViewList.SelectedItems.Clear();
                row.IsSelected = true;

                // Prevent propagate to CheckBox_PreviewMouseLeftButtonDown()
                _activeItem = null;
            }
        }

        private void ListItem_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Right-click records column and item so the context menu entries and their handlers
            // target the clicked column.
            _activeItem = ResolveCheckBoxClickedItem(sender);
        }

        private void CheckBox_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
            {
                return;
            }

            if (null == _activeItem)
            {
                return;
            }

            // value is the opposite of the clicked item's current state, i.e. the state its
            // checkbox is about to take.
            bool value = false;
            switch (_activeColumn)
            {
                case ComputerDataColumn.Enabled:
                    {
                        value = !_activeItem.Enabled;
                        break;
                    }
                case ComputerDataColumn.AllowNon2FaUsers:
                    {
                        value = !_activeItem.AllowNon2FaUsers;
                        break;
                    }
                default:
                    break;
            }

            // The clicked item is left to its own checkbox; each other selected row gets the same
            // value, so three selected rows whose clicked one has Enabled false all end with
            // Enabled true.
            foreach (object el in ViewList.SelectedItems)
            {
                if (el != _activeItem)
                {
                    (el as ComputerData).SetByColumn(_activeColumn, value);
                }
            }
        }

        /// <summary>
        /// Any checkbox change marks the view model dirty; nothing happens if DataContext is not a
        /// MachineListViewModel.
        /// </summary>
        private void CheckBox_DataChanged(object sender, RoutedEventArgs e)
        {
            MachineListViewModel viewModel = this.DataContext as MachineListViewModel;
            if (null != viewModel)
            {
                viewModel.IsDirty = true;
            }
        }

        private void ViewList_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Space is marked handled while tunnelling, so no element inside the list receives it.
            if (Key.Space == e.Key)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Filtering runs only on Enter: the text is copied into the view model, then FilterCommand
        /// executes with the text box as parameter.
        /// </summary>
        private void Filter_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                MachineListViewModel viewModel = this.DataContext as MachineListViewModel;
                if (null != viewModel)
                {
                    viewModel.Filter = Filter.Text;
                    viewModel.FilterCommand.Execute(sender);
                }
                e.Handled = true;
            }
        }
    }
}
