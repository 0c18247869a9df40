/*
 * Builds, once per process, the protobuf file descriptor for the licensing session messages and
 * exposes it through Descriptor. The static constructor decodes an embedded serialized descriptor
 * and links it to the identity-verifier descriptor it imports. It then binds CreateSessionRequest
 * and CreateSessionResponse to their parsers and property names.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Pelvefen.Licensing {

  /// <summary>Holder for reflection information generated from pelvefen/licensing/licensing.proto</summary>
  public static partial class LicensingReflection {

    #region Descriptor
    /// <summary>File descriptor for pelvefen/licensing/licensing.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      get { return descriptor; }
    }
    private static pbr::FileDescriptor descriptor;

    static LicensingReflection() {
      // The chunks are joined in order and base64-decoded into the serialized descriptor bytes, so
      // the chunk order is part of the data.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "Ch5lY3AzL2xpY2Vuc2luZy9saWNlbnNpbmcucHJvdG8SDmVjcDMubGljZW5z",
            "aW5nGiBlY3AzL2lhbS9pZGVudGl0eV92ZXJpZmllci5wcm90byJxChRDcmVh",
            "dGVTZXNzaW9uUmVxdWVzdBIxCg52ZXJpZnlfcmVxdWVzdBgBIAEoCzIXLmVj",
            "cDMuaWFtLlZlcmlmeVJlcXVlc3RIABIXCg1yZWZyZXNoX3Rva2VuGAIgASgJ",
            "SABCDQoLc2VjcmV0X3R5cGUiewoVQ3JlYXRlU2Vzc2lvblJlc3BvbnNlEhUK",
            "DXNlc3Npb25fdG9rZW4YASABKAkSGAoQc2Vzc2lvbl92YWxpZF90bxgDIAEo",
            "BBIxCg92ZXJpZnlfcmVzcG9uc2UYAiABKAsyGC5lY3AzLmlhbS5WZXJpZnlS",
            "ZXNwb25zZTJrCglMaWNlbnNpbmcSXgoNQ3JlYXRlU2Vzc2lvbhIkLmVjcDMu",
            "bGljZW5zaW5nLkNyZWF0ZVNlc3Npb25SZXF1ZXN0GiUuZWNwMy5saWNlbnNp",
            "bmcuQ3JlYXRlU2Vzc2lvblJlc3BvbnNlIgBiBnByb3RvMw=="));
      // The dependency array must list every imported descriptor so that type references inside
      // the decoded bytes resolve. "SecretType" names the oneof that holds either VerifyRequest or
      // RefreshToken.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::Pelvefen.Iam.IdentityVerifierReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::Pelvefen.Licensing.CreateSessionRequest), global::Pelvefen.Licensing.CreateSessionRequest.Parser, new[]{ "VerifyRequest", "RefreshToken" }, new[]{ "SecretType" }, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Pelvefen.Licensing.CreateSessionResponse), global::Pelvefen.Licensing.CreateSessionResponse.Parser, new[]{ "SessionToken", "SessionValidTo", "VerifyResponse" }, null, null, null)
          }));
    }
    #endregion

  }
}

#endregion Designer generated code
