/*
 * Edits two command lines for custom delivery, one for provisioning and one for sending OTP, in a
 * WPF user control that enables each only when its custom radio option is chosen. A keyword popup
 * lists attribute names from the view model's Attributes, grouped under bold titles and filtered
 * by a search box that a one-shot 200 ms timer refreshes. Choosing an entry inserts it in square
 * brackets at the caret of the command line that opened the popup, tracked in activeCmd. A file
 * dialog can replace the leading script path of a command line. On load the control reads core
 * settings through the connector and calls Initialize, which must set cfg and attributes before
 * the radio handlers act or the popup can list keywords. Handlers catch their own exceptions and
 * route them through HandleError.
 */
namespace WELVALIA.Management.MMC.UI.Controls
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Threading;
    using Management.MMC.UI.ViewModels;
    using WELVALIA.Services.Connector;
    using WELVALIA.Services.Interfaces.ApiDTOs;
    using Microsoft.Win32;
    using NLog;

    /// <summary>
    /// Interaction logic for DeliveryControl.xaml
    /// </summary>
    public partial class DeliveryControl : UserControl
    {
        /// <summary>
        /// Format takes the name of the method that caught the error and the exception message.
        /// </summary>
        private const string EXCEPTION_MESSAGE = "Unexpected error in custom processing UI\nMethod: {0}() Exception: {1}";
        /// <summary>
        /// Caps the number of rows the popup list's height is sized for.
        /// </summary>
        private const int KEYLIST_MAX_VISIBLE_ITEMS = 20;
        /// <summary>
        /// Milliseconds the search text must stay unchanged before the keyword list is rebuilt.
        /// </summary>
        private const int SEARCH_REFRESH_DELAY = 200;
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Delivery settings from Initialize; while null, CustomTypeSelected does nothing.
        /// </summary>
        public DeliverySettings cfg = null;

        /// <summary>
        /// Source of the keyword list; LoadKeywords enumerates its Basic and Advanced collections,
        /// so Initialize must set it before the popup is shown.
        /// </summary>
        private CustomDeliveryParameters attributes;

        /// <summary>
        /// Command line that last opened the popup; pasted keywords go there and Escape returns
        /// focus to it.
        /// </summary>
        private TextBox activeCmd;

        /// <summary>
        /// One-shot debounce: each search keystroke restarts it and SearchUpdate stops it on its
        /// first tick.
        /// </summary>
        private DispatcherTimer searchTimer;

        /// <summary>
        /// Shows the formatted error in a message box unless show is false, and always logs it at
        /// Error level.
        /// </summary>
        private void HandleError(string method, string message, bool show = true)
        {
            var msg = string.Format(EXCEPTION_MESSAGE, GetCurrentMethod(), message);

            if (show) MessageBox.Show(msg, "Error", MessageBoxButton.OK, MessageBoxImage.Error);

            Logger.Error(msg);
        }
        /// <summary>
        /// Starts with the popup closed and the search panel collapsed; the timer is created and
        /// wired but not started until search text changes.
        /// </summary>
        public DeliveryControl()
        {
            InitializeComponent();
            try
            {
                PopupKeys.IsOpen = false;
                HideKeyList();

                Logger.Trace("Retrieving user class info");

                searchTimer = new DispatcherTimer();
                searchTimer.Interval = TimeSpan.FromMilliseconds(SEARCH_REFRESH_DELAY);
                searchTimer.Tick += SearchUpdate;
            }
            catch (Exception ex)
            {
                HandleError(GetCurrentMethod(), ex.Message);
            }
        }


        /// <summary>
        /// NoInlining keeps this method as its own stack frame, so frame 2 is two calls up: when
        /// HandleError calls it, frame 0 is this method, frame 1 is HandleError and frame 2 is the
        /// handler that caught the exception.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetCurrentMethod()
        {
            StackTrace st = new StackTrace();
            if (st.FrameCount > 1)
                return st.GetFrame(2).GetMethod().Name;

            return "";
        }


        #region keyword list popup handling

        /// <summary>
        /// Without Shift, keys A to Z map to the letters 'A' to 'Z' by offset from Key.A, for
        /// example Key.C gives 'C'; any other key, or any key with Shift held, is cast straight
        /// from its Key value.
        /// </summary>
        private char getChar(Key key)
        {
            bool shift = (Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift;

            if (!shift && key >= Key.A && key <= Key.Z)
                return (char)(key - Key.A + 'A');

            return (char)key;
        }


        /// <summary>
        /// Closes the popup and resets the search filter, so the next LoadKeywords lists every
        /// keyword again.
        /// </summary>
        public void HideKeyList()
        {
            PopupKeys.IsOpen = false;
            SearchPanel.Visibility = Visibility.Hidden;
            SearchBox.Text = string.Empty;
            SearchPanel.Height = 0;
        }

        /// <summary>
        /// Adds text unless the search panel is visible with a non-empty filter that text doesn't
        /// contain, compared case-insensitively. The group title is added, bold and tagged true,
        /// just before the first item that passes, then set to null through ref so it appears once;
        /// a group with no passing items gets no title. Items carry Tag false so selection and
        /// paste can tell them from titles.
        /// </summary>
        private void AddItem(string text, ref string neededTitle)
        {
            if (SearchPanel.Visibility == Visibility.Hidden
                || string.IsNullOrEmpty(SearchBox.Text)
                || text.IndexOf(SearchBox.Text, StringComparison.OrdinalIgnoreCase) > -1)
            {
                if (neededTitle != null)
                {
                    ListBoxItem newItem = new ListBoxItem();
                    newItem.Content = neededTitle;
                    newItem.Tag = true;
                    newItem.FontWeight = FontWeights.Bold;
                    KeyWordList.Items.Add(newItem);
                    neededTitle = null;
                }

                ListBoxItem item = new ListBoxItem();
                item.Content = text;
                item.Tag = false;
                KeyWordList.Items.Add(item);
            }
        }

        /// <summary>
        /// Treats text as a path when it starts with a drive letter and colon, either bare as "C:"
        /// at index 1 or after an opening quote as "\"C:" at index 2; empty text is not a path.
        /// </summary>
        private bool IsPath(string path)
        {
            if (path.Length < 1)
                return false;
            if (path[0] == '\"' && path.Length > 2 && path[2] == ':')
                return true;

            return path.Length > 1 && path[1] == ':';
        }


        /// <summary>
        /// Height for the visible rows: one realized item's height plus its top and bottom margins,
        /// times the item count capped at KEYLIST_MAX_VISIBLE_ITEMS, plus the list border. For
        /// example 30 items of height 16 with no margin and a 1-pixel border give 16 * 20 + 2 =
        /// 322. If the first item has no container yet, 13 is used per row; an empty list returns
        /// 13.
        /// </summary>
        private double GetListBoxHeight(ListBox lb)
        {
            double height = 13;

            try
            {
                int itemCount = lb.Items.Count;
                if (itemCount > KEYLIST_MAX_VISIBLE_ITEMS)
                    itemCount = KEYLIST_MAX_VISIBLE_ITEMS;
                if (lb != null && itemCount > 0)
                {
                    ListBoxItem item = (ListBoxItem)(lb.ItemContainerGenerator.ContainerFromItem(lb.Items.GetItemAt(0)));
                    if (item != null)
                        height = item.ActualHeight + item.Margin.Top + item.Margin.Bottom;
                    height = height * itemCount + lb.BorderThickness.Top + lb.BorderThickness.Bottom;
                }
            }
            catch (Exception ex)
            {
                HandleError(GetCurrentMethod(), ex.Message);
            }
            return height;
        }

        /// <summary>
        /// Rebuilds the list for one message type, keeping the current selection when its text
        /// survives the rebuild.
        /// </summary>
        private void LoadKeywords(Services.Interfaces.DTOs.MessageType type)
        {
            // Selected text is captured before Clear, which discards the selection.
            string itemText = null;

            if (KeyWordList.SelectedItem != null)
            {
                ListBoxItem selectedItem = KeyWordList.SelectedItem as ListBoxItem;
                if (selectedItem != null)
                    itemText = selectedItem.Content.ToString();
            }

            KeyWordList.Items.Clear();

            // ADD ITEMS
            string title = "Basic attributes";
            foreach (BasicAttribute attr in attributes.Basic)
            {
                // Scope is a flag set; a basic attribute is listed only when it shares a bit with
                // the requested type.
                if ((attr.Scope & type) > 0)
                    AddItem(attr.Name, ref title);
            }

            title = "All AD attributes";
            // Advanced attributes are listed for every type, using their string form.
            foreach (var attr in attributes.Advanced)
            {
                AddItem(attr.ToString(), ref title);
            }
            // ADD ITEMS

            if (KeyWordList.Items.Count > 0)
            {
                // SELECT ITEM IN LIST
                ListBoxItem itemToSelect = null;
                if (itemText != null)
                {
                    foreach (ListBoxItem item in KeyWordList.Items)
                    {
                        if (item.Content.Equals(itemText))
                        {
                            itemToSelect = item;
                            break;
                        }
                    }
                }
                // Falls back to the first non-title item, since titles can't be pasted.
                if (itemToSelect == null)
                {
                    foreach (ListBoxItem item in KeyWordList.Items)
                    {
                        if (!((bool)item.Tag))
                        {
                            itemToSelect = item;
                            break;
                        }
                    }
                }
                if (itemToSelect != null)
                    itemToSelect.IsSelected = true;
                // SELECT ITEM IN LIST
            }
        }

        /// <summary>
        /// Picks the command line by type, refills the list, anchors the popup to that box at its
        /// width and sizes the list before focusing the selected item.
        /// </summary>
        private void ShowKeyList(Services.Interfaces.DTOs.MessageType type)
        {
            try
            {
                TextBox cmd = (type == Services.Interfaces.DTOs.MessageType.Provisioning ? ProvisioningCommnadLine : SendingOtpCommnadLine);

                LoadKeywords(type);

                PopupKeys.PlacementTarget = cmd;
                PopupKeys.IsOpen = true;
                PopupKeys.Width = cmd.ActualWidth;
                // Two extra pixels on top of the computed row height.
                KeyWordList.Height = GetListBoxHeight(KeyWordList) + 2;

                ListBoxItem item = (ListBoxItem)(KeyWordList.ItemContainerGenerator.ContainerFromItem(KeyWordList.SelectedItem));
                // When the selected item has no container, the first entry is selected and looked
                // up instead; that entry can be a title.
                if (item == null)  // select first item
                {
                    if (KeyWordList.Items.Count > 0)
                        KeyWordList.SelectedItem = KeyWordList.Items.GetItemAt(0);
                    item = (ListBoxItem)(KeyWordList.ItemContainerGenerator.ContainerFromItem(KeyWordList.SelectedItem));
                }

                // Set only after the popup is shown, so paste and Escape target the box this popup
                // belongs to.
                activeCmd = cmd;
                
                if (item != null)
                    item.Focus();
            }
            catch (Exception ex)
            {
                HandleError(GetCurrentMethod(), ex.Message);
            }
        }

        #endregion  // keyword list popup

        /// <summary>
        /// Group name decides which side changes: "ProvisioningGroup" targets the provisioning box
        /// and buttons, any other group the OTP ones. Enable turns the box, keyword button and file
        /// button on or off together and moves focus to the box when enabling. Nothing happens
        /// before Initialize sets cfg.
        /// </summary>
        private void CustomTypeSelected(RadioButton sender, bool Enable)
        {
            try
            {
                if (cfg == null) return;

                bool provisioning;
                provisioning = (sender.GroupName == "ProvisioningGroup");

                TextBox textBox = (provisioning) ? ProvisioningCommnadLine : SendingOtpCommnadLine;
                Button btnShowKeys = (provisioning) ? ProvisioningShowKeysButton : SendingOtpShowKeysButton;
                Button btnSelectFile = (provisioning) ? ProvisioningSelectFile : SendingOtpSelectFile;

                textBox.IsEnabled = Enable;
                btnShowKeys.IsEnabled = Enable;
                btnSelectFile.IsEnabled = Enable;

                if (Enable)
                    textBox.Focus();
            }
            catch (Exception ex)
            {
                HandleError(GetCurrentMethod(), ex.Message);
            }
        }


        #region KeyWordList popup events

        /// <summary>
        /// hideKeyList is cleared by the preview mouse-down and set again when the popup closes, so
        /// a click shows the list unless the popup has closed since the last mouse-down, in which
        /// case it hides it.
        /// </summary>
        private void ShowKeysButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (hideKeyList)
                    HideKeyList();
                else
                    ShowKeyList(((sender as Button) == ProvisioningShowKeysButton) ? Services.Interfaces.DTOs.MessageType.Provisioning : Services.Interfaces.DTOs.MessageType.SendingOTP);
            }
            catch (Exception ex)
            {
                HandleError(GetCurrentMethod(), ex.Message);
            }
        }

        /// <summary>
        /// Space and Return open the list from the keyboard without consulting hideKeyList.
        /// </summary>
        private void ShowKeysButton_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                Key key = e.Key;

                if (key == Key.Space || key == Key.Return)
                    ShowKeyList(((sender as Button) == ProvisioningShowKeysButton) ? Services.Interfaces.DTOs.MessageType.Provisioning : Services.Interfaces.DTOs.MessageType.SendingOTP);
            }
            catch (Exception ex)
            {
                HandleError(GetCurrentMethod(), ex.Message);
            }
        }

        /// <summary>
        /// Arrows move the list selection while typing in the search box, stopping at either end;
        /// Return and Escape are handled as if pressed in the list.
        /// </summary>
        private void SearchBox_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                Key key = e.Key;

                switch (key)
                {
                    case Key.Down:
                        if (KeyWordList.SelectedIndex < KeyWordList.Items.Count - 1)
                        {
                            KeyWordList.SelectedIndex++;
                            KeyWordList.ScrollIntoView(KeyWordList.SelectedItem);
                        }
                        break;
                    case Key.Up:
                        if (KeyWordList.SelectedIndex > 0)
                        {
                            KeyWordList.SelectedIndex--;
                            KeyWordList.ScrollIntoView(KeyWordList.SelectedItem);
                        }
                        break;
                    case Key.Return:
                    case Key.Escape:
                        KeyWordList_KeyDown(sender, e);
                        break;
                }
            }
            catch (Exception ex)
            {
                HandleError(GetCurrentMethod(), ex.Message);
            }
        }

        /// <summary>
        /// Stops the timer so it fires once per pause, then refilters the list for the command line
        /// in activeCmd if the popup is still open.
        /// </summary>
        private void SearchUpdate(object sender, EventArgs e)
        {
            try
            {
                searchTimer.Stop();
                if (PopupKeys.IsOpen)
                    LoadKeywords((activeCmd == ProvisioningCommnadLine) ? Services.Interfaces.DTOs.MessageType.Provisioning : Services.Interfaces.DTOs.MessageType.SendingOTP);
            }
            catch (Exception ex)
            {
                HandleError(GetCurrentMethod(), ex.Message);
            }
        }

        /// <summary>
        /// Restarting on every change delays the rebuild until typing pauses for
        /// SEARCH_REFRESH_DELAY.
        /// </summary>
        private void SearchBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            searchTimer.Stop();
            searchTimer.Start();
        }

        /// <summary>
        /// Accepts a ListBoxItem from a click or from SelectedItem; anything else, a null active
        /// box or a title item does nothing. The keyword goes in bracketed at the caret, or
        /// replaces a bracketed selection as SmartInsertText decides, and the popup closes.
        /// </summary>
        private void PasteSelectedItem(object sender)
        {
            ListBoxItem item = sender as ListBoxItem;
            if (item != null && activeCmd != null)
            {
                if ((bool)item.Tag) return;

                activeCmd.Focus();
                SmartInsertText(activeCmd, item.Content.ToString(), activeCmd.CaretIndex, true);
                KeyWordList.SelectedItem = item;
                HideKeyList();
            }
        }

        private void KeyWordList_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Finds the item container under the pointer; a click outside any item yields null
                // and nothing is pasted.
                PasteSelectedItem(ItemsControl.ContainerFromElement(sender as ListBox, e.OriginalSource as DependencyObject));
            }
            catch (Exception ex)
            {
                HandleError(GetCurrentMethod(), ex.Message);
            }
        }

        /// <summary>
        /// Escape closes the list and returns focus to activeCmd; Return pastes the selected item.
        /// </summary>
        private void KeyWordList_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                Key key = e.Key;
                switch (key)
                {
                    case Key.Escape:
                        HideKeyList();
                        activeCmd.Focus();
                        break;
                    case Key.Return:
                        PasteSelectedItem(KeyWordList.SelectedItem);
                        break;
                    case Key.Up:
                        // Marks Up as handled when the first item is already selected, so the list
                        // does no further handling of it.
                        if (KeyWordList.SelectedIndex == 0)
                            e.Handled = true;
                        break;
                    case Key.Down:
                        break;
                    default:
                        {
                            // A letter or digit opens the search panel, moves focus to the search
                            // box and re-raises the key there as a new KeyDown, restarting the
                            // debounce timer.
                            char ch = getChar(e.Key);
                            if (Char.IsDigit(ch) || Char.IsLetter(ch))
                            {
                                if (SearchPanel.Visibility == Visibility.Hidden)
                                {
                                    SearchPanel.Visibility = Visibility.Visible;
                                    SearchPanel.Height = 20;
                                }

                                Keyboard.Focus(SearchBox);
                                KeyEventArgs e2 = new KeyEventArgs(Keyboard.PrimaryDevice, PresentationSource.FromVisual(SearchBox), 0, e.Key);
                                searchTimer.Stop();
                                searchTimer.Start();
                                e2.RoutedEvent = Keyboard.KeyDownEvent;
                                SearchBox.RaiseEvent(e2);
                            }
                            break;
                        }
                }
            }
            catch (Exception ex)
            {
                HandleError(GetCurrentMethod(), ex.Message);
            }
        }
        #endregion

        #region CommnadLine editing

        /// <summary>
        /// Use Alt+Down to show KeyWordList
        /// </summary>
        private void Cmd_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // With Alt held WPF reports Key.System and puts the actual key in SystemKey, so
                // this matches Alt+Down.
                if (e.Key == Key.System && e.SystemKey == Key.Down)
                {
                    e.Handled = true;
                    ShowKeyList((sender == ProvisioningCommnadLine) ? Services.Interfaces.DTOs.MessageType.Provisioning : Services.Interfaces.DTOs.MessageType.SendingOTP);
                }
            }
            catch (Exception ex)
            {
                HandleError(GetCurrentMethod(), ex.Message);
            }
        }
        #endregion

        #region Delivery by radio buttons
        /// <summary>
        /// Default and email delivery disable the custom command line of the sender's group; custom
        /// enables it.
        /// </summary>
        private void RadioDefault_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                CustomTypeSelected(sender as RadioButton, false);
            }
            catch (Exception ex)
            {
                HandleError(GetCurrentMethod(), ex.Message);
            }
        }

        private void RadioEmail_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                CustomTypeSelected(sender as RadioButton, false);
            }
            catch (Exception ex)
            {
                HandleError(GetCurrentMethod(), ex.Message);
            }
        }

        private void RadioCustom_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                CustomTypeSelected(sender as RadioButton, true);
            }
            catch (Exception ex)
            {
                HandleError(GetCurrentMethod(), ex.Message);
            }
        }

        #endregion

        /// <summary>
        /// Marks LostFocus handled while text is selected in the box, so handlers further along the
        /// route don't receive it.
        /// </summary>
        private void CommnadLine_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                TextBox tb = sender as TextBox;
                if (tb != null && tb.SelectionLength > 0)
                    e.Handled = true;
            }
            catch (Exception ex)
            {
                HandleError(GetCurrentMethod(), ex.Message);
            }
        }

        /// <summary>
        /// Opening the popup moves keyboard focus to the provisioning custom radio button.
        /// </summary>
        private void PopupKeys_Opened(object sender, EventArgs e)
        {
            RadioProvisioningCustom.Focus();
        }

        #region Insert File Name

        /// <summary>
        /// Inserts text at position with a space on each side unless one is already there, replaces
        /// any selection, and selects the inserted text. With addBrackets the position comes from
        /// the selection start instead of the argument.
        /// </summary>
        private void SmartInsertText(TextBox cmd, string text, int position, bool addBrackets = false)
        {
            if (addBrackets)
            {
                position = cmd.SelectionStart;
                int selectionEnd = cmd.SelectionStart + cmd.SelectionLength;
                // A selection already enclosed by [ and ] is replaced by the bare text, so
                // choosing another keyword swaps the name inside existing brackets.
                if (position > 0 && cmd.Text[position - 1] == '[' && selectionEnd < cmd.Text.Length && cmd.Text[selectionEnd] == ']')
                {
                    cmd.Text = cmd.Text.Remove(position, cmd.SelectionLength);
                    cmd.Text = cmd.Text.Insert(position, text);
                    cmd.Select(position, text.Length);
                    return;
                }
                text = "[" + text + "]";
            }

            if (cmd.SelectionLength > 0)  // selected text to replace
            {
                position = cmd.SelectionStart;
                cmd.Text = cmd.Text.Remove(cmd.SelectionStart, cmd.SelectionLength);
            }

            // Example: "run.exe" with the caret at 7 inserting "[Name]": the char before is 'e',
            // so a space goes in and position becomes 8; nothing follows, so the result is
            // "run.exe [Name]" with [Name] selected.
            if (position > 0 && cmd.Text[position - 1] != ' ')
            {
                cmd.Text = cmd.Text.Insert(position, " ");
                position++;
            }
            // The space inserted here ends up after the new text, since the text is then inserted
            // at the same position.
            if (position < cmd.Text.Length && cmd.Text[position] != ' ')
                cmd.Text = cmd.Text.Insert(position, " ");

            cmd.Text = cmd.Text.Insert(position, text);
            cmd.Select(position, text.Length);
        }

        /// <summary>
        /// Asks for a file and quotes its name if it contains a space. With a selection, the name
        /// replaces it; otherwise leading whitespace and any leading path token are stripped and
        /// the name goes at the start, keeping the arguments.
        /// </summary>
        private void InsertFileName(TextBox cmd)
        {
            var dlg = new OpenFileDialog();
            if (dlg.ShowDialog() == true)
            {
                string filename = dlg.FileName;
                if (filename.IndexOf(' ') != -1)
                    filename = "\"" + filename + "\"";

                if (cmd.SelectionLength > 0)     // selected text to replace
                    SmartInsertText(cmd, filename, cmd.SelectionStart);
                else
                {
                    string text = cmd.Text;

                    int q;
                    for (q = 0; q < text.Length; q++)
                    {
                        if (!Char.IsWhiteSpace(text[q]))
                            break;
                    }
                    text = text.Remove(0, q);
                    if (IsPath(text))
                    {
                        q = 0;
                        if (text[0] == '\"')
                        {
                            // Quoted path: removes through the closing quote; with no closing
                            // quote q becomes 2, removing the quote and the next character.
                            q = text.IndexOf('\"', 1);
                            if (q == -1) q = 1;
                            q++;
                        }
                        else
                        {
                            // For an unquoted path, removes up to the first space or tab. If there
                            // is neither, the whole line is the path and is removed.
                            q = text.IndexOf(' ');
                            if (q == -1)
                            {
                                q = text.IndexOf('\t');
                                if (q == -1)
                                    q = text.Length;
                            }
                        }
                        if (q > 0)
                            text = text.Remove(0, q);
                    }
                    // Example: "  C:\old.bat -x" is trimmed to "C:\old.bat -x", the path up to
                    // index 10 is removed leaving " -x", and inserting D:\new.bat at 0 gives
                    // "D:\new.bat -x" since a space already follows.
                    cmd.Text = text;
                    SmartInsertText(cmd, filename, 0);
                }
                cmd.Focus();
            }
        }

        private void ProvisionSelectScriptFile_Click(object sender, RoutedEventArgs e)
        {
            InsertFileName(ProvisioningCommnadLine);
        }

        private void SendingOtpSelectScriptFile_Click(object sender, RoutedEventArgs e)
        {
            InsertFileName(SendingOtpCommnadLine);
        }

        #endregion

        /// <summary>
        /// A failure reading Delivery, such as null settings, leaves the control uninitialized.
        /// Each side is enabled only when its configured delivery type is ByCustomApp; the default
        /// radio buttons are passed only so their group name picks the side.
        /// </summary>
        public void Initialize(DeliveryControlViewModel view, CoreSettings currentCoreSettings)
        {
            try
            {
                cfg = currentCoreSettings.Delivery;
            }
            catch (Exception)
            {
                return;
            }

            attributes = view.Attributes;
            CustomTypeSelected(RadioProvisioningDefault, (cfg.Provisioning == DeliveryType.ByCustomApp));
            CustomTypeSelected(RadioSendingOtpDefault, (cfg.SendingOTP == DeliveryType.ByCustomApp));
        }

        /// <summary>
        /// Cleared on each left mouse press so the next ShowKeysButton click opens the list.
        /// </summary>
        private void Window_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            hideKeyList = false;
        }

        /// <summary>
        /// True until a mouse press and again after the popup closes; read by ShowKeysButton_Click.
        /// </summary>
        private bool hideKeyList = true;

        /// <summary>
        /// Acts only when DataContext is a DeliveryControlViewModel: it registers this control as
        /// the active view, fetches core settings, stores the delivery settings on the view model
        /// and initializes. Errors are logged without a message box.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                var dataContext = this.DataContext as DeliveryControlViewModel;
                if (dataContext!=null)
                {
                    dataContext.ActiveView = this;

                    var currentCoreSettings = Connector.Instance.ApiService_Management.GetCoreSettings();
                    dataContext.DeliveryConfig = currentCoreSettings.Delivery;
                    this.Initialize(dataContext, currentCoreSettings);
                }
            }
            catch(Exception ex)
            {
                HandleError(GetCurrentMethod(), ex.Message, false);
            }
        }

        private void PopupKeys_Closed(object sender, EventArgs e)
        {
            hideKeyList = true;
        }

        private void UserControl_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            
        }
    }
}
