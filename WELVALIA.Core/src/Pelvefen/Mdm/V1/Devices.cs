/*
 * Defines binary-serializable request and response messages for a remote service, with all of them
 * tied to one protobuf file descriptor. DevicesReflection builds that descriptor once from an
 * embedded Base64 blob, and each message's Descriptor property looks up its own entry in it by
 * position. ScanRequest holds four fields plus any unrecognized ones. It moves them to and from
 * the wire format through paired methods: MergeFrom(CodedInputStream) reads tags, WriteTo emits
 * them, and CalculateSize predicts exactly how many bytes WriteTo will produce. Fields holding
 * their default value (zero enum, empty string, false) are skipped when writing and merging, so an
 * unset field and a field set to its default cannot be told apart.
 */
namespace Pelvefen.Mdm.V1 {

  /// <summary>Holder for reflection information generated from pelvefen/mdm/v1/devices.proto</summary>
  public static class DevicesReflection {
    #region Descriptor
    /// <summary>File descriptor for pelvefen/mdm/v1/devices.proto</summary>
    public static Google.Protobuf.Reflection.FileDescriptor Descriptor {
      get { return descriptor; }
    }
    /// <summary>
    /// Assigned once in the static constructor and never changed afterwards, so every message
    /// Descriptor lookup shares this single instance.
    /// </summary>
    private static Google.Protobuf.Reflection.FileDescriptor descriptor;

    /// <summary>
    /// The runtime runs this type initializer once, before the first access to Descriptor, so
    /// message types can read the descriptor without checking whether it has been built.
    /// </summary>
    static DevicesReflection() {
      // The concatenated string is a Base64-encoded serialized file descriptor; it is only decoded
      // to bytes here, and its meaning comes from FromGeneratedCode below.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "ChllY3AzL21kbS92MS9kZXZpY2VzLnByb3RvEgtlY3AzLm1kbS52MRoPZWRm",
            "Mi9lZGYyLnByb3RvIuwBCgtTY2FuUmVxdWVzdBI6CgxzY2FuX3Byb2ZpbGUY",
            "ASABKA4yJC5lY3AzLm1kbS52MS5TY2FuUmVxdWVzdC5TY2FuUHJvZmlsZRIb",
            "ChNjdXN0b21fcHJvZmlsZV9uYW1lGAIgASgJEhQKDHNjYW5fdGFyZ2V0cxgD",
            "IAMoCRIYChBjbGVhbmluZ19lbmFibGVkGAQgASgIIlQKC1NjYW5Qcm9maWxl",
            "EgwKCElOX0RFUFRIEAASCQoFU01BUlQQARIQCgxDT05URVhUX01FTlUQAhIO",
            "CgpNWV9QUk9GSUxFEAMSCgoGQ1VTVE9NEAQiDgoMU2NhblJlc3BvbnNlIhEK",
            "D0RlRW5yb2xsUmVxdWVzdCISChBEZUVucm9sbFJlc3BvbnNlIjQKFURpc3Bs",
            "YXlNZXNzYWdlUmVxdWVzdBINCgV0aXRsZRgBIAEoCRIMCgR0ZXh0GAIgASgJ",
            "IhgKFkRpc3BsYXlNZXNzYWdlUmVzcG9uc2UiEwoRU291bmRTaXJlblJlcXVl",
            "c3QiFAoSU291bmRTaXJlblJlc3BvbnNlIg0KC0xvY2tSZXF1ZXN0Ig4KDExv",
            "Y2tSZXNwb25zZSIPCg1VbmxvY2tSZXF1ZXN0IhAKDlVubG9ja1Jlc3BvbnNl",
            "IhQKEkdldExvY2F0aW9uUmVxdWVzdCIVChNHZXRMb2NhdGlvblJlc3BvbnNl",
            "Ig0KC1dpcGVSZXF1ZXN0Ig4KDFdpcGVSZXNwb25zZSIQCg5SZXN0YXJ0UmVx",
            "dWVzdCIRCg9SZXN0YXJ0UmVzcG9uc2UiOQobVXBkYXRlUHJvZHVjdE1vZHVs",
            "ZXNSZXF1ZXN0EhoKEmNsZWFyX3VwZGF0ZV9jYWNoZRgBIAEoCCIeChxVcGRh",
            "dGVQcm9kdWN0TW9kdWxlc1Jlc3BvbnNlIhcKFVVwZ3JhZGVQcm9kdWN0UmVx",
            "dWVzdCIYChZVcGdyYWRlUHJvZHVjdFJlc3BvbnNlIjIKFkFjdGl2YXRlUHJv",
            "ZHVjdFJlcXVlc3QSGAoQZGVwbG95bWVudF90b2tlbhgBIAEoDCIZChdBY3Rp",
            "dmF0ZVByb2R1Y3RSZXNwb25zZSLNAgoZSW5zdGFsbEFwcGxpY2F0aW9uUmVx",
            "dWVzdBIaChJkaXJlY3RfcGFja2FnZV91cmwYASABKAkSVAoScmVwb3NpdG9y",
            "eV9wYWNrYWdlGAIgASgLMjguZWNwMy5tZG0udjEuSW5zdGFsbEFwcGxpY2F0",
            "aW9uUmVxdWVzdC5SZXBvc2l0b3J5UGFja2FnZRq9AQoRUmVwb3NpdG9yeVBh",
            "Y2thZ2USFgoOcGFja2FnZV9hcHBfaWQYASABKAkSFwoPcGFja2FnZV92ZXJz",
            "aW9uGAIgASgJEhIKCnBhY2thZ2Vfb3MYAyABKAkSFAoMcGFja2FnZV9sYW5n",
            "GAQgASgJEhQKDHBhY2thZ2VfbmFtZRgFIAEoCRIbChNwYWNrYWdlX2Rlc2Ny",
            "aXB0aW9uGAYgASgJEhoKEnBhY2thZ2Vfb3Nfc3lzdGVtcxgHIAEoCSIcChpJ",
            "bnN0YWxsQXBwbGljYXRpb25SZXNwb25zZSIzChpVbmluc3RhbGxBcGxpY2F0",
            "aW9uUmVxdWVzdBIVCg1zb2Z0d2FyZV9uYW1lGAEgASgJIh0KG1VuaW5zdGFs",
            "bEFwbGljYXRpb25SZXNwb25zZSIwChdTZXRDb25maWd1cmF0aW9uUmVxdWVz",
            "dBIVCg1jb25maWd1cmF0aW9uGAEgASgMIhoKGFNldENvbmZpZ3VyYXRpb25S",
            "ZXNwb25zZSIZChdHZXRDb25kaWd1cmF0aW9uUmVxdWVzdCIaChhHZXRDb25k",
            "aWd1cmF0aW9uUmVzcG9uc2UiGQoXR2V0RW5yb2xsbWVudFVybFJlcXVlc3Qi",
            "GgoYR2V0RW5yb2xsbWVudFVybFJlc3BvbnNlMucKCgdEZXZpY2VzEj0KBFNj",
            "YW4SGC5lY3AzLm1kbS52MS5TY2FuUmVxdWVzdBoZLmVjcDMubWRtLnYxLlNj",
            "YW5SZXNwb25zZSIAEkkKCERlRW5yb2xsEhwuZWNwMy5tZG0udjEuRGVFbnJv",
            "bGxSZXF1ZXN0Gh0uZWNwMy5tZG0udjEuRGVFbnJvbGxSZXNwb25zZSIAElsK",
            "DkRpc3BsYXlNZXNzYWdlEiIuZWNwMy5tZG0udjEuRGlzcGxheU1lc3NhZ2VS",
            "ZXF1ZXN0GiMuZWNwMy5tZG0udjEuRGlzcGxheU1lc3NhZ2VSZXNwb25zZSIA",
            "Ek8KClNvdW5kU2lyZW4SHi5lY3AzLm1kbS52MS5Tb3VuZFNpcmVuUmVxdWVz",
            "dBofLmVjcDMubWRtLnYxLlNvdW5kU2lyZW5SZXNwb25zZSIAEj0KBExvY2sS",
            "GC5lY3AzLm1kbS52MS5Mb2NrUmVxdWVzdBoZLmVjcDMubWRtLnYxLkxvY2tS",
            "ZXNwb25zZSIAEkMKBlVubG9jaxIaLmVjcDMubWRtLnYxLlVubG9ja1JlcXVl",
            "c3QaGy5lY3AzLm1kbS52MS5VbmxvY2tSZXNwb25zZSIAElIKC0dldExvY2F0",
            "aW9uEh8uZWNwMy5tZG0udjEuR2V0TG9jYXRpb25SZXF1ZXN0GiAuZWNwMy5t",
            "ZG0udjEuR2V0TG9jYXRpb25SZXNwb25zZSIAEj0KBFdpcGUSGC5lY3AzLm1k",
            "bS52MS5XaXBlUmVxdWVzdBoZLmVjcDMubWRtLnYxLldpcGVSZXNwb25zZSIA",
            "EkYKB1Jlc3RhcnQSGy5lY3AzLm1kbS52MS5SZXN0YXJ0UmVxdWVzdBocLmVj",
            "cDMubWRtLnYxLlJlc3RhcnRSZXNwb25zZSIAEm0KFFVwZGF0ZVByb2R1Y3RN",
            "b2R1bGVzEiguZWNwMy5tZG0udjEuVXBkYXRlUHJvZHVjdE1vZHVsZXNSZXF1",
            "ZXN0GikuZWNwMy5tZG0udjEuVXBkYXRlUHJvZHVjdE1vZHVsZXNSZXNwb25z",
            "ZSIAElsKDlVwZ3JhZGVQcm9kdWN0EiIuZWNwMy5tZG0udjEuVXBncmFkZVBy",
            "b2R1Y3RSZXF1ZXN0GiMuZWNwMy5tZG0udjEuVXBncmFkZVByb2R1Y3RSZXNw",
            "b25zZSIAEl4KD0FjdGl2YXRlUHJvZHVjdBIjLmVjcDMubWRtLnYxLkFjdGl2",
            "YXRlUHJvZHVjdFJlcXVlc3QaJC5lY3AzLm1kbS52MS5BY3RpdmF0ZVByb2R1",
            "Y3RSZXNwb25zZSIAEmcKEkluc3RhbGxBcHBsaWNhdGlvbhImLmVjcDMubWRt",
            "LnYxLkluc3RhbGxBcHBsaWNhdGlvblJlcXVlc3QaJy5lY3AzLm1kbS52MS5J",
            "bnN0YWxsQXBwbGljYXRpb25SZXNwb25zZSIAEmoKE1VuaW5zdGFsbEFwbGlj",
            "YXRpb24SJy5lY3AzLm1kbS52MS5Vbmluc3RhbGxBcGxpY2F0aW9uUmVxdWVz",
            "dBooLmVjcDMubWRtLnYxLlVuaW5zdGFsbEFwbGljYXRpb25SZXNwb25zZSIA",
            "EmEKEFNldENvbmZpZ3VyYXRpb24SJC5lY3AzLm1kbS52MS5TZXRDb25maWd1",
            "cmF0aW9uUmVxdWVzdBolLmVjcDMubWRtLnYxLlNldENvbmZpZ3VyYXRpb25S",
            "ZXNwb25zZSIAEmEKEEdldENvbmRpZ3VyYXRpb24SJC5lY3AzLm1kbS52MS5H",
            "ZXRDb25kaWd1cmF0aW9uUmVxdWVzdBolLmVjcDMubWRtLnYxLkdldENvbmRp",
            "Z3VyYXRpb25SZXNwb25zZSIAMtABCghDdXN0b21lchJhChBHZXRFbnJvbGxt",
            "ZW50VXJsEiQuZWNwMy5tZG0udjEuR2V0RW5yb2xsbWVudFVybFJlcXVlc3Qa",
            "JS5lY3AzLm1kbS52MS5HZXRFbnJvbGxtZW50VXJsUmVzcG9uc2UiABJhChBT",
            "ZXRDb25maWd1cmF0aW9uEiQuZWNwMy5tZG0udjEuU2V0Q29uZmlndXJhdGlv",
            "blJlcXVlc3QaJS5lY3AzLm1kbS52MS5TZXRDb25maWd1cmF0aW9uUmVzcG9u",
            "c2UiAEInChlzZXJ2aWNlcy5lc2V0LmVjcDMubWRtLnYxQghNZG1Qcm90b1AB",
            "YgZwcm90bzM="));
      // Builds the descriptor from the bytes, with the Edf2Reflection descriptor passed as a
      // dependency that must already be built. The type-info list is matched to the descriptor's
      // messages by position, which is why ScanRequest, listed first, is found at MessageTypes[0].
      // Each entry gives the CLR type, its parser, its property names in field order, and any
      // nested enums or messages. An example is the RepositoryPackage type nested inside
      // InstallApplicationRequest. The leading null means the file declares no top-level enums.
      descriptor = Google.Protobuf.Reflection.FileDescriptor.FromGeneratedCode(descriptorData,
          new Google.Protobuf.Reflection.FileDescriptor[] { global::Zalsarel.Edf2Reflection.Descriptor, },
          new Google.Protobuf.Reflection.GeneratedClrTypeInfo(null, new Google.Protobuf.Reflection.GeneratedClrTypeInfo[] {
            new Google.Protobuf.Reflection.GeneratedClrTypeInfo(typeof(global::Pelvefen.Mdm.V1.ScanRequest), global::Pelvefen.Mdm.V1.ScanRequest.Parser, new[]{ "ScanProfile", "CustomProfileName", "ScanTargets", "CleaningEnabled" }, null, new[]{ typeof(global::Pelvefen.Mdm.V1.ScanRequest.Types.ScanProfile) }, null),
            new Google.Protobuf.Reflection.GeneratedClrTypeInfo(typeof(global::Pelvefen.Mdm.V1.ScanResponse), global::Pelvefen.Mdm.V1.ScanResponse.Parser, null, null, null, null),
            new Google.Protobuf.Reflection.GeneratedClrTypeInfo(typeof(global::Pelvefen.Mdm.V1.DeEnrollRequest), global::Pelvefen.Mdm.V1.DeEnrollRequest.Parser, null, null, null, null),
            new Google.Protobuf.Reflection.GeneratedClrTypeInfo(typeof(global::Pelvefen.Mdm.V1.DeEnrollResponse), global::Pelvefen.Mdm.V1.DeEnrollResponse.Parser, null, null, null, null),
            new Google.Protobuf.Reflection.GeneratedClrTypeInfo(typeof(global::Pelvefen.Mdm.V1.DisplayMessageRequest), global::Pelvefen.Mdm.V1.DisplayMessageRequest.Parser, new[]{ "Title", "Text" }, null, null, null),
            new Google.Protobuf.Reflection.GeneratedClrTypeInfo(typeof(global::Pelvefen.Mdm.V1.DisplayMessageResponse), global::Pelvefen.Mdm.V1.DisplayMessageResponse.Parser, null, null, null, null),
            new Google.Protobuf.Reflection.GeneratedClrTypeInfo(typeof(global::Pelvefen.Mdm.V1.SoundSirenRequest), global::Pelvefen.Mdm.V1.SoundSirenRequest.Parser, null, null, null, null),
            new Google.Protobuf.Reflection.GeneratedClrTypeInfo(typeof(global::Pelvefen.Mdm.V1.SoundSirenResponse), global::Pelvefen.Mdm.V1.SoundSirenResponse.Parser, null, null, null, null),
            new Google.Protobuf.Reflection.GeneratedClrTypeInfo(typeof(global::Pelvefen.Mdm.V1.LockRequest), global::Pelvefen.Mdm.V1.LockRequest.Parser, null, null, null, null),
            new Google.Protobuf.Reflection.GeneratedClrTypeInfo(typeof(global::Pelvefen.Mdm.V1.LockResponse), global::Pelvefen.Mdm.V1.LockResponse.Parser, null, null, null, null),
            new Google.Protobuf.Reflection.GeneratedClrTypeInfo(typeof(global::Pelvefen.Mdm.V1.UnlockRequest), global::Pelvefen.Mdm.V1.UnlockRequest.Parser, null, null, null, null),
            new Google.Protobuf.Reflection.GeneratedClrTypeInfo(typeof(global::Pelvefen.Mdm.V1.UnlockResponse), global::Pelvefen.Mdm.V1.UnlockResponse.Parser, null, null, null, null),
            new Google.Protobuf.Reflection.GeneratedClrTypeInfo(typeof(global::Pelvefen.Mdm.V1.GetLocationRequest), global::Pelvefen.Mdm.V1.GetLocationRequest.Parser, null, null, null, null),
            new Google.Protobuf.Reflection.GeneratedClrTypeInfo(typeof(global::Pelvefen.Mdm.V1.GetLocationResponse), global::Pelvefen.Mdm.V1.GetLocationResponse.Parser, null, null, null, null),
            new Google.Protobuf.Reflection.GeneratedClrTypeInfo(typeof(global::Pelvefen.Mdm.V1.WipeRequest), global::Pelvefen.Mdm.V1.WipeRequest.Parser, null, null, null, null),
            new Google.Protobuf.Reflection.GeneratedClrTypeInfo(typeof(global::Pelvefen.Mdm.V1.WipeResponse), global::Pelvefen.Mdm.V1.WipeResponse.Parser, null, null, null, null),
            new Google.Protobuf.Reflection.GeneratedClrTypeInfo(typeof(global::Pelvefen.Mdm.V1.RestartRequest), global::Pelvefen.Mdm.V1.RestartRequest.Parser, null, null, null, null),
            new Google.Protobuf.Reflection.GeneratedClrTypeInfo(typeof(global::Pelvefen.Mdm.V1.RestartResponse), global::Pelvefen.Mdm.V1.RestartResponse.Parser, null, null, null, null),
            new Google.Protobuf.Reflection.GeneratedClrTypeInfo(typeof(global::Pelvefen.Mdm.V1.UpdateProductModulesRequest), global::Pelvefen.Mdm.V1.UpdateProductModulesRequest.Parser, new[]{ "ClearUpdateCache" }, null, null, null),
            new Google.Protobuf.Reflection.GeneratedClrTypeInfo(typeof(global::Pelvefen.Mdm.V1.UpdateProductModulesResponse), global::Pelvefen.Mdm.V1.UpdateProductModulesResponse.Parser, null, null, null, null),
            new Google.Protobuf.Reflection.GeneratedClrTypeInfo(typeof(global::Pelvefen.Mdm.V1.UpgradeProductRequest), global::Pelvefen.Mdm.V1.UpgradeProductRequest.Parser, null, null, null, null),
            new Google.Protobuf.Reflection.GeneratedClrTypeInfo(typeof(global::Pelvefen.Mdm.V1.UpgradeProductResponse), global::Pelvefen.Mdm.V1.UpgradeProductResponse.Parser, null, null, null, null),
            new Google.Protobuf.Reflection.GeneratedClrTypeInfo(typeof(global::Pelvefen.Mdm.V1.ActivateProductRequest), global::Pelvefen.Mdm.V1.ActivateProductRequest.Parser, new[]{ "DeploymentToken" }, null, null, null),
            new Google.Protobuf.Reflection.GeneratedClrTypeInfo(typeof(global::Pelvefen.Mdm.V1.ActivateProductResponse), global::Pelvefen.Mdm.V1.ActivateProductResponse.Parser, null, null, null, null),
            new Google.Protobuf.Reflection.GeneratedClrTypeInfo(typeof(global::Pelvefen.Mdm.V1.InstallApplicationRequest), global::Pelvefen.Mdm.V1.InstallApplicationRequest.Parser, new[]{ "DirectPackageUrl", "RepositoryPackage" }, null, null, new Google.Protobuf.Reflection.GeneratedClrTypeInfo[] { new Google.Protobuf.Reflection.GeneratedClrTypeInfo(typeof(global::Pelvefen.Mdm.V1.InstallApplicationRequest.Types.RepositoryPackage), global::Pelvefen.Mdm.V1.InstallApplicationRequest.Types.RepositoryPackage.Parser, new[]{ "PackageAppId", "PackageVersion", "PackageOs", "PackageLang", "PackageName", "PackageDescription", "PackageOsSystems" }, null, null, null)}),
            new Google.Protobuf.Reflection.GeneratedClrTypeInfo(typeof(global::Pelvefen.Mdm.V1.InstallApplicationResponse), global::Pelvefen.Mdm.V1.InstallApplicationResponse.Parser, null, null, null, null),
            new Google.Protobuf.Reflection.GeneratedClrTypeInfo(typeof(global::Pelvefen.Mdm.V1.UninstallAplicationRequest), global::Pelvefen.Mdm.V1.UninstallAplicationRequest.Parser, new[]{ "SoftwareName" }, null, null, null),
            new Google.Protobuf.Reflection.GeneratedClrTypeInfo(typeof(global::Pelvefen.Mdm.V1.UninstallAplicationResponse), global::Pelvefen.Mdm.V1.UninstallAplicationResponse.Parser, null, null, null, null),
            new Google.Protobuf.Reflection.GeneratedClrTypeInfo(typeof(global::Pelvefen.Mdm.V1.SetConfigurationRequest), global::Pelvefen.Mdm.V1.SetConfigurationRequest.Parser, new[]{ "Configuration" }, null, null, null),
            new Google.Protobuf.Reflection.GeneratedClrTypeInfo(typeof(global::Pelvefen.Mdm.V1.SetConfigurationResponse), global::Pelvefen.Mdm.V1.SetConfigurationResponse.Parser, null, null, null, null),
            new Google.Protobuf.Reflection.GeneratedClrTypeInfo(typeof(global::Pelvefen.Mdm.V1.GetCondigurationRequest), global::Pelvefen.Mdm.V1.GetCondigurationRequest.Parser, null, null, null, null),
            new Google.Protobuf.Reflection.GeneratedClrTypeInfo(typeof(global::Pelvefen.Mdm.V1.GetCondigurationResponse), global::Pelvefen.Mdm.V1.GetCondigurationResponse.Parser, null, null, null, null),
            new Google.Protobuf.Reflection.GeneratedClrTypeInfo(typeof(global::Pelvefen.Mdm.V1.GetEnrollmentUrlRequest), global::Pelvefen.Mdm.V1.GetEnrollmentUrlRequest.Parser, null, null, null, null),
            new Google.Protobuf.Reflection.GeneratedClrTypeInfo(typeof(global::Pelvefen.Mdm.V1.GetEnrollmentUrlResponse), global::Pelvefen.Mdm.V1.GetEnrollmentUrlResponse.Parser, null, null, null, null)
          }));
    }
    #endregion
  }

#region Messages
/// <summary>
/// Request for scanning
/// </summary>
public sealed class ScanRequest : Google.Protobuf.IMessage<ScanRequest> {
  /// <summary>
  /// A shared parser whose factory creates an empty ScanRequest that parsing then merges into, so
  /// every parsed message starts from the default values.
  /// </summary>
  private static readonly Google.Protobuf.MessageParser<ScanRequest> _parser = new Google.Protobuf.MessageParser<ScanRequest>(() => new ScanRequest());
  /// <summary>
  /// Stays null until an unrecognized tag is read or merged in. Every method checks for null before
  /// using it, so messages without unknown fields carry no extra set.
  /// </summary>
  private Google.Protobuf.UnknownFieldSet _unknownFields;

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public static Google.Protobuf.MessageParser<ScanRequest> Parser { get { return _parser; } }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public static Google.Protobuf.Reflection.MessageDescriptor Descriptor {
    // Index 0 depends on ScanRequest staying first in the type-info list built in the static
    // constructor; if that list is reordered, this lookup returns another message's descriptor.
    get { return global::Pelvefen.Mdm.V1.DevicesReflection.Descriptor.MessageTypes[0]; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  Google.Protobuf.Reflection.MessageDescriptor Google.Protobuf.IMessage.Descriptor {
    // Explicit interface implementation, so code that holds only an IMessage gets the same static
    // descriptor.
    get { return Descriptor; }
  }

  /// <summary>
  /// Fields are set by their initializers, so a new instance equals a message parsed from zero
  /// bytes.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public ScanRequest() {
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public ScanRequest(ScanRequest other) : this() {
    // The enum, string and bool values are copied as they are: strings are immutable, so sharing
    // them between copies is harmless.
    scanProfile_ = other.scanProfile_;
    customProfileName_ = other.customProfileName_;
    // The list is cloned so that adding targets to the copy does not change the original, and the
    // reverse.
    scanTargets_ = other.scanTargets_.Clone();
    cleaningEnabled_ = other.cleaningEnabled_;
    // Unknown fields are cloned too, so a copy writes the same extra bytes without sharing a
    // mutable set.
    _unknownFields = Google.Protobuf.UnknownFieldSet.Clone(other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public ScanRequest Clone() {
    // Delegates to the copy constructor, so Clone copies the target list and the unknown-field set
    // deeply, as described there.
    return new ScanRequest(this);
  }

  /// <summary>Field number for the "scan_profile" field.</summary>
  public const int ScanProfileFieldNumber = 1;
  /// <summary>
  /// Zero is InDepth, so a request that never sets a profile behaves as an in-depth scan and writes
  /// no bytes for this field.
  /// </summary>
  private global::Pelvefen.Mdm.V1.ScanRequest.Types.ScanProfile scanProfile_ = 0;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public global::Pelvefen.Mdm.V1.ScanRequest.Types.ScanProfile ScanProfile {
    get { return scanProfile_; }
    set {
      scanProfile_ = value;
    }
  }

  /// <summary>Field number for the "custom_profile_name" field.</summary>
  public const int CustomProfileNameFieldNumber = 2;
  /// <summary>
  /// Never null: it starts as empty, and the setter rejects null, so Length checks elsewhere cannot
  /// fail.
  /// </summary>
  private string customProfileName_ = "";
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public string CustomProfileName {
    get { return customProfileName_; }
    set {
      // Passing null throws ArgumentNullException instead of storing it; to clear the field,
      // assign an empty string.
      customProfileName_ = Google.Protobuf.ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  /// <summary>Field number for the "scan_targets" field.</summary>
  public const int ScanTargetsFieldNumber = 3;
  /// <summary>
  /// Tag 26 is field 3 with the length-delimited wire type ((3 &lt;&lt; 3) | 2). Each target is
  /// written as its own tagged string.
  /// </summary>
  private static readonly Google.Protobuf.FieldCodec<string> _repeated_scanTargets_codec
      = Google.Protobuf.FieldCodec.ForString(26);
  /// <summary>
  /// Readonly with a getter-only property: callers change the list's contents, but the list object
  /// itself is never replaced.
  /// </summary>
  private readonly Google.Protobuf.Collections.RepeatedField<string> scanTargets_ = new Google.Protobuf.Collections.RepeatedField<string>();
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public Google.Protobuf.Collections.RepeatedField<string> ScanTargets {
    get { return scanTargets_; }
  }

  /// <summary>Field number for the "cleaning_enabled" field.</summary>
  public const int CleaningEnabledFieldNumber = 4;
  private bool cleaningEnabled_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public bool CleaningEnabled {
    get { return cleaningEnabled_; }
    set {
      cleaningEnabled_ = value;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public override bool Equals(object other) {
    // Any object that is not a ScanRequest becomes null after the cast and therefore compares
    // unequal.
    return Equals(other as ScanRequest);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public bool Equals(ScanRequest other) {
    if (ReferenceEquals(other, null)) {
      return false;
    }
    if (ReferenceEquals(other, this)) {
      return true;
    }
    // Compares field by field and stops at the first difference. Strings compare by value, and the
    // target lists compare element by element in order.
    if (ScanProfile != other.ScanProfile) return false;
    if (CustomProfileName != other.CustomProfileName) return false;
    if(!scanTargets_.Equals(other.scanTargets_)) return false;
    if (CleaningEnabled != other.CleaningEnabled) return false;
    // The static object.Equals treats two null unknown-field sets as equal, and a null set as
    // unequal to a non-null one.
    return Equals(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public override int GetHashCode() {
    // XOR of the non-default fields, starting from 1. Fields at their default add nothing, so all
    // default instances hash alike, which matches how Equals treats them.
    int hash = 1;
    if (ScanProfile != 0) hash ^= ScanProfile.GetHashCode();
    if (CustomProfileName.Length != 0) hash ^= CustomProfileName.GetHashCode();
    hash ^= scanTargets_.GetHashCode();
    if (CleaningEnabled != false) hash ^= CleaningEnabled.GetHashCode();
    if (_unknownFields != null) {
      hash ^= _unknownFields.GetHashCode();
    }
    return hash;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public override string ToString() {
    // Produces a JSON rendering intended for logs and debugging output.
    return Google.Protobuf.JsonFormatter.ToDiagnosticString(this);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void WriteTo(Google.Protobuf.CodedOutputStream output) {
    // Tag 8 is field 1 as a varint ((1 << 3) | 0). For example, Custom (4) writes the bytes 8 and
    // 4, while InDepth (0) writes nothing at all.
    if (ScanProfile != 0) {
      output.WriteRawTag(8);
      output.WriteEnum((int) ScanProfile);
    }
    if (CustomProfileName.Length != 0) {
      // Tag 18 is field 2, length-delimited: the string is written as a length prefix followed by
      // its UTF-8 bytes.
      output.WriteRawTag(18);
      output.WriteString(CustomProfileName);
    }
    // Writes nothing if the list is empty; otherwise each target is written with tag 26.
    scanTargets_.WriteTo(output, _repeated_scanTargets_codec);
    if (CleaningEnabled != false) {
      // Tag 32 is field 4 as a varint; only true is written, as the single byte 1.
      output.WriteRawTag(32);
      output.WriteBool(CleaningEnabled);
    }
    if (_unknownFields != null) {
      // Unknown fields are written after the known ones, so data this type did not recognize
      // survives a read-then-write round trip.
      _unknownFields.WriteTo(output);
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public int CalculateSize() {
    // This must mirror WriteTo's conditions exactly, because callers size their buffers from it.
    // For example, profile Smart, name "abc" and cleaning enabled give 2 + 5 + 2 = 9 bytes, or 9
    // plus the size of the targets and unknown fields when present.
    int size = 0;
    if (ScanProfile != 0) {
      // One byte is for tag 8, since field numbers 1 to 15 fit in a single-byte tag, and
      // ComputeEnumSize adds the varint length of the value.
      size += 1 + Google.Protobuf.CodedOutputStream.ComputeEnumSize((int) ScanProfile);
    }
    if (CustomProfileName.Length != 0) {
      // The leading 1 is the tag; ComputeStringSize counts both the length prefix and the UTF-8
      // bytes, so "abc" costs 1 + 1 + 3.
      size += 1 + Google.Protobuf.CodedOutputStream.ComputeStringSize(CustomProfileName);
    }
    size += scanTargets_.CalculateSize(_repeated_scanTargets_codec);
    if (CleaningEnabled != false) {
      // One byte for tag 32 and one for the boolean value.
      size += 1 + 1;
    }
    if (_unknownFields != null) {
      size += _unknownFields.CalculateSize();
    }
    return size;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void MergeFrom(ScanRequest other) {
    // Merging from null does nothing, rather than throwing.
    if (other == null) {
      return;
    }
    // A source field left at its default does not overwrite this message's value. So merging a
    // message whose profile is InDepth never resets a profile that is already set.
    if (other.ScanProfile != 0) {
      ScanProfile = other.ScanProfile;
    }
    if (other.CustomProfileName.Length != 0) {
      CustomProfileName = other.CustomProfileName;
    }
    // Targets are appended, not replaced: merging the same source twice lists every one of its
    // targets twice.
    scanTargets_.Add(other.scanTargets_);
    if (other.CleaningEnabled != false) {
      CleaningEnabled = other.CleaningEnabled;
    }
    // Combines both unknown-field sets; the result stays null only if both were null.
    _unknownFields = Google.Protobuf.UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void MergeFrom(Google.Protobuf.CodedInputStream input) {
    uint tag;
    // ReadTag returns 0 at the end of the input, which ends the loop. Repeated reads of a known
    // tag follow the same rule as in the stream: the last scalar value wins, and each target is
    // appended.
    while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
        default:
          // Any tag not listed below is kept, not dropped, so WriteTo can later emit it unchanged.
          _unknownFields = Google.Protobuf.UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
          break;
        case 8: {
          // This writes the backing field directly and casts the raw integer, so a value outside
          // the declared enum members is kept as a plain number.
          scanProfile_ = (global::Pelvefen.Mdm.V1.ScanRequest.Types.ScanProfile) input.ReadEnum();
          break;
        }
        case 18: {
          // Goes through the property setter, so the not-null rule on the name also applies to
          // parsed input.
          CustomProfileName = input.ReadString();
          break;
        }
        case 26: {
          // Reads one tagged string and appends it to the target list; several tag-26 entries
          // build up the list in the order they appear.
          scanTargets_.AddEntriesFrom(input, _repeated_scanTargets_codec);
          break;
        }
        case 32: {
          // Any nonzero varint reads as true.
          CleaningEnabled = input.ReadBool();
          break;
        }
      }
    }
  }

  #region Nested types
  /// <summary>Container for nested types declared in the ScanRequest message type.</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public static class Types {
    /// <summary>
    /// Member values match the numbers on the wire. OriginalName keeps the upper-case names used by
    /// the protobuf descriptor and by JSON formatting. InDepth is 0, which makes it the value an
    /// unset field reads as.
    /// </summary>
    public enum ScanProfile {
      [Google.Protobuf.Reflection.OriginalNameAttribute("IN_DEPTH")] InDepth = 0,
      [Google.Protobuf.Reflection.OriginalNameAttribute("SMART")] Smart = 1,
      [Google.Protobuf.Reflection.OriginalNameAttribute("CONTEXT_MENU")] ContextMenu = 2,
      [Google.Protobuf.Reflection.OriginalNameAttribute("MY_PROFILE")] MyProfile = 3,
      [Google.Protobuf.Reflection.OriginalNameAttribute("CUSTOM")] Custom = 4,
    }

  }
  #endregion

}
#endregion

}
