/*
 * Defines two protobuf message classes, each with one string field: a request holding a refresh
 * token and a response holding an identity token. Each class writes its field as field 1 with wire
 * tag 10, omits it when empty, and keeps unrecognized fields in an UnknownFieldSet so that parsing
 * and then reserializing preserves them. Parsing goes through the static Parser, which creates an
 * empty instance and fills it with MergeFrom(CodedInputStream). Equality, hashing, sizing and
 * writing all take account of both the field and the unknown fields.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
#region Messages
namespace Pelvefen.Iam {
  public sealed class IssueNewRequest : pb::IMessage<IssueNewRequest> {
    /// <summary>
    /// Holds fields read under tags this class does not handle. It stays null until one arrives,
    /// and WriteTo emits it after the known field.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public static pb::MessageParser<IssueNewRequest> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public static pbr::MessageDescriptor Descriptor {
      // Index 2 into the shared file descriptor's message list. It must match this message's
      // position there, or reflection and JSON formatting would use another message's schema.
      get { return global::Pelvefen.Iam.IdentityVerifierReflection.Descriptor.MessageTypes[2]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public IssueNewRequest() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public IssueNewRequest(IssueNewRequest other) : this() {
      // Strings are immutable, so copying the reference is enough. The unknown field set is
      // mutable and is cloned so the copy and the original do not share it.
      refreshToken_ = other.refreshToken_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public IssueNewRequest Clone() {
      return new IssueNewRequest(this);
    }

    /// <summary>Field number for the "refreshToken" field.</summary>
    public const int RefreshTokenFieldNumber = 1;
    /// <summary>
    /// Starts as an empty string rather than null. In proto3 an empty string counts as unset, so
    /// WriteTo and CalculateSize skip it.
    /// </summary>
    private string refreshToken_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public string RefreshToken {
      get { return refreshToken_; }
      set {
        // Null throws here. Assign an empty string to clear the token.
        refreshToken_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public override bool Equals(object other) {
      return Equals(other as IssueNewRequest);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public bool Equals(IssueNewRequest other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (RefreshToken != other.RefreshToken) return false;
      // Two messages with the same token are still unequal if their preserved unknown fields
      // differ.
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public override int GetHashCode() {
      int hash = 1;
      // An empty token adds nothing to the hash, so a fresh message with no unknown fields hashes
      // to 1.
      if (RefreshToken.Length != 0) hash ^= RefreshToken.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public void WriteTo(pb::CodedOutputStream output) {
      if (RefreshToken.Length != 0) {
        // Tag 10 is the field number shifted left three bits plus wire type 2, which marks a
        // length-delimited value: 1 * 8 + 2 = 10.
        output.WriteRawTag(10);
        output.WriteString(RefreshToken);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public int CalculateSize() {
      int size = 0;
      if (RefreshToken.Length != 0) {
        // The leading 1 counts the one-byte tag. ComputeStringSize adds the length prefix and the
        // UTF-8 bytes, so "abc" gives 1 + (1 + 3) = 5.
        size += 1 + pb::CodedOutputStream.ComputeStringSize(RefreshToken);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public void MergeFrom(IssueNewRequest other) {
      if (other == null) {
        return;
      }
      // An empty token in the other message means unset, so merging never blanks a token already
      // set here. A non-empty token replaces the current one.
      if (other.RefreshToken.Length != 0) {
        RefreshToken = other.RefreshToken;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      // ReadTag returns 0 at the end of the input, which ends the loop.
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            // Any tag other than 10 lands here and is kept rather than dropped. That includes
            // field 1 arriving with a different wire type.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 10: {
            // If field 1 appears more than once in the input, the last value read wins.
            RefreshToken = input.ReadString();
            break;
          }
        }
      }
    }

    /// <summary>
    /// The factory gives the parser a fresh empty instance for each message it parses.
    /// </summary>
    private static readonly pb::MessageParser<IssueNewRequest> _parser = new pb::MessageParser<IssueNewRequest>(() => new IssueNewRequest());
  }

  /// <summary>
  /// Mirrors IssueNewRequest field for field, with the identity token as its only known field, also
  /// numbered 1.
  /// </summary>
  public sealed class IssueNewResponse : pb::IMessage<IssueNewResponse> {
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public static pb::MessageParser<IssueNewResponse> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public static pbr::MessageDescriptor Descriptor {
      // Index 3 must match this message's position in the shared file descriptor.
      get { return global::Pelvefen.Iam.IdentityVerifierReflection.Descriptor.MessageTypes[3]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public IssueNewResponse() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public IssueNewResponse(IssueNewResponse other) : this() {
      identityToken_ = other.identityToken_;
      // The unknown fields are cloned for the same reason as in the request's copy constructor:
      // the set is mutable.
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public IssueNewResponse Clone() {
      return new IssueNewResponse(this);
    }

    /// <summary>Field number for the "identityToken" field.</summary>
    public const int IdentityTokenFieldNumber = 1;
    private string identityToken_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public string IdentityToken {
      get { return identityToken_; }
      set {
        // Null is rejected here too. An empty string means unset.
        identityToken_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public override bool Equals(object other) {
      return Equals(other as IssueNewResponse);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public bool Equals(IssueNewResponse other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (IdentityToken != other.IdentityToken) return false;
      // Unknown fields take part in equality here as well.
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public override int GetHashCode() {
      int hash = 1;
      // An empty token is skipped, keeping the hash the same as that of a default instance.
      if (IdentityToken.Length != 0) hash ^= IdentityToken.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public void WriteTo(pb::CodedOutputStream output) {
      if (IdentityToken.Length != 0) {
        // The token is written only when non-empty, behind the same one-byte tag 10 as the
        // request's field.
        output.WriteRawTag(10);
        output.WriteString(IdentityToken);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public int CalculateSize() {
      int size = 0;
      if (IdentityToken.Length != 0) {
        // The size is one tag byte plus the length-prefixed UTF-8 string. It must agree with what
        // WriteTo emits, because callers use it to size buffers.
        size += 1 + pb::CodedOutputStream.ComputeStringSize(IdentityToken);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public void MergeFrom(IssueNewResponse other) {
      if (other == null) {
        return;
      }
      // An empty incoming token leaves the current value untouched.
      if (other.IdentityToken.Length != 0) {
        IdentityToken = other.IdentityToken;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 10: {
            // Tag 10 carries the token. Later occurrences overwrite earlier ones.
            IdentityToken = input.ReadString();
            break;
          }
        }
      }
    }

    /// <summary>
    /// The static parser builds a new empty response for each parse before merging the input into
    /// it.
    /// </summary>
    private static readonly pb::MessageParser<IssueNewResponse> _parser = new pb::MessageParser<IssueNewResponse>(() => new IssueNewResponse());
  }
}
#endregion
#endregion
