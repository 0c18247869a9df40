/*
 * Defines three protocol buffer messages: ReassignRequest names an assigner, product instance and
 * product code, two field masks, and a oneof that picks either a license or a license pool as the
 * source of units. ReassignResponse holds a oneof that is either the resulting ProductInstance or
 * an insufficient-units flag, and CreateAssignerRequirement holds a list of RegAttrDefinition
 * entries. Each type pairs CalculateSize with WriteTo to encode its set fields in ascending
 * field-number order. MergeFrom(CodedInputStream) decodes by wire tag, and tags it does not
 * recognize are kept in _unknownFields and written back out, so they survive a decode and
 * re-encode.
 */
using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Pelvefen.Licensing {
#pragma warning disable 1591, 0612, 3021
#region Messages
/// <summary>
///  A request to reassign units of an existing license as entitlements
/// </summary>
public sealed class ReassignRequest : pb::IMessage<ReassignRequest> {
  /// <summary>
  /// The parser's factory supplies an empty instance that the parser then fills through MergeFrom.
  /// </summary>
  private static readonly pb::MessageParser<ReassignRequest> _parser = new pb::MessageParser<ReassignRequest>(() => new ReassignRequest());
  /// <summary>
  /// Holds fields whose tags this class does not recognize; it stays null until one is read or
  /// merged.
  /// </summary>
  private pb::UnknownFieldSet _unknownFields;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public static pb::MessageParser<ReassignRequest> Parser { get { return _parser; } }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public static pbr::MessageDescriptor Descriptor {
    // Index 4 selects this message among the descriptor's message types; the other two classes in
    // this file use indexes 5 and 6.
    get { return global::Pelvefen.Licensing.AssignersReflection.Descriptor.MessageTypes[4]; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  pbr::MessageDescriptor pb::IMessage.Descriptor {
    get { return Descriptor; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public ReassignRequest() {
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public ReassignRequest(ReassignRequest other) : this() {
    // FieldMask values are cloned, so editing a mask on the copy leaves the original untouched;
    // strings are immutable and can be shared.
    responseMask_ = other.responseMask_ != null ? other.responseMask_.Clone() : null;
    mask_ = other.mask_ != null ? other.mask_.Clone() : null;
    assignerId_ = other.assignerId_;
    productInstanceId_ = other.productInstanceId_;
    productCode_ = other.productCode_;
    // The oneof is copied through its setters, which also set the case; when the source case is
    // None nothing is copied and the copy keeps None.
    switch (other.SourceOfUnitsCase) {
      case SourceOfUnitsOneofCase.LicenseId:
        LicenseId = other.LicenseId;
        break;
      case SourceOfUnitsOneofCase.LicensePoolId:
        LicensePoolId = other.LicensePoolId;
        break;
    }

    _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public ReassignRequest Clone() {
    return new ReassignRequest(this);
  }

  /// <summary> Field number for the "responseMask" field. </summary>
  public const int ResponseMaskFieldNumber = 1;
  /// <summary>
  /// Null means the mask is absent; WriteTo, CalculateSize and GetHashCode all skip it.
  /// </summary>
  private global::Google.Protobuf.WellKnownTypes.FieldMask responseMask_;
  /// <summary>
  /// * Fields to include in the ReasignResponse message
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public global::Google.Protobuf.WellKnownTypes.FieldMask ResponseMask {
    get { return responseMask_; }
    set {
      responseMask_ = value;
    }
  }

  /// <summary> Field number for the "mask" field. </summary>
  public const int MaskFieldNumber = 2;
  private global::Google.Protobuf.WellKnownTypes.FieldMask mask_;
  /// <summary>
  /// * The Entitlement fields to POST on
  /// /v1/assigners/{assignerId}/instances/{productInstanceId}/entitlements
  /// Required: [product.code, customerId]
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public global::Google.Protobuf.WellKnownTypes.FieldMask Mask {
    get { return mask_; }
    set {
      mask_ = value;
    }
  }

  /// <summary> Field number for the "assignerId" field. </summary>
  public const int AssignerIdFieldNumber = 3;
  /// <summary>
  /// Strings start as "" and the setter rejects null, so the Length checks elsewhere never see
  /// null; an empty string counts as unset and is not written.
  /// </summary>
  private string assignerId_ = "";
  /// <summary>
  /// * Assigner ID of the Source of Licenses
  ///
  /// Required
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public string AssignerId {
    get { return assignerId_; }
    set {
      // CheckNotNull throws on null, so a caller cannot clear the field with null and must assign
      // "" instead.
      assignerId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  /// <summary> Field number for the "productInstanceId" field. </summary>
  public const int ProductInstanceIdFieldNumber = 4;
  private string productInstanceId_ = "";
  /// <summary>
  /// * Product Instance Id to associate entitlements with
  ///
  /// Required: The ProductInstanceId of the existing license with enough unused units
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public string ProductInstanceId {
    get { return productInstanceId_; }
    set {
      productInstanceId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  /// <summary> Field number for the "productCode" field. </summary>
  public const int ProductCodeFieldNumber = 5;
  private string productCode_ = "";
  /// <summary>
  /// * Product Unit of Measure (UoM) to REassign and deduct from the source license;
  ///
  /// Required
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public string ProductCode {
    get { return productCode_; }
    set {
      productCode_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  /// <summary> Field number for the "licenseId" field. </summary>
  public const int LicenseIdFieldNumber = 6;
  /// <summary>
  /// * Reassign on a specific License ID
  ///
  /// Optional: Use license_id to specify the exact license to reassign on
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public string LicenseId {
    // While the oneof holds a pool id, this returns "" rather than the stored value; the cast
    // succeeds because both oneof setters store strings.
    get { return sourceOfUnitsCase_ == SourceOfUnitsOneofCase.LicenseId ? (string) sourceOfUnits_ : ""; }
    set {
      // Setting this replaces any pool id: after LicensePoolId = "p1" and then LicenseId = "l1",
      // the case is LicenseId and LicensePoolId reads "".
      sourceOfUnits_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      sourceOfUnitsCase_ = SourceOfUnitsOneofCase.LicenseId;
    }
  }

  /// <summary> Field number for the "licensePoolId" field. </summary>
  public const int LicensePoolIdFieldNumber = 7;
  /// <summary>
  /// * Refer to licensePoolId for V2 Controlled/Floating Licenses
  ///
  /// Optional: Reassign on a specific License Pool ID
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public string LicensePoolId {
    // Returns "" unless the pool-id case is selected, so reading both properties never shows two
    // values at once.
    get { return sourceOfUnitsCase_ == SourceOfUnitsOneofCase.LicensePoolId ? (string) sourceOfUnits_ : ""; }
    set {
      sourceOfUnits_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      sourceOfUnitsCase_ = SourceOfUnitsOneofCase.LicensePoolId;
    }
  }

  /// <summary>
  /// Shared storage for the sourceOfUnits oneof; sourceOfUnitsCase_ says what the value means.
  /// </summary>
  private object sourceOfUnits_;
  /// <summary>Enum of possible cases for the "sourceOfUnits" oneof.</summary>
  public enum SourceOfUnitsOneofCase {
    /// <summary>
    /// The case values equal the field numbers of their members, 6 and 7; None is the default.
    /// </summary>
    None = 0,
    LicenseId = 6,
    LicensePoolId = 7,
  }
  private SourceOfUnitsOneofCase sourceOfUnitsCase_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public SourceOfUnitsOneofCase SourceOfUnitsCase {
    get { return sourceOfUnitsCase_; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void ClearSourceOfUnits() {
    // Both the case and the value are reset, so LicenseId and LicensePoolId both read ""
    // afterwards.
    sourceOfUnitsCase_ = SourceOfUnitsOneofCase.None;
    sourceOfUnits_ = null;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public override bool Equals(object other) {
    return Equals(other as ReassignRequest);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public bool Equals(ReassignRequest other) {
    if (ReferenceEquals(other, null)) {
      return false;
    }
    if (ReferenceEquals(other, this)) {
      return true;
    }
    // FieldMask instances are compared by value through object.Equals, which also treats two nulls
    // as equal.
    if (!object.Equals(ResponseMask, other.ResponseMask)) return false;
    if (!object.Equals(Mask, other.Mask)) return false;
    if (AssignerId != other.AssignerId) return false;
    if (ProductInstanceId != other.ProductInstanceId) return false;
    if (ProductCode != other.ProductCode) return false;
    // These compare through the getters, so a member that is not selected compares as "".
    if (LicenseId != other.LicenseId) return false;
    if (LicensePoolId != other.LicensePoolId) return false;
    // The case check is needed because LicenseId set to "" and an empty oneof both read "" from
    // each getter; only the case tells them apart.
    if (SourceOfUnitsCase != other.SourceOfUnitsCase) return false;
    // The static Equals treats two null unknown-field sets as equal.
    return Equals(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public override int GetHashCode() {
    // Fields at their defaults add nothing to the hash, which matches the rules WriteTo uses to
    // skip them.
    int hash = 1;
    if (responseMask_ != null) hash ^= ResponseMask.GetHashCode();
    if (mask_ != null) hash ^= Mask.GetHashCode();
    if (AssignerId.Length != 0) hash ^= AssignerId.GetHashCode();
    if (ProductInstanceId.Length != 0) hash ^= ProductInstanceId.GetHashCode();
    if (ProductCode.Length != 0) hash ^= ProductCode.GetHashCode();
    if (sourceOfUnitsCase_ == SourceOfUnitsOneofCase.LicenseId) hash ^= LicenseId.GetHashCode();
    if (sourceOfUnitsCase_ == SourceOfUnitsOneofCase.LicensePoolId) hash ^= LicensePoolId.GetHashCode();
    // XORing in the case gives LicenseId = "" a different hash from None, consistent with Equals.
    hash ^= (int) sourceOfUnitsCase_;
    if (_unknownFields != null) {
      hash ^= _unknownFields.GetHashCode();
    }
    return hash;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public override string ToString() {
    return Google.Protobuf.JsonFormatter.ToDiagnosticString(this);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void WriteTo(pb::CodedOutputStream output) {
    // Tags combine the field number and wire type as (number << 3) | 2 for length-delimited
    // values: field 1 gives 10, field 2 gives 18, up to field 7, which gives 58.
    if (responseMask_ != null) {
      output.WriteRawTag(10);
      output.WriteMessage(ResponseMask);
    }
    if (mask_ != null) {
      output.WriteRawTag(18);
      output.WriteMessage(Mask);
    }
    if (AssignerId.Length != 0) {
      output.WriteRawTag(26);
      output.WriteString(AssignerId);
    }
    if (ProductInstanceId.Length != 0) {
      output.WriteRawTag(34);
      output.WriteString(ProductInstanceId);
    }
    if (ProductCode.Length != 0) {
      output.WriteRawTag(42);
      output.WriteString(ProductCode);
    }
    // The oneof is tested on its case rather than on Length, so a selected but empty license id is
    // still written, unlike the three plain string fields.
    if (sourceOfUnitsCase_ == SourceOfUnitsOneofCase.LicenseId) {
      output.WriteRawTag(50);
      output.WriteString(LicenseId);
    }
    if (sourceOfUnitsCase_ == SourceOfUnitsOneofCase.LicensePoolId) {
      output.WriteRawTag(58);
      output.WriteString(LicensePoolId);
    }
    // Unknown fields go last, after every known field.
    if (_unknownFields != null) {
      _unknownFields.WriteTo(output);
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public int CalculateSize() {
    // Must add up exactly what WriteTo emits; every tag here is below 128, so each takes one byte,
    // and the Compute helpers include the length prefix.
    int size = 0;
    if (responseMask_ != null) {
      size += 1 + pb::CodedOutputStream.ComputeMessageSize(ResponseMask);
    }
    if (mask_ != null) {
      size += 1 + pb::CodedOutputStream.ComputeMessageSize(Mask);
    }
    if (AssignerId.Length != 0) {
      size += 1 + pb::CodedOutputStream.ComputeStringSize(AssignerId);
    }
    if (ProductInstanceId.Length != 0) {
      size += 1 + pb::CodedOutputStream.ComputeStringSize(ProductInstanceId);
    }
    if (ProductCode.Length != 0) {
      size += 1 + pb::CodedOutputStream.ComputeStringSize(ProductCode);
    }
    if (sourceOfUnitsCase_ == SourceOfUnitsOneofCase.LicenseId) {
      size += 1 + pb::CodedOutputStream.ComputeStringSize(LicenseId);
    }
    if (sourceOfUnitsCase_ == SourceOfUnitsOneofCase.LicensePoolId) {
      size += 1 + pb::CodedOutputStream.ComputeStringSize(LicensePoolId);
    }
    if (_unknownFields != null) {
      size += _unknownFields.CalculateSize();
    }
    return size;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void MergeFrom(ReassignRequest other) {
    // A null source is ignored rather than rejected.
    if (other == null) {
      return;
    }
    if (other.responseMask_ != null) {
      // A target mask is created first so the source mask has something to merge into; an existing
      // mask is merged into rather than replaced.
      if (responseMask_ == null) {
        responseMask_ = new global::Google.Protobuf.WellKnownTypes.FieldMask();
      }
      ResponseMask.MergeFrom(other.ResponseMask);
    }
    if (other.mask_ != null) {
      if (mask_ == null) {
        mask_ = new global::Google.Protobuf.WellKnownTypes.FieldMask();
      }
      Mask.MergeFrom(other.Mask);
    }
    // Only non-empty strings overwrite, so a merge can never clear a field back to "".
    if (other.AssignerId.Length != 0) {
      AssignerId = other.AssignerId;
    }
    if (other.ProductInstanceId.Length != 0) {
      ProductInstanceId = other.ProductInstanceId;
    }
    if (other.ProductCode.Length != 0) {
      ProductCode = other.ProductCode;
    }
    // The source's oneof case replaces ours; if the source case is None, our current choice is
    // kept.
    switch (other.SourceOfUnitsCase) {
      case SourceOfUnitsOneofCase.LicenseId:
        LicenseId = other.LicenseId;
        break;
      case SourceOfUnitsOneofCase.LicensePoolId:
        LicensePoolId = other.LicensePoolId;
        break;
    }

    // Unknown fields from both sides are combined rather than replaced.
    _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void MergeFrom(pb::CodedInputStream input) {
    uint tag;
    // ReadTag returns 0 at the end of the input, which ends the loop.
    while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
        default:
          // Any tag not listed below is stored rather than dropped, so it is written back out by
          // WriteTo.
          _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
          break;
        case 10: {
          // A second occurrence of field 1 in the input is merged into the mask already read
          // instead of replacing it.
          if (responseMask_ == null) {
            responseMask_ = new global::Google.Protobuf.WellKnownTypes.FieldMask();
          }
          input.ReadMessage(responseMask_);
          break;
        }
        case 18: {
          if (mask_ == null) {
            mask_ = new global::Google.Protobuf.WellKnownTypes.FieldMask();
          }
          input.ReadMessage(mask_);
          break;
        }
        case 26: {
          // If the field occurs more than once in the input, the last value wins.
          AssignerId = input.ReadString();
          break;
        }
        case 34: {
          ProductInstanceId = input.ReadString();
          break;
        }
        case 42: {
          ProductCode = input.ReadString();
          break;
        }
        case 50: {
          // Because both cases go through the oneof setters, whichever of tag 50 or 58 comes last
          // decides the case.
          LicenseId = input.ReadString();
          break;
        }
        case 58: {
          LicensePoolId = input.ReadString();
          break;
        }
      }
    }
  }

}

/// <summary>
///  The resulting redistributed entitlements from a Reassignment request
/// </summary>
public sealed class ReassignResponse : pb::IMessage<ReassignResponse> {
  /// <summary>
  /// The parser's factory supplies an empty response for MergeFrom to fill.
  /// </summary>
  private static readonly pb::MessageParser<ReassignResponse> _parser = new pb::MessageParser<ReassignResponse>(() => new ReassignResponse());
  /// <summary>
  /// Holds fields with unrecognized tags, or null if none have been seen.
  /// </summary>
  private pb::UnknownFieldSet _unknownFields;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public static pb::MessageParser<ReassignResponse> Parser { get { return _parser; } }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public static pbr::MessageDescriptor Descriptor {
    // Index 5 selects this message among the descriptor's message types.
    get { return global::Pelvefen.Licensing.AssignersReflection.Descriptor.MessageTypes[5]; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  pbr::MessageDescriptor pb::IMessage.Descriptor {
    get { return Descriptor; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public ReassignResponse() {
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public ReassignResponse(ReassignResponse other) : this() {
    // A Success value is deep-cloned so the copy owns its ProductInstance; the bool is copied by
    // value.
    switch (other.ResponseCase) {
      case ResponseOneofCase.Success:
        Success = other.Success.Clone();
        break;
      case ResponseOneofCase.InsufficientUnits:
        InsufficientUnits = other.InsufficientUnits;
        break;
    }

    _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public ReassignResponse Clone() {
    return new ReassignResponse(this);
  }

  /// <summary> Field number for the "success" field. </summary>
  public const int SuccessFieldNumber = 1;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public global::Zalsarel.Licensing.ProductInstance Success {
    // Returns null whenever the other member, or nothing, is selected.
    get { return responseCase_ == ResponseOneofCase.Success ? (global::Zalsarel.Licensing.ProductInstance) response_ : null; }
    set {
      response_ = value;
      // Assigning null clears the oneof to None instead of throwing, unlike the string setters of
      // ReassignRequest.
      responseCase_ = value == null ? ResponseOneofCase.None : ResponseOneofCase.Success;
    }
  }

  /// <summary> Field number for the "insufficientUnits" field. </summary>
  public const int InsufficientUnitsFieldNumber = 2;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public bool InsufficientUnits {
    get { return responseCase_ == ResponseOneofCase.InsufficientUnits ? (bool) response_ : false; }
    set {
      response_ = value;
      // Any assignment, even false, selects this case, so an explicit false is encoded as tag 16
      // with a zero byte, while None writes nothing.
      responseCase_ = ResponseOneofCase.InsufficientUnits;
    }
  }

  /// <summary>
  /// Holds either a ProductInstance or a boxed bool, depending on responseCase_.
  /// </summary>
  private object response_;
  /// <summary>Enum of possible cases for the "response" oneof.</summary>
  public enum ResponseOneofCase {
    None = 0,
    Success = 1,
    InsufficientUnits = 2,
  }
  private ResponseOneofCase responseCase_;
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
    return Equals(other as ReassignResponse);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public bool Equals(ReassignResponse other) {
    if (ReferenceEquals(other, null)) {
      return false;
    }
    if (ReferenceEquals(other, this)) {
      return true;
    }
    // Compared through the getters, which return null or false when their member is not selected.
    if (!object.Equals(Success, other.Success)) return false;
    if (InsufficientUnits != other.InsufficientUnits) return false;
    // The case check separates InsufficientUnits selected as false from an empty response, since
    // both read false.
    if (ResponseCase != other.ResponseCase) return false;
    return Equals(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public override int GetHashCode() {
    int hash = 1;
    // Only the selected member adds to the hash, and the case value is mixed in after it.
    if (responseCase_ == ResponseOneofCase.Success) hash ^= Success.GetHashCode();
    if (responseCase_ == ResponseOneofCase.InsufficientUnits) hash ^= InsufficientUnits.GetHashCode();
    hash ^= (int) responseCase_;
    if (_unknownFields != null) {
      hash ^= _unknownFields.GetHashCode();
    }
    return hash;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public override string ToString() {
    return Google.Protobuf.JsonFormatter.ToDiagnosticString(this);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void WriteTo(pb::CodedOutputStream output) {
    if (responseCase_ == ResponseOneofCase.Success) {
      // Tag 10 is field 1 as a length-delimited message; tag 16 below is field 2 as a varint, (2
      // << 3) | 0.
      output.WriteRawTag(10);
      output.WriteMessage(Success);
    }
    if (responseCase_ == ResponseOneofCase.InsufficientUnits) {
      output.WriteRawTag(16);
      output.WriteBool(InsufficientUnits);
    }
    if (_unknownFields != null) {
      _unknownFields.WriteTo(output);
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public int CalculateSize() {
    int size = 0;
    if (responseCase_ == ResponseOneofCase.Success) {
      size += 1 + pb::CodedOutputStream.ComputeMessageSize(Success);
    }
    if (responseCase_ == ResponseOneofCase.InsufficientUnits) {
      // One byte for the tag plus one byte for the bool's varint.
      size += 1 + 1;
    }
    if (_unknownFields != null) {
      size += _unknownFields.CalculateSize();
    }
    return size;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void MergeFrom(ReassignResponse other) {
    if (other == null) {
      return;
    }
    // If our response already holds Success, the source is merged into it. If it holds
    // InsufficientUnits, the Success getter returns null, so a new instance is created and the
    // case switches to Success.
    switch (other.ResponseCase) {
      case ResponseOneofCase.Success:
        if (Success == null) {
          Success = new global::Zalsarel.Licensing.ProductInstance();
        }
        // ProductInstance.MergeFrom merges the source fields into the target that was just made or
        // found.
        Success.MergeFrom(other.Success);
        break;
      case ResponseOneofCase.InsufficientUnits:
        InsufficientUnits = other.InsufficientUnits;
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
          // A new instance is seeded with the current Success, if any, before reading, so repeated
          // occurrences of field 1 accumulate. Assigning it then selects the Success case.
          global::Zalsarel.Licensing.ProductInstance subBuilder = new global::Zalsarel.Licensing.ProductInstance();
          if (responseCase_ == ResponseOneofCase.Success) {
            subBuilder.MergeFrom(Success);
          }
          input.ReadMessage(subBuilder);
          Success = subBuilder;
          break;
        }
        case 16: {
          // Reading this tag after a Success replaces that Success, since both share the oneof.
          InsufficientUnits = input.ReadBool();
          break;
        }
      }
    }
  }

}

/// <summary>
/// CreateRequirements - Specify requirements for Assignment; specifically, request
/// additional registration attribute exchange (RAE) keys during assignment.
/// </summary>
public sealed class CreateAssignerRequirement : pb::IMessage<CreateAssignerRequirement> {
  /// <summary>
  /// The parser's factory supplies an empty requirement for MergeFrom to fill.
  /// </summary>
  private static readonly pb::MessageParser<CreateAssignerRequirement> _parser = new pb::MessageParser<CreateAssignerRequirement>(() => new CreateAssignerRequirement());
  /// <summary>
  /// Holds fields with unrecognized tags, or null if none have been seen.
  /// </summary>
  private pb::UnknownFieldSet _unknownFields;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public static pb::MessageParser<CreateAssignerRequirement> Parser { get { return _parser; } }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public static pbr::MessageDescriptor Descriptor {
    // Index 6 selects this message among the descriptor's message types.
    get { return global::Pelvefen.Licensing.AssignersReflection.Descriptor.MessageTypes[6]; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  pbr::MessageDescriptor pb::IMessage.Descriptor {
    get { return Descriptor; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public CreateAssignerRequirement() {
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public CreateAssignerRequirement(CreateAssignerRequirement other) : this() {
    // The copy gets its own list, so adding to or removing from one list does not affect the
    // other.
    regAttrDef_ = other.regAttrDef_.Clone();
    _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public CreateAssignerRequirement Clone() {
    return new CreateAssignerRequirement(this);
  }

  /// <summary> Field number for the "RegAttrDef" field. </summary>
  public const int RegAttrDefFieldNumber = 1;
  /// <summary>
  /// The codec pairs tag 10, field 1 as length-delimited, with RegAttrDefinition's parser, to read
  /// and write each list element.
  /// </summary>
  private static readonly pb::FieldCodec<global::Pelvefen.Licensing.RegAttrDefinition> _repeated_regAttrDef_codec
      = pb::FieldCodec.ForMessage(10, global::Pelvefen.Licensing.RegAttrDefinition.Parser);
  /// <summary>
  /// The list is readonly and never null; callers change its contents through the RepeatedField
  /// rather than by replacing it.
  /// </summary>
  private readonly pbc::RepeatedField<global::Pelvefen.Licensing.RegAttrDefinition> regAttrDef_ = new pbc::RepeatedField<global::Pelvefen.Licensing.RegAttrDefinition>();
  /// <summary>
  ///* Registration attribute definition for a license
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public pbc::RepeatedField<global::Pelvefen.Licensing.RegAttrDefinition> RegAttrDef {
    get { return regAttrDef_; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public override bool Equals(object other) {
    return Equals(other as CreateAssignerRequirement);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public bool Equals(CreateAssignerRequirement other) {
    if (ReferenceEquals(other, null)) {
      return false;
    }
    if (ReferenceEquals(other, this)) {
      return true;
    }
    // Lists compare element by element in order, so the same entries in a different order are not
    // equal.
    if(!regAttrDef_.Equals(other.regAttrDef_)) return false;
    return Equals(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public override int GetHashCode() {
    int hash = 1;
    // The list hash is always mixed in, even when the list is empty.
    hash ^= regAttrDef_.GetHashCode();
    if (_unknownFields != null) {
      hash ^= _unknownFields.GetHashCode();
    }
    return hash;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public override string ToString() {
    return Google.Protobuf.JsonFormatter.ToDiagnosticString(this);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void WriteTo(pb::CodedOutputStream output) {
    // Each element is written with its own tag 10 and length prefix; an empty list writes nothing.
    regAttrDef_.WriteTo(output, _repeated_regAttrDef_codec);
    if (_unknownFields != null) {
      _unknownFields.WriteTo(output);
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public int CalculateSize() {
    int size = 0;
    // Uses the same codec as WriteTo, so the size matches what is emitted.
    size += regAttrDef_.CalculateSize(_repeated_regAttrDef_codec);
    if (_unknownFields != null) {
      size += _unknownFields.CalculateSize();
    }
    return size;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void MergeFrom(CreateAssignerRequirement other) {
    // A null source is ignored.
    if (other == null) {
      return;
    }
    // The source's entries are appended after ours and duplicates are kept: merging 3 entries into
    // a list of 2 gives 5.
    regAttrDef_.Add(other.regAttrDef_);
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
          // Each tag-10 occurrence appends entries, so decoding into an instance that already has
          // items adds to them rather than replacing them.
          regAttrDef_.AddEntriesFrom(input, _repeated_regAttrDef_codec);
          break;
        }
      }
    }
  }

}

#endregion

}
