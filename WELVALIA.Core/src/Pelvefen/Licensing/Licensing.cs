/*
 * Holds the protobuf message classes for a licensing session exchange. The request carries one of
 * two secrets: a nested verify request or a refresh-token string. The response carries a session
 * token, an unsigned 64-bit expiry value and a nested verify response. Each class writes itself
 * through WriteTo and CalculateSize, parses through its static Parser into
 * MergeFrom(CodedInputStream), and deep-copies through the copy constructor behind Clone. Tags the
 * parser does not recognize are kept in _unknownFields and written back out, so a parse-and-write
 * round trip keeps them.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Pelvefen.Licensing {

#region Messages
[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
public sealed class CreateSessionRequest : pb::IMessage<CreateSessionRequest> {
  /// <summary>
  /// The factory gives the parser a fresh empty instance for each parse, which MergeFrom then
  /// fills.
  /// </summary>
  private static readonly pb::MessageParser<CreateSessionRequest> _parser = new pb::MessageParser<CreateSessionRequest>(() => new CreateSessionRequest());
  /// <summary>
  /// Stays null until an unrecognized tag is read or merged in, which is why every use below checks
  /// for null first.
  /// </summary>
  private pb::UnknownFieldSet _unknownFields;

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public static pb::MessageParser<CreateSessionRequest> Parser { get { return _parser; } }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public static pbr::MessageDescriptor Descriptor {
    // Index 0 ties this class to the first message type in the file descriptor;
    // CreateSessionResponse uses index 1, so the order there must match.
    get { return global::Pelvefen.Licensing.LicensingReflection.Descriptor.MessageTypes[0]; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  pbr::MessageDescriptor pb::IMessage.Descriptor {
    get { return Descriptor; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public CreateSessionRequest() {
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public CreateSessionRequest(CreateSessionRequest other) : this() {
    // Only the active oneof case is copied. The nested request is cloned so the copy and the
    // original share no mutable object, while the immutable string can be shared.
    switch (other.SecretTypeCase) {
      case SecretTypeOneofCase.VerifyRequest:
        VerifyRequest = other.VerifyRequest.Clone();
        break;
      case SecretTypeOneofCase.RefreshToken:
        RefreshToken = other.RefreshToken;
        break;
    }

    _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public CreateSessionRequest Clone() {
    return new CreateSessionRequest(this);
  }

  /// <summary>Field number for the "verify_request" field.</summary>
  public const int VerifyRequestFieldNumber = 1;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public global::Pelvefen.Iam.VerifyRequest VerifyRequest {
    // Returns null unless the oneof is currently on this case, so after RefreshToken is set this
    // reads null even though secretType_ holds a string.
    get { return secretTypeCase_ == SecretTypeOneofCase.VerifyRequest ? (global::Pelvefen.Iam.VerifyRequest) secretType_ : null; }
    set {
      secretType_ = value;
      // Assigning null clears the oneof to None; assigning a value replaces whatever the other
      // case held.
      secretTypeCase_ = value == null ? SecretTypeOneofCase.None : SecretTypeOneofCase.VerifyRequest;
    }
  }

  /// <summary>Field number for the "refresh_token" field.</summary>
  public const int RefreshTokenFieldNumber = 2;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public string RefreshToken {
    // Returns an empty string, not null, when the other case or no case is active.
    get { return secretTypeCase_ == SecretTypeOneofCase.RefreshToken ? (string) secretType_ : ""; }
    set {
      // A null value throws, so clearing the oneof is done through ClearSecretType or by setting
      // VerifyRequest to null.
      secretType_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      secretTypeCase_ = SecretTypeOneofCase.RefreshToken;
    }
  }

  /// <summary>
  /// One storage slot shared by both oneof cases; secretTypeCase_ tells whether it holds a
  /// VerifyRequest or a string.
  /// </summary>
  private object secretType_;
  /// <summary>Enum of possible cases for the "secret_type" oneof.</summary>
  public enum SecretTypeOneofCase {
    None = 0,
    VerifyRequest = 1,
    RefreshToken = 2,
  }
  private SecretTypeOneofCase secretTypeCase_ = SecretTypeOneofCase.None;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public SecretTypeOneofCase SecretTypeCase {
    get { return secretTypeCase_; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public void ClearSecretType() {
    secretTypeCase_ = SecretTypeOneofCase.None;
    secretType_ = null;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public override bool Equals(object other) {
    return Equals(other as CreateSessionRequest);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public bool Equals(CreateSessionRequest other) {
    if (ReferenceEquals(other, null)) {
      return false;
    }
    if (ReferenceEquals(other, this)) {
      return true;
    }
    if (!object.Equals(VerifyRequest, other.VerifyRequest)) return false;
    if (RefreshToken != other.RefreshToken) return false;
    // The getters return null or "" for inactive cases, so the case check is what separates them.
    // For example, RefreshToken set to "" versus nothing set passes both checks above but fails
    // here.
    if (SecretTypeCase != other.SecretTypeCase) return false;
    return Equals(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public override int GetHashCode() {
    int hash = 1;
    if (secretTypeCase_ == SecretTypeOneofCase.VerifyRequest) hash ^= VerifyRequest.GetHashCode();
    if (secretTypeCase_ == SecretTypeOneofCase.RefreshToken) hash ^= RefreshToken.GetHashCode();
    // Mixing in the case number keeps the hash consistent with Equals. A message with RefreshToken
    // "" hashes as 1 ^ "".GetHashCode() ^ 2, while an empty message hashes as 1.
    hash ^= (int) secretTypeCase_;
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
    if (secretTypeCase_ == SecretTypeOneofCase.VerifyRequest) {
      // Tag 10 is field 1 with wire type 2 (length-delimited), and 18 is field 2. Oneof members
      // are written whenever their case is set, even when empty, so an empty RefreshToken still
      // writes tag 18 and a zero length.
      output.WriteRawTag(10);
      output.WriteMessage(VerifyRequest);
    }
    if (secretTypeCase_ == SecretTypeOneofCase.RefreshToken) {
      output.WriteRawTag(18);
      output.WriteString(RefreshToken);
    }
    if (_unknownFields != null) {
      _unknownFields.WriteTo(output);
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public int CalculateSize() {
    int size = 0;
    if (secretTypeCase_ == SecretTypeOneofCase.VerifyRequest) {
      // One byte for the tag, plus the length prefix and payload. This must match what WriteTo
      // emits byte for byte.
      size += 1 + pb::CodedOutputStream.ComputeMessageSize(VerifyRequest);
    }
    if (secretTypeCase_ == SecretTypeOneofCase.RefreshToken) {
      size += 1 + pb::CodedOutputStream.ComputeStringSize(RefreshToken);
    }
    if (_unknownFields != null) {
      size += _unknownFields.CalculateSize();
    }
    return size;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public void MergeFrom(CreateSessionRequest other) {
    if (other == null) {
      return;
    }
    switch (other.SecretTypeCase) {
      case SecretTypeOneofCase.VerifyRequest:
        // If this message already holds a VerifyRequest, the incoming one is merged into it field
        // by field. If it held a refresh token, the getter returns null and a new request replaces
        // the token.
        if (VerifyRequest == null) {
          VerifyRequest = new global::Pelvefen.Iam.VerifyRequest();
        }
        VerifyRequest.MergeFrom(other.VerifyRequest);
        break;
      case SecretTypeOneofCase.RefreshToken:
        RefreshToken = other.RefreshToken;
        break;
    }

    // MergeFrom may return a new set, so the result must be assigned back.
    _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public void MergeFrom(pb::CodedInputStream input) {
    uint tag;
    // ReadTag returns 0 at the end of input, which ends the loop.
    while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
        default:
          _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
          break;
        case 10: {
          global::Pelvefen.Iam.VerifyRequest subBuilder = new global::Pelvefen.Iam.VerifyRequest();
          // Copies an existing VerifyRequest in before reading, so repeated occurrences of field 1
          // combine instead of the last one replacing the rest.
          if (secretTypeCase_ == SecretTypeOneofCase.VerifyRequest) {
            subBuilder.MergeFrom(VerifyRequest);
          }
          input.ReadMessage(subBuilder);
          VerifyRequest = subBuilder;
          break;
        }
        case 18: {
          // A later field 2 switches the oneof and drops any VerifyRequest read earlier; the last
          // case read wins.
          RefreshToken = input.ReadString();
          break;
        }
      }
    }
  }

}

[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
public sealed class CreateSessionResponse : pb::IMessage<CreateSessionResponse> {
  private static readonly pb::MessageParser<CreateSessionResponse> _parser = new pb::MessageParser<CreateSessionResponse>(() => new CreateSessionResponse());
  private pb::UnknownFieldSet _unknownFields;

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public static pb::MessageParser<CreateSessionResponse> Parser { get { return _parser; } }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public static pbr::MessageDescriptor Descriptor {
    // Index 1 ties this class to the second message type in the file descriptor.
    get { return global::Pelvefen.Licensing.LicensingReflection.Descriptor.MessageTypes[1]; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  pbr::MessageDescriptor pb::IMessage.Descriptor {
    get { return Descriptor; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public CreateSessionResponse() {
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public CreateSessionResponse(CreateSessionResponse other) : this() {
    sessionToken_ = other.sessionToken_;
    sessionValidTo_ = other.sessionValidTo_;
    // Nested message is deep-cloned; a null stays null.
    VerifyResponse = other.verifyResponse_ != null ? other.VerifyResponse.Clone() : null;
    _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public CreateSessionResponse Clone() {
    return new CreateSessionResponse(this);
  }

  /// <summary>Field number for the "session_token" field.</summary>
  public const int SessionTokenFieldNumber = 1;
  /// <summary>
  /// Starts as "" so the getter never returns null; an empty token counts as absent and is not
  /// written.
  /// </summary>
  private string sessionToken_ = "";
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public string SessionToken {
    get { return sessionToken_; }
    set {
      sessionToken_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  /// <summary>Field number for the "session_valid_to" field.</summary>
  public const int SessionValidToFieldNumber = 3;
  /// <summary>
  /// Field number 3, stored as a varint; zero counts as absent and is skipped in WriteTo,
  /// CalculateSize and MergeFrom.
  /// </summary>
  private ulong sessionValidTo_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public ulong SessionValidTo {
    get { return sessionValidTo_; }
    set {
      sessionValidTo_ = value;
    }
  }

  /// <summary>Field number for the "verify_response" field.</summary>
  public const int VerifyResponseFieldNumber = 2;
  /// <summary>
  /// Null means the field is absent; nothing is written for it.
  /// </summary>
  private global::Pelvefen.Iam.VerifyResponse verifyResponse_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public global::Pelvefen.Iam.VerifyResponse VerifyResponse {
    get { return verifyResponse_; }
    set {
      verifyResponse_ = value;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public override bool Equals(object other) {
    return Equals(other as CreateSessionResponse);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public bool Equals(CreateSessionResponse other) {
    if (ReferenceEquals(other, null)) {
      return false;
    }
    if (ReferenceEquals(other, this)) {
      return true;
    }
    if (SessionToken != other.SessionToken) return false;
    if (SessionValidTo != other.SessionValidTo) return false;
    if (!object.Equals(VerifyResponse, other.VerifyResponse)) return false;
    return Equals(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public override int GetHashCode() {
    int hash = 1;
    // Default values are left out of the hash, matching WriteTo, which leaves them out of the
    // encoding.
    if (SessionToken.Length != 0) hash ^= SessionToken.GetHashCode();
    if (SessionValidTo != 0UL) hash ^= SessionValidTo.GetHashCode();
    if (verifyResponse_ != null) hash ^= VerifyResponse.GetHashCode();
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
    // Fields are written in field-number order 1, 2, 3, which is why verify_response (2) comes
    // before session_valid_to (3) here.
    if (SessionToken.Length != 0) {
      output.WriteRawTag(10);
      output.WriteString(SessionToken);
    }
    if (verifyResponse_ != null) {
      output.WriteRawTag(18);
      output.WriteMessage(VerifyResponse);
    }
    if (SessionValidTo != 0UL) {
      // Tag 24 is field 3 with wire type 0 (varint).
      output.WriteRawTag(24);
      output.WriteUInt64(SessionValidTo);
    }
    if (_unknownFields != null) {
      _unknownFields.WriteTo(output);
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public int CalculateSize() {
    int size = 0;
    if (SessionToken.Length != 0) {
      size += 1 + pb::CodedOutputStream.ComputeStringSize(SessionToken);
    }
    if (SessionValidTo != 0UL) {
      // The varint length depends on the value: 1 byte below 128, up to 10 bytes for the largest
      // values.
      size += 1 + pb::CodedOutputStream.ComputeUInt64Size(SessionValidTo);
    }
    if (verifyResponse_ != null) {
      size += 1 + pb::CodedOutputStream.ComputeMessageSize(VerifyResponse);
    }
    if (_unknownFields != null) {
      size += _unknownFields.CalculateSize();
    }
    return size;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public void MergeFrom(CreateSessionResponse other) {
    if (other == null) {
      return;
    }
    // Only non-default values overwrite. Merging in a message whose token is "" keeps this token,
    // and a zero SessionValidTo cannot reset a non-zero one.
    if (other.SessionToken.Length != 0) {
      SessionToken = other.SessionToken;
    }
    if (other.SessionValidTo != 0UL) {
      SessionValidTo = other.SessionValidTo;
    }
    if (other.verifyResponse_ != null) {
      // Creates an empty target if needed, then merges the nested response field by field instead
      // of replacing it.
      if (verifyResponse_ == null) {
        verifyResponse_ = new global::Pelvefen.Iam.VerifyResponse();
      }
      VerifyResponse.MergeFrom(other.VerifyResponse);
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
          SessionToken = input.ReadString();
          break;
        }
        case 18: {
          // Reads straight into any existing nested instance, so repeated field 2 entries merge
          // into one object.
          if (verifyResponse_ == null) {
            verifyResponse_ = new global::Pelvefen.Iam.VerifyResponse();
          }
          input.ReadMessage(verifyResponse_);
          break;
        }
        case 24: {
          // Unlike MergeFrom(CreateSessionResponse), a zero read from the wire is still assigned
          // here.
          SessionValidTo = input.ReadUInt64();
          break;
        }
      }
    }
  }

}

#endregion

}

#endregion Designer generated code
