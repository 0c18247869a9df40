using System.Drawing;
using System.Windows.Forms;

namespace WELVALIA.Management.ADUC 
{
	public partial class ProgressWindow : Form
	{
		bool _mayClose;
		const int ProgressOffset = 10;

		public ProgressWindow()
		{
			InitializeComponent();
			Reset();
		}

		/// <summary>
		/// Each step is ProgressOffset units on top of the starting 5. For example, 3 steps gives
		/// Maximum 35, which reads back as 3.
		/// </summary>
		public int TotalSteps
		{
			get { return (progressBar.Maximum - 5) / ProgressOffset; }
			set { progressBar.Maximum = value * ProgressOffset + 5; }
		}

		public void Reset()
		{
			progressBar.Value = 5; // extra offset to prevent moving progress bar
		}

		/// <summary>
		/// Going past TotalSteps throws, since a ProgressBar Value may not exceed Maximum.
		/// </summary>
		public void Increment(int n = 1)
		{
			// don't form blocking during asynch calls and on whole progress window
			// first time increment usually prolongs floading
			progressBar.Value += n * ProgressOffset;
			Application.DoEvents();
		}

		public void ShowCenteredAt(Point middle)
		{
			Point location = new Point(middle.X - Width/2, middle.Y - Height/2);
			ShowAt(location);
		}

		public void ShowAt(Point location)
		{
			Location = location;
			Show();
			Application.DoEvents();
		}

		/// <summary>
		/// This is the only way to close the window. Any other close request is cancelled in
		/// FormClosing.
		/// </summary>
		new public void Close()
		{
			_mayClose = true;
			base.Close();
		}

		private void ProgressWindow_FormClosing(object sender, FormClosingEventArgs e)
		{
			e.Cancel = !_mayClose;
		}
	}
}
