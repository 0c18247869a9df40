/*
 * Grants or revokes one named account right for an account given either as a Principal or as an
 * account name, through the local security policy API. The constructor opens the local policy with
 * rights to create accounts and look up names, and keeps that handle for every call. The name
 * overloads translate the name to a SID first. Every call passes the SID in binary form and the
 * right as a counted UTF-16 string. Nonzero status codes are converted to Win32 errors and thrown.
 * Dispose closes the handle once; a second call does nothing.
 */
using System;
using System.ComponentModel;
using System.DirectoryServices.AccountManagement;
using System.Runtime.InteropServices;
using System.Security.Principal;

namespace WELVALIA.Utilities.Network
{
    /// <summary>
    /// Grants and revokes account rights (e.g. "SeServiceLogonRight") through the local LSA
    /// policy. The policy handle is held until Dispose.
    /// </summary>
    public class LsaWrapper : IDisposable
    {
        private const uint POLICY_CREATE_ACCOUNT = 0x00000010;
        private const uint POLICY_LOOKUP_NAMES = 0x00000800;
        /// <summary>
        /// The NTSTATUS returned when the account has no rights entry to remove from;
        /// RemovePrivileges treats it as success.
        /// </summary>
        private const uint STATUS_OBJECT_NAME_NOT_FOUND = 0xC0000034;

        [DllImport("advapi32.dll", SetLastError = true, PreserveSig = true)]
        private static extern uint LsaOpenPolicy(IntPtr systemName, ref LSA_OBJECT_ATTRIBUTES objectAttributes, uint desiredAccess, out IntPtr policyHandle);

        [DllImport("advapi32.dll", SetLastError = true, PreserveSig = true)]
        private static extern uint LsaAddAccountRights(IntPtr policyHandle, byte[] accountSid, LSA_UNICODE_STRING[] userRights, int countOfRights);

        [DllImport("advapi32.dll", SetLastError = true, PreserveSig = true)]
        private static extern uint LsaRemoveAccountRights(IntPtr policyHandle, byte[] accountSid, bool allRights, LSA_UNICODE_STRING[] userRights, int countOfRights);

        [DllImport("advapi32.dll")]
        private static extern uint LsaClose(IntPtr policyHandle);

        [DllImport("advapi32.dll")]
        private static extern int LsaNtStatusToWinError(uint status);

        private IntPtr policyHandle;

        public LsaWrapper()
        {
            // Only Length is set, and the rest of the structure is left zeroed; IntPtr.Zero as the
            // system name opens the policy of the local machine.
            var attributes = new LSA_OBJECT_ATTRIBUTES
            {
                Length = Marshal.SizeOf(typeof(LSA_OBJECT_ATTRIBUTES))
            };
            // If opening fails, the constructor throws and no handle is kept.
            CheckStatus(LsaOpenPolicy(IntPtr.Zero, ref attributes, POLICY_CREATE_ACCOUNT | POLICY_LOOKUP_NAMES, out policyHandle));
        }

        public void AddPrivileges(Principal principal, string privilege)
        {
            AddPrivileges(principal.Sid, privilege);
        }

        public void AddPrivileges(string accountName, string privilege)
        {
            AddPrivileges(SidFromName(accountName), privilege);
        }

        public void RemovePrivileges(Principal principal, string privilege)
        {
            RemovePrivileges(principal.Sid, privilege);
        }

        public void RemovePrivileges(string accountName, string privilege)
        {
            RemovePrivileges(SidFromName(accountName), privilege);
        }

        private void AddPrivileges(SecurityIdentifier sid, string privilege)
        {
            // One right per call, so the count is 1; LsaAddAccountRights creates the account's
            // policy entry if it has none, which is why POLICY_CREATE_ACCOUNT is requested.
            CheckStatus(LsaAddAccountRights(policyHandle, SidBytes(sid), new[] { ToLsaString(privilege) }, 1));
        }

        /// <summary>
        /// An account that holds no rights at all is left as it is.
        /// </summary>
        private void RemovePrivileges(SecurityIdentifier sid, string privilege)
        {
            // With allRights false, only the named right is removed and the account keeps its
            // others.
            var status = LsaRemoveAccountRights(policyHandle, SidBytes(sid), false, new[] { ToLsaString(privilege) }, 1);
            if (status != STATUS_OBJECT_NAME_NOT_FOUND)
                CheckStatus(status);
        }

        private static SecurityIdentifier SidFromName(string accountName)
        {
            // Translate throws IdentityNotMappedException when the name resolves to no account.
            return (SecurityIdentifier)new NTAccount(accountName).Translate(typeof(SecurityIdentifier));
        }

        private static byte[] SidBytes(SecurityIdentifier sid)
        {
            // The LSA calls take a SID in its binary form, so the buffer is sized by BinaryLength.
            var bytes = new byte[sid.BinaryLength];
            sid.GetBinaryForm(bytes, 0);
            return bytes;
        }

        private static LSA_UNICODE_STRING ToLsaString(string value)
        {
            // Lengths are in bytes, not characters: for the 19-character "SeServiceLogonRight",
            // Length is 38 and MaximumLength is 40, which includes a terminator.
            return new LSA_UNICODE_STRING
            {
                Buffer = value,
                Length = (ushort)(value.Length * UnicodeEncodingCharSize),
                MaximumLength = (ushort)((value.Length + 1) * UnicodeEncodingCharSize)
            };
        }

        private const int UnicodeEncodingCharSize = 2;

        private static void CheckStatus(uint status)
        {
            // Zero is success; any other status goes through LsaNtStatusToWinError, so the
            // exception carries the matching Win32 message.
            if (status != 0)
                throw new Win32Exception(LsaNtStatusToWinError(status));
        }

        public void Dispose()
        {
            // Resetting the handle after closing makes a second Dispose a no-op.
            if (policyHandle != IntPtr.Zero)
            {
                LsaClose(policyHandle);
                policyHandle = IntPtr.Zero;
            }
        }
    }
}
