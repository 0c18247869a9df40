/*
 * Defines the protobuf descriptor registry for the identity-verifier messages and the
 * VerifyRequest message, which carries one Authenticators submessage. The static constructor of
 * IdentityVerifierReflection builds a FileDescriptor from embedded serialized bytes, plus the
 * descriptor it depends on from AssignersReflection. It also links each CLR message type to its
 * parser, property names, oneof names and nested types. VerifyRequest finds its own descriptor by
 * position in that registry. Its WriteTo and CalculateSize produce the wire form, and MergeFrom
 * reads it back, keeping unrecognized fields in _unknownFields so they survive a round trip.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Pelvefen.Iam {

  /// <summary>Holder for reflection information generated from pelvefen/iam/identity_verifier.proto</summary>
  public static class IdentityVerifierReflection {
    #region Descriptor
    /// <summary>
    /// Assigned once by the static constructor, so the first read of Descriptor runs that
    /// constructor and later reads return the same instance.
    /// </summary>
    private static pbr::FileDescriptor descriptor;
    public static pbr::FileDescriptor Descriptor {
      get { return descriptor; }
    }

    static IdentityVerifierReflection() {
      // Decodes the Base64 text into descriptor bytes and links them against
      // AssignersReflection.Descriptor, which runs that class's own static setup on first access.
      // The type-info tree must follow the descriptor's message order. In each entry, the property
      // names must follow field order, and the oneof names come next: "VerifyResponseType" on
      // VerifyResponse and "AuthType" on Authenticators. The nested entries cover the Types
      // classes, and GetKeysResponse.Key also registers its Type enum.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(global::System.Convert.FromBase64String(
          string.Concat(
            "CiBlY3AzL2lhbS9pZGVudGl0eV92ZXJpZmllci5wcm90bxIIZWNwMy5pYW0a",
            "HmVjcDMvbGljZW5zaW5nL2Fzc2lnbmVycy5wcm90byJBCg1WZXJpZnlSZXF1",
            "ZXN0EjAKDmF1dGhlbnRpY2F0b3JzGAEgASgLMhguZWNwMy5pYW0uQXV0aGVu",
            "dGljYXRvcnMimwQKDlZlcmlmeVJlc3BvbnNlEjMKB3N1Y2Nlc3MYASABKAsy",
            "IC5lY3AzLmlhbS5WZXJpZnlSZXNwb25zZS5TdWNjZXNzSAASQgoPYWN0aW9u",
            "X3JlcXVpcmVkGAIgASgLMicuZWNwMy5pYW0uVmVyaWZ5UmVzcG9uc2UuQWN0",
            "aW9uUmVxdWlyZWRIABIYCg5ub3Rfc3VjY2Vzc2Z1bBgDIAEoCEgAGpABCgdT",
            "dWNjZXNzEhYKDmlkZW50aXR5X3Rva2VuGAEgASgJEhUKDXJlZnJlc2hfdG9r",
            "ZW4YAiABKAkSFQoLYXNzaWduZXJfaWQYAyABKAlIABIdChNwcm9kdWN0X2lu",
            "c3RhbmNlX2lkGAQgASgJSAASFAoKc2VydmljZV9pZBgFIAEoCUgAQgoKCGlk",
            "ZW50aXR5GsoBCg5BY3Rpb25SZXF1aXJlZBIWCg5pZGVudGl0eV90b2tlbhgB",
            "IAEoCRIVCg1yZWZyZXNoX3Rva2VuGAUgASgJEkUKEmNyZWF0ZV9yZXF1aXJl",
            "bWVudBgCIAEoCzIpLmVjcDMubGljZW5zaW5nLkNyZWF0ZUFzc2lnbmVyUmVx",
            "dWlyZW1lbnQSIQoZcHJvZHVjdF9pbnN0YW5jZV9yZWFzc2lnbhgDIAEoCBIf",
            "Chdwcm9kdWN0X2luc3RhbmNlX2RlbGV0ZRgEIAEoCEIWChR2ZXJpZnlfcmVz",
            "cG9uc2VfdHlwZSIoCg9Jc3N1ZU5ld1JlcXVlc3QSFQoNcmVmcmVzaF90b2tl",
            "bhgBIAEoCSIqChBJc3N1ZU5ld1Jlc3BvbnNlEhYKDmlkZW50aXR5X3Rva2Vu",
            "GAEgASgJIvgFCg5BdXRoZW50aWNhdG9ycxI6CgtsaWNlbnNlX2tleRgBIAEo",
            "CzIjLmVjcDMuaWFtLkF1dGhlbnRpY2F0b3JzLkxpY2Vuc2VLZXlIABI+Cg1i",
            "dXNpbmVzc191c2VyGAIgASgLMiUuZWNwMy5pYW0uQXV0aGVudGljYXRvcnMu",
            "QnVzaW5lc3NVc2VySAASNgoJaG9tZV91c2VyGAMgASgLMiEuZWNwMy5pYW0u",
            "QXV0aGVudGljYXRvcnMuSG9tZVVzZXJIABJNChllbnJvbGxlZF9wcm9kdWN0",
            "X2luc3RhbmNlGAQgASgLMiguZWNwMy5pYW0uQXV0aGVudGljYXRvcnMuUHJv",
            "ZHVjdEluc3RhbmNlSAASMwoHc2VydmljZRgFIAEoCzIgLmVjcDMuaWFtLkF1",
            "dGhlbnRpY2F0b3JzLlNlcnZpY2VIABJHChBsaWNlbnNlX3VzZXJuYW1lGAYg",
            "ASgLMisuZWNwMy5pYW0uQXV0aGVudGljYXRvcnMuTGljZW5zZVVzZXJuYW1l",
            "UHdkSAASLwoFdG9rZW4YByABKAsyHi5lY3AzLmlhbS5BdXRoZW50aWNhdG9y",
            "cy5Ub2tlbkgAGiEKCkxpY2Vuc2VLZXkSEwoLbGljZW5zZV9rZXkYASABKAka",
            "LwoMQnVzaW5lc3NVc2VyEg0KBWVtYWlsGAEgASgJEhAKCHBhc3N3b3JkGAIg",
            "ASgJGisKCEhvbWVVc2VyEg0KBWVtYWlsGAEgASgJEhAKCHBhc3N3b3JkGAIg",
            "ASgJGi0KD1Byb2R1Y3RJbnN0YW5jZRIKCgJpZBgBIAEoCRIOCgZzZWNyZXQY",
            "AiABKAkaJQoHU2VydmljZRIKCgJpZBgBIAEoCRIOCgZzZWNyZXQYAiABKAka",
            "OAoSTGljZW5zZVVzZXJuYW1lUHdkEhAKCHVzZXJuYW1lGAEgASgJEhAKCHBh",
            "c3N3b3JkGAIgASgJGhYKBVRva2VuEg0KBXRva2VuGAEgASgJQgsKCWF1dGhf",
            "dHlwZSIQCg5HZXRLZXlzUmVxdWVzdCKyAQoPR2V0S2V5c1Jlc3BvbnNlEg8K",
            "B2p3a19zZXQYASABKAkSKwoEa2V5cxgCIAMoCzIdLmVjcDMuaWFtLkdldEtl",
            "eXNSZXNwb25zZS5LZXkaYQoDS2V5EgoKAmlkGAEgASgJEjAKBHR5cGUYAiAB",
            "KA4yIi5lY3AzLmlhbS5HZXRLZXlzUmVzcG9uc2UuS2V5LlR5cGUSCwoDcGVt",
            "GAMgASgJIg8KBFR5cGUSBwoDUlNBEAAy2AEKEElkZW50aXR5VmVyaWZpZXIS",
            "PQoGVmVyaWZ5EhcuZWNwMy5pYW0uVmVyaWZ5UmVxdWVzdBoYLmVjcDMuaWFt",
            "LlZlcmlmeVJlc3BvbnNlIgASQwoISXNzdWVOZXcSGS5lY3AzLmlhbS5Jc3N1",
            "ZU5ld1JlcXVlc3QaGi5lY3AzLmlhbS5Jc3N1ZU5ld1Jlc3BvbnNlIgASQAoH",
            "R2V0S2V5cxIYLmVjcDMuaWFtLkdldEtleXNSZXF1ZXN0GhkuZWNwMy5pYW0u",
            "R2V0S2V5c1Jlc3BvbnNlIgBCMQoWc2VydmljZXMuZXNldC5lY3AzLmlhbUIV",
            "SWRlbnRpdHlWZXJpZmllclByb3RvUAFiBnByb3RvMw==")),
          new pbr::FileDescriptor[] { global::Pelvefen.Licensing.AssignersReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::Pelvefen.Iam.VerifyRequest), global::Pelvefen.Iam.VerifyRequest.Parser, new[]{ "Authenticators" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Pelvefen.Iam.VerifyResponse), global::Pelvefen.Iam.VerifyResponse.Parser, new[]{ "Success", "ActionRequired", "NotSuccessful" }, new[]{ "VerifyResponseType" }, null, new pbr::GeneratedClrTypeInfo[] { new pbr::GeneratedClrTypeInfo(typeof(global::Pelvefen.Iam.VerifyResponse.Types.Success), global::Pelvefen.Iam.VerifyResponse.Types.Success.Parser, new[]{ "IdentityToken", "RefreshToken", "AssignerId", "ProductInstanceId", "ServiceId" }, new[]{ "Identity" }, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Pelvefen.Iam.VerifyResponse.Types.ActionRequired), global::Pelvefen.Iam.VerifyResponse.Types.ActionRequired.Parser, new[]{ "IdentityToken", "RefreshToken", "CreateRequirement", "ProductInstanceReassign", "ProductInstanceDelete" }, null, null, null)}),
            new pbr::GeneratedClrTypeInfo(typeof(global::Pelvefen.Iam.IssueNewRequest), global::Pelvefen.Iam.IssueNewRequest.Parser, new[]{ "RefreshToken" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Pelvefen.Iam.IssueNewResponse), global::Pelvefen.Iam.IssueNewResponse.Parser, new[]{ "IdentityToken" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Pelvefen.Iam.Authenticators), global::Pelvefen.Iam.Authenticators.Parser, new[]{ "LicenseKey", "BusinessUser", "HomeUser", "EnrolledProductInstance", "Service", "LicenseUsername", "Token" }, new[]{ "AuthType" }, null, new pbr::GeneratedClrTypeInfo[] { new pbr::GeneratedClrTypeInfo(typeof(global::Pelvefen.Iam.Authenticators.Types.LicenseKey), global::Pelvefen.Iam.Authenticators.Types.LicenseKey.Parser, new[]{ "LicenseKey_" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Pelvefen.Iam.Authenticators.Types.BusinessUser), global::Pelvefen.Iam.Authenticators.Types.BusinessUser.Parser, new[]{ "Email", "Password" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Pelvefen.Iam.Authenticators.Types.HomeUser), global::Pelvefen.Iam.Authenticators.Types.HomeUser.Parser, new[]{ "Email", "Password" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Pelvefen.Iam.Authenticators.Types.ProductInstance), global::Pelvefen.Iam.Authenticators.Types.ProductInstance.Parser, new[]{ "Id", "Secret" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Pelvefen.Iam.Authenticators.Types.Service), global::Pelvefen.Iam.Authenticators.Types.Service.Parser, new[]{ "Id", "Secret" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Pelvefen.Iam.Authenticators.Types.LicenseUsernamePwd), global::Pelvefen.Iam.Authenticators.Types.LicenseUsernamePwd.Parser, new[]{ "Username", "Password" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Pelvefen.Iam.Authenticators.Types.Token), global::Pelvefen.Iam.Authenticators.Types.Token.Parser, new[]{ "Token_" }, null, null, null)}),
            new pbr::GeneratedClrTypeInfo(typeof(global::Pelvefen.Iam.GetKeysRequest), global::Pelvefen.Iam.GetKeysRequest.Parser, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Pelvefen.Iam.GetKeysResponse), global::Pelvefen.Iam.GetKeysResponse.Parser, new[]{ "JwkSet", "Keys" }, null, null, new pbr::GeneratedClrTypeInfo[] { new pbr::GeneratedClrTypeInfo(typeof(global::Pelvefen.Iam.GetKeysResponse.Types.Key), global::Pelvefen.Iam.GetKeysResponse.Types.Key.Parser, new[]{ "Id", "Type", "Pem" }, null, new[]{ typeof(global::Pelvefen.Iam.GetKeysResponse.Types.Key.Types.Type) }, null)})
          }));
    }
    #endregion
  }
  #region Messages
  public sealed partial class VerifyRequest : pb::IMessage<VerifyRequest> {
    /// <summary>
    /// The factory lambda gives every parse call a fresh VerifyRequest to fill, so parsed messages
    /// never share state.
    /// </summary>
    private static readonly pb::MessageParser<VerifyRequest> _parser = new pb::MessageParser<VerifyRequest>(() => new VerifyRequest());
    /// <summary>
    /// Holds wire fields whose tags this class does not recognize; it stays null until such a field
    /// is read or merged.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<VerifyRequest> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      // Index 0 selects the first message type in the file descriptor, which matches VerifyRequest
      // as the first entry in the type-info array above; reordering either side would bind the
      // wrong descriptor.
      get { return global::Pelvefen.Iam.IdentityVerifierReflection.Descriptor.MessageTypes[0]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public VerifyRequest() {
      // If no other part of this partial class implements OnConstruction, the language drops this
      // call entirely.
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public VerifyRequest(VerifyRequest other) : this() {
      // Calls Clone on the submessage so the copy holds its own Authenticators instance instead of
      // sharing the reference; a null field stays null.
      authenticators_ = other.authenticators_ != null ? other.authenticators_.Clone() : null;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public VerifyRequest Clone() {
      return new VerifyRequest(this);
    }

    /// <summary>Field number for the "authenticators" field.</summary>
    public const int AuthenticatorsFieldNumber = 1;
    /// <summary>
    /// Null means the field is absent, so WriteTo and CalculateSize skip it and Equals treats two
    /// unset requests as equal.
    /// </summary>
    private global::Pelvefen.Iam.Authenticators authenticators_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::Pelvefen.Iam.Authenticators Authenticators {
      get { return authenticators_; }
      set {
        // There is no null check; assigning null clears the field rather than throwing.
        authenticators_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      // The as cast turns any object that is not a VerifyRequest into null, which the typed
      // overload reports as not equal.
      return Equals(other as VerifyRequest);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(VerifyRequest other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // object.Equals handles a null on either side, so two requests without Authenticators
      // compare equal, while one null and one set do not.
      if (!object.Equals(Authenticators, other.Authenticators)) return false;
      // Unknown fields take part in equality, so two requests with the same Authenticators but
      // different unrecognized data are unequal.
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      // Starts at 1 and XORs in each present part, so an empty request hashes to 1 and hashes
      // agree with Equals.
      int hash = 1;
      if (authenticators_ != null) hash ^= Authenticators.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void WriteTo(pb::CodedOutputStream output) {
      if (authenticators_ != null) {
        // Tag 10 encodes field number 1 with wire type 2, the length-delimited type: (1 << 3) | 2
        // = 10.
        output.WriteRawTag(10);
        // WriteMessage writes the submessage's length prefix before its bytes, which the case 10
        // reader depends on.
        output.WriteMessage(Authenticators);
      }
      if (_unknownFields != null) {
        // Unknown fields are written after the known field, so data this class could not interpret
        // is passed on unchanged.
        _unknownFields.WriteTo(output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      int size = 0;
      if (authenticators_ != null) {
        // The 1 counts the single tag byte, and ComputeMessageSize adds the length prefix to the
        // body. For example, a 20-byte Authenticators needs 1 + 1 + 20 = 22 bytes.
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Authenticators);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(VerifyRequest other) {
      // Merging from null leaves this message unchanged instead of throwing.
      if (other == null) {
        return;
      }
      // A set submessage is merged into the existing one field by field rather than replacing it,
      // and an unset one in other changes nothing here.
      if (other.authenticators_ != null) {
        if (authenticators_ == null) {
          authenticators_ = new global::Pelvefen.Iam.Authenticators();
        }
        Authenticators.MergeFrom(other.Authenticators);
      }
      // Combines both unknown-field sets into one, which may still be null if neither side had
      // any.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      // ReadTag returns 0 at the end of the input or the current length limit, which ends the
      // loop.
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          default:
            // Any tag other than 10 is kept as an unknown field rather than rejected, so input
            // from a newer schema still parses.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 10: {
            // The field is created only when missing, so a repeated field 1 in the input merges
            // into the same Authenticators instead of overwriting it.
            if (authenticators_ == null) {
              authenticators_ = new global::Pelvefen.Iam.Authenticators();
            }
            // ReadMessage reads the length prefix and confines parsing of the submessage to that
            // many bytes.
            input.ReadMessage(authenticators_);
            break;
          }
        }
      }
    }

  }

  #endregion

}

#endregion Designer generated code
