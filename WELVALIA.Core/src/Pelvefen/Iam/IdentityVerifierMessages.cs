#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Pelvefen.Iam {

  #region Messages
  public sealed partial class VerifyResponse : pb::IMessage<VerifyResponse> {
    /// <summary>
    /// VerifyResponse stores its three outcomes in one oneof, so at most one is set at a time. The
    /// shared parser builds each new instance through the parameterless constructor, so decoding
    /// always starts from the empty state with no case selected and then runs
    /// MergeFrom(CodedInputStream) over the input.
    /// </summary>
    private static readonly pb::MessageParser<VerifyResponse> _parser = new pb::MessageParser<VerifyResponse>(() => new VerifyResponse());
    /// <summary>
    /// Collects fields whose tags match no switch case. It stays null until the first such field
    /// arrives, so every method that writes, sizes, hashes or merges checks for null first. Keeping
    /// these fields means a message read from a peer with more fields is written back with those
    /// fields intact.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<VerifyResponse> Parser { get { return _parser; } }

    /// <summary>
    /// Returns the descriptor at index 1 of the file descriptor's message list. That list follows
    /// the order in which messages are declared in the schema, so this index must match that order.
    /// Reflection and JSON formatting depend on the result.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::Pelvefen.Iam.IdentityVerifierReflection.Descriptor.MessageTypes[1]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public VerifyResponse() {
    }


    /// <summary>
    /// The copy constructor copies only the active oneof member. Message members go through their
    /// own Clone so the copy shares no nested instance, and the bool case is copied by value.
    /// Unknown fields are cloned too, so writing the copy gives the same bytes as writing the
    /// source.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public VerifyResponse(VerifyResponse other) : this() {
      switch (other.VerifyResponseTypeCase) {
        case VerifyResponseTypeOneofCase.Success:
          Success = other.Success.Clone();
          break;
        case VerifyResponseTypeOneofCase.ActionRequired:
          ActionRequired = other.ActionRequired.Clone();
          break;
        case VerifyResponseTypeOneofCase.NotSuccessful:
          NotSuccessful = other.NotSuccessful;
          break;
      }

      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public VerifyResponse Clone() {
      return new VerifyResponse(this);
    }

    /// <summary>Field number for the "success" field.</summary>
    public const int SuccessFieldNumber = 1;
    /// <summary>
    /// The getter returns the stored object only while the case is Success and returns null
    /// otherwise. Assigning null clears the whole oneof to None. Assigning an instance discards
    /// whatever ActionRequired or NotSuccessful held before.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::Pelvefen.Iam.VerifyResponse.Types.Success Success {
      get { return verifyResponseTypeCase_ == VerifyResponseTypeOneofCase.Success ? (global::Pelvefen.Iam.VerifyResponse.Types.Success) verifyResponseType_ : null; }
      set {
        verifyResponseType_ = value;
        verifyResponseTypeCase_ = value == null ? VerifyResponseTypeOneofCase.None : VerifyResponseTypeOneofCase.Success;
      }
    }

    /// <summary>Field number for the "action_required" field.</summary>
    public const int ActionRequiredFieldNumber = 2;
    /// <summary>
    /// Same rules as Success: null clears the oneof, and a non-null value takes over the single
    /// slot and switches the case to ActionRequired.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::Pelvefen.Iam.VerifyResponse.Types.ActionRequired ActionRequired {
      get { return verifyResponseTypeCase_ == VerifyResponseTypeOneofCase.ActionRequired ? (global::Pelvefen.Iam.VerifyResponse.Types.ActionRequired) verifyResponseType_ : null; }
      set {
        verifyResponseType_ = value;
        verifyResponseTypeCase_ = value == null ? VerifyResponseTypeOneofCase.None : VerifyResponseTypeOneofCase.ActionRequired;
      }
    }

    /// <summary>Field number for the "not_successful" field.</summary>
    public const int NotSuccessfulFieldNumber = 3;
    /// <summary>
    /// Unlike the message members, this setter always selects the NotSuccessful case, even for
    /// false. After NotSuccessful = false the case is NotSuccessful and WriteTo emits tag 24 with
    /// value 0, so the message no longer equals an empty one. The getter returns false whenever
    /// another case, or none, is active.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool NotSuccessful {
      get { return verifyResponseTypeCase_ == VerifyResponseTypeOneofCase.NotSuccessful ? (bool) verifyResponseType_ : false; }
      set {
        verifyResponseType_ = value;
        verifyResponseTypeCase_ = VerifyResponseTypeOneofCase.NotSuccessful;
      }
    }

    /// <summary>
    /// The single storage slot for whichever oneof member is set. At run time it holds a Success,
    /// an ActionRequired or a boxed bool. The accessors cast it only after checking
    /// verifyResponseTypeCase_, so every writer must update both fields together or a wrong-type
    /// cast will follow.
    /// </summary>
    private object verifyResponseType_;
    /// <summary>Enum of possible cases for the "verify_response_type" oneof.</summary>
    public enum VerifyResponseTypeOneofCase {
      /// <summary>
      /// Case values equal the field numbers 1 to 3, and None (0) means no member is set. The
      /// number is also XORed into the hash.
      /// </summary>
      None = 0,
      Success = 1,
      ActionRequired = 2,
      NotSuccessful = 3,
    }
    /// <summary>
    /// Starts at None, so a new or freshly parsed response reports no outcome until one of the
    /// three setters runs or a matching tag is read.
    /// </summary>
    private VerifyResponseTypeOneofCase verifyResponseTypeCase_ = VerifyResponseTypeOneofCase.None;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public VerifyResponseTypeOneofCase VerifyResponseTypeCase {
      get { return verifyResponseTypeCase_; }
    }

    /// <summary>
    /// Resets the case and also nulls the slot, so the old member is no longer referenced. After
    /// this call the message writes no oneof field at all.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void ClearVerifyResponseType() {
      verifyResponseTypeCase_ = VerifyResponseTypeOneofCase.None;
      verifyResponseType_ = null;
    }

    /// <summary>
    /// The object overload routes through the typed Equals. The as-cast turns any other type into
    /// null, which the typed overload reports as unequal.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      return Equals(other as VerifyResponse);
    }

    /// <summary>
    /// Compares every accessor even though at most one is active. Inactive accessors yield null or
    /// false on both sides and so compare equal. The final case check is what separates
    /// NotSuccessful = false from no member set, which the accessors alone cannot do.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(VerifyResponse other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (!object.Equals(Success, other.Success)) return false;
      if (!object.Equals(ActionRequired, other.ActionRequired)) return false;
      if (NotSuccessful != other.NotSuccessful) return false;
      if (VerifyResponseTypeCase != other.VerifyResponseTypeCase) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    /// <summary>
    /// The hash starts at 1, XORs in the hash of the active member only, then XORs in the case
    /// number. For a response holding only NotSuccessful = true the result is 1 ^
    /// true.GetHashCode() ^ 3. Unknown fields also contribute, consistent with Equals comparing
    /// them.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      int hash = 1;
      if (verifyResponseTypeCase_ == VerifyResponseTypeOneofCase.Success) hash ^= Success.GetHashCode();
      if (verifyResponseTypeCase_ == VerifyResponseTypeOneofCase.ActionRequired) hash ^= ActionRequired.GetHashCode();
      if (verifyResponseTypeCase_ == VerifyResponseTypeOneofCase.NotSuccessful) hash ^= NotSuccessful.GetHashCode();
      hash ^= (int) verifyResponseTypeCase_;
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    /// <summary>
    /// Produces the JSON form of the message for logs and debugging. Every set field is printed
    /// with its value.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    /// <summary>
    /// Each tag byte is (field number &lt;&lt; 3) | wire type. So 10 is field 1 length-delimited,
    /// 18 is field 2 length-delimited, and 24 is field 3 as a varint. WriteMessage prefixes each
    /// nested message with its length, which it takes from CalculateSize, so the two methods must
    /// agree.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void WriteTo(pb::CodedOutputStream output) {
      if (verifyResponseTypeCase_ == VerifyResponseTypeOneofCase.Success) {
        output.WriteRawTag(10);
        output.WriteMessage(Success);
      }
      if (verifyResponseTypeCase_ == VerifyResponseTypeOneofCase.ActionRequired) {
        output.WriteRawTag(18);
        output.WriteMessage(ActionRequired);
      }
      if (verifyResponseTypeCase_ == VerifyResponseTypeOneofCase.NotSuccessful) {
        output.WriteRawTag(24);
        output.WriteBool(NotSuccessful);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    /// <summary>
    /// Mirrors WriteTo. Each field costs one tag byte (field numbers below 16 fit in one byte) plus
    /// the length-prefixed nested size, and a bool costs 1 + 1. An empty response is 0 bytes; one
    /// set to NotSuccessful is 2 bytes, whether the flag is true or false.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      int size = 0;
      if (verifyResponseTypeCase_ == VerifyResponseTypeOneofCase.Success) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Success);
      }
      if (verifyResponseTypeCase_ == VerifyResponseTypeOneofCase.ActionRequired) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(ActionRequired);
      }
      if (verifyResponseTypeCase_ == VerifyResponseTypeOneofCase.NotSuccessful) {
        size += 1 + 1;
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    /// <summary>
    /// When both sides hold the same message case, the nested messages are merged field by field.
    /// When the cases differ, the getter here returns null, so a fresh instance is created and the
    /// setter switches the case, replacing the old member. The bool case simply overwrites. A null
    /// argument leaves the message untouched.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(VerifyResponse other) {
      if (other == null) {
        return;
      }
      switch (other.VerifyResponseTypeCase) {
        case VerifyResponseTypeOneofCase.Success:
          if (Success == null) {
            Success = new global::Pelvefen.Iam.VerifyResponse.Types.Success();
          }
          Success.MergeFrom(other.Success);
          break;
        case VerifyResponseTypeOneofCase.ActionRequired:
          if (ActionRequired == null) {
            ActionRequired = new global::Pelvefen.Iam.VerifyResponse.Types.ActionRequired();
          }
          ActionRequired.MergeFrom(other.ActionRequired);
          break;
        case VerifyResponseTypeOneofCase.NotSuccessful:
          NotSuccessful = other.NotSuccessful;
          break;
      }

      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    /// <summary>
    /// Reads tags until ReadTag returns 0 at the end of the input. For a nested message, the
    /// current member is copied into a new builder only if it is already the active case. So two
    /// Success fields in one stream merge, while a field of a different case replaces what was
    /// there.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            // Hands any unrecognised tag to UnknownFieldSet. It consumes that field's payload so
            // the next ReadTag starts at a field boundary.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 10: {
            global::Pelvefen.Iam.VerifyResponse.Types.Success subBuilder = new global::Pelvefen.Iam.VerifyResponse.Types.Success();
            if (verifyResponseTypeCase_ == VerifyResponseTypeOneofCase.Success) {
              subBuilder.MergeFrom(Success);
            }
            // ReadMessage reads the length prefix and limits decoding to that many bytes. The
            // nested MergeFrom therefore stops at the end of the sub-message rather than at the
            // end of the whole input.
            input.ReadMessage(subBuilder);
            Success = subBuilder;
            break;
          }
          case 18: {
            global::Pelvefen.Iam.VerifyResponse.Types.ActionRequired subBuilder = new global::Pelvefen.Iam.VerifyResponse.Types.ActionRequired();
            if (verifyResponseTypeCase_ == VerifyResponseTypeOneofCase.ActionRequired) {
              subBuilder.MergeFrom(ActionRequired);
            }
            input.ReadMessage(subBuilder);
            ActionRequired = subBuilder;
            break;
          }
          case 24: {
            // Overwrites through the setter, so a tag-24 field also selects the NotSuccessful case
            // and drops any Success or ActionRequired read earlier.
            NotSuccessful = input.ReadBool();
            break;
          }
        }
      }
    }

    #region Nested types
    /// <summary>Container for nested types declared in the VerifyResponse message type.</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static partial class Types {
      public sealed partial class Success : pb::IMessage<Success> {
        /// <summary>
        /// Success carries two token strings and a oneof identity that names what was verified. The
        /// parser here is the one Success uses when it appears inside a VerifyResponse.
        /// </summary>
        private static readonly pb::MessageParser<Success> _parser = new pb::MessageParser<Success>(() => new Success());
        private pb::UnknownFieldSet _unknownFields;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public static pb::MessageParser<Success> Parser { get { return _parser; } }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public static pbr::MessageDescriptor Descriptor {
          // Success is nested type 0 of the VerifyResponse descriptor, so this index follows the
          // order in which the nested types are declared there.
          get { return global::Pelvefen.Iam.VerifyResponse.Descriptor.NestedTypes[0]; }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        pbr::MessageDescriptor pb::IMessage.Descriptor {
          get { return Descriptor; }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public Success() {
        }


        /// <summary>
        /// The token strings are copied directly, because strings are immutable and sharing them is
        /// harmless. Only the active identity member is copied, through its setter, which also
        /// restores the matching case.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public Success(Success other) : this() {
          identityToken_ = other.identityToken_;
          refreshToken_ = other.refreshToken_;
          switch (other.IdentityCase) {
            case IdentityOneofCase.AssignerId:
              AssignerId = other.AssignerId;
              break;
            case IdentityOneofCase.ProductInstanceId:
              ProductInstanceId = other.ProductInstanceId;
              break;
            case IdentityOneofCase.ServiceId:
              ServiceId = other.ServiceId;
              break;
          }

          _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public Success Clone() {
          return new Success(this);
        }

        /// <summary>Field number for the "identity_token" field.</summary>
        public const int IdentityTokenFieldNumber = 1;
        /// <summary>
        /// Starts as an empty string rather than null. The setter's null check keeps it that way,
        /// which is why other methods read IdentityToken.Length without a guard.
        /// </summary>
        private string identityToken_ = "";
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public string IdentityToken {
          get { return identityToken_; }
          set {
            identityToken_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
          }
        }

        /// <summary>Field number for the "refresh_token" field.</summary>
        public const int RefreshTokenFieldNumber = 2;
        /// <summary>
        /// Kept separate from the identity oneof, so both tokens can be present alongside any
        /// identity kind or none.
        /// </summary>
        private string refreshToken_ = "";
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public string RefreshToken {
          get { return refreshToken_; }
          set {
            refreshToken_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
          }
        }

        /// <summary>Field number for the "assigner_id" field.</summary>
        public const int AssignerIdFieldNumber = 3;
        /// <summary>
        /// AssignerId, ProductInstanceId and ServiceId share identity_, so setting one replaces the
        /// others. The getter returns an empty string when another member or none is active, so use
        /// IdentityCase to tell an unset member from an empty one. The setter throws
        /// ArgumentNullException on null; assigning an empty string still selects the case.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public string AssignerId {
          get { return identityCase_ == IdentityOneofCase.AssignerId ? (string) identity_ : ""; }
          set {
            identity_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
            identityCase_ = IdentityOneofCase.AssignerId;
          }
        }

        /// <summary>Field number for the "product_instance_id" field.</summary>
        public const int ProductInstanceIdFieldNumber = 4;
        /// <summary>
        /// Same shared-slot rules as AssignerId. A value assigned here switches the case to
        /// ProductInstanceId and drops any stored assigner or service id.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public string ProductInstanceId {
          get { return identityCase_ == IdentityOneofCase.ProductInstanceId ? (string) identity_ : ""; }
          set {
            identity_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
            identityCase_ = IdentityOneofCase.ProductInstanceId;
          }
        }

        /// <summary>Field number for the "service_id" field.</summary>
        public const int ServiceIdFieldNumber = 5;
        /// <summary>
        /// Same shared-slot rules as AssignerId. A value assigned here switches the case to
        /// ServiceId.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public string ServiceId {
          get { return identityCase_ == IdentityOneofCase.ServiceId ? (string) identity_ : ""; }
          set {
            identity_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
            identityCase_ = IdentityOneofCase.ServiceId;
          }
        }

        /// <summary>
        /// Holds the active identity string for whichever case identityCase_ names. Accessors only
        /// cast it after checking that case.
        /// </summary>
        private object identity_;
        /// <summary>Enum of possible cases for the "identity" oneof.</summary>
        public enum IdentityOneofCase {
          /// <summary>
          /// Case values 3, 4 and 5 match the field numbers rather than counting from 1, because
          /// the two token fields take numbers 1 and 2. None is 0.
          /// </summary>
          None = 0,
          AssignerId = 3,
          ProductInstanceId = 4,
          ServiceId = 5,
        }
        private IdentityOneofCase identityCase_ = IdentityOneofCase.None;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public IdentityOneofCase IdentityCase {
          get { return identityCase_; }
        }

        /// <summary>
        /// Unlike the message oneof in VerifyResponse, assigning a string can never return the case
        /// to None. This method is the only way to remove the identity.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public void ClearIdentity() {
          identityCase_ = IdentityOneofCase.None;
          identity_ = null;
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public override bool Equals(object other) {
          return Equals(other as Success);
        }

        /// <summary>
        /// Comparing the three identity getters alone would treat AssignerId = "" and no identity
        /// as equal, because both read as empty strings. The IdentityCase comparison separates
        /// those two states.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public bool Equals(Success other) {
          if (ReferenceEquals(other, null)) {
            return false;
          }
          if (ReferenceEquals(other, this)) {
            return true;
          }
          if (IdentityToken != other.IdentityToken) return false;
          if (RefreshToken != other.RefreshToken) return false;
          if (AssignerId != other.AssignerId) return false;
          if (ProductInstanceId != other.ProductInstanceId) return false;
          if (ServiceId != other.ServiceId) return false;
          if (IdentityCase != other.IdentityCase) return false;
          return Equals(_unknownFields, other._unknownFields);
        }

        /// <summary>
        /// Token strings contribute only when non-empty, matching how they are written. The
        /// identity member contributes whenever its case is active, even if its value is empty, and
        /// the case number is always XORed in.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public override int GetHashCode() {
          int hash = 1;
          if (IdentityToken.Length != 0) hash ^= IdentityToken.GetHashCode();
          if (RefreshToken.Length != 0) hash ^= RefreshToken.GetHashCode();
          if (identityCase_ == IdentityOneofCase.AssignerId) hash ^= AssignerId.GetHashCode();
          if (identityCase_ == IdentityOneofCase.ProductInstanceId) hash ^= ProductInstanceId.GetHashCode();
          if (identityCase_ == IdentityOneofCase.ServiceId) hash ^= ServiceId.GetHashCode();
          hash ^= (int) identityCase_;
          if (_unknownFields != null) {
            hash ^= _unknownFields.GetHashCode();
          }
          return hash;
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public override string ToString() {
          return pb::JsonFormatter.ToDiagnosticString(this);
        }

        /// <summary>
        /// Writes fields in field-number order. Tags 10 and 18 are the two tokens; 26, 34 and 42
        /// are identity fields 3, 4 and 5 as length-delimited strings. Empty tokens are skipped,
        /// but an active identity member is written even when empty, so a reader recovers the same
        /// case.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public void WriteTo(pb::CodedOutputStream output) {
          if (IdentityToken.Length != 0) {
            output.WriteRawTag(10);
            output.WriteString(IdentityToken);
          }
          if (RefreshToken.Length != 0) {
            output.WriteRawTag(18);
            output.WriteString(RefreshToken);
          }
          if (identityCase_ == IdentityOneofCase.AssignerId) {
            output.WriteRawTag(26);
            output.WriteString(AssignerId);
          }
          if (identityCase_ == IdentityOneofCase.ProductInstanceId) {
            output.WriteRawTag(34);
            output.WriteString(ProductInstanceId);
          }
          if (identityCase_ == IdentityOneofCase.ServiceId) {
            output.WriteRawTag(42);
            output.WriteString(ServiceId);
          }
          if (_unknownFields != null) {
            _unknownFields.WriteTo(output);
          }
        }

        /// <summary>
        /// Each present string costs one tag byte plus ComputeStringSize, which counts the varint
        /// length prefix and the UTF-8 bytes. For example, IdentityToken "abc" adds 1 + 1 + 3 = 5
        /// bytes.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public int CalculateSize() {
          int size = 0;
          if (IdentityToken.Length != 0) {
            size += 1 + pb::CodedOutputStream.ComputeStringSize(IdentityToken);
          }
          if (RefreshToken.Length != 0) {
            size += 1 + pb::CodedOutputStream.ComputeStringSize(RefreshToken);
          }
          if (identityCase_ == IdentityOneofCase.AssignerId) {
            size += 1 + pb::CodedOutputStream.ComputeStringSize(AssignerId);
          }
          if (identityCase_ == IdentityOneofCase.ProductInstanceId) {
            size += 1 + pb::CodedOutputStream.ComputeStringSize(ProductInstanceId);
          }
          if (identityCase_ == IdentityOneofCase.ServiceId) {
            size += 1 + pb::CodedOutputStream.ComputeStringSize(ServiceId);
          }
          if (_unknownFields != null) {
            size += _unknownFields.CalculateSize();
          }
          return size;
        }

        /// <summary>
        /// Empty tokens in the other message do not overwrite existing values, so merging can never
        /// clear a token. An identity member in the other message always wins and switches the
        /// case, even when its value is empty.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public void MergeFrom(Success other) {
          if (other == null) {
            return;
          }
          if (other.IdentityToken.Length != 0) {
            IdentityToken = other.IdentityToken;
          }
          if (other.RefreshToken.Length != 0) {
            RefreshToken = other.RefreshToken;
          }
          switch (other.IdentityCase) {
            case IdentityOneofCase.AssignerId:
              AssignerId = other.AssignerId;
              break;
            case IdentityOneofCase.ProductInstanceId:
              ProductInstanceId = other.ProductInstanceId;
              break;
            case IdentityOneofCase.ServiceId:
              ServiceId = other.ServiceId;
              break;
          }

          _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
        }

        /// <summary>
        /// Each string tag overwrites through its setter. If identity tags of different kinds
        /// appear, the last one in the stream decides the case.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public void MergeFrom(pb::CodedInputStream input) {
          uint tag;
          while ((tag = input.ReadTag()) != 0) {
            switch(tag) {
              default:
                _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
                break;
              case 10: {
                IdentityToken = input.ReadString();
                break;
              }
              case 18: {
                RefreshToken = input.ReadString();
                break;
              }
              case 26: {
                AssignerId = input.ReadString();
                break;
              }
              case 34: {
                ProductInstanceId = input.ReadString();
                break;
              }
              case 42: {
                ServiceId = input.ReadString();
                break;
              }
            }
          }
        }

      }

      public sealed partial class ActionRequired : pb::IMessage<ActionRequired> {
        /// <summary>
        /// ActionRequired pairs the two tokens with an optional CreateAssignerRequirement and two
        /// flags. There is no oneof here, so all five fields can be set together.
        /// </summary>
        private static readonly pb::MessageParser<ActionRequired> _parser = new pb::MessageParser<ActionRequired>(() => new ActionRequired());
        private pb::UnknownFieldSet _unknownFields;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public static pb::MessageParser<ActionRequired> Parser { get { return _parser; } }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public static pbr::MessageDescriptor Descriptor {
          // ActionRequired is nested type 1 of the VerifyResponse descriptor.
          get { return global::Pelvefen.Iam.VerifyResponse.Descriptor.NestedTypes[1]; }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        pbr::MessageDescriptor pb::IMessage.Descriptor {
          get { return Descriptor; }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public ActionRequired() {
        }


        /// <summary>
        /// The requirement is cloned when present, so the copy and the source never share that
        /// nested message; null stays null. Strings and flags are copied by value.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public ActionRequired(ActionRequired other) : this() {
          identityToken_ = other.identityToken_;
          refreshToken_ = other.refreshToken_;
          createRequirement_ = other.createRequirement_ != null ? other.createRequirement_.Clone() : null;
          productInstanceReassign_ = other.productInstanceReassign_;
          productInstanceDelete_ = other.productInstanceDelete_;
          _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public ActionRequired Clone() {
          return new ActionRequired(this);
        }

        /// <summary>Field number for the "identity_token" field.</summary>
        public const int IdentityTokenFieldNumber = 1;
        private string identityToken_ = "";
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public string IdentityToken {
          get { return identityToken_; }
          set {
            identityToken_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
          }
        }

        /// <summary>Field number for the "refresh_token" field.</summary>
        public const int RefreshTokenFieldNumber = 5;
        /// <summary>
        /// Declared second but numbered 5, so it comes after the fields numbered 2 to 4 on the
        /// wire. This shows in WriteTo, where it is emitted last.
        /// </summary>
        private string refreshToken_ = "";
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public string RefreshToken {
          get { return refreshToken_; }
          set {
            refreshToken_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
          }
        }

        /// <summary>Field number for the "create_requirement" field.</summary>
        public const int CreateRequirementFieldNumber = 2;
        /// <summary>
        /// Null means absent. Unlike the string fields there is no empty default, so callers must
        /// check for null before reading members of it. The setter accepts null to clear the field.
        /// </summary>
        private global::Pelvefen.Licensing.CreateAssignerRequirement createRequirement_;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public global::Pelvefen.Licensing.CreateAssignerRequirement CreateRequirement {
          get { return createRequirement_; }
          set {
            createRequirement_ = value;
          }
        }

        /// <summary>Field number for the "product_instance_reassign" field.</summary>
        public const int ProductInstanceReassignFieldNumber = 3;
        /// <summary>
        /// A plain bool, so false is both the default and the value that is never written. A reader
        /// cannot tell an explicit false from a missing field.
        /// </summary>
        private bool productInstanceReassign_;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public bool ProductInstanceReassign {
          get { return productInstanceReassign_; }
          set {
            productInstanceReassign_ = value;
          }
        }

        /// <summary>Field number for the "product_instance_delete" field.</summary>
        public const int ProductInstanceDeleteFieldNumber = 4;
        private bool productInstanceDelete_;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public bool ProductInstanceDelete {
          get { return productInstanceDelete_; }
          set {
            productInstanceDelete_ = value;
          }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public override bool Equals(object other) {
          return Equals(other as ActionRequired);
        }

        /// <summary>
        /// The requirement is compared through object.Equals, which treats two nulls as equal and
        /// otherwise uses the nested message's own Equals.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public bool Equals(ActionRequired other) {
          if (ReferenceEquals(other, null)) {
            return false;
          }
          if (ReferenceEquals(other, this)) {
            return true;
          }
          if (IdentityToken != other.IdentityToken) return false;
          if (RefreshToken != other.RefreshToken) return false;
          if (!object.Equals(CreateRequirement, other.CreateRequirement)) return false;
          if (ProductInstanceReassign != other.ProductInstanceReassign) return false;
          if (ProductInstanceDelete != other.ProductInstanceDelete) return false;
          return Equals(_unknownFields, other._unknownFields);
        }

        /// <summary>
        /// Only non-default fields contribute: non-empty strings, a present requirement and true
        /// flags. Equal messages therefore hash alike however they were built.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public override int GetHashCode() {
          int hash = 1;
          if (IdentityToken.Length != 0) hash ^= IdentityToken.GetHashCode();
          if (RefreshToken.Length != 0) hash ^= RefreshToken.GetHashCode();
          if (createRequirement_ != null) hash ^= CreateRequirement.GetHashCode();
          if (ProductInstanceReassign != false) hash ^= ProductInstanceReassign.GetHashCode();
          if (ProductInstanceDelete != false) hash ^= ProductInstanceDelete.GetHashCode();
          if (_unknownFields != null) {
            hash ^= _unknownFields.GetHashCode();
          }
          return hash;
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public override string ToString() {
          return pb::JsonFormatter.ToDiagnosticString(this);
        }

        /// <summary>
        /// The order follows field numbers, not declaration order: IdentityToken (tag 10, field 1),
        /// CreateRequirement (18, field 2), the flags (24 and 32, varint fields 3 and 4), then
        /// RefreshToken (42, field 5).
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public void WriteTo(pb::CodedOutputStream output) {
          if (IdentityToken.Length != 0) {
            output.WriteRawTag(10);
            output.WriteString(IdentityToken);
          }
          if (createRequirement_ != null) {
            output.WriteRawTag(18);
            output.WriteMessage(CreateRequirement);
          }
          if (ProductInstanceReassign != false) {
            output.WriteRawTag(24);
            output.WriteBool(ProductInstanceReassign);
          }
          if (ProductInstanceDelete != false) {
            output.WriteRawTag(32);
            output.WriteBool(ProductInstanceDelete);
          }
          if (RefreshToken.Length != 0) {
            output.WriteRawTag(42);
            output.WriteString(RefreshToken);
          }
          if (_unknownFields != null) {
            _unknownFields.WriteTo(output);
          }
        }

        /// <summary>
        /// Each true flag costs 2 bytes. A message with both flags true and nothing else measures 2
        /// + 2 = 4 bytes; with all fields at their defaults it measures 0.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public int CalculateSize() {
          int size = 0;
          if (IdentityToken.Length != 0) {
            size += 1 + pb::CodedOutputStream.ComputeStringSize(IdentityToken);
          }
          if (RefreshToken.Length != 0) {
            size += 1 + pb::CodedOutputStream.ComputeStringSize(RefreshToken);
          }
          if (createRequirement_ != null) {
            size += 1 + pb::CodedOutputStream.ComputeMessageSize(CreateRequirement);
          }
          if (ProductInstanceReassign != false) {
            size += 1 + 1;
          }
          if (ProductInstanceDelete != false) {
            size += 1 + 1;
          }
          if (_unknownFields != null) {
            size += _unknownFields.CalculateSize();
          }
          return size;
        }

        /// <summary>
        /// A present requirement in the other message is merged into the local one, which is
        /// created first if missing. Flags are copied only when true, so merging never switches a
        /// flag off, and empty strings never clear existing ones.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public void MergeFrom(ActionRequired other) {
          if (other == null) {
            return;
          }
          if (other.IdentityToken.Length != 0) {
            IdentityToken = other.IdentityToken;
          }
          if (other.RefreshToken.Length != 0) {
            RefreshToken = other.RefreshToken;
          }
          if (other.createRequirement_ != null) {
            if (createRequirement_ == null) {
              createRequirement_ = new global::Pelvefen.Licensing.CreateAssignerRequirement();
            }
            CreateRequirement.MergeFrom(other.CreateRequirement);
          }
          if (other.ProductInstanceReassign != false) {
            ProductInstanceReassign = other.ProductInstanceReassign;
          }
          if (other.ProductInstanceDelete != false) {
            ProductInstanceDelete = other.ProductInstanceDelete;
          }
          _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
        }

        /// <summary>
        /// For tag 18, the existing requirement is read into rather than replaced, so repeated
        /// occurrences in one stream accumulate. Tags 24 and 32 overwrite the flags, and tag 42
        /// sets RefreshToken.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public void MergeFrom(pb::CodedInputStream input) {
          uint tag;
          while ((tag = input.ReadTag()) != 0) {
            switch(tag) {
              default:
                _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
                break;
              case 10: {
                IdentityToken = input.ReadString();
                break;
              }
              case 18: {
                if (createRequirement_ == null) {
                  createRequirement_ = new global::Pelvefen.Licensing.CreateAssignerRequirement();
                }
                input.ReadMessage(createRequirement_);
                break;
              }
              case 24: {
                ProductInstanceReassign = input.ReadBool();
                break;
              }
              case 32: {
                ProductInstanceDelete = input.ReadBool();
                break;
              }
              case 42: {
                RefreshToken = input.ReadString();
                break;
              }
            }
          }
        }

      }

    }
    #endregion

  }

  public sealed partial class Authenticators : pb::IMessage<Authenticators> {
    /// <summary>
    /// Authenticators wraps exactly one credential kind in its auth_type oneof. The receiver reads
    /// AuthTypeCase to know which kind was supplied.
    /// </summary>
    private static readonly pb::MessageParser<Authenticators> _parser = new pb::MessageParser<Authenticators>(() => new Authenticators());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<Authenticators> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      // Authenticators is entry 4 of the file descriptor's message list.
      get { return global::Pelvefen.Iam.IdentityVerifierReflection.Descriptor.MessageTypes[4]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public Authenticators() {
    }


    /// <summary>
    /// Only the active credential is copied, through its own Clone, so the copy never shares a
    /// nested credential with the source.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public Authenticators(Authenticators other) : this() {
      switch (other.AuthTypeCase) {
        case AuthTypeOneofCase.LicenseKey:
          LicenseKey = other.LicenseKey.Clone();
          break;
        case AuthTypeOneofCase.BusinessUser:
          BusinessUser = other.BusinessUser.Clone();
          break;
        case AuthTypeOneofCase.HomeUser:
          HomeUser = other.HomeUser.Clone();
          break;
        case AuthTypeOneofCase.EnrolledProductInstance:
          EnrolledProductInstance = other.EnrolledProductInstance.Clone();
          break;
        case AuthTypeOneofCase.Service:
          Service = other.Service.Clone();
          break;
        case AuthTypeOneofCase.LicenseUsername:
          LicenseUsername = other.LicenseUsername.Clone();
          break;
        case AuthTypeOneofCase.Token:
          Token = other.Token.Clone();
          break;
      }

      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public Authenticators Clone() {
      return new Authenticators(this);
    }

    /// <summary>Field number for the "license_key" field.</summary>
    public const int LicenseKeyFieldNumber = 1;
    /// <summary>
    /// All seven credential properties share authType_. Assigning a non-null credential replaces
    /// any other and switches the case; assigning null to any of them clears the oneof to None. The
    /// getter returns null unless its own case is active.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::Pelvefen.Iam.Authenticators.Types.LicenseKey LicenseKey {
      get { return authTypeCase_ == AuthTypeOneofCase.LicenseKey ? (global::Pelvefen.Iam.Authenticators.Types.LicenseKey) authType_ : null; }
      set {
        authType_ = value;
        authTypeCase_ = value == null ? AuthTypeOneofCase.None : AuthTypeOneofCase.LicenseKey;
      }
    }

    /// <summary>Field number for the "business_user" field.</summary>
    public const int BusinessUserFieldNumber = 2;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::Pelvefen.Iam.Authenticators.Types.BusinessUser BusinessUser {
      get { return authTypeCase_ == AuthTypeOneofCase.BusinessUser ? (global::Pelvefen.Iam.Authenticators.Types.BusinessUser) authType_ : null; }
      set {
        authType_ = value;
        authTypeCase_ = value == null ? AuthTypeOneofCase.None : AuthTypeOneofCase.BusinessUser;
      }
    }

    /// <summary>Field number for the "home_user" field.</summary>
    public const int HomeUserFieldNumber = 3;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::Pelvefen.Iam.Authenticators.Types.HomeUser HomeUser {
      get { return authTypeCase_ == AuthTypeOneofCase.HomeUser ? (global::Pelvefen.Iam.Authenticators.Types.HomeUser) authType_ : null; }
      set {
        authType_ = value;
        authTypeCase_ = value == null ? AuthTypeOneofCase.None : AuthTypeOneofCase.HomeUser;
      }
    }

    /// <summary>Field number for the "enrolled_product_instance" field.</summary>
    public const int EnrolledProductInstanceFieldNumber = 4;
    /// <summary>
    /// The property and case are named EnrolledProductInstance while the stored type is
    /// ProductInstance. Code that switches on AuthTypeCase must use the property name.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::Pelvefen.Iam.Authenticators.Types.ProductInstance EnrolledProductInstance {
      get { return authTypeCase_ == AuthTypeOneofCase.EnrolledProductInstance ? (global::Pelvefen.Iam.Authenticators.Types.ProductInstance) authType_ : null; }
      set {
        authType_ = value;
        authTypeCase_ = value == null ? AuthTypeOneofCase.None : AuthTypeOneofCase.EnrolledProductInstance;
      }
    }

    /// <summary>Field number for the "service" field.</summary>
    public const int ServiceFieldNumber = 5;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::Pelvefen.Iam.Authenticators.Types.Service Service {
      get { return authTypeCase_ == AuthTypeOneofCase.Service ? (global::Pelvefen.Iam.Authenticators.Types.Service) authType_ : null; }
      set {
        authType_ = value;
        authTypeCase_ = value == null ? AuthTypeOneofCase.None : AuthTypeOneofCase.Service;
      }
    }

    /// <summary>Field number for the "license_username" field.</summary>
    public const int LicenseUsernameFieldNumber = 6;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::Pelvefen.Iam.Authenticators.Types.LicenseUsernamePwd LicenseUsername {
      get { return authTypeCase_ == AuthTypeOneofCase.LicenseUsername ? (global::Pelvefen.Iam.Authenticators.Types.LicenseUsernamePwd) authType_ : null; }
      set {
        authType_ = value;
        authTypeCase_ = value == null ? AuthTypeOneofCase.None : AuthTypeOneofCase.LicenseUsername;
      }
    }

    /// <summary>Field number for the "token" field.</summary>
    public const int TokenFieldNumber = 7;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::Pelvefen.Iam.Authenticators.Types.Token Token {
      get { return authTypeCase_ == AuthTypeOneofCase.Token ? (global::Pelvefen.Iam.Authenticators.Types.Token) authType_ : null; }
      set {
        authType_ = value;
        authTypeCase_ = value == null ? AuthTypeOneofCase.None : AuthTypeOneofCase.Token;
      }
    }

    /// <summary>
    /// The one slot behind all seven credential properties. Its run-time type always matches
    /// authTypeCase_ while the accessors are used as written.
    /// </summary>
    private object authType_;
    /// <summary>Enum of possible cases for the "auth_type" oneof.</summary>
    public enum AuthTypeOneofCase {
      /// <summary>
      /// Values 1 to 7 equal the field numbers used on the wire, and None (0) means no credential
      /// is present.
      /// </summary>
      None = 0,
      LicenseKey = 1,
      BusinessUser = 2,
      HomeUser = 3,
      EnrolledProductInstance = 4,
      Service = 5,
      LicenseUsername = 6,
      Token = 7,
    }
    private AuthTypeOneofCase authTypeCase_ = AuthTypeOneofCase.None;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public AuthTypeOneofCase AuthTypeCase {
      get { return authTypeCase_; }
    }

    /// <summary>
    /// After this call every credential getter returns null and WriteTo writes only unknown fields.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void ClearAuthType() {
      authTypeCase_ = AuthTypeOneofCase.None;
      authType_ = null;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      return Equals(other as Authenticators);
    }

    /// <summary>
    /// Seven accessor comparisons, of which at most one pair is non-null. The final AuthTypeCase
    /// check adds nothing once one credential differs, but it keeps the comparison complete when
    /// both sides are empty.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(Authenticators other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (!object.Equals(LicenseKey, other.LicenseKey)) return false;
      if (!object.Equals(BusinessUser, other.BusinessUser)) return false;
      if (!object.Equals(HomeUser, other.HomeUser)) return false;
      if (!object.Equals(EnrolledProductInstance, other.EnrolledProductInstance)) return false;
      if (!object.Equals(Service, other.Service)) return false;
      if (!object.Equals(LicenseUsername, other.LicenseUsername)) return false;
      if (!object.Equals(Token, other.Token)) return false;
      if (AuthTypeCase != other.AuthTypeCase) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    /// <summary>
    /// Only the active credential's hash is mixed in, followed by the case number, so an empty
    /// Token credential and an empty LicenseKey credential still hash differently (7 versus 1).
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      int hash = 1;
      if (authTypeCase_ == AuthTypeOneofCase.LicenseKey) hash ^= LicenseKey.GetHashCode();
      if (authTypeCase_ == AuthTypeOneofCase.BusinessUser) hash ^= BusinessUser.GetHashCode();
      if (authTypeCase_ == AuthTypeOneofCase.HomeUser) hash ^= HomeUser.GetHashCode();
      if (authTypeCase_ == AuthTypeOneofCase.EnrolledProductInstance) hash ^= EnrolledProductInstance.GetHashCode();
      if (authTypeCase_ == AuthTypeOneofCase.Service) hash ^= Service.GetHashCode();
      if (authTypeCase_ == AuthTypeOneofCase.LicenseUsername) hash ^= LicenseUsername.GetHashCode();
      if (authTypeCase_ == AuthTypeOneofCase.Token) hash ^= Token.GetHashCode();
      hash ^= (int) authTypeCase_;
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    /// <summary>
    /// Tags 10, 18, 26, 34, 42, 50 and 58 are fields 1 to 7 with wire type 2; for example, 58 = (7
    /// &lt;&lt; 3) | 2. Because only one case can be active, at most one of these blocks runs.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void WriteTo(pb::CodedOutputStream output) {
      if (authTypeCase_ == AuthTypeOneofCase.LicenseKey) {
        output.WriteRawTag(10);
        output.WriteMessage(LicenseKey);
      }
      if (authTypeCase_ == AuthTypeOneofCase.BusinessUser) {
        output.WriteRawTag(18);
        output.WriteMessage(BusinessUser);
      }
      if (authTypeCase_ == AuthTypeOneofCase.HomeUser) {
        output.WriteRawTag(26);
        output.WriteMessage(HomeUser);
      }
      if (authTypeCase_ == AuthTypeOneofCase.EnrolledProductInstance) {
        output.WriteRawTag(34);
        output.WriteMessage(EnrolledProductInstance);
      }
      if (authTypeCase_ == AuthTypeOneofCase.Service) {
        output.WriteRawTag(42);
        output.WriteMessage(Service);
      }
      if (authTypeCase_ == AuthTypeOneofCase.LicenseUsername) {
        output.WriteRawTag(50);
        output.WriteMessage(LicenseUsername);
      }
      if (authTypeCase_ == AuthTypeOneofCase.Token) {
        output.WriteRawTag(58);
        output.WriteMessage(Token);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    /// <summary>
    /// For example, a Token credential holding a 20-character ASCII string has an inner size of 1 +
    /// 1 + 20 = 22 bytes. The outer field then costs 1 tag byte + 1 length byte + 22 = 24 bytes.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      int size = 0;
      if (authTypeCase_ == AuthTypeOneofCase.LicenseKey) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(LicenseKey);
      }
      if (authTypeCase_ == AuthTypeOneofCase.BusinessUser) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(BusinessUser);
      }
      if (authTypeCase_ == AuthTypeOneofCase.HomeUser) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(HomeUser);
      }
      if (authTypeCase_ == AuthTypeOneofCase.EnrolledProductInstance) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(EnrolledProductInstance);
      }
      if (authTypeCase_ == AuthTypeOneofCase.Service) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Service);
      }
      if (authTypeCase_ == AuthTypeOneofCase.LicenseUsername) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(LicenseUsername);
      }
      if (authTypeCase_ == AuthTypeOneofCase.Token) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Token);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    /// <summary>
    /// When the other message holds the same credential kind, the two are merged field by field.
    /// When it holds a different kind, a fresh instance is created and replaces the current
    /// credential.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(Authenticators other) {
      if (other == null) {
        return;
      }
      switch (other.AuthTypeCase) {
        case AuthTypeOneofCase.LicenseKey:
          if (LicenseKey == null) {
            LicenseKey = new global::Pelvefen.Iam.Authenticators.Types.LicenseKey();
          }
          LicenseKey.MergeFrom(other.LicenseKey);
          break;
        case AuthTypeOneofCase.BusinessUser:
          if (BusinessUser == null) {
            BusinessUser = new global::Pelvefen.Iam.Authenticators.Types.BusinessUser();
          }
          BusinessUser.MergeFrom(other.BusinessUser);
          break;
        case AuthTypeOneofCase.HomeUser:
          if (HomeUser == null) {
            HomeUser = new global::Pelvefen.Iam.Authenticators.Types.HomeUser();
          }
          HomeUser.MergeFrom(other.HomeUser);
          break;
        case AuthTypeOneofCase.EnrolledProductInstance:
          if (EnrolledProductInstance == null) {
            EnrolledProductInstance = new global::Pelvefen.Iam.Authenticators.Types.ProductInstance();
          }
          EnrolledProductInstance.MergeFrom(other.EnrolledProductInstance);
          break;
        case AuthTypeOneofCase.Service:
          if (Service == null) {
            Service = new global::Pelvefen.Iam.Authenticators.Types.Service();
          }
          Service.MergeFrom(other.Service);
          break;
        case AuthTypeOneofCase.LicenseUsername:
          if (LicenseUsername == null) {
            LicenseUsername = new global::Pelvefen.Iam.Authenticators.Types.LicenseUsernamePwd();
          }
          LicenseUsername.MergeFrom(other.LicenseUsername);
          break;
        case AuthTypeOneofCase.Token:
          if (Token == null) {
            Token = new global::Pelvefen.Iam.Authenticators.Types.Token();
          }
          Token.MergeFrom(other.Token);
          break;
      }

      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    /// <summary>
    /// The same builder pattern as VerifyResponse: an existing credential of the same kind seeds
    /// the builder before ReadMessage, and the setter then installs the result and sets the case.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 10: {
            global::Pelvefen.Iam.Authenticators.Types.LicenseKey subBuilder = new global::Pelvefen.Iam.Authenticators.Types.LicenseKey();
            if (authTypeCase_ == AuthTypeOneofCase.LicenseKey) {
              subBuilder.MergeFrom(LicenseKey);
            }
            input.ReadMessage(subBuilder);
            LicenseKey = subBuilder;
            break;
          }
          case 18: {
            global::Pelvefen.Iam.Authenticators.Types.BusinessUser subBuilder = new global::Pelvefen.Iam.Authenticators.Types.BusinessUser();
            if (authTypeCase_ == AuthTypeOneofCase.BusinessUser) {
              subBuilder.MergeFrom(BusinessUser);
            }
            input.ReadMessage(subBuilder);
            BusinessUser = subBuilder;
            break;
          }
          case 26: {
            global::Pelvefen.Iam.Authenticators.Types.HomeUser subBuilder = new global::Pelvefen.Iam.Authenticators.Types.HomeUser();
            if (authTypeCase_ == AuthTypeOneofCase.HomeUser) {
              subBuilder.MergeFrom(HomeUser);
            }
            input.ReadMessage(subBuilder);
            HomeUser = subBuilder;
            break;
          }
          case 34: {
            global::Pelvefen.Iam.Authenticators.Types.ProductInstance subBuilder = new global::Pelvefen.Iam.Authenticators.Types.ProductInstance();
            if (authTypeCase_ == AuthTypeOneofCase.EnrolledProductInstance) {
              subBuilder.MergeFrom(EnrolledProductInstance);
            }
            input.ReadMessage(subBuilder);
            EnrolledProductInstance = subBuilder;
            break;
          }
          case 42: {
            global::Pelvefen.Iam.Authenticators.Types.Service subBuilder = new global::Pelvefen.Iam.Authenticators.Types.Service();
            if (authTypeCase_ == AuthTypeOneofCase.Service) {
              subBuilder.MergeFrom(Service);
            }
            input.ReadMessage(subBuilder);
            Service = subBuilder;
            break;
          }
          case 50: {
            global::Pelvefen.Iam.Authenticators.Types.LicenseUsernamePwd subBuilder = new global::Pelvefen.Iam.Authenticators.Types.LicenseUsernamePwd();
            if (authTypeCase_ == AuthTypeOneofCase.LicenseUsername) {
              subBuilder.MergeFrom(LicenseUsername);
            }
            input.ReadMessage(subBuilder);
            LicenseUsername = subBuilder;
            break;
          }
          case 58: {
            global::Pelvefen.Iam.Authenticators.Types.Token subBuilder = new global::Pelvefen.Iam.Authenticators.Types.Token();
            if (authTypeCase_ == AuthTypeOneofCase.Token) {
              subBuilder.MergeFrom(Token);
            }
            input.ReadMessage(subBuilder);
            Token = subBuilder;
            break;
          }
        }
      }
    }

    #region Nested types
    /// <summary>Container for nested types declared in the Authenticators message type.</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static partial class Types {
      public sealed partial class LicenseKey : pb::IMessage<LicenseKey> {
        /// <summary>
        /// LicenseKey carries a single string credential under field 1.
        /// </summary>
        private static readonly pb::MessageParser<LicenseKey> _parser = new pb::MessageParser<LicenseKey>(() => new LicenseKey());
        private pb::UnknownFieldSet _unknownFields;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public static pb::MessageParser<LicenseKey> Parser { get { return _parser; } }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public static pbr::MessageDescriptor Descriptor {
          // LicenseKey is nested type 0 of Authenticators, and the six credential types that
          // follow take indexes 1 to 6 in declaration order.
          get { return global::Pelvefen.Iam.Authenticators.Descriptor.NestedTypes[0]; }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        pbr::MessageDescriptor pb::IMessage.Descriptor {
          get { return Descriptor; }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public LicenseKey() {
        }


        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public LicenseKey(LicenseKey other) : this() {
          licenseKey_ = other.licenseKey_;
          _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public LicenseKey Clone() {
          return new LicenseKey(this);
        }

        /// <summary>Field number for the "license_key" field.</summary>
        public const int LicenseKey_FieldNumber = 1;
        /// <summary>
        /// The property is LicenseKey_ with a trailing underscore because a C# member cannot have
        /// the same name as its enclosing class; the field-number constant follows the same
        /// pattern. An empty string means no key.
        /// </summary>
        private string licenseKey_ = "";
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public string LicenseKey_ {
          get { return licenseKey_; }
          set {
            licenseKey_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
          }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public override bool Equals(object other) {
          return Equals(other as LicenseKey);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public bool Equals(LicenseKey other) {
          if (ReferenceEquals(other, null)) {
            return false;
          }
          if (ReferenceEquals(other, this)) {
            return true;
          }
          // String != compares ordinally, so keys that differ only in letter case are unequal.
          if (LicenseKey_ != other.LicenseKey_) return false;
          return Equals(_unknownFields, other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public override int GetHashCode() {
          int hash = 1;
          if (LicenseKey_.Length != 0) hash ^= LicenseKey_.GetHashCode();
          if (_unknownFields != null) {
            hash ^= _unknownFields.GetHashCode();
          }
          return hash;
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public override string ToString() {
          return pb::JsonFormatter.ToDiagnosticString(this);
        }

        /// <summary>
        /// An empty key writes nothing except unknown fields, so a LicenseKey credential with no
        /// key still appears in Authenticators as a zero-length field under tag 10.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public void WriteTo(pb::CodedOutputStream output) {
          if (LicenseKey_.Length != 0) {
            output.WriteRawTag(10);
            output.WriteString(LicenseKey_);
          }
          if (_unknownFields != null) {
            _unknownFields.WriteTo(output);
          }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public int CalculateSize() {
          int size = 0;
          if (LicenseKey_.Length != 0) {
            size += 1 + pb::CodedOutputStream.ComputeStringSize(LicenseKey_);
          }
          if (_unknownFields != null) {
            size += _unknownFields.CalculateSize();
          }
          return size;
        }

        /// <summary>
        /// A non-empty key in the other message replaces the local one; an empty key leaves it
        /// unchanged.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public void MergeFrom(LicenseKey other) {
          if (other == null) {
            return;
          }
          if (other.LicenseKey_.Length != 0) {
            LicenseKey_ = other.LicenseKey_;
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
              // Tag 10 is field 1 as a length-delimited string. A later occurrence overwrites an
              // earlier one.
              case 10: {
                LicenseKey_ = input.ReadString();
                break;
              }
            }
          }
        }

      }

      public sealed partial class BusinessUser : pb::IMessage<BusinessUser> {
        /// <summary>
        /// BusinessUser is an email and password pair under fields 1 and 2.
        /// </summary>
        private static readonly pb::MessageParser<BusinessUser> _parser = new pb::MessageParser<BusinessUser>(() => new BusinessUser());
        private pb::UnknownFieldSet _unknownFields;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public static pb::MessageParser<BusinessUser> Parser { get { return _parser; } }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public static pbr::MessageDescriptor Descriptor {
          // Nested type 1 of Authenticators.
          get { return global::Pelvefen.Iam.Authenticators.Descriptor.NestedTypes[1]; }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        pbr::MessageDescriptor pb::IMessage.Descriptor {
          get { return Descriptor; }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public BusinessUser() {
        }


        /// <summary>
        /// Both strings are copied by reference, since strings are immutable; unknown fields are
        /// cloned.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public BusinessUser(BusinessUser other) : this() {
          email_ = other.email_;
          password_ = other.password_;
          _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public BusinessUser Clone() {
          return new BusinessUser(this);
        }

        /// <summary>Field number for the "email" field.</summary>
        public const int EmailFieldNumber = 1;
        /// <summary>
        /// Defaults to empty, and the setter keeps it non-null.
        /// </summary>
        private string email_ = "";
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public string Email {
          get { return email_; }
          set {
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
            password_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
          }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public override bool Equals(object other) {
          return Equals(other as BusinessUser);
        }

        /// <summary>
        /// Both strings are compared ordinally and case-sensitively, so "A@x" and "a@x" count as
        /// different emails here.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public bool Equals(BusinessUser other) {
          if (ReferenceEquals(other, null)) {
            return false;
          }
          if (ReferenceEquals(other, this)) {
            return true;
          }
          if (Email != other.Email) return false;
          if (Password != other.Password) return false;
          return Equals(_unknownFields, other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public override int GetHashCode() {
          int hash = 1;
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

        /// <summary>
        /// Email (tag 10) is written before Password (tag 18); each is skipped when empty.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public void WriteTo(pb::CodedOutputStream output) {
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

        /// <summary>
        /// Each non-empty string adds one tag byte, its length prefix and its UTF-8 bytes; both
        /// empty gives 0.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public int CalculateSize() {
          int size = 0;
          if (Email.Length != 0) {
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

        /// <summary>
        /// Each non-empty string in the other message replaces the local value. Empty ones leave
        /// the local value as it is.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public void MergeFrom(BusinessUser other) {
          if (other == null) {
            return;
          }
          if (other.Email.Length != 0) {
            Email = other.Email;
          }
          if (other.Password.Length != 0) {
            Password = other.Password;
          }
          _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
        }

        /// <summary>
        /// Tag 10 sets Email and tag 18 sets Password. Any other tag is kept as an unknown field.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public void MergeFrom(pb::CodedInputStream input) {
          uint tag;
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

      public sealed partial class HomeUser : pb::IMessage<HomeUser> {
        /// <summary>
        /// HomeUser has the same field layout as BusinessUser (email is field 1, password is field
        /// 2), so their encoded bytes are interchangeable. Which kind was meant is carried only by
        /// the Authenticators field number, 2 versus 3.
        /// </summary>
        private static readonly pb::MessageParser<HomeUser> _parser = new pb::MessageParser<HomeUser>(() => new HomeUser());
        private pb::UnknownFieldSet _unknownFields;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public static pb::MessageParser<HomeUser> Parser { get { return _parser; } }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public static pbr::MessageDescriptor Descriptor {
          // Nested type 2 of Authenticators.
          get { return global::Pelvefen.Iam.Authenticators.Descriptor.NestedTypes[2]; }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        pbr::MessageDescriptor pb::IMessage.Descriptor {
          get { return Descriptor; }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public HomeUser() {
        }


        /// <summary>
        /// Copies both strings and clones unknown fields, as BusinessUser does.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public HomeUser(HomeUser other) : this() {
          email_ = other.email_;
          password_ = other.password_;
          _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public HomeUser Clone() {
          return new HomeUser(this);
        }

        /// <summary>Field number for the "email" field.</summary>
        public const int EmailFieldNumber = 1;
        private string email_ = "";
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public string Email {
          get { return email_; }
          set {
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
            password_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
          }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public override bool Equals(object other) {
          return Equals(other as HomeUser);
        }

        /// <summary>
        /// An ordinal comparison of both strings, then of unknown fields.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public bool Equals(HomeUser other) {
          if (ReferenceEquals(other, null)) {
            return false;
          }
          if (ReferenceEquals(other, this)) {
            return true;
          }
          if (Email != other.Email) return false;
          if (Password != other.Password) return false;
          return Equals(_unknownFields, other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public override int GetHashCode() {
          int hash = 1;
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

        /// <summary>
        /// The same tags as BusinessUser: 10 for email and 18 for password.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public void WriteTo(pb::CodedOutputStream output) {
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

        /// <summary>
        /// Empty strings in the other message never clear local values.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public void MergeFrom(HomeUser other) {
          if (other == null) {
            return;
          }
          if (other.Email.Length != 0) {
            Email = other.Email;
          }
          if (other.Password.Length != 0) {
            Password = other.Password;
          }
          _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
        }

        /// <summary>
        /// A reader loop with the same two tags as BusinessUser.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public void MergeFrom(pb::CodedInputStream input) {
          uint tag;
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

      public sealed partial class ProductInstance : pb::IMessage<ProductInstance> {
        /// <summary>
        /// ProductInstance is an id and secret pair under fields 1 and 2. Inside Authenticators it
        /// appears as EnrolledProductInstance.
        /// </summary>
        private static readonly pb::MessageParser<ProductInstance> _parser = new pb::MessageParser<ProductInstance>(() => new ProductInstance());
        private pb::UnknownFieldSet _unknownFields;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public static pb::MessageParser<ProductInstance> Parser { get { return _parser; } }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public static pbr::MessageDescriptor Descriptor {
          // Nested type 3 of Authenticators.
          get { return global::Pelvefen.Iam.Authenticators.Descriptor.NestedTypes[3]; }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        pbr::MessageDescriptor pb::IMessage.Descriptor {
          get { return Descriptor; }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public ProductInstance() {
        }


        /// <summary>
        /// Copies both strings and clones unknown fields.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public ProductInstance(ProductInstance other) : this() {
          id_ = other.id_;
          secret_ = other.secret_;
          _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public ProductInstance Clone() {
          return new ProductInstance(this);
        }

        /// <summary>Field number for the "id" field.</summary>
        public const int IdFieldNumber = 1;
        /// <summary>
        /// Defaults to empty, and the setter keeps it non-null.
        /// </summary>
        private string id_ = "";
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public string Id {
          get { return id_; }
          set {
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
            secret_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
          }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public override bool Equals(object other) {
          return Equals(other as ProductInstance);
        }

        /// <summary>
        /// Both Id and Secret must match ordinally, together with unknown fields.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public bool Equals(ProductInstance other) {
          if (ReferenceEquals(other, null)) {
            return false;
          }
          if (ReferenceEquals(other, this)) {
            return true;
          }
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

        /// <summary>
        /// Id (tag 10) is written before Secret (tag 18); each is skipped when empty.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public void WriteTo(pb::CodedOutputStream output) {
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

        /// <summary>
        /// Non-empty values from the other message overwrite local ones.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public void MergeFrom(ProductInstance other) {
          if (other == null) {
            return;
          }
          if (other.Id.Length != 0) {
            Id = other.Id;
          }
          if (other.Secret.Length != 0) {
            Secret = other.Secret;
          }
          _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
        }

        /// <summary>
        /// Tag 10 sets Id, tag 18 sets Secret, and anything else is kept as unknown.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public void MergeFrom(pb::CodedInputStream input) {
          uint tag;
          while ((tag = input.ReadTag()) != 0) {
            switch(tag) {
              default:
                _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
                break;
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

      public sealed partial class Service : pb::IMessage<Service> {
        /// <summary>
        /// Service has the same id and secret layout as ProductInstance, so the two encode
        /// identically. Authenticators tells them apart by field number, 4 versus 5.
        /// </summary>
        private static readonly pb::MessageParser<Service> _parser = new pb::MessageParser<Service>(() => new Service());
        private pb::UnknownFieldSet _unknownFields;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public static pb::MessageParser<Service> Parser { get { return _parser; } }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public static pbr::MessageDescriptor Descriptor {
          // Nested type 4 of Authenticators.
          get { return global::Pelvefen.Iam.Authenticators.Descriptor.NestedTypes[4]; }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        pbr::MessageDescriptor pb::IMessage.Descriptor {
          get { return Descriptor; }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public Service() {
        }


        /// <summary>
        /// Copies both strings and clones unknown fields.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public Service(Service other) : this() {
          id_ = other.id_;
          secret_ = other.secret_;
          _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public Service Clone() {
          return new Service(this);
        }

        /// <summary>Field number for the "id" field.</summary>
        public const int IdFieldNumber = 1;
        private string id_ = "";
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public string Id {
          get { return id_; }
          set {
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
            secret_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
          }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public override bool Equals(object other) {
          return Equals(other as Service);
        }

        /// <summary>
        /// An ordinal comparison of Id and Secret, then of unknown fields.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public bool Equals(Service other) {
          if (ReferenceEquals(other, null)) {
            return false;
          }
          if (ReferenceEquals(other, this)) {
            return true;
          }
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

        /// <summary>
        /// Tags 10 and 18, each written only when its string is non-empty.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public void WriteTo(pb::CodedOutputStream output) {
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

        /// <summary>
        /// Merging never clears a field, because empty source values are skipped.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public void MergeFrom(Service other) {
          if (other == null) {
            return;
          }
          if (other.Id.Length != 0) {
            Id = other.Id;
          }
          if (other.Secret.Length != 0) {
            Secret = other.Secret;
          }
          _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
        }

        /// <summary>
        /// A reader loop for tags 10 and 18.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public void MergeFrom(pb::CodedInputStream input) {
          uint tag;
          while ((tag = input.ReadTag()) != 0) {
            switch(tag) {
              default:
                _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
                break;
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

      public sealed partial class LicenseUsernamePwd : pb::IMessage<LicenseUsernamePwd> {
        /// <summary>
        /// LicenseUsernamePwd is a username and password pair. It is the stored type behind the
        /// LicenseUsername credential, field 6 of Authenticators.
        /// </summary>
        private static readonly pb::MessageParser<LicenseUsernamePwd> _parser = new pb::MessageParser<LicenseUsernamePwd>(() => new LicenseUsernamePwd());
        private pb::UnknownFieldSet _unknownFields;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public static pb::MessageParser<LicenseUsernamePwd> Parser { get { return _parser; } }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public static pbr::MessageDescriptor Descriptor {
          // Nested type 5 of Authenticators.
          get { return global::Pelvefen.Iam.Authenticators.Descriptor.NestedTypes[5]; }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        pbr::MessageDescriptor pb::IMessage.Descriptor {
          get { return Descriptor; }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public LicenseUsernamePwd() {
        }


        /// <summary>
        /// Copies both strings and clones unknown fields.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public LicenseUsernamePwd(LicenseUsernamePwd other) : this() {
          username_ = other.username_;
          password_ = other.password_;
          _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public LicenseUsernamePwd Clone() {
          return new LicenseUsernamePwd(this);
        }

        /// <summary>Field number for the "username" field.</summary>
        public const int UsernameFieldNumber = 1;
        private string username_ = "";
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public string Username {
          get { return username_; }
          set {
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
            password_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
          }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public override bool Equals(object other) {
          return Equals(other as LicenseUsernamePwd);
        }

        /// <summary>
        /// Username and Password are compared ordinally, so usernames that differ only in letter
        /// case are unequal.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public bool Equals(LicenseUsernamePwd other) {
          if (ReferenceEquals(other, null)) {
            return false;
          }
          if (ReferenceEquals(other, this)) {
            return true;
          }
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

        /// <summary>
        /// Username (tag 10) is written before Password (tag 18); each is skipped when empty.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public void WriteTo(pb::CodedOutputStream output) {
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

        /// <summary>
        /// Non-empty values from the other message overwrite local ones.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public void MergeFrom(LicenseUsernamePwd other) {
          if (other == null) {
            return;
          }
          if (other.Username.Length != 0) {
            Username = other.Username;
          }
          if (other.Password.Length != 0) {
            Password = other.Password;
          }
          _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
        }

        /// <summary>
        /// Tag 10 sets Username and tag 18 sets Password.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public void MergeFrom(pb::CodedInputStream input) {
          uint tag;
          while ((tag = input.ReadTag()) != 0) {
            switch(tag) {
              default:
                _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
                break;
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

      public sealed partial class Token : pb::IMessage<Token> {
        /// <summary>
        /// Token is a single string credential, field 7 of Authenticators.
        /// </summary>
        private static readonly pb::MessageParser<Token> _parser = new pb::MessageParser<Token>(() => new Token());
        private pb::UnknownFieldSet _unknownFields;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public static pb::MessageParser<Token> Parser { get { return _parser; } }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public static pbr::MessageDescriptor Descriptor {
          // Nested type 6 of Authenticators, the last credential kind.
          get { return global::Pelvefen.Iam.Authenticators.Descriptor.NestedTypes[6]; }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        pbr::MessageDescriptor pb::IMessage.Descriptor {
          get { return Descriptor; }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public Token() {
        }


        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public Token(Token other) : this() {
          token_ = other.token_;
          _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public Token Clone() {
          return new Token(this);
        }

        /// <summary>Field number for the "token" field.</summary>
        public const int Token_FieldNumber = 1;
        /// <summary>
        /// The property is Token_ because it cannot share the name of its enclosing class Token. An
        /// empty string means no token and is not written.
        /// </summary>
        private string token_ = "";
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public string Token_ {
          get { return token_; }
          set {
            token_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
          }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public override bool Equals(object other) {
          return Equals(other as Token);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public bool Equals(Token other) {
          if (ReferenceEquals(other, null)) {
            return false;
          }
          if (ReferenceEquals(other, this)) {
            return true;
          }
          if (Token_ != other.Token_) return false;
          return Equals(_unknownFields, other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public override int GetHashCode() {
          int hash = 1;
          if (Token_.Length != 0) hash ^= Token_.GetHashCode();
          if (_unknownFields != null) {
            hash ^= _unknownFields.GetHashCode();
          }
          return hash;
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public override string ToString() {
          return pb::JsonFormatter.ToDiagnosticString(this);
        }

        /// <summary>
        /// The token is written under tag 10 only when non-empty.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public void WriteTo(pb::CodedOutputStream output) {
          if (Token_.Length != 0) {
            output.WriteRawTag(10);
            output.WriteString(Token_);
          }
          if (_unknownFields != null) {
            _unknownFields.WriteTo(output);
          }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public int CalculateSize() {
          int size = 0;
          if (Token_.Length != 0) {
            size += 1 + pb::CodedOutputStream.ComputeStringSize(Token_);
          }
          if (_unknownFields != null) {
            size += _unknownFields.CalculateSize();
          }
          return size;
        }

        /// <summary>
        /// An empty token in the other message leaves the local token unchanged.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public void MergeFrom(Token other) {
          if (other == null) {
            return;
          }
          if (other.Token_.Length != 0) {
            Token_ = other.Token_;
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
                Token_ = input.ReadString();
                break;
              }
            }
          }
        }

      }

    }
    #endregion

  }

  public sealed partial class GetKeysRequest : pb::IMessage<GetKeysRequest> {
    /// <summary>
    /// GetKeysRequest has no fields of its own, so its only content is whatever unknown fields were
    /// read.
    /// </summary>
    private static readonly pb::MessageParser<GetKeysRequest> _parser = new pb::MessageParser<GetKeysRequest>(() => new GetKeysRequest());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<GetKeysRequest> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      // Entry 5 of the file descriptor's message list.
      get { return global::Pelvefen.Iam.IdentityVerifierReflection.Descriptor.MessageTypes[5]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public GetKeysRequest() {
    }


    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public GetKeysRequest(GetKeysRequest other) : this() {
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public GetKeysRequest Clone() {
      return new GetKeysRequest(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      return Equals(other as GetKeysRequest);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(GetKeysRequest other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      return Equals(_unknownFields, other._unknownFields);
    }

    /// <summary>
    /// With no unknown fields, every GetKeysRequest hashes to 1 and all instances are equal.
    /// </summary>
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

    /// <summary>
    /// An empty request encodes to zero bytes.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void WriteTo(pb::CodedOutputStream output) {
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
    public void MergeFrom(GetKeysRequest other) {
      if (other == null) {
        return;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    /// <summary>
    /// Every tag falls to the default branch, so any field sent by a peer is kept as unknown and
    /// written back on WriteTo.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
        }
      }
    }

  }

  public sealed partial class GetKeysResponse : pb::IMessage<GetKeysResponse> {
    /// <summary>
    /// GetKeysResponse carries a JWK set as one string plus a repeated list of Key entries.
    /// </summary>
    private static readonly pb::MessageParser<GetKeysResponse> _parser = new pb::MessageParser<GetKeysResponse>(() => new GetKeysResponse());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<GetKeysResponse> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      // Entry 6 of the file descriptor's message list.
      get { return global::Pelvefen.Iam.IdentityVerifierReflection.Descriptor.MessageTypes[6]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public GetKeysResponse() {
    }


    /// <summary>
    /// The list is copied with RepeatedField.Clone, so adding to or removing from the copy's list
    /// does not change the source's list.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public GetKeysResponse(GetKeysResponse other) : this() {
      jwkSet_ = other.jwkSet_;
      keys_ = other.keys_.Clone();
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public GetKeysResponse Clone() {
      return new GetKeysResponse(this);
    }

    /// <summary>Field number for the "jwk_set" field.</summary>
    public const int JwkSetFieldNumber = 1;
    /// <summary>
    /// Defaults to empty, and the setter rejects null.
    /// </summary>
    private string jwkSet_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string JwkSet {
      get { return jwkSet_; }
      set {
        jwkSet_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "keys" field.</summary>
    public const int KeysFieldNumber = 2;
    /// <summary>
    /// One codec serves both directions of the list: tag 18 is field 2, length-delimited, and
    /// entries are decoded with Key.Parser. WriteTo, CalculateSize and AddEntriesFrom all pass this
    /// same codec.
    /// </summary>
    private static readonly pb::FieldCodec<global::Pelvefen.Iam.GetKeysResponse.Types.Key> _repeated_keys_codec
        = pb::FieldCodec.ForMessage(18, global::Pelvefen.Iam.GetKeysResponse.Types.Key.Parser);
    /// <summary>
    /// Readonly and exposed without a setter, so the list is never null. Callers change its
    /// contents in place rather than replacing it.
    /// </summary>
    private readonly pbc::RepeatedField<global::Pelvefen.Iam.GetKeysResponse.Types.Key> keys_ = new pbc::RepeatedField<global::Pelvefen.Iam.GetKeysResponse.Types.Key>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public pbc::RepeatedField<global::Pelvefen.Iam.GetKeysResponse.Types.Key> Keys {
      get { return keys_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      return Equals(other as GetKeysResponse);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(GetKeysResponse other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (JwkSet != other.JwkSet) return false;
      // The lists are equal only if they hold equal keys in the same order; the same keys in a
      // different order compare unequal.
      if(!keys_.Equals(other.keys_)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      int hash = 1;
      if (JwkSet.Length != 0) hash ^= JwkSet.GetHashCode();
      // The list hash is always mixed in, even for an empty list.
      hash ^= keys_.GetHashCode();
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
      if (JwkSet.Length != 0) {
        output.WriteRawTag(10);
        output.WriteString(JwkSet);
      }
      // Each key is written as its own tag-18 field with a length prefix. An empty list writes
      // nothing.
      keys_.WriteTo(output, _repeated_keys_codec);
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      int size = 0;
      if (JwkSet.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(JwkSet);
      }
      // Adds one tag byte plus the length-prefixed size for every key in the list.
      size += keys_.CalculateSize(_repeated_keys_codec);
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(GetKeysResponse other) {
      if (other == null) {
        return;
      }
      if (other.JwkSet.Length != 0) {
        JwkSet = other.JwkSet;
      }
      // Keys from the other message are appended, not matched by Id, so merging the same response
      // twice leaves every key listed twice.
      keys_.Add(other.keys_);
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
            JwkSet = input.ReadString();
            break;
          }
          case 18: {
            // AddEntriesFrom parses the entry at this tag with the codec and appends it. Keys
            // spread across the stream therefore end up in the order they were read.
            keys_.AddEntriesFrom(input, _repeated_keys_codec);
            break;
          }
        }
      }
    }

    #region Nested types
    /// <summary>Container for nested types declared in the GetKeysResponse message type.</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static partial class Types {
      public sealed partial class Key : pb::IMessage<Key> {
        /// <summary>
        /// Key describes one entry in the key list: an Id, a Type and a Pem string.
        /// </summary>
        private static readonly pb::MessageParser<Key> _parser = new pb::MessageParser<Key>(() => new Key());
        private pb::UnknownFieldSet _unknownFields;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public static pb::MessageParser<Key> Parser { get { return _parser; } }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public static pbr::MessageDescriptor Descriptor {
          // Nested type 0 of GetKeysResponse.
          get { return global::Pelvefen.Iam.GetKeysResponse.Descriptor.NestedTypes[0]; }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        pbr::MessageDescriptor pb::IMessage.Descriptor {
          get { return Descriptor; }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public Key() {
        }


        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public Key(Key other) : this() {
          // All three fields are immutable values, so a direct copy is a full copy.
          id_ = other.id_;
          type_ = other.type_;
          pem_ = other.pem_;
          _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public Key Clone() {
          return new Key(this);
        }

        /// <summary>Field number for the "id" field.</summary>
        public const int IdFieldNumber = 1;
        private string id_ = "";
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public string Id {
          get { return id_; }
          set {
            id_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
          }
        }

        /// <summary>Field number for the "type" field.</summary>
        public const int TypeFieldNumber = 2;
        /// <summary>
        /// Starts at 0, which is Rsa, so a new Key already reports Rsa.
        /// </summary>
        private global::Pelvefen.Iam.GetKeysResponse.Types.Key.Types.Type type_ = 0;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public global::Pelvefen.Iam.GetKeysResponse.Types.Key.Types.Type Type {
          get { return type_; }
          set {
            type_ = value;
          }
        }

        /// <summary>Field number for the "pem" field.</summary>
        public const int PemFieldNumber = 3;
        private string pem_ = "";
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public string Pem {
          get { return pem_; }
          set {
            pem_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
          }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public override bool Equals(object other) {
          return Equals(other as Key);
        }

        /// <summary>
        /// Id, Type and Pem must all match, Pem compared ordinally as a whole string.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public bool Equals(Key other) {
          if (ReferenceEquals(other, null)) {
            return false;
          }
          if (ReferenceEquals(other, this)) {
            return true;
          }
          if (Id != other.Id) return false;
          if (Type != other.Type) return false;
          if (Pem != other.Pem) return false;
          return Equals(_unknownFields, other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public override int GetHashCode() {
          int hash = 1;
          if (Id.Length != 0) hash ^= Id.GetHashCode();
          // Type contributes only when non-zero, mirroring WriteTo. With Rsa as the only named
          // value, a key's Type normally adds nothing to its hash.
          if (Type != 0) hash ^= Type.GetHashCode();
          if (Pem.Length != 0) hash ^= Pem.GetHashCode();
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
          if (Id.Length != 0) {
            output.WriteRawTag(10);
            output.WriteString(Id);
          }
          // Because Rsa is 0, an RSA key never writes tag 16 (field 2, varint), and a reader
          // obtains Rsa from the default. Only a numeric value outside the enum would be written.
          if (Type != 0) {
            output.WriteRawTag(16);
            output.WriteEnum((int) Type);
          }
          if (Pem.Length != 0) {
            output.WriteRawTag(26);
            output.WriteString(Pem);
          }
          if (_unknownFields != null) {
            _unknownFields.WriteTo(output);
          }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public int CalculateSize() {
          int size = 0;
          if (Id.Length != 0) {
            size += 1 + pb::CodedOutputStream.ComputeStringSize(Id);
          }
          if (Type != 0) {
            // The enum costs one tag byte plus the varint size of its integer value when non-zero.
            size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) Type);
          }
          if (Pem.Length != 0) {
            size += 1 + pb::CodedOutputStream.ComputeStringSize(Pem);
          }
          if (_unknownFields != null) {
            size += _unknownFields.CalculateSize();
          }
          return size;
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public void MergeFrom(Key other) {
          if (other == null) {
            return;
          }
          if (other.Id.Length != 0) {
            Id = other.Id;
          }
          // Type is copied only when non-zero, so merging cannot turn a non-zero type back into
          // Rsa.
          if (other.Type != 0) {
            Type = other.Type;
          }
          if (other.Pem.Length != 0) {
            Pem = other.Pem;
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
                Id = input.ReadString();
                break;
              }
              case 16: {
                // The cast accepts any integer read from the input, so a number with no named
                // member is still stored in type_. It is written back on the next WriteTo.
                type_ = (global::Pelvefen.Iam.GetKeysResponse.Types.Key.Types.Type) input.ReadEnum();
                break;
              }
              case 26: {
                Pem = input.ReadString();
                break;
              }
            }
          }
        }

        #region Nested types
        /// <summary>Container for nested types declared in the Key message type.</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public static partial class Types {
          /// <summary>
          /// Rsa is the only named value. OriginalName records its schema spelling, "RSA", which
          /// reflection and JSON formatting use in place of the C# name.
          /// </summary>
          public enum Type {
            [pbr::OriginalName("RSA")] Rsa = 0,
          }

        }
        #endregion

      }

    }
    #endregion

  }

  #endregion

}

#endregion Designer generated code
