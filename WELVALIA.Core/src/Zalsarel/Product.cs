/*
 * Defines the Product message and how it is read, written, sized, merged, compared and cloned in
 * the protobuf wire format. ProductReflection turns an embedded descriptor into a FileDescriptor
 * once, and Product.Descriptor returns that descriptor's first message type. Product holds three
 * fields: a code, a display name and a UnitType. Under proto3 rules a field at its default value
 * (0, empty string, Unknown) is never written. Any tag Product doesn't recognise is kept in
 * _unknownFields, so parsing a message and writing it again preserves those bytes. CalculateSize
 * and WriteTo must describe exactly the same bytes.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Zalsarel {

  /// <summary>Holder for reflection information generated from zalsarel/product.proto</summary>
  public static partial class ProductReflection {

    #region Descriptor
    /// <summary>File descriptor for zalsarel/product.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      get { return descriptor; }
    }
    /// <summary>
    /// Only the static constructor sets this. C# runs that constructor before the first access to
    /// Descriptor, so Descriptor is never read while still null.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    static ProductReflection() {
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "ChJlZGYyL3Byb2R1Y3QucHJvdG8SBGVkZjIilgEKB1Byb2R1Y3QSFAoMcHJv",
            "ZHVjdF9jb2RlGAEgASgNEhQKDGRpc3BsYXlfbmFtZRgCIAEoCRIvCg91bml0",
            "X3RvX2NvbnN1bWUYAyABKA4yFi5lZGYyLlByb2R1Y3QuVW5pdFR5cGUiLgoI",
            "VW5pdFR5cGUSCwoHVU5LTk9XThAAEggKBFVTRVIQARILCgdPVFBfU01TEAJi",
            "BnByb3RvMw=="));
      // The empty array means the descriptor imports no other files. The type info ties Product,
      // its Parser, its three property names and the nested UnitType enum to the descriptor's
      // first message.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { },
          new pbr::GeneratedClrTypeInfo(null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::Zalsarel.Product), global::Zalsarel.Product.Parser, new[]{ "ProductCode", "DisplayName", "UnitToConsume" }, null, new[]{ typeof(global::Zalsarel.Product.Types.UnitType) }, null)
          }));
    }
    #endregion

  }
  #region Messages
  public sealed partial class Product : pb::IMessage<Product> {
    /// <summary>
    /// A single parser is shared, but every parse starts from a fresh Product made by this lambda,
    /// so parsed messages never share state.
    /// </summary>
    private static readonly pb::MessageParser<Product> _parser = new pb::MessageParser<Product>(() => new Product());
    /// <summary>
    /// Stays null until a parse or merge meets an unrecognised tag. Every use either checks for
    /// null or hands null on to the library.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<Product> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::Zalsarel.ProductReflection.Descriptor.MessageTypes[0]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public Product() {
    }


    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public Product(Product other) : this() {
      // Strings are immutable and the other two fields are value types, so plain assignment makes
      // an independent copy; only the unknown-field set needs cloning.
      productCode_ = other.productCode_;
      displayName_ = other.displayName_;
      unitToConsume_ = other.unitToConsume_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public Product Clone() {
      return new Product(this);
    }

    /// <summary>Field number for the "product_code" field.</summary>
    public const int ProductCodeFieldNumber = 1;
    private uint productCode_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public uint ProductCode {
      get { return productCode_; }
      set {
        productCode_ = value;
      }
    }

    /// <summary>Field number for the "display_name" field.</summary>
    public const int DisplayNameFieldNumber = 2;
    private string displayName_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string DisplayName {
      get { return displayName_; }
      set {
        // Rejects null with ArgumentNullException. DisplayName is therefore never null, and the
        // Length checks in hashing, writing, sizing and merging can't throw.
        displayName_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "unit_to_consume" field.</summary>
    public const int UnitToConsumeFieldNumber = 3;
    /// <summary>
    /// 0 is Unknown, the proto3 default, which is never written to the wire.
    /// </summary>
    private global::Zalsarel.Product.Types.UnitType unitToConsume_ = 0;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::Zalsarel.Product.Types.UnitType UnitToConsume {
      get { return unitToConsume_; }
      set {
        unitToConsume_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      // Any non-Product object, including null, becomes null through "as", and the typed overload
      // then returns false.
      return Equals(other as Product);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(Product other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (ProductCode != other.ProductCode) return false;
      if (DisplayName != other.DisplayName) return false;
      if (UnitToConsume != other.UnitToConsume) return false;
      // Two messages without unknown fields both hold null here, and object.Equals(null, null) is
      // true, so they compare equal.
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      // Only non-default fields are mixed in, so every message equal to a default Product hashes
      // to 1, which keeps the hash consistent with Equals. For example, a message with only
      // ProductCode 5 gives 1 ^ 5 = 4.
      int hash = 1;
      if (ProductCode != 0) hash ^= ProductCode.GetHashCode();
      if (DisplayName.Length != 0) hash ^= DisplayName.GetHashCode();
      if (UnitToConsume != 0) hash ^= UnitToConsume.GetHashCode();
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
      // Tag 8 is (1 << 3) | 0, meaning field 1 with varint wire type. Zero is skipped, so a code
      // of 0 can't be told apart from an absent one.
      if (ProductCode != 0) {
        output.WriteRawTag(8);
        output.WriteUInt32(ProductCode);
      }
      if (DisplayName.Length != 0) {
        // Tag 18 is (2 << 3) | 2, the length-delimited type: a length prefix followed by the UTF-8
        // bytes.
        output.WriteRawTag(18);
        output.WriteString(DisplayName);
      }
      if (UnitToConsume != 0) {
        // Tag 24 is (3 << 3) | 0; the enum is sent as its int value in a varint.
        output.WriteRawTag(24);
        output.WriteEnum((int) UnitToConsume);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      int size = 0;
      if (ProductCode != 0) {
        // Each tag takes one byte, because field numbers below 16 give tags under 128. For
        // example, ProductCode 300 needs a two-byte varint, so this adds 3.
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(ProductCode);
      }
      if (DisplayName.Length != 0) {
        // ComputeStringSize includes the length prefix. For example, "Key" takes 1 byte of length
        // plus 3 bytes of text, so this adds 5.
        size += 1 + pb::CodedOutputStream.ComputeStringSize(DisplayName);
      }
      if (UnitToConsume != 0) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) UnitToConsume);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(Product other) {
      if (other == null) {
        return;
      }
      // Only the non-default values of other overwrite this message, so a merge can never reset a
      // field back to 0, empty or Unknown.
      if (other.ProductCode != 0) {
        ProductCode = other.ProductCode;
      }
      if (other.DisplayName.Length != 0) {
        DisplayName = other.DisplayName;
      }
      if (other.UnitToConsume != 0) {
        UnitToConsume = other.UnitToConsume;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      // ReadTag returns 0 at the end of input, which ends the loop. Fields are applied in the
      // order they are read, so a field that appears twice on the wire keeps its last value.
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            // Any other tag is stored as unknown rather than rejected. This includes a known field
            // number sent with another wire type, such as tag 10 for field 1.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 8: {
            ProductCode = input.ReadUInt32();
            break;
          }
          case 18: {
            DisplayName = input.ReadString();
            break;
          }
          case 24: {
            // The int is cast without a range check, so a value such as 7 is kept as (UnitType)7
            // and written back as 7.
            unitToConsume_ = (global::Zalsarel.Product.Types.UnitType) input.ReadEnum();
            break;
          }
        }
      }
    }

    #region Nested types
    /// <summary>Container for nested types declared in the Product message type.</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static partial class Types {
      public enum UnitType {
        [pbr::OriginalName("UNKNOWN")] Unknown = 0,
        [pbr::OriginalName("USER")] User = 1,
        [pbr::OriginalName("OTP_SMS")] OtpSms = 2,
      }

    }
    #endregion

  }

  #endregion

}

#endregion Designer generated code
