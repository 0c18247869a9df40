/*
 * Builds, once, the file descriptor for a proto file that holds only the DateType enum and no
 * messages, and exposes it through Descriptor.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Zalsarel {

  /// <summary>Holder for reflection information generated from zalsarel/edf2.proto</summary>
  public static partial class Edf2Reflection {

    #region Descriptor
    /// <summary>File descriptor for zalsarel/edf2.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      get { return descriptor; }
    }
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// Runs on first access to Edf2Reflection, before Descriptor can be read.
    /// </summary>
    static Edf2Reflection() {
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "Cg9lZGYyL2VkZjIucHJvdG8SBGVkZjIqLwoIRGF0ZVR5cGUSBgoCTk8QABIN",
            "CglEQVRFX1RJTUUQAhIMCghMQU5HVUFHRRADYgZwcm90bzM="));
      // Passes no dependencies, DateType as the single top-level enum, and null for messages
      // because the file declares none.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { },
          new pbr::GeneratedClrTypeInfo(new[] {typeof(global::Zalsarel.DateType), }, null));
    }
    #endregion

  }
}

#endregion Designer generated code
