/*
 * Describes the licensing assigner protobuf schema and defines one of its messages,
 * GetAssignerLicensesRequest, with the copy, equality, hashing and binary read/write members that
 * the Google.Protobuf runtime calls. The static AssignersReflection constructor builds the file
 * descriptor once, from embedded bytes and six dependency descriptors. The message's Descriptor
 * property indexes into that result, so the message lookup depends on it. WriteTo and
 * CalculateSize must agree byte for byte. MergeFrom(CodedInputStream) keeps fields it does not
 * recognize, so they survive a parse and reserialize.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Pelvefen.Licensing {

  /// <summary>Holder for reflection information generated from pelvefen/licensing/assigners.proto</summary>
  public static partial class AssignersReflection {

    #region Descriptor
    /// <summary>File descriptor for pelvefen/licensing/assigners.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      // Returns the value the static constructor set; the runtime makes sure that constructor has
      // finished before this getter runs.
      get { return descriptor; }
    }
    private static pbr::FileDescriptor descriptor;

    static AssignersReflection() {
      // The Base64 text holds the serialized schema and is decoded once per process; if the text
      // is malformed, the type initializer throws and no member of this class can be used.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "Ch5lY3AzL2xpY2Vuc2luZy9hc3NpZ25lcnMucHJvdG8SDmVjcDMubGljZW5z",
            "aW5nGg9lZGYyL2VkZjIucHJvdG8aEmVkZjIvY291bnRyeS5wcm90bxoWZWRm",
            "Mi9hcHBsaWNhdGlvbi5wcm90bxodZWRmMi9saWNlbnNpbmcvYXNzaWduZXIu",
            "cHJvdG8aJWVkZjIvbGljZW5zaW5nL3Byb2R1Y3RfaW5zdGFuY2UucHJvdG8a",
            "IGdvb2dsZS9wcm90b2J1Zi9maWVsZF9tYXNrLnByb3RvIsQBChpHZXRBc3Np",
            "Z25lckxpY2Vuc2VzUmVxdWVzdBIxCg1yZXNwb25zZV9tYXNrGAEgASgLMhou",
            "Z29vZ2xlLnByb3RvYnVmLkZpZWxkTWFzaxITCgthc3NpZ25lcl9pZBgCIAEo",
            "CRImCgthcHBsaWNhdGlvbhgDIAEoCzIRLmVkZjIuQXBwbGljYXRpb24SNgoT",
            "YXBwbGljYXRpb25fdmVyc2lvbhgEIAEoCzIZLmVkZjIuQXBwbGljYXRpb24u",
            "VmVyc2lvbiJRChtHZXRBc3NpZ25lckxpY2Vuc2VzUmVzcG9uc2USMgoIbGlj",
            "ZW5zZXMYASABKAsyIC5lZGYyLmxpY2Vuc2luZy5Bc3NpZ25lckxpY2Vuc2Vz",
            "ItMBChVDcmVhdGVBc3NpZ25lclJlcXVlc3QSEwoLbGljZW5zZV9rZXkYASAB",
            "KAkSMwoNcmVnX2F0dHJpYnV0ZRgCIAMoCzIcLmVjcDMubGljZW5zaW5nLlJl",
            "Z0F0dHJpYnV0ZRIcCgZyZWdpb24YBCABKA4yDC5lZGYyLlJlZ2lvbhITCgtn",
            "ZW9faXBfY29kZRgFIAEoCRIjCgdjb3VudHJ5GAYgASgOMhIuZWRmMi5Db3Vu",
            "dHJ5Lk5hbWUSGAoIbGFuZ3VhZ2UYByABKAlCBoKmHQIQAyKEAQoWQ3JlYXRl",
            "QXNzaWduZXJSZXNwb25zZRIVCgthc3NpZ25lcl9pZBgBIAEoCUgAEkcKEmNy",
            "ZWF0ZV9yZXF1aXJlbWVudBgCIAEoCzIpLmVjcDMubGljZW5zaW5nLkNyZWF0",
            "ZUFzc2lnbmVyUmVxdWlyZW1lbnRIAEIKCghyZXNwb25zZSL6AQoPUmVhc3Np",
            "Z25SZXF1ZXN0EjEKDXJlc3BvbnNlX21hc2sYASABKAsyGi5nb29nbGUucHJv",
            "dG9idWYuRmllbGRNYXNrEigKBG1hc2sYAiABKAsyGi5nb29nbGUucHJvdG9i",
            "dWYuRmllbGRNYXNrEhMKC2Fzc2lnbmVyX2lkGAMgASgJEhsKE3Byb2R1Y3Rf",
            "aW5zdGFuY2VfaWQYBCABKAkSFAoMcHJvZHVjdF9jb2RlGAUgASgJEhQKCmxp",
            "Y2Vuc2VfaWQYBiABKAlIABIZCg9saWNlbnNlX3Bvb2xfaWQYByABKAlIAEIR",
            "Cg9zb3VyY2Vfb2ZfdW5pdHMicAoQUmVhc3NpZ25SZXNwb25zZRIyCgdzdWNj",
            "ZXNzGAEgASgLMh8uZWRmMi5saWNlbnNpbmcuUHJvZHVjdEluc3RhbmNlSAAS",
            "HAoSaW5zdWZmaWNpZW50X3VuaXRzGAIgASgISABCCgoIcmVzcG9uc2UiVAoZ",
            "Q3JlYXRlQXNzaWduZXJSZXF1aXJlbWVudBI3CgxyZWdfYXR0cl9kZWYYASAD",
            "KAsyIS5lY3AzLmxpY2Vuc2luZy5SZWdBdHRyRGVmaW5pdGlvbiKHAQoRUmVn",
            "QXR0ckRlZmluaXRpb24SLQoDa2V5GAEgASgOMiAuZWNwMy5saWNlbnNpbmcu",
            "UmVnQXR0cmlidXRlLktleRIQCghyZXF1aXJlZBgCIAEoCBIPCgdkZWZhdWx0",
            "GAMgASgJEg0KBXJlZ2V4GAQgASgJEhEKCWNvbmZpcm1lZBgFIAEoCCL5AgoM",
            "UmVnQXR0cmlidXRlEi0KA2tleRgBIAEoDjIgLmVjcDMubGljZW5zaW5nLlJl",
            "Z0F0dHJpYnV0ZS5LZXkSDQoFdmFsdWUYAiABKAkiqgIKA0tleRIJCgVGTkFN",
            "RRAAEgkKBUxOQU1FEAESEAoMQ09NUEFOWV9OQU1FEAISCQoFUE5VTUIQAxIJ",
            "CgVFTUFJTBAEEgwKCEFERFJFU1MxEAYSDAoIQUREUkVTUzIQBxIICgRDSVRZ",
            "EAgSBwoDWklQEAkSCwoHQ09VTlRSWRAKEgkKBVNUQVRFEAsSFgoSQ09ORklS",
            "TV9FTUFJTF9ORVdTEAwSCAoETk9URRANEi8KK0NPTkZJUk1fTElDRU5TRV9D",
            "SEFOR0VTX0VNQUlMX05PVElGSUNBVElPTlMQDhIICgROQU1FEA8SCQoFVkFU",
            "SUQQEBIOCgpQQUdFX0JSRUFLEBESDgoKQkxBTktfU0xPVBASEhYKElBBUkVO",
            "VF9MSUNFTlNFX0tFWRATMqECCglBc3NpZ25lcnMSaAoLR2V0TGljZW5zZXMS",
            "Ki5lY3AzLmxpY2Vuc2luZy5HZXRBc3NpZ25lckxpY2Vuc2VzUmVxdWVzdBor",
            "LmVjcDMubGljZW5zaW5nLkdldEFzc2lnbmVyTGljZW5zZXNSZXNwb25zZSIA",
            "ElkKBkNyZWF0ZRIlLmVjcDMubGljZW5zaW5nLkNyZWF0ZUFzc2lnbmVyUmVx",
            "dWVzdBomLmVjcDMubGljZW5zaW5nLkNyZWF0ZUFzc2lnbmVyUmVzcG9uc2Ui",
            "ABJPCghSZWFzc2lnbhIfLmVjcDMubGljZW5zaW5nLlJlYXNzaWduUmVxdWVz",
            "dBogLmVjcDMubGljZW5zaW5nLlJlYXNzaWduUmVzcG9uc2UiAEIwChxzZXJ2",
            "aWNlcy5lc2V0LmVjcDMubGljZW5zaW5nQg5Bc3NpZ25lcnNQcm90b1ABYgZw",
            "cm90bzM="));
      // FromGeneratedCode links the decoded schema to the listed dependency descriptors. The
      // runtime matches the GeneratedClrTypeInfo entries to message types by position, so their
      // order fixes the index each message's Descriptor property uses. Each entry lists field
      // property names, then oneof names (Response, SourceOfUnits), then nested enum types; only
      // RegAttribute has one, Key.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::Zalsarel.Edf2Reflection.Descriptor, global::Zalsarel.CountryReflection.Descriptor, global::Zalsarel.ApplicationReflection.Descriptor, global::Zalsarel.Licensing.AssignerReflection.Descriptor, global::Zalsarel.Licensing.ProductInstanceReflection.Descriptor, global::Google.Protobuf.WellKnownTypes.FieldMaskReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::Pelvefen.Licensing.GetAssignerLicensesRequest), global::Pelvefen.Licensing.GetAssignerLicensesRequest.Parser, new[]{ "ResponseMask", "AssignerId", "Application", "ApplicationVersion" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Pelvefen.Licensing.GetAssignerLicensesResponse), global::Pelvefen.Licensing.GetAssignerLicensesResponse.Parser, new[]{ "Licenses" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Pelvefen.Licensing.CreateAssignerRequest), global::Pelvefen.Licensing.CreateAssignerRequest.Parser, new[]{ "LicenseKey", "RegAttribute", "Region", "GeoIpCode", "Country", "Language" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Pelvefen.Licensing.CreateAssignerResponse), global::Pelvefen.Licensing.CreateAssignerResponse.Parser, new[]{ "AssignerId", "CreateRequirement" }, new[]{ "Response" }, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Pelvefen.Licensing.ReassignRequest), global::Pelvefen.Licensing.ReassignRequest.Parser, new[]{ "ResponseMask", "Mask", "AssignerId", "ProductInstanceId", "ProductCode", "LicenseId", "LicensePoolId" }, new[]{ "SourceOfUnits" }, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Pelvefen.Licensing.ReassignResponse), global::Pelvefen.Licensing.ReassignResponse.Parser, new[]{ "Success", "InsufficientUnits" }, new[]{ "Response" }, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Pelvefen.Licensing.CreateAssignerRequirement), global::Pelvefen.Licensing.CreateAssignerRequirement.Parser, new[]{ "RegAttrDef" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Pelvefen.Licensing.RegAttrDefinition), global::Pelvefen.Licensing.RegAttrDefinition.Parser, new[]{ "Key", "Required", "Default", "Regex", "Confirmed" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Pelvefen.Licensing.RegAttribute), global::Pelvefen.Licensing.RegAttribute.Parser, new[]{ "Key", "Value" }, null, new[]{ typeof(global::Pelvefen.Licensing.RegAttribute.Types.Key) }, null)
          }));
    }
    #endregion
  }
  #region Messages
  public sealed partial class GetAssignerLicensesRequest : pb::IMessage<GetAssignerLicensesRequest> {
    /// <summary>
    /// A single shared parser; its factory makes an empty message for each parse, and all callers
    /// reuse the same instance.
    /// </summary>
    private static readonly pb::MessageParser<GetAssignerLicensesRequest> _parser = new pb::MessageParser<GetAssignerLicensesRequest>(() => new GetAssignerLicensesRequest());
    /// <summary>
    /// Holds wire fields whose tags this message does not know. It stays null until the first such
    /// field is read, and WriteTo writes it back out.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<GetAssignerLicensesRequest> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      // Index 0 matches the first GeneratedClrTypeInfo entry in the reflection class, so
      // reordering that list would bind this message to a different schema.
      get { return global::Pelvefen.Licensing.AssignersReflection.Descriptor.MessageTypes[0]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public GetAssignerLicensesRequest() {
    }

    /// <summary>
    /// Deep copy: message fields are cloned, so changing the copy's ResponseMask, Application or
    /// ApplicationVersion leaves the source unchanged. The string reference is reused because .NET
    /// strings cannot be changed.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public GetAssignerLicensesRequest(GetAssignerLicensesRequest other) : this() {
      responseMask_ = other.responseMask_ != null ? other.responseMask_.Clone() : null;
      assignerId_ = other.assignerId_;
      application_ = other.application_ != null ? other.application_.Clone() : null;
      applicationVersion_ = other.applicationVersion_ != null ? other.applicationVersion_.Clone() : null;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public GetAssignerLicensesRequest Clone() {
      return new GetAssignerLicensesRequest(this);
    }

    /// <summary>
    /// Field 1 is length-delimited (wire type 2), so its tag is (1 &lt;&lt; 3) | 2 = 10, the value
    /// WriteTo emits and MergeFrom matches.
    /// </summary>
    public const int ResponseMaskFieldNumber = 1;
    private global::Google.Protobuf.WellKnownTypes.FieldMask responseMask_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::Google.Protobuf.WellKnownTypes.FieldMask ResponseMask {
      get { return responseMask_; }
      set {
        // There is no null check here, unlike AssignerId: null means the field is absent, and
        // WriteTo, CalculateSize and GetHashCode then skip it.
        responseMask_ = value;
      }
    }

    public const int AssignerIdFieldNumber = 2;
    /// <summary>
    /// Starts empty rather than null so that the Length checks in WriteTo, CalculateSize,
    /// GetHashCode and MergeFrom never meet null; an empty value counts as unset and is not
    /// serialized.
    /// </summary>
    private string assignerId_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string AssignerId {
      get { return assignerId_; }
      set {
        // Null throws an exception, which keeps the never-null rule the Length checks rely on;
        // assign an empty string to clear the field.
        assignerId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>
    /// Field 3 gives tag (3 &lt;&lt; 3) | 2 = 26.
    /// </summary>
    public const int ApplicationFieldNumber = 3;
    private global::Zalsarel.Application application_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::Zalsarel.Application Application {
      get { return application_; }
      set {
        application_ = value;
      }
    }

    /// <summary>
    /// Field 4 gives tag (4 &lt;&lt; 3) | 2 = 34.
    /// </summary>
    public const int ApplicationVersionFieldNumber = 4;
    private global::Zalsarel.Application.Types.Version applicationVersion_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::Zalsarel.Application.Types.Version ApplicationVersion {
      get { return applicationVersion_; }
      set {
        applicationVersion_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      return Equals(other as GetAssignerLicensesRequest);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(GetAssignerLicensesRequest other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // object.Equals treats two nulls as equal and null versus set as unequal, then uses the
      // field type's own value comparison.
      if (!object.Equals(ResponseMask, other.ResponseMask)) return false;
      if (AssignerId != other.AssignerId) return false;
      if (!object.Equals(Application, other.Application)) return false;
      if (!object.Equals(ApplicationVersion, other.ApplicationVersion)) return false;
      // Unknown fields take part, so two messages with the same known fields but different
      // unrecognized wire data compare unequal.
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      // Starts at 1 and XORs in the hash of each set field; unset fields add nothing, which keeps
      // the hash consistent with Equals.
      int hash = 1;
      if (responseMask_ != null) hash ^= ResponseMask.GetHashCode();
      if (AssignerId.Length != 0) hash ^= AssignerId.GetHashCode();
      if (application_ != null) hash ^= Application.GetHashCode();
      if (applicationVersion_ != null) hash ^= ApplicationVersion.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override string ToString() {
      // Produces JSON text through the protobuf JSON formatter for debugging and logs.
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void WriteTo(pb::CodedOutputStream output) {
      // Set fields are written in field-number order, each as its tag followed by its
      // length-prefixed body.
      if (responseMask_ != null) {
        output.WriteRawTag(10);
        output.WriteMessage(ResponseMask);
      }
      if (AssignerId.Length != 0) {
        output.WriteRawTag(18);
        output.WriteString(AssignerId);
      }
      if (application_ != null) {
        output.WriteRawTag(26);
        output.WriteMessage(Application);
      }
      if (applicationVersion_ != null) {
        output.WriteRawTag(34);
        output.WriteMessage(ApplicationVersion);
      }
      // Unrecognized fields read earlier are appended after the known ones.
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      // Each set field costs one tag byte, because tags below 128 fit in a single varint byte,
      // plus the length prefix and body. For example, an AssignerId of "ab" adds 1 + (1 + 2) = 4.
      int size = 0;
      if (responseMask_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(ResponseMask);
      }
      if (AssignerId.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(AssignerId);
      }
      if (application_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Application);
      }
      if (applicationVersion_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(ApplicationVersion);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(GetAssignerLicensesRequest other) {
      // A null source leaves this message unchanged instead of throwing.
      if (other == null) {
        return;
      }
      // Message fields merge recursively into the existing instance, which is created first if
      // absent, so subfields set only on this side are kept.
      if (other.responseMask_ != null) {
        if (responseMask_ == null) {
          responseMask_ = new global::Google.Protobuf.WellKnownTypes.FieldMask();
        }
        ResponseMask.MergeFrom(other.ResponseMask);
      }
      // Only a non-empty string overwrites, so merging can never clear AssignerId back to empty.
      if (other.AssignerId.Length != 0) {
        AssignerId = other.AssignerId;
      }
      if (other.application_ != null) {
        if (application_ == null) {
          application_ = new global::Zalsarel.Application();
        }
        Application.MergeFrom(other.Application);
      }
      if (other.applicationVersion_ != null) {
        if (applicationVersion_ == null) {
          applicationVersion_ = new global::Zalsarel.Application.Types.Version();
        }
        ApplicationVersion.MergeFrom(other.ApplicationVersion);
      }
      // Keeps this message's unrecognized fields and adds the source's.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      // ReadTag returns 0 at the end of the input, which ends the loop; every other tag selects
      // one case.
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          default:
            // Any tag not listed below is stored rather than dropped; this includes a known field
            // number sent with a different wire type, since its tag then matches no case.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 10: {
            // If a message field appears more than once, each occurrence merges into the same
            // instance rather than replacing it.
            if (responseMask_ == null) {
              responseMask_ = new global::Google.Protobuf.WellKnownTypes.FieldMask();
            }
            input.ReadMessage(responseMask_);
            break;
          }
          case 18: {
            // For a string field, a later occurrence replaces the earlier value.
            AssignerId = input.ReadString();
            break;
          }
          case 26: {
            if (application_ == null) {
              application_ = new global::Zalsarel.Application();
            }
            input.ReadMessage(application_);
            break;
          }
          case 34: {
            if (applicationVersion_ == null) {
              applicationVersion_ = new global::Zalsarel.Application.Types.Version();
            }
            input.ReadMessage(applicationVersion_);
            break;
          }
        }
      }
    }
  }
  #endregion
}
#endregion
