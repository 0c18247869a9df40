/*
 * Wraps UI actions with shared behaviour: a wait cursor, catching and logging exceptions, and a
 * progress window placed over a control. WithErrorHandling turns any exception into a message
 * string and passes it to an optional display callback. JustLogAndContinue passes a no-op
 * callback, so failures are only logged.
 */
using System;
using System.DirectoryServices;
using System.Drawing;
using System.Net.Security;
using System.Windows.Forms;
using WELVALIA.Services.Connector;
using WELVALIA.Services.Interfaces.Exceptions;
using NLog;

namespace WELVALIA.Management.ADUC
{
	public static class ErrorManager
	{
		static readonly Logger Logger = LogManager.GetCurrentClassLogger();

		public static void WithLoadingIndicator(Action f)
		{
			var old = Cursor.Current;
			Cursor.Current = Cursors.WaitCursor;
			// DoEvents pumps pending messages so the wait cursor is painted before f occupies the
			// UI thread.
			Application.DoEvents();

			f();

			Cursor.Current = old;
			Application.DoEvents();
		}

			
		public static void JustLogAndContinue(Action f)
		{
			WithErrorHandling(f, str => { }); // only log
		}

		public static void WithErrorHandling(Action f, Action<string> showErrorFunc)
		{
			try
			{
				f();
			}
			catch (WelvaliaFailed2FA)
			{
				// A 2FA failure is reported with this fixed text instead of the exception's own
				// message.
				var error = "Two factor authentication is not supported in ADUC. When using account with 2FA enabled, please use Web Console.";
				Logger.Error(error);
				showErrorFunc?.Invoke(error);
			}
			catch (WelvaliaException ex)
			{
				string error = ex.Message;
				Logger.Error(error);
				showErrorFunc?.Invoke(error);
			}
			catch (Exception ex)
			{
				string error = "Error in WELVALIA Management. " + ex.GetType() + "(" + ex.Message + ")";
				Logger.Error(error);
				// Logs only the inner exception's message and stack trace, or "Nothing" when there
				// is no inner exception.
				Logger.Error("Inner exception contains the following: {0}", ex.InnerException != null ? ex.InnerException.Message : "Nothing");
				Logger.Error("Stack trace contains the following: {0}", ex.InnerException != null ? ex.InnerException.StackTrace : "Nothing");
				showErrorFunc?.Invoke(error);
			}
		}

		public static void WithProgressWindow(Control parentControl, int totalSteps, Action<ProgressWindow> f)
		{
			var progressWindow = new ProgressWindow();

			progressWindow.TotalSteps = totalSteps;
			using (progressWindow)
			{
				// X is Left + Width/2, while Y halves the sum of Top and Height, and the result is
				// then converted to screen coordinates. For example, Left 0, Width 400, Top 20 and
				// Height 300 give the point (200, 160).
				var middle = parentControl.PointToScreen(new Point(parentControl.Left + parentControl.Width / 2, (parentControl.Top + parentControl.Height) / 2));
				progressWindow.ShowCenteredAt(middle);
				f(progressWindow);
				// ProgressWindow.Close sets the flag its FormClosing handler checks, so the window
				// can actually close. If f throws, this call is skipped, but the using block still
				// disposes the window.
				progressWindow.Close();
			}
		}
	}
}
