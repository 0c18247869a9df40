/*
 * Gets facts about AD FS on the local machine: the account that the "adfssrv" Windows service runs
 * under, found through a WMI query, and whether this server is a secondary, found by running a
 * PowerShell command. ADFSRegistrationInfo only carries an ADFSVersion value.
 */
using WELVALIA.Utilities;
using System;
using System.Linq;
using System.Management;

namespace WELVALIA.Installer.Shared.Utilities
{
    public class ADFSHelper
    {
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        public static string GetADFSServiceUserName()
        {
            return GetServiceUserName("adfssrv");
        }

        /// <summary>
        /// Returns null unless exactly one service matches. The name is quoted and escaped by
        /// WmiHelper before it is put into the WQL query.
        /// </summary>
        private static string GetServiceUserName(string serviceName)
        {
            string queryString = string.Format(@"select startname from Win32_Service where name = {0}", WmiHelper.QuoteAndEscapeWmiParam(serviceName));
            using (ManagementObjectSearcher resultSearcher = new ManagementObjectSearcher(new SelectQuery(queryString)))
            {
                using (ManagementObjectCollection results = resultSearcher.Get())
                {

                    if (results.Count != 1)
                    {
                        return null;
                    }
                    var testResult = (from ManagementObject queryObj in results
                                      select queryObj
                               ).First();


                    return testResult["startname"].ToString();
                }
            }
        }

        /// <summary>
        /// The command's output is not inspected: exit code 0 alone counts as a secondary server,
        /// and any other exit code counts as not secondary.
        /// </summary>
        public static bool IsSecondaryServer()
        {
            String command = "Get-AdfsSyncProperties | select -expand PrimaryComputerName";
            Logger.Trace("Checking if is secondary AD FS server using command: {0}", command);
            var result = ExternalCommandExecution.Run_PowerShell(command);
            Logger.Trace("Result: exit code {0}, standard error output {1}: ", result.ExitCode, result.StandardError);
            return (result.ExitCode == 0);
        }
    }

    /// <summary>
    /// A holder whose ADFSVersion is set only by the constructor.
    /// </summary>
    public class ADFSRegistrationInfo
    {
        public ADFSRegistrationInfo(ADFSVersion adfsVersion)
        {
            this.ADFSVersion = adfsVersion;
        }
        public ADFSVersion ADFSVersion { get; private set; }
    }

}
