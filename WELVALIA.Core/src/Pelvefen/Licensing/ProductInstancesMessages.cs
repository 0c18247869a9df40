/*
 * Defines the wire messages for creating, querying, consuming, releasing, updating and deleting
 * product instances, plus the descriptor they all resolve against. ProductInstancesReflection
 * decodes that descriptor once, links it to four imported descriptors and binds each message class
 * to its parser, and each class picks its own entry from MessageTypes by position. Every message
 * follows one cycle: CalculateSize and WriteTo emit only non-default fields in field-number order,
 * and MergeFrom(CodedInputStream) dispatches on raw tags and keeps unrecognised ones. Clone,
 * Equals, GetHashCode and MergeFrom(message) copy, compare, hash and combine the same fields.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Pelvefen.Licensing {

  /// <summary>Holder for reflection information generated from pelvefen/licensing/product_instances.proto</summary>
  public static partial class ProductInstancesReflection {

    #region Descriptor
    /// <summary>File descriptor for pelvefen/licensing/product_instances.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      get { return descriptor; }
    }
    /// <summary>
    /// Set only by the static constructor. Every message class below reads its MessageTypes list,
    /// so it has to be built before any of them reports a Descriptor.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// Runs once, before the first use of this class. Reading each dependency's Descriptor first
    /// makes those classes build their own descriptors, so the imports exist when this one is
    /// linked.
    /// </summary>
    static ProductInstancesReflection() {
      // The string chunks are concatenated in order and base64-decoded into the serialized
      // descriptor bytes, so no chunk may be reordered or dropped.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "CiZlY3AzL2xpY2Vuc2luZy9wcm9kdWN0X2luc3RhbmNlcy5wcm90bxIOZWNw",
            "My5saWNlbnNpbmcaD2VjcDMvZWNwMy5wcm90bxocZWRmMi9saWNlbnNpbmcv",
            "bGljZW5zZS5wcm90bxodZWRmMi9saWNlbnNpbmcvYXNzaWduZXIucHJvdG8a",
            "JWVkZjIvbGljZW5zaW5nL3Byb2R1Y3RfaW5zdGFuY2UucHJvdG8iWQocQ3Jl",
            "YXRlUHJvZHVjdEluc3RhbmNlUmVxdWVzdBI5ChBwcm9kdWN0X2luc3RhbmNl",
            "GAEgASgLMh8uZWRmMi5saWNlbnNpbmcuUHJvZHVjdEluc3RhbmNlIqIBCh1D",
            "cmVhdGVQcm9kdWN0SW5zdGFuY2VSZXNwb25zZRI5ChBwcm9kdWN0X2luc3Rh",
            "bmNlGAEgASgLMh8uZWRmMi5saWNlbnNpbmcuUHJvZHVjdEluc3RhbmNlEkYK",
            "DmF1dGhlbnRpY2F0b3JzGAIgASgLMi4uZWRmMi5saWNlbnNpbmcuUHJvZHVj",
            "dEluc3RhbmNlLkF1dGhlbnRpY2F0b3JzIjQKFUdldFBlcm1pc3Npb25zUmVx",
            "dWVzdBIbChNwcm9kdWN0X2luc3RhbmNlX2lkGAEgASgJIlAKFkdldFBlcm1p",
            "c3Npb25zUmVzcG9uc2USNgoLcGVybWlzc2lvbnMYASABKAsyIS5lZGYyLmxp",
            "Y2Vuc2luZy5QZXJtaXNzaW9uc1N0YXRlcyJQCg5Db25zdW1lUmVxdWVzdBIb",
            "ChNwcm9kdWN0X2luc3RhbmNlX2lkGAEgASgJEhAKCHF1YW50aXR5GAIgASgN",
            "Eg8KB3VuaXRfaWQYAyADKAkikQEKD0NvbnN1bWVSZXNwb25zZRIwCgdzdWNj",
            "ZXNzGAEgASgLMh0uZWRmMi5saWNlbnNpbmcuTGljZW5zZS5Vbml0c0gAEhUK",
            "C25vdF9hbGxvd2VkGAIgASgISAASFwoNbm9fbW9yZV91bml0cxgDIAEoCEgA",
            "EhAKCGNvbnN1bWVkGAQgASgFQgoKCHJlc3BvbnNlIj8KIEdldFByb2R1Y3RJ",
            "bnN0YW5jZUxpY2Vuc2VSZXF1ZXN0EhsKE3Byb2R1Y3RfaW5zdGFuY2VfaWQY",
            "ASABKAkisAEKIUdldFByb2R1Y3RJbnN0YW5jZUxpY2Vuc2VSZXNwb25zZRIX",
            "Cg9leHBpcmF0aW9uX2RhdGUYASABKAQSKgoHbGljZW5zZRgCIAEoCzIXLmVk",
            "ZjIubGljZW5zaW5nLkxpY2Vuc2VIABIzCgxsaWNlbnNlX3Bvb2wYAyABKAsy",
            "Gy5lZGYyLmxpY2Vuc2luZy5MaWNlbnNlUG9vbEgAQhEKD3NvdXJjZV9vZl91",
            "bml0cyJQCg5SZWxlYXNlUmVxdWVzdBIbChNwcm9kdWN0X2luc3RhbmNlX2lk",
            "GAEgASgJEhAKCHF1YW50aXR5GAIgASgNEg8KB3VuaXRfaWQYAyADKAkiUQoP",
            "UmVsZWFzZVJlc3BvbnNlEiwKBXVuaXRzGAEgASgLMh0uZWRmMi5saWNlbnNp",
            "bmcuTGljZW5zZS5Vbml0cxIQCghjb25zdW1lZBgCIAEoBSJZChxVcGRhdGVQ",
            "cm9kdWN0SW5zdGFuY2VSZXF1ZXN0EjkKEHByb2R1Y3RfaW5zdGFuY2UYASAB",
            "KAsyHy5lZGYyLmxpY2Vuc2luZy5Qcm9kdWN0SW5zdGFuY2UiUQodVXBkYXRl",
            "UHJvZHVjdEluc3RhbmNlUmVzcG9uc2USMAoHc3VjY2VzcxgBIAEoCzIfLmVk",
            "ZjIubGljZW5zaW5nLlByb2R1Y3RJbnN0YW5jZSI7ChxEZWxldGVQcm9kdWN0",
            "SW5zdGFuY2VSZXF1ZXN0EhsKE3Byb2R1Y3RfaW5zdGFuY2VfaWQYASABKAky",
            "qAUKEFByb2R1Y3RJbnN0YW5jZXMSZwoGQ3JlYXRlEiwuZWNwMy5saWNlbnNp",
            "bmcuQ3JlYXRlUHJvZHVjdEluc3RhbmNlUmVxdWVzdBotLmVjcDMubGljZW5z",
            "aW5nLkNyZWF0ZVByb2R1Y3RJbnN0YW5jZVJlc3BvbnNlIgASYQoOR2V0UGVy",
            "bWlzc2lvbnMSJS5lY3AzLmxpY2Vuc2luZy5HZXRQZXJtaXNzaW9uc1JlcXVl",
            "c3QaJi5lY3AzLmxpY2Vuc2luZy5HZXRQZXJtaXNzaW9uc1Jlc3BvbnNlIgAS",
            "TAoHQ29uc3VtZRIeLmVjcDMubGljZW5zaW5nLkNvbnN1bWVSZXF1ZXN0Gh8u",
            "ZWNwMy5saWNlbnNpbmcuQ29uc3VtZVJlc3BvbnNlIgAScwoKR2V0TGljZW5z",
            "ZRIwLmVjcDMubGljZW5zaW5nLkdldFByb2R1Y3RJbnN0YW5jZUxpY2Vuc2VS",
            "ZXF1ZXN0GjEuZWNwMy5saWNlbnNpbmcuR2V0UHJvZHVjdEluc3RhbmNlTGlj",
            "ZW5zZVJlc3BvbnNlIgASTAoHUmVsZWFzZRIeLmVjcDMubGljZW5zaW5nLlJl",
            "bGVhc2VSZXF1ZXN0Gh8uZWNwMy5saWNlbnNpbmcuUmVsZWFzZVJlc3BvbnNl",
            "IgASZwoGVXBkYXRlEiwuZWNwMy5saWNlbnNpbmcuVXBkYXRlUHJvZHVjdElu",
            "c3RhbmNlUmVxdWVzdBotLmVjcDMubGljZW5zaW5nLlVwZGF0ZVByb2R1Y3RJ",
            "bnN0YW5jZVJlc3BvbnNlIgASTgoGRGVsZXRlEiwuZWNwMy5saWNlbnNpbmcu",
            "RGVsZXRlUHJvZHVjdEluc3RhbmNlUmVxdWVzdBoULmVjcDMuRGVsZXRlUmVz",
            "cG9uc2UiAGIGcHJvdG8z"));
      // The thirteen type-info entries must follow the order of the messages in the decoded
      // descriptor, because CreateProductInstanceRequest reads MessageTypes[0] and
      // DeleteProductInstanceRequest reads MessageTypes[12]. Each entry gives the class, its
      // parser, its property names in field order and its oneof names, such as "Response" and
      // "SourceOfUnits". Renaming a property without updating its entry breaks reflection over
      // that message.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::Pelvefen.Ecp3Reflection.Descriptor, global::Zalsarel.Licensing.LicenseReflection.Descriptor, global::Zalsarel.Licensing.AssignerReflection.Descriptor, global::Zalsarel.Licensing.ProductInstanceReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::Pelvefen.Licensing.CreateProductInstanceRequest), global::Pelvefen.Licensing.CreateProductInstanceRequest.Parser, new[]{ "ProductInstance" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Pelvefen.Licensing.CreateProductInstanceResponse), global::Pelvefen.Licensing.CreateProductInstanceResponse.Parser, new[]{ "ProductInstance", "Authenticators" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Pelvefen.Licensing.GetPermissionsRequest), global::Pelvefen.Licensing.GetPermissionsRequest.Parser, new[]{ "ProductInstanceId" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Pelvefen.Licensing.GetPermissionsResponse), global::Pelvefen.Licensing.GetPermissionsResponse.Parser, new[]{ "Permissions" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Pelvefen.Licensing.ConsumeRequest), global::Pelvefen.Licensing.ConsumeRequest.Parser, new[]{ "ProductInstanceId", "Quantity", "UnitId" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Pelvefen.Licensing.ConsumeResponse), global::Pelvefen.Licensing.ConsumeResponse.Parser, new[]{ "Success", "NotAllowed", "NoMoreUnits", "Consumed" }, new[]{ "Response" }, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Pelvefen.Licensing.GetProductInstanceLicenseRequest), global::Pelvefen.Licensing.GetProductInstanceLicenseRequest.Parser, new[]{ "ProductInstanceId" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Pelvefen.Licensing.GetProductInstanceLicenseResponse), global::Pelvefen.Licensing.GetProductInstanceLicenseResponse.Parser, new[]{ "ExpirationDate", "License", "LicensePool" }, new[]{ "SourceOfUnits" }, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Pelvefen.Licensing.ReleaseRequest), global::Pelvefen.Licensing.ReleaseRequest.Parser, new[]{ "ProductInstanceId", "Quantity", "UnitId" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Pelvefen.Licensing.ReleaseResponse), global::Pelvefen.Licensing.ReleaseResponse.Parser, new[]{ "Units", "Consumed" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Pelvefen.Licensing.UpdateProductInstanceRequest), global::Pelvefen.Licensing.UpdateProductInstanceRequest.Parser, new[]{ "ProductInstance" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Pelvefen.Licensing.UpdateProductInstanceResponse), global::Pelvefen.Licensing.UpdateProductInstanceResponse.Parser, new[]{ "Success" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Pelvefen.Licensing.DeleteProductInstanceRequest), global::Pelvefen.Licensing.DeleteProductInstanceRequest.Parser, new[]{ "ProductInstanceId" }, null, null, null)
          }));
    }
    #endregion

  }
  #region Messages
  public sealed partial class CreateProductInstanceRequest : pb::IMessage<CreateProductInstanceRequest> {
    /// <summary>
    /// One shared parser per class; its factory creates an empty request, which ParseFrom then
    /// fills through MergeFrom(CodedInputStream).
    /// </summary>
    private static readonly pb::MessageParser<CreateProductInstanceRequest> _parser = new pb::MessageParser<CreateProductInstanceRequest>(() => new CreateProductInstanceRequest());
    /// <summary>
    /// Holds wire fields this class has no case for. It stays null until such a field arrives, and
    /// WriteTo appends it after the known fields so that data survives a parse-and-write round
    /// trip.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<CreateProductInstanceRequest> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      // Position 0 ties this class to the first message of the file descriptor and must agree with
      // the first type-info entry registered by ProductInstancesReflection.
      get { return global::Pelvefen.Licensing.ProductInstancesReflection.Descriptor.MessageTypes[0]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public CreateProductInstanceRequest() {
    }


    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public CreateProductInstanceRequest(CreateProductInstanceRequest other) : this() {
      // The nested message is cloned rather than shared, so edits to the copy's ProductInstance
      // never reach the source; a null source field stays null.
      productInstance_ = other.productInstance_ != null ? other.productInstance_.Clone() : null;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public CreateProductInstanceRequest Clone() {
      return new CreateProductInstanceRequest(this);
    }

    /// <summary>Field number for the "product_instance" field.</summary>
    public const int ProductInstanceFieldNumber = 1;
    /// <summary>
    /// Null means the field is absent. Unlike the string fields, the setter accepts null, and a
    /// null value is simply left out of WriteTo and CalculateSize.
    /// </summary>
    private global::Zalsarel.Licensing.ProductInstance productInstance_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::Zalsarel.Licensing.ProductInstance ProductInstance {
      get { return productInstance_; }
      set {
        productInstance_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      return Equals(other as CreateProductInstanceRequest);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(CreateProductInstanceRequest other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // object.Equals counts two nulls as equal and otherwise defers to the nested message's value
      // comparison, so two separately built but identical instances compare equal.
      if (!object.Equals(ProductInstance, other.ProductInstance)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      // Starts at 1 and XORs in the hash of each present field, so equal requests always produce
      // equal hashes.
      int hash = 1;
      if (productInstance_ != null) hash ^= ProductInstance.GetHashCode();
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
      if (productInstance_ != null) {
        // Raw tag 10 is (field 1 << 3) | wire type 2, the length-delimited form used for nested
        // messages. WriteMessage then writes the length prefix followed by the body.
        output.WriteRawTag(10);
        output.WriteMessage(ProductInstance);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      int size = 0;
      if (productInstance_ != null) {
        // One tag byte plus the length-prefixed body. A 20-byte body costs 1 + 1 + 20 = 22,
        // because a length under 128 fits in a one-byte varint.
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(ProductInstance);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(CreateProductInstanceRequest other) {
      if (other == null) {
        return;
      }
      if (other.productInstance_ != null) {
        // When this side has no ProductInstance, an empty one is created first. The other side's
        // values are then folded in field by field instead of replacing the reference, so fields
        // set only here keep their values.
        if (productInstance_ == null) {
          productInstance_ = new global::Zalsarel.Licensing.ProductInstance();
        }
        ProductInstance.MergeFrom(other.ProductInstance);
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      // ReadTag returns 0 at the end of the input or of the current length limit, which ends the
      // loop. Every other tag is handled once per occurrence, in wire order.
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            // Any tag not matched below is kept, including field 1 sent with a wire type other
            // than 2, because its raw tag is then not 10.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 10: {
            // If field 1 occurs twice, the second occurrence is merged into the instance built by
            // the first rather than replacing it.
            if (productInstance_ == null) {
              productInstance_ = new global::Zalsarel.Licensing.ProductInstance();
            }
            input.ReadMessage(productInstance_);
            break;
          }
        }
      }
    }

  }

  public sealed partial class CreateProductInstanceResponse : pb::IMessage<CreateProductInstanceResponse> {
    private static readonly pb::MessageParser<CreateProductInstanceResponse> _parser = new pb::MessageParser<CreateProductInstanceResponse>(() => new CreateProductInstanceResponse());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<CreateProductInstanceResponse> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      // Position 1 in the descriptor's message list; it must match the second type-info entry in
      // ProductInstancesReflection.
      get { return global::Pelvefen.Licensing.ProductInstancesReflection.Descriptor.MessageTypes[1]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public CreateProductInstanceResponse() {
    }


    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public CreateProductInstanceResponse(CreateProductInstanceResponse other) : this() {
      // Both nested messages are deep-cloned independently, and either one may be null in the
      // source, in which case it stays null here.
      productInstance_ = other.productInstance_ != null ? other.productInstance_.Clone() : null;
      authenticators_ = other.authenticators_ != null ? other.authenticators_.Clone() : null;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public CreateProductInstanceResponse Clone() {
      return new CreateProductInstanceResponse(this);
    }

    /// <summary>Field number for the "product_instance" field.</summary>
    public const int ProductInstanceFieldNumber = 1;
    private global::Zalsarel.Licensing.ProductInstance productInstance_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::Zalsarel.Licensing.ProductInstance ProductInstance {
      get { return productInstance_; }
      set {
        productInstance_ = value;
      }
    }

    /// <summary>Field number for the "authenticators" field.</summary>
    public const int AuthenticatorsFieldNumber = 2;
    /// <summary>
    /// A nested type of ProductInstance, carried as field 2 and always written after field 1.
    /// </summary>
    private global::Zalsarel.Licensing.ProductInstance.Types.Authenticators authenticators_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::Zalsarel.Licensing.ProductInstance.Types.Authenticators Authenticators {
      get { return authenticators_; }
      set {
        authenticators_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      return Equals(other as CreateProductInstanceResponse);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(CreateProductInstanceResponse other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (!object.Equals(ProductInstance, other.ProductInstance)) return false;
      if (!object.Equals(Authenticators, other.Authenticators)) return false;
      // Known fields are compared first and the unknown-field sets last, so two responses that
      // differ only in unrecognised data still compare unequal.
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      int hash = 1;
      if (productInstance_ != null) hash ^= ProductInstance.GetHashCode();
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
      if (productInstance_ != null) {
        output.WriteRawTag(10);
        output.WriteMessage(ProductInstance);
      }
      if (authenticators_ != null) {
        // Tag 18 is field 2 with wire type 2: (2 << 3) | 2 = 18.
        output.WriteRawTag(18);
        output.WriteMessage(Authenticators);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      int size = 0;
      if (productInstance_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(ProductInstance);
      }
      if (authenticators_ != null) {
        // Each present message adds its own tag byte and length prefix. With a 10-byte
        // ProductInstance body and a 5-byte Authenticators body, the total is (1 + 1 + 10) + (1 +
        // 1 + 5) = 19.
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Authenticators);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(CreateProductInstanceResponse other) {
      if (other == null) {
        return;
      }
      if (other.productInstance_ != null) {
        if (productInstance_ == null) {
          productInstance_ = new global::Zalsarel.Licensing.ProductInstance();
        }
        ProductInstance.MergeFrom(other.ProductInstance);
      }
      // Each field is merged on its own, so a source that carries only Authenticators leaves this
      // ProductInstance untouched.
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
            // Unknown tags are merged into the set and kept, so a newer sender's extra fields are
            // re-emitted by WriteTo.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 10: {
            if (productInstance_ == null) {
              productInstance_ = new global::Zalsarel.Licensing.ProductInstance();
            }
            input.ReadMessage(productInstance_);
            break;
          }
          // The switch does not depend on order, so field 2 arriving before field 1 is handled the
          // same way.
          case 18: {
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

  public sealed partial class GetPermissionsRequest : pb::IMessage<GetPermissionsRequest> {
    private static readonly pb::MessageParser<GetPermissionsRequest> _parser = new pb::MessageParser<GetPermissionsRequest>(() => new GetPermissionsRequest());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<GetPermissionsRequest> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      // Position 2 in the descriptor's message list, matching the third type-info entry.
      get { return global::Pelvefen.Licensing.ProductInstancesReflection.Descriptor.MessageTypes[2]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public GetPermissionsRequest() {
    }


    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public GetPermissionsRequest(GetPermissionsRequest other) : this() {
      // Strings are immutable, so copying the reference is enough to make the copy independent.
      productInstanceId_ = other.productInstanceId_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public GetPermissionsRequest Clone() {
      return new GetPermissionsRequest(this);
    }

    /// <summary>Field number for the "product_instance_id" field.</summary>
    public const int ProductInstanceIdFieldNumber = 1;
    /// <summary>
    /// Starts as the empty string rather than null, so the Length checks in the other methods never
    /// meet null.
    /// </summary>
    private string productInstanceId_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string ProductInstanceId {
      get { return productInstanceId_; }
      set {
        // CheckNotNull throws ArgumentNullException for null, which keeps the non-null invariant
        // those Length checks rely on. Assign "" to clear the id.
        productInstanceId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      return Equals(other as GetPermissionsRequest);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(GetPermissionsRequest other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (ProductInstanceId != other.ProductInstanceId) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      int hash = 1;
      // An empty id contributes nothing, which matches WriteTo, where an empty id is skipped as
      // well.
      if (ProductInstanceId.Length != 0) hash ^= ProductInstanceId.GetHashCode();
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
      // Proto3 omits default values, so an empty id is not written and a receiver cannot tell ""
      // from an id that was never set.
      if (ProductInstanceId.Length != 0) {
        output.WriteRawTag(10);
        output.WriteString(ProductInstanceId);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      int size = 0;
      if (ProductInstanceId.Length != 0) {
        // Tag byte, then length prefix, then the UTF-8 bytes: the id "abc" costs 1 + 1 + 3 = 5
        // bytes.
        size += 1 + pb::CodedOutputStream.ComputeStringSize(ProductInstanceId);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(GetPermissionsRequest other) {
      if (other == null) {
        return;
      }
      // Only a non-empty id overwrites, so a merge can never clear an id that is already present
      // here.
      if (other.ProductInstanceId.Length != 0) {
        ProductInstanceId = other.ProductInstanceId;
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
            // If field 1 appears more than once, each read replaces the previous value, so the
            // last occurrence wins.
            ProductInstanceId = input.ReadString();
            break;
          }
        }
      }
    }

  }

  public sealed partial class GetPermissionsResponse : pb::IMessage<GetPermissionsResponse> {
    private static readonly pb::MessageParser<GetPermissionsResponse> _parser = new pb::MessageParser<GetPermissionsResponse>(() => new GetPermissionsResponse());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<GetPermissionsResponse> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      // Position 3 in the descriptor's message list.
      get { return global::Pelvefen.Licensing.ProductInstancesReflection.Descriptor.MessageTypes[3]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public GetPermissionsResponse() {
    }


    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public GetPermissionsResponse(GetPermissionsResponse other) : this() {
      // PermissionsStates is deep-cloned; a null source field stays null.
      permissions_ = other.permissions_ != null ? other.permissions_.Clone() : null;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public GetPermissionsResponse Clone() {
      return new GetPermissionsResponse(this);
    }

    /// <summary>Field number for the "permissions" field.</summary>
    public const int PermissionsFieldNumber = 1;
    /// <summary>
    /// The type comes from an imported descriptor. Null marks the field absent, and an absent field
    /// is neither hashed nor written.
    /// </summary>
    private global::Zalsarel.Licensing.PermissionsStates permissions_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::Zalsarel.Licensing.PermissionsStates Permissions {
      get { return permissions_; }
      set {
        permissions_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      return Equals(other as GetPermissionsResponse);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(GetPermissionsResponse other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (!object.Equals(Permissions, other.Permissions)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      int hash = 1;
      if (permissions_ != null) hash ^= Permissions.GetHashCode();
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
      if (permissions_ != null) {
        output.WriteRawTag(10);
        // Tag 10: field 1, length-delimited, followed by the length-prefixed PermissionsStates
        // body.
        output.WriteMessage(Permissions);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      int size = 0;
      if (permissions_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Permissions);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(GetPermissionsResponse other) {
      if (other == null) {
        return;
      }
      if (other.permissions_ != null) {
        // A merge into an absent field starts from an empty PermissionsStates and then merges the
        // other's values into it, rather than sharing the other's instance.
        if (permissions_ == null) {
          permissions_ = new global::Zalsarel.Licensing.PermissionsStates();
        }
        Permissions.MergeFrom(other.Permissions);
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
            if (permissions_ == null) {
              permissions_ = new global::Zalsarel.Licensing.PermissionsStates();
            }
            // Repeated occurrences of field 1 merge into the same PermissionsStates instead of
            // replacing it.
            input.ReadMessage(permissions_);
            break;
          }
        }
      }
    }

  }

  public sealed partial class ConsumeRequest : pb::IMessage<ConsumeRequest> {
    private static readonly pb::MessageParser<ConsumeRequest> _parser = new pb::MessageParser<ConsumeRequest>(() => new ConsumeRequest());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<ConsumeRequest> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      // Position 4 in the descriptor's message list.
      get { return global::Pelvefen.Licensing.ProductInstancesReflection.Descriptor.MessageTypes[4]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public ConsumeRequest() {
    }


    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public ConsumeRequest(ConsumeRequest other) : this() {
      productInstanceId_ = other.productInstanceId_;
      quantity_ = other.quantity_;
      // The repeated list is cloned, so adding unit ids to the copy never shows up in the source.
      unitId_ = other.unitId_.Clone();
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public ConsumeRequest Clone() {
      return new ConsumeRequest(this);
    }

    /// <summary>Field number for the "product_instance_id" field.</summary>
    public const int ProductInstanceIdFieldNumber = 1;
    private string productInstanceId_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string ProductInstanceId {
      get { return productInstanceId_; }
      set {
        productInstanceId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "quantity" field.</summary>
    public const int QuantityFieldNumber = 2;
    /// <summary>
    /// Unsigned 32-bit, so a negative quantity cannot be expressed; zero is the default and is
    /// never written.
    /// </summary>
    private uint quantity_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public uint Quantity {
      get { return quantity_; }
      set {
        quantity_ = value;
      }
    }

    /// <summary>Field number for the "unit_id" field.</summary>
    public const int UnitIdFieldNumber = 3;
    /// <summary>
    /// The codec carries tag 26, which is (3 &lt;&lt; 3) | 2. WriteTo, CalculateSize and
    /// AddEntriesFrom all use it, so they agree on how each unit id is framed.
    /// </summary>
    private static readonly pb::FieldCodec<string> _repeated_unitId_codec
        = pb::FieldCodec.ForString(26);
    /// <summary>
    /// Readonly and exposed without a setter: callers add to or clear the existing list instead of
    /// replacing it.
    /// </summary>
    private readonly pbc::RepeatedField<string> unitId_ = new pbc::RepeatedField<string>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public pbc::RepeatedField<string> UnitId {
      get { return unitId_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      return Equals(other as ConsumeRequest);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(ConsumeRequest other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (ProductInstanceId != other.ProductInstanceId) return false;
      if (Quantity != other.Quantity) return false;
      // The lists are compared element by element in order, so ["a","b"] and ["b","a"] are not
      // equal.
      if(!unitId_.Equals(other.unitId_)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      int hash = 1;
      if (ProductInstanceId.Length != 0) hash ^= ProductInstanceId.GetHashCode();
      if (Quantity != 0) hash ^= Quantity.GetHashCode();
      // The list hash is always mixed in, even for an empty list, unlike the scalar fields, which
      // are skipped at their defaults.
      hash ^= unitId_.GetHashCode();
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
      if (Quantity != 0) {
        output.WriteRawTag(16);
        // Tag 16 is field 2 with wire type 0 (varint): (2 << 3) | 0 = 16.
        output.WriteUInt32(Quantity);
      }
      // Writes one tag-26 record per entry, and an empty list writes nothing. An entry that is
      // itself the empty string is still written, because list elements are not default-skipped.
      unitId_.WriteTo(output, _repeated_unitId_codec);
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
      if (Quantity != 0) {
        // A quantity of 300 needs a two-byte varint, so this step adds 1 + 2 = 3.
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(Quantity);
      }
      // Sums the tag byte, length prefix and bytes of every entry. The list ["ab","c"] adds (1 + 1
      // + 2) + (1 + 1 + 1) = 7.
      size += unitId_.CalculateSize(_repeated_unitId_codec);
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(ConsumeRequest other) {
      if (other == null) {
        return;
      }
      if (other.ProductInstanceId.Length != 0) {
        ProductInstanceId = other.ProductInstanceId;
      }
      // A zero Quantity in the source is treated as unset, so merging cannot reset a quantity here
      // to 0.
      if (other.Quantity != 0) {
        Quantity = other.Quantity;
      }
      // Appends rather than replaces, so merging a request holding ["a"] into one that already
      // holds ["a"] leaves ["a","a"]; duplicates are kept.
      unitId_.Add(other.unitId_);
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
          case 16: {
            Quantity = input.ReadUInt32();
            break;
          }
          case 26: {
            // Each occurrence of field 3 appends one unit id, so the list keeps the wire order of
            // its entries.
            unitId_.AddEntriesFrom(input, _repeated_unitId_codec);
            break;
          }
        }
      }
    }

  }

  public sealed partial class ConsumeResponse : pb::IMessage<ConsumeResponse> {
    private static readonly pb::MessageParser<ConsumeResponse> _parser = new pb::MessageParser<ConsumeResponse>(() => new ConsumeResponse());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<ConsumeResponse> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      // Position 5 in the descriptor's message list.
      get { return global::Pelvefen.Licensing.ProductInstancesReflection.Descriptor.MessageTypes[5]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public ConsumeResponse() {
    }


    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public ConsumeResponse(ConsumeResponse other) : this() {
      // Consumed lies outside the oneof, so it is copied whichever alternative is active.
      consumed_ = other.consumed_;
      // Copies only the active alternative: Success is deep-cloned and the two flags are plain
      // values. A source with case None leaves this copy at None.
      switch (other.ResponseCase) {
        case ResponseOneofCase.Success:
          Success = other.Success.Clone();
          break;
        case ResponseOneofCase.NotAllowed:
          NotAllowed = other.NotAllowed;
          break;
        case ResponseOneofCase.NoMoreUnits:
          NoMoreUnits = other.NoMoreUnits;
          break;
      }

      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public ConsumeResponse Clone() {
      return new ConsumeResponse(this);
    }

    /// <summary>Field number for the "success" field.</summary>
    public const int SuccessFieldNumber = 1;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::Zalsarel.Licensing.License.Types.Units Success {
      // Reads through the shared response_ slot. When another alternative is active, it returns
      // null instead of casting the wrong type.
      get { return responseCase_ == ResponseOneofCase.Success ? (global::Zalsarel.Licensing.License.Types.Units) response_ : null; }
      set {
        response_ = value;
        // Assigning null clears the oneof entirely. A set case Success therefore always has a
        // non-null value, which lets GetHashCode and WriteTo use Success without a null check.
        responseCase_ = value == null ? ResponseOneofCase.None : ResponseOneofCase.Success;
      }
    }

    /// <summary>Field number for the "not_allowed" field.</summary>
    public const int NotAllowedFieldNumber = 2;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool NotAllowed {
      // Returns false both when NotAllowed is unset and when it is set to false; only ResponseCase
      // tells the two apart.
      get { return responseCase_ == ResponseOneofCase.NotAllowed ? (bool) response_ : false; }
      set {
        response_ = value;
        // Any assignment, including false, selects this alternative and discards whatever Success
        // or NoMoreUnits held.
        responseCase_ = ResponseOneofCase.NotAllowed;
      }
    }

    /// <summary>Field number for the "no_more_units" field.</summary>
    public const int NoMoreUnitsFieldNumber = 3;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool NoMoreUnits {
      get { return responseCase_ == ResponseOneofCase.NoMoreUnits ? (bool) response_ : false; }
      set {
        response_ = value;
        // Setting NoMoreUnits = false still switches the case to NoMoreUnits, so a NotAllowed =
        // true set earlier is lost.
        responseCase_ = ResponseOneofCase.NoMoreUnits;
      }
    }

    /// <summary>Field number for the "consumed" field.</summary>
    public const int ConsumedFieldNumber = 4;
    /// <summary>
    /// Signed, unlike the request's Quantity. A negative value costs ten bytes on the wire, because
    /// int32 varints are sign-extended to 64 bits.
    /// </summary>
    private int consumed_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int Consumed {
      get { return consumed_; }
      set {
        consumed_ = value;
      }
    }

    /// <summary>
    /// One storage slot shared by all three alternatives, with the bools boxed; how it is read
    /// depends entirely on responseCase_.
    /// </summary>
    private object response_;
    /// <summary>Enum of possible cases for the "response" oneof.</summary>
    public enum ResponseOneofCase {
      /// <summary>
      /// The enum values equal the field numbers 1 to 3, and 0 means no alternative is set.
      /// </summary>
      None = 0,
      Success = 1,
      NotAllowed = 2,
      NoMoreUnits = 3,
    }
    /// <summary>
    /// Starts at None, so a new response has no alternative and reads Success as null and both
    /// flags as false.
    /// </summary>
    private ResponseOneofCase responseCase_ = ResponseOneofCase.None;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public ResponseOneofCase ResponseCase {
      get { return responseCase_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void ClearResponse() {
      // The case and the slot are reset together, so no stale value can reappear if an alternative
      // is selected again later.
      responseCase_ = ResponseOneofCase.None;
      response_ = null;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      return Equals(other as ConsumeResponse);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(ConsumeResponse other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (!object.Equals(Success, other.Success)) return false;
      // Comparing the getters alone cannot tell NotAllowed = false from no alternative at all,
      // since both read false; the ResponseCase comparison below settles it.
      if (NotAllowed != other.NotAllowed) return false;
      if (NoMoreUnits != other.NoMoreUnits) return false;
      if (Consumed != other.Consumed) return false;
      if (ResponseCase != other.ResponseCase) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      int hash = 1;
      // The case is checked before each getter, so only the active alternative contributes to the
      // hash.
      if (responseCase_ == ResponseOneofCase.Success) hash ^= Success.GetHashCode();
      if (responseCase_ == ResponseOneofCase.NotAllowed) hash ^= NotAllowed.GetHashCode();
      if (responseCase_ == ResponseOneofCase.NoMoreUnits) hash ^= NoMoreUnits.GetHashCode();
      if (Consumed != 0) hash ^= Consumed.GetHashCode();
      // Mixing in the case number separates states the getters alone cannot: an empty response
      // hashes to 1, while NotAllowed = false hashes to 1 ^ 0 ^ 2 = 3, because false.GetHashCode()
      // is 0.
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
      if (responseCase_ == ResponseOneofCase.Success) {
        output.WriteRawTag(10);
        output.WriteMessage(Success);
      }
      if (responseCase_ == ResponseOneofCase.NotAllowed) {
        output.WriteRawTag(16);
        // A selected oneof member is written even when its value is false, so the receiver learns
        // which alternative was chosen; tag 16 is field 2 as a varint.
        output.WriteBool(NotAllowed);
      }
      if (responseCase_ == ResponseOneofCase.NoMoreUnits) {
        output.WriteRawTag(24);
        // Tag 24 is (3 << 3) | 0: field 3, varint.
        output.WriteBool(NoMoreUnits);
      }
      if (Consumed != 0) {
        output.WriteRawTag(32);
        // Tag 32 is (4 << 3) | 0: field 4, varint, written only when the value is non-zero.
        output.WriteInt32(Consumed);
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
      if (responseCase_ == ResponseOneofCase.NotAllowed) {
        // A selected bool always costs one tag byte and one value byte, whatever its value.
        size += 1 + 1;
      }
      if (responseCase_ == ResponseOneofCase.NoMoreUnits) {
        size += 1 + 1;
      }
      if (Consumed != 0) {
        // A Consumed of 7 adds 1 + 1 = 2 bytes, while -1 adds 1 + 10 = 11 bytes.
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(Consumed);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(ConsumeResponse other) {
      if (other == null) {
        return;
      }
      // Only a non-zero Consumed overwrites, so merging a response whose Consumed is 0 keeps the
      // current count.
      if (other.Consumed != 0) {
        Consumed = other.Consumed;
      }
      switch (other.ResponseCase) {
        case ResponseOneofCase.Success:
          // Success reads null whenever the current case is not Success. Merging a Success into a
          // response that holds NotAllowed therefore replaces that alternative with a fresh Units
          // before merging into it.
          if (Success == null) {
            Success = new global::Zalsarel.Licensing.License.Types.Units();
          }
          Success.MergeFrom(other.Success);
          break;
        case ResponseOneofCase.NotAllowed:
          // A flag alternative overwrites whatever alternative this response held, even when the
          // incoming value is false.
          NotAllowed = other.NotAllowed;
          break;
        case ResponseOneofCase.NoMoreUnits:
          NoMoreUnits = other.NoMoreUnits;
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
            // A fresh Units is first filled with the current Success, if that alternative is
            // active, then with the bytes read, and is then assigned back. Two Success records on
            // the wire therefore merge, while a Success record after a flag record replaces the
            // flag.
            global::Zalsarel.Licensing.License.Types.Units subBuilder = new global::Zalsarel.Licensing.License.Types.Units();
            if (responseCase_ == ResponseOneofCase.Success) {
              subBuilder.MergeFrom(Success);
            }
            input.ReadMessage(subBuilder);
            Success = subBuilder;
            break;
          }
          case 16: {
            // A later alternative on the wire overrides an earlier one: NotAllowed followed by
            // NoMoreUnits ends with case NoMoreUnits.
            NotAllowed = input.ReadBool();
            break;
          }
          case 24: {
            NoMoreUnits = input.ReadBool();
            break;
          }
          case 32: {
            // Consumed is independent of the oneof, so reading it never changes ResponseCase.
            Consumed = input.ReadInt32();
            break;
          }
        }
      }
    }

  }

  public sealed partial class GetProductInstanceLicenseRequest : pb::IMessage<GetProductInstanceLicenseRequest> {
    private static readonly pb::MessageParser<GetProductInstanceLicenseRequest> _parser = new pb::MessageParser<GetProductInstanceLicenseRequest>(() => new GetProductInstanceLicenseRequest());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<GetProductInstanceLicenseRequest> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      // Position 6 in the descriptor's message list.
      get { return global::Pelvefen.Licensing.ProductInstancesReflection.Descriptor.MessageTypes[6]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public GetProductInstanceLicenseRequest() {
    }


    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public GetProductInstanceLicenseRequest(GetProductInstanceLicenseRequest other) : this() {
      // The id string is immutable, so sharing the reference gives an independent copy.
      productInstanceId_ = other.productInstanceId_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public GetProductInstanceLicenseRequest Clone() {
      return new GetProductInstanceLicenseRequest(this);
    }

    /// <summary>Field number for the "product_instance_id" field.</summary>
    public const int ProductInstanceIdFieldNumber = 1;
    private string productInstanceId_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string ProductInstanceId {
      get { return productInstanceId_; }
      set {
        // Rejects null with ArgumentNullException, so the Length checks in WriteTo, CalculateSize
        // and MergeFrom never meet null.
        productInstanceId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      return Equals(other as GetProductInstanceLicenseRequest);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(GetProductInstanceLicenseRequest other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (ProductInstanceId != other.ProductInstanceId) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      int hash = 1;
      if (ProductInstanceId.Length != 0) hash ^= ProductInstanceId.GetHashCode();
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
      // An empty id is not written at all, so the encoded form of this request with no id is zero
      // bytes long, apart from any unknown fields.
      if (ProductInstanceId.Length != 0) {
        output.WriteRawTag(10);
        output.WriteString(ProductInstanceId);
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
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(GetProductInstanceLicenseRequest other) {
      if (other == null) {
        return;
      }
      if (other.ProductInstanceId.Length != 0) {
        // Only a non-empty id replaces the current one.
        ProductInstanceId = other.ProductInstanceId;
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
            // The last field-1 record read wins.
            ProductInstanceId = input.ReadString();
            break;
          }
        }
      }
    }

  }

  public sealed partial class GetProductInstanceLicenseResponse : pb::IMessage<GetProductInstanceLicenseResponse> {
    private static readonly pb::MessageParser<GetProductInstanceLicenseResponse> _parser = new pb::MessageParser<GetProductInstanceLicenseResponse>(() => new GetProductInstanceLicenseResponse());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<GetProductInstanceLicenseResponse> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      // Position 7 in the descriptor's message list.
      get { return global::Pelvefen.Licensing.ProductInstancesReflection.Descriptor.MessageTypes[7]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public GetProductInstanceLicenseResponse() {
    }


    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public GetProductInstanceLicenseResponse(GetProductInstanceLicenseResponse other) : this() {
      // ExpirationDate lies outside the oneof and is copied by value.
      expirationDate_ = other.expirationDate_;
      // Both alternatives are messages, so whichever is active is deep-cloned; case None copies
      // nothing.
      switch (other.SourceOfUnitsCase) {
        case SourceOfUnitsOneofCase.License:
          License = other.License.Clone();
          break;
        case SourceOfUnitsOneofCase.LicensePool:
          LicensePool = other.LicensePool.Clone();
          break;
      }

      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public GetProductInstanceLicenseResponse Clone() {
      return new GetProductInstanceLicenseResponse(this);
    }

    /// <summary>Field number for the "expiration_date" field.</summary>
    public const int ExpirationDateFieldNumber = 1;
    /// <summary>
    /// Unsigned 64-bit. Zero is the default and is never sent, so it cannot be told apart from an
    /// unset value.
    /// </summary>
    private ulong expirationDate_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public ulong ExpirationDate {
      get { return expirationDate_; }
      set {
        expirationDate_ = value;
      }
    }

    /// <summary>Field number for the "license" field.</summary>
    public const int LicenseFieldNumber = 2;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::Zalsarel.Licensing.License License {
      // Returns null whenever LicensePool or no alternative is active.
      get { return sourceOfUnitsCase_ == SourceOfUnitsOneofCase.License ? (global::Zalsarel.Licensing.License) sourceOfUnits_ : null; }
      set {
        sourceOfUnits_ = value;
        // Assigning null clears the whole oneof, including a LicensePool that was set.
        sourceOfUnitsCase_ = value == null ? SourceOfUnitsOneofCase.None : SourceOfUnitsOneofCase.License;
      }
    }

    /// <summary>Field number for the "license_pool" field.</summary>
    public const int LicensePoolFieldNumber = 3;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::Zalsarel.Licensing.LicensePool LicensePool {
      get { return sourceOfUnitsCase_ == SourceOfUnitsOneofCase.LicensePool ? (global::Zalsarel.Licensing.LicensePool) sourceOfUnits_ : null; }
      set {
        sourceOfUnits_ = value;
        // A non-null pool replaces any License held in the shared slot.
        sourceOfUnitsCase_ = value == null ? SourceOfUnitsOneofCase.None : SourceOfUnitsOneofCase.LicensePool;
      }
    }

    /// <summary>
    /// One slot shared by License and LicensePool, interpreted through sourceOfUnitsCase_.
    /// </summary>
    private object sourceOfUnits_;
    /// <summary>Enum of possible cases for the "source_of_units" oneof.</summary>
    public enum SourceOfUnitsOneofCase {
      /// <summary>
      /// The values 2 and 3 equal the field numbers of License and LicensePool. There is no 1,
      /// because field 1 is ExpirationDate, which lies outside the oneof.
      /// </summary>
      None = 0,
      License = 2,
      LicensePool = 3,
    }
    private SourceOfUnitsOneofCase sourceOfUnitsCase_ = SourceOfUnitsOneofCase.None;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public SourceOfUnitsOneofCase SourceOfUnitsCase {
      get { return sourceOfUnitsCase_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void ClearSourceOfUnits() {
      sourceOfUnitsCase_ = SourceOfUnitsOneofCase.None;
      // The case and the slot are reset together, so both getters then return null.
      sourceOfUnits_ = null;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      return Equals(other as GetProductInstanceLicenseResponse);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(GetProductInstanceLicenseResponse other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (ExpirationDate != other.ExpirationDate) return false;
      if (!object.Equals(License, other.License)) return false;
      if (!object.Equals(LicensePool, other.LicensePool)) return false;
      // License and LicensePool both read null when no alternative is set, so this case comparison
      // is what finally separates the states.
      if (SourceOfUnitsCase != other.SourceOfUnitsCase) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      int hash = 1;
      if (ExpirationDate != 0UL) hash ^= ExpirationDate.GetHashCode();
      if (sourceOfUnitsCase_ == SourceOfUnitsOneofCase.License) hash ^= License.GetHashCode();
      if (sourceOfUnitsCase_ == SourceOfUnitsOneofCase.LicensePool) hash ^= LicensePool.GetHashCode();
      // XORing in the case number keeps the alternatives apart: if a License and a LicensePool
      // happened to hash alike, the results would still differ, because 2 ^ 3 = 1.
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

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void WriteTo(pb::CodedOutputStream output) {
      if (ExpirationDate != 0UL) {
        // Tag 8 is (1 << 3) | 0: field 1, varint.
        output.WriteRawTag(8);
        output.WriteUInt64(ExpirationDate);
      }
      if (sourceOfUnitsCase_ == SourceOfUnitsOneofCase.License) {
        output.WriteRawTag(18);
        // Tag 18 is field 2, length-delimited, followed by the length-prefixed License body.
        output.WriteMessage(License);
      }
      if (sourceOfUnitsCase_ == SourceOfUnitsOneofCase.LicensePool) {
        output.WriteRawTag(26);
        // Tag 26 is (3 << 3) | 2: field 3, length-delimited.
        output.WriteMessage(LicensePool);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      int size = 0;
      if (ExpirationDate != 0UL) {
        // The size grows with magnitude: values below 128 take one byte, and the largest ulong
        // values take ten.
        size += 1 + pb::CodedOutputStream.ComputeUInt64Size(ExpirationDate);
      }
      if (sourceOfUnitsCase_ == SourceOfUnitsOneofCase.License) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(License);
      }
      if (sourceOfUnitsCase_ == SourceOfUnitsOneofCase.LicensePool) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(LicensePool);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(GetProductInstanceLicenseResponse other) {
      if (other == null) {
        return;
      }
      if (other.ExpirationDate != 0UL) {
        ExpirationDate = other.ExpirationDate;
      }
      switch (other.SourceOfUnitsCase) {
        case SourceOfUnitsOneofCase.License:
          // License reads null whenever LicensePool is active, so merging a License into a
          // response that holds a pool swaps the pool out for a new License.
          if (License == null) {
            License = new global::Zalsarel.Licensing.License();
          }
          License.MergeFrom(other.License);
          break;
        case SourceOfUnitsOneofCase.LicensePool:
          if (LicensePool == null) {
            // The same swap works in the other direction: an active License is dropped when a
            // LicensePool is merged in.
            LicensePool = new global::Zalsarel.Licensing.LicensePool();
          }
          LicensePool.MergeFrom(other.LicensePool);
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
          case 8: {
            ExpirationDate = input.ReadUInt64();
            break;
          }
          case 18: {
            // Starts from the current License only if that alternative is active. Two License
            // records therefore merge, while a License after a LicensePool replaces the pool.
            global::Zalsarel.Licensing.License subBuilder = new global::Zalsarel.Licensing.License();
            if (sourceOfUnitsCase_ == SourceOfUnitsOneofCase.License) {
              subBuilder.MergeFrom(License);
            }
            input.ReadMessage(subBuilder);
            License = subBuilder;
            break;
          }
          case 26: {
            // Mirrors the License branch for field 3: the current pool, if active, is merged with
            // the incoming bytes and assigned back.
            global::Zalsarel.Licensing.LicensePool subBuilder = new global::Zalsarel.Licensing.LicensePool();
            if (sourceOfUnitsCase_ == SourceOfUnitsOneofCase.LicensePool) {
              subBuilder.MergeFrom(LicensePool);
            }
            input.ReadMessage(subBuilder);
            LicensePool = subBuilder;
            break;
          }
        }
      }
    }

  }

  public sealed partial class ReleaseRequest : pb::IMessage<ReleaseRequest> {
    private static readonly pb::MessageParser<ReleaseRequest> _parser = new pb::MessageParser<ReleaseRequest>(() => new ReleaseRequest());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<ReleaseRequest> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      // Position 8 in the descriptor's message list.
      get { return global::Pelvefen.Licensing.ProductInstancesReflection.Descriptor.MessageTypes[8]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public ReleaseRequest() {
    }


    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public ReleaseRequest(ReleaseRequest other) : this() {
      productInstanceId_ = other.productInstanceId_;
      quantity_ = other.quantity_;
      // The unit id list is cloned element by element, so the copy and the source grow
      // independently.
      unitId_ = other.unitId_.Clone();
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public ReleaseRequest Clone() {
      return new ReleaseRequest(this);
    }

    /// <summary>Field number for the "product_instance_id" field.</summary>
    public const int ProductInstanceIdFieldNumber = 1;
    private string productInstanceId_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string ProductInstanceId {
      get { return productInstanceId_; }
      set {
        productInstanceId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "quantity" field.</summary>
    public const int QuantityFieldNumber = 2;
    /// <summary>
    /// An unsigned count; zero is treated as unset by WriteTo, CalculateSize and MergeFrom alike.
    /// </summary>
    private uint quantity_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public uint Quantity {
      get { return quantity_; }
      set {
        quantity_ = value;
      }
    }

    /// <summary>Field number for the "unit_id" field.</summary>
    public const int UnitIdFieldNumber = 3;
    /// <summary>
    /// Same framing as in ConsumeRequest: tag 26 per entry, shared by writing, sizing and reading.
    /// </summary>
    private static readonly pb::FieldCodec<string> _repeated_unitId_codec
        = pb::FieldCodec.ForString(26);
    /// <summary>
    /// Created with the instance and never replaced outside the copy constructor, so UnitId never
    /// returns null.
    /// </summary>
    private readonly pbc::RepeatedField<string> unitId_ = new pbc::RepeatedField<string>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public pbc::RepeatedField<string> UnitId {
      get { return unitId_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      return Equals(other as ReleaseRequest);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(ReleaseRequest other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (ProductInstanceId != other.ProductInstanceId) return false;
      if (Quantity != other.Quantity) return false;
      // The order of the entries counts, as does their number, so ["a"] and ["a","a"] differ.
      if(!unitId_.Equals(other.unitId_)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      int hash = 1;
      if (ProductInstanceId.Length != 0) hash ^= ProductInstanceId.GetHashCode();
      if (Quantity != 0) hash ^= Quantity.GetHashCode();
      hash ^= unitId_.GetHashCode();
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
      if (Quantity != 0) {
        output.WriteRawTag(16);
        // Tag 16 is field 2 as a varint, written only when Quantity is non-zero.
        output.WriteUInt32(Quantity);
      }
      // Each unit id is written as its own tag-26 record, in list order.
      unitId_.WriteTo(output, _repeated_unitId_codec);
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
      if (Quantity != 0) {
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(Quantity);
      }
      // Three ids of one character each add 3 × (1 + 1 + 1) = 9 bytes.
      size += unitId_.CalculateSize(_repeated_unitId_codec);
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(ReleaseRequest other) {
      if (other == null) {
        return;
      }
      if (other.ProductInstanceId.Length != 0) {
        ProductInstanceId = other.ProductInstanceId;
      }
      if (other.Quantity != 0) {
        Quantity = other.Quantity;
      }
      // Appends the other's ids after the existing ones without removing duplicates.
      unitId_.Add(other.unitId_);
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
          case 16: {
            Quantity = input.ReadUInt32();
            break;
          }
          case 26: {
            // Every field-3 record adds one id, so repeated ids on the wire are all kept.
            unitId_.AddEntriesFrom(input, _repeated_unitId_codec);
            break;
          }
        }
      }
    }

  }

  public sealed partial class ReleaseResponse : pb::IMessage<ReleaseResponse> {
    private static readonly pb::MessageParser<ReleaseResponse> _parser = new pb::MessageParser<ReleaseResponse>(() => new ReleaseResponse());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<ReleaseResponse> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      // Position 9 in the descriptor's message list.
      get { return global::Pelvefen.Licensing.ProductInstancesReflection.Descriptor.MessageTypes[9]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public ReleaseResponse() {
    }


    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public ReleaseResponse(ReleaseResponse other) : this() {
      // Units is cloned, while Consumed, a plain int, is copied by value.
      units_ = other.units_ != null ? other.units_.Clone() : null;
      consumed_ = other.consumed_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public ReleaseResponse Clone() {
      return new ReleaseResponse(this);
    }

    /// <summary>Field number for the "units" field.</summary>
    public const int UnitsFieldNumber = 1;
    /// <summary>
    /// The same Units type that ConsumeResponse carries in its Success alternative, but here an
    /// ordinary optional field; null marks it absent.
    /// </summary>
    private global::Zalsarel.Licensing.License.Types.Units units_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::Zalsarel.Licensing.License.Types.Units Units {
      get { return units_; }
      set {
        units_ = value;
      }
    }

    /// <summary>Field number for the "consumed" field.</summary>
    public const int ConsumedFieldNumber = 2;
    /// <summary>
    /// Field 2 here, unlike field 4 in ConsumeResponse, so its tag is 16 rather than 32.
    /// </summary>
    private int consumed_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int Consumed {
      get { return consumed_; }
      set {
        consumed_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      return Equals(other as ReleaseResponse);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(ReleaseResponse other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (!object.Equals(Units, other.Units)) return false;
      if (Consumed != other.Consumed) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      int hash = 1;
      if (units_ != null) hash ^= Units.GetHashCode();
      if (Consumed != 0) hash ^= Consumed.GetHashCode();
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
      if (units_ != null) {
        output.WriteRawTag(10);
        // Tag 10 is field 1, length-delimited, followed by the length-prefixed Units body.
        output.WriteMessage(Units);
      }
      if (Consumed != 0) {
        output.WriteRawTag(16);
        // Negative values are still written as ten-byte sign-extended varints.
        output.WriteInt32(Consumed);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      int size = 0;
      if (units_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Units);
      }
      if (Consumed != 0) {
        // A Consumed of -1 costs 1 + 10 = 11 bytes, while 5 costs 1 + 1 = 2.
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(Consumed);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(ReleaseResponse other) {
      if (other == null) {
        return;
      }
      if (other.units_ != null) {
        // A merge into an absent Units starts from an empty instance and merges the other's values
        // into it.
        if (units_ == null) {
          units_ = new global::Zalsarel.Licensing.License.Types.Units();
        }
        Units.MergeFrom(other.Units);
      }
      if (other.Consumed != 0) {
        Consumed = other.Consumed;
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
            if (units_ == null) {
              units_ = new global::Zalsarel.Licensing.License.Types.Units();
            }
            // Repeated field-1 records merge into one Units rather than replacing it.
            input.ReadMessage(units_);
            break;
          }
          case 16: {
            // The last field-2 record read wins.
            Consumed = input.ReadInt32();
            break;
          }
        }
      }
    }

  }

  public sealed partial class UpdateProductInstanceRequest : pb::IMessage<UpdateProductInstanceRequest> {
    private static readonly pb::MessageParser<UpdateProductInstanceRequest> _parser = new pb::MessageParser<UpdateProductInstanceRequest>(() => new UpdateProductInstanceRequest());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<UpdateProductInstanceRequest> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      // Position 10 in the descriptor's message list.
      get { return global::Pelvefen.Licensing.ProductInstancesReflection.Descriptor.MessageTypes[10]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public UpdateProductInstanceRequest() {
    }


    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public UpdateProductInstanceRequest(UpdateProductInstanceRequest other) : this() {
      // The ProductInstance is deep-cloned, so updates to the copy leave the source untouched.
      productInstance_ = other.productInstance_ != null ? other.productInstance_.Clone() : null;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public UpdateProductInstanceRequest Clone() {
      return new UpdateProductInstanceRequest(this);
    }

    /// <summary>Field number for the "product_instance" field.</summary>
    public const int ProductInstanceFieldNumber = 1;
    /// <summary>
    /// Null means absent, in which case the encoded request carries no instance at all.
    /// </summary>
    private global::Zalsarel.Licensing.ProductInstance productInstance_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::Zalsarel.Licensing.ProductInstance ProductInstance {
      get { return productInstance_; }
      set {
        productInstance_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      return Equals(other as UpdateProductInstanceRequest);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(UpdateProductInstanceRequest other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (!object.Equals(ProductInstance, other.ProductInstance)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      int hash = 1;
      // An absent instance adds nothing to the hash, just as it adds nothing to the output.
      if (productInstance_ != null) hash ^= ProductInstance.GetHashCode();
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
      if (productInstance_ != null) {
        output.WriteRawTag(10);
        // Tag 10: field 1, length-delimited.
        output.WriteMessage(ProductInstance);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      int size = 0;
      if (productInstance_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(ProductInstance);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(UpdateProductInstanceRequest other) {
      if (other == null) {
        return;
      }
      if (other.productInstance_ != null) {
        if (productInstance_ == null) {
          // A merge fills an empty ProductInstance first and then merges field by field, so values
          // present only on this side survive.
          productInstance_ = new global::Zalsarel.Licensing.ProductInstance();
        }
        ProductInstance.MergeFrom(other.ProductInstance);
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
            if (productInstance_ == null) {
              productInstance_ = new global::Zalsarel.Licensing.ProductInstance();
            }
            // A second field-1 record merges into the first instead of replacing it.
            input.ReadMessage(productInstance_);
            break;
          }
        }
      }
    }

  }

  public sealed partial class UpdateProductInstanceResponse : pb::IMessage<UpdateProductInstanceResponse> {
    private static readonly pb::MessageParser<UpdateProductInstanceResponse> _parser = new pb::MessageParser<UpdateProductInstanceResponse>(() => new UpdateProductInstanceResponse());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<UpdateProductInstanceResponse> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      // Position 11 in the descriptor's message list.
      get { return global::Pelvefen.Licensing.ProductInstancesReflection.Descriptor.MessageTypes[11]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public UpdateProductInstanceResponse() {
    }


    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public UpdateProductInstanceResponse(UpdateProductInstanceResponse other) : this() {
      // The ProductInstance held in Success is deep-cloned.
      success_ = other.success_ != null ? other.success_.Clone() : null;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public UpdateProductInstanceResponse Clone() {
      return new UpdateProductInstanceResponse(this);
    }

    /// <summary>Field number for the "success" field.</summary>
    public const int SuccessFieldNumber = 1;
    /// <summary>
    /// Holds a ProductInstance as field 1; null means absent, and nothing is written for it.
    /// </summary>
    private global::Zalsarel.Licensing.ProductInstance success_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::Zalsarel.Licensing.ProductInstance Success {
      get { return success_; }
      set {
        success_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      return Equals(other as UpdateProductInstanceResponse);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(UpdateProductInstanceResponse other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // Null on both sides counts as equal; otherwise the two ProductInstances are compared by
      // value.
      if (!object.Equals(Success, other.Success)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      int hash = 1;
      if (success_ != null) hash ^= Success.GetHashCode();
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
      if (success_ != null) {
        output.WriteRawTag(10);
        output.WriteMessage(Success);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      int size = 0;
      if (success_ != null) {
        // One tag byte plus the length-prefixed ProductInstance body.
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Success);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(UpdateProductInstanceResponse other) {
      if (other == null) {
        return;
      }
      if (other.success_ != null) {
        if (success_ == null) {
          // Absent on this side, so an empty ProductInstance is created before the other's values
          // are merged in.
          success_ = new global::Zalsarel.Licensing.ProductInstance();
        }
        Success.MergeFrom(other.Success);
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
            if (success_ == null) {
              success_ = new global::Zalsarel.Licensing.ProductInstance();
            }
            // Repeated field-1 records are merged into the same instance.
            input.ReadMessage(success_);
            break;
          }
        }
      }
    }

  }

  public sealed partial class DeleteProductInstanceRequest : pb::IMessage<DeleteProductInstanceRequest> {
    private static readonly pb::MessageParser<DeleteProductInstanceRequest> _parser = new pb::MessageParser<DeleteProductInstanceRequest>(() => new DeleteProductInstanceRequest());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<DeleteProductInstanceRequest> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      // Position 12, the last entry in the descriptor's message list and in the type-info list.
      get { return global::Pelvefen.Licensing.ProductInstancesReflection.Descriptor.MessageTypes[12]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public DeleteProductInstanceRequest() {
    }


    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public DeleteProductInstanceRequest(DeleteProductInstanceRequest other) : this() {
      // The immutable id string is shared, and the unknown fields are cloned.
      productInstanceId_ = other.productInstanceId_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public DeleteProductInstanceRequest Clone() {
      return new DeleteProductInstanceRequest(this);
    }

    /// <summary>Field number for the "product_instance_id" field.</summary>
    public const int ProductInstanceIdFieldNumber = 1;
    private string productInstanceId_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string ProductInstanceId {
      get { return productInstanceId_; }
      set {
        // Null is rejected with ArgumentNullException, so "" is the only way to express no id.
        productInstanceId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      return Equals(other as DeleteProductInstanceRequest);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(DeleteProductInstanceRequest other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (ProductInstanceId != other.ProductInstanceId) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      int hash = 1;
      // An empty id leaves the hash at 1, unless unknown fields are present.
      if (ProductInstanceId.Length != 0) hash ^= ProductInstanceId.GetHashCode();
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
        // The id is written only when non-empty, under tag 10 (field 1, length-delimited).
        output.WriteString(ProductInstanceId);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      int size = 0;
      if (ProductInstanceId.Length != 0) {
        // For the id "abc" this adds 1 + 1 + 3 = 5 bytes.
        size += 1 + pb::CodedOutputStream.ComputeStringSize(ProductInstanceId);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(DeleteProductInstanceRequest other) {
      if (other == null) {
        return;
      }
      // An empty id in the source leaves the current id unchanged.
      if (other.ProductInstanceId.Length != 0) {
        ProductInstanceId = other.ProductInstanceId;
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
            // The last field-1 record read wins.
            ProductInstanceId = input.ReadString();
            break;
          }
        }
      }
    }

  }

  #endregion

}

#endregion Designer generated code
