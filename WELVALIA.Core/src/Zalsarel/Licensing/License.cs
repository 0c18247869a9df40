/*
 * Holds a license record as a protocol buffers message. License carries scalar fields, optional
 * Renewal, Model, Referral and Contact submessages, and repeated Alert and LicensedItem lists;
 * each LicensedItem in turn holds a Product, Units and its own Alerts. Every message follows one
 * cycle: a static MessageParser builds an empty instance and fills it through
 * MergeFrom(CodedInputStream), which dispatches on wire tags, while WriteTo and CalculateSize walk
 * the same fields in the same order and must agree byte for byte. Default values (empty string,
 * zero, zero enum member, null submessage) are never written and never copied by
 * MergeFrom(License), so unset and default look the same. Unrecognised fields are kept and written
 * back.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Zalsarel.Licensing {

  #region Messages
  public sealed partial class License : pb::IMessage<License> {
    /// <summary>
    /// One shared parser for all parsing. Its factory lambda creates a fresh, all-default License
    /// on every parse call, and MergeFrom(CodedInputStream) then fills that instance, so parsed
    /// messages never share state with each other.
    /// </summary>
    private static readonly pb::MessageParser<License> _parser = new pb::MessageParser<License>(() => new License());
    /// <summary>
    /// Stays null until a field with an unrecognised tag is read or merged in. Once set, it travels
    /// with the message: WriteTo emits it, CalculateSize counts it, and Equals and GetHashCode
    /// include it. A message that round-trips through this class therefore keeps fields this class
    /// has no property for.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<License> Parser { get { return _parser; } }

    /// <summary>
    /// The License descriptor sits at index 0 of LicenseReflection's message types. Every nested
    /// message below finds its own descriptor through this one by position in NestedTypes, so those
    /// indexes depend on this lookup.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::Zalsarel.Licensing.LicenseReflection.Descriptor.MessageTypes[0]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public License() {
    }


    /// <summary>
    /// Builds an independent copy. Strings, ulongs and enums are assigned directly because strings
    /// are immutable and the rest are values. Each present submessage is cloned, and a null one
    /// stays null. The two lists are given their own RepeatedField objects, so adding to the copy's
    /// Alert or Item list leaves the source's lists unchanged.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public License(License other) : this() {
      id_ = other.id_;
      key_ = other.key_;
      displayName_ = other.displayName_;
      activationDate_ = other.activationDate_;
      expirationDate_ = other.expirationDate_;
      renewal_ = other.renewal_ != null ? other.renewal_.Clone() : null;
      model_ = other.model_ != null ? other.model_.Clone() : null;
      program_ = other.program_;
      referral_ = other.referral_ != null ? other.referral_.Clone() : null;
      customerType_ = other.customerType_;
      type_ = other.type_;
      ownership_ = other.ownership_;
      dealCode_ = other.dealCode_;
      alert_ = other.alert_.Clone();
      licenseManager_ = other.licenseManager_ != null ? other.licenseManager_.Clone() : null;
      item_ = other.item_.Clone();
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public License Clone() {
      return new License(this);
    }

    /// <summary>Field number for the "id" field.</summary>
    public const int IdFieldNumber = 2;
    /// <summary>
    /// Never null: it starts as "" and the setter rejects null. The empty string doubles as
    /// "absent", so WriteTo skips it and MergeFrom(License) will not copy it over a non-empty
    /// value.
    /// </summary>
    private string id_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string Id {
      get { return id_; }
      set {
        // CheckNotNull throws ArgumentNullException on null, so `Id = null` fails at the call
        // instead of storing null. This is what lets WriteTo, CalculateSize and GetHashCode read
        // Id.Length without a null check. Key, DisplayName and DealCode follow the same rule.
        id_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "key" field.</summary>
    public const int KeyFieldNumber = 3;
    private string key_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string Key {
      get { return key_; }
      set {
        key_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "display_name" field.</summary>
    public const int DisplayNameFieldNumber = 4;
    private string displayName_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string DisplayName {
      get { return displayName_; }
      set {
        displayName_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "activation_date" field.</summary>
    public const int ActivationDateFieldNumber = 5;
    /// <summary>
    /// The value 0 is the default. WriteTo and CalculateSize skip it, GetHashCode ignores it, and
    /// MergeFrom(License) treats it as "nothing to copy", so a merge can never set this back to 0.
    /// </summary>
    private ulong activationDate_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public ulong ActivationDate {
      get { return activationDate_; }
      set {
        activationDate_ = value;
      }
    }

    /// <summary>Field number for the "expiration_date" field.</summary>
    public const int ExpirationDateFieldNumber = 6;
    private ulong expirationDate_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public ulong ExpirationDate {
      get { return expirationDate_; }
      set {
        expirationDate_ = value;
      }
    }

    /// <summary>Field number for the "renewal" field.</summary>
    public const int RenewalFieldNumber = 7;
    /// <summary>
    /// Null means absent, and assigning null clears it. Presence is decided by reference, not
    /// content. A Renewal whose own fields are all default is still written as tag 58 plus a zero
    /// length byte, which is 2 bytes, and it makes Equals differ from a License whose Renewal is
    /// null.
    /// </summary>
    private global::Zalsarel.Licensing.License.Types.Renewal renewal_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::Zalsarel.Licensing.License.Types.Renewal Renewal {
      get { return renewal_; }
      set {
        renewal_ = value;
      }
    }

    /// <summary>Field number for the "model" field.</summary>
    public const int ModelFieldNumber = 8;
    private global::Zalsarel.Licensing.License.Types.Model model_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::Zalsarel.Licensing.License.Types.Model Model {
      get { return model_; }
      set {
        model_ = value;
      }
    }

    /// <summary>Field number for the "program" field.</summary>
    public const int ProgramFieldNumber = 9;
    /// <summary>
    /// Full is enum value 0. A Full license therefore writes no bytes for this field, reads back as
    /// Full, and cannot be told apart from one where Program was never set.
    /// </summary>
    private global::Zalsarel.Licensing.License.Types.Program program_ = 0;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::Zalsarel.Licensing.License.Types.Program Program {
      get { return program_; }
      set {
        program_ = value;
      }
    }

    /// <summary>Field number for the "referral" field.</summary>
    public const int ReferralFieldNumber = 10;
    private global::Zalsarel.Licensing.License.Types.Referral referral_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::Zalsarel.Licensing.License.Types.Referral Referral {
      get { return referral_; }
      set {
        referral_ = value;
      }
    }

    /// <summary>Field number for the "customer_type" field.</summary>
    public const int CustomerTypeFieldNumber = 11;
    private global::Zalsarel.Licensing.License.Types.CustomerType customerType_ = 0;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::Zalsarel.Licensing.License.Types.CustomerType CustomerType {
      get { return customerType_; }
      set {
        customerType_ = value;
      }
    }

    /// <summary>Field number for the "type" field.</summary>
    public const int TypeFieldNumber = 12;
    /// <summary>
    /// The zero member is Product, so Product is both the default container type and the value that
    /// is never written to the wire.
    /// </summary>
    private global::Zalsarel.Licensing.License.Types.ContainerType type_ = 0;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::Zalsarel.Licensing.License.Types.ContainerType Type {
      get { return type_; }
      set {
        type_ = value;
      }
    }

    /// <summary>Field number for the "ownership" field.</summary>
    public const int OwnershipFieldNumber = 13;
    /// <summary>
    /// NotYetVerified is 0. It is what a freshly built or parsed License reports until a non-zero
    /// status arrives.
    /// </summary>
    private global::Zalsarel.Licensing.License.Types.OwnershipStatus ownership_ = 0;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::Zalsarel.Licensing.License.Types.OwnershipStatus Ownership {
      get { return ownership_; }
      set {
        ownership_ = value;
      }
    }

    /// <summary>Field number for the "deal_code" field.</summary>
    public const int DealCodeFieldNumber = 14;
    private string dealCode_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string DealCode {
      get { return dealCode_; }
      set {
        dealCode_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "alert" field.</summary>
    public const int AlertFieldNumber = 15;
    /// <summary>
    /// Tag 122 is (15 &lt;&lt; 3) | 2, field 15 with the length-delimited wire type. Each Alert is
    /// written as its own tag, length and body record. WriteTo, CalculateSize and the parser share
    /// this codec, so its tag must match case 122 in MergeFrom(CodedInputStream).
    /// </summary>
    private static readonly pb::FieldCodec<global::Zalsarel.Licensing.License.Types.Alert> _repeated_alert_codec
        = pb::FieldCodec.ForMessage(122, global::Zalsarel.Licensing.License.Types.Alert.Parser);
    /// <summary>
    /// Readonly and initialised here, so the list is never null. The Alert property has no setter;
    /// callers change its contents in place with Add, Remove or Clear.
    /// </summary>
    private readonly pbc::RepeatedField<global::Zalsarel.Licensing.License.Types.Alert> alert_ = new pbc::RepeatedField<global::Zalsarel.Licensing.License.Types.Alert>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public pbc::RepeatedField<global::Zalsarel.Licensing.License.Types.Alert> Alert {
      get { return alert_; }
    }

    /// <summary>Field number for the "license_manager" field.</summary>
    public const int LicenseManagerFieldNumber = 16;
    /// <summary>
    /// Null means no license manager. The field number is 16, which makes its tag need two bytes on
    /// the wire; see WriteTo and CalculateSize.
    /// </summary>
    private global::Zalsarel.Licensing.License.Types.Contact licenseManager_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::Zalsarel.Licensing.License.Types.Contact LicenseManager {
      get { return licenseManager_; }
      set {
        licenseManager_ = value;
      }
    }

    /// <summary>Field number for the "item" field.</summary>
    public const int ItemFieldNumber = 17;
    /// <summary>
    /// Tag 138 is (17 &lt;&lt; 3) | 2. It is above 127, so as a varint it takes two bytes, 0x8A
    /// then 0x01. The codec writes and counts both bytes itself.
    /// </summary>
    private static readonly pb::FieldCodec<global::Zalsarel.Licensing.License.Types.LicensedItem> _repeated_item_codec
        = pb::FieldCodec.ForMessage(138, global::Zalsarel.Licensing.License.Types.LicensedItem.Parser);
    private readonly pbc::RepeatedField<global::Zalsarel.Licensing.License.Types.LicensedItem> item_ = new pbc::RepeatedField<global::Zalsarel.Licensing.License.Types.LicensedItem>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public pbc::RepeatedField<global::Zalsarel.Licensing.License.Types.LicensedItem> Item {
      get { return item_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      return Equals(other as License);
    }

    /// <summary>
    /// Compares field by field, returning on the first difference. String `!=` is ordinal.
    /// object.Equals on submessages treats two nulls as equal and null against an instance as
    /// different, even an all-default instance. The list comparisons are order-sensitive: alerts
    /// [A, B] do not equal [B, A].
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(License other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (Id != other.Id) return false;
      if (Key != other.Key) return false;
      if (DisplayName != other.DisplayName) return false;
      if (ActivationDate != other.ActivationDate) return false;
      if (ExpirationDate != other.ExpirationDate) return false;
      if (!object.Equals(Renewal, other.Renewal)) return false;
      if (!object.Equals(Model, other.Model)) return false;
      if (Program != other.Program) return false;
      if (!object.Equals(Referral, other.Referral)) return false;
      if (CustomerType != other.CustomerType) return false;
      if (Type != other.Type) return false;
      if (Ownership != other.Ownership) return false;
      if (DealCode != other.DealCode) return false;
      if(!alert_.Equals(other.alert_)) return false;
      if (!object.Equals(LicenseManager, other.LicenseManager)) return false;
      if(!item_.Equals(other.item_)) return false;
      // With two arguments this resolves to the static object.Equals, so two null unknown-field
      // sets compare equal without a null dereference.
      return Equals(_unknownFields, other._unknownFields);
    }

    /// <summary>
    /// XORs the hash of every non-default field into a seed of 1. Skipping defaults keeps it
    /// consistent with Equals: licenses that are Equal have the same non-default fields and so
    /// produce the same hash. For an all-default License the result is 1 XOR the two empty-list
    /// hashes.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      int hash = 1;
      if (Id.Length != 0) hash ^= Id.GetHashCode();
      if (Key.Length != 0) hash ^= Key.GetHashCode();
      if (DisplayName.Length != 0) hash ^= DisplayName.GetHashCode();
      if (ActivationDate != 0UL) hash ^= ActivationDate.GetHashCode();
      if (ExpirationDate != 0UL) hash ^= ExpirationDate.GetHashCode();
      if (renewal_ != null) hash ^= Renewal.GetHashCode();
      if (model_ != null) hash ^= Model.GetHashCode();
      if (Program != 0) hash ^= Program.GetHashCode();
      if (referral_ != null) hash ^= Referral.GetHashCode();
      if (CustomerType != 0) hash ^= CustomerType.GetHashCode();
      if (Type != 0) hash ^= Type.GetHashCode();
      if (Ownership != 0) hash ^= Ownership.GetHashCode();
      if (DealCode.Length != 0) hash ^= DealCode.GetHashCode();
      // The lists are mixed in unconditionally, because an empty RepeatedField still has a defined
      // hash and is never null.
      hash ^= alert_.GetHashCode();
      if (licenseManager_ != null) hash ^= LicenseManager.GetHashCode();
      hash ^= item_.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    /// <summary>
    /// Returns the JSON diagnostic text from JsonFormatter instead of object's type name. Enum
    /// members appear under their OriginalName strings, for example "NOT_FOR_RESALE".
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    /// <summary>
    /// Writes fields in ascending field number, skipping each at its default. Every raw tag is
    /// (field number &lt;&lt; 3) | wire type: Id is (2 &lt;&lt; 3) | 2 = 18, and ActivationDate is
    /// (5 &lt;&lt; 3) | 0 = 40, a varint. Any change here needs the same change in CalculateSize
    /// and in the parser's switch.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void WriteTo(pb::CodedOutputStream output) {
      if (Id.Length != 0) {
        output.WriteRawTag(18);
        output.WriteString(Id);
      }
      if (Key.Length != 0) {
        output.WriteRawTag(26);
        output.WriteString(Key);
      }
      if (DisplayName.Length != 0) {
        output.WriteRawTag(34);
        output.WriteString(DisplayName);
      }
      // ulong values go out as varints of 1 to 10 bytes. 300, for example, becomes 0xAC 0x02.
      if (ActivationDate != 0UL) {
        output.WriteRawTag(40);
        output.WriteUInt64(ActivationDate);
      }
      if (ExpirationDate != 0UL) {
        output.WriteRawTag(48);
        output.WriteUInt64(ExpirationDate);
      }
      if (renewal_ != null) {
        output.WriteRawTag(58);
        output.WriteMessage(Renewal);
      }
      if (model_ != null) {
        output.WriteRawTag(66);
        output.WriteMessage(Model);
      }
      // Enums are written as their int value in varint form. Any non-zero value is written,
      // including numbers with no named member.
      if (Program != 0) {
        output.WriteRawTag(72);
        output.WriteEnum((int) Program);
      }
      if (referral_ != null) {
        output.WriteRawTag(82);
        output.WriteMessage(Referral);
      }
      if (CustomerType != 0) {
        output.WriteRawTag(88);
        output.WriteEnum((int) CustomerType);
      }
      if (Type != 0) {
        output.WriteRawTag(96);
        output.WriteEnum((int) Type);
      }
      if (Ownership != 0) {
        output.WriteRawTag(104);
        output.WriteEnum((int) Ownership);
      }
      if (DealCode.Length != 0) {
        output.WriteRawTag(114);
        output.WriteString(DealCode);
      }
      // The codec adds nothing for an empty list, so a License without alerts costs no bytes here.
      // The list sits between fields 14 and 16 to keep ascending order.
      alert_.WriteTo(output, _repeated_alert_codec);
      if (licenseManager_ != null) {
        // Tag (16 << 3) | 2 = 130 does not fit one varint byte. The low seven bits with the
        // continuation bit set give 130, and 130 >> 7 gives 1, hence the two-byte sequence 130, 1.
        output.WriteRawTag(130, 1);
        output.WriteMessage(LicenseManager);
      }
      item_.WriteTo(output, _repeated_item_codec);
      // Unknown fields are written after all known ones. Their bytes are kept even though their
      // original position in the stream is not.
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    /// <summary>
    /// Mirrors WriteTo exactly. Fields 2 to 15 have tags below 128, so each costs one tag byte plus
    /// its payload. For example, Id "abc" costs 1 tag byte, 1 length byte and 3 UTF-8 bytes, 5 in
    /// all. A mismatch with WriteTo would make length prefixes of enclosing messages wrong.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      int size = 0;
      if (Id.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Id);
      }
      if (Key.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Key);
      }
      if (DisplayName.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(DisplayName);
      }
      if (ActivationDate != 0UL) {
        // An ActivationDate of 300 needs a 2-byte varint, so this adds 1 + 2 = 3.
        size += 1 + pb::CodedOutputStream.ComputeUInt64Size(ActivationDate);
      }
      if (ExpirationDate != 0UL) {
        size += 1 + pb::CodedOutputStream.ComputeUInt64Size(ExpirationDate);
      }
      if (renewal_ != null) {
        // A submessage costs a length prefix plus its own CalculateSize. A Renewal with Type
        // Manual (1) and Period 12 is (1 + 1) + (1 + 1) = 4 bytes, so here it adds 1 + (1 + 4) =
        // 6.
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Renewal);
      }
      if (model_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Model);
      }
      if (Program != 0) {
        // Counts the int value as a varint. Every named member here is small and non-negative, so
        // each present enum costs 1 + 1 bytes.
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) Program);
      }
      if (referral_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Referral);
      }
      if (CustomerType != 0) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) CustomerType);
      }
      if (Type != 0) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) Type);
      }
      if (Ownership != 0) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) Ownership);
      }
      if (DealCode.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(DealCode);
      }
      size += alert_.CalculateSize(_repeated_alert_codec);
      if (licenseManager_ != null) {
        // The 2 is the two-byte tag 130, 1 written for field 16.
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(LicenseManager);
      }
      size += item_.CalculateSize(_repeated_item_codec);
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    /// <summary>
    /// Overlays other onto this. Non-default scalars overwrite, present submessages merge
    /// recursively, lists append, and unknown fields combine. Defaults in other change nothing: if
    /// this.Program is Trial and other.Program is Full (0), Program stays Trial. A null other is a
    /// no-op.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(License other) {
      if (other == null) {
        return;
      }
      if (other.Id.Length != 0) {
        Id = other.Id;
      }
      if (other.Key.Length != 0) {
        Key = other.Key;
      }
      if (other.DisplayName.Length != 0) {
        DisplayName = other.DisplayName;
      }
      if (other.ActivationDate != 0UL) {
        ActivationDate = other.ActivationDate;
      }
      if (other.ExpirationDate != 0UL) {
        ExpirationDate = other.ExpirationDate;
      }
      // Creates an empty Renewal first and merges into it, so this message never ends up holding
      // other's Renewal instance, and fields already set in this Renewal survive unless other's
      // are non-default.
      if (other.renewal_ != null) {
        if (renewal_ == null) {
          renewal_ = new global::Zalsarel.Licensing.License.Types.Renewal();
        }
        Renewal.MergeFrom(other.Renewal);
      }
      if (other.model_ != null) {
        if (model_ == null) {
          model_ = new global::Zalsarel.Licensing.License.Types.Model();
        }
        Model.MergeFrom(other.Model);
      }
      if (other.Program != 0) {
        Program = other.Program;
      }
      if (other.referral_ != null) {
        if (referral_ == null) {
          referral_ = new global::Zalsarel.Licensing.License.Types.Referral();
        }
        Referral.MergeFrom(other.Referral);
      }
      if (other.CustomerType != 0) {
        CustomerType = other.CustomerType;
      }
      if (other.Type != 0) {
        Type = other.Type;
      }
      if (other.Ownership != 0) {
        Ownership = other.Ownership;
      }
      if (other.DealCode.Length != 0) {
        DealCode = other.DealCode;
      }
      // Appends rather than replaces. Two alerts here merged with three from other leave five, and
      // merging the same source twice adds its alerts twice.
      alert_.Add(other.alert_);
      if (other.licenseManager_ != null) {
        if (licenseManager_ == null) {
          licenseManager_ = new global::Zalsarel.Licensing.License.Types.Contact();
        }
        LicenseManager.MergeFrom(other.LicenseManager);
      }
      item_.Add(other.item_);
      // Combines both unknown-field sets, so fields neither side recognises are kept from both.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    /// <summary>
    /// Reads tags until ReadTag returns 0, which happens at the end of the input or at the end of
    /// the enclosing length-limited submessage. The switch matches the whole tag, field number and
    /// wire type together, so a known field sent with another wire type falls to default. Id sent
    /// as a varint, tag (2 &lt;&lt; 3) | 0 = 16, is kept as an unknown field.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            // Stores the field's raw bytes in _unknownFields, creating the set on first use, so
            // WriteTo emits them again later.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          // A repeated occurrence of a scalar field overwrites the earlier one, so the last value
          // in the stream wins.
          case 18: {
            Id = input.ReadString();
            break;
          }
          case 26: {
            Key = input.ReadString();
            break;
          }
          case 34: {
            DisplayName = input.ReadString();
            break;
          }
          case 40: {
            ActivationDate = input.ReadUInt64();
            break;
          }
          case 48: {
            ExpirationDate = input.ReadUInt64();
            break;
          }
          // Reads into the existing Renewal when there is one. A second occurrence of field 7, or
          // parsing into an already populated License, merges into it instead of replacing it.
          case 58: {
            if (renewal_ == null) {
              renewal_ = new global::Zalsarel.Licensing.License.Types.Renewal();
            }
            input.ReadMessage(renewal_);
            break;
          }
          case 66: {
            if (model_ == null) {
              model_ = new global::Zalsarel.Licensing.License.Types.Model();
            }
            input.ReadMessage(model_);
            break;
          }
          case 72: {
            // The int is cast without checking, so a number with no named member is kept as is. 5
            // becomes (Program)5, and because it is non-zero WriteTo writes it back unchanged.
            program_ = (global::Zalsarel.Licensing.License.Types.Program) input.ReadEnum();
            break;
          }
          case 82: {
            if (referral_ == null) {
              referral_ = new global::Zalsarel.Licensing.License.Types.Referral();
            }
            input.ReadMessage(referral_);
            break;
          }
          case 88: {
            customerType_ = (global::Zalsarel.Licensing.License.Types.CustomerType) input.ReadEnum();
            break;
          }
          case 96: {
            type_ = (global::Zalsarel.Licensing.License.Types.ContainerType) input.ReadEnum();
            break;
          }
          case 104: {
            ownership_ = (global::Zalsarel.Licensing.License.Types.OwnershipStatus) input.ReadEnum();
            break;
          }
          case 114: {
            DealCode = input.ReadString();
            break;
          }
          case 122: {
            // Each occurrence of tag 122 adds one parsed Alert, so alerts keep their stream order
            // and can be interleaved with other fields.
            alert_.AddEntriesFrom(input, _repeated_alert_codec);
            break;
          }
          // ReadTag returns the decoded value, so the two bytes 130, 1 arrive as the single tag
          // 130 and match here.
          case 130: {
            if (licenseManager_ == null) {
              licenseManager_ = new global::Zalsarel.Licensing.License.Types.Contact();
            }
            input.ReadMessage(licenseManager_);
            break;
          }
          // Tag 138 is the decoded two-byte tag for field 17. Each occurrence appends one
          // LicensedItem in stream order.
          case 138: {
            item_.AddEntriesFrom(input, _repeated_item_codec);
            break;
          }
        }
      }
    }

    #region Nested types
    /// <summary>Container for nested types declared in the License message type.</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static partial class Types {
      /// <summary>
      /// Full is 0, so it is the default and is never written. The OriginalName attributes give the
      /// names JsonFormatter uses in ToString output.
      /// </summary>
      public enum Program {
        [pbr::OriginalName("FULL")] Full = 0,
        [pbr::OriginalName("TRIAL")] Trial = 1,
        [pbr::OriginalName("NOT_FOR_RESALE")] NotForResale = 2,
      }

      /// <summary>
      /// Msp is the zero member, so a License whose customer type was never set reports Msp.
      /// </summary>
      public enum CustomerType {
        [pbr::OriginalName("MSP")] Msp = 0,
        [pbr::OriginalName("BUSINESS")] Business = 1,
        [pbr::OriginalName("CONSUMER")] Consumer = 2,
      }

      /// <summary>
      /// Product (0) is the default; any other member is written as a varint under tag 96.
      /// </summary>
      public enum ContainerType {
        [pbr::OriginalName("PRODUCT")] Product = 0,
        [pbr::OriginalName("BUNDLE")] Bundle = 1,
        [pbr::OriginalName("SERVICE")] Service = 2,
        [pbr::OriginalName("PACKAGE")] Package = 3,
      }

      /// <summary>
      /// NotYetVerified (0) is what a License reports until a non-zero status is set or parsed.
      /// </summary>
      public enum OwnershipStatus {
        [pbr::OriginalName("NOT_YET_VERIFIED")] NotYetVerified = 0,
        [pbr::OriginalName("VERIFIED")] Verified = 1,
        [pbr::OriginalName("NOT_VERIFIABLE")] NotVerifiable = 2,
      }

      public sealed partial class Contact : pb::IMessage<Contact> {
        /// <summary>
        /// Contact has its own parser, which is how the Contact in License's license manager field
        /// is built when parsed as a nested message.
        /// </summary>
        private static readonly pb::MessageParser<Contact> _parser = new pb::MessageParser<Contact>(() => new Contact());
        private pb::UnknownFieldSet _unknownFields;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public static pb::MessageParser<Contact> Parser { get { return _parser; } }

        /// <summary>
        /// Contact is nested type 0 of License. Each nested message's index (Contact 0, Alert 1,
        /// Units 2, Model 3, Renewal 4, Referral 5, LicensedItem 6) must match its position in the
        /// License descriptor, or Descriptor would return another message's layout.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public static pbr::MessageDescriptor Descriptor {
          get { return global::Zalsarel.Licensing.License.Descriptor.NestedTypes[0]; }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        pbr::MessageDescriptor pb::IMessage.Descriptor {
          get { return Descriptor; }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public Contact() {
        }


        /// <summary>
        /// All three fields are immutable strings, so copying the references yields a fully
        /// independent Contact. Only the unknown fields need a separate clone.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public Contact(Contact other) : this() {
          id_ = other.id_;
          name_ = other.name_;
          mail_ = other.mail_;
          _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public Contact Clone() {
          return new Contact(this);
        }

        /// <summary>Field number for the "id" field.</summary>
        public const int IdFieldNumber = 1;
        private string id_ = "";
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public string Id {
          get { return id_; }
          set {
            // Rejects null through CheckNotNull; "" stands for absent. Name and Mail follow the
            // same rule.
            id_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
          }
        }

        /// <summary>Field number for the "name" field.</summary>
        public const int NameFieldNumber = 2;
        private string name_ = "";
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public string Name {
          get { return name_; }
          set {
            name_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
          }
        }

        /// <summary>Field number for the "mail" field.</summary>
        public const int MailFieldNumber = 3;
        private string mail_ = "";
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public string Mail {
          get { return mail_; }
          set {
            mail_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
          }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public override bool Equals(object other) {
          return Equals(other as Contact);
        }

        /// <summary>
        /// Equal only when all three strings match ordinally and the unknown fields match; a
        /// reference to itself returns true immediately.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public bool Equals(Contact other) {
          if (ReferenceEquals(other, null)) {
            return false;
          }
          if (ReferenceEquals(other, this)) {
            return true;
          }
          if (Id != other.Id) return false;
          if (Name != other.Name) return false;
          if (Mail != other.Mail) return false;
          return Equals(_unknownFields, other._unknownFields);
        }

        /// <summary>
        /// Starts at 1 and XORs in only non-empty strings, so an all-empty Contact hashes to 1 when
        /// it has no unknown fields.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public override int GetHashCode() {
          int hash = 1;
          if (Id.Length != 0) hash ^= Id.GetHashCode();
          if (Name.Length != 0) hash ^= Name.GetHashCode();
          if (Mail.Length != 0) hash ^= Mail.GetHashCode();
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
        /// Tags 10, 18 and 26 are fields 1 to 3 with the length-delimited wire type: (1 &lt;&lt; 3)
        /// | 2, (2 &lt;&lt; 3) | 2 and (3 &lt;&lt; 3) | 2.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public void WriteTo(pb::CodedOutputStream output) {
          if (Id.Length != 0) {
            output.WriteRawTag(10);
            output.WriteString(Id);
          }
          if (Name.Length != 0) {
            output.WriteRawTag(18);
            output.WriteString(Name);
          }
          if (Mail.Length != 0) {
            output.WriteRawTag(26);
            output.WriteString(Mail);
          }
          if (_unknownFields != null) {
            _unknownFields.WriteTo(output);
          }
        }

        /// <summary>
        /// Each non-empty string costs tag, length and UTF-8 bytes: a Name of "xy" adds 1 + 1 + 2 =
        /// 4.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public int CalculateSize() {
          int size = 0;
          if (Id.Length != 0) {
            size += 1 + pb::CodedOutputStream.ComputeStringSize(Id);
          }
          if (Name.Length != 0) {
            size += 1 + pb::CodedOutputStream.ComputeStringSize(Name);
          }
          if (Mail.Length != 0) {
            size += 1 + pb::CodedOutputStream.ComputeStringSize(Mail);
          }
          if (_unknownFields != null) {
            size += _unknownFields.CalculateSize();
          }
          return size;
        }

        /// <summary>
        /// Copies only non-empty strings, so merging a Contact whose Mail is "" keeps this
        /// Contact's Mail.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public void MergeFrom(Contact other) {
          if (other == null) {
            return;
          }
          if (other.Id.Length != 0) {
            Id = other.Id;
          }
          if (other.Name.Length != 0) {
            Name = other.Name;
          }
          if (other.Mail.Length != 0) {
            Mail = other.Mail;
          }
          _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
        }

        /// <summary>
        /// Same tag loop as License. A repeated field overwrites, and unrecognised tags go to
        /// _unknownFields.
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
                Name = input.ReadString();
                break;
              }
              case 26: {
                Mail = input.ReadString();
                break;
              }
            }
          }
        }

      }

      public sealed partial class Alert : pb::IMessage<Alert> {
        /// <summary>
        /// Alert is parsed both inside License (field 15) and inside LicensedItem (field 3), and
        /// both use this parser through their codecs.
        /// </summary>
        private static readonly pb::MessageParser<Alert> _parser = new pb::MessageParser<Alert>(() => new Alert());
        private pb::UnknownFieldSet _unknownFields;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public static pb::MessageParser<Alert> Parser { get { return _parser; } }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public static pbr::MessageDescriptor Descriptor {
          // Alert is nested type 1 of License.
          get { return global::Zalsarel.Licensing.License.Descriptor.NestedTypes[1]; }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        pbr::MessageDescriptor pb::IMessage.Descriptor {
          get { return Descriptor; }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public Alert() {
        }


        /// <summary>
        /// Type and Severity are enum values and are copied directly. KbLink gets its own cloned
        /// list, so edits to the copy's links stay in the copy.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public Alert(Alert other) : this() {
          type_ = other.type_;
          severity_ = other.severity_;
          kbLink_ = other.kbLink_.Clone();
          _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public Alert Clone() {
          return new Alert(this);
        }

        /// <summary>Field number for the "type" field.</summary>
        public const int TypeFieldNumber = 1;
        /// <summary>
        /// Quantity (0) is the default type and is never written.
        /// </summary>
        private global::Zalsarel.Licensing.License.Types.Alert.Types.Type type_ = 0;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public global::Zalsarel.Licensing.License.Types.Alert.Types.Type Type {
          get { return type_; }
          set {
            type_ = value;
          }
        }

        /// <summary>Field number for the "severity" field.</summary>
        public const int SeverityFieldNumber = 2;
        private global::Zalsarel.Licensing.License.Types.Alert.Types.Severity severity_ = 0;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public global::Zalsarel.Licensing.License.Types.Alert.Types.Severity Severity {
          get { return severity_; }
          set {
            severity_ = value;
          }
        }

        /// <summary>Field number for the "kb_link" field.</summary>
        public const int KbLinkFieldNumber = 3;
        /// <summary>
        /// Tag 26 is (3 &lt;&lt; 3) | 2. Strings are never packed, so each link is its own tag,
        /// length and text record, and an empty list writes nothing.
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
          return Equals(other as Alert);
        }

        /// <summary>
        /// Requires equal Type, Severity, the same links in the same order, and equal unknown
        /// fields.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public bool Equals(Alert other) {
          if (ReferenceEquals(other, null)) {
            return false;
          }
          if (ReferenceEquals(other, this)) {
            return true;
          }
          if (Type != other.Type) return false;
          if (Severity != other.Severity) return false;
          if(!kbLink_.Equals(other.kbLink_)) return false;
          return Equals(_unknownFields, other._unknownFields);
        }

        /// <summary>
        /// The link list is always mixed in, even when empty, while the enums count only when
        /// non-zero.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public override int GetHashCode() {
          int hash = 1;
          if (Type != 0) hash ^= Type.GetHashCode();
          if (Severity != 0) hash ^= Severity.GetHashCode();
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

        /// <summary>
        /// Tags 8 and 16 are fields 1 and 2 as varints. Quantity and Normal, both 0, are not
        /// written.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public void WriteTo(pb::CodedOutputStream output) {
          if (Type != 0) {
            output.WriteRawTag(8);
            output.WriteEnum((int) Type);
          }
          if (Severity != 0) {
            output.WriteRawTag(16);
            output.WriteEnum((int) Severity);
          }
          kbLink_.WriteTo(output, _repeated_kbLink_codec);
          if (_unknownFields != null) {
            _unknownFields.WriteTo(output);
          }
        }

        /// <summary>
        /// Each non-default enum adds 1 tag byte plus its varint, and the links add whatever the
        /// codec counts for them.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public int CalculateSize() {
          int size = 0;
          if (Type != 0) {
            size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) Type);
          }
          if (Severity != 0) {
            size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) Severity);
          }
          size += kbLink_.CalculateSize(_repeated_kbLink_codec);
          if (_unknownFields != null) {
            size += _unknownFields.CalculateSize();
          }
          return size;
        }

        /// <summary>
        /// A Quantity type or Normal severity in other cannot overwrite a non-default value here,
        /// since both are 0. Links from other are appended after this Alert's links.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public void MergeFrom(Alert other) {
          if (other == null) {
            return;
          }
          if (other.Type != 0) {
            Type = other.Type;
          }
          if (other.Severity != 0) {
            Severity = other.Severity;
          }
          kbLink_.Add(other.kbLink_);
          _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
        }

        /// <summary>
        /// Enum values are stored straight into the backing fields with no range check, so unnamed
        /// numbers survive a round trip.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public void MergeFrom(pb::CodedInputStream input) {
          uint tag;
          while ((tag = input.ReadTag()) != 0) {
            switch(tag) {
              default:
                _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
                break;
              case 8: {
                type_ = (global::Zalsarel.Licensing.License.Types.Alert.Types.Type) input.ReadEnum();
                break;
              }
              case 16: {
                severity_ = (global::Zalsarel.Licensing.License.Types.Alert.Types.Severity) input.ReadEnum();
                break;
              }
              case 26: {
                kbLink_.AddEntriesFrom(input, _repeated_kbLink_codec);
                break;
              }
            }
          }
        }

        #region Nested types
        /// <summary>Container for nested types declared in the Alert message type.</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public static partial class Types {
          /// <summary>
          /// Quantity is 0, so an Alert whose type was never set reads as Quantity.
          /// </summary>
          public enum Type {
            [pbr::OriginalName("QUANTITY")] Quantity = 0,
            [pbr::OriginalName("EXPIRATION")] Expiration = 1,
          }

          /// <summary>
          /// Normal is 0 and is the default severity; Warning and Error are written as 1 and 2.
          /// </summary>
          public enum Severity {
            [pbr::OriginalName("NORMAL")] Normal = 0,
            [pbr::OriginalName("WARNING")] Warning = 1,
            [pbr::OriginalName("ERROR")] Error = 2,
          }

        }
        #endregion

      }

      public sealed partial class Units : pb::IMessage<Units> {
        /// <summary>
        /// Units is only reached through LicensedItem.Units, where it is parsed with this parser as
        /// a nested message.
        /// </summary>
        private static readonly pb::MessageParser<Units> _parser = new pb::MessageParser<Units>(() => new Units());
        private pb::UnknownFieldSet _unknownFields;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public static pb::MessageParser<Units> Parser { get { return _parser; } }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public static pbr::MessageDescriptor Descriptor {
          // Units is nested type 2 of License.
          get { return global::Zalsarel.Licensing.License.Descriptor.NestedTypes[2]; }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        pbr::MessageDescriptor pb::IMessage.Descriptor {
          get { return Descriptor; }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public Units() {
        }


        /// <summary>
        /// Four value-typed counts are copied directly, so the copy is independent of the source.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public Units(Units other) : this() {
          total_ = other.total_;
          consumed_ = other.consumed_;
          offline_ = other.offline_;
          free_ = other.free_;
          _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public Units Clone() {
          return new Units(this);
        }

        /// <summary>Field number for the "total" field.</summary>
        public const int TotalFieldNumber = 1;
        /// <summary>
        /// The four counts are independent uint fields. Nothing in this class ties them together,
        /// so any combination is accepted, such as Consumed larger than Total.
        /// </summary>
        private uint total_;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public uint Total {
          get { return total_; }
          set {
            total_ = value;
          }
        }

        /// <summary>Field number for the "consumed" field.</summary>
        public const int ConsumedFieldNumber = 2;
        private uint consumed_;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public uint Consumed {
          get { return consumed_; }
          set {
            consumed_ = value;
          }
        }

        /// <summary>Field number for the "offline" field.</summary>
        public const int OfflineFieldNumber = 3;
        private uint offline_;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public uint Offline {
          get { return offline_; }
          set {
            offline_ = value;
          }
        }

        /// <summary>Field number for the "free" field.</summary>
        public const int FreeFieldNumber = 4;
        private uint free_;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public uint Free {
          get { return free_; }
          set {
            free_ = value;
          }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public override bool Equals(object other) {
          return Equals(other as Units);
        }

        /// <summary>
        /// Equal only when all four counts and the unknown fields match.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public bool Equals(Units other) {
          if (ReferenceEquals(other, null)) {
            return false;
          }
          if (ReferenceEquals(other, this)) {
            return true;
          }
          if (Total != other.Total) return false;
          if (Consumed != other.Consumed) return false;
          if (Offline != other.Offline) return false;
          if (Free != other.Free) return false;
          return Equals(_unknownFields, other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public override int GetHashCode() {
          int hash = 1;
          if (Total != 0) hash ^= Total.GetHashCode();
          if (Consumed != 0) hash ^= Consumed.GetHashCode();
          if (Offline != 0) hash ^= Offline.GetHashCode();
          if (Free != 0) hash ^= Free.GetHashCode();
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
        /// Tags 8, 16, 24 and 32 are fields 1 to 4 shifted left by 3 with wire type 0 (varint).
        /// Zero counts are skipped.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public void WriteTo(pb::CodedOutputStream output) {
          if (Total != 0) {
            output.WriteRawTag(8);
            output.WriteUInt32(Total);
          }
          if (Consumed != 0) {
            output.WriteRawTag(16);
            output.WriteUInt32(Consumed);
          }
          if (Offline != 0) {
            output.WriteRawTag(24);
            output.WriteUInt32(Offline);
          }
          if (Free != 0) {
            output.WriteRawTag(32);
            output.WriteUInt32(Free);
          }
          if (_unknownFields != null) {
            _unknownFields.WriteTo(output);
          }
        }

        /// <summary>
        /// A Total of 150 needs the 2-byte varint 0x96 0x01, so it adds 1 + 2 = 3. Counts below 128
        /// add 2 bytes each.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public int CalculateSize() {
          int size = 0;
          if (Total != 0) {
            size += 1 + pb::CodedOutputStream.ComputeUInt32Size(Total);
          }
          if (Consumed != 0) {
            size += 1 + pb::CodedOutputStream.ComputeUInt32Size(Consumed);
          }
          if (Offline != 0) {
            size += 1 + pb::CodedOutputStream.ComputeUInt32Size(Offline);
          }
          if (Free != 0) {
            size += 1 + pb::CodedOutputStream.ComputeUInt32Size(Free);
          }
          if (_unknownFields != null) {
            size += _unknownFields.CalculateSize();
          }
          return size;
        }

        /// <summary>
        /// A zero count in other cannot clear a count here: with this.Consumed 7 and other.Consumed
        /// 0, the merge leaves 7.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public void MergeFrom(Units other) {
          if (other == null) {
            return;
          }
          if (other.Total != 0) {
            Total = other.Total;
          }
          if (other.Consumed != 0) {
            Consumed = other.Consumed;
          }
          if (other.Offline != 0) {
            Offline = other.Offline;
          }
          if (other.Free != 0) {
            Free = other.Free;
          }
          _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
        }

        /// <summary>
        /// Reads each count as a varint uint. A later occurrence of the same field overwrites the
        /// earlier one.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public void MergeFrom(pb::CodedInputStream input) {
          uint tag;
          while ((tag = input.ReadTag()) != 0) {
            switch(tag) {
              default:
                _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
                break;
              case 8: {
                Total = input.ReadUInt32();
                break;
              }
              case 16: {
                Consumed = input.ReadUInt32();
                break;
              }
              case 24: {
                Offline = input.ReadUInt32();
                break;
              }
              case 32: {
                Free = input.ReadUInt32();
                break;
              }
            }
          }
        }

      }

      public sealed partial class Model : pb::IMessage<Model> {
        private static readonly pb::MessageParser<Model> _parser = new pb::MessageParser<Model>(() => new Model());
        private pb::UnknownFieldSet _unknownFields;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public static pb::MessageParser<Model> Parser { get { return _parser; } }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public static pbr::MessageDescriptor Descriptor {
          // Model is nested type 3 of License.
          get { return global::Zalsarel.Licensing.License.Descriptor.NestedTypes[3]; }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        pbr::MessageDescriptor pb::IMessage.Descriptor {
          get { return Descriptor; }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public Model() {
        }


        /// <summary>
        /// Both fields are enum values, so a direct copy plus cloned unknown fields makes an
        /// independent Model.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public Model(Model other) : this() {
          type_ = other.type_;
          state_ = other.state_;
          _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public Model Clone() {
          return new Model(this);
        }

        /// <summary>Field number for the "type" field.</summary>
        public const int TypeFieldNumber = 1;
        /// <summary>
        /// Traditional (0) is the default model type; State likewise defaults to Inactive (0).
        /// </summary>
        private global::Zalsarel.Licensing.License.Types.Model.Types.Type type_ = 0;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public global::Zalsarel.Licensing.License.Types.Model.Types.Type Type {
          get { return type_; }
          set {
            type_ = value;
          }
        }

        /// <summary>Field number for the "state" field.</summary>
        public const int StateFieldNumber = 2;
        private global::Zalsarel.Licensing.License.Types.Model.Types.State state_ = 0;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public global::Zalsarel.Licensing.License.Types.Model.Types.State State {
          get { return state_; }
          set {
            state_ = value;
          }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public override bool Equals(object other) {
          return Equals(other as Model);
        }

        /// <summary>
        /// Equal only when Type, State and the unknown fields all match.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public bool Equals(Model other) {
          if (ReferenceEquals(other, null)) {
            return false;
          }
          if (ReferenceEquals(other, this)) {
            return true;
          }
          if (Type != other.Type) return false;
          if (State != other.State) return false;
          return Equals(_unknownFields, other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public override int GetHashCode() {
          int hash = 1;
          if (Type != 0) hash ^= Type.GetHashCode();
          if (State != 0) hash ^= State.GetHashCode();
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
        /// A Model with Traditional and Inactive writes none of its own bytes, yet License still
        /// writes tag 66 with length 0 for it because presence depends on the reference being
        /// non-null.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public void WriteTo(pb::CodedOutputStream output) {
          if (Type != 0) {
            output.WriteRawTag(8);
            output.WriteEnum((int) Type);
          }
          if (State != 0) {
            output.WriteRawTag(16);
            output.WriteEnum((int) State);
          }
          if (_unknownFields != null) {
            _unknownFields.WriteTo(output);
          }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public int CalculateSize() {
          int size = 0;
          if (Type != 0) {
            size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) Type);
          }
          if (State != 0) {
            size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) State);
          }
          if (_unknownFields != null) {
            size += _unknownFields.CalculateSize();
          }
          return size;
        }

        /// <summary>
        /// Traditional and Inactive in other are 0 and are therefore never copied, so a merge
        /// cannot move a Model back to Inactive.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public void MergeFrom(Model other) {
          if (other == null) {
            return;
          }
          if (other.Type != 0) {
            Type = other.Type;
          }
          if (other.State != 0) {
            State = other.State;
          }
          _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
        }

        /// <summary>
        /// Values are cast from the int read and stored directly, so a State number beyond Canceled
        /// (7) is kept as is.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public void MergeFrom(pb::CodedInputStream input) {
          uint tag;
          while ((tag = input.ReadTag()) != 0) {
            switch(tag) {
              default:
                _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
                break;
              case 8: {
                type_ = (global::Zalsarel.Licensing.License.Types.Model.Types.Type) input.ReadEnum();
                break;
              }
              case 16: {
                state_ = (global::Zalsarel.Licensing.License.Types.Model.Types.State) input.ReadEnum();
                break;
              }
            }
          }
        }

        #region Nested types
        /// <summary>Container for nested types declared in the Model message type.</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public static partial class Types {
          /// <summary>
          /// Inactive is 0, so every newly built or parsed Model starts Inactive until a non-zero
          /// state arrives.
          /// </summary>
          public enum State {
            [pbr::OriginalName("INACTIVE")] Inactive = 0,
            [pbr::OriginalName("FREE_OR_TRIAL")] FreeOrTrial = 1,
            [pbr::OriginalName("PRODUCTIVE")] Productive = 2,
            [pbr::OriginalName("EXTENDED")] Extended = 3,
            [pbr::OriginalName("EXPIRED")] Expired = 4,
            [pbr::OriginalName("SUSPENDED")] Suspended = 5,
            [pbr::OriginalName("UNSUBSCRIBED")] Unsubscribed = 6,
            [pbr::OriginalName("CANCELED")] Canceled = 7,
          }

          /// <summary>
          /// Traditional is 0 and is the default type; Msp here is a separate enum member from
          /// CustomerType.Msp.
          /// </summary>
          public enum Type {
            [pbr::OriginalName("TRADITIONAL")] Traditional = 0,
            [pbr::OriginalName("FREEMIUM")] Freemium = 1,
            [pbr::OriginalName("SUBSCRIPTION")] Subscription = 2,
            [pbr::OriginalName("MSP")] Msp = 3,
          }

        }
        #endregion

      }

      public sealed partial class Renewal : pb::IMessage<Renewal> {
        private static readonly pb::MessageParser<Renewal> _parser = new pb::MessageParser<Renewal>(() => new Renewal());
        private pb::UnknownFieldSet _unknownFields;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public static pb::MessageParser<Renewal> Parser { get { return _parser; } }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public static pbr::MessageDescriptor Descriptor {
          // Renewal is nested type 4 of License.
          get { return global::Zalsarel.Licensing.License.Descriptor.NestedTypes[4]; }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        pbr::MessageDescriptor pb::IMessage.Descriptor {
          get { return Descriptor; }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public Renewal() {
        }


        /// <summary>
        /// Type is an enum value and Period a uint, so copying both and cloning unknown fields
        /// gives an independent Renewal.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public Renewal(Renewal other) : this() {
          type_ = other.type_;
          period_ = other.period_;
          _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public Renewal Clone() {
          return new Renewal(this);
        }

        /// <summary>Field number for the "type" field.</summary>
        public const int TypeFieldNumber = 1;
        private global::Zalsarel.Licensing.License.Types.Renewal.Types.Type type_ = 0;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public global::Zalsarel.Licensing.License.Types.Renewal.Types.Type Type {
          get { return type_; }
          set {
            type_ = value;
          }
        }

        /// <summary>Field number for the "period" field.</summary>
        public const int PeriodFieldNumber = 2;
        /// <summary>
        /// A Period of 0 is the default and is neither written nor merged; any non-zero uint is
        /// stored as given.
        /// </summary>
        private uint period_;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public uint Period {
          get { return period_; }
          set {
            period_ = value;
          }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public override bool Equals(object other) {
          return Equals(other as Renewal);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public bool Equals(Renewal other) {
          if (ReferenceEquals(other, null)) {
            return false;
          }
          if (ReferenceEquals(other, this)) {
            return true;
          }
          if (Type != other.Type) return false;
          if (Period != other.Period) return false;
          return Equals(_unknownFields, other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public override int GetHashCode() {
          int hash = 1;
          if (Type != 0) hash ^= Type.GetHashCode();
          if (Period != 0) hash ^= Period.GetHashCode();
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
        /// Tag 8 carries Type and tag 16 carries Period, both as varints. NotPossible (0) and a
        /// zero Period produce no bytes.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public void WriteTo(pb::CodedOutputStream output) {
          if (Type != 0) {
            output.WriteRawTag(8);
            output.WriteEnum((int) Type);
          }
          if (Period != 0) {
            output.WriteRawTag(16);
            output.WriteUInt32(Period);
          }
          if (_unknownFields != null) {
            _unknownFields.WriteTo(output);
          }
        }

        /// <summary>
        /// A Manual renewal with Period 12 totals (1 + 1) + (1 + 1) = 4 bytes.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public int CalculateSize() {
          int size = 0;
          if (Type != 0) {
            size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) Type);
          }
          if (Period != 0) {
            size += 1 + pb::CodedOutputStream.ComputeUInt32Size(Period);
          }
          if (_unknownFields != null) {
            size += _unknownFields.CalculateSize();
          }
          return size;
        }

        /// <summary>
        /// Only a non-zero Type or Period in other replaces the value here, so merging cannot reset
        /// Type to NotPossible.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public void MergeFrom(Renewal other) {
          if (other == null) {
            return;
          }
          if (other.Type != 0) {
            Type = other.Type;
          }
          if (other.Period != 0) {
            Period = other.Period;
          }
          _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
        }

        /// <summary>
        /// Type goes straight into its backing field while Period goes through its setter. Both
        /// setters only assign, so the effect is the same.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public void MergeFrom(pb::CodedInputStream input) {
          uint tag;
          while ((tag = input.ReadTag()) != 0) {
            switch(tag) {
              default:
                _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
                break;
              case 8: {
                type_ = (global::Zalsarel.Licensing.License.Types.Renewal.Types.Type) input.ReadEnum();
                break;
              }
              case 16: {
                Period = input.ReadUInt32();
                break;
              }
            }
          }
        }

        #region Nested types
        /// <summary>Container for nested types declared in the Renewal message type.</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public static partial class Types {
          /// <summary>
          /// NotPossible is 0 and therefore the default for any Renewal that was never set.
          /// </summary>
          public enum Type {
            [pbr::OriginalName("NOT_POSSIBLE")] NotPossible = 0,
            [pbr::OriginalName("MANUAL")] Manual = 1,
            [pbr::OriginalName("AUTOMATIC")] Automatic = 2,
          }

        }
        #endregion

      }

      public sealed partial class Referral : pb::IMessage<Referral> {
        private static readonly pb::MessageParser<Referral> _parser = new pb::MessageParser<Referral>(() => new Referral());
        private pb::UnknownFieldSet _unknownFields;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public static pb::MessageParser<Referral> Parser { get { return _parser; } }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public static pbr::MessageDescriptor Descriptor {
          // Referral is nested type 5 of License.
          get { return global::Zalsarel.Licensing.License.Descriptor.NestedTypes[5]; }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        pbr::MessageDescriptor pb::IMessage.Descriptor {
          get { return Descriptor; }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public Referral() {
        }


        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public Referral(Referral other) : this() {
          code_ = other.code_;
          unitsUsed_ = other.unitsUsed_;
          _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public Referral Clone() {
          return new Referral(this);
        }

        /// <summary>Field number for the "code" field.</summary>
        public const int CodeFieldNumber = 1;
        /// <summary>
        /// Never null; "" means no code and is neither written nor merged.
        /// </summary>
        private string code_ = "";
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public string Code {
          get { return code_; }
          set {
            code_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
          }
        }

        /// <summary>Field number for the "units_used" field.</summary>
        public const int UnitsUsedFieldNumber = 2;
        private uint unitsUsed_;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public uint UnitsUsed {
          get { return unitsUsed_; }
          set {
            unitsUsed_ = value;
          }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public override bool Equals(object other) {
          return Equals(other as Referral);
        }

        /// <summary>
        /// Equal only when Code matches ordinally, UnitsUsed matches, and the unknown fields match.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public bool Equals(Referral other) {
          if (ReferenceEquals(other, null)) {
            return false;
          }
          if (ReferenceEquals(other, this)) {
            return true;
          }
          if (Code != other.Code) return false;
          if (UnitsUsed != other.UnitsUsed) return false;
          return Equals(_unknownFields, other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public override int GetHashCode() {
          int hash = 1;
          if (Code.Length != 0) hash ^= Code.GetHashCode();
          if (UnitsUsed != 0) hash ^= UnitsUsed.GetHashCode();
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
        /// Tag 10 is field 1 length-delimited and tag 16 is field 2 as a varint.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public void WriteTo(pb::CodedOutputStream output) {
          if (Code.Length != 0) {
            output.WriteRawTag(10);
            output.WriteString(Code);
          }
          if (UnitsUsed != 0) {
            output.WriteRawTag(16);
            output.WriteUInt32(UnitsUsed);
          }
          if (_unknownFields != null) {
            _unknownFields.WriteTo(output);
          }
        }

        /// <summary>
        /// A Code of "abc" with UnitsUsed 2 adds (1 + 1 + 3) + (1 + 1) = 7 bytes.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public int CalculateSize() {
          int size = 0;
          if (Code.Length != 0) {
            size += 1 + pb::CodedOutputStream.ComputeStringSize(Code);
          }
          if (UnitsUsed != 0) {
            size += 1 + pb::CodedOutputStream.ComputeUInt32Size(UnitsUsed);
          }
          if (_unknownFields != null) {
            size += _unknownFields.CalculateSize();
          }
          return size;
        }

        /// <summary>
        /// An empty Code or zero UnitsUsed in other leaves this Referral's values in place.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public void MergeFrom(Referral other) {
          if (other == null) {
            return;
          }
          if (other.Code.Length != 0) {
            Code = other.Code;
          }
          if (other.UnitsUsed != 0) {
            UnitsUsed = other.UnitsUsed;
          }
          _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
        }

        /// <summary>
        /// Code goes through its setter, which cannot receive null here because ReadString returns
        /// a string.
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
                Code = input.ReadString();
                break;
              }
              case 16: {
                UnitsUsed = input.ReadUInt32();
                break;
              }
            }
          }
        }

      }

      public sealed partial class LicensedItem : pb::IMessage<LicensedItem> {
        private static readonly pb::MessageParser<LicensedItem> _parser = new pb::MessageParser<LicensedItem>(() => new LicensedItem());
        private pb::UnknownFieldSet _unknownFields;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public static pb::MessageParser<LicensedItem> Parser { get { return _parser; } }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public static pbr::MessageDescriptor Descriptor {
          // LicensedItem is nested type 6 of License, the last of the nested messages.
          get { return global::Zalsarel.Licensing.License.Descriptor.NestedTypes[6]; }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        pbr::MessageDescriptor pb::IMessage.Descriptor {
          get { return Descriptor; }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public LicensedItem() {
        }


        /// <summary>
        /// Product and Units are cloned when present and stay null otherwise, and the alert list
        /// gets its own clone, so the copy's item can be edited without touching the source item.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public LicensedItem(LicensedItem other) : this() {
          product_ = other.product_ != null ? other.product_.Clone() : null;
          units_ = other.units_ != null ? other.units_.Clone() : null;
          alert_ = other.alert_.Clone();
          _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public LicensedItem Clone() {
          return new LicensedItem(this);
        }

        /// <summary>Field number for the "product" field.</summary>
        public const int ProductFieldNumber = 1;
        /// <summary>
        /// Null means no product is attached. Presence, not content, decides whether tag 10 is
        /// written.
        /// </summary>
        private global::Zalsarel.Product product_;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public global::Zalsarel.Product Product {
          get { return product_; }
          set {
            product_ = value;
          }
        }

        /// <summary>Field number for the "units" field.</summary>
        public const int UnitsFieldNumber = 2;
        private global::Zalsarel.Licensing.License.Types.Units units_;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public global::Zalsarel.Licensing.License.Types.Units Units {
          get { return units_; }
          set {
            units_ = value;
          }
        }

        /// <summary>Field number for the "alert" field.</summary>
        public const int AlertFieldNumber = 3;
        /// <summary>
        /// This reuses the Alert message under field 3, so its tag is (3 &lt;&lt; 3) | 2 = 26
        /// rather than 122 as in License. Each list has its own codec because the tags differ.
        /// </summary>
        private static readonly pb::FieldCodec<global::Zalsarel.Licensing.License.Types.Alert> _repeated_alert_codec
            = pb::FieldCodec.ForMessage(26, global::Zalsarel.Licensing.License.Types.Alert.Parser);
        private readonly pbc::RepeatedField<global::Zalsarel.Licensing.License.Types.Alert> alert_ = new pbc::RepeatedField<global::Zalsarel.Licensing.License.Types.Alert>();
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public pbc::RepeatedField<global::Zalsarel.Licensing.License.Types.Alert> Alert {
          get { return alert_; }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public override bool Equals(object other) {
          return Equals(other as LicensedItem);
        }

        /// <summary>
        /// Compares Product and Units with object.Equals, so both null counts as equal, then
        /// compares alerts in order, then unknown fields.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public bool Equals(LicensedItem other) {
          if (ReferenceEquals(other, null)) {
            return false;
          }
          if (ReferenceEquals(other, this)) {
            return true;
          }
          if (!object.Equals(Product, other.Product)) return false;
          if (!object.Equals(Units, other.Units)) return false;
          if(!alert_.Equals(other.alert_)) return false;
          return Equals(_unknownFields, other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public override int GetHashCode() {
          int hash = 1;
          if (product_ != null) hash ^= Product.GetHashCode();
          if (units_ != null) hash ^= Units.GetHashCode();
          hash ^= alert_.GetHashCode();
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
        /// Writes Product under tag 10, Units under tag 18, then each alert under tag 26, keeping
        /// ascending field order.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public void WriteTo(pb::CodedOutputStream output) {
          if (product_ != null) {
            output.WriteRawTag(10);
            output.WriteMessage(Product);
          }
          if (units_ != null) {
            output.WriteRawTag(18);
            output.WriteMessage(Units);
          }
          alert_.WriteTo(output, _repeated_alert_codec);
          if (_unknownFields != null) {
            _unknownFields.WriteTo(output);
          }
        }

        /// <summary>
        /// Each present submessage adds 1 tag byte plus a length prefix and its own size. An item
        /// holding only Units with Total 5 adds 1 + (1 + 2) = 4.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public int CalculateSize() {
          int size = 0;
          if (product_ != null) {
            size += 1 + pb::CodedOutputStream.ComputeMessageSize(Product);
          }
          if (units_ != null) {
            size += 1 + pb::CodedOutputStream.ComputeMessageSize(Units);
          }
          size += alert_.CalculateSize(_repeated_alert_codec);
          if (_unknownFields != null) {
            size += _unknownFields.CalculateSize();
          }
          return size;
        }

        /// <summary>
        /// Product and Units merge into fresh or existing instances of this item and are never
        /// shared with other. Alerts from other are appended after this item's own.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public void MergeFrom(LicensedItem other) {
          if (other == null) {
            return;
          }
          if (other.product_ != null) {
            if (product_ == null) {
              product_ = new global::Zalsarel.Product();
            }
            Product.MergeFrom(other.Product);
          }
          if (other.units_ != null) {
            if (units_ == null) {
              units_ = new global::Zalsarel.Licensing.License.Types.Units();
            }
            Units.MergeFrom(other.Units);
          }
          alert_.Add(other.alert_);
          _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
        }

        /// <summary>
        /// A repeated Product or Units occurrence merges into the existing instance, and each tag
        /// 26 appends one Alert.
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
                if (product_ == null) {
                  product_ = new global::Zalsarel.Product();
                }
                input.ReadMessage(product_);
                break;
              }
              case 18: {
                if (units_ == null) {
                  units_ = new global::Zalsarel.Licensing.License.Types.Units();
                }
                input.ReadMessage(units_);
                break;
              }
              case 26: {
                alert_.AddEntriesFrom(input, _repeated_alert_codec);
                break;
              }
            }
          }
        }

      }

    }
    #endregion

  }

  #endregion

}

#endregion Designer generated code
