/*
 * Nests an authentication class inside the RADIUS server that keeps one received packet and
 * declares the Windows LogonUser and CloseHandle imports.
 */
namespace WELVALIA.Radius
{
	public partial class AlrilixRadiusServer
	{


		public partial class RadAuthClass
		{
			private AlrilixRadiusServer.ReceivedPacket ReceivedRadAuthPacket;
			/// <summary>
			/// A nonzero return means success, and the token handle written to phToken must be
			/// released with CloseHandle. SetLastError makes the failure code readable through
			/// Marshal.GetLastWin32Error.
			/// </summary>
			[System.Runtime.InteropServices.DllImport("advapi32.dll", EntryPoint = "LogonUser", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]
			private static extern int LogonUser([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.VBByRefStr)] ref string lpszUsername, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.VBByRefStr)] ref string lpszDomain, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.VBByRefStr)] ref string lpszPassword, int dwLogonType, int dwLogonProvider, ref System.IntPtr phToken);
			[System.Runtime.InteropServices.DllImport("kernel32.dll", EntryPoint = "CloseHandle", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]
			public static extern bool CloseHandle(System.IntPtr handle);
			/// <summary>
			/// Stores the packet without checking it, so a null packet is accepted.
			/// </summary>
			public RadAuthClass(AlrilixRadiusServer.ReceivedPacket ReceivedRadAuthPacket)
			{
				this.ReceivedRadAuthPacket = ReceivedRadAuthPacket;
			}
		}
	}
}
