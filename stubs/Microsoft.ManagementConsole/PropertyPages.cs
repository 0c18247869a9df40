// Stand-in for MMC's Microsoft.ManagementConsole (MMC is not on this machine): property sheets
// and their pages. A page hosts a WinForms control; the sheet calls the page's notifications
// when the host drives it (HostOpen, HostApply, HostOK).
using System.Collections.ObjectModel;
using System.Windows.Forms;
using Microsoft.ManagementConsole.Advanced;

namespace Microsoft.ManagementConsole
{
    /// <summary>One page of a property sheet.</summary>
    public class PropertyPage
    {
        public string Title { get; set; }

        public Control Control { get; set; }

        /// <summary>Unsaved changes (the sheet's Apply button is enabled).</summary>
        public bool Dirty { get; set; }

        public PropertySheet ParentSheet { get; internal set; }

        protected internal virtual void OnInitialize()
        {
        }

        protected internal virtual void OnSetActive()
        {
        }

        /// <summary>Returns whether the changes were applied.</summary>
        protected internal virtual bool OnApply()
        {
            return true;
        }

        /// <summary>Returns whether the sheet may close.</summary>
        protected internal virtual bool OnOK()
        {
            return true;
        }
    }

    /// <summary>The pages of a sheet; adding a page makes the sheet its parent.</summary>
    public class PropertyPageCollection : Collection<PropertyPage>
    {
        private readonly PropertySheet _sheet;

        internal PropertyPageCollection(PropertySheet sheet)
        {
            _sheet = sheet;
        }

        protected override void InsertItem(int index, PropertyPage item)
        {
            base.InsertItem(index, item);
            item.ParentSheet = _sheet;
        }

        protected override void SetItem(int index, PropertyPage item)
        {
            base.SetItem(index, item);
            item.ParentSheet = _sheet;
        }
    }

    /// <summary>A property sheet and its pages.</summary>
    public sealed class PropertySheet
    {
        /// <summary>Host: a sheet for pages that are not opened through a view (snapIn may be null).</summary>
        public PropertySheet(string title, SnapIn snapIn)
        {
            Title = title;
            SnapIn = snapIn;
            Pages = new PropertyPageCollection(this);
        }

        public string Title { get; }

        public SnapIn SnapIn { get; }

        public PropertyPageCollection Pages { get; }

        /// <summary>A message box over the sheet.</summary>
        public DialogResult ShowDialog(MessageBoxParameters parameters)
        {
            return Console.ShowMessageBox(parameters);
        }

        /// <summary>Host: the sheet opens; each page is initialized, then the first one activated.</summary>
        public void HostOpen()
        {
            foreach (var page in Pages)
                page.OnInitialize();
            if (Pages.Count > 0)
                Pages[0].OnSetActive();
        }

        /// <summary>Host: the user pressed Apply; true when every page applied.</summary>
        public bool HostApply()
        {
            var all = true;
            foreach (var page in Pages)
                all &= page.OnApply();
            return all;
        }

        /// <summary>Host: the user pressed OK; true when every page lets the sheet close.</summary>
        public bool HostOK()
        {
            var all = true;
            foreach (var page in Pages)
                all &= page.OnOK();
            return all;
        }
    }
}
