/*
 * Defines two wire messages and their type information. Ecp3Reflection builds one shared file
 * descriptor from embedded bytes, and ErrorDetails and DeleteResponse each look up their own entry
 * in it by position. ErrorDetails carries one string id and two string lists. DeleteResponse
 * declares no fields and only carries fields it does not recognise through a read and a write.
 * Each message reads with MergeFrom(CodedInputStream), writes with WriteTo and reports its encoded
 * length with CalculateSize, and these three must agree tag for tag, because callers size a buffer
 * before writing into it.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Pelvefen {

  /// <summary>Holder for reflection information generated from pelvefen/ecp3.proto</summary>
  public static partial class Ecp3Reflection {

    #region Descriptor
    /// <summary>File descriptor for pelvefen/ecp3.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      get { return descriptor; }
    }
    /// <summary>
    /// Set once by the static constructor. Every Descriptor getter in this file reads it, so the
    /// messages need that constructor to have run, and the runtime runs it on first access to
    /// Ecp3Reflection.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// Runs once, before first use. The Base64 text is decoded to bytes and parsed as a descriptor
    /// with no dependency files. Then the CLR types are attached in order: the ErrorDomain enum,
    /// then ErrorDetails, then DeleteResponse. Their positions 0 and 1 must match the MessageTypes
    /// indexes used by the two Descriptor properties below.
    /// </summary>
    static Ecp3Reflection() {
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "Cg9lY3AzL2VjcDMucHJvdG8SBGVjcDMiPwoMRXJyb3JEZXRhaWxzEgoKAmlk",
            "GAEgASgJEhIKCnZhbGlkYXRpb24YAiADKAkSDwoHa2JfbGluaxgDIAMoCSIQ",
            "Cg5EZWxldGVSZXNwb25zZSoxCgtFcnJvckRvbWFpbhIHCgNHQVQQABIHCgNM",
            "QlMQARIHCgNMSUMQAhIHCgNJRFYQA2IGcHJvdG8z"));
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { },
          new pbr::GeneratedClrTypeInfo(new[] {typeof(global::Pelvefen.ErrorDomain), }, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::Pelvefen.ErrorDetails), global::Pelvefen.ErrorDetails.Parser, new[]{ "Id", "Validation", "KbLink" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Pelvefen.DeleteResponse), global::Pelvefen.DeleteResponse.Parser, null, null, null, null)
          }));
    }
    #endregion

  }
  #region Messages
  public sealed partial class ErrorDetails : pb::IMessage<ErrorDetails> {
    /// <summary>
    /// Shared parser. Its factory yields an empty ErrorDetails, which parsing then fills through
    /// MergeFrom(CodedInputStream).
    /// </summary>
    private static readonly pb::MessageParser<ErrorDetails> _parser = new pb::MessageParser<ErrorDetails>(() => new ErrorDetails());
    /// <summary>
    /// Holds fields read from input whose tags this class does not handle. It stays null until one
    /// arrives, and it is written after the known fields, so such data survives a read followed by
    /// a write.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<ErrorDetails> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      // Index 0 relies on ErrorDetails being the first message type registered in the static
      // constructor.
      get { return global::Pelvefen.Ecp3Reflection.Descriptor.MessageTypes[0]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public ErrorDetails() {
    }


    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public ErrorDetails(ErrorDetails other) : this() {
      // The string is shared as is, because strings are immutable. Both lists and the unknown
      // field set are cloned, so adding to a copy's list never changes the original.
      id_ = other.id_;
      validation_ = other.validation_.Clone();
      kbLink_ = other.kbLink_.Clone();
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public ErrorDetails Clone() {
      return new ErrorDetails(this);
    }

    /// <summary>Field number for the "id" field.</summary>
    public const int IdFieldNumber = 1;
    private string id_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string Id {
      get { return id_; }
      set {
        // Null is rejected. The empty string is the default and counts as unset, so an empty Id is
        // neither written nor merged.
        id_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "validation" field.</summary>
    public const int ValidationFieldNumber = 2;
    /// <summary>
    /// Tag 18 is field 2 with wire type 2 (length-delimited): 2 &lt;&lt; 3 | 2 = 18. Each list
    /// element is written as its own tagged, length-prefixed string.
    /// </summary>
    private static readonly pb::FieldCodec<string> _repeated_validation_codec
        = pb::FieldCodec.ForString(18);
    private readonly pbc::RepeatedField<string> validation_ = new pbc::RepeatedField<string>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public pbc::RepeatedField<string> Validation {
      get { return validation_; }
    }

    /// <summary>Field number for the "kb_link" field.</summary>
    public const int KbLinkFieldNumber = 3;
    /// <summary>
    /// Tag 26 is field 3, length-delimited: 3 &lt;&lt; 3 | 2 = 26.
    /// </summary>
    private static readonly pb::FieldCodec<string> _repeated_kbLink_codec
        = pb::FieldCodec.ForString(26);
    private readonly pbc::RepeatedField<string> kbLink_ = new pbc::RepeatedField<string>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public pbc::RepeatedField<string> KbLink {
      get { return kbLink_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      return Equals(other as ErrorDetails);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(ErrorDetails other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // Fields are compared in order, and the first difference returns false. Lists compare
      // element by element, so the same strings in another order are unequal.
      if (Id != other.Id) return false;
      if(!validation_.Equals(other.validation_)) return false;
      if(!kbLink_.Equals(other.kbLink_)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      int hash = 1;
      // An empty Id adds nothing, in line with empty meaning unset. The unknown field set is mixed
      // in only when present. Equal messages therefore always produce equal hashes.
      if (Id.Length != 0) hash ^= Id.GetHashCode();
      hash ^= validation_.GetHashCode();
      hash ^= kbLink_.GetHashCode();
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
      // An empty Id writes no bytes at all. Otherwise tag byte 10 (field 1, length-delimited)
      // precedes a length prefix and the UTF-8 text.
      if (Id.Length != 0) {
        output.WriteRawTag(10);
        output.WriteString(Id);
      }
      validation_.WriteTo(output, _repeated_validation_codec);
      kbLink_.WriteTo(output, _repeated_kbLink_codec);
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      int size = 0;
      if (Id.Length != 0) {
        // One byte for tag 10 plus the length prefix and the UTF-8 bytes. For Id "abc" that is 1 +
        // 1 + 3 = 5 bytes. This must stay in step with WriteTo.
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Id);
      }
      size += validation_.CalculateSize(_repeated_validation_codec);
      size += kbLink_.CalculateSize(_repeated_kbLink_codec);
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(ErrorDetails other) {
      // A null source leaves this message unchanged instead of failing.
      if (other == null) {
        return;
      }
      // Only a non-empty Id overwrites, so a merge can never clear Id back to empty.
      if (other.Id.Length != 0) {
        Id = other.Id;
      }
      // Lists are appended, not replaced. Merging the same content twice therefore leaves
      // duplicate entries.
      validation_.Add(other.validation_);
      kbLink_.Add(other.kbLink_);
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      // ReadTag returns 0 at the end of the input or of the current length limit, which ends the
      // loop. Any tag matching no case goes to the unknown field set instead of failing. This
      // includes a known field number that arrives with another wire type, such as tag 8 for field
      // 1.
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 10: {
            // A repeated tag 10 overwrites, so the last Id in the input wins.
            Id = input.ReadString();
            break;
          }
          case 18: {
            // Appends the string read at this tag, so several tag 18 entries accumulate in input
            // order.
            validation_.AddEntriesFrom(input, _repeated_validation_codec);
            break;
          }
          case 26: {
            kbLink_.AddEntriesFrom(input, _repeated_kbLink_codec);
            break;
          }
        }
      }
    }

  }

  public sealed partial class DeleteResponse : pb::IMessage<DeleteResponse> {
    /// <summary>
    /// Shared parser; its factory yields an empty DeleteResponse for MergeFrom to fill.
    /// </summary>
    private static readonly pb::MessageParser<DeleteResponse> _parser = new pb::MessageParser<DeleteResponse>(() => new DeleteResponse());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<DeleteResponse> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      // Index 1 follows ErrorDetails in the registration order of the static constructor.
      get { return global::Pelvefen.Ecp3Reflection.Descriptor.MessageTypes[1]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public DeleteResponse() {
    }


    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public DeleteResponse(DeleteResponse other) : this() {
      // With no declared fields, a copy only needs its own clone of the unknown field set.
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public DeleteResponse Clone() {
      return new DeleteResponse(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      return Equals(other as DeleteResponse);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(DeleteResponse other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // Two instances can differ only by unknown fields, and both being absent counts as equal.
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      int hash = 1;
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
      // An instance with nothing unknown writes zero bytes, and CalculateSize then returns 0.
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      int size = 0;
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(DeleteResponse other) {
      if (other == null) {
        return;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            // Every tag lands here because the message declares no fields, so all input is kept as
            // unknown fields and written back unchanged.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
        }
      }
    }

  }

  #endregion

}

#endregion Designer generated code
