#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Pelvefen.Iam {

  /// <summary>Holder for reflection information generated from pelvefen/iam/credentials_service_provider.proto</summary>
  public static class CredentialsServiceProviderReflection {
    #region Descriptor
    /// <summary>File descriptor for pelvefen/iam/credentials_service_provider.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      // Reading this property triggers the static constructor before the getter runs, so a caller
      // never sees the field unset. If the constructor threw, every later access throws
      // TypeInitializationException instead.
      get { return descriptor; }
    }
    /// <summary>
    /// This field is assigned only in the static constructor and never reassigned afterwards. All
    /// later reads therefore share the same FileDescriptor instance.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// The CLR runs a static constructor exactly once and blocks other threads until it completes.
    /// That lets concurrent first callers of Descriptor build the descriptor without any locking
    /// here.
    /// </summary>
    static CredentialsServiceProviderReflection() {
      // The concatenated chunks form one base64 text whose decoded bytes are the serialized schema
      // of the file. The chunk boundaries carry no meaning, so only the joined string matters.
      // Editing any chunk changes the schema that reflection sees. An invalid character makes
      // FromBase64String throw FormatException, which then surfaces to callers as
      // TypeInitializationException.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "CitlY3AzL2lhbS9jcmVkZW50aWFsc19zZXJ2aWNlX3Byb3ZpZGVyLnByb3Rv",
            "EghlY3AzLmlhbRoeZWNwMy9saWNlbnNpbmcvYXNzaWduZXJzLnByb3RvGiVl",
            "ZGYyL2xpY2Vuc2luZy9wcm9kdWN0X2luc3RhbmNlLnByb3RvIp4CChFWZXJp",
            "ZnlVc2VyUmVxdWVzdBI+CgRob21lGAEgASgLMi4uZWNwMy5pYW0uVmVyaWZ5",
            "VXNlclJlcXVlc3QuSG9tZUF1dGhlbnRpY2F0b3JzSAASRgoIYnVzaW5lc3MY",
            "AiABKAsyMi5lY3AzLmlhbS5WZXJpZnlVc2VyUmVxdWVzdC5CdXNpbmVzc0F1",
            "dGhlbnRpY2F0b3JzSAAaNQoSSG9tZUF1dGhlbnRpY2F0b3JzEg0KBWVtYWls",
            "GAEgASgJEhAKCHBhc3N3b3JkGAIgASgJGjkKFkJ1c2luZXNzQXV0aGVudGlj",
            "YXRvcnMSDQoFZW1haWwYASABKAkSEAoIcGFzc3dvcmQYAiABKAlCDwoNYXV0",
            "aGVudGljYXRvciJSChJWZXJpZnlVc2VyUmVzcG9uc2USEwoLYXNzaWduZXJf",
            "aWQYASABKAkSJwoGY2xhaW1zGAIgAygLMhcuZWNwMy5pYW0uSWRlbnRpdHlD",
            "bGFpbSIeCg9WZXJpZnlMS1JlcXVlc3QSCwoDa2V5GAEgASgJIqcBChBWZXJp",
            "ZnlMS1Jlc3BvbnNlEhUKC2Fzc2lnbmVyX2lkGAEgASgJSAASRwoSY3JlYXRl",
            "X3JlcXVpcmVtZW50GAIgASgLMikuZWNwMy5saWNlbnNpbmcuQ3JlYXRlQXNz",
            "aWduZXJSZXF1aXJlbWVudEgAEicKBmNsYWltcxgDIAMoCzIXLmVjcDMuaWFt",
            "LklkZW50aXR5Q2xhaW1CCgoIcmVzcG9uc2UiZgocVmVyaWZ5UHJvZHVjdElu",
            "c3RhbmNlUmVxdWVzdBJGCg5hdXRoZW50aWNhdG9ycxgBIAEoCzIuLmVkZjIu",
            "bGljZW5zaW5nLlByb2R1Y3RJbnN0YW5jZS5BdXRoZW50aWNhdG9ycyKdAQod",
            "VmVyaWZ5UHJvZHVjdEluc3RhbmNlUmVzcG9uc2USGwoTcHJvZHVjdF9pbnN0",
            "YW5jZV9pZBgBIAEoCRInCgZjbGFpbXMYAiADKAsyFy5lY3AzLmlhbS5JZGVu",
            "dGl0eUNsYWltEhkKD3JlYXNzaWduX25lZWRlZBgDIAEoCEgAEhEKB2RlbGV0",
            "ZWQYBCABKAhIAEIICgZhY3Rpb24iRgobVmVyaWZ5SWRlbnRpdHlDbGFpbXNS",
            "ZXF1ZXN0EicKBmNsYWltcxgBIAMoCzIXLmVjcDMuaWFtLklkZW50aXR5Q2xh",
            "aW0iZgocVmVyaWZ5SWRlbnRpdHlDbGFpbXNSZXNwb25zZRIMCgJvaxgBIAEo",
            "CEgAEhkKD3JlYXNzaWduX25lZWRlZBgCIAEoCEgAEhEKB2RlbGV0ZWQYAyAB",
            "KAhIAEIKCghyZXNwb25zZSIyChRWZXJpZnlTZXJ2aWNlUmVxdWVzdBIKCgJp",
            "ZBgBIAEoCRIOCgZzZWNyZXQYAiABKAkiVAoVVmVyaWZ5U2VydmljZVJlc3Bv",
            "bnNlEhIKCnNlcnZpY2VfaWQYASABKAkSJwoGY2xhaW1zGAIgAygLMhcuZWNw",
            "My5pYW0uSWRlbnRpdHlDbGFpbSJCChxWZXJpZnlMaWNlbnNlVXNlcm5hbWVS",
            "ZXF1ZXN0EhAKCHVzZXJuYW1lGAEgASgJEhAKCHBhc3N3b3JkGAIgASgJIl0K",
            "HVZlcmlmeUxpY2Vuc2VVc2VybmFtZVJlc3BvbnNlEhMKC2Fzc2lnbmVyX2lk",
            "GAEgASgJEicKBmNsYWltcxgCIAMoCzIXLmVjcDMuaWFtLklkZW50aXR5Q2xh",
            "aW0iIwoSVmVyaWZ5VG9rZW5SZXF1ZXN0Eg0KBXRva2VuGAEgASgJIlMKE1Zl",
            "cmlmeVRva2VuUmVzcG9uc2USEwoLYXNzaWduZXJfaWQYASABKAkSJwoGY2xh",
            "aW1zGAIgAygLMhcuZWNwMy5pYW0uSWRlbnRpdHlDbGFpbSJACg1JZGVudGl0",
            "eUNsYWltEgsKA2tleRgBIAEoCRINCgV2YWx1ZRgCIAEoCRITCgtoZWFkZXJf",
            "bmFtZRgDIAEoCSI5Cg5JZGVudGl0eUNsYWltcxInCgZjbGFpbXMYASADKAsy",
            "Fy5lY3AzLmlhbS5JZGVudGl0eUNsYWltMo8FChpDcmVkZW50aWFsc1NlcnZp",
            "Y2VQcm92aWRlchJDCghWZXJpZnlMSxIZLmVjcDMuaWFtLlZlcmlmeUxLUmVx",
            "dWVzdBoaLmVjcDMuaWFtLlZlcmlmeUxLUmVzcG9uc2UiABJJCgpWZXJpZnlV",
            "c2VyEhsuZWNwMy5pYW0uVmVyaWZ5VXNlclJlcXVlc3QaHC5lY3AzLmlhbS5W",
            "ZXJpZnlVc2VyUmVzcG9uc2UiABJqChVWZXJpZnlQcm9kdWN0SW5zdGFuY2US",
            "Ji5lY3AzLmlhbS5WZXJpZnlQcm9kdWN0SW5zdGFuY2VSZXF1ZXN0GicuZWNw",
            "My5pYW0uVmVyaWZ5UHJvZHVjdEluc3RhbmNlUmVzcG9uc2UiABJnChRWZXJp",
            "ZnlJZGVudGl0eUNsYWltcxIlLmVjcDMuaWFtLlZlcmlmeUlkZW50aXR5Q2xh",
            "aW1zUmVxdWVzdBomLmVjcDMuaWFtLlZlcmlmeUlkZW50aXR5Q2xhaW1zUmVz",
            "cG9uc2UiABJSCg1WZXJpZnlTZXJ2aWNlEh4uZWNwMy5pYW0uVmVyaWZ5U2Vy",
            "dmljZVJlcXVlc3QaHy5lY3AzLmlhbS5WZXJpZnlTZXJ2aWNlUmVzcG9uc2Ui",
            "ABJqChVWZXJpZnlMaWNlbnNlVXNlcm5hbWUSJi5lY3AzLmlhbS5WZXJpZnlM",
            "aWNlbnNlVXNlcm5hbWVSZXF1ZXN0GicuZWNwMy5pYW0uVmVyaWZ5TGljZW5z",
            "ZVVzZXJuYW1lUmVzcG9uc2UiABJMCgtWZXJpZnlUb2tlbhIcLmVjcDMuaWFt",
            "LlZlcmlmeVRva2VuUmVxdWVzdBodLmVjcDMuaWFtLlZlcmlmeVRva2VuUmVz",
            "cG9uc2UiAEIkChZzZXJ2aWNlcy5lc2V0LmVjcDMuaWFtQghDcHNQcm90b1AB",
            "YgZwcm90bzM="));
      // The dependency array reads AssignersReflection.Descriptor and
      // ProductInstanceReflection.Descriptor, which runs their static constructors before this
      // descriptor is built. Field types from those imported files can then be resolved. The outer
      // GeneratedClrTypeInfo takes null for top-level enums and lists the messages in declaration
      // order. Each entry gives the type, its parser, the property names in field order, the oneof
      // names, null for enums, and any nested messages. For example, VerifyUserRequest maps its
      // two fields to Home and Business under the oneof Authenticator and nests HomeAuthenticators
      // and BusinessAuthenticators, each with the properties Email and Password.
      // VerifyProductInstanceResponse lists four properties and one oneof, Action.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::Pelvefen.Licensing.AssignersReflection.Descriptor, global::Zalsarel.Licensing.ProductInstanceReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::Pelvefen.Iam.VerifyUserRequest), global::Pelvefen.Iam.VerifyUserRequest.Parser, new[]{ "Home", "Business" }, new[]{ "Authenticator" }, null, new pbr::GeneratedClrTypeInfo[] { new pbr::GeneratedClrTypeInfo(typeof(global::Pelvefen.Iam.VerifyUserRequest.Types.HomeAuthenticators), global::Pelvefen.Iam.VerifyUserRequest.Types.HomeAuthenticators.Parser, new[]{ "Email", "Password" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Pelvefen.Iam.VerifyUserRequest.Types.BusinessAuthenticators), global::Pelvefen.Iam.VerifyUserRequest.Types.BusinessAuthenticators.Parser, new[]{ "Email", "Password" }, null, null, null)}),
            new pbr::GeneratedClrTypeInfo(typeof(global::Pelvefen.Iam.VerifyUserResponse), global::Pelvefen.Iam.VerifyUserResponse.Parser, new[]{ "AssignerId", "Claims" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Pelvefen.Iam.VerifyLKRequest), global::Pelvefen.Iam.VerifyLKRequest.Parser, new[]{ "Key" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Pelvefen.Iam.VerifyLKResponse), global::Pelvefen.Iam.VerifyLKResponse.Parser, new[]{ "AssignerId", "CreateRequirement", "Claims" }, new[]{ "Response" }, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Pelvefen.Iam.VerifyProductInstanceRequest), global::Pelvefen.Iam.VerifyProductInstanceRequest.Parser, new[]{ "Authenticators" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Pelvefen.Iam.VerifyProductInstanceResponse), global::Pelvefen.Iam.VerifyProductInstanceResponse.Parser, new[]{ "ProductInstanceId", "Claims", "ReassignNeeded", "Deleted" }, new[]{ "Action" }, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Pelvefen.Iam.VerifyIdentityClaimsRequest), global::Pelvefen.Iam.VerifyIdentityClaimsRequest.Parser, new[]{ "Claims" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Pelvefen.Iam.VerifyIdentityClaimsResponse), global::Pelvefen.Iam.VerifyIdentityClaimsResponse.Parser, new[]{ "Ok", "ReassignNeeded", "Deleted" }, new[]{ "Response" }, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Pelvefen.Iam.VerifyServiceRequest), global::Pelvefen.Iam.VerifyServiceRequest.Parser, new[]{ "Id", "Secret" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Pelvefen.Iam.VerifyServiceResponse), global::Pelvefen.Iam.VerifyServiceResponse.Parser, new[]{ "ServiceId", "Claims" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Pelvefen.Iam.VerifyLicenseUsernameRequest), global::Pelvefen.Iam.VerifyLicenseUsernameRequest.Parser, new[]{ "Username", "Password" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Pelvefen.Iam.VerifyLicenseUsernameResponse), global::Pelvefen.Iam.VerifyLicenseUsernameResponse.Parser, new[]{ "AssignerId", "Claims" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Pelvefen.Iam.VerifyTokenRequest), global::Pelvefen.Iam.VerifyTokenRequest.Parser, new[]{ "Token" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Pelvefen.Iam.VerifyTokenResponse), global::Pelvefen.Iam.VerifyTokenResponse.Parser, new[]{ "AssignerId", "Claims" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Pelvefen.Iam.IdentityClaim), global::Pelvefen.Iam.IdentityClaim.Parser, new[]{ "Key", "Value", "HeaderName" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Pelvefen.Iam.IdentityClaims), global::Pelvefen.Iam.IdentityClaims.Parser, new[]{ "Claims" }, null, null, null)
          }));
    }
    #endregion
  }
}

#endregion Designer generated code
