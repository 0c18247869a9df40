#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pbr = global::Google.Protobuf.Reflection;
namespace Zalsarel.Licensing {

  /// <summary>Holder for reflection information generated from zalsarel/licensing/license.proto</summary>
  public static class LicenseReflection {
    #region Descriptor
    /// <summary>
    /// Assigned exactly once, inside the static constructor, and nothing else in the class writes
    /// it, so it stays fixed after type initialization.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// The first read of this property forces the static constructor to run, so the returned
    /// descriptor is always fully built; if construction threw, every read raises
    /// TypeInitializationException instead.
    /// </summary>
    public static pbr::FileDescriptor Descriptor {
      get { return descriptor; }
    }
    #endregion

    /// <summary>
    /// The CLR runs this body at most once and under a lock, so concurrent first reads of
    /// Descriptor all see the same instance.
    /// </summary>
    static LicenseReflection() {
      // The chunks are joined with no separator into one Base64 text, and the decoded bytes are a
      // serialized FileDescriptorProto. A malformed chunk would make FromBase64String throw
      // FormatException, which fails initialization of the whole type.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "ChxlZGYyL2xpY2Vuc2luZy9saWNlbnNlLnByb3RvEg5lZGYyLmxpY2Vuc2lu",
            "ZxoPZWRmMi9lZGYyLnByb3RvGhJlZGYyL3Byb2R1Y3QucHJvdG8i8Q4KB0xp",
            "Y2Vuc2USCgoCaWQYAiABKAkSCwoDa2V5GAMgASgJEhQKDGRpc3BsYXlfbmFt",
            "ZRgEIAEoCRIfCg9hY3RpdmF0aW9uX2RhdGUYBSABKARCBoKmHQIQAhIfCg9l",
            "eHBpcmF0aW9uX2RhdGUYBiABKARCBoKmHQIQAhIwCgdyZW5ld2FsGAcgASgL",
            "Mh8uZWRmMi5saWNlbnNpbmcuTGljZW5zZS5SZW5ld2FsEiwKBW1vZGVsGAgg",
            "ASgLMh0uZWRmMi5saWNlbnNpbmcuTGljZW5zZS5Nb2RlbBIwCgdwcm9ncmFt",
            "GAkgASgOMh8uZWRmMi5saWNlbnNpbmcuTGljZW5zZS5Qcm9ncmFtEjIKCHJl",
            "ZmVycmFsGAogASgLMiAuZWRmMi5saWNlbnNpbmcuTGljZW5zZS5SZWZlcnJh",
            "bBI7Cg1jdXN0b21lcl90eXBlGAsgASgOMiQuZWRmMi5saWNlbnNpbmcuTGlj",
            "ZW5zZS5DdXN0b21lclR5cGUSMwoEdHlwZRgMIAEoDjIlLmVkZjIubGljZW5z",
            "aW5nLkxpY2Vuc2UuQ29udGFpbmVyVHlwZRI6Cglvd25lcnNoaXAYDSABKA4y",
            "Jy5lZGYyLmxpY2Vuc2luZy5MaWNlbnNlLk93bmVyc2hpcFN0YXR1cxIRCglk",
            "ZWFsX2NvZGUYDiABKAkSLAoFYWxlcnQYDyADKAsyHS5lZGYyLmxpY2Vuc2lu",
            "Zy5MaWNlbnNlLkFsZXJ0EjgKD2xpY2Vuc2VfbWFuYWdlchgQIAEoCzIfLmVk",
            "ZjIubGljZW5zaW5nLkxpY2Vuc2UuQ29udGFjdBIyCgRpdGVtGBEgAygLMiQu",
            "ZWRmMi5saWNlbnNpbmcuTGljZW5zZS5MaWNlbnNlZEl0ZW0aMQoHQ29udGFj",
            "dBIKCgJpZBgBIAEoCRIMCgRuYW1lGAIgASgJEgwKBG1haWwYAyABKAka2gEK",
            "BUFsZXJ0EjAKBHR5cGUYASABKA4yIi5lZGYyLmxpY2Vuc2luZy5MaWNlbnNl",
            "LkFsZXJ0LlR5cGUSOAoIc2V2ZXJpdHkYAiABKA4yJi5lZGYyLmxpY2Vuc2lu",
            "Zy5MaWNlbnNlLkFsZXJ0LlNldmVyaXR5Eg8KB2tiX2xpbmsYAyADKAkiJAoE",
            "VHlwZRIMCghRVUFOVElUWRAAEg4KCkVYUElSQVRJT04QASIuCghTZXZlcml0",
            "eRIKCgZOT1JNQUwQABILCgdXQVJOSU5HEAESCQoFRVJST1IQAhpHCgVVbml0",
            "cxINCgV0b3RhbBgBIAEoDRIQCghjb25zdW1lZBgCIAEoDRIPCgdvZmZsaW5l",
            "GAMgASgNEgwKBGZyZWUYBCABKA0atAIKBU1vZGVsEjAKBHR5cGUYASABKA4y",
            "Ii5lZGYyLmxpY2Vuc2luZy5MaWNlbnNlLk1vZGVsLlR5cGUSMgoFc3RhdGUY",
            "AiABKA4yIy5lZGYyLmxpY2Vuc2luZy5MaWNlbnNlLk1vZGVsLlN0YXRlIoIB",
            "CgVTdGF0ZRIMCghJTkFDVElWRRAAEhEKDUZSRUVfT1JfVFJJQUwQARIOCgpQ",
            "Uk9EVUNUSVZFEAISDAoIRVhURU5ERUQQAxILCgdFWFBJUkVEEAQSDQoJU1VT",
            "UEVOREVEEAUSEAoMVU5TVUJTQ1JJQkVEEAYSDAoIQ0FOQ0VMRUQQByJACgRU",
            "eXBlEg8KC1RSQURJVElPTkFMEAASDAoIRlJFRU1JVU0QARIQCgxTVUJTQ1JJ",
            "UFRJT04QAhIHCgNNU1AQAxqCAQoHUmVuZXdhbBIyCgR0eXBlGAEgASgOMiQu",
            "ZWRmMi5saWNlbnNpbmcuTGljZW5zZS5SZW5ld2FsLlR5cGUSDgoGcGVyaW9k",
            "GAIgASgNIjMKBFR5cGUSEAoMTk9UX1BPU1NJQkxFEAASCgoGTUFOVUFMEAES",
            "DQoJQVVUT01BVElDEAIaLAoIUmVmZXJyYWwSDAoEY29kZRgBIAEoCRISCgp1",
            "bml0c191c2VkGAIgASgNGooBCgxMaWNlbnNlZEl0ZW0SHgoHcHJvZHVjdBgB",
            "IAEoCzINLmVkZjIuUHJvZHVjdBIsCgV1bml0cxgCIAEoCzIdLmVkZjIubGlj",
            "ZW5zaW5nLkxpY2Vuc2UuVW5pdHMSLAoFYWxlcnQYAyADKAsyHS5lZGYyLmxp",
            "Y2Vuc2luZy5MaWNlbnNlLkFsZXJ0IjIKB1Byb2dyYW0SCAoERlVMTBAAEgkK",
            "BVRSSUFMEAESEgoOTk9UX0ZPUl9SRVNBTEUQAiIzCgxDdXN0b21lclR5cGUS",
            "BwoDTVNQEAASDAoIQlVTSU5FU1MQARIMCghDT05TVU1FUhACIkIKDUNvbnRh",
            "aW5lclR5cGUSCwoHUFJPRFVDVBAAEgoKBkJVTkRMRRABEgsKB1NFUlZJQ0UQ",
            "AhILCgdQQUNLQUdFEAMiSQoPT3duZXJzaGlwU3RhdHVzEhQKEE5PVF9ZRVRf",
            "VkVSSUZJRUQQABIMCghWRVJJRklFRBABEhIKDk5PVF9WRVJJRklBQkxFEAJK",
            "BAgBEAJSBG5hbWVCLgocc2VydmljZXMuZXNldC5lZGYyLmxpY2Vuc2luZ0IM",
            "TGljZW5zZVByb3RvUAFiBnByb3RvMw=="));
      // FromGeneratedCode parses the bytes and resolves type references against the two dependency
      // descriptors; reading their Descriptor properties initializes those classes first. It binds
      // each message descriptor to the GeneratedClrTypeInfo at the same position. The outer info
      // passes null for file-level enums and lists only License, whose nested infos follow in the
      // order Contact, Alert, Units, Model, Renewal, Referral, LicensedItem. In each entry, the
      // property-name array must match the message's fields in declaration order, the null fourth
      // argument means no oneofs, and the enum type list must match the nested enum order.
      // Reordering any of these arrays would bind fields or enums to the wrong members.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::Zalsarel.Edf2Reflection.Descriptor, global::Zalsarel.ProductReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::Zalsarel.Licensing.License), global::Zalsarel.Licensing.License.Parser, new[]{ "Id", "Key", "DisplayName", "ActivationDate", "ExpirationDate", "Renewal", "Model", "Program", "Referral", "CustomerType", "Type", "Ownership", "DealCode", "Alert", "LicenseManager", "Item" }, null, new[]{ typeof(global::Zalsarel.Licensing.License.Types.Program), typeof(global::Zalsarel.Licensing.License.Types.CustomerType), typeof(global::Zalsarel.Licensing.License.Types.ContainerType), typeof(global::Zalsarel.Licensing.License.Types.OwnershipStatus) }, new pbr::GeneratedClrTypeInfo[] { new pbr::GeneratedClrTypeInfo(typeof(global::Zalsarel.Licensing.License.Types.Contact), global::Zalsarel.Licensing.License.Types.Contact.Parser, new[]{ "Id", "Name", "Mail" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Zalsarel.Licensing.License.Types.Alert), global::Zalsarel.Licensing.License.Types.Alert.Parser, new[]{ "Type", "Severity", "KbLink" }, null, new[]{ typeof(global::Zalsarel.Licensing.License.Types.Alert.Types.Type), typeof(global::Zalsarel.Licensing.License.Types.Alert.Types.Severity) }, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Zalsarel.Licensing.License.Types.Units), global::Zalsarel.Licensing.License.Types.Units.Parser, new[]{ "Total", "Consumed", "Offline", "Free" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Zalsarel.Licensing.License.Types.Model), global::Zalsarel.Licensing.License.Types.Model.Parser, new[]{ "Type", "State" }, null, new[]{ typeof(global::Zalsarel.Licensing.License.Types.Model.Types.State), typeof(global::Zalsarel.Licensing.License.Types.Model.Types.Type) }, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Zalsarel.Licensing.License.Types.Renewal), global::Zalsarel.Licensing.License.Types.Renewal.Parser, new[]{ "Type", "Period" }, null, new[]{ typeof(global::Zalsarel.Licensing.License.Types.Renewal.Types.Type) }, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Zalsarel.Licensing.License.Types.Referral), global::Zalsarel.Licensing.License.Types.Referral.Parser, new[]{ "Code", "UnitsUsed" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Zalsarel.Licensing.License.Types.LicensedItem), global::Zalsarel.Licensing.License.Types.LicensedItem.Parser, new[]{ "Product", "Units", "Alert" }, null, null, null)})
          }));
    }
  }
}

#endregion Designer generated code
