/*
 * Defines Protocol Buffers message classes for a product instance and for a permissions state,
 * plus a static holder that builds their shared reflection descriptor from embedded bytes. Each
 * message keeps its fields in private backing fields, parses them from a CodedInputStream by
 * switching on wire tags, writes them back in field-number order, and sizes them with matching
 * rules, so CalculateSize equals the byte count WriteTo emits. Scalars at their default value
 * (empty string, zero) are skipped when writing, hashing and merging, so an unset field and a
 * field set to its default are indistinguishable. Unrecognised tags are kept in an unknown-field
 * set and written back out, so data passes through unchanged.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Zalsarel.Licensing {

  /// <summary>Holder for reflection information generated from zalsarel/licensing/product_instance.proto</summary>
  public static partial class ProductInstanceReflection {

    #region Descriptor
    /// <summary>File descriptor for zalsarel/licensing/product_instance.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      // Returns the descriptor built once by the static constructor; every message Descriptor
      // property in this file indexes into it.
      get { return descriptor; }
    }
    /// <summary>
    /// Assigned only in the static constructor, so it is never null once the class has been
    /// touched.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// Runs once, before the first access to Descriptor, and builds the file descriptor from a
    /// serialized descriptor plus the descriptors of the files it depends on.
    /// </summary>
    static ProductInstanceReflection() {
      // The serialized descriptor is stored as base64 text split into chunks and joined with
      // string.Concat before decoding; a change to any chunk breaks parsing of the descriptor and
      // every type that relies on it.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "CiVlZGYyL2xpY2Vuc2luZy9wcm9kdWN0X2luc3RhbmNlLnByb3RvEg5lZGYy",
            "LmxpY2Vuc2luZxoSZWRmMi9wcm9kdWN0LnByb3RvGhZlZGYyL2FwcGxpY2F0",
            "aW9uLnByb3RvGhxlZGYyL2xpY2Vuc2luZy9saWNlbnNlLnByb3RvGh1lZGYy",
            "L2xpY2Vuc2luZy9hc3NpZ25lci5wcm90byK9BAoPUHJvZHVjdEluc3RhbmNl",
            "EgoKAmlkGAEgASgJEhQKDGRpc3BsYXlfbmFtZRgCIAEoCRIqCgdsaWNlbnNl",
            "GAMgASgLMhcuZWRmMi5saWNlbnNpbmcuTGljZW5zZUgAEjMKDGxpY2Vuc2Vf",
            "cG9vbBgEIAEoCzIbLmVkZjIubGljZW5zaW5nLkxpY2Vuc2VQb29sSAASTQoM",
            "YXBwX2luc3RhbmNlGAUgASgLMjcuZWRmMi5saWNlbnNpbmcuUHJvZHVjdElu",
            "c3RhbmNlLkFwcGxpY2F0aW9uSW5zdGFsbGF0aW9uEh4KB3Byb2R1Y3QYBiAB",
            "KAsyDS5lZGYyLlByb2R1Y3QSGgoScGFyYWxsZWxfaW5zdGFuY2VzGAcgAygJ",
            "EhcKD2FjdGl2YXRpb25fbGluaxgIIAEoCRISCgpyZW5ld19saW5rGAkgASgJ",
            "EhQKDHN1cHBvcnRfbGluaxgKIAEoCRqXAQoXQXBwbGljYXRpb25JbnN0YWxs",
            "YXRpb24SJgoLYXBwbGljYXRpb24YASABKAsyES5lZGYyLkFwcGxpY2F0aW9u",
            "EjYKE2FwcGxpY2F0aW9uX3ZlcnNpb24YAiABKAsyGS5lZGYyLkFwcGxpY2F0",
            "aW9uLlZlcnNpb24SHAoGZGV2aWNlGAMgASgLMgwuZWRmMi5EZXZpY2UaLAoO",
            "QXV0aGVudGljYXRvcnMSCgoCaWQYASABKAkSDgoGc2VjcmV0GAIgASgJQhEK",
            "D3NvdXJjZV9vZl91bml0cyKbBQoRUGVybWlzc2lvbnNTdGF0ZXMSEwoLY2hl",
            "Y2tfYWZ0ZXIYASABKAQSPQoMYWN0dWFsX3N0YXRlGAIgASgLMicuZWRmMi5s",
            "aWNlbnNpbmcuUGVybWlzc2lvbnNTdGF0ZXMuU3RhdGUauAIKC0Rpc3BsYXlJ",
            "bmZvEhIKCmxpY2Vuc2VfaWQYASABKAkSFwoPbGljZW5zZV9wb29sX2lkGAIg",
            "ASgJEhAKCHVzZXJuYW1lGAMgASgJEg8KB2NvbXBhbnkYBCABKAkSDAoEc2l0",
            "ZRgFIAEoCRITCgttc3BfY29tcGFueRgGIAEoCRIUCgxtc3BfY3VzdG9tZXIY",
            "ByABKAkSNAoNbGljZW5zZV9tb2RlbBgIIAEoCzIdLmVkZjIubGljZW5zaW5n",
            "LkxpY2Vuc2UuTW9kZWwSUQoTbGljZW5zZV9kZXNjcmlwdGlvbhgJIAEoDjI0",
            "LmVkZjIubGljZW5zaW5nLlBlcm1pc3Npb25zU3RhdGVzLkxpY2Vuc2VEZXNj",
            "cmlwdGlvbhIXCg9leHBpcmF0aW9uX2RhdGUYCiABKAQaFQoHRmVhdHVyZRIK",
            "CgJpZBgBIAEoCRqIAQoFU3RhdGUSQwoMZGlzcGxheV9pbmZvGAEgASgLMi0u",
            "ZWRmMi5saWNlbnNpbmcuUGVybWlzc2lvbnNTdGF0ZXMuRGlzcGxheUluZm8S",
            "OgoHZmVhdHVyZRgCIAMoCzIpLmVkZjIubGljZW5zaW5nLlBlcm1pc3Npb25z",
            "U3RhdGVzLkZlYXR1cmUiVQoSTGljZW5zZURlc2NyaXB0aW9uEggKBEhJREUQ",
            "ABIICgRGVUxMEAESCQoFVFJJQUwQAhISCg5OT1RfRk9SX1JFU0FMRRADEgwK",
            "CE1VTFRJUExFEARiBnByb3RvMw=="));
      // Reading each dependency's Descriptor runs that class's own static initializer first, so
      // imported message types resolve before this file's types are linked. The nested
      // GeneratedClrTypeInfo entries must keep their order: ProductInstance first and
      // PermissionsStates second at the top level, and nested types in the order their Descriptor
      // properties index them. Each property-name array must match the field order in the
      // descriptor, "SourceOfUnits" names the oneof, and LicenseDescription is registered as
      // PermissionsStates' only enum.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::Zalsarel.ProductReflection.Descriptor, global::Zalsarel.ApplicationReflection.Descriptor, global::Zalsarel.Licensing.LicenseReflection.Descriptor, global::Zalsarel.Licensing.AssignerReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::Zalsarel.Licensing.ProductInstance), global::Zalsarel.Licensing.ProductInstance.Parser, new[]{ "Id", "DisplayName", "License", "LicensePool", "AppInstance", "Product", "ParallelInstances", "ActivationLink", "RenewLink", "SupportLink" }, new[]{ "SourceOfUnits" }, null, new pbr::GeneratedClrTypeInfo[] { new pbr::GeneratedClrTypeInfo(typeof(global::Zalsarel.Licensing.ProductInstance.Types.ApplicationInstallation), global::Zalsarel.Licensing.ProductInstance.Types.ApplicationInstallation.Parser, new[]{ "Application", "ApplicationVersion", "Device" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Zalsarel.Licensing.ProductInstance.Types.Authenticators), global::Zalsarel.Licensing.ProductInstance.Types.Authenticators.Parser, new[]{ "Id", "Secret" }, null, null, null)}),
            new pbr::GeneratedClrTypeInfo(typeof(global::Zalsarel.Licensing.PermissionsStates), global::Zalsarel.Licensing.PermissionsStates.Parser, new[]{ "CheckAfter", "ActualState" }, null, new[]{ typeof(global::Zalsarel.Licensing.PermissionsStates.Types.LicenseDescription) }, new pbr::GeneratedClrTypeInfo[] { new pbr::GeneratedClrTypeInfo(typeof(global::Zalsarel.Licensing.PermissionsStates.Types.DisplayInfo), global::Zalsarel.Licensing.PermissionsStates.Types.DisplayInfo.Parser, new[]{ "LicenseId", "LicensePoolId", "Username", "Company", "Site", "MspCompany", "MspCustomer", "LicenseModel", "LicenseDescription", "ExpirationDate" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Zalsarel.Licensing.PermissionsStates.Types.Feature), global::Zalsarel.Licensing.PermissionsStates.Types.Feature.Parser, new[]{ "Id" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Zalsarel.Licensing.PermissionsStates.Types.State), global::Zalsarel.Licensing.PermissionsStates.Types.State.Parser, new[]{ "DisplayInfo", "Feature" }, null, null, null)})
          }));
    }
    #endregion

  }
  #region Messages
  public sealed partial class ProductInstance : pb::IMessage<ProductInstance> {
    /// <summary>
    /// The parser builds each message from a fresh empty instance created by this factory, then
    /// fills it through MergeFrom(CodedInputStream).
    /// </summary>
    private static readonly pb::MessageParser<ProductInstance> _parser = new pb::MessageParser<ProductInstance>(() => new ProductInstance());
    /// <summary>
    /// Holds tags this class does not recognise; it stays null until such a tag is read or merged
    /// in, which is why every use checks it for null.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;
    /// <summary>
    /// Shared parser for this message type, also registered with the reflection descriptor.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<ProductInstance> Parser { get { return _parser; } }

    /// <summary>
    /// Index 0 in MessageTypes is this message because it is the first top-level entry registered
    /// in the holder's static constructor.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::Zalsarel.Licensing.ProductInstanceReflection.Descriptor.MessageTypes[0]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public ProductInstance() {
    }


    /// <summary>
    /// Makes a deep copy. Strings are immutable and can be shared, while sub-messages and the
    /// repeated field are cloned so edits to the copy never reach the source.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public ProductInstance(ProductInstance other) : this() {
      id_ = other.id_;
      displayName_ = other.displayName_;
      // Null stays null instead of becoming an empty message, so the copy keeps whether the field
      // was present.
      appInstance_ = other.appInstance_ != null ? other.appInstance_.Clone() : null;
      product_ = other.product_ != null ? other.product_.Clone() : null;
      // The repeated field is never null, so it is cloned without a check.
      parallelInstances_ = other.parallelInstances_.Clone();
      activationLink_ = other.activationLink_;
      renewLink_ = other.renewLink_;
      supportLink_ = other.supportLink_;
      // Only the active oneof member is cloned, and it goes through the property setter so the
      // case value is set together with the stored object; with case None nothing is copied and
      // the copy stays None.
      switch (other.SourceOfUnitsCase) {
        case SourceOfUnitsOneofCase.License:
          License = other.License.Clone();
          break;
        case SourceOfUnitsOneofCase.LicensePool:
          LicensePool = other.LicensePool.Clone();
          break;
      }

      // Copies the unknown fields as well, so a clone re-serialises to the same bytes as the
      // source.
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    /// <summary>
    /// Returns a deep copy made by the copy constructor.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public ProductInstance Clone() {
      return new ProductInstance(this);
    }

    /// <summary>Field number for the "id" field.</summary>
    public const int IdFieldNumber = 1;
    /// <summary>
    /// Starts as the empty string rather than null, so Length checks elsewhere never meet null.
    /// </summary>
    private string id_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string Id {
      get { return id_; }
      set {
        // CheckNotNull throws ArgumentNullException on null, which keeps the never-null rule that
        // WriteTo, CalculateSize and GetHashCode rely on; the same holds for every string setter
        // here.
        id_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "display_name" field.</summary>
    public const int DisplayNameFieldNumber = 2;
    private string displayName_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string DisplayName {
      get { return displayName_; }
      set {
        displayName_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "license" field.</summary>
    public const int LicenseFieldNumber = 3;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::Zalsarel.Licensing.License License {
      // Returns null whenever the oneof holds LicensePool or nothing, even though sourceOfUnits_
      // may hold an object.
      get { return sourceOfUnitsCase_ == SourceOfUnitsOneofCase.License ? (global::Zalsarel.Licensing.License) sourceOfUnits_ : null; }
      set {
        // Assigning overwrites whatever the oneof held, so setting License drops a LicensePool
        // that was set before.
        sourceOfUnits_ = value;
        // Null moves the case to None, which also clears the other member. Example: with
        // LicensePool set, License = null leaves the case None and LicensePool reads back null.
        sourceOfUnitsCase_ = value == null ? SourceOfUnitsOneofCase.None : SourceOfUnitsOneofCase.License;
      }
    }

    /// <summary>Field number for the "license_pool" field.</summary>
    public const int LicensePoolFieldNumber = 4;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::Zalsarel.Licensing.LicensePool LicensePool {
      // Returns null unless the oneof case is LicensePool, so a License stored in the shared slot
      // is never cast to the wrong type.
      get { return sourceOfUnitsCase_ == SourceOfUnitsOneofCase.LicensePool ? (global::Zalsarel.Licensing.LicensePool) sourceOfUnits_ : null; }
      set {
        // Shares the single slot with License; setting a pool replaces any License already held.
        sourceOfUnits_ = value;
        // Null moves the case to None, clearing the oneof whatever member was active.
        sourceOfUnitsCase_ = value == null ? SourceOfUnitsOneofCase.None : SourceOfUnitsOneofCase.LicensePool;
      }
    }

    /// <summary>Field number for the "app_instance" field.</summary>
    public const int AppInstanceFieldNumber = 5;
    /// <summary>
    /// Null means absent; WriteTo, CalculateSize and GetHashCode all skip it while null, and
    /// parsing creates it on demand.
    /// </summary>
    private global::Zalsarel.Licensing.ProductInstance.Types.ApplicationInstallation appInstance_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::Zalsarel.Licensing.ProductInstance.Types.ApplicationInstallation AppInstance {
      get { return appInstance_; }
      set {
        appInstance_ = value;
      }
    }

    /// <summary>Field number for the "product" field.</summary>
    public const int ProductFieldNumber = 6;
    /// <summary>
    /// Null means absent; MergeFrom creates an empty Product before merging into it.
    /// </summary>
    private global::Zalsarel.Product product_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::Zalsarel.Product Product {
      get { return product_; }
      set {
        product_ = value;
      }
    }

    /// <summary>Field number for the "parallel_instances" field.</summary>
    public const int ParallelInstancesFieldNumber = 7;
    /// <summary>
    /// Tag 58 is field 7 with wire type 2, length-delimited (7 &lt;&lt; 3 | 2 = 58); each string is
    /// written as its own tagged entry.
    /// </summary>
    private static readonly pb::FieldCodec<string> _repeated_parallelInstances_codec
        = pb::FieldCodec.ForString(58);
    /// <summary>
    /// Readonly and exposed only through a getter, so callers edit the list in place instead of
    /// replacing it, and it is never null.
    /// </summary>
    private readonly pbc::RepeatedField<string> parallelInstances_ = new pbc::RepeatedField<string>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public pbc::RepeatedField<string> ParallelInstances {
      get { return parallelInstances_; }
    }

    /// <summary>Field number for the "activation_link" field.</summary>
    public const int ActivationLinkFieldNumber = 8;
    /// <summary>
    /// Empty means unset; the field is written only when non-empty.
    /// </summary>
    private string activationLink_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string ActivationLink {
      get { return activationLink_; }
      set {
        activationLink_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "renew_link" field.</summary>
    public const int RenewLinkFieldNumber = 9;
    /// <summary>
    /// Empty means unset; MergeFrom copies it only when the source is non-empty.
    /// </summary>
    private string renewLink_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string RenewLink {
      get { return renewLink_; }
      set {
        renewLink_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "support_link" field.</summary>
    public const int SupportLinkFieldNumber = 10;
    /// <summary>
    /// Empty means unset, like the other string fields.
    /// </summary>
    private string supportLink_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string SupportLink {
      get { return supportLink_; }
      set {
        supportLink_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>
    /// Single storage slot for the source_of_units oneof; it holds a License, a LicensePool or
    /// null, and sourceOfUnitsCase_ says which, so the two must always change together.
    /// </summary>
    private object sourceOfUnits_;
    /// <summary>Enum of possible cases for the "source_of_units" oneof.</summary>
    public enum SourceOfUnitsOneofCase {
      /// <summary>
      /// None is the state when neither member is set, and it is the default value of
      /// sourceOfUnitsCase_.
      /// </summary>
      None = 0,
      /// <summary>
      /// Enum values equal the field numbers, 3 and 4, so the case maps straight onto the wire
      /// field of the active member.
      /// </summary>
      License = 3,
      LicensePool = 4,
    }
    /// <summary>
    /// Read by the getters, WriteTo, CalculateSize and GetHashCode to decide which oneof member
    /// exists.
    /// </summary>
    private SourceOfUnitsOneofCase sourceOfUnitsCase_ = SourceOfUnitsOneofCase.None;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public SourceOfUnitsOneofCase SourceOfUnitsCase {
      get { return sourceOfUnitsCase_; }
    }

    /// <summary>
    /// Resets both the case and the stored object so neither getter returns a stale member.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void ClearSourceOfUnits() {
      sourceOfUnitsCase_ = SourceOfUnitsOneofCase.None;
      sourceOfUnits_ = null;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      return Equals(other as ProductInstance);
    }

    /// <summary>
    /// Compares field by field and returns false at the first difference; reference equality
    /// short-circuits to true and null gives false.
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
      if (DisplayName != other.DisplayName) return false;
      // Comparing License and LicensePool through their getters means an inactive member counts as
      // null on both sides.
      if (!object.Equals(License, other.License)) return false;
      if (!object.Equals(LicensePool, other.LicensePool)) return false;
      if (!object.Equals(AppInstance, other.AppInstance)) return false;
      if (!object.Equals(Product, other.Product)) return false;
      // RepeatedField equality compares the entries in order, so the same strings in a different
      // order make the messages unequal.
      if(!parallelInstances_.Equals(other.parallelInstances_)) return false;
      if (ActivationLink != other.ActivationLink) return false;
      if (RenewLink != other.RenewLink) return false;
      if (SupportLink != other.SupportLink) return false;
      // Compares the oneof case explicitly, which also covers two messages whose oneof is None on
      // one side and a member on the other.
      if (SourceOfUnitsCase != other.SourceOfUnitsCase) return false;
      // Unknown fields take part in equality, so two messages whose known fields match can still
      // differ.
      return Equals(_unknownFields, other._unknownFields);
    }

    /// <summary>
    /// Combines field hashes with XOR, starting from 1. Fields at their default are skipped, so an
    /// empty message hashes to 1 XOR the hash of the empty repeated field and XOR 0 for case None.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      int hash = 1;
      // Skipping empty strings keeps the hash consistent with Equals, where an empty string and an
      // unset field are the same.
      if (Id.Length != 0) hash ^= Id.GetHashCode();
      if (DisplayName.Length != 0) hash ^= DisplayName.GetHashCode();
      // Only the active oneof member is hashed; its getter is non-null here because the case check
      // has passed.
      if (sourceOfUnitsCase_ == SourceOfUnitsOneofCase.License) hash ^= License.GetHashCode();
      if (sourceOfUnitsCase_ == SourceOfUnitsOneofCase.LicensePool) hash ^= LicensePool.GetHashCode();
      if (appInstance_ != null) hash ^= AppInstance.GetHashCode();
      if (product_ != null) hash ^= Product.GetHashCode();
      // The repeated field is always hashed, even when empty, since it is never null.
      hash ^= parallelInstances_.GetHashCode();
      if (ActivationLink.Length != 0) hash ^= ActivationLink.GetHashCode();
      if (RenewLink.Length != 0) hash ^= RenewLink.GetHashCode();
      if (SupportLink.Length != 0) hash ^= SupportLink.GetHashCode();
      // Mixing in the case number distinguishes an active member from None even when the member's
      // own hash is the same.
      hash ^= (int) sourceOfUnitsCase_;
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
    /// Writes present fields in ascending field-number order, each preceded by its tag; the rules
    /// for skipping must match CalculateSize exactly or the length prefix of an enclosing message
    /// will be wrong.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void WriteTo(pb::CodedOutputStream output) {
      if (Id.Length != 0) {
        // Tag 10 is field 1 with wire type 2 (1 << 3 | 2); the string follows as a length prefix
        // and UTF-8 bytes.
        output.WriteRawTag(10);
        output.WriteString(Id);
      }
      if (DisplayName.Length != 0) {
        output.WriteRawTag(18);
        output.WriteString(DisplayName);
      }
      // Only the active oneof member is written, as tag 26 for field 3 or tag 34 for field 4, each
      // length-delimited.
      if (sourceOfUnitsCase_ == SourceOfUnitsOneofCase.License) {
        output.WriteRawTag(26);
        output.WriteMessage(License);
      }
      if (sourceOfUnitsCase_ == SourceOfUnitsOneofCase.LicensePool) {
        output.WriteRawTag(34);
        output.WriteMessage(LicensePool);
      }
      if (appInstance_ != null) {
        output.WriteRawTag(42);
        output.WriteMessage(AppInstance);
      }
      if (product_ != null) {
        output.WriteRawTag(50);
        output.WriteMessage(Product);
      }
      // The codec writes tag 58 before each entry and writes nothing for an empty list.
      parallelInstances_.WriteTo(output, _repeated_parallelInstances_codec);
      if (ActivationLink.Length != 0) {
        output.WriteRawTag(66);
        output.WriteString(ActivationLink);
      }
      if (RenewLink.Length != 0) {
        output.WriteRawTag(74);
        output.WriteString(RenewLink);
      }
      if (SupportLink.Length != 0) {
        output.WriteRawTag(82);
        output.WriteString(SupportLink);
      }
      // Unknown fields are written last, after all known fields, so unrecognised data from the
      // input is preserved.
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    /// <summary>
    /// Adds up the encoded length using the same conditions as WriteTo. Every tag here costs one
    /// byte because field numbers 1 to 15 with any wire type fit in a single varint byte. Example:
    /// Id "abc" alone gives 1 + (1 length byte + 3) = 5.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      int size = 0;
      if (Id.Length != 0) {
        // ComputeStringSize counts the length prefix plus the UTF-8 bytes, so non-ASCII characters
        // add more than one byte each.
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Id);
      }
      if (DisplayName.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(DisplayName);
      }
      if (sourceOfUnitsCase_ == SourceOfUnitsOneofCase.License) {
        // ComputeMessageSize includes the nested message's own length prefix, so the nested
        // CalculateSize runs every time this does.
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(License);
      }
      if (sourceOfUnitsCase_ == SourceOfUnitsOneofCase.LicensePool) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(LicensePool);
      }
      if (appInstance_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(AppInstance);
      }
      if (product_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Product);
      }
      // The repeated field's size already includes one tag per entry.
      size += parallelInstances_.CalculateSize(_repeated_parallelInstances_codec);
      if (ActivationLink.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(ActivationLink);
      }
      if (RenewLink.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(RenewLink);
      }
      if (SupportLink.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(SupportLink);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    /// <summary>
    /// Merges other into this message without replacing it: non-empty strings overwrite, present
    /// sub-messages merge recursively, repeated entries are appended, and a null argument does
    /// nothing.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(ProductInstance other) {
      if (other == null) {
        return;
      }
      // An empty source string is treated as unset, so merging can never clear a value. Example:
      // this.Id "a" merged with other.Id "" keeps "a".
      if (other.Id.Length != 0) {
        Id = other.Id;
      }
      if (other.DisplayName.Length != 0) {
        DisplayName = other.DisplayName;
      }
      // The target sub-message is created empty only when missing and is then merged into, so
      // fields already set in it survive unless the source overrides them.
      if (other.appInstance_ != null) {
        if (appInstance_ == null) {
          appInstance_ = new global::Zalsarel.Licensing.ProductInstance.Types.ApplicationInstallation();
        }
        AppInstance.MergeFrom(other.AppInstance);
      }
      if (other.product_ != null) {
        if (product_ == null) {
          product_ = new global::Zalsarel.Product();
        }
        Product.MergeFrom(other.Product);
      }
      // Appends rather than replaces, so duplicates are kept. Example: ["x"] merged with ["x","y"]
      // gives ["x","x","y"].
      parallelInstances_.Add(other.parallelInstances_);
      if (other.ActivationLink.Length != 0) {
        ActivationLink = other.ActivationLink;
      }
      if (other.RenewLink.Length != 0) {
        RenewLink = other.RenewLink;
      }
      if (other.SupportLink.Length != 0) {
        SupportLink = other.SupportLink;
      }
      // A License in other merges into this License only if the current case is License; otherwise
      // the getter returns null, a new License replaces whatever the oneof held, and then other's
      // License is merged into it.
      switch (other.SourceOfUnitsCase) {
        case SourceOfUnitsOneofCase.License:
          if (License == null) {
            License = new global::Zalsarel.Licensing.License();
          }
          License.MergeFrom(other.License);
          break;
        case SourceOfUnitsOneofCase.LicensePool:
          if (LicensePool == null) {
            LicensePool = new global::Zalsarel.Licensing.LicensePool();
          }
          LicensePool.MergeFrom(other.LicensePool);
          break;
      }

      // MergeFrom on the unknown-field set returns the combined set, which may be a new object, so
      // it is stored back here.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    /// <summary>
    /// Reads tagged fields until ReadTag returns 0, which happens at the end of the stream or of
    /// the enclosing message's length; a field that appears more than once follows normal protobuf
    /// rules, where the last scalar wins and messages merge.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      // Each tag packs field number and wire type as (field << 3) | type, so switching on the full
      // tag also rejects a known field number with an unexpected wire type, which goes to the
      // default branch.
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            // Anything unrecognised, including a known number with the wrong wire type, is stored
            // instead of dropped.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          // Tag 10 is field 1, length-delimited.
          case 10: {
            Id = input.ReadString();
            break;
          }
          case 18: {
            DisplayName = input.ReadString();
            break;
          }
          // Tag 26 is field 3, License in the oneof. A fresh builder is merged from the current
          // License only if that member is active, so a repeated License field merges while a
          // License that follows a LicensePool replaces it.
          case 26: {
            global::Zalsarel.Licensing.License subBuilder = new global::Zalsarel.Licensing.License();
            // Checks the case before touching the License getter, since the getter returns null
            // when another member is active.
            if (sourceOfUnitsCase_ == SourceOfUnitsOneofCase.License) {
              subBuilder.MergeFrom(License);
            }
            input.ReadMessage(subBuilder);
            // The setter records the case as License, replacing any LicensePool read earlier.
            License = subBuilder;
            break;
          }
          case 34: {
            global::Zalsarel.Licensing.LicensePool subBuilder = new global::Zalsarel.Licensing.LicensePool();
            if (sourceOfUnitsCase_ == SourceOfUnitsOneofCase.LicensePool) {
              subBuilder.MergeFrom(LicensePool);
            }
            input.ReadMessage(subBuilder);
            LicensePool = subBuilder;
            break;
          }
          // Tag 42 is field 5; reading into the existing object merges repeated occurrences
          // instead of replacing them.
          case 42: {
            if (appInstance_ == null) {
              appInstance_ = new global::Zalsarel.Licensing.ProductInstance.Types.ApplicationInstallation();
            }
            input.ReadMessage(appInstance_);
            break;
          }
          case 50: {
            if (product_ == null) {
              product_ = new global::Zalsarel.Product();
            }
            input.ReadMessage(product_);
            break;
          }
          // Tag 58 is field 7; each occurrence adds one string to the list.
          case 58: {
            parallelInstances_.AddEntriesFrom(input, _repeated_parallelInstances_codec);
            break;
          }
          case 66: {
            ActivationLink = input.ReadString();
            break;
          }
          case 74: {
            RenewLink = input.ReadString();
            break;
          }
          case 82: {
            SupportLink = input.ReadString();
            break;
          }
        }
      }
    }

    #region Nested types
    /// <summary>Container for nested types declared in the ProductInstance message type.</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static partial class Types {
      public sealed partial class ApplicationInstallation : pb::IMessage<ApplicationInstallation> {
        /// <summary>
        /// Parser for the nested installation message; it starts from an empty instance and fills
        /// it from the stream.
        /// </summary>
        private static readonly pb::MessageParser<ApplicationInstallation> _parser = new pb::MessageParser<ApplicationInstallation>(() => new ApplicationInstallation());
        private pb::UnknownFieldSet _unknownFields;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public static pb::MessageParser<ApplicationInstallation> Parser { get { return _parser; } }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public static pbr::MessageDescriptor Descriptor {
          // Index 0 among the nested types because this type is the first nested entry registered
          // for ProductInstance in the holder.
          get { return global::Zalsarel.Licensing.ProductInstance.Descriptor.NestedTypes[0]; }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        pbr::MessageDescriptor pb::IMessage.Descriptor {
          get { return Descriptor; }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public ApplicationInstallation() {
        }


        /// <summary>
        /// Clones each present sub-message and leaves absent ones null, so the copy shares no
        /// mutable state with the source.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public ApplicationInstallation(ApplicationInstallation other) : this() {
          application_ = other.application_ != null ? other.application_.Clone() : null;
          applicationVersion_ = other.applicationVersion_ != null ? other.applicationVersion_.Clone() : null;
          device_ = other.device_ != null ? other.device_.Clone() : null;
          _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public ApplicationInstallation Clone() {
          return new ApplicationInstallation(this);
        }

        /// <summary>Field number for the "application" field.</summary>
        public const int ApplicationFieldNumber = 1;
        private global::Zalsarel.Application application_;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public global::Zalsarel.Application Application {
          get { return application_; }
          set {
            application_ = value;
          }
        }

        /// <summary>Field number for the "application_version" field.</summary>
        public const int ApplicationVersionFieldNumber = 2;
        private global::Zalsarel.Application.Types.Version applicationVersion_;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public global::Zalsarel.Application.Types.Version ApplicationVersion {
          get { return applicationVersion_; }
          set {
            applicationVersion_ = value;
          }
        }

        /// <summary>Field number for the "device" field.</summary>
        public const int DeviceFieldNumber = 3;
        private global::Zalsarel.Device device_;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public global::Zalsarel.Device Device {
          get { return device_; }
          set {
            device_ = value;
          }
        }

        /// <summary>
        /// Forwards to the typed Equals; any other type becomes null and compares unequal.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public override bool Equals(object other) {
          return Equals(other as ApplicationInstallation);
        }

        /// <summary>
        /// Sub-messages are compared with object.Equals, so two nulls are equal and a null never
        /// equals an empty message.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public bool Equals(ApplicationInstallation other) {
          if (ReferenceEquals(other, null)) {
            return false;
          }
          if (ReferenceEquals(other, this)) {
            return true;
          }
          if (!object.Equals(Application, other.Application)) return false;
          if (!object.Equals(ApplicationVersion, other.ApplicationVersion)) return false;
          if (!object.Equals(Device, other.Device)) return false;
          return Equals(_unknownFields, other._unknownFields);
        }

        /// <summary>
        /// XOR of the present sub-message hashes, starting from 1, consistent with Equals.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public override int GetHashCode() {
          int hash = 1;
          if (application_ != null) hash ^= Application.GetHashCode();
          if (applicationVersion_ != null) hash ^= ApplicationVersion.GetHashCode();
          if (device_ != null) hash ^= Device.GetHashCode();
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
        /// Writes Application, ApplicationVersion and Device with tags 10, 18 and 26, fields 1 to
        /// 3, all length-delimited, skipping null ones.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public void WriteTo(pb::CodedOutputStream output) {
          if (application_ != null) {
            output.WriteRawTag(10);
            output.WriteMessage(Application);
          }
          if (applicationVersion_ != null) {
            output.WriteRawTag(18);
            output.WriteMessage(ApplicationVersion);
          }
          if (device_ != null) {
            output.WriteRawTag(26);
            output.WriteMessage(Device);
          }
          if (_unknownFields != null) {
            _unknownFields.WriteTo(output);
          }
        }

        /// <summary>
        /// Mirrors WriteTo: 1 tag byte plus the length-prefixed size for each present sub-message.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public int CalculateSize() {
          int size = 0;
          if (application_ != null) {
            size += 1 + pb::CodedOutputStream.ComputeMessageSize(Application);
          }
          if (applicationVersion_ != null) {
            size += 1 + pb::CodedOutputStream.ComputeMessageSize(ApplicationVersion);
          }
          if (device_ != null) {
            size += 1 + pb::CodedOutputStream.ComputeMessageSize(Device);
          }
          if (_unknownFields != null) {
            size += _unknownFields.CalculateSize();
          }
          return size;
        }

        /// <summary>
        /// Merges each present sub-message from other into this one, creating an empty target first
        /// when it is missing; a null other is ignored.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public void MergeFrom(ApplicationInstallation other) {
          if (other == null) {
            return;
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
          if (other.device_ != null) {
            if (device_ == null) {
              device_ = new global::Zalsarel.Device();
            }
            Device.MergeFrom(other.Device);
          }
          _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
        }

        /// <summary>
        /// Reads tags 10, 18 and 26 into their sub-messages, creating each on first sight so a
        /// repeated occurrence merges into the same object.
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
                if (application_ == null) {
                  application_ = new global::Zalsarel.Application();
                }
                input.ReadMessage(application_);
                break;
              }
              case 18: {
                if (applicationVersion_ == null) {
                  applicationVersion_ = new global::Zalsarel.Application.Types.Version();
                }
                input.ReadMessage(applicationVersion_);
                break;
              }
              case 26: {
                if (device_ == null) {
                  device_ = new global::Zalsarel.Device();
                }
                input.ReadMessage(device_);
                break;
              }
            }
          }
        }

      }

      public sealed partial class Authenticators : pb::IMessage<Authenticators> {
        /// <summary>
        /// Parser for the nested Authenticators message.
        /// </summary>
        private static readonly pb::MessageParser<Authenticators> _parser = new pb::MessageParser<Authenticators>(() => new Authenticators());
        private pb::UnknownFieldSet _unknownFields;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public static pb::MessageParser<Authenticators> Parser { get { return _parser; } }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public static pbr::MessageDescriptor Descriptor {
          // Index 1 among ProductInstance's nested types, matching the second nested entry in the
          // holder's registration order.
          get { return global::Zalsarel.Licensing.ProductInstance.Descriptor.NestedTypes[1]; }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        pbr::MessageDescriptor pb::IMessage.Descriptor {
          get { return Descriptor; }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public Authenticators() {
        }


        /// <summary>
        /// Both fields are immutable strings, so assigning them is a full copy.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public Authenticators(Authenticators other) : this() {
          id_ = other.id_;
          secret_ = other.secret_;
          _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public Authenticators Clone() {
          return new Authenticators(this);
        }

        /// <summary>Field number for the "id" field.</summary>
        public const int IdFieldNumber = 1;
        /// <summary>
        /// Starts empty; it is written as tag 10 only when non-empty.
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
        /// <summary>
        /// Starts empty; it is written as tag 18, field 2 length-delimited, only when non-empty.
        /// </summary>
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
          return Equals(other as Authenticators);
        }

        /// <summary>
        /// Compares Id, Secret and unknown fields with ordinal string equality.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public bool Equals(Authenticators other) {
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

        /// <summary>
        /// Empty strings are left out of the hash, matching the default-as-unset rule.
        /// </summary>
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
        /// Writes Id then Secret, each only when non-empty, followed by any unknown fields.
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

        /// <summary>
        /// 1 tag byte plus the length-prefixed UTF-8 size for each non-empty string. Example:
        /// Secret of 200 ASCII characters costs 1 + 2 + 200 = 203, since a length of 200 needs a
        /// 2-byte varint.
        /// </summary>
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
        /// Copies non-empty strings only, so merging an empty source leaves current values in
        /// place.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public void MergeFrom(Authenticators other) {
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
        /// Tag 10 reads Id and tag 18 reads Secret; a later occurrence overwrites an earlier one.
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

    }
    #endregion

  }

  public sealed partial class PermissionsStates : pb::IMessage<PermissionsStates> {
    /// <summary>
    /// Parser for PermissionsStates; it builds an empty instance and merges the stream into it.
    /// </summary>
    private static readonly pb::MessageParser<PermissionsStates> _parser = new pb::MessageParser<PermissionsStates>(() => new PermissionsStates());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<PermissionsStates> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      // Index 1 in MessageTypes because PermissionsStates is the second top-level type registered
      // in the holder.
      get { return global::Zalsarel.Licensing.ProductInstanceReflection.Descriptor.MessageTypes[1]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public PermissionsStates() {
    }


    /// <summary>
    /// The number is copied by value and ActualState is cloned deeply when present.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public PermissionsStates(PermissionsStates other) : this() {
      checkAfter_ = other.checkAfter_;
      actualState_ = other.actualState_ != null ? other.actualState_.Clone() : null;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public PermissionsStates Clone() {
      return new PermissionsStates(this);
    }

    /// <summary>Field number for the "check_after" field.</summary>
    public const int CheckAfterFieldNumber = 1;
    /// <summary>
    /// Zero means unset: the value is written, hashed and merged only when non-zero.
    /// </summary>
    private ulong checkAfter_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public ulong CheckAfter {
      get { return checkAfter_; }
      set {
        checkAfter_ = value;
      }
    }

    /// <summary>Field number for the "actual_state" field.</summary>
    public const int ActualStateFieldNumber = 2;
    /// <summary>
    /// Null means absent; parsing and merging create it on demand.
    /// </summary>
    private global::Zalsarel.Licensing.PermissionsStates.Types.State actualState_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::Zalsarel.Licensing.PermissionsStates.Types.State ActualState {
      get { return actualState_; }
      set {
        actualState_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      return Equals(other as PermissionsStates);
    }

    /// <summary>
    /// Compares CheckAfter numerically, then ActualState through its own Equals, then unknown
    /// fields.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(PermissionsStates other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (CheckAfter != other.CheckAfter) return false;
      if (!object.Equals(ActualState, other.ActualState)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    /// <summary>
    /// Zero CheckAfter and a null ActualState add nothing, so an empty message hashes to 1 when it
    /// has no unknown fields.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      int hash = 1;
      if (CheckAfter != 0UL) hash ^= CheckAfter.GetHashCode();
      if (actualState_ != null) hash ^= ActualState.GetHashCode();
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
    /// Writes CheckAfter as a varint under tag 8, then ActualState under tag 18, then unknown
    /// fields.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void WriteTo(pb::CodedOutputStream output) {
      if (CheckAfter != 0UL) {
        // Tag 8 is field 1 with wire type 0, a varint (1 << 3 | 0).
        output.WriteRawTag(8);
        output.WriteUInt64(CheckAfter);
      }
      if (actualState_ != null) {
        output.WriteRawTag(18);
        output.WriteMessage(ActualState);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    /// <summary>
    /// Uses the same non-zero and non-null conditions as WriteTo so the two stay in step.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      int size = 0;
      if (CheckAfter != 0UL) {
        // A varint takes 7 bits per byte, so the value costs 1 to 10 bytes. Example: 300 needs 2
        // bytes, giving 1 + 2 = 3.
        size += 1 + pb::CodedOutputStream.ComputeUInt64Size(CheckAfter);
      }
      if (actualState_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(ActualState);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    /// <summary>
    /// A non-zero CheckAfter overwrites, and ActualState merges recursively into an existing or
    /// newly created State; a null argument is ignored.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(PermissionsStates other) {
      if (other == null) {
        return;
      }
      // Zero counts as unset, so a merge can never reset CheckAfter back to zero.
      if (other.CheckAfter != 0UL) {
        CheckAfter = other.CheckAfter;
      }
      if (other.actualState_ != null) {
        if (actualState_ == null) {
          actualState_ = new global::Zalsarel.Licensing.PermissionsStates.Types.State();
        }
        ActualState.MergeFrom(other.ActualState);
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    /// <summary>
    /// Reads tag 8 as an unsigned varint and tag 18 into ActualState; other tags go to the
    /// unknown-field set.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          // A repeated field 1 simply overwrites, so the last value in the stream wins.
          case 8: {
            CheckAfter = input.ReadUInt64();
            break;
          }
          case 18: {
            if (actualState_ == null) {
              actualState_ = new global::Zalsarel.Licensing.PermissionsStates.Types.State();
            }
            input.ReadMessage(actualState_);
            break;
          }
        }
      }
    }

    #region Nested types
    /// <summary>Container for nested types declared in the PermissionsStates message type.</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static partial class Types {
      /// <summary>
      /// Values are carried on the wire as plain integers; the OriginalName attributes keep the
      /// upper-case names used in the descriptor and in JSON output.
      /// </summary>
      public enum LicenseDescription {
        /// <summary>
        /// Zero is the default, so a DisplayInfo with Hide never writes field 9 and reads back as
        /// Hide.
        /// </summary>
        [pbr::OriginalName("HIDE")] Hide = 0,
        [pbr::OriginalName("FULL")] Full = 1,
        [pbr::OriginalName("TRIAL")] Trial = 2,
        [pbr::OriginalName("NOT_FOR_RESALE")] NotForResale = 3,
        [pbr::OriginalName("MULTIPLE")] Multiple = 4,
      }

      public sealed partial class DisplayInfo : pb::IMessage<DisplayInfo> {
        /// <summary>
        /// Parser for DisplayInfo.
        /// </summary>
        private static readonly pb::MessageParser<DisplayInfo> _parser = new pb::MessageParser<DisplayInfo>(() => new DisplayInfo());
        private pb::UnknownFieldSet _unknownFields;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public static pb::MessageParser<DisplayInfo> Parser { get { return _parser; } }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public static pbr::MessageDescriptor Descriptor {
          // Index 0 among PermissionsStates' nested types, matching the first nested entry
          // registered in the holder.
          get { return global::Zalsarel.Licensing.PermissionsStates.Descriptor.NestedTypes[0]; }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        pbr::MessageDescriptor pb::IMessage.Descriptor {
          get { return Descriptor; }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public DisplayInfo() {
        }


        /// <summary>
        /// Copies the seven strings, the enum and the number by value and clones LicenseModel when
        /// present, producing a fully independent copy.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public DisplayInfo(DisplayInfo other) : this() {
          licenseId_ = other.licenseId_;
          licensePoolId_ = other.licensePoolId_;
          username_ = other.username_;
          company_ = other.company_;
          site_ = other.site_;
          mspCompany_ = other.mspCompany_;
          mspCustomer_ = other.mspCustomer_;
          // LicenseModel is the only message-typed field here, so it is the only one that needs
          // Clone.
          licenseModel_ = other.licenseModel_ != null ? other.licenseModel_.Clone() : null;
          licenseDescription_ = other.licenseDescription_;
          expirationDate_ = other.expirationDate_;
          _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public DisplayInfo Clone() {
          return new DisplayInfo(this);
        }

        /// <summary>Field number for the "license_id" field.</summary>
        public const int LicenseIdFieldNumber = 1;
        private string licenseId_ = "";
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public string LicenseId {
          get { return licenseId_; }
          set {
            licenseId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
          }
        }

        /// <summary>Field number for the "license_pool_id" field.</summary>
        public const int LicensePoolIdFieldNumber = 2;
        private string licensePoolId_ = "";
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public string LicensePoolId {
          get { return licensePoolId_; }
          set {
            licensePoolId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
          }
        }

        /// <summary>Field number for the "username" field.</summary>
        public const int UsernameFieldNumber = 3;
        private string username_ = "";
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public string Username {
          get { return username_; }
          set {
            username_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
          }
        }

        /// <summary>Field number for the "company" field.</summary>
        public const int CompanyFieldNumber = 4;
        private string company_ = "";
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public string Company {
          get { return company_; }
          set {
            company_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
          }
        }

        /// <summary>Field number for the "site" field.</summary>
        public const int SiteFieldNumber = 5;
        private string site_ = "";
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public string Site {
          get { return site_; }
          set {
            site_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
          }
        }

        /// <summary>Field number for the "msp_company" field.</summary>
        public const int MspCompanyFieldNumber = 6;
        private string mspCompany_ = "";
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public string MspCompany {
          get { return mspCompany_; }
          set {
            mspCompany_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
          }
        }

        /// <summary>Field number for the "msp_customer" field.</summary>
        public const int MspCustomerFieldNumber = 7;
        private string mspCustomer_ = "";
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public string MspCustomer {
          get { return mspCustomer_; }
          set {
            mspCustomer_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
          }
        }

        /// <summary>Field number for the "license_model" field.</summary>
        public const int LicenseModelFieldNumber = 8;
        /// <summary>
        /// Null means absent; it is written under tag 66, field 8 length-delimited, only when set.
        /// </summary>
        private global::Zalsarel.Licensing.License.Types.Model licenseModel_;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public global::Zalsarel.Licensing.License.Types.Model LicenseModel {
          get { return licenseModel_; }
          set {
            licenseModel_ = value;
          }
        }

        /// <summary>Field number for the "license_description" field.</summary>
        public const int LicenseDescriptionFieldNumber = 9;
        /// <summary>
        /// Initialised to 0, the enum's default, so an unset field reads as Hide.
        /// </summary>
        private global::Zalsarel.Licensing.PermissionsStates.Types.LicenseDescription licenseDescription_ = 0;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public global::Zalsarel.Licensing.PermissionsStates.Types.LicenseDescription LicenseDescription {
          get { return licenseDescription_; }
          set {
            licenseDescription_ = value;
          }
        }

        /// <summary>Field number for the "expiration_date" field.</summary>
        public const int ExpirationDateFieldNumber = 10;
        /// <summary>
        /// Zero means unset; it is written under tag 80, field 10 varint, only when non-zero.
        /// </summary>
        private ulong expirationDate_;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public ulong ExpirationDate {
          get { return expirationDate_; }
          set {
            expirationDate_ = value;
          }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public override bool Equals(object other) {
          return Equals(other as DisplayInfo);
        }

        /// <summary>
        /// Compares every field in declaration order and returns at the first mismatch;
        /// LicenseModel uses object.Equals so null matches only null.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public bool Equals(DisplayInfo other) {
          if (ReferenceEquals(other, null)) {
            return false;
          }
          if (ReferenceEquals(other, this)) {
            return true;
          }
          if (LicenseId != other.LicenseId) return false;
          if (LicensePoolId != other.LicensePoolId) return false;
          if (Username != other.Username) return false;
          if (Company != other.Company) return false;
          if (Site != other.Site) return false;
          if (MspCompany != other.MspCompany) return false;
          if (MspCustomer != other.MspCustomer) return false;
          if (!object.Equals(LicenseModel, other.LicenseModel)) return false;
          if (LicenseDescription != other.LicenseDescription) return false;
          if (ExpirationDate != other.ExpirationDate) return false;
          return Equals(_unknownFields, other._unknownFields);
        }

        /// <summary>
        /// XOR of the hashes of the non-default fields, starting from 1, matching the
        /// default-as-unset rule in Equals.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public override int GetHashCode() {
          int hash = 1;
          if (LicenseId.Length != 0) hash ^= LicenseId.GetHashCode();
          if (LicensePoolId.Length != 0) hash ^= LicensePoolId.GetHashCode();
          if (Username.Length != 0) hash ^= Username.GetHashCode();
          if (Company.Length != 0) hash ^= Company.GetHashCode();
          if (Site.Length != 0) hash ^= Site.GetHashCode();
          if (MspCompany.Length != 0) hash ^= MspCompany.GetHashCode();
          if (MspCustomer.Length != 0) hash ^= MspCustomer.GetHashCode();
          if (licenseModel_ != null) hash ^= LicenseModel.GetHashCode();
          // An enum value of 0 (Hide) is skipped, like other default scalars.
          if (LicenseDescription != 0) hash ^= LicenseDescription.GetHashCode();
          if (ExpirationDate != 0UL) hash ^= ExpirationDate.GetHashCode();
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
        /// Writes the ten fields in field-number order, tags 10 through 80, skipping empty strings,
        /// a null model, Hide and zero.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public void WriteTo(pb::CodedOutputStream output) {
          if (LicenseId.Length != 0) {
            output.WriteRawTag(10);
            output.WriteString(LicenseId);
          }
          if (LicensePoolId.Length != 0) {
            output.WriteRawTag(18);
            output.WriteString(LicensePoolId);
          }
          if (Username.Length != 0) {
            output.WriteRawTag(26);
            output.WriteString(Username);
          }
          if (Company.Length != 0) {
            output.WriteRawTag(34);
            output.WriteString(Company);
          }
          if (Site.Length != 0) {
            output.WriteRawTag(42);
            output.WriteString(Site);
          }
          if (MspCompany.Length != 0) {
            output.WriteRawTag(50);
            output.WriteString(MspCompany);
          }
          if (MspCustomer.Length != 0) {
            output.WriteRawTag(58);
            output.WriteString(MspCustomer);
          }
          if (licenseModel_ != null) {
            output.WriteRawTag(66);
            output.WriteMessage(LicenseModel);
          }
          if (LicenseDescription != 0) {
            // Tag 72 is field 9 with wire type 0; the enum is written as its integer value, so an
            // out-of-range value read earlier is written back unchanged.
            output.WriteRawTag(72);
            output.WriteEnum((int) LicenseDescription);
          }
          if (ExpirationDate != 0UL) {
            // Tag 80 is field 10 as a varint.
            output.WriteRawTag(80);
            output.WriteUInt64(ExpirationDate);
          }
          if (_unknownFields != null) {
            _unknownFields.WriteTo(output);
          }
        }

        /// <summary>
        /// Every field costs one tag byte plus its encoded body, matching WriteTo's conditions.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public int CalculateSize() {
          int size = 0;
          if (LicenseId.Length != 0) {
            size += 1 + pb::CodedOutputStream.ComputeStringSize(LicenseId);
          }
          if (LicensePoolId.Length != 0) {
            size += 1 + pb::CodedOutputStream.ComputeStringSize(LicensePoolId);
          }
          if (Username.Length != 0) {
            size += 1 + pb::CodedOutputStream.ComputeStringSize(Username);
          }
          if (Company.Length != 0) {
            size += 1 + pb::CodedOutputStream.ComputeStringSize(Company);
          }
          if (Site.Length != 0) {
            size += 1 + pb::CodedOutputStream.ComputeStringSize(Site);
          }
          if (MspCompany.Length != 0) {
            size += 1 + pb::CodedOutputStream.ComputeStringSize(MspCompany);
          }
          if (MspCustomer.Length != 0) {
            size += 1 + pb::CodedOutputStream.ComputeStringSize(MspCustomer);
          }
          if (licenseModel_ != null) {
            size += 1 + pb::CodedOutputStream.ComputeMessageSize(LicenseModel);
          }
          if (LicenseDescription != 0) {
            // ComputeEnumSize sizes the int as a varint, so the values 1 to 4 cost one byte, 2
            // with the tag.
            size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) LicenseDescription);
          }
          if (ExpirationDate != 0UL) {
            size += 1 + pb::CodedOutputStream.ComputeUInt64Size(ExpirationDate);
          }
          if (_unknownFields != null) {
            size += _unknownFields.CalculateSize();
          }
          return size;
        }

        /// <summary>
        /// Merges only non-default values from other, so empty strings, Hide and zero never
        /// overwrite what is set; LicenseModel merges recursively.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public void MergeFrom(DisplayInfo other) {
          if (other == null) {
            return;
          }
          if (other.LicenseId.Length != 0) {
            LicenseId = other.LicenseId;
          }
          if (other.LicensePoolId.Length != 0) {
            LicensePoolId = other.LicensePoolId;
          }
          if (other.Username.Length != 0) {
            Username = other.Username;
          }
          if (other.Company.Length != 0) {
            Company = other.Company;
          }
          if (other.Site.Length != 0) {
            Site = other.Site;
          }
          if (other.MspCompany.Length != 0) {
            MspCompany = other.MspCompany;
          }
          if (other.MspCustomer.Length != 0) {
            MspCustomer = other.MspCustomer;
          }
          // An absent target model is created empty before merging, so an existing model keeps
          // fields the source leaves unset.
          if (other.licenseModel_ != null) {
            if (licenseModel_ == null) {
              licenseModel_ = new global::Zalsarel.Licensing.License.Types.Model();
            }
            LicenseModel.MergeFrom(other.LicenseModel);
          }
          // Hide cannot be merged in, since 0 is treated as unset.
          if (other.LicenseDescription != 0) {
            LicenseDescription = other.LicenseDescription;
          }
          if (other.ExpirationDate != 0UL) {
            ExpirationDate = other.ExpirationDate;
          }
          _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
        }

        /// <summary>
        /// Reads each tag into its field; strings and scalars overwrite on repeat, while
        /// LicenseModel merges into the same object.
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
                LicenseId = input.ReadString();
                break;
              }
              case 18: {
                LicensePoolId = input.ReadString();
                break;
              }
              case 26: {
                Username = input.ReadString();
                break;
              }
              case 34: {
                Company = input.ReadString();
                break;
              }
              case 42: {
                Site = input.ReadString();
                break;
              }
              case 50: {
                MspCompany = input.ReadString();
                break;
              }
              case 58: {
                MspCustomer = input.ReadString();
                break;
              }
              case 66: {
                if (licenseModel_ == null) {
                  licenseModel_ = new global::Zalsarel.Licensing.License.Types.Model();
                }
                input.ReadMessage(licenseModel_);
                break;
              }
              case 72: {
                // The integer from ReadEnum is cast directly, so numbers outside 0 to 4 are stored
                // as they are and not routed to the unknown-field set.
                licenseDescription_ = (global::Zalsarel.Licensing.PermissionsStates.Types.LicenseDescription) input.ReadEnum();
                break;
              }
              case 80: {
                // Tag 80 reads field 10 as an unsigned varint; a later occurrence overwrites.
                ExpirationDate = input.ReadUInt64();
                break;
              }
            }
          }
        }

      }

      public sealed partial class Feature : pb::IMessage<Feature> {
        /// <summary>
        /// Parser for Feature; the State codec uses it to build each list entry.
        /// </summary>
        private static readonly pb::MessageParser<Feature> _parser = new pb::MessageParser<Feature>(() => new Feature());
        private pb::UnknownFieldSet _unknownFields;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public static pb::MessageParser<Feature> Parser { get { return _parser; } }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public static pbr::MessageDescriptor Descriptor {
          // Index 1 among PermissionsStates' nested types, matching registration order.
          get { return global::Zalsarel.Licensing.PermissionsStates.Descriptor.NestedTypes[1]; }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        pbr::MessageDescriptor pb::IMessage.Descriptor {
          get { return Descriptor; }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public Feature() {
        }


        /// <summary>
        /// Id is an immutable string, so the copy shares it without risk.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public Feature(Feature other) : this() {
          id_ = other.id_;
          _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public Feature Clone() {
          return new Feature(this);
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

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public override bool Equals(object other) {
          return Equals(other as Feature);
        }

        /// <summary>
        /// Equal when Id and the unknown fields match.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public bool Equals(Feature other) {
          if (ReferenceEquals(other, null)) {
            return false;
          }
          if (ReferenceEquals(other, this)) {
            return true;
          }
          if (Id != other.Id) return false;
          return Equals(_unknownFields, other._unknownFields);
        }

        /// <summary>
        /// The empty Id is left out, so a default Feature hashes to 1 when it has no unknown
        /// fields.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public override int GetHashCode() {
          int hash = 1;
          if (Id.Length != 0) hash ^= Id.GetHashCode();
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
        /// Writes Id under tag 10 when non-empty, then any unknown fields; an empty Feature writes
        /// no bytes.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public void WriteTo(pb::CodedOutputStream output) {
          if (Id.Length != 0) {
            output.WriteRawTag(10);
            output.WriteString(Id);
          }
          if (_unknownFields != null) {
            _unknownFields.WriteTo(output);
          }
        }

        /// <summary>
        /// 1 tag byte plus the length-prefixed Id, or 0 for an empty Id.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public int CalculateSize() {
          int size = 0;
          if (Id.Length != 0) {
            size += 1 + pb::CodedOutputStream.ComputeStringSize(Id);
          }
          if (_unknownFields != null) {
            size += _unknownFields.CalculateSize();
          }
          return size;
        }

        /// <summary>
        /// A non-empty Id overwrites; an empty one is ignored.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public void MergeFrom(Feature other) {
          if (other == null) {
            return;
          }
          if (other.Id.Length != 0) {
            Id = other.Id;
          }
          _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
        }

        /// <summary>
        /// Only tag 10 is known; everything else goes to the unknown-field set.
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
            }
          }
        }

      }

      public sealed partial class State : pb::IMessage<State> {
        /// <summary>
        /// Parser for State.
        /// </summary>
        private static readonly pb::MessageParser<State> _parser = new pb::MessageParser<State>(() => new State());
        private pb::UnknownFieldSet _unknownFields;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public static pb::MessageParser<State> Parser { get { return _parser; } }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public static pbr::MessageDescriptor Descriptor {
          // Index 2 among PermissionsStates' nested types, the third nested entry registered in
          // the holder.
          get { return global::Zalsarel.Licensing.PermissionsStates.Descriptor.NestedTypes[2]; }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        pbr::MessageDescriptor pb::IMessage.Descriptor {
          get { return Descriptor; }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public State() {
        }


        /// <summary>
        /// Deep copy: DisplayInfo is cloned when present, and the feature list is cloned, which
        /// clones each Feature.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public State(State other) : this() {
          displayInfo_ = other.displayInfo_ != null ? other.displayInfo_.Clone() : null;
          // The list is never null, so it is cloned unconditionally.
          feature_ = other.feature_.Clone();
          _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public State Clone() {
          return new State(this);
        }

        /// <summary>Field number for the "display_info" field.</summary>
        public const int DisplayInfoFieldNumber = 1;
        /// <summary>
        /// Null means absent; it is written under tag 10 only when set.
        /// </summary>
        private global::Zalsarel.Licensing.PermissionsStates.Types.DisplayInfo displayInfo_;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public global::Zalsarel.Licensing.PermissionsStates.Types.DisplayInfo DisplayInfo {
          get { return displayInfo_; }
          set {
            displayInfo_ = value;
          }
        }

        /// <summary>Field number for the "feature" field.</summary>
        public const int FeatureFieldNumber = 2;
        /// <summary>
        /// Tag 18 is field 2 length-delimited; each Feature is written as its own tagged,
        /// length-prefixed entry and parsed through Feature.Parser.
        /// </summary>
        private static readonly pb::FieldCodec<global::Zalsarel.Licensing.PermissionsStates.Types.Feature> _repeated_feature_codec
            = pb::FieldCodec.ForMessage(18, global::Zalsarel.Licensing.PermissionsStates.Types.Feature.Parser);
        /// <summary>
        /// Readonly and exposed through a getter only, so callers change the list in place.
        /// </summary>
        private readonly pbc::RepeatedField<global::Zalsarel.Licensing.PermissionsStates.Types.Feature> feature_ = new pbc::RepeatedField<global::Zalsarel.Licensing.PermissionsStates.Types.Feature>();
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public pbc::RepeatedField<global::Zalsarel.Licensing.PermissionsStates.Types.Feature> Feature {
          get { return feature_; }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public override bool Equals(object other) {
          return Equals(other as State);
        }

        /// <summary>
        /// DisplayInfo is compared by value, then the feature lists entry by entry in order.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public bool Equals(State other) {
          if (ReferenceEquals(other, null)) {
            return false;
          }
          if (ReferenceEquals(other, this)) {
            return true;
          }
          if (!object.Equals(DisplayInfo, other.DisplayInfo)) return false;
          // Order matters: the same features in a different order make the states unequal.
          if(!feature_.Equals(other.feature_)) return false;
          return Equals(_unknownFields, other._unknownFields);
        }

        /// <summary>
        /// Combines the DisplayInfo hash, the list hash and the unknown fields with XOR, starting
        /// from 1.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public override int GetHashCode() {
          int hash = 1;
          if (displayInfo_ != null) hash ^= DisplayInfo.GetHashCode();
          // The list always contributes, even when empty.
          hash ^= feature_.GetHashCode();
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
        /// Writes DisplayInfo, then every Feature with its own tag 18, then unknown fields.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public void WriteTo(pb::CodedOutputStream output) {
          if (displayInfo_ != null) {
            output.WriteRawTag(10);
            output.WriteMessage(DisplayInfo);
          }
          // An empty list writes nothing.
          feature_.WriteTo(output, _repeated_feature_codec);
          if (_unknownFields != null) {
            _unknownFields.WriteTo(output);
          }
        }

        /// <summary>
        /// Matches WriteTo: DisplayInfo with its one-byte tag, the list including a tag per entry,
        /// then the unknown fields.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public int CalculateSize() {
          int size = 0;
          if (displayInfo_ != null) {
            size += 1 + pb::CodedOutputStream.ComputeMessageSize(DisplayInfo);
          }
          // Each entry costs 1 tag byte plus its length prefix and body. Example: two Features
          // with Ids "a" and "bc" cost (1+1+3) + (1+1+4) = 11.
          size += feature_.CalculateSize(_repeated_feature_codec);
          if (_unknownFields != null) {
            size += _unknownFields.CalculateSize();
          }
          return size;
        }

        /// <summary>
        /// DisplayInfo merges recursively, and features from other are appended after the existing
        /// ones; a null argument is ignored.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public void MergeFrom(State other) {
          if (other == null) {
            return;
          }
          if (other.displayInfo_ != null) {
            if (displayInfo_ == null) {
              displayInfo_ = new global::Zalsarel.Licensing.PermissionsStates.Types.DisplayInfo();
            }
            DisplayInfo.MergeFrom(other.DisplayInfo);
          }
          // Appending keeps duplicates, so merging a state with itself doubles the feature list.
          feature_.Add(other.feature_);
          _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
        }

        /// <summary>
        /// Reads DisplayInfo under tag 10, merging repeats into one object, and adds a Feature for
        /// each tag 18.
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
                if (displayInfo_ == null) {
                  displayInfo_ = new global::Zalsarel.Licensing.PermissionsStates.Types.DisplayInfo();
                }
                input.ReadMessage(displayInfo_);
                break;
              }
              case 18: {
                // Each occurrence of tag 18 parses one Feature and appends it, so the list grows
                // in stream order.
                feature_.AddEntriesFrom(input, _repeated_feature_codec);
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
