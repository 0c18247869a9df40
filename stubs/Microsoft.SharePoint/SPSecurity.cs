// Stand-in for Microsoft.SharePoint's SPSecurity (SharePoint is not on this machine). Only the
// member the IIS filter calls; there are no SharePoint privileges here, so the code just runs.
namespace Microsoft.SharePoint
{
    public static class SPSecurity
    {
        /// <summary>Code handed to RunWithElevatedPrivileges.</summary>
        public delegate void ElevatedCode();

        /// <summary>Runs the code on the calling thread under the current identity.</summary>
        public static void RunWithElevatedPrivileges(ElevatedCode code)
        {
            if (code == null)
                throw new System.ArgumentNullException(nameof(code));
            code();
        }
    }
}
