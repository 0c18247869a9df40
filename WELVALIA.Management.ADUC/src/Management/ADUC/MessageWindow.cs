/*
 * A fixed-size dialog that shows a title and read-only text. Once shown, it stays on top and puts
 * focus on its OK button.
 */
using System;
using System.Windows.Forms;

namespace WELVALIA.Management.ADUC
{
	public partial class MessageWindow : Form
	{
		public MessageWindow(string title, string text)
		{
			InitializeComponent();
			Text = title;
			Message.Text = text;
		}

		private void button_Click(object sender, EventArgs e)
		{
			Close();
		}

		private void MessageWindow_Shown(object sender, EventArgs e)
		{
			TopMost = true;
			ActiveControl = Button;
		}
	}
}
