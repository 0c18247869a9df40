// Stand-in for System.DirectoryServices.AccountManagement, which Mono lacks. The code compiles
// against the .NET Framework assembly; under Mono this one is loaded instead, so that the types
// naming principals can load. There is no Active Directory here: every directory call refuses.
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Security.Principal;

[assembly: AssemblyVersion("4.0.0.0")]

namespace System.DirectoryServices.AccountManagement
{
    public enum ContextType { Machine = 0, Domain = 1, ApplicationDirectory = 2 }

    [Flags]
    public enum ContextOptions { Negotiate = 1, SimpleBind = 2, SecureSocketLayer = 4, Signing = 8, Sealing = 16, ServerBind = 32 }

    public enum IdentityType { SamAccountName = 0, Name = 1, UserPrincipalName = 2, DistinguishedName = 3, Sid = 4, Guid = 5 }

    public enum GroupScope { Local = 0, Global = 1, Universal = 2 }

    internal static class NoDirectory
    {
        internal static Exception Refuse()
        {
            return new PlatformNotSupportedException("Active Directory (System.DirectoryServices.AccountManagement) is not available on this platform.");
        }
    }

    public class PrincipalContext : IDisposable
    {
        /// <summary>
        /// Throws for Machine contexts too, which the .NET Framework class serves from the local
        /// machine without Active Directory.
        /// </summary>
        public PrincipalContext(ContextType contextType, string name, string container, ContextOptions options) { throw NoDirectory.Refuse(); }
        public PrincipalContext(ContextType contextType, string name, string container, ContextOptions options, string userName, string password) { throw NoDirectory.Refuse(); }
        public string Name { get { throw NoDirectory.Refuse(); } }
        public bool ValidateCredentials(string userName, string password) { throw NoDirectory.Refuse(); }
        public bool ValidateCredentials(string userName, string password, ContextOptions options) { throw NoDirectory.Refuse(); }
        public void Dispose() { }
    }

    public abstract class Principal : IDisposable
    {
        public PrincipalContext Context { get { throw NoDirectory.Refuse(); } }
        public string DisplayName { get { throw NoDirectory.Refuse(); } set { throw NoDirectory.Refuse(); } }
        public string DistinguishedName { get { throw NoDirectory.Refuse(); } }
        public string Name { get { throw NoDirectory.Refuse(); } set { throw NoDirectory.Refuse(); } }
        public string SamAccountName { get { throw NoDirectory.Refuse(); } set { throw NoDirectory.Refuse(); } }
        public SecurityIdentifier Sid { get { throw NoDirectory.Refuse(); } }
        public string Description { get { throw NoDirectory.Refuse(); } set { throw NoDirectory.Refuse(); } }
        public object GetUnderlyingObject() { throw NoDirectory.Refuse(); }
        public bool IsMemberOf(GroupPrincipal group) { throw NoDirectory.Refuse(); }
        public void Save() { throw NoDirectory.Refuse(); }
        public void Dispose() { }
    }

    public class AuthenticablePrincipal : Principal
    {
    }

    public class UserPrincipal : AuthenticablePrincipal
    {
        public static UserPrincipal FindByIdentity(PrincipalContext context, string identityValue) { throw NoDirectory.Refuse(); }
        public static UserPrincipal FindByIdentity(PrincipalContext context, IdentityType identityType, string identityValue) { throw NoDirectory.Refuse(); }
    }

    public class ComputerPrincipal : AuthenticablePrincipal
    {
        public static ComputerPrincipal FindByIdentity(PrincipalContext context, string identityValue) { throw NoDirectory.Refuse(); }
        public static ComputerPrincipal FindByIdentity(PrincipalContext context, IdentityType identityType, string identityValue) { throw NoDirectory.Refuse(); }
    }

    public class GroupPrincipal : Principal
    {
        /// <summary>
        /// The .NET Framework constructor only builds an unsaved group and reaches the directory at
        /// Save; this one throws at once.
        /// </summary>
        public GroupPrincipal(PrincipalContext context) { throw NoDirectory.Refuse(); }
        public GroupPrincipal(PrincipalContext context, string samAccountName) { throw NoDirectory.Refuse(); }
        public static GroupPrincipal FindByIdentity(PrincipalContext context, string identityValue) { throw NoDirectory.Refuse(); }
        public static GroupPrincipal FindByIdentity(PrincipalContext context, IdentityType identityType, string identityValue) { throw NoDirectory.Refuse(); }
        public PrincipalCollection Members { get { throw NoDirectory.Refuse(); } }
        public Nullable<GroupScope> GroupScope { get { throw NoDirectory.Refuse(); } set { throw NoDirectory.Refuse(); } }
        public Nullable<bool> IsSecurityGroup { get { throw NoDirectory.Refuse(); } set { throw NoDirectory.Refuse(); } }
        public PrincipalSearchResult<Principal> GetMembers() { throw NoDirectory.Refuse(); }
        public PrincipalSearchResult<Principal> GetMembers(bool recursive) { throw NoDirectory.Refuse(); }
    }

    public class PrincipalCollection : ICollection<Principal>
    {
        private PrincipalCollection() { }
        public int Count { get { throw NoDirectory.Refuse(); } }
        public bool IsReadOnly { get { return false; } }
        public void Add(Principal principal) { throw NoDirectory.Refuse(); }
        public void Add(UserPrincipal user) { throw NoDirectory.Refuse(); }
        public void Add(GroupPrincipal group) { throw NoDirectory.Refuse(); }
        public void Add(ComputerPrincipal computer) { throw NoDirectory.Refuse(); }
        public bool Remove(Principal principal) { throw NoDirectory.Refuse(); }
        public bool Remove(UserPrincipal user) { throw NoDirectory.Refuse(); }
        public bool Remove(GroupPrincipal group) { throw NoDirectory.Refuse(); }
        public bool Remove(ComputerPrincipal computer) { throw NoDirectory.Refuse(); }
        public bool Contains(Principal principal) { throw NoDirectory.Refuse(); }
        public void Clear() { throw NoDirectory.Refuse(); }
        public void CopyTo(Principal[] array, int index) { throw NoDirectory.Refuse(); }
        public IEnumerator<Principal> GetEnumerator() { throw NoDirectory.Refuse(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class PrincipalSearchResult<T> : IEnumerable<T>, IDisposable
    {
        private PrincipalSearchResult() { }
        public IEnumerator<T> GetEnumerator() { throw NoDirectory.Refuse(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
        public void Dispose() { }
    }
}
