using System;
using System.Runtime.InteropServices;
using NLog;

namespace WELVALIA.Utilities.DomainInfo.Sources
{
    /// <summary>
    /// Reads domain names and GUID through Netapi32 DsRoleGetPrimaryDomainInformation.
    /// </summary>
    public class Source_DsRoleGetPrimaryDomainInformation
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private const int ERROR_SUCCESS = 0;

        private enum PrimaryDomainInfoLevel
        {
            BasicPrimaryDomain = 1,
            UpgradeStatus = 2,
            OperationState = 3
        };

        private enum MachineRole : uint
        {
            DsRole_RoleStandaloneWorkstation,
            DsRole_RoleMemberWorkstation,
            DsRole_RoleStandaloneServer,
            DsRole_RoleMemberServer,
            DsRole_RoleBackupDomainController,
            DsRole_RolePrimaryDomainController,
        }

        [Flags()]
        private enum BasicPrimaryDomainInfoAttributes : uint
        {
            DSROLE_PRIMARY_DOMAIN_GUID_PRESENT = 0x01000000,
            DSROLE_PRIMARY_DS_MIXED_MODE = 0x00000002,
            DSROLE_PRIMARY_DS_RUNNING = 0x00000001,
            DSROLE_PRIMARY_DS_READONLY = 0x00000008,
            DSROLE_UPGRADE_IN_PROGRESS = 0x00000004,
        }

        /// <summary>
        /// The field order and Unicode strings must match the native
        /// DSROLE_PRIMARY_DOMAIN_INFO_BASIC layout, or the marshalling reads garbage.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct BasicPrimaryDomainInfo
        {
            public MachineRole machineRole;
            public BasicPrimaryDomainInfoAttributes flags;
            public string domainNameFlat;
            public string domainNameDns;
            public string domainForestName;
            public Guid domainGloballyUniqueIdentifier;
        }

        [DllImport("Netapi32.dll", CharSet = CharSet.Unicode)]
        static extern int DsRoleGetPrimaryDomainInformation([In] string server, [In] PrimaryDomainInfoLevel infoLevel, out IntPtr buffer);

        [DllImport("Netapi32.dll")]
        static extern void DsRoleFreeMemory([In] IntPtr buffer);

        public static DomainInfoResult GetCurrentDomainInfo()
        {
            Logger.Trace("Getting current domain info using DsRoleGetPrimaryDomainInformation");

            IntPtr buffer;
            // A null server queries the local machine. The buffer is native memory owned by us and
            // freed in finally.
            int errorCode = Source_DsRoleGetPrimaryDomainInformation.DsRoleGetPrimaryDomainInformation(null, PrimaryDomainInfoLevel.BasicPrimaryDomain, out buffer);
            try
            {
                Logger.Trace("Result: {0}", errorCode);

                if (errorCode != ERROR_SUCCESS)
                {
                    throw new System.ComponentModel.Win32Exception(errorCode);
                }

                if (buffer == IntPtr.Zero)
                {
                    throw new Exception("Invalid buffer");
                }

                var basicPrimaryDomainInfo = (BasicPrimaryDomainInfo)Marshal.PtrToStructure(buffer, typeof(BasicPrimaryDomainInfo));
                // No DNS name is treated as not joined, for example a workgroup machine.
                if (basicPrimaryDomainInfo.domainNameDns == null)
                {
                    throw new NotJoinedToDomainException();
                }

                // The GUID counts only when the flag is set and the value is not all zeros.
                var hasGuid = (basicPrimaryDomainInfo.flags & BasicPrimaryDomainInfoAttributes.DSROLE_PRIMARY_DOMAIN_GUID_PRESENT) != 0 &&
                              basicPrimaryDomainInfo.domainGloballyUniqueIdentifier != new Guid();

                return new DomainInfoResult
                {
                    Name_Fqdn = Collections.Option.Create(!string.IsNullOrEmpty(basicPrimaryDomainInfo.domainNameDns) ? basicPrimaryDomainInfo.domainNameDns : null),
                    Name_Netbios = Collections.Option.Create(!string.IsNullOrEmpty(basicPrimaryDomainInfo.domainNameFlat) ? basicPrimaryDomainInfo.domainNameFlat : null),
                    Guid = Collections.Option.Create(hasGuid ? (Guid?)basicPrimaryDomainInfo.domainGloballyUniqueIdentifier : (Guid?)null),
                };
            }
            finally
            {
                // Freed on every path, including the exceptions thrown above, after the strings
                // were copied into managed memory.
                if (buffer != IntPtr.Zero)
                {
                    DsRoleFreeMemory(buffer);
                }
            }
        }
    }
}
