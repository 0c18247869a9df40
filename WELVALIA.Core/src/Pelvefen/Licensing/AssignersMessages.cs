/*
 * Defines protobuf messages for the assigner calls: a response wrapping the assigner's licenses, a
 * create request and its one-of response, a registration attribute definition, and the key/value
 * attribute itself. Each class follows the same cycle. A static parser creates empty instances,
 * MergeFrom(CodedInputStream) fills them from wire tags, CalculateSize and WriteTo produce the
 * bytes, and Equals and GetHashCode compare the field values. Scalar fields follow proto3 presence
 * rules: zero, false and empty string count as absent, are never written, and cannot overwrite a
 * set value during a merge. Tags that are not recognised are kept in _unknownFields and written
 * back out, so data from a newer schema survives a round trip.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Pelvefen.Licensing {

  #region Messages
  public sealed partial class GetAssignerLicensesResponse : pb::IMessage<GetAssignerLicensesResponse> {
    /// <summary>
    /// The factory gives the parser a fresh empty instance for every parse, so parsed messages
    /// never share state with one another.
    /// </summary>
    private static readonly pb::MessageParser<GetAssignerLicensesResponse> _parser = new pb::MessageParser<GetAssignerLicensesResponse>(() => new GetAssignerLicensesResponse());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<GetAssignerLicensesResponse> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      // Picks this message by its position in the MessageTypes list of the schema file's
      // descriptor. Index 1 must match where the message is declared in that schema.
      get { return global::Pelvefen.Licensing.AssignersReflection.Descriptor.MessageTypes[1]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public GetAssignerLicensesResponse() {
    }


    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public GetAssignerLicensesResponse(GetAssignerLicensesResponse other) : this() {
      // The sub-message is deep-cloned, so editing the copy's Licenses never changes the original.
      // A null value stays null, which keeps the field absent.
      licenses_ = other.licenses_ != null ? other.licenses_.Clone() : null;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public GetAssignerLicensesResponse Clone() {
      return new GetAssignerLicensesResponse(this);
    }

    /// <summary>Field number for the "licenses" field.</summary>
    public const int LicensesFieldNumber = 1;
    /// <summary>
    /// Unlike the scalar fields elsewhere in this file, a message field has real presence. Null
    /// means the field was not sent, and an instance set to its default values is still written as
    /// an empty sub-message.
    /// </summary>
    private global::Zalsarel.Licensing.AssignerLicenses licenses_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::Zalsarel.Licensing.AssignerLicenses Licenses {
      get { return licenses_; }
      set {
        licenses_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      return Equals(other as GetAssignerLicensesResponse);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(GetAssignerLicensesResponse other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // object.Equals treats two nulls as equal and a null paired with a non-null value as
      // unequal, and otherwise compares the sub-messages by value.
      if (!object.Equals(Licenses, other.Licenses)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      // The hash starts at 1 and XORs in only the fields that are present, so equal messages
      // always produce equal hashes.
      int hash = 1;
      if (licenses_ != null) hash ^= Licenses.GetHashCode();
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
      if (licenses_ != null) {
        // Tag 10 is field 1 shifted left by 3 and combined with wire type 2 (length-delimited): 1
        // << 3 | 2 = 10.
        output.WriteRawTag(10);
        output.WriteMessage(Licenses);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      int size = 0;
      if (licenses_ != null) {
        // The size is one byte for the tag plus whatever ComputeMessageSize returns, which covers
        // the length prefix and the sub-message body.
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Licenses);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(GetAssignerLicensesResponse other) {
      if (other == null) {
        return;
      }
      if (other.licenses_ != null) {
        // The merge works field by field instead of replacing the object. An absent target is
        // created empty first, and then the source's set fields are merged into it.
        if (licenses_ == null) {
          licenses_ = new global::Zalsarel.Licensing.AssignerLicenses();
        }
        Licenses.MergeFrom(other.Licenses);
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      // ReadTag returns 0 at the end of the input, which ends the loop. A message made of zero
      // bytes therefore parses to an instance with every field at its default.
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            // Any tag not listed in this switch, such as a field added later or the right field
            // number with the wrong wire type, is stored whole in _unknownFields. WriteTo emits it
            // again afterwards.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 10: {
            // If field 1 appears twice on the wire, the second copy is read into the same object,
            // as protobuf merging requires. Fields that are set later override earlier ones, and
            // repeated fields are appended.
            if (licenses_ == null) {
              licenses_ = new global::Zalsarel.Licensing.AssignerLicenses();
            }
            input.ReadMessage(licenses_);
            break;
          }
        }
      }
    }

  }

  public sealed partial class CreateAssignerRequest : pb::IMessage<CreateAssignerRequest> {
    private static readonly pb::MessageParser<CreateAssignerRequest> _parser = new pb::MessageParser<CreateAssignerRequest>(() => new CreateAssignerRequest());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<CreateAssignerRequest> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      // Index 2 in the descriptor's MessageTypes list; it must match this message's position in
      // the schema.
      get { return global::Pelvefen.Licensing.AssignersReflection.Descriptor.MessageTypes[2]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public CreateAssignerRequest() {
    }


    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public CreateAssignerRequest(CreateAssignerRequest other) : this() {
      licenseKey_ = other.licenseKey_;
      // RepeatedField.Clone copies the list and clones each RegAttribute element, so the copy can
      // be changed freely. The strings and enums are immutable and are copied by reference or by
      // value.
      regAttribute_ = other.regAttribute_.Clone();
      region_ = other.region_;
      geoIpCode_ = other.geoIpCode_;
      country_ = other.country_;
      language_ = other.language_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public CreateAssignerRequest Clone() {
      return new CreateAssignerRequest(this);
    }

    /// <summary>Field number for the "license_key" field.</summary>
    public const int LicenseKeyFieldNumber = 1;
    /// <summary>
    /// String fields start as "" and never become null. Every setter passes the value through
    /// CheckNotNull, which throws ArgumentNullException on null, so later code can read Length
    /// without a null check.
    /// </summary>
    private string licenseKey_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string LicenseKey {
      get { return licenseKey_; }
      set {
        licenseKey_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "reg_attribute" field.</summary>
    public const int RegAttributeFieldNumber = 2;
    /// <summary>
    /// The codec writes each element under tag 18 (field 2 &lt;&lt; 3 | wire type 2) and parses
    /// elements with RegAttribute.Parser. WriteTo, CalculateSize and MergeFrom all rely on it.
    /// </summary>
    private static readonly pb::FieldCodec<global::Pelvefen.Licensing.RegAttribute> _repeated_regAttribute_codec
        = pb::FieldCodec.ForMessage(18, global::Pelvefen.Licensing.RegAttribute.Parser);
    /// <summary>
    /// The list is readonly and has no setter. Callers edit it in place with Add, Remove or Clear,
    /// so the instance handed out by RegAttribute is the one that gets serialized.
    /// </summary>
    private readonly pbc::RepeatedField<global::Pelvefen.Licensing.RegAttribute> regAttribute_ = new pbc::RepeatedField<global::Pelvefen.Licensing.RegAttribute>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public pbc::RepeatedField<global::Pelvefen.Licensing.RegAttribute> RegAttribute {
      get { return regAttribute_; }
    }

    /// <summary>Field number for the "region" field.</summary>
    public const int RegionFieldNumber = 4;
    /// <summary>
    /// Enums default to their 0 member. Field numbers go from 2 straight to 4, so no tag for field
    /// 3 is read or written by this class.
    /// </summary>
    private global::Zalsarel.Region region_ = 0;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::Zalsarel.Region Region {
      get { return region_; }
      set {
        region_ = value;
      }
    }

    /// <summary>Field number for the "geo_ip_code" field.</summary>
    public const int GeoIpCodeFieldNumber = 5;
    private string geoIpCode_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string GeoIpCode {
      get { return geoIpCode_; }
      set {
        geoIpCode_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "country" field.</summary>
    public const int CountryFieldNumber = 6;
    private global::Zalsarel.Country.Types.Name country_ = 0;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::Zalsarel.Country.Types.Name Country {
      get { return country_; }
      set {
        country_ = value;
      }
    }

    /// <summary>Field number for the "language" field.</summary>
    public const int LanguageFieldNumber = 7;
    private string language_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string Language {
      get { return language_; }
      set {
        language_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      return Equals(other as CreateAssignerRequest);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(CreateAssignerRequest other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (LicenseKey != other.LicenseKey) return false;
      // RepeatedField.Equals compares the two lists element by element and in order. The same
      // attributes in a different order make the two requests unequal.
      if(!regAttribute_.Equals(other.regAttribute_)) return false;
      if (Region != other.Region) return false;
      if (GeoIpCode != other.GeoIpCode) return false;
      if (Country != other.Country) return false;
      if (Language != other.Language) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      int hash = 1;
      // Empty strings and zero enums are skipped, just as WriteTo skips them. A default field
      // therefore adds nothing to the hash, which matches Equals treating it as equal to an unset
      // field.
      if (LicenseKey.Length != 0) hash ^= LicenseKey.GetHashCode();
      hash ^= regAttribute_.GetHashCode();
      if (Region != 0) hash ^= Region.GetHashCode();
      if (GeoIpCode.Length != 0) hash ^= GeoIpCode.GetHashCode();
      if (Country != 0) hash ^= Country.GetHashCode();
      if (Language.Length != 0) hash ^= Language.GetHashCode();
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
      // Under proto3 rules, default values are left out. A request with every field empty
      // serializes to zero bytes, and parsing that gives the same defaults back.
      if (LicenseKey.Length != 0) {
        output.WriteRawTag(10);
        output.WriteString(LicenseKey);
      }
      // Writes one tag-18 entry, each with its own length prefix, for every element in list order.
      // An empty list writes nothing.
      regAttribute_.WriteTo(output, _repeated_regAttribute_codec);
      if (Region != 0) {
        // Tag 32 is field 4 with wire type 0 (varint): 4 << 3 | 0 = 32. The enum is written as its
        // int value.
        output.WriteRawTag(32);
        output.WriteEnum((int) Region);
      }
      if (GeoIpCode.Length != 0) {
        // Tag 42 = 5 << 3 | 2 for the length-delimited geo_ip_code string. Tag 48 below = 6 << 3 |
        // 0 for the country enum, and tag 58 = 7 << 3 | 2 for the language string.
        output.WriteRawTag(42);
        output.WriteString(GeoIpCode);
      }
      if (Country != 0) {
        output.WriteRawTag(48);
        output.WriteEnum((int) Country);
      }
      if (Language.Length != 0) {
        output.WriteRawTag(58);
        output.WriteString(Language);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      int size = 0;
      // Each term must mirror a write in WriteTo, because callers size buffers from this result.
      // Example: a LicenseKey of "abc" costs 1 tag byte + 1 length byte + 3 bytes = 5.
      if (LicenseKey.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(LicenseKey);
      }
      size += regAttribute_.CalculateSize(_repeated_regAttribute_codec);
      if (Region != 0) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) Region);
      }
      if (GeoIpCode.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(GeoIpCode);
      }
      if (Country != 0) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) Country);
      }
      if (Language.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Language);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(CreateAssignerRequest other) {
      if (other == null) {
        return;
      }
      // Only non-default values from other are copied over. If other has LicenseKey "", this
      // request keeps its own key, so a merge can never reset a field to empty.
      if (other.LicenseKey.Length != 0) {
        LicenseKey = other.LicenseKey;
      }
      // Attributes are appended, not replaced. Merging the same source twice therefore duplicates
      // its entries in the list.
      regAttribute_.Add(other.regAttribute_);
      if (other.Region != 0) {
        Region = other.Region;
      }
      if (other.GeoIpCode.Length != 0) {
        GeoIpCode = other.GeoIpCode;
      }
      if (other.Country != 0) {
        Country = other.Country;
      }
      if (other.Language.Length != 0) {
        Language = other.Language;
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
            LicenseKey = input.ReadString();
            break;
          }
          case 18: {
            // Each occurrence of tag 18 adds one parsed RegAttribute. Entries spread across the
            // input end up in the order they appeared.
            regAttribute_.AddEntriesFrom(input, _repeated_regAttribute_codec);
            break;
          }
          case 32: {
            // The raw int is cast straight to the enum. A number with no named member is kept as
            // that numeric value and written back unchanged.
            region_ = (global::Zalsarel.Region) input.ReadEnum();
            break;
          }
          case 42: {
            GeoIpCode = input.ReadString();
            break;
          }
          case 48: {
            country_ = (global::Zalsarel.Country.Types.Name) input.ReadEnum();
            break;
          }
          case 58: {
            Language = input.ReadString();
            break;
          }
        }
      }
    }

  }

  public sealed partial class CreateAssignerResponse : pb::IMessage<CreateAssignerResponse> {
    private static readonly pb::MessageParser<CreateAssignerResponse> _parser = new pb::MessageParser<CreateAssignerResponse>(() => new CreateAssignerResponse());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<CreateAssignerResponse> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      // Index 3 in the descriptor's MessageTypes list; it must match this message's position in
      // the schema.
      get { return global::Pelvefen.Licensing.AssignersReflection.Descriptor.MessageTypes[3]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public CreateAssignerResponse() {
    }


    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public CreateAssignerResponse(CreateAssignerResponse other) : this() {
      // Only the active case is copied. The string is shared as it stands, while a
      // CreateRequirement is deep-cloned. A None source leaves the copy with no case set.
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
    public CreateAssignerResponse Clone() {
      return new CreateAssignerResponse(this);
    }

    /// <summary>Field number for the "assigner_id" field.</summary>
    public const int AssignerIdFieldNumber = 1;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string AssignerId {
      // Reading the inactive member gives its default rather than throwing: "" here, and null for
      // CreateRequirement.
      get { return responseCase_ == ResponseOneofCase.AssignerId ? (string) response_ : ""; }
      set {
        // Setting AssignerId replaces whatever response_ held, including a CreateRequirement,
        // because both members share one storage slot.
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
        // Assigning null clears the one-of back to None instead of storing a null requirement.
        response_ = value;
        responseCase_ = value == null ? ResponseOneofCase.None : ResponseOneofCase.CreateRequirement;
      }
    }

    /// <summary>
    /// response_ holds either the string or the CreateAssignerRequirement, and responseCase_
    /// records which one. Every write sets both together so they never disagree.
    /// </summary>
    private object response_;
    /// <summary>Enum of possible cases for the "response" oneof.</summary>
    public enum ResponseOneofCase {
      None = 0,
      AssignerId = 1,
      CreateRequirement = 2,
    }
    private ResponseOneofCase responseCase_ = ResponseOneofCase.None;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public ResponseOneofCase ResponseCase {
      get { return responseCase_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void ClearResponse() {
      // Resets both the case and the stored object. Afterwards both getters return their defaults.
      responseCase_ = ResponseOneofCase.None;
      response_ = null;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      return Equals(other as CreateAssignerResponse);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(CreateAssignerResponse other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // The case must be compared as well as the two getters. Example: one message with AssignerId
      // set to "" and one with nothing set both read AssignerId as "" and CreateRequirement as
      // null; only the case, AssignerId against None, tells them apart.
      if (AssignerId != other.AssignerId) return false;
      if (!object.Equals(CreateRequirement, other.CreateRequirement)) return false;
      if (ResponseCase != other.ResponseCase) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      int hash = 1;
      if (responseCase_ == ResponseOneofCase.AssignerId) hash ^= AssignerId.GetHashCode();
      if (responseCase_ == ResponseOneofCase.CreateRequirement) hash ^= CreateRequirement.GetHashCode();
      // XORing in the case number keeps the hash consistent with Equals for that same example,
      // because an empty AssignerId and an unset response hash differently.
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
      // A one-of member is written whenever its case is active, even when the value is an empty
      // string. Its presence is carried by the case, not by the value.
      if (responseCase_ == ResponseOneofCase.AssignerId) {
        output.WriteRawTag(10);
        output.WriteString(AssignerId);
      }
      if (responseCase_ == ResponseOneofCase.CreateRequirement) {
        output.WriteRawTag(18);
        output.WriteMessage(CreateRequirement);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      int size = 0;
      if (responseCase_ == ResponseOneofCase.AssignerId) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(AssignerId);
      }
      if (responseCase_ == ResponseOneofCase.CreateRequirement) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(CreateRequirement);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(CreateAssignerResponse other) {
      if (other == null) {
        return;
      }
      switch (other.ResponseCase) {
        case ResponseOneofCase.AssignerId:
          AssignerId = other.AssignerId;
          break;
        case ResponseOneofCase.CreateRequirement:
          // If this message currently holds an AssignerId, the CreateRequirement getter returns
          // null, so a new requirement is created. Its setter then switches the case and drops the
          // string.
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
            // Inside a one-of, the last member read wins. A tag 10 after a tag 18 replaces the
            // requirement with the string.
            AssignerId = input.ReadString();
            break;
          }
          case 18: {
            // A requirement that is already active is copied into subBuilder before reading, so
            // repeated occurrences of field 2 merge. If the active case was AssignerId, the string
            // is discarded when the setter stores subBuilder.
            global::Pelvefen.Licensing.CreateAssignerRequirement subBuilder = new global::Pelvefen.Licensing.CreateAssignerRequirement();
            if (responseCase_ == ResponseOneofCase.CreateRequirement) {
              subBuilder.MergeFrom(CreateRequirement);
            }
            input.ReadMessage(subBuilder);
            CreateRequirement = subBuilder;
            break;
          }
        }
      }
    }

  }

  public sealed partial class RegAttrDefinition : pb::IMessage<RegAttrDefinition> {
    private static readonly pb::MessageParser<RegAttrDefinition> _parser = new pb::MessageParser<RegAttrDefinition>(() => new RegAttrDefinition());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<RegAttrDefinition> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      // Index 7 in the descriptor's MessageTypes list; it must match this message's position in
      // the schema.
      get { return global::Pelvefen.Licensing.AssignersReflection.Descriptor.MessageTypes[7]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public RegAttrDefinition() {
    }


    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public RegAttrDefinition(RegAttrDefinition other) : this() {
      key_ = other.key_;
      required_ = other.required_;
      default_ = other.default_;
      regex_ = other.regex_;
      confirmed_ = other.confirmed_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public RegAttrDefinition Clone() {
      return new RegAttrDefinition(this);
    }

    /// <summary>Field number for the "key" field.</summary>
    public const int KeyFieldNumber = 1;
    /// <summary>
    /// The definition is keyed by the same enum that RegAttribute uses, so a definition and an
    /// attribute value can be matched through Key.
    /// </summary>
    private global::Pelvefen.Licensing.RegAttribute.Types.Key key_ = 0;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::Pelvefen.Licensing.RegAttribute.Types.Key Key {
      get { return key_; }
      set {
        key_ = value;
      }
    }

    /// <summary>Field number for the "required" field.</summary>
    public const int RequiredFieldNumber = 2;
    private bool required_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Required {
      get { return required_; }
      set {
        required_ = value;
      }
    }

    /// <summary>Field number for the "default" field.</summary>
    public const int DefaultFieldNumber = 3;
    private string default_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string Default {
      get { return default_; }
      set {
        default_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "regex" field.</summary>
    public const int RegexFieldNumber = 4;
    /// <summary>
    /// The pattern is only stored as a string here; nothing in this message compiles or checks it.
    /// </summary>
    private string regex_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string Regex {
      get { return regex_; }
      set {
        regex_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "confirmed" field.</summary>
    public const int ConfirmedFieldNumber = 5;
    private bool confirmed_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Confirmed {
      get { return confirmed_; }
      set {
        confirmed_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      return Equals(other as RegAttrDefinition);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(RegAttrDefinition other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (Key != other.Key) return false;
      if (Required != other.Required) return false;
      if (Default != other.Default) return false;
      if (Regex != other.Regex) return false;
      if (Confirmed != other.Confirmed) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      int hash = 1;
      if (Key != 0) hash ^= Key.GetHashCode();
      // Booleans follow the same rule as other scalars: false is the default and is left out of
      // the hash, the output and the size.
      if (Required != false) hash ^= Required.GetHashCode();
      if (Default.Length != 0) hash ^= Default.GetHashCode();
      if (Regex.Length != 0) hash ^= Regex.GetHashCode();
      if (Confirmed != false) hash ^= Confirmed.GetHashCode();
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
      if (Key != 0) {
        // Tags here are field << 3 | wire type: 8 for key (1, varint), 16 for required (2,
        // varint), 26 for default (3, length-delimited), 34 for regex (4, length-delimited) and 40
        // for confirmed (5, varint).
        output.WriteRawTag(8);
        output.WriteEnum((int) Key);
      }
      if (Required != false) {
        output.WriteRawTag(16);
        output.WriteBool(Required);
      }
      if (Default.Length != 0) {
        output.WriteRawTag(26);
        output.WriteString(Default);
      }
      if (Regex.Length != 0) {
        output.WriteRawTag(34);
        output.WriteString(Regex);
      }
      if (Confirmed != false) {
        output.WriteRawTag(40);
        output.WriteBool(Confirmed);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      int size = 0;
      if (Key != 0) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) Key);
      }
      if (Required != false) {
        // A true bool takes exactly two bytes: one tag byte and one varint byte holding 1.
        size += 1 + 1;
      }
      if (Default.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Default);
      }
      if (Regex.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Regex);
      }
      if (Confirmed != false) {
        size += 1 + 1;
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(RegAttrDefinition other) {
      if (other == null) {
        return;
      }
      if (other.Key != 0) {
        Key = other.Key;
      }
      // A merge can turn Required or Confirmed on but never off. A false in other counts as unset
      // and leaves this message's value alone.
      if (other.Required != false) {
        Required = other.Required;
      }
      if (other.Default.Length != 0) {
        Default = other.Default;
      }
      if (other.Regex.Length != 0) {
        Regex = other.Regex;
      }
      if (other.Confirmed != false) {
        Confirmed = other.Confirmed;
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
          case 8: {
            // As with the other enum reads, an unnamed number is kept through the cast and written
            // back unchanged.
            key_ = (global::Pelvefen.Licensing.RegAttribute.Types.Key) input.ReadEnum();
            break;
          }
          case 16: {
            Required = input.ReadBool();
            break;
          }
          case 26: {
            Default = input.ReadString();
            break;
          }
          case 34: {
            Regex = input.ReadString();
            break;
          }
          case 40: {
            Confirmed = input.ReadBool();
            break;
          }
        }
      }
    }

  }

  public sealed partial class RegAttribute : pb::IMessage<RegAttribute> {
    private static readonly pb::MessageParser<RegAttribute> _parser = new pb::MessageParser<RegAttribute>(() => new RegAttribute());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<RegAttribute> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      // Index 8 in the descriptor's MessageTypes list; it must match this message's position in
      // the schema.
      get { return global::Pelvefen.Licensing.AssignersReflection.Descriptor.MessageTypes[8]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public RegAttribute() {
    }


    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public RegAttribute(RegAttribute other) : this() {
      key_ = other.key_;
      value_ = other.value_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public RegAttribute Clone() {
      return new RegAttribute(this);
    }

    /// <summary>Field number for the "key" field.</summary>
    public const int KeyFieldNumber = 1;
    /// <summary>
    /// Fname is the 0 member, so it is also the default. An attribute keyed Fname never writes
    /// field 1; for example, Key = Fname with Value "x" writes only tag 18 and the string, and
    /// reads back with Key as Fname.
    /// </summary>
    private global::Pelvefen.Licensing.RegAttribute.Types.Key key_ = 0;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::Pelvefen.Licensing.RegAttribute.Types.Key Key {
      get { return key_; }
      set {
        key_ = value;
      }
    }

    /// <summary>Field number for the "value" field.</summary>
    public const int ValueFieldNumber = 2;
    private string value_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string Value {
      get { return value_; }
      set {
        value_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      return Equals(other as RegAttribute);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(RegAttribute other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (Key != other.Key) return false;
      // Value is compared as an ordinal string, so letter case and whitespace differences make two
      // attributes unequal.
      if (Value != other.Value) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      int hash = 1;
      if (Key != 0) hash ^= Key.GetHashCode();
      if (Value.Length != 0) hash ^= Value.GetHashCode();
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
      if (Key != 0) {
        // Tag 8 = 1 << 3 | 0 (varint) for the key, and tag 18 below = 2 << 3 | 2 for the value
        // string.
        output.WriteRawTag(8);
        output.WriteEnum((int) Key);
      }
      if (Value.Length != 0) {
        output.WriteRawTag(18);
        output.WriteString(Value);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      int size = 0;
      if (Key != 0) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) Key);
      }
      if (Value.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Value);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(RegAttribute other) {
      if (other == null) {
        return;
      }
      // Because Fname is 0, a merge cannot set Key to Fname over a key that is already set;
      // other's Fname counts as absent.
      if (other.Key != 0) {
        Key = other.Key;
      }
      if (other.Value.Length != 0) {
        Value = other.Value;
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
          case 8: {
            key_ = (global::Pelvefen.Licensing.RegAttribute.Types.Key) input.ReadEnum();
            break;
          }
          case 18: {
            // A repeated tag 18 keeps only the last string read, as singular protobuf fields do.
            Value = input.ReadString();
            break;
          }
        }
      }
    }

    #region Nested types
    /// <summary>Container for nested types declared in the RegAttribute message type.</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static partial class Types {
      /// <summary>
      /// No member has the value 5. A 5 read from input is kept as a raw number by the cast in
      /// MergeFrom. The OriginalName attributes carry the schema spellings that the protobuf JSON
      /// formatter uses for these values.
      /// </summary>
      public enum Key {
        [pbr::OriginalName("FNAME")] Fname = 0,
        [pbr::OriginalName("LNAME")] Lname = 1,
        [pbr::OriginalName("COMPANY_NAME")] CompanyName = 2,
        [pbr::OriginalName("PNUMB")] Pnumb = 3,
        [pbr::OriginalName("EMAIL")] Email = 4,
        [pbr::OriginalName("ADDRESS1")] Address1 = 6,
        [pbr::OriginalName("ADDRESS2")] Address2 = 7,
        [pbr::OriginalName("CITY")] City = 8,
        [pbr::OriginalName("ZIP")] Zip = 9,
        [pbr::OriginalName("COUNTRY")] Country = 10,
        [pbr::OriginalName("STATE")] State = 11,
        [pbr::OriginalName("CONFIRM_EMAIL_NEWS")] ConfirmEmailNews = 12,
        [pbr::OriginalName("NOTE")] Note = 13,
        [pbr::OriginalName("CONFIRM_LICENSE_CHANGES_EMAIL_NOTIFICATIONS")] ConfirmLicenseChangesEmailNotifications = 14,
        [pbr::OriginalName("NAME")] Name = 15,
        [pbr::OriginalName("VATID")] Vatid = 16,
        [pbr::OriginalName("PAGE_BREAK")] PageBreak = 17,
        [pbr::OriginalName("BLANK_SLOT")] BlankSlot = 18,
        [pbr::OriginalName("PARENT_LICENSE_KEY")] ParentLicenseKey = 19,
      }

    }
    #endregion

  }

  #endregion

}

#endregion Designer generated code
