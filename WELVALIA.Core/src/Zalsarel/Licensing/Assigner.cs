/*
 * Defines the licensing messages AssignerLicenses and LicensePool. AssignerLicenses is a list of
 * LicensePool entries; LicensePool has an Id, a list of License messages and a list of PathItem
 * entries, each PathItem holding a Type enum value and a display name. The reflection holder
 * builds their descriptor once from embedded bytes and lists LicenseReflection.Descriptor as its
 * dependency, so that descriptor is built first. Repeated fields are read-only lists that are
 * never null: serialization writes each element under its own tag, merging appends elements, and
 * scalars at their proto3 default are skipped. Unrecognized fields are kept and written back.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Zalsarel.Licensing {

  /// <summary>Holder for reflection information generated from zalsarel/licensing/assigner.proto</summary>
  public static partial class AssignerReflection {

    #region Descriptor
    /// <summary>File descriptor for zalsarel/licensing/assigner.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      get { return descriptor; }
    }
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// The dependency array must list every descriptor this file imports; reading
    /// LicenseReflection.Descriptor here runs that class's static constructor first.
    /// </summary>
    static AssignerReflection() {
      // Serialized descriptor in base64; it must describe AssignerLicenses, LicensePool and
      // PathItem in the order the type information below lists them.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "Ch1lZGYyL2xpY2Vuc2luZy9hc3NpZ25lci5wcm90bxIOZWRmMi5saWNlbnNp",
            "bmcaHGVkZjIvbGljZW5zaW5nL2xpY2Vuc2UucHJvdG8iPQoQQXNzaWduZXJM",
            "aWNlbnNlcxIpCgRwb29sGAEgAygLMhsuZWRmMi5saWNlbnNpbmcuTGljZW5z",
            "ZVBvb2wiyQIKC0xpY2Vuc2VQb29sEgoKAmlkGAEgASgJEigKB2xpY2Vuc2UY",
            "AiADKAsyFy5lZGYyLmxpY2Vuc2luZy5MaWNlbnNlEjcKCXBhdGhfaXRlbRgD",
            "IAMoCzIkLmVkZjIubGljZW5zaW5nLkxpY2Vuc2VQb29sLlBhdGhJdGVtGsoB",
            "CghQYXRoSXRlbRI3CgR0eXBlGAEgASgOMikuZWRmMi5saWNlbnNpbmcuTGlj",
            "ZW5zZVBvb2wuUGF0aEl0ZW0uVHlwZRIUCgxkaXNwbGF5X25hbWUYAiABKAki",
            "bwoEVHlwZRIMCghJTVBMSUNJVBAAEgsKB0FDQ09VTlQQARILCgdDT01QQU5Z",
            "EAISCAoEU0lURRADEg8KC01TUF9DT01QQU5ZEAQSEAoMTVNQX0NVU1RPTUVS",
            "EAUSEgoOU0VDVVJJVFlfQURNSU4QBmIGcHJvdG8z"));
      // The outer array order makes MessageTypes[0] AssignerLicenses and MessageTypes[1]
      // LicensePool. PathItem is registered as LicensePool's nested type, with its Type enum
      // passed in the enum slot.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::Zalsarel.Licensing.LicenseReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::Zalsarel.Licensing.AssignerLicenses), global::Zalsarel.Licensing.AssignerLicenses.Parser, new[]{ "Pool" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Zalsarel.Licensing.LicensePool), global::Zalsarel.Licensing.LicensePool.Parser, new[]{ "Id", "License", "PathItem" }, null, null, new pbr::GeneratedClrTypeInfo[] { new pbr::GeneratedClrTypeInfo(typeof(global::Zalsarel.Licensing.LicensePool.Types.PathItem), global::Zalsarel.Licensing.LicensePool.Types.PathItem.Parser, new[]{ "Type", "DisplayName" }, null, new[]{ typeof(global::Zalsarel.Licensing.LicensePool.Types.PathItem.Types.Type) }, null)})
          }));
    }
    #endregion

  }
  #region Messages
  public sealed partial class AssignerLicenses : pb::IMessage<AssignerLicenses> {
    /// <summary>
    /// Shared parser; each parse starts from a new, empty AssignerLicenses.
    /// </summary>
    private static readonly pb::MessageParser<AssignerLicenses> _parser = new pb::MessageParser<AssignerLicenses>(() => new AssignerLicenses());
    /// <summary>
    /// Null until an unknown field arrives, and checked before every use.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<AssignerLicenses> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::Zalsarel.Licensing.AssignerReflection.Descriptor.MessageTypes[0]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public AssignerLicenses() {
    }


    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public AssignerLicenses(AssignerLicenses other) : this() {
      // RepeatedField.Clone also clones each LicensePool, so later changes to either message's
      // pools do not reach the other.
      pool_ = other.pool_.Clone();
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public AssignerLicenses Clone() {
      return new AssignerLicenses(this);
    }

    /// <summary>Field number for the "pool" field.</summary>
    public const int PoolFieldNumber = 1;
    /// <summary>
    /// Tag 10 is field 1 with wire type 2; each pool is written as its own length-delimited entry
    /// and read back with LicensePool.Parser.
    /// </summary>
    private static readonly pb::FieldCodec<global::Zalsarel.Licensing.LicensePool> _repeated_pool_codec
        = pb::FieldCodec.ForMessage(10, global::Zalsarel.Licensing.LicensePool.Parser);
    /// <summary>
    /// Readonly and exposed without a setter, so callers can add or remove pools but cannot replace
    /// the list or set it to null.
    /// </summary>
    private readonly pbc::RepeatedField<global::Zalsarel.Licensing.LicensePool> pool_ = new pbc::RepeatedField<global::Zalsarel.Licensing.LicensePool>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public pbc::RepeatedField<global::Zalsarel.Licensing.LicensePool> Pool {
      get { return pool_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      return Equals(other as AssignerLicenses);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(AssignerLicenses other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // RepeatedField.Equals compares counts and then elements pairwise in order, so the same
      // pools in a different order are not equal.
      if(!pool_.Equals(other.pool_)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      int hash = 1;
      // Unlike scalar fields, the list hash is always mixed in, even when the list is empty.
      hash ^= pool_.GetHashCode();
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
      // Writes one tag-10 record per pool and nothing for an empty list; packing does not apply to
      // message elements.
      pool_.WriteTo(output, _repeated_pool_codec);
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      int size = 0;
      // Each pool costs its tag byte, its length prefix and its own CalculateSize.
      size += pool_.CalculateSize(_repeated_pool_codec);
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(AssignerLicenses other) {
      if (other == null) {
        return;
      }
      // Appends rather than replaces: merging 3 pools into 2 leaves 5, with no removal of
      // duplicates.
      pool_.Add(other.pool_);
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
            // Each tag-10 record adds one pool, so pools spread across the input or across
            // concatenated messages accumulate.
            pool_.AddEntriesFrom(input, _repeated_pool_codec);
            break;
          }
        }
      }
    }

  }

  public sealed partial class LicensePool : pb::IMessage<LicensePool> {
    private static readonly pb::MessageParser<LicensePool> _parser = new pb::MessageParser<LicensePool>(() => new LicensePool());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<LicensePool> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      // LicensePool is the second message in the file, hence MessageTypes[1].
      get { return global::Zalsarel.Licensing.AssignerReflection.Descriptor.MessageTypes[1]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public LicensePool() {
    }


    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public LicensePool(LicensePool other) : this() {
      id_ = other.id_;
      // Both lists are cloned element by element, so the copy shares no License or PathItem
      // objects with the source.
      license_ = other.license_.Clone();
      pathItem_ = other.pathItem_.Clone();
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public LicensePool Clone() {
      return new LicensePool(this);
    }

    /// <summary>Field number for the "id" field.</summary>
    public const int IdFieldNumber = 1;
    /// <summary>
    /// Proto3 default; the setter keeps the value non-null.
    /// </summary>
    private string id_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string Id {
      get { return id_; }
      set {
        id_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "license" field.</summary>
    public const int LicenseFieldNumber = 2;
    /// <summary>
    /// Tag 18 is field 2 with wire type 2: 2 × 8 + 2 = 18.
    /// </summary>
    private static readonly pb::FieldCodec<global::Zalsarel.Licensing.License> _repeated_license_codec
        = pb::FieldCodec.ForMessage(18, global::Zalsarel.Licensing.License.Parser);
    private readonly pbc::RepeatedField<global::Zalsarel.Licensing.License> license_ = new pbc::RepeatedField<global::Zalsarel.Licensing.License>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public pbc::RepeatedField<global::Zalsarel.Licensing.License> License {
      get { return license_; }
    }

    /// <summary>Field number for the "path_item" field.</summary>
    public const int PathItemFieldNumber = 3;
    /// <summary>
    /// Tag 26 is field 3 with wire type 2: 3 × 8 + 2 = 26.
    /// </summary>
    private static readonly pb::FieldCodec<global::Zalsarel.Licensing.LicensePool.Types.PathItem> _repeated_pathItem_codec
        = pb::FieldCodec.ForMessage(26, global::Zalsarel.Licensing.LicensePool.Types.PathItem.Parser);
    /// <summary>
    /// Entry order is preserved through serialization, and Equals depends on it.
    /// </summary>
    private readonly pbc::RepeatedField<global::Zalsarel.Licensing.LicensePool.Types.PathItem> pathItem_ = new pbc::RepeatedField<global::Zalsarel.Licensing.LicensePool.Types.PathItem>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public pbc::RepeatedField<global::Zalsarel.Licensing.LicensePool.Types.PathItem> PathItem {
      get { return pathItem_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      return Equals(other as LicensePool);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(LicensePool other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // The cheapest test comes first; the lists are compared only when the Ids match.
      if (Id != other.Id) return false;
      if(!license_.Equals(other.license_)) return false;
      if(!pathItem_.Equals(other.pathItem_)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      int hash = 1;
      if (Id.Length != 0) hash ^= Id.GetHashCode();
      hash ^= license_.GetHashCode();
      hash ^= pathItem_.GetHashCode();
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
      // Fields are written in field-number order: Id, then licenses, then path items, then unknown
      // fields.
      if (Id.Length != 0) {
        output.WriteRawTag(10);
        output.WriteString(Id);
      }
      license_.WriteTo(output, _repeated_license_codec);
      pathItem_.WriteTo(output, _repeated_pathItem_codec);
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
      // Sums the same three fields that WriteTo writes; an empty list contributes 0.
      size += license_.CalculateSize(_repeated_license_codec);
      size += pathItem_.CalculateSize(_repeated_pathItem_codec);
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(LicensePool other) {
      if (other == null) {
        return;
      }
      // Id is overwritten only by a non-empty value, while both lists are always appended.
      if (other.Id.Length != 0) {
        Id = other.Id;
      }
      license_.Add(other.license_);
      pathItem_.Add(other.pathItem_);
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
          // Id arrives as tag 10, licenses as tag 18 and path items as tag 26; each repeated tag
          // adds one entry to its list.
          case 10: {
            Id = input.ReadString();
            break;
          }
          case 18: {
            license_.AddEntriesFrom(input, _repeated_license_codec);
            break;
          }
          case 26: {
            pathItem_.AddEntriesFrom(input, _repeated_pathItem_codec);
            break;
          }
        }
      }
    }

    #region Nested types
    /// <summary>Container for nested types declared in the LicensePool message type.</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static partial class Types {
      public sealed partial class PathItem : pb::IMessage<PathItem> {
        private static readonly pb::MessageParser<PathItem> _parser = new pb::MessageParser<PathItem>(() => new PathItem());
        private pb::UnknownFieldSet _unknownFields;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public static pb::MessageParser<PathItem> Parser { get { return _parser; } }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public static pbr::MessageDescriptor Descriptor {
          // PathItem is the first type nested in LicensePool, hence NestedTypes[0].
          get { return global::Zalsarel.Licensing.LicensePool.Descriptor.NestedTypes[0]; }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        pbr::MessageDescriptor pb::IMessage.Descriptor {
          get { return Descriptor; }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public PathItem() {
        }


        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public PathItem(PathItem other) : this() {
          // The fields are an enum and an immutable string, so plain assignment copies them fully.
          type_ = other.type_;
          displayName_ = other.displayName_;
          _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public PathItem Clone() {
          return new PathItem(this);
        }

        /// <summary>Field number for the "type" field.</summary>
        public const int TypeFieldNumber = 1;
        /// <summary>
        /// Zero is Implicit, the proto3 default, and every method below treats it as unset.
        /// </summary>
        private global::Zalsarel.Licensing.LicensePool.Types.PathItem.Types.Type type_ = 0;
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public global::Zalsarel.Licensing.LicensePool.Types.PathItem.Types.Type Type {
          get { return type_; }
          set {
            type_ = value;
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

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public override bool Equals(object other) {
          return Equals(other as PathItem);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public bool Equals(PathItem other) {
          if (ReferenceEquals(other, null)) {
            return false;
          }
          if (ReferenceEquals(other, this)) {
            return true;
          }
          if (Type != other.Type) return false;
          if (DisplayName != other.DisplayName) return false;
          return Equals(_unknownFields, other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public override int GetHashCode() {
          int hash = 1;
          // Implicit (0) adds nothing to the hash, matching how it is skipped on the wire.
          if (Type != 0) hash ^= Type.GetHashCode();
          if (DisplayName.Length != 0) hash ^= DisplayName.GetHashCode();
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
          // Tag 8 is field 1 as a varint; an Implicit type is not written, so it reads back as 0
          // anyway.
          if (Type != 0) {
            output.WriteRawTag(8);
            output.WriteEnum((int) Type);
          }
          if (DisplayName.Length != 0) {
            // Tag 18 is field 2, length-delimited.
            output.WriteRawTag(18);
            output.WriteString(DisplayName);
          }
          if (_unknownFields != null) {
            _unknownFields.WriteTo(output);
          }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public int CalculateSize() {
          int size = 0;
          if (Type != 0) {
            // Enum values up to 127 fit in one varint byte, so Type Site (3) costs 1 + 1 = 2
            // bytes.
            size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) Type);
          }
          if (DisplayName.Length != 0) {
            size += 1 + pb::CodedOutputStream.ComputeStringSize(DisplayName);
          }
          if (_unknownFields != null) {
            size += _unknownFields.CalculateSize();
          }
          return size;
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public void MergeFrom(PathItem other) {
          if (other == null) {
            return;
          }
          // An Implicit source type never overwrites a non-default one during a merge.
          if (other.Type != 0) {
            Type = other.Type;
          }
          if (other.DisplayName.Length != 0) {
            DisplayName = other.DisplayName;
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
                // Writes the backing field directly and casts the raw number, so values outside
                // the declared members are kept as they are rather than rejected.
                type_ = (global::Zalsarel.Licensing.LicensePool.Types.PathItem.Types.Type) input.ReadEnum();
                break;
              }
              case 18: {
                DisplayName = input.ReadString();
                break;
              }
            }
          }
        }

        #region Nested types
        /// <summary>Container for nested types declared in the PathItem message type.</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public static partial class Types {
          /// <summary>
          /// Member values are the numbers sent on the wire, and OriginalName records the proto
          /// spelling used by JSON formatting and reflection. Renumbering a member changes how
          /// previously serialized messages decode.
          /// </summary>
          public enum Type {
            [pbr::OriginalName("IMPLICIT")] Implicit = 0,
            [pbr::OriginalName("ACCOUNT")] Account = 1,
            [pbr::OriginalName("COMPANY")] Company = 2,
            [pbr::OriginalName("SITE")] Site = 3,
            [pbr::OriginalName("MSP_COMPANY")] MspCompany = 4,
            [pbr::OriginalName("MSP_CUSTOMER")] MspCustomer = 5,
            [pbr::OriginalName("SECURITY_ADMIN")] SecurityAdmin = 6,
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
