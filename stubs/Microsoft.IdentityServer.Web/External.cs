// Stand-in for the external authentication part of AD FS's Microsoft.IdentityServer.Web
// (AD FS is not on this machine): the interfaces an external authentication adapter implements
// or is handed, and the exception it reports errors with. A host that plays AD FS implements
// IAuthenticationContext, IProofData and IAuthenticationMethodConfigData itself.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Claims;

namespace Microsoft.IdentityServer.Web.Authentication.External
{
    /// <summary>An external authentication provider as AD FS drives it.</summary>
    public interface IAuthenticationAdapter
    {
        IAuthenticationAdapterMetadata Metadata { get; }

        IAdapterPresentation BeginAuthentication(Claim identityClaim, HttpListenerRequest request, IAuthenticationContext context);

        bool IsAvailableForUser(Claim identityClaim, IAuthenticationContext context);

        void OnAuthenticationPipelineLoad(IAuthenticationMethodConfigData configData);

        void OnAuthenticationPipelineUnload();

        IAdapterPresentation OnError(HttpListenerRequest request, ExternalAuthenticationException ex);

        IAdapterPresentation TryEndAuthentication(IAuthenticationContext context, IProofData proofData, HttpListenerRequest request, out Claim[] claims);
    }

    /// <summary>Describes the adapter to AD FS.</summary>
    public interface IAuthenticationAdapterMetadata
    {
        string AdminName { get; }
        string[] AuthenticationMethods { get; }
        int[] AvailableLcids { get; }
        Dictionary<int, string> Descriptions { get; }
        Dictionary<int, string> FriendlyNames { get; }
        string[] IdentityClaims { get; }
        bool RequiresIdentity { get; }
    }

    /// <summary>What the adapter shows; the page title for a language.</summary>
    public interface IAdapterPresentation
    {
        string GetPageTitle(int lcid);
    }

    /// <summary>A presentation that puts HTML into the sign-in page.</summary>
    public interface IAdapterPresentationForm : IAdapterPresentation
    {
        string GetFormHtml(int lcid);

        string GetFormPreRenderHtml(int lcid);
    }

    /// <summary>The state AD FS keeps for one authentication between requests.</summary>
    public interface IAuthenticationContext
    {
        string ActivityId { get; }
        string ContextId { get; }
        Dictionary<string, object> Data { get; }
        int Lcid { get; }
    }

    /// <summary>The values posted back from the adapter's form.</summary>
    public interface IProofData
    {
        IDictionary<string, object> Properties { get; }
    }

    /// <summary>The configuration data registered with the adapter, if any.</summary>
    public interface IAuthenticationMethodConfigData
    {
        Stream Data { get; }
    }

    /// <summary>Raised by an adapter to report a failed authentication.</summary>
    public class ExternalAuthenticationException : Exception
    {
        public ExternalAuthenticationException() { }

        public ExternalAuthenticationException(string message) : base(message) { }

        public ExternalAuthenticationException(string message, Exception innerException) : base(message, innerException) { }

        public ExternalAuthenticationException(string message, IAuthenticationContext context) : base(message)
        {
            Context = context;
        }

        /// <summary>The authentication the error belongs to; may be null.</summary>
        public IAuthenticationContext Context { get; }
    }
}
