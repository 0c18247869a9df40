/*
 * Builds a fixed-size modal dialog in code: a counts label, a three-column message list and an OK
 * button. The caller fills it through UpdateResultCounts and AddMessage, then opens it with
 * ShowDialogCenteredAt, which places it manually around a given screen point.
 */
using System.Drawing;
using System.Windows.Forms;

namespace WELVALIA.Management.ADUC.MultiUser
{
    /// <summary>
    /// The outcome of a multi-user action: the counts, then one row per message (user, type, text).
    /// </summary>
    public class MultiUserResultsWindow : Form
    {
        private readonly Label counts = new Label { AutoSize = true, Location = new Point(12, 12) };
        private readonly ListView messages = new ListView { View = System.Windows.Forms.View.Details, FullRowSelect = true, Location = new Point(12, 36), Size = new Size(460, 180) };

        public MultiUserResultsWindow()
        {
            messages.Columns.Add("User", 120);
            messages.Columns.Add("Type", 50);
            messages.Columns.Add("Message", 280);
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(397, 226), Size = new Size(75, 23) };
            Controls.AddRange(new Control[] { counts, messages, ok });
            // OK serves as both the accept and the cancel button, so Enter and Escape both close
            // the dialog with DialogResult.OK.
            AcceptButton = CancelButton = ok;
            ClientSize = new Size(484, 261);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            // A manual start position is what lets the Location set in ShowDialogCenteredAt take
            // effect.
            StartPosition = FormStartPosition.Manual;
            Text = "Results";
        }

        public void UpdateResultCounts(int total, int successes, int failures)
        {
            counts.Text = string.Format("Total: {0}    Succeeded: {1}    Failed: {2}", total, successes, failures);
        }

        public void AddMessage(string user, string type, string message)
        {
            messages.Items.Add(new ListViewItem(new[] { user, type, message }));
        }

        public DialogResult ShowDialogCenteredAt(Point middle)
        {
            // Width and Height are the outer window size. For example, a 500×300 window centred at
            // (800, 600) is placed at (550, 450).
            Location = new Point(middle.X - Width / 2, middle.Y - Height / 2);
            return ShowDialog();
        }
    }
}
