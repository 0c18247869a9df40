/*
 * Reports the file version of a named DLL in the hosting web application's bin folder, or null
 * when neither candidate folder exists or the file is absent.
 */
using System;
using System.IO;
using System.Web;
using WELVALIA.Utilities;
using NLog;

namespace WELVALIA.IISFilter.Helper
{
	public static class ApplicationDetectionHelper
	{
		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

		public static Version GetWebApplicationDllVersion(string dllName)
		{
			string appBinPath = Path.Combine(HttpContext.Current.Server.MapPath("~"), "bin");
			// Without a bin folder under the application root, the parent's bin is tried, so root
			// C:\site\app falls back to C:\site\bin.
			if (!Directory.Exists(appBinPath))
			{
				appBinPath = Path.Combine(
					Directory.GetParent(HttpContext.Current.Server.MapPath("~")).FullName,
					"bin");
			}
			if (!Directory.Exists(appBinPath))
			{
				return null;
			}

			var dllInfo = new DllFileInfo(Path.Combine(appBinPath, dllName));
			Version dllVersion = dllInfo.Exists ? dllInfo.Version : null;
			if (dllVersion != null)
			{
				Logger.Trace("Found web application DLL '{0}' with version '{1}'", dllName, dllVersion);
			}
			return dllVersion;
		}
	}
}
