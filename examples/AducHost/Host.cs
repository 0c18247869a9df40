using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Microsoft.ManagementConsole;
using WELVALIA.Management.ADUC;
using WELVALIA.Management.ADUC.MultiUser;
using WELVALIA.Management.ADUC.SingleUser;
using MmcConsole = Microsoft.ManagementConsole.Console;

namespace AducHost
{
    /// <summary>
    /// ADUC's side: hands the extension the selected users (their LDAP paths) as DSOBJECTNAMES, opens
    /// the property sheet in a window, and uses the pages as a user would (boxes, buttons, Apply);
    /// answers dialogs (Yes to a question, else OK) and writes what the pages and windows show.
    /// </summary>
    public class Host : IDisposable
    {
        private readonly TextWriter _out;
        private readonly System.Windows.Forms.Timer _resultsWindows = new System.Windows.Forms.Timer { Interval = 100 };

        public Host(TextWriter output)
        {
            _out = output;
            // Mono's HTTP client goes on through the calling thread's synchronization context: on
            // WinForms' context a page's synchronous call to the core would wait for itself. The
            // pages use no context of their own, so they run on the default one here.
            WindowsFormsSynchronizationContext.AutoInstall = false;
            SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
            MmcConsole.HostMessageBoxHandler = p =>
            {
                _out.WriteLine("[dialog] {0}: {1}", p.Caption, p.Text);
                return p.Buttons == MessageBoxButtons.YesNo ? DialogResult.Yes : DialogResult.OK;
            };
            _resultsWindows.Tick += (sender, e) =>
            {
                foreach (var window in Application.OpenForms.OfType<MultiUserResultsWindow>().Where(w => w.Visible).ToList())
                {
                    _out.WriteLine("[results] {0}", window.Controls.OfType<Label>().Single().Text);
                    foreach (ListViewItem item in window.Controls.OfType<ListView>().Single().Items)
                        _out.WriteLine("    {0}", Row(item));
                    window.Close();
                }
            };
            _resultsWindows.Start();
        }

        /// <summary>
        /// Stops answering the results windows.
        /// </summary>
        public void Dispose()
        {
            _resultsWindows.Dispose();
        }

        /// <summary>
        /// ADUC's selection: the header, one entry per object, then each object's path and class
        /// as zero-terminated UTF-16 strings.
        /// </summary>
        public static byte[] DsObjectNames(IList<string> ldapPaths)
        {
            var strings = new MemoryStream();
            var entries = new List<int>();
            var stringsStart = 20 + 16 * ldapPaths.Count;
            foreach (var path in ldapPaths)
            {
                entries.Add(stringsStart + (int)strings.Length);
                WriteString(strings, path);
                entries.Add(stringsStart + (int)strings.Length);
                WriteString(strings, "user");
            }
            var buffer = new MemoryStream();
            var writer = new BinaryWriter(buffer);
            writer.Write(new byte[16]);
            writer.Write(ldapPaths.Count);
            for (var i = 0; i < ldapPaths.Count; i++)
            {
                writer.Write(0);
                writer.Write(0);
                writer.Write(entries[2 * i]);
                writer.Write(entries[2 * i + 1]);
            }
            writer.Write(strings.ToArray());
            return buffer.ToArray();
        }

        /// <summary>
        /// The user opens Properties on the selected users: the extension adds its pages, the
        /// sheet's window shows the first one and activates it.
        /// </summary>
        public PropertySheet Open(IList<string> ldapPaths)
        {
            var extension = new AducExtension();
            extension.SharedData.HostSetData(AducExtension.DsObjectNamesFormat, DsObjectNames(ldapPaths));
            var sheet = new PropertySheet("Properties", null);
            extension.HostAddPropertyPages(sheet);
            var page = sheet.Pages.Single();
            var window = new Form { Text = page.Title, ClientSize = page.Control.Size };
            window.Controls.Add(page.Control);
            window.Show();
            Application.DoEvents();
            sheet.HostOpen();
            return sheet;
        }

        public void Close(PropertySheet sheet)
        {
            sheet.Pages.Single().Control.FindForm().Close();
        }

        /// <summary>
        /// The multi-user page's rows (checked rows are selected) and its three boxes.
        /// </summary>
        public void Report(PropertySheet sheet)
        {
            var control = sheet.Pages.Single().Control;
            foreach (ListViewItem item in control.Controls.OfType<ListView>().Single().Items)
                _out.WriteLine("    [{0}] {1}", item.Checked ? "x" : " ", Row(item));
            _out.WriteLine("    {0}", string.Join(", ", control.Controls.OfType<CheckBox>().Select(b => b.Text + ": " + b.CheckState)));
        }

        public void SetBox(PropertySheet sheet, string text, CheckState state)
        {
            sheet.Pages.Single().Control.Controls.OfType<CheckBox>().Single(b => b.Text == text).CheckState = state;
        }

        public void Click(PropertySheet sheet, string button)
        {
            sheet.Pages.Single().Control.Controls.OfType<Button>().Single(b => b.Text == button).PerformClick();
        }

        /// <summary>
        /// On the single-user page: opens the recovery-key window and presses its button for the
        /// first component and machine; returns the key it shows.
        /// </summary>
        public string ShowRecoveryKey(PropertySheet sheet)
        {
            string key = null;
            WhenOpen<MrkWindow>(window =>
            {
                var boxes = window.Controls.OfType<ComboBox>().Where(b => b.Visible).Select(b => b.Text);
                var button = window.Controls.OfType<Button>().Single();
                _out.WriteLine("[recovery key] {0}: {1}", button.Text, string.Join(", ", boxes));
                button.PerformClick();
                key = window.Controls.OfType<TextBox>().Single().Text;
                _out.WriteLine("    key: {0}", key);
            });
            Click(sheet, "Master Recovery Key...");
            return key;
        }

        /// <summary>
        /// Once a window of this type is open (shown modally by the code), hands it to the action,
        /// then closes it.
        /// </summary>
        private static void WhenOpen<TForm>(Action<TForm> action) where TForm : Form
        {
            var timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (sender, e) =>
            {
                var form = Application.OpenForms.OfType<TForm>().FirstOrDefault();
                if (form == null || !form.Visible)
                    return;
                timer.Dispose();
                action(form);
                form.Close();
            };
            timer.Start();
        }

        private static string Row(ListViewItem item)
        {
            return string.Join(" | ", item.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text));
        }

        private static void WriteString(Stream stream, string text)
        {
            var bytes = Encoding.Unicode.GetBytes(text + "\0");
            stream.Write(bytes, 0, bytes.Length);
        }
    }
}
