/*
 * Defines request and response wire messages. Requests carry one kind of credential: an email and
 * password under a home or business choice, a key, product instance authenticators, a claim list,
 * an id and secret, a username and password, or a token. Most responses return an id together with
 * a list of IdentityClaim entries. Each message takes its descriptor by position from
 * CredentialsServiceProviderReflection, so its MessageTypes index must match its place there.
 * Several messages hold a oneof: one object slot plus a case enum, where setting one member
 * replaces any other.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Pelvefen.Iam {

  #region Messages
  public sealed partial class VerifyUserRequest : pb::IMessage<VerifyUserRequest> {
    /// <summary>
    /// Shared parser; its factory yields an empty request with no authenticator selected.
    /// </summary>
    private static readonly pb::MessageParser<VerifyUserRequest> _parser = new pb::MessageParser<VerifyUserRequest>(() => new VerifyUserRequest());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<VerifyUserRequest> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      // Position 0 in the file's message list.
      get { return global::Pelvefen.Iam.CredentialsServiceProviderReflection.Descriptor.MessageTypes[0]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public VerifyUserRequest() {
    }


    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public VerifyUserRequest(VerifyUserRequest other) : this() {
      // Only the active oneof member is deep-cloned, so a copy never shares an authenticator
      // object with its source. When the case is None, nothing is copied.
      switch (other.AuthenticatorCase) {
        case AuthenticatorOneofCase.Home:
          Home = other.Home.Clone();
          break;
        case AuthenticatorOneofCase.Business:
          Business = other.Business.Clone();
          break;
      }

      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public VerifyUserRequest Clone() {
      return new VerifyUserRequest(this);
    }

    /// <summary>Field number for the "home" field.</summary>
    public const int HomeFieldNumber = 1;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::Pelvefen.Iam.VerifyUserRequest.Types.HomeAuthenticators Home {
      // Returns null unless Home is the active case, even while authenticator_ holds a Business
      // object.
      get { return authenticatorCase_ == AuthenticatorOneofCase.Home ? (global::Pelvefen.Iam.VerifyUserRequest.Types.HomeAuthenticators) authenticator_ : null; }
      set {
        // Assigning replaces whatever Business value the slot held. Assigning null clears the
        // oneof to None rather than storing an empty Home.
        authenticator_ = value;
        authenticatorCase_ = value == null ? AuthenticatorOneofCase.None : AuthenticatorOneofCase.Home;
      }
    }

    /// <summary>Field number for the "business" field.</summary>
    public const int BusinessFieldNumber = 2;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::Pelvefen.Iam.VerifyUserRequest.Types.BusinessAuthenticators Business {
      // Uses the same slot as Home; reading Business while Home is active gives null.
      get { return authenticatorCase_ == AuthenticatorOneofCase.Business ? (global::Pelvefen.Iam.VerifyUserRequest.Types.BusinessAuthenticators) authenticator_ : null; }
      set {
        authenticator_ = value;
        authenticatorCase_ = value == null ? AuthenticatorOneofCase.None : AuthenticatorOneofCase.Business;
      }
    }

    /// <summary>
    /// The single storage slot shared by both oneof members; authenticatorCase_ tells which type it
    /// holds.
    /// </summary>
    private object authenticator_;
    /// <summary>Enum of possible cases for the "authenticator" oneof.</summary>
    public enum AuthenticatorOneofCase {
      None = 0,
      Home = 1,
      Business = 2,
    }
    /// <summary>
    /// Starts at None, so a fresh request has no authenticator and writes no bytes for it.
    /// </summary>
    private AuthenticatorOneofCase authenticatorCase_ = AuthenticatorOneofCase.None;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public AuthenticatorOneofCase AuthenticatorCase {
      get { return authenticatorCase_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void ClearAuthenticator() {
      // Resets both the case and the slot, so no stale object stays reachable through
      // authenticator_.
      authenticatorCase_ = AuthenticatorOneofCase.None;
      authenticator_ = null;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      return Equals(other as VerifyUserRequest);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(VerifyUserRequest other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // Both getters return null for the inactive member, so these checks cover every mix. For
      // example, Home on one side and Business on the other already fails at the Home comparison.
      // The case check catches the remaining None versus active mismatch.
      if (!object.Equals(Home, other.Home)) return false;
      if (!object.Equals(Business, other.Business)) return false;
      if (AuthenticatorCase != other.AuthenticatorCase) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      int hash = 1;
      // Only the active member contributes, and the case number is mixed in. An empty Home and an
      // empty Business would otherwise hash the same; with the case, 1 ^ 1 and 1 ^ 2 differ.
      if (authenticatorCase_ == AuthenticatorOneofCase.Home) hash ^= Home.GetHashCode();
      if (authenticatorCase_ == AuthenticatorOneofCase.Business) hash ^= Business.GetHashCode();
      hash ^= (int) authenticatorCase_;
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
      // Tag 10 is field 1 and tag 18 is field 2, both length-delimited. At most one of the two
      // blocks runs because the case holds one value. An active but empty Home is still written,
      // as the tag plus a zero length.
      if (authenticatorCase_ == AuthenticatorOneofCase.Home) {
        output.WriteRawTag(10);
        output.WriteMessage(Home);
      }
      if (authenticatorCase_ == AuthenticatorOneofCase.Business) {
        output.WriteRawTag(18);
        output.WriteMessage(Business);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      int size = 0;
      if (authenticatorCase_ == AuthenticatorOneofCase.Home) {
        // Tag byte plus the nested message's length prefix and body. An empty Home costs 1 + 1 = 2
        // bytes.
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Home);
      }
      if (authenticatorCase_ == AuthenticatorOneofCase.Business) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Business);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(VerifyUserRequest other) {
      if (other == null) {
        return;
      }
      // If other holds Home while this holds Business, the Home getter returns null here. A fresh
      // Home then replaces the Business value instead of merging into it.
      switch (other.AuthenticatorCase) {
        case AuthenticatorOneofCase.Home:
          if (Home == null) {
            Home = new global::Pelvefen.Iam.VerifyUserRequest.Types.HomeAuthenticators();
          }
          // The nested merge copies only non-empty strings, so an empty email or password in other
          // leaves the current value in place.
          Home.MergeFrom(other.Home);
          break;
        case AuthenticatorOneofCase.Business:
          if (Business == null) {
            Business = new global::Pelvefen.Iam.VerifyUserRequest.Types.BusinessAuthenticators();
          }
          Business.MergeFrom(other.Business);
          break;
      }

      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 10: {
            // A fresh builder keeps a nested message from merging into a Business object. When
            // Home is already active, its current contents are copied in first, so several tag 10
            // entries in one input merge instead of replace.
            global::Pelvefen.Iam.VerifyUserRequest.Types.HomeAuthenticators subBuilder = new global::Pelvefen.Iam.VerifyUserRequest.Types.HomeAuthenticators();
            if (authenticatorCase_ == AuthenticatorOneofCase.Home) {
              subBuilder.MergeFrom(Home);
            }
            // ReadMessage reads the length prefix and limits parsing of the nested message to that
            // many bytes.
            input.ReadMessage(subBuilder);
            // Assigning through the property also sets the case to Home, which displaces any
            // Business read earlier.
            Home = subBuilder;
            break;
          }
          case 18: {
            // Mirrors the tag 10 branch for field 2, so the last authenticator kind seen in the
            // input decides the case.
            global::Pelvefen.Iam.VerifyUserRequest.Types.BusinessAuthenticators subBuilder = new global::Pelvefen.Iam.VerifyUserRequest.Types.BusinessAuthenticators();
            if (authenticatorCase_ == AuthenticatorOneofCase.Business) {
              subBuilder.MergeFrom(Business);
            }
            input.ReadMessage(subBuilder);
            Business = subBuilder;
            break;
          }
        }
      }
    }

    #region Nested types
    /// <summary>Container for nested types declared in the VerifyUserRequest message type.</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static partial class Types {
      public sealed partial class HomeAuthenticators : pb::IMessage<HomeAuthenticators> {
        /// <summary>
        /// Shared parser for the home variant of the authenticator oneof.
        /// </summary>
        private static readonly pb::MessageParser<HomeAuthenticators> _parser = new pb::MessageParser<HomeAuthenticators>(() => new HomeAuthenticators());
        private pb::UnknownFieldSet _unknownFields;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public static pb::MessageParser<HomeAuthenticators> Parser { get { return _parser; } }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public static pbr::MessageDescriptor Descriptor {
          // NestedTypes[0] of the enclosing request's descriptor; BusinessAuthenticators uses
          // index 1.
          get { return global::Pelvefen.Iam.VerifyUserRequest.Descriptor.NestedTypes[0]; }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        pbr::MessageDescriptor pb::IMessage.Descriptor {
          get { return Descriptor; }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public HomeAuthenticators() {
        }


        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public HomeAuthenticators(HomeAuthenticators other) : this() {
          // Both strings are immutable and copied by reference; only the unknown field set needs
          // cloning.
          email_ = other.email_;
          password_ = other.password_;
          _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public HomeAuthenticators Clone() {
          return new HomeAuthenticators(this);
        }

        /// <summary>Field number for the "email" field.</summary>
        public const int EmailFieldNumber = 1;
        private string email_ = "";
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public string Email {
          get { return email_; }
          set {
            // Null is rejected. An empty email is the default and counts as unset.
            email_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
          }
        }

        /// <summary>Field number for the "password" field.</summary>
        public const int PasswordFieldNumber = 2;
        private string password_ = "";
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public string Password {
          get { return password_; }
          set {
            // Same null rule as Email. An empty password is not written and not merged.
            password_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
          }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public override bool Equals(object other) {
          return Equals(other as HomeAuthenticators);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public bool Equals(HomeAuthenticators other) {
          if (ReferenceEquals(other, null)) {
            return false;
          }
          if (ReferenceEquals(other, this)) {
            return true;
          }
          // String != compares ordinally, so Email values that differ only in letter case make the
          // messages unequal.
          if (Email != other.Email) return false;
          if (Password != other.Password) return false;
          return Equals(_unknownFields, other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public override int GetHashCode() {
          int hash = 1;
          // Empty strings add nothing, so the hash matches the rule that empty means unset.
          if (Email.Length != 0) hash ^= Email.GetHashCode();
          if (Password.Length != 0) hash ^= Password.GetHashCode();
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
          // Empty strings are skipped. Tag 10 is field 1 and tag 18 is field 2, both
          // length-delimited.
          if (Email.Length != 0) {
            output.WriteRawTag(10);
            output.WriteString(Email);
          }
          if (Password.Length != 0) {
            output.WriteRawTag(18);
            output.WriteString(Password);
          }
          if (_unknownFields != null) {
            _unknownFields.WriteTo(output);
          }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public int CalculateSize() {
          int size = 0;
          if (Email.Length != 0) {
            // For an Email of 5 UTF-8 bytes this adds 1 + 1 + 5 = 7, with one byte each for the
            // tag and the length prefix.
            size += 1 + pb::CodedOutputStream.ComputeStringSize(Email);
          }
          if (Password.Length != 0) {
            size += 1 + pb::CodedOutputStream.ComputeStringSize(Password);
          }
          if (_unknownFields != null) {
            size += _unknownFields.CalculateSize();
          }
          return size;
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public void MergeFrom(HomeAuthenticators other) {
          if (other == null) {
            return;
          }
          // Only non-empty values overwrite, so a merge can never blank Email or Password.
          if (other.Email.Length != 0) {
            Email = other.Email;
          }
          if (other.Password.Length != 0) {
            Password = other.Password;
          }
          _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public void MergeFrom(pb::CodedInputStream input) {
          uint tag;
          // Runs until ReadTag returns 0. Duplicate tags overwrite, so the last value read wins
          // for each field.
          while ((tag = input.ReadTag()) != 0) {
            switch(tag) {
              default:
                _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
                break;
              case 10: {
                Email = input.ReadString();
                break;
              }
              case 18: {
                Password = input.ReadString();
                break;
              }
            }
          }
        }

      }

      public sealed partial class BusinessAuthenticators : pb::IMessage<BusinessAuthenticators> {
        /// <summary>
        /// Shared parser for the business variant of the authenticator oneof.
        /// </summary>
        private static readonly pb::MessageParser<BusinessAuthenticators> _parser = new pb::MessageParser<BusinessAuthenticators>(() => new BusinessAuthenticators());
        private pb::UnknownFieldSet _unknownFields;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public static pb::MessageParser<BusinessAuthenticators> Parser { get { return _parser; } }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public static pbr::MessageDescriptor Descriptor {
          // NestedTypes[1]: the second nested type, right after HomeAuthenticators.
          get { return global::Pelvefen.Iam.VerifyUserRequest.Descriptor.NestedTypes[1]; }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        pbr::MessageDescriptor pb::IMessage.Descriptor {
          get { return Descriptor; }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public BusinessAuthenticators() {
        }


        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public BusinessAuthenticators(BusinessAuthenticators other) : this() {
          // Field layout matches HomeAuthenticators. It stays a distinct type so the enclosing
          // oneof can tell the two choices apart by type and tag.
          email_ = other.email_;
          password_ = other.password_;
          _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public BusinessAuthenticators Clone() {
          return new BusinessAuthenticators(this);
        }

        /// <summary>Field number for the "email" field.</summary>
        public const int EmailFieldNumber = 1;
        private string email_ = "";
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public string Email {
          get { return email_; }
          set {
            // Rejects null; the empty string is the unset default.
            email_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
          }
        }

        /// <summary>Field number for the "password" field.</summary>
        public const int PasswordFieldNumber = 2;
        private string password_ = "";
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public string Password {
          get { return password_; }
          set {
            // Same null rule as Email.
            password_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
          }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public override bool Equals(object other) {
          return Equals(other as BusinessAuthenticators);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public bool Equals(BusinessAuthenticators other) {
          if (ReferenceEquals(other, null)) {
            return false;
          }
          if (ReferenceEquals(other, this)) {
            return true;
          }
          // Ordinal comparison of both strings, then the unknown fields.
          if (Email != other.Email) return false;
          if (Password != other.Password) return false;
          return Equals(_unknownFields, other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public override int GetHashCode() {
          int hash = 1;
          // Only non-empty strings contribute, keeping equal messages on equal hashes.
          if (Email.Length != 0) hash ^= Email.GetHashCode();
          if (Password.Length != 0) hash ^= Password.GetHashCode();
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
          // Writes Email under tag 10 and Password under tag 18, omitting either when empty.
          if (Email.Length != 0) {
            output.WriteRawTag(10);
            output.WriteString(Email);
          }
          if (Password.Length != 0) {
            output.WriteRawTag(18);
            output.WriteString(Password);
          }
          if (_unknownFields != null) {
            _unknownFields.WriteTo(output);
          }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public int CalculateSize() {
          int size = 0;
          if (Email.Length != 0) {
            // Mirrors WriteTo: one tag byte plus the length-prefixed UTF-8 size for each non-empty
            // string.
            size += 1 + pb::CodedOutputStream.ComputeStringSize(Email);
          }
          if (Password.Length != 0) {
            size += 1 + pb::CodedOutputStream.ComputeStringSize(Password);
          }
          if (_unknownFields != null) {
            size += _unknownFields.CalculateSize();
          }
          return size;
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public void MergeFrom(BusinessAuthenticators other) {
          if (other == null) {
            return;
          }
          // Non-empty values from other win; empty ones leave this message's values untouched.
          if (other.Email.Length != 0) {
            Email = other.Email;
          }
          if (other.Password.Length != 0) {
            Password = other.Password;
          }
          _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public void MergeFrom(pb::CodedInputStream input) {
          uint tag;
          // Tags 10 and 18 fill the two strings; anything else is kept as an unknown field.
          while ((tag = input.ReadTag()) != 0) {
            switch(tag) {
              default:
                _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
                break;
              case 10: {
                Email = input.ReadString();
                break;
              }
              case 18: {
                Password = input.ReadString();
                break;
              }
            }
          }
        }

      }

    }
    #endregion

  }

  public sealed partial class VerifyUserResponse : pb::IMessage<VerifyUserResponse> {
    /// <summary>
    /// Shared parser for the reply carrying an id and a claim list.
    /// </summary>
    private static readonly pb::MessageParser<VerifyUserResponse> _parser = new pb::MessageParser<VerifyUserResponse>(() => new VerifyUserResponse());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<VerifyUserResponse> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      // Position 1 in the file's message list.
      get { return global::Pelvefen.Iam.CredentialsServiceProviderReflection.Descriptor.MessageTypes[1]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public VerifyUserResponse() {
    }


    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public VerifyUserResponse(VerifyUserResponse other) : this() {
      // The id string is shared, while the claim list is cloned so that adding to the copy's list
      // leaves the source unchanged.
      assignerId_ = other.assignerId_;
      claims_ = other.claims_.Clone();
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public VerifyUserResponse Clone() {
      return new VerifyUserResponse(this);
    }

    /// <summary>Field number for the "assigner_id" field.</summary>
    public const int AssignerIdFieldNumber = 1;
    private string assignerId_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string AssignerId {
      get { return assignerId_; }
      set {
        // Null is rejected; an empty AssignerId is treated as unset.
        assignerId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "claims" field.</summary>
    public const int ClaimsFieldNumber = 2;
    /// <summary>
    /// Tag 18 is field 2, length-delimited. The codec parses each element with
    /// IdentityClaim.Parser, so every claim is its own nested message on the wire.
    /// </summary>
    private static readonly pb::FieldCodec<global::Pelvefen.Iam.IdentityClaim> _repeated_claims_codec
        = pb::FieldCodec.ForMessage(18, global::Pelvefen.Iam.IdentityClaim.Parser);
    private readonly pbc::RepeatedField<global::Pelvefen.Iam.IdentityClaim> claims_ = new pbc::RepeatedField<global::Pelvefen.Iam.IdentityClaim>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public pbc::RepeatedField<global::Pelvefen.Iam.IdentityClaim> Claims {
      get { return claims_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      return Equals(other as VerifyUserResponse);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(VerifyUserResponse other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (AssignerId != other.AssignerId) return false;
      // Claim lists compare element by element in order, using IdentityClaim equality.
      if(!claims_.Equals(other.claims_)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      int hash = 1;
      // An empty id adds nothing; the list's hash is always mixed in, even when the list is empty.
      if (AssignerId.Length != 0) hash ^= AssignerId.GetHashCode();
      hash ^= claims_.GetHashCode();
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
      // The id goes first under tag 10 when non-empty, then each claim under tag 18.
      if (AssignerId.Length != 0) {
        output.WriteRawTag(10);
        output.WriteString(AssignerId);
      }
      claims_.WriteTo(output, _repeated_claims_codec);
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      int size = 0;
      // Sum of the optional id entry, every tagged claim and any unknown fields, matching WriteTo
      // byte for byte.
      if (AssignerId.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(AssignerId);
      }
      size += claims_.CalculateSize(_repeated_claims_codec);
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(VerifyUserResponse other) {
      if (other == null) {
        return;
      }
      // A non-empty id from other replaces ours; an empty one keeps the current id.
      if (other.AssignerId.Length != 0) {
        AssignerId = other.AssignerId;
      }
      // Claims from other are appended after the existing ones, and duplicates are kept.
      claims_.Add(other.claims_);
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      // Ends when ReadTag returns 0. Unhandled tags are preserved as unknown fields.
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 10: {
            AssignerId = input.ReadString();
            break;
          }
          case 18: {
            // Reads one length-prefixed IdentityClaim and appends it, so claims keep their input
            // order.
            claims_.AddEntriesFrom(input, _repeated_claims_codec);
            break;
          }
        }
      }
    }

  }

  public sealed partial class VerifyLKRequest : pb::IMessage<VerifyLKRequest> {
    /// <summary>
    /// Shared parser for the request carrying a single key string.
    /// </summary>
    private static readonly pb::MessageParser<VerifyLKRequest> _parser = new pb::MessageParser<VerifyLKRequest>(() => new VerifyLKRequest());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<VerifyLKRequest> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      // Position 2 in the file's message list.
      get { return global::Pelvefen.Iam.CredentialsServiceProviderReflection.Descriptor.MessageTypes[2]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public VerifyLKRequest() {
    }


    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public VerifyLKRequest(VerifyLKRequest other) : this() {
      // Copies the key by reference, since strings are immutable, and clones the unknown fields.
      key_ = other.key_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public VerifyLKRequest Clone() {
      return new VerifyLKRequest(this);
    }

    /// <summary>Field number for the "key" field.</summary>
    public const int KeyFieldNumber = 1;
    private string key_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string Key {
      get { return key_; }
      set {
        // Null is rejected; an empty Key is the unset default and is not written.
        key_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      return Equals(other as VerifyLKRequest);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(VerifyLKRequest other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // Ordinal comparison of Key, then of the unknown fields.
      if (Key != other.Key) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      int hash = 1;
      if (Key.Length != 0) hash ^= Key.GetHashCode();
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
      // Nothing is written for an empty Key; otherwise tag 10 comes first, then the
      // length-prefixed text.
      if (Key.Length != 0) {
        output.WriteRawTag(10);
        output.WriteString(Key);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      int size = 0;
      if (Key.Length != 0) {
        // For a 16-byte key this is 1 + 1 + 16 = 18 bytes.
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Key);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(VerifyLKRequest other) {
      if (other == null) {
        return;
      }
      // Only a non-empty Key from other overwrites the current one.
      if (other.Key.Length != 0) {
        Key = other.Key;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 10: {
            // Repeated tag 10 entries overwrite, so the last one read wins.
            Key = input.ReadString();
            break;
          }
        }
      }
    }

  }

  public sealed partial class VerifyLKResponse : pb::IMessage<VerifyLKResponse> {
    /// <summary>
    /// Shared parser for the reply that holds either an id or a requirement, plus claims.
    /// </summary>
    private static readonly pb::MessageParser<VerifyLKResponse> _parser = new pb::MessageParser<VerifyLKResponse>(() => new VerifyLKResponse());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<VerifyLKResponse> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      // Position 3 in the file's message list.
      get { return global::Pelvefen.Iam.CredentialsServiceProviderReflection.Descriptor.MessageTypes[3]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public VerifyLKResponse() {
    }


    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public VerifyLKResponse(VerifyLKResponse other) : this() {
      // Claims are cloned first. Then only the active oneof member is copied: the string directly
      // and the requirement message as a deep clone.
      claims_ = other.claims_.Clone();
      switch (other.ResponseCase) {
        case ResponseOneofCase.AssignerId:
          AssignerId = other.AssignerId;
          break;
        case ResponseOneofCase.CreateRequirement:
          CreateRequirement = other.CreateRequirement.Clone();
          break;
      }

      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public VerifyLKResponse Clone() {
      return new VerifyLKResponse(this);
    }

    /// <summary>Field number for the "assigner_id" field.</summary>
    public const int AssignerIdFieldNumber = 1;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string AssignerId {
      // Returns "" when another case is active. A caller therefore needs ResponseCase to tell an
      // unset id from an empty one.
      get { return responseCase_ == ResponseOneofCase.AssignerId ? (string) response_ : ""; }
      set {
        // Unlike the message member, this setter rejects null and always selects the AssignerId
        // case. Assigning "" therefore still selects AssignerId, and WriteTo then emits tag 10
        // with a zero length, which is 2 bytes.
        response_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
        responseCase_ = ResponseOneofCase.AssignerId;
      }
    }

    /// <summary>Field number for the "create_requirement" field.</summary>
    public const int CreateRequirementFieldNumber = 2;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::Pelvefen.Licensing.CreateAssignerRequirement CreateRequirement {
      get { return responseCase_ == ResponseOneofCase.CreateRequirement ? (global::Pelvefen.Licensing.CreateAssignerRequirement) response_ : null; }
      set {
        response_ = value;
        // A null value clears the oneof to None instead of selecting CreateRequirement.
        responseCase_ = value == null ? ResponseOneofCase.None : ResponseOneofCase.CreateRequirement;
      }
    }

    /// <summary>Field number for the "claims" field.</summary>
    public const int ClaimsFieldNumber = 3;
    /// <summary>
    /// Tag 26 is field 3, length-delimited. Claims sit outside the oneof, so they can accompany
    /// either member or none.
    /// </summary>
    private static readonly pb::FieldCodec<global::Pelvefen.Iam.IdentityClaim> _repeated_claims_codec
        = pb::FieldCodec.ForMessage(26, global::Pelvefen.Iam.IdentityClaim.Parser);
    private readonly pbc::RepeatedField<global::Pelvefen.Iam.IdentityClaim> claims_ = new pbc::RepeatedField<global::Pelvefen.Iam.IdentityClaim>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public pbc::RepeatedField<global::Pelvefen.Iam.IdentityClaim> Claims {
      get { return claims_; }
    }

    /// <summary>
    /// Shared slot holding either a string or a requirement message, as responseCase_ says.
    /// </summary>
    private object response_;
    /// <summary>Enum of possible cases for the "response" oneof.</summary>
    public enum ResponseOneofCase {
      None = 0,
      AssignerId = 1,
      CreateRequirement = 2,
    }
    /// <summary>
    /// Starts at None, so neither oneof member is written until one is set.
    /// </summary>
    private ResponseOneofCase responseCase_ = ResponseOneofCase.None;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public ResponseOneofCase ResponseCase {
      get { return responseCase_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void ClearResponse() {
      responseCase_ = ResponseOneofCase.None;
      response_ = null;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      return Equals(other as VerifyLKResponse);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(VerifyLKResponse other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // Inactive members read as "" and null, so an active empty AssignerId passes these first
      // checks against an instance with no case set. That is why ResponseCase is compared before
      // the unknown fields.
      if (AssignerId != other.AssignerId) return false;
      if (!object.Equals(CreateRequirement, other.CreateRequirement)) return false;
      if(!claims_.Equals(other.claims_)) return false;
      if (ResponseCase != other.ResponseCase) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      int hash = 1;
      // Only the active member's hash is mixed in, plus the case number, so an empty AssignerId
      // and no selection hash differently.
      if (responseCase_ == ResponseOneofCase.AssignerId) hash ^= AssignerId.GetHashCode();
      if (responseCase_ == ResponseOneofCase.CreateRequirement) hash ^= CreateRequirement.GetHashCode();
      hash ^= claims_.GetHashCode();
      hash ^= (int) responseCase_;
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
      // Tag 10 holds the id and tag 18 the nested requirement. At most one is written, followed by
      // every claim under tag 26.
      if (responseCase_ == ResponseOneofCase.AssignerId) {
        output.WriteRawTag(10);
        output.WriteString(AssignerId);
      }
      if (responseCase_ == ResponseOneofCase.CreateRequirement) {
        output.WriteRawTag(18);
        output.WriteMessage(CreateRequirement);
      }
      claims_.WriteTo(output, _repeated_claims_codec);
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      int size = 0;
      if (responseCase_ == ResponseOneofCase.AssignerId) {
        // For an AssignerId of 4 bytes: 1 + 1 + 4 = 6 bytes, counted whenever the case is set,
        // even for an empty id.
        size += 1 + pb::CodedOutputStream.ComputeStringSize(AssignerId);
      }
      if (responseCase_ == ResponseOneofCase.CreateRequirement) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(CreateRequirement);
      }
      size += claims_.CalculateSize(_repeated_claims_codec);
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(VerifyLKResponse other) {
      if (other == null) {
        return;
      }
      // Claims are appended independently of the oneof, so they merge even when other has no case
      // set.
      claims_.Add(other.claims_);
      switch (other.ResponseCase) {
        case ResponseOneofCase.AssignerId:
          // The string member always replaces ours, including with an empty value, because the
          // case alone marks it as set.
          AssignerId = other.AssignerId;
          break;
        case ResponseOneofCase.CreateRequirement:
          // If this currently holds AssignerId, the getter returns null, so a new requirement
          // replaces the id instead of merging with it.
          if (CreateRequirement == null) {
            CreateRequirement = new global::Pelvefen.Licensing.CreateAssignerRequirement();
          }
          CreateRequirement.MergeFrom(other.CreateRequirement);
          break;
      }

      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 10: {
            // Selects the AssignerId case; a later tag 18 in the same input replaces it.
            AssignerId = input.ReadString();
            break;
          }
          case 18: {
            // A fresh builder is seeded with the current requirement only when that case is
            // active. Several tag 18 entries then merge, while an earlier AssignerId is dropped.
            global::Pelvefen.Licensing.CreateAssignerRequirement subBuilder = new global::Pelvefen.Licensing.CreateAssignerRequirement();
            if (responseCase_ == ResponseOneofCase.CreateRequirement) {
              subBuilder.MergeFrom(CreateRequirement);
            }
            input.ReadMessage(subBuilder);
            CreateRequirement = subBuilder;
            break;
          }
          case 26: {
            // Each tag 26 entry appends one claim, whatever oneof member precedes or follows it.
            claims_.AddEntriesFrom(input, _repeated_claims_codec);
            break;
          }
        }
      }
    }

  }

  public sealed partial class VerifyProductInstanceRequest : pb::IMessage<VerifyProductInstanceRequest> {
    /// <summary>
    /// Shared parser for the request that wraps one authenticators message.
    /// </summary>
    private static readonly pb::MessageParser<VerifyProductInstanceRequest> _parser = new pb::MessageParser<VerifyProductInstanceRequest>(() => new VerifyProductInstanceRequest());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<VerifyProductInstanceRequest> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      // Position 4 in the file's message list.
      get { return global::Pelvefen.Iam.CredentialsServiceProviderReflection.Descriptor.MessageTypes[4]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public VerifyProductInstanceRequest() {
    }


    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public VerifyProductInstanceRequest(VerifyProductInstanceRequest other) : this() {
      // A missing field stays null in the copy; a present one is deep-cloned so the copy never
      // shares it.
      authenticators_ = other.authenticators_ != null ? other.authenticators_.Clone() : null;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public VerifyProductInstanceRequest Clone() {
      return new VerifyProductInstanceRequest(this);
    }

    /// <summary>Field number for the "authenticators" field.</summary>
    public const int AuthenticatorsFieldNumber = 1;
    /// <summary>
    /// Singular message field. Null means absent and nothing is written; any non-null value, even
    /// an empty one, is written.
    /// </summary>
    private global::Zalsarel.Licensing.ProductInstance.Types.Authenticators authenticators_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::Zalsarel.Licensing.ProductInstance.Types.Authenticators Authenticators {
      get { return authenticators_; }
      set {
        // Unlike the string setters there is no null check; assigning null marks the field absent.
        authenticators_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      return Equals(other as VerifyProductInstanceRequest);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(VerifyProductInstanceRequest other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // object.Equals treats two nulls as equal and null versus an instance as unequal, then
      // defers to the nested message's Equals.
      if (!object.Equals(Authenticators, other.Authenticators)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      int hash = 1;
      // Absent authenticators add nothing, so an instance with the field absent and no unknown
      // fields hashes to 1.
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
      // Tag 10 is field 1, length-delimited, written only when the field is present.
      if (authenticators_ != null) {
        output.WriteRawTag(10);
        output.WriteMessage(Authenticators);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      int size = 0;
      if (authenticators_ != null) {
        // An empty but present authenticators message still costs 1 + 1 = 2 bytes: the tag plus a
        // zero length.
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Authenticators);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(VerifyProductInstanceRequest other) {
      if (other == null) {
        return;
      }
      // A present field in other merges into our instance, creating one first if needed. A missing
      // field in other leaves ours as it is.
      if (other.authenticators_ != null) {
        if (authenticators_ == null) {
          authenticators_ = new global::Zalsarel.Licensing.ProductInstance.Types.Authenticators();
        }
        Authenticators.MergeFrom(other.Authenticators);
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 10: {
            // Reads into the existing instance rather than a new one, so several tag 10 entries
            // merge their contents.
            if (authenticators_ == null) {
              authenticators_ = new global::Zalsarel.Licensing.ProductInstance.Types.Authenticators();
            }
            input.ReadMessage(authenticators_);
            break;
          }
        }
      }
    }

  }

  public sealed partial class VerifyProductInstanceResponse : pb::IMessage<VerifyProductInstanceResponse> {
    /// <summary>
    /// Shared parser for the reply carrying an id, claims and an optional action flag.
    /// </summary>
    private static readonly pb::MessageParser<VerifyProductInstanceResponse> _parser = new pb::MessageParser<VerifyProductInstanceResponse>(() => new VerifyProductInstanceResponse());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<VerifyProductInstanceResponse> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      // Position 5 in the file's message list.
      get { return global::Pelvefen.Iam.CredentialsServiceProviderReflection.Descriptor.MessageTypes[5]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public VerifyProductInstanceResponse() {
    }


    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public VerifyProductInstanceResponse(VerifyProductInstanceResponse other) : this() {
      // The id is copied, claims are cloned, and then whichever action flag is active is copied,
      // which also sets the copy's case.
      productInstanceId_ = other.productInstanceId_;
      claims_ = other.claims_.Clone();
      switch (other.ActionCase) {
        case ActionOneofCase.ReassignNeeded:
          ReassignNeeded = other.ReassignNeeded;
          break;
        case ActionOneofCase.Deleted:
          Deleted = other.Deleted;
          break;
      }

      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public VerifyProductInstanceResponse Clone() {
      return new VerifyProductInstanceResponse(this);
    }

    /// <summary>Field number for the "product_instance_id" field.</summary>
    public const int ProductInstanceIdFieldNumber = 1;
    /// <summary>
    /// Empty by default, meaning unset; setters reject null.
    /// </summary>
    private string productInstanceId_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string ProductInstanceId {
      get { return productInstanceId_; }
      set {
        productInstanceId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "claims" field.</summary>
    public const int ClaimsFieldNumber = 2;
    /// <summary>
    /// Tag 18 is field 2, length-delimited; each claim is a separate nested message.
    /// </summary>
    private static readonly pb::FieldCodec<global::Pelvefen.Iam.IdentityClaim> _repeated_claims_codec
        = pb::FieldCodec.ForMessage(18, global::Pelvefen.Iam.IdentityClaim.Parser);
    private readonly pbc::RepeatedField<global::Pelvefen.Iam.IdentityClaim> claims_ = new pbc::RepeatedField<global::Pelvefen.Iam.IdentityClaim>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public pbc::RepeatedField<global::Pelvefen.Iam.IdentityClaim> Claims {
      get { return claims_; }
    }

    /// <summary>Field number for the "reassign_needed" field.</summary>
    public const int ReassignNeededFieldNumber = 3;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool ReassignNeeded {
      // Returns false both when Deleted is active and when ReassignNeeded is active and false, so
      // only ActionCase separates those states.
      get { return actionCase_ == ActionOneofCase.ReassignNeeded ? (bool) action_ : false; }
      set {
        // Boxes the bool into the shared slot and always selects this case, even for false.
        // WriteTo then emits it, so ReassignNeeded = false still takes 2 bytes on the wire.
        action_ = value;
        actionCase_ = ActionOneofCase.ReassignNeeded;
      }
    }

    /// <summary>Field number for the "deleted" field.</summary>
    public const int DeletedFieldNumber = 4;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Deleted {
      get { return actionCase_ == ActionOneofCase.Deleted ? (bool) action_ : false; }
      set {
        // Selecting Deleted drops any ReassignNeeded value from the shared slot.
        action_ = value;
        actionCase_ = ActionOneofCase.Deleted;
      }
    }

    private object action_;
    /// <summary>Enum of possible cases for the "action" oneof.</summary>
    public enum ActionOneofCase {
      None = 0,
      ReassignNeeded = 3,
      Deleted = 4,
    }
    private ActionOneofCase actionCase_ = ActionOneofCase.None;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public ActionOneofCase ActionCase {
      get { return actionCase_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void ClearAction() {
      // Returns both flags to reading false and stops either from being written.
      actionCase_ = ActionOneofCase.None;
      action_ = null;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      return Equals(other as VerifyProductInstanceResponse);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(VerifyProductInstanceResponse other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (ProductInstanceId != other.ProductInstanceId) return false;
      if(!claims_.Equals(other.claims_)) return false;
      // Both getters read false when inactive, so the ActionCase check is what separates an active
      // false flag from no action.
      if (ReassignNeeded != other.ReassignNeeded) return false;
      if (Deleted != other.Deleted) return false;
      if (ActionCase != other.ActionCase) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      int hash = 1;
      if (ProductInstanceId.Length != 0) hash ^= ProductInstanceId.GetHashCode();
      hash ^= claims_.GetHashCode();
      // Only the active flag's hash is mixed in, plus the case number, so ReassignNeeded = true
      // and Deleted = true hash differently (case 3 versus 4).
      if (actionCase_ == ActionOneofCase.ReassignNeeded) hash ^= ReassignNeeded.GetHashCode();
      if (actionCase_ == ActionOneofCase.Deleted) hash ^= Deleted.GetHashCode();
      hash ^= (int) actionCase_;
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
      if (ProductInstanceId.Length != 0) {
        output.WriteRawTag(10);
        output.WriteString(ProductInstanceId);
      }
      claims_.WriteTo(output, _repeated_claims_codec);
      // Tag 24 is field 3 as a varint (3 << 3 | 0) and tag 32 is field 4. WriteBool writes 1 or 0
      // in one byte.
      if (actionCase_ == ActionOneofCase.ReassignNeeded) {
        output.WriteRawTag(24);
        output.WriteBool(ReassignNeeded);
      }
      if (actionCase_ == ActionOneofCase.Deleted) {
        output.WriteRawTag(32);
        output.WriteBool(Deleted);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      int size = 0;
      if (ProductInstanceId.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(ProductInstanceId);
      }
      size += claims_.CalculateSize(_repeated_claims_codec);
      if (actionCase_ == ActionOneofCase.ReassignNeeded) {
        // One tag byte plus one value byte, whatever the flag's value.
        size += 1 + 1;
      }
      if (actionCase_ == ActionOneofCase.Deleted) {
        size += 1 + 1;
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(VerifyProductInstanceResponse other) {
      if (other == null) {
        return;
      }
      if (other.ProductInstanceId.Length != 0) {
        ProductInstanceId = other.ProductInstanceId;
      }
      claims_.Add(other.claims_);
      // Copies the active flag from other and replaces any action we held. With no case in other,
      // our action is left unchanged.
      switch (other.ActionCase) {
        case ActionOneofCase.ReassignNeeded:
          ReassignNeeded = other.ReassignNeeded;
          break;
        case ActionOneofCase.Deleted:
          Deleted = other.Deleted;
          break;
      }

      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 10: {
            ProductInstanceId = input.ReadString();
            break;
          }
          case 18: {
            claims_.AddEntriesFrom(input, _repeated_claims_codec);
            break;
          }
          case 24: {
            // A later tag 32 in the same input switches the case to Deleted; the last flag read
            // decides.
            ReassignNeeded = input.ReadBool();
            break;
          }
          case 32: {
            Deleted = input.ReadBool();
            break;
          }
        }
      }
    }

  }

  public sealed partial class VerifyIdentityClaimsRequest : pb::IMessage<VerifyIdentityClaimsRequest> {
    /// <summary>
    /// Shared parser for the request carrying only a claim list.
    /// </summary>
    private static readonly pb::MessageParser<VerifyIdentityClaimsRequest> _parser = new pb::MessageParser<VerifyIdentityClaimsRequest>(() => new VerifyIdentityClaimsRequest());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<VerifyIdentityClaimsRequest> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      // Position 6 in the file's message list.
      get { return global::Pelvefen.Iam.CredentialsServiceProviderReflection.Descriptor.MessageTypes[6]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public VerifyIdentityClaimsRequest() {
    }


    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public VerifyIdentityClaimsRequest(VerifyIdentityClaimsRequest other) : this() {
      // Clones the claim list so the copy's list can be changed independently of the source's.
      claims_ = other.claims_.Clone();
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public VerifyIdentityClaimsRequest Clone() {
      return new VerifyIdentityClaimsRequest(this);
    }

    /// <summary>Field number for the "claims" field.</summary>
    public const int ClaimsFieldNumber = 1;
    /// <summary>
    /// Tag 10 here, because claims are field 1 in this message, unlike the tag 18 used by the
    /// responses.
    /// </summary>
    private static readonly pb::FieldCodec<global::Pelvefen.Iam.IdentityClaim> _repeated_claims_codec
        = pb::FieldCodec.ForMessage(10, global::Pelvefen.Iam.IdentityClaim.Parser);
    private readonly pbc::RepeatedField<global::Pelvefen.Iam.IdentityClaim> claims_ = new pbc::RepeatedField<global::Pelvefen.Iam.IdentityClaim>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public pbc::RepeatedField<global::Pelvefen.Iam.IdentityClaim> Claims {
      get { return claims_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      return Equals(other as VerifyIdentityClaimsRequest);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(VerifyIdentityClaimsRequest other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // Claim lists must match element by element in the same order.
      if(!claims_.Equals(other.claims_)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      int hash = 1;
      hash ^= claims_.GetHashCode();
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
      // An empty list writes nothing, so an instance with no claims and no unknown fields encodes
      // to zero bytes.
      claims_.WriteTo(output, _repeated_claims_codec);
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      int size = 0;
      size += claims_.CalculateSize(_repeated_claims_codec);
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(VerifyIdentityClaimsRequest other) {
      if (other == null) {
        return;
      }
      // Appends other's claims after ours; nothing is removed or deduplicated.
      claims_.Add(other.claims_);
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 10: {
            // Each tag 10 entry appends one length-prefixed IdentityClaim.
            claims_.AddEntriesFrom(input, _repeated_claims_codec);
            break;
          }
        }
      }
    }

  }

  public sealed partial class VerifyIdentityClaimsResponse : pb::IMessage<VerifyIdentityClaimsResponse> {
    /// <summary>
    /// Shared parser for the reply that reports one of three flags.
    /// </summary>
    private static readonly pb::MessageParser<VerifyIdentityClaimsResponse> _parser = new pb::MessageParser<VerifyIdentityClaimsResponse>(() => new VerifyIdentityClaimsResponse());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<VerifyIdentityClaimsResponse> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      // Position 7 in the file's message list.
      get { return global::Pelvefen.Iam.CredentialsServiceProviderReflection.Descriptor.MessageTypes[7]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public VerifyIdentityClaimsResponse() {
    }


    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public VerifyIdentityClaimsResponse(VerifyIdentityClaimsResponse other) : this() {
      // Copies only the active flag; through the setter, that also sets the copy's case.
      switch (other.ResponseCase) {
        case ResponseOneofCase.Ok:
          Ok = other.Ok;
          break;
        case ResponseOneofCase.ReassignNeeded:
          ReassignNeeded = other.ReassignNeeded;
          break;
        case ResponseOneofCase.Deleted:
          Deleted = other.Deleted;
          break;
      }

      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public VerifyIdentityClaimsResponse Clone() {
      return new VerifyIdentityClaimsResponse(this);
    }

    /// <summary>Field number for the "ok" field.</summary>
    public const int OkFieldNumber = 1;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Ok {
      // Reads false unless Ok is the active case; an active Ok may itself hold false.
      get { return responseCase_ == ResponseOneofCase.Ok ? (bool) response_ : false; }
      set {
        response_ = value;
        // Selecting Ok replaces any ReassignNeeded or Deleted value in the slot.
        responseCase_ = ResponseOneofCase.Ok;
      }
    }

    /// <summary>Field number for the "reassign_needed" field.</summary>
    public const int ReassignNeededFieldNumber = 2;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool ReassignNeeded {
      get { return responseCase_ == ResponseOneofCase.ReassignNeeded ? (bool) response_ : false; }
      set {
        response_ = value;
        responseCase_ = ResponseOneofCase.ReassignNeeded;
      }
    }

    /// <summary>Field number for the "deleted" field.</summary>
    public const int DeletedFieldNumber = 3;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Deleted {
      get { return responseCase_ == ResponseOneofCase.Deleted ? (bool) response_ : false; }
      set {
        response_ = value;
        responseCase_ = ResponseOneofCase.Deleted;
      }
    }

    private object response_;
    /// <summary>Enum of possible cases for the "response" oneof.</summary>
    public enum ResponseOneofCase {
      /// <summary>
      /// Case values 1 to 3 match the field numbers of Ok, ReassignNeeded and Deleted.
      /// </summary>
      None = 0,
      Ok = 1,
      ReassignNeeded = 2,
      Deleted = 3,
    }
    private ResponseOneofCase responseCase_ = ResponseOneofCase.None;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public ResponseOneofCase ResponseCase {
      get { return responseCase_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void ClearResponse() {
      responseCase_ = ResponseOneofCase.None;
      response_ = null;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      return Equals(other as VerifyIdentityClaimsResponse);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(VerifyIdentityClaimsResponse other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // Inactive flags read false, so the three value checks can all pass while the cases differ.
      // The ResponseCase check then decides.
      if (Ok != other.Ok) return false;
      if (ReassignNeeded != other.ReassignNeeded) return false;
      if (Deleted != other.Deleted) return false;
      if (ResponseCase != other.ResponseCase) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      int hash = 1;
      // At most one flag contributes, and the case number separates, for example, Ok = true from
      // Deleted = true.
      if (responseCase_ == ResponseOneofCase.Ok) hash ^= Ok.GetHashCode();
      if (responseCase_ == ResponseOneofCase.ReassignNeeded) hash ^= ReassignNeeded.GetHashCode();
      if (responseCase_ == ResponseOneofCase.Deleted) hash ^= Deleted.GetHashCode();
      hash ^= (int) responseCase_;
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
      // Tags 8, 16 and 24 are fields 1, 2 and 3 with varint wire type. Only the active flag is
      // written, including when it is false.
      if (responseCase_ == ResponseOneofCase.Ok) {
        output.WriteRawTag(8);
        output.WriteBool(Ok);
      }
      if (responseCase_ == ResponseOneofCase.ReassignNeeded) {
        output.WriteRawTag(16);
        output.WriteBool(ReassignNeeded);
      }
      if (responseCase_ == ResponseOneofCase.Deleted) {
        output.WriteRawTag(24);
        output.WriteBool(Deleted);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      int size = 0;
      // Each active flag costs one tag byte plus one value byte, so any set case adds exactly 2.
      if (responseCase_ == ResponseOneofCase.Ok) {
        size += 1 + 1;
      }
      if (responseCase_ == ResponseOneofCase.ReassignNeeded) {
        size += 1 + 1;
      }
      if (responseCase_ == ResponseOneofCase.Deleted) {
        size += 1 + 1;
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(VerifyIdentityClaimsResponse other) {
      if (other == null) {
        return;
      }
      // The active flag in other replaces whatever flag we held; no case in other leaves ours.
      switch (other.ResponseCase) {
        case ResponseOneofCase.Ok:
          Ok = other.Ok;
          break;
        case ResponseOneofCase.ReassignNeeded:
          ReassignNeeded = other.ReassignNeeded;
          break;
        case ResponseOneofCase.Deleted:
          Deleted = other.Deleted;
          break;
      }

      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          // Each of the three tags sets its own case, so the last flag read from the input wins.
          case 8: {
            Ok = input.ReadBool();
            break;
          }
          case 16: {
            ReassignNeeded = input.ReadBool();
            break;
          }
          case 24: {
            Deleted = input.ReadBool();
            break;
          }
        }
      }
    }

  }

  public sealed partial class VerifyServiceRequest : pb::IMessage<VerifyServiceRequest> {
    /// <summary>
    /// Shared parser for the request carrying an id and a secret.
    /// </summary>
    private static readonly pb::MessageParser<VerifyServiceRequest> _parser = new pb::MessageParser<VerifyServiceRequest>(() => new VerifyServiceRequest());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<VerifyServiceRequest> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      // Position 8 in the file's message list.
      get { return global::Pelvefen.Iam.CredentialsServiceProviderReflection.Descriptor.MessageTypes[8]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public VerifyServiceRequest() {
    }


    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public VerifyServiceRequest(VerifyServiceRequest other) : this() {
      // Both strings are copied by reference; only unknown fields are cloned.
      id_ = other.id_;
      secret_ = other.secret_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public VerifyServiceRequest Clone() {
      return new VerifyServiceRequest(this);
    }

    /// <summary>Field number for the "id" field.</summary>
    public const int IdFieldNumber = 1;
    private string id_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string Id {
      get { return id_; }
      set {
        // Null is rejected; an empty Id counts as unset and is not written.
        id_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "secret" field.</summary>
    public const int SecretFieldNumber = 2;
    private string secret_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string Secret {
      get { return secret_; }
      set {
        // Same null rule; an empty Secret is omitted from the output and ignored by merges.
        secret_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      return Equals(other as VerifyServiceRequest);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(VerifyServiceRequest other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // Ordinal comparison of Id, then Secret, then unknown fields.
      if (Id != other.Id) return false;
      if (Secret != other.Secret) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      int hash = 1;
      if (Id.Length != 0) hash ^= Id.GetHashCode();
      if (Secret.Length != 0) hash ^= Secret.GetHashCode();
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
      // Tag 10 for Id and tag 18 for Secret, each skipped when empty.
      if (Id.Length != 0) {
        output.WriteRawTag(10);
        output.WriteString(Id);
      }
      if (Secret.Length != 0) {
        output.WriteRawTag(18);
        output.WriteString(Secret);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      int size = 0;
      // One tag byte plus the length-prefixed UTF-8 size for each non-empty string, matching
      // WriteTo.
      if (Id.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Id);
      }
      if (Secret.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Secret);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(VerifyServiceRequest other) {
      if (other == null) {
        return;
      }
      // Non-empty values in other replace ours; empty ones never clear a field.
      if (other.Id.Length != 0) {
        Id = other.Id;
      }
      if (other.Secret.Length != 0) {
        Secret = other.Secret;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          // Duplicate tags overwrite, so the last Id and the last Secret read are kept.
          case 10: {
            Id = input.ReadString();
            break;
          }
          case 18: {
            Secret = input.ReadString();
            break;
          }
        }
      }
    }

  }

  public sealed partial class VerifyServiceResponse : pb::IMessage<VerifyServiceResponse> {
    /// <summary>
    /// Shared parser for the reply carrying a service id and claims.
    /// </summary>
    private static readonly pb::MessageParser<VerifyServiceResponse> _parser = new pb::MessageParser<VerifyServiceResponse>(() => new VerifyServiceResponse());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<VerifyServiceResponse> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      // Position 9 in the file's message list.
      get { return global::Pelvefen.Iam.CredentialsServiceProviderReflection.Descriptor.MessageTypes[9]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public VerifyServiceResponse() {
    }


    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public VerifyServiceResponse(VerifyServiceResponse other) : this() {
      // Copies the id and clones the claim list.
      serviceId_ = other.serviceId_;
      claims_ = other.claims_.Clone();
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public VerifyServiceResponse Clone() {
      return new VerifyServiceResponse(this);
    }

    /// <summary>Field number for the "service_id" field.</summary>
    public const int ServiceIdFieldNumber = 1;
    private string serviceId_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string ServiceId {
      get { return serviceId_; }
      set {
        serviceId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "claims" field.</summary>
    public const int ClaimsFieldNumber = 2;
    /// <summary>
    /// Tag 18 is field 2, length-delimited, with each claim parsed by IdentityClaim.Parser.
    /// </summary>
    private static readonly pb::FieldCodec<global::Pelvefen.Iam.IdentityClaim> _repeated_claims_codec
        = pb::FieldCodec.ForMessage(18, global::Pelvefen.Iam.IdentityClaim.Parser);
    private readonly pbc::RepeatedField<global::Pelvefen.Iam.IdentityClaim> claims_ = new pbc::RepeatedField<global::Pelvefen.Iam.IdentityClaim>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public pbc::RepeatedField<global::Pelvefen.Iam.IdentityClaim> Claims {
      get { return claims_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      return Equals(other as VerifyServiceResponse);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(VerifyServiceResponse other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // Ordinal id comparison, then an ordered claim comparison.
      if (ServiceId != other.ServiceId) return false;
      if(!claims_.Equals(other.claims_)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      int hash = 1;
      if (ServiceId.Length != 0) hash ^= ServiceId.GetHashCode();
      hash ^= claims_.GetHashCode();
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
      // The id under tag 10 when non-empty, then each claim under tag 18.
      if (ServiceId.Length != 0) {
        output.WriteRawTag(10);
        output.WriteString(ServiceId);
      }
      claims_.WriteTo(output, _repeated_claims_codec);
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      int size = 0;
      // Sums the optional id entry, each tagged claim and the unknown fields.
      if (ServiceId.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(ServiceId);
      }
      size += claims_.CalculateSize(_repeated_claims_codec);
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(VerifyServiceResponse other) {
      if (other == null) {
        return;
      }
      // Only a non-empty ServiceId from other replaces ours.
      if (other.ServiceId.Length != 0) {
        ServiceId = other.ServiceId;
      }
      // Claims are appended in other's order after our own.
      claims_.Add(other.claims_);
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          // The last tag 10 read sets the id; tag 18 entries accumulate as claims.
          case 10: {
            ServiceId = input.ReadString();
            break;
          }
          case 18: {
            claims_.AddEntriesFrom(input, _repeated_claims_codec);
            break;
          }
        }
      }
    }

  }

  public sealed partial class VerifyLicenseUsernameRequest : pb::IMessage<VerifyLicenseUsernameRequest> {
    /// <summary>
    /// Shared parser for the request carrying a username and password.
    /// </summary>
    private static readonly pb::MessageParser<VerifyLicenseUsernameRequest> _parser = new pb::MessageParser<VerifyLicenseUsernameRequest>(() => new VerifyLicenseUsernameRequest());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<VerifyLicenseUsernameRequest> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      // Position 10 in the file's message list.
      get { return global::Pelvefen.Iam.CredentialsServiceProviderReflection.Descriptor.MessageTypes[10]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public VerifyLicenseUsernameRequest() {
    }


    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public VerifyLicenseUsernameRequest(VerifyLicenseUsernameRequest other) : this() {
      // Copies both strings by reference and clones the unknown fields.
      username_ = other.username_;
      password_ = other.password_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public VerifyLicenseUsernameRequest Clone() {
      return new VerifyLicenseUsernameRequest(this);
    }

    /// <summary>Field number for the "username" field.</summary>
    public const int UsernameFieldNumber = 1;
    private string username_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string Username {
      get { return username_; }
      set {
        // Null is rejected; an empty Username is the unset default.
        username_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "password" field.</summary>
    public const int PasswordFieldNumber = 2;
    private string password_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string Password {
      get { return password_; }
      set {
        // Same null rule as Username.
        password_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      return Equals(other as VerifyLicenseUsernameRequest);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(VerifyLicenseUsernameRequest other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // Ordinal comparisons, so a Username that differs only in letter case makes the messages
      // unequal.
      if (Username != other.Username) return false;
      if (Password != other.Password) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      int hash = 1;
      if (Username.Length != 0) hash ^= Username.GetHashCode();
      if (Password.Length != 0) hash ^= Password.GetHashCode();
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
      // Tag 10 for Username and tag 18 for Password, each omitted when empty.
      if (Username.Length != 0) {
        output.WriteRawTag(10);
        output.WriteString(Username);
      }
      if (Password.Length != 0) {
        output.WriteRawTag(18);
        output.WriteString(Password);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      int size = 0;
      // For a 6-byte Username this adds 1 + 1 + 6 = 8 bytes.
      if (Username.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Username);
      }
      if (Password.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Password);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(VerifyLicenseUsernameRequest other) {
      if (other == null) {
        return;
      }
      // Only non-empty values from other overwrite ours.
      if (other.Username.Length != 0) {
        Username = other.Username;
      }
      if (other.Password.Length != 0) {
        Password = other.Password;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          // Repeated tags overwrite, so the last value read wins.
          case 10: {
            Username = input.ReadString();
            break;
          }
          case 18: {
            Password = input.ReadString();
            break;
          }
        }
      }
    }

  }

  public sealed partial class VerifyLicenseUsernameResponse : pb::IMessage<VerifyLicenseUsernameResponse> {
    /// <summary>
    /// Shared parser for the reply carrying an id and claims.
    /// </summary>
    private static readonly pb::MessageParser<VerifyLicenseUsernameResponse> _parser = new pb::MessageParser<VerifyLicenseUsernameResponse>(() => new VerifyLicenseUsernameResponse());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<VerifyLicenseUsernameResponse> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      // Position 11 in the file's message list.
      get { return global::Pelvefen.Iam.CredentialsServiceProviderReflection.Descriptor.MessageTypes[11]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public VerifyLicenseUsernameResponse() {
    }


    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public VerifyLicenseUsernameResponse(VerifyLicenseUsernameResponse other) : this() {
      // Copies the id and clones the claim list so the two instances do not share it.
      assignerId_ = other.assignerId_;
      claims_ = other.claims_.Clone();
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public VerifyLicenseUsernameResponse Clone() {
      return new VerifyLicenseUsernameResponse(this);
    }

    /// <summary>Field number for the "assigner_id" field.</summary>
    public const int AssignerIdFieldNumber = 1;
    private string assignerId_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string AssignerId {
      get { return assignerId_; }
      set {
        assignerId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "claims" field.</summary>
    public const int ClaimsFieldNumber = 2;
    /// <summary>
    /// Tag 18 is field 2, length-delimited, with each element an IdentityClaim.
    /// </summary>
    private static readonly pb::FieldCodec<global::Pelvefen.Iam.IdentityClaim> _repeated_claims_codec
        = pb::FieldCodec.ForMessage(18, global::Pelvefen.Iam.IdentityClaim.Parser);
    private readonly pbc::RepeatedField<global::Pelvefen.Iam.IdentityClaim> claims_ = new pbc::RepeatedField<global::Pelvefen.Iam.IdentityClaim>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public pbc::RepeatedField<global::Pelvefen.Iam.IdentityClaim> Claims {
      get { return claims_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      return Equals(other as VerifyLicenseUsernameResponse);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(VerifyLicenseUsernameResponse other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // Ordinal id comparison, then claims compared element by element in order.
      if (AssignerId != other.AssignerId) return false;
      if(!claims_.Equals(other.claims_)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      int hash = 1;
      if (AssignerId.Length != 0) hash ^= AssignerId.GetHashCode();
      hash ^= claims_.GetHashCode();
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
      // Writes the id when non-empty, then every claim, then unknown fields.
      if (AssignerId.Length != 0) {
        output.WriteRawTag(10);
        output.WriteString(AssignerId);
      }
      claims_.WriteTo(output, _repeated_claims_codec);
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      int size = 0;
      if (AssignerId.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(AssignerId);
      }
      // Each claim counts its tag, its length prefix and its body.
      size += claims_.CalculateSize(_repeated_claims_codec);
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(VerifyLicenseUsernameResponse other) {
      if (other == null) {
        return;
      }
      // An empty id in other leaves ours in place.
      if (other.AssignerId.Length != 0) {
        AssignerId = other.AssignerId;
      }
      // Appends other's claims; duplicates are kept.
      claims_.Add(other.claims_);
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          // The last tag 10 read sets the id.
          case 10: {
            AssignerId = input.ReadString();
            break;
          }
          case 18: {
            claims_.AddEntriesFrom(input, _repeated_claims_codec);
            break;
          }
        }
      }
    }

  }

  public sealed partial class VerifyTokenRequest : pb::IMessage<VerifyTokenRequest> {
    /// <summary>
    /// Shared parser for the request carrying a single token string.
    /// </summary>
    private static readonly pb::MessageParser<VerifyTokenRequest> _parser = new pb::MessageParser<VerifyTokenRequest>(() => new VerifyTokenRequest());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<VerifyTokenRequest> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      // Position 12 in the file's message list.
      get { return global::Pelvefen.Iam.CredentialsServiceProviderReflection.Descriptor.MessageTypes[12]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public VerifyTokenRequest() {
    }


    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public VerifyTokenRequest(VerifyTokenRequest other) : this() {
      // Copies the token by reference and clones the unknown fields.
      token_ = other.token_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public VerifyTokenRequest Clone() {
      return new VerifyTokenRequest(this);
    }

    /// <summary>Field number for the "token" field.</summary>
    public const int TokenFieldNumber = 1;
    private string token_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string Token {
      get { return token_; }
      set {
        // Null is rejected; an empty Token is the unset default and is not written.
        token_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      return Equals(other as VerifyTokenRequest);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(VerifyTokenRequest other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // Ordinal comparison of Token, then of the unknown fields.
      if (Token != other.Token) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      int hash = 1;
      if (Token.Length != 0) hash ^= Token.GetHashCode();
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
      // Tag 10 then the length-prefixed token, skipped when empty.
      if (Token.Length != 0) {
        output.WriteRawTag(10);
        output.WriteString(Token);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      int size = 0;
      // The length prefix grows beyond one byte once the token exceeds 127 bytes. A 200-byte token
      // gives 1 + 2 + 200 = 203.
      if (Token.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Token);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(VerifyTokenRequest other) {
      if (other == null) {
        return;
      }
      // Only a non-empty Token from other replaces ours.
      if (other.Token.Length != 0) {
        Token = other.Token;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 10: {
            // Repeated tag 10 entries overwrite; the last one wins.
            Token = input.ReadString();
            break;
          }
        }
      }
    }

  }

  public sealed partial class VerifyTokenResponse : pb::IMessage<VerifyTokenResponse> {
    /// <summary>
    /// Shared parser for the reply carrying an id and claims.
    /// </summary>
    private static readonly pb::MessageParser<VerifyTokenResponse> _parser = new pb::MessageParser<VerifyTokenResponse>(() => new VerifyTokenResponse());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<VerifyTokenResponse> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      // Position 13 in the file's message list.
      get { return global::Pelvefen.Iam.CredentialsServiceProviderReflection.Descriptor.MessageTypes[13]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public VerifyTokenResponse() {
    }


    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public VerifyTokenResponse(VerifyTokenResponse other) : this() {
      // Copies the id and clones the claim list.
      assignerId_ = other.assignerId_;
      claims_ = other.claims_.Clone();
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public VerifyTokenResponse Clone() {
      return new VerifyTokenResponse(this);
    }

    /// <summary>Field number for the "assigner_id" field.</summary>
    public const int AssignerIdFieldNumber = 1;
    private string assignerId_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string AssignerId {
      get { return assignerId_; }
      set {
        assignerId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "claims" field.</summary>
    public const int ClaimsFieldNumber = 2;
    /// <summary>
    /// Tag 18 is field 2, length-delimited, with each element an IdentityClaim.
    /// </summary>
    private static readonly pb::FieldCodec<global::Pelvefen.Iam.IdentityClaim> _repeated_claims_codec
        = pb::FieldCodec.ForMessage(18, global::Pelvefen.Iam.IdentityClaim.Parser);
    private readonly pbc::RepeatedField<global::Pelvefen.Iam.IdentityClaim> claims_ = new pbc::RepeatedField<global::Pelvefen.Iam.IdentityClaim>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public pbc::RepeatedField<global::Pelvefen.Iam.IdentityClaim> Claims {
      get { return claims_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      return Equals(other as VerifyTokenResponse);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(VerifyTokenResponse other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // Ordinal id comparison, then an ordered claim comparison.
      if (AssignerId != other.AssignerId) return false;
      if(!claims_.Equals(other.claims_)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      int hash = 1;
      if (AssignerId.Length != 0) hash ^= AssignerId.GetHashCode();
      hash ^= claims_.GetHashCode();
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
      // The id under tag 10 when non-empty, followed by each claim under tag 18.
      if (AssignerId.Length != 0) {
        output.WriteRawTag(10);
        output.WriteString(AssignerId);
      }
      claims_.WriteTo(output, _repeated_claims_codec);
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      int size = 0;
      if (AssignerId.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(AssignerId);
      }
      // Adds the size of every tagged claim, which is zero for an empty list.
      size += claims_.CalculateSize(_repeated_claims_codec);
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(VerifyTokenResponse other) {
      if (other == null) {
        return;
      }
      // An empty id in other keeps the current one.
      if (other.AssignerId.Length != 0) {
        AssignerId = other.AssignerId;
      }
      // Other's claims go after ours, with duplicates kept.
      claims_.Add(other.claims_);
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 10: {
            AssignerId = input.ReadString();
            break;
          }
          case 18: {
            // Each tag 18 entry appends one claim in input order.
            claims_.AddEntriesFrom(input, _repeated_claims_codec);
            break;
          }
        }
      }
    }

  }

  public sealed partial class IdentityClaim : pb::IMessage<IdentityClaim> {
    /// <summary>
    /// Shared parser for a single claim: a key, a value and a header name.
    /// </summary>
    private static readonly pb::MessageParser<IdentityClaim> _parser = new pb::MessageParser<IdentityClaim>(() => new IdentityClaim());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<IdentityClaim> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      // Position 14 in the file's message list. The claim lists of the other messages parse their
      // elements through this type's Parser.
      get { return global::Pelvefen.Iam.CredentialsServiceProviderReflection.Descriptor.MessageTypes[14]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public IdentityClaim() {
    }


    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public IdentityClaim(IdentityClaim other) : this() {
      // All three strings are copied by reference; only unknown fields are cloned.
      key_ = other.key_;
      value_ = other.value_;
      headerName_ = other.headerName_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public IdentityClaim Clone() {
      return new IdentityClaim(this);
    }

    /// <summary>Field number for the "key" field.</summary>
    public const int KeyFieldNumber = 1;
    private string key_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string Key {
      get { return key_; }
      set {
        // Null is rejected; an empty Key is the unset default.
        key_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "value" field.</summary>
    public const int ValueFieldNumber = 2;
    private string value_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string Value {
      get { return value_; }
      set {
        // The parameter named value is the setter's implicit argument, not the field; the field is
        // value_.
        value_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "header_name" field.</summary>
    public const int HeaderNameFieldNumber = 3;
    private string headerName_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string HeaderName {
      get { return headerName_; }
      set {
        // Same null rule; an empty HeaderName is omitted when written.
        headerName_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      return Equals(other as IdentityClaim);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(IdentityClaim other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // Ordinal comparisons of Key, Value and HeaderName in order. Claim list equality elsewhere
      // relies on this.
      if (Key != other.Key) return false;
      if (Value != other.Value) return false;
      if (HeaderName != other.HeaderName) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      int hash = 1;
      // Each empty string is skipped, so equal claims always hash alike.
      if (Key.Length != 0) hash ^= Key.GetHashCode();
      if (Value.Length != 0) hash ^= Value.GetHashCode();
      if (HeaderName.Length != 0) hash ^= HeaderName.GetHashCode();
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
      // Tags 10, 18 and 26 are fields 1, 2 and 3, all length-delimited. Empty strings are skipped.
      if (Key.Length != 0) {
        output.WriteRawTag(10);
        output.WriteString(Key);
      }
      if (Value.Length != 0) {
        output.WriteRawTag(18);
        output.WriteString(Value);
      }
      if (HeaderName.Length != 0) {
        output.WriteRawTag(26);
        output.WriteString(HeaderName);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      int size = 0;
      // For Key "id", Value "42" and an empty HeaderName: (1 + 1 + 2) + (1 + 1 + 2) = 8 bytes.
      if (Key.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Key);
      }
      if (Value.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Value);
      }
      if (HeaderName.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(HeaderName);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(IdentityClaim other) {
      if (other == null) {
        return;
      }
      // Each non-empty string in other replaces ours; empty ones never clear a field.
      if (other.Key.Length != 0) {
        Key = other.Key;
      }
      if (other.Value.Length != 0) {
        Value = other.Value;
      }
      if (other.HeaderName.Length != 0) {
        HeaderName = other.HeaderName;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      // Each of the three tags overwrites its string, so the last occurrence wins.
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 10: {
            Key = input.ReadString();
            break;
          }
          case 18: {
            Value = input.ReadString();
            break;
          }
          case 26: {
            HeaderName = input.ReadString();
            break;
          }
        }
      }
    }

  }

  public sealed partial class IdentityClaims : pb::IMessage<IdentityClaims> {
    /// <summary>
    /// Shared parser for a message that wraps only a claim list.
    /// </summary>
    private static readonly pb::MessageParser<IdentityClaims> _parser = new pb::MessageParser<IdentityClaims>(() => new IdentityClaims());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<IdentityClaims> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      // Position 15 in the file's message list.
      get { return global::Pelvefen.Iam.CredentialsServiceProviderReflection.Descriptor.MessageTypes[15]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public IdentityClaims() {
    }


    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public IdentityClaims(IdentityClaims other) : this() {
      // Clones the claim list so the copy can change independently.
      claims_ = other.claims_.Clone();
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public IdentityClaims Clone() {
      return new IdentityClaims(this);
    }

    /// <summary>Field number for the "claims" field.</summary>
    public const int ClaimsFieldNumber = 1;
    /// <summary>
    /// Tag 10, because claims are field 1 here.
    /// </summary>
    private static readonly pb::FieldCodec<global::Pelvefen.Iam.IdentityClaim> _repeated_claims_codec
        = pb::FieldCodec.ForMessage(10, global::Pelvefen.Iam.IdentityClaim.Parser);
    private readonly pbc::RepeatedField<global::Pelvefen.Iam.IdentityClaim> claims_ = new pbc::RepeatedField<global::Pelvefen.Iam.IdentityClaim>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public pbc::RepeatedField<global::Pelvefen.Iam.IdentityClaim> Claims {
      get { return claims_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      return Equals(other as IdentityClaims);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(IdentityClaims other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // Claim lists must match element by element in the same order.
      if(!claims_.Equals(other.claims_)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      int hash = 1;
      hash ^= claims_.GetHashCode();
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
      // An empty list writes nothing, so an instance with no claims encodes to zero bytes unless
      // it holds unknown fields.
      claims_.WriteTo(output, _repeated_claims_codec);
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      int size = 0;
      // Sums each claim's tag, length prefix and body, matching WriteTo.
      size += claims_.CalculateSize(_repeated_claims_codec);
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(IdentityClaims other) {
      if (other == null) {
        return;
      }
      // Appends other's claims after ours without removing duplicates.
      claims_.Add(other.claims_);
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 10: {
            // Each tag 10 entry appends one claim, keeping input order.
            claims_.AddEntriesFrom(input, _repeated_claims_codec);
            break;
          }
        }
      }
    }

  }

  #endregion

}

#endregion Designer generated code
