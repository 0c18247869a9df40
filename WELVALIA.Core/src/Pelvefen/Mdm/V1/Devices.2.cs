#pragma warning disable 0414, 1591
#region Designer generated code

using grpc = global::Grpc.Core;

namespace Pelvefen.Mdm.V1 {
  /// <summary>
  /// Configuration of a device
  /// </summary>
  public static partial class Devices
  {
    /// <summary>
    /// Every call path is built as "/" + this name + "/" + method name, for example
    /// "/pelvefen.mdm.v1.Devices/Scan". Client and server must agree on it exactly, so renaming it
    /// breaks interop with any peer built from the same contract.
    /// </summary>
    static readonly string __ServiceName = "pelvefen.mdm.v1.Devices";

    /// <summary>
    /// Each marshaller serializes with the protobuf ToByteArray call and parses with the generated
    /// parser. If an incoming payload is malformed, ParseFrom throws and the call fails before any
    /// handler code runs.
    /// </summary>
    static readonly grpc::Marshaller<global::Pelvefen.Mdm.V1.ScanRequest> __Marshaller_pelvefen_mdm_v1_ScanRequest = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), ScanRequest.Parser.ParseFrom);
    static readonly grpc::Marshaller<global::Pelvefen.Mdm.V1.ScanResponse> __Marshaller_pelvefen_mdm_v1_ScanResponse = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), ScanResponse.Parser.ParseFrom);
    static readonly grpc::Marshaller<global::Pelvefen.Mdm.V1.DeEnrollRequest> __Marshaller_pelvefen_mdm_v1_DeEnrollRequest = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), DeEnrollRequest.Parser.ParseFrom);
    static readonly grpc::Marshaller<global::Pelvefen.Mdm.V1.DeEnrollResponse> __Marshaller_pelvefen_mdm_v1_DeEnrollResponse = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), DeEnrollResponse.Parser.ParseFrom);
    static readonly grpc::Marshaller<global::Pelvefen.Mdm.V1.DisplayMessageRequest> __Marshaller_pelvefen_mdm_v1_DisplayMessageRequest = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), DisplayMessageRequest.Parser.ParseFrom);
    static readonly grpc::Marshaller<global::Pelvefen.Mdm.V1.DisplayMessageResponse> __Marshaller_pelvefen_mdm_v1_DisplayMessageResponse = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), DisplayMessageResponse.Parser.ParseFrom);
    static readonly grpc::Marshaller<global::Pelvefen.Mdm.V1.SoundSirenRequest> __Marshaller_pelvefen_mdm_v1_SoundSirenRequest = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), SoundSirenRequest.Parser.ParseFrom);
    static readonly grpc::Marshaller<global::Pelvefen.Mdm.V1.SoundSirenResponse> __Marshaller_pelvefen_mdm_v1_SoundSirenResponse = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), SoundSirenResponse.Parser.ParseFrom);
    static readonly grpc::Marshaller<global::Pelvefen.Mdm.V1.LockRequest> __Marshaller_pelvefen_mdm_v1_LockRequest = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), LockRequest.Parser.ParseFrom);
    static readonly grpc::Marshaller<global::Pelvefen.Mdm.V1.LockResponse> __Marshaller_pelvefen_mdm_v1_LockResponse = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), LockResponse.Parser.ParseFrom);
    static readonly grpc::Marshaller<global::Pelvefen.Mdm.V1.UnlockRequest> __Marshaller_pelvefen_mdm_v1_UnlockRequest = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), UnlockRequest.Parser.ParseFrom);
    static readonly grpc::Marshaller<global::Pelvefen.Mdm.V1.UnlockResponse> __Marshaller_pelvefen_mdm_v1_UnlockResponse = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), UnlockResponse.Parser.ParseFrom);
    static readonly grpc::Marshaller<global::Pelvefen.Mdm.V1.GetLocationRequest> __Marshaller_pelvefen_mdm_v1_GetLocationRequest = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), GetLocationRequest.Parser.ParseFrom);
    static readonly grpc::Marshaller<global::Pelvefen.Mdm.V1.GetLocationResponse> __Marshaller_pelvefen_mdm_v1_GetLocationResponse = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), GetLocationResponse.Parser.ParseFrom);
    static readonly grpc::Marshaller<global::Pelvefen.Mdm.V1.WipeRequest> __Marshaller_pelvefen_mdm_v1_WipeRequest = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), WipeRequest.Parser.ParseFrom);
    static readonly grpc::Marshaller<global::Pelvefen.Mdm.V1.WipeResponse> __Marshaller_pelvefen_mdm_v1_WipeResponse = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), WipeResponse.Parser.ParseFrom);
    static readonly grpc::Marshaller<global::Pelvefen.Mdm.V1.RestartRequest> __Marshaller_pelvefen_mdm_v1_RestartRequest = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), RestartRequest.Parser.ParseFrom);
    static readonly grpc::Marshaller<global::Pelvefen.Mdm.V1.RestartResponse> __Marshaller_pelvefen_mdm_v1_RestartResponse = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), RestartResponse.Parser.ParseFrom);
    static readonly grpc::Marshaller<global::Pelvefen.Mdm.V1.UpdateProductModulesRequest> __Marshaller_pelvefen_mdm_v1_UpdateProductModulesRequest = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), UpdateProductModulesRequest.Parser.ParseFrom);
    static readonly grpc::Marshaller<global::Pelvefen.Mdm.V1.UpdateProductModulesResponse> __Marshaller_pelvefen_mdm_v1_UpdateProductModulesResponse = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), UpdateProductModulesResponse.Parser.ParseFrom);
    static readonly grpc::Marshaller<global::Pelvefen.Mdm.V1.UpgradeProductRequest> __Marshaller_pelvefen_mdm_v1_UpgradeProductRequest = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), UpgradeProductRequest.Parser.ParseFrom);
    static readonly grpc::Marshaller<global::Pelvefen.Mdm.V1.UpgradeProductResponse> __Marshaller_pelvefen_mdm_v1_UpgradeProductResponse = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), UpgradeProductResponse.Parser.ParseFrom);
    static readonly grpc::Marshaller<global::Pelvefen.Mdm.V1.ActivateProductRequest> __Marshaller_pelvefen_mdm_v1_ActivateProductRequest = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), ActivateProductRequest.Parser.ParseFrom);
    static readonly grpc::Marshaller<global::Pelvefen.Mdm.V1.ActivateProductResponse> __Marshaller_pelvefen_mdm_v1_ActivateProductResponse = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), ActivateProductResponse.Parser.ParseFrom);
    static readonly grpc::Marshaller<global::Pelvefen.Mdm.V1.InstallApplicationRequest> __Marshaller_pelvefen_mdm_v1_InstallApplicationRequest = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), InstallApplicationRequest.Parser.ParseFrom);
    static readonly grpc::Marshaller<global::Pelvefen.Mdm.V1.InstallApplicationResponse> __Marshaller_pelvefen_mdm_v1_InstallApplicationResponse = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), InstallApplicationResponse.Parser.ParseFrom);
    /// <summary>
    /// The request and response type names are used as they stand. The method name sent on the wire
    /// must match the server's registration character for character.
    /// </summary>
    static readonly grpc::Marshaller<global::Pelvefen.Mdm.V1.UninstallAplicationRequest> __Marshaller_pelvefen_mdm_v1_UninstallAplicationRequest = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), UninstallAplicationRequest.Parser.ParseFrom);
    static readonly grpc::Marshaller<global::Pelvefen.Mdm.V1.UninstallAplicationResponse> __Marshaller_pelvefen_mdm_v1_UninstallAplicationResponse = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), UninstallAplicationResponse.Parser.ParseFrom);
    static readonly grpc::Marshaller<global::Pelvefen.Mdm.V1.SetConfigurationRequest> __Marshaller_pelvefen_mdm_v1_SetConfigurationRequest = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), SetConfigurationRequest.Parser.ParseFrom);
    static readonly grpc::Marshaller<global::Pelvefen.Mdm.V1.SetConfigurationResponse> __Marshaller_pelvefen_mdm_v1_SetConfigurationResponse = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), SetConfigurationResponse.Parser.ParseFrom);
    /// <summary>
    /// The same rule applies here: the name must be kept identical on both ends, so renaming it on
    /// one side alone makes calls fail as unimplemented.
    /// </summary>
    static readonly grpc::Marshaller<global::Pelvefen.Mdm.V1.GetCondigurationRequest> __Marshaller_pelvefen_mdm_v1_GetCondigurationRequest = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), GetCondigurationRequest.Parser.ParseFrom);
    static readonly grpc::Marshaller<global::Pelvefen.Mdm.V1.GetCondigurationResponse> __Marshaller_pelvefen_mdm_v1_GetCondigurationResponse = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), GetCondigurationResponse.Parser.ParseFrom);

    /// <summary>
    /// Every method in this service is unary: one request message in, one response message out,
    /// with no streaming.
    /// </summary>
    static readonly grpc::Method<global::Pelvefen.Mdm.V1.ScanRequest, global::Pelvefen.Mdm.V1.ScanResponse> __Method_Scan = new grpc::Method<global::Pelvefen.Mdm.V1.ScanRequest, global::Pelvefen.Mdm.V1.ScanResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "Scan",
        __Marshaller_pelvefen_mdm_v1_ScanRequest,
        __Marshaller_pelvefen_mdm_v1_ScanResponse);

    static readonly grpc::Method<global::Pelvefen.Mdm.V1.DeEnrollRequest, global::Pelvefen.Mdm.V1.DeEnrollResponse> __Method_DeEnroll = new grpc::Method<global::Pelvefen.Mdm.V1.DeEnrollRequest, global::Pelvefen.Mdm.V1.DeEnrollResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "DeEnroll",
        __Marshaller_pelvefen_mdm_v1_DeEnrollRequest,
        __Marshaller_pelvefen_mdm_v1_DeEnrollResponse);

    static readonly grpc::Method<global::Pelvefen.Mdm.V1.DisplayMessageRequest, global::Pelvefen.Mdm.V1.DisplayMessageResponse> __Method_DisplayMessage = new grpc::Method<global::Pelvefen.Mdm.V1.DisplayMessageRequest, global::Pelvefen.Mdm.V1.DisplayMessageResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "DisplayMessage",
        __Marshaller_pelvefen_mdm_v1_DisplayMessageRequest,
        __Marshaller_pelvefen_mdm_v1_DisplayMessageResponse);

    static readonly grpc::Method<global::Pelvefen.Mdm.V1.SoundSirenRequest, global::Pelvefen.Mdm.V1.SoundSirenResponse> __Method_SoundSiren = new grpc::Method<global::Pelvefen.Mdm.V1.SoundSirenRequest, global::Pelvefen.Mdm.V1.SoundSirenResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "SoundSiren",
        __Marshaller_pelvefen_mdm_v1_SoundSirenRequest,
        __Marshaller_pelvefen_mdm_v1_SoundSirenResponse);

    static readonly grpc::Method<global::Pelvefen.Mdm.V1.LockRequest, global::Pelvefen.Mdm.V1.LockResponse> __Method_Lock = new grpc::Method<global::Pelvefen.Mdm.V1.LockRequest, global::Pelvefen.Mdm.V1.LockResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "Lock",
        __Marshaller_pelvefen_mdm_v1_LockRequest,
        __Marshaller_pelvefen_mdm_v1_LockResponse);

    static readonly grpc::Method<global::Pelvefen.Mdm.V1.UnlockRequest, global::Pelvefen.Mdm.V1.UnlockResponse> __Method_Unlock = new grpc::Method<global::Pelvefen.Mdm.V1.UnlockRequest, global::Pelvefen.Mdm.V1.UnlockResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "Unlock",
        __Marshaller_pelvefen_mdm_v1_UnlockRequest,
        __Marshaller_pelvefen_mdm_v1_UnlockResponse);

    static readonly grpc::Method<global::Pelvefen.Mdm.V1.GetLocationRequest, global::Pelvefen.Mdm.V1.GetLocationResponse> __Method_GetLocation = new grpc::Method<global::Pelvefen.Mdm.V1.GetLocationRequest, global::Pelvefen.Mdm.V1.GetLocationResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetLocation",
        __Marshaller_pelvefen_mdm_v1_GetLocationRequest,
        __Marshaller_pelvefen_mdm_v1_GetLocationResponse);

    static readonly grpc::Method<global::Pelvefen.Mdm.V1.WipeRequest, global::Pelvefen.Mdm.V1.WipeResponse> __Method_Wipe = new grpc::Method<global::Pelvefen.Mdm.V1.WipeRequest, global::Pelvefen.Mdm.V1.WipeResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "Wipe",
        __Marshaller_pelvefen_mdm_v1_WipeRequest,
        __Marshaller_pelvefen_mdm_v1_WipeResponse);

    static readonly grpc::Method<global::Pelvefen.Mdm.V1.RestartRequest, global::Pelvefen.Mdm.V1.RestartResponse> __Method_Restart = new grpc::Method<global::Pelvefen.Mdm.V1.RestartRequest, global::Pelvefen.Mdm.V1.RestartResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "Restart",
        __Marshaller_pelvefen_mdm_v1_RestartRequest,
        __Marshaller_pelvefen_mdm_v1_RestartResponse);

    static readonly grpc::Method<global::Pelvefen.Mdm.V1.UpdateProductModulesRequest, global::Pelvefen.Mdm.V1.UpdateProductModulesResponse> __Method_UpdateProductModules = new grpc::Method<global::Pelvefen.Mdm.V1.UpdateProductModulesRequest, global::Pelvefen.Mdm.V1.UpdateProductModulesResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "UpdateProductModules",
        __Marshaller_pelvefen_mdm_v1_UpdateProductModulesRequest,
        __Marshaller_pelvefen_mdm_v1_UpdateProductModulesResponse);

    static readonly grpc::Method<global::Pelvefen.Mdm.V1.UpgradeProductRequest, global::Pelvefen.Mdm.V1.UpgradeProductResponse> __Method_UpgradeProduct = new grpc::Method<global::Pelvefen.Mdm.V1.UpgradeProductRequest, global::Pelvefen.Mdm.V1.UpgradeProductResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "UpgradeProduct",
        __Marshaller_pelvefen_mdm_v1_UpgradeProductRequest,
        __Marshaller_pelvefen_mdm_v1_UpgradeProductResponse);

    static readonly grpc::Method<global::Pelvefen.Mdm.V1.ActivateProductRequest, global::Pelvefen.Mdm.V1.ActivateProductResponse> __Method_ActivateProduct = new grpc::Method<global::Pelvefen.Mdm.V1.ActivateProductRequest, global::Pelvefen.Mdm.V1.ActivateProductResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "ActivateProduct",
        __Marshaller_pelvefen_mdm_v1_ActivateProductRequest,
        __Marshaller_pelvefen_mdm_v1_ActivateProductResponse);

    static readonly grpc::Method<global::Pelvefen.Mdm.V1.InstallApplicationRequest, global::Pelvefen.Mdm.V1.InstallApplicationResponse> __Method_InstallApplication = new grpc::Method<global::Pelvefen.Mdm.V1.InstallApplicationRequest, global::Pelvefen.Mdm.V1.InstallApplicationResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "InstallApplication",
        __Marshaller_pelvefen_mdm_v1_InstallApplicationRequest,
        __Marshaller_pelvefen_mdm_v1_InstallApplicationResponse);

    /// <summary>
    /// The string "UninstallAplication" is the wire name and must equal the name the server
    /// registered. Changing it on one side leaves the client calling a path the server does not
    /// know.
    /// </summary>
    static readonly grpc::Method<global::Pelvefen.Mdm.V1.UninstallAplicationRequest, global::Pelvefen.Mdm.V1.UninstallAplicationResponse> __Method_UninstallAplication = new grpc::Method<global::Pelvefen.Mdm.V1.UninstallAplicationRequest, global::Pelvefen.Mdm.V1.UninstallAplicationResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "UninstallAplication",
        __Marshaller_pelvefen_mdm_v1_UninstallAplicationRequest,
        __Marshaller_pelvefen_mdm_v1_UninstallAplicationResponse);

    static readonly grpc::Method<global::Pelvefen.Mdm.V1.SetConfigurationRequest, global::Pelvefen.Mdm.V1.SetConfigurationResponse> __Method_SetConfiguration = new grpc::Method<global::Pelvefen.Mdm.V1.SetConfigurationRequest, global::Pelvefen.Mdm.V1.SetConfigurationResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "SetConfiguration",
        __Marshaller_pelvefen_mdm_v1_SetConfigurationRequest,
        __Marshaller_pelvefen_mdm_v1_SetConfigurationResponse);

    /// <summary>
    /// The string "GetCondiguration" is the wire name and must equal the name the server
    /// registered. Only the string sent on the wire decides routing; the C# member name does not.
    /// </summary>
    static readonly grpc::Method<global::Pelvefen.Mdm.V1.GetCondigurationRequest, global::Pelvefen.Mdm.V1.GetCondigurationResponse> __Method_GetCondiguration = new grpc::Method<global::Pelvefen.Mdm.V1.GetCondigurationRequest, global::Pelvefen.Mdm.V1.GetCondigurationResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetCondiguration",
        __Marshaller_pelvefen_mdm_v1_GetCondigurationRequest,
        __Marshaller_pelvefen_mdm_v1_GetCondigurationResponse);

    /// <summary>Service descriptor</summary>
    public static global::Google.Protobuf.Reflection.ServiceDescriptor Descriptor
    {
      // This assumes Devices is the first service declared in the reflected file descriptor.
      // Adding another service ahead of it in that file would make this return the wrong
      // descriptor.
      get { return global::Pelvefen.Mdm.V1.DevicesReflection.Descriptor.Services[0]; }
    }

    /// <summary>Base class for server-side implementations of Devices</summary>
    public abstract partial class DevicesBase
    {
      /// <summary>
      /// Scan scans the device and reports the installed products
      /// Scope: scan
      /// </summary>
      /// <param name="request">The request received from the client.</param>
      /// <param name="context">The context of the server-side call handler being invoked.</param>
      /// <returns>The response to send back to the client (wrapped by a task).</returns>
      public virtual global::System.Threading.Tasks.Task<global::Pelvefen.Mdm.V1.ScanResponse> Scan(global::Pelvefen.Mdm.V1.ScanRequest request, grpc::ServerCallContext context)
      {
        // This is the default for any handler that is not overridden. The client receives
        // StatusCode.Unimplemented with an empty detail string, not a transport error.
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      /// <summary>
      /// DeEnroll unenrolls a device
      /// Scope: scan
      /// </summary>
      /// <param name="request">The request received from the client.</param>
      /// <param name="context">The context of the server-side call handler being invoked.</param>
      /// <returns>The response to send back to the client (wrapped by a task).</returns>
      public virtual global::System.Threading.Tasks.Task<global::Pelvefen.Mdm.V1.DeEnrollResponse> DeEnroll(global::Pelvefen.Mdm.V1.DeEnrollRequest request, grpc::ServerCallContext context)
      {
        // The description above claims the same scan scope as Scan; that text is descriptive only,
        // and nothing in this code checks scopes.
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      /// <summary>
      /// DisplayMessage displays a message
      /// Scope: DispalyMessage
      /// </summary>
      /// <param name="request">The request received from the client.</param>
      /// <param name="context">The context of the server-side call handler being invoked.</param>
      /// <returns>The response to send back to the client (wrapped by a task).</returns>
      public virtual global::System.Threading.Tasks.Task<global::Pelvefen.Mdm.V1.DisplayMessageResponse> DisplayMessage(global::Pelvefen.Mdm.V1.DisplayMessageRequest request, grpc::ServerCallContext context)
      {
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      /// <summary>
      /// SoundSiren starts the device siren
      /// Scope: Siren
      /// </summary>
      /// <param name="request">The request received from the client.</param>
      /// <param name="context">The context of the server-side call handler being invoked.</param>
      /// <returns>The response to send back to the client (wrapped by a task).</returns>
      public virtual global::System.Threading.Tasks.Task<global::Pelvefen.Mdm.V1.SoundSirenResponse> SoundSiren(global::Pelvefen.Mdm.V1.SoundSirenRequest request, grpc::ServerCallContext context)
      {
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      /// <summary>
      /// Locks the lock
      /// Scope: Lock
      /// </summary>
      /// <param name="request">The request received from the client.</param>
      /// <param name="context">The context of the server-side call handler being invoked.</param>
      /// <returns>The response to send back to the client (wrapped by a task).</returns>
      public virtual global::System.Threading.Tasks.Task<global::Pelvefen.Mdm.V1.LockResponse> Lock(global::Pelvefen.Mdm.V1.LockRequest request, grpc::ServerCallContext context)
      {
        // Subclasses override only the operations they support; every other operation keeps
        // answering Unimplemented.
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      /// <summary>
      ///Unlock unlocks the lock
      /// Scope: Unlock
      /// </summary>
      /// <param name="request">The request received from the client.</param>
      /// <param name="context">The context of the server-side call handler being invoked.</param>
      /// <returns>The response to send back to the client (wrapped by a task).</returns>
      public virtual global::System.Threading.Tasks.Task<global::Pelvefen.Mdm.V1.UnlockResponse> Unlock(global::Pelvefen.Mdm.V1.UnlockRequest request, grpc::ServerCallContext context)
      {
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      /// <summary>
      /// GetLocation returns the location of a device
      /// Scope: Locate
      /// </summary>
      /// <param name="request">The request received from the client.</param>
      /// <param name="context">The context of the server-side call handler being invoked.</param>
      /// <returns>The response to send back to the client (wrapped by a task).</returns>
      public virtual global::System.Threading.Tasks.Task<global::Pelvefen.Mdm.V1.GetLocationResponse> GetLocation(global::Pelvefen.Mdm.V1.GetLocationRequest request, grpc::ServerCallContext context)
      {
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      /// <summary>
      /// Wipe wipes the device
      /// Scope: Wipe
      /// </summary>
      /// <param name="request">The request received from the client.</param>
      /// <param name="context">The context of the server-side call handler being invoked.</param>
      /// <returns>The response to send back to the client (wrapped by a task).</returns>
      public virtual global::System.Threading.Tasks.Task<global::Pelvefen.Mdm.V1.WipeResponse> Wipe(global::Pelvefen.Mdm.V1.WipeRequest request, grpc::ServerCallContext context)
      {
        // Like the others, this default does nothing to the device; only an override performs the
        // action.
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      /// <summary>
      /// Restart restarts the PC
      /// Scope: Reboot
      /// </summary>
      /// <param name="request">The request received from the client.</param>
      /// <param name="context">The context of the server-side call handler being invoked.</param>
      /// <returns>The response to send back to the client (wrapped by a task).</returns>
      public virtual global::System.Threading.Tasks.Task<global::Pelvefen.Mdm.V1.RestartResponse> Restart(global::Pelvefen.Mdm.V1.RestartRequest request, grpc::ServerCallContext context)
      {
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      /// <summary>
      /// UpdateProductModules updates the modules in the product 
      /// Scope: UpdateModules
      /// </summary>
      /// <param name="request">The request received from the client.</param>
      /// <param name="context">The context of the server-side call handler being invoked.</param>
      /// <returns>The response to send back to the client (wrapped by a task).</returns>
      public virtual global::System.Threading.Tasks.Task<global::Pelvefen.Mdm.V1.UpdateProductModulesResponse> UpdateProductModules(global::Pelvefen.Mdm.V1.UpdateProductModulesRequest request, grpc::ServerCallContext context)
      {
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      /// <summary>
      /// UpgradeProduct upgrades the product with the software source
      /// Scope: Upgrade
      /// </summary>
      /// <param name="request">The request received from the client.</param>
      /// <param name="context">The context of the server-side call handler being invoked.</param>
      /// <returns>The response to send back to the client (wrapped by a task).</returns>
      public virtual global::System.Threading.Tasks.Task<global::Pelvefen.Mdm.V1.UpgradeProductResponse> UpgradeProduct(global::Pelvefen.Mdm.V1.UpgradeProductRequest request, grpc::ServerCallContext context)
      {
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      /// <summary>
      /// ActivateProduct assigns a new licence key to a product
      /// Scope: ActivateProduct
      /// </summary>
      /// <param name="request">The request received from the client.</param>
      /// <param name="context">The context of the server-side call handler being invoked.</param>
      /// <returns>The response to send back to the client (wrapped by a task).</returns>
      public virtual global::System.Threading.Tasks.Task<global::Pelvefen.Mdm.V1.ActivateProductResponse> ActivateProduct(global::Pelvefen.Mdm.V1.ActivateProductRequest request, grpc::ServerCallContext context)
      {
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      /// <summary>
      /// Install application 
      /// Scope: InstallApplication 
      /// </summary>
      /// <param name="request">The request received from the client.</param>
      /// <param name="context">The context of the server-side call handler being invoked.</param>
      /// <returns>The response to send back to the client (wrapped by a task).</returns>
      public virtual global::System.Threading.Tasks.Task<global::Pelvefen.Mdm.V1.InstallApplicationResponse> InstallApplication(global::Pelvefen.Mdm.V1.InstallApplicationRequest request, grpc::ServerCallContext context)
      {
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      /// <summary>
      /// Uninstall application
      /// Scope: UninstallApplication 
      /// </summary>
      /// <param name="request">The request received from the client.</param>
      /// <param name="context">The context of the server-side call handler being invoked.</param>
      /// <returns>The response to send back to the client (wrapped by a task).</returns>
      public virtual global::System.Threading.Tasks.Task<global::Pelvefen.Mdm.V1.UninstallAplicationResponse> UninstallAplication(global::Pelvefen.Mdm.V1.UninstallAplicationRequest request, grpc::ServerCallContext context)
      {
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      /// <summary>
      /// SetConfiguration sets the configuration of the device
      /// Scope: Configure
      /// </summary>
      /// <param name="request">The request received from the client.</param>
      /// <param name="context">The context of the server-side call handler being invoked.</param>
      /// <returns>The response to send back to the client (wrapped by a task).</returns>
      public virtual global::System.Threading.Tasks.Task<global::Pelvefen.Mdm.V1.SetConfigurationResponse> SetConfiguration(global::Pelvefen.Mdm.V1.SetConfigurationRequest request, grpc::ServerCallContext context)
      {
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      /// <summary>
      /// GetCondiguration gets the configuration of the device
      /// Scope: Configure
      /// </summary>
      /// <param name="request">The request received from the client.</param>
      /// <param name="context">The context of the server-side call handler being invoked.</param>
      /// <returns>The response to send back to the client (wrapped by a task).</returns>
      public virtual global::System.Threading.Tasks.Task<global::Pelvefen.Mdm.V1.GetCondigurationResponse> GetCondiguration(global::Pelvefen.Mdm.V1.GetCondigurationRequest request, grpc::ServerCallContext context)
      {
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

    }

    /// <summary>Client for Devices</summary>
    public partial class DevicesClient : grpc::ClientBase<DevicesClient>
    {
      /// <summary>Creates a new client for Devices</summary>
      /// <param name="channel">The channel to use to make remote calls.</param>
      public DevicesClient(grpc::Channel channel) : base(channel)
      {
      }
      /// <summary>Creates a new client for Devices that uses a custom <c>CallInvoker</c>.</summary>
      /// <param name="callInvoker">The callInvoker to use to make remote calls.</param>
      public DevicesClient(grpc::CallInvoker callInvoker) : base(callInvoker)
      {
      }
      /// <summary>Protected parameterless constructor to allow creation of test doubles.</summary>
      protected DevicesClient() : base()
      {
      }
      /// <summary>Protected constructor to allow creation of configured clients.</summary>
      /// <param name="configuration">The client configuration.</param>
      protected DevicesClient(ClientBaseConfiguration configuration) : base(configuration)
      {
      }

      /// <summary>
      /// Scan scans the device and reports the installed products
      /// Scope: scan
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="headers">The initial metadata to send with the call. This parameter is optional.</param>
      /// <param name="deadline">An optional deadline for the call. The call will be cancelled if deadline is hit.</param>
      /// <param name="cancellationToken">An optional token for canceling the call.</param>
      /// <returns>The response received from the server.</returns>
      public virtual global::Pelvefen.Mdm.V1.ScanResponse Scan(global::Pelvefen.Mdm.V1.ScanRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        // This overload packs the optional headers, deadline and token into CallOptions. A null
        // deadline means the call has no deadline and may wait indefinitely.
        return Scan(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// Scan scans the device and reports the installed products
      /// Scope: scan
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="options">The options for the call.</param>
      /// <returns>The response received from the server.</returns>
      public virtual global::Pelvefen.Mdm.V1.ScanResponse Scan(global::Pelvefen.Mdm.V1.ScanRequest request, grpc::CallOptions options)
      {
        // This blocks the calling thread until the server replies. A failure status from the
        // server, a passed deadline or a cancellation surfaces as an RpcException, never as a null
        // response.
        return CallInvoker.BlockingUnaryCall(__Method_Scan, null, options, request);
      }
      /// <summary>
      /// Scan scans the device and reports the installed products
      /// Scope: scan
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="headers">The initial metadata to send with the call. This parameter is optional.</param>
      /// <param name="deadline">An optional deadline for the call. The call will be cancelled if deadline is hit.</param>
      /// <param name="cancellationToken">An optional token for canceling the call.</param>
      /// <returns>The call object.</returns>
      public virtual grpc::AsyncUnaryCall<global::Pelvefen.Mdm.V1.ScanResponse> ScanAsync(global::Pelvefen.Mdm.V1.ScanRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        // This is the same packing as the blocking overload. A cancelled token aborts the call
        // with StatusCode.Cancelled.
        return ScanAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// Scan scans the device and reports the installed products
      /// Scope: scan
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="options">The options for the call.</param>
      /// <returns>The call object.</returns>
      public virtual grpc::AsyncUnaryCall<global::Pelvefen.Mdm.V1.ScanResponse> ScanAsync(global::Pelvefen.Mdm.V1.ScanRequest request, grpc::CallOptions options)
      {
        // This returns at once. The response and any RpcException arrive through the call's
        // response task, and the call object is disposable so that an abandoned call can be
        // released.
        return CallInvoker.AsyncUnaryCall(__Method_Scan, null, options, request);
      }
      /// <summary>
      /// DeEnroll unenrolls a device
      /// Scope: scan
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="headers">The initial metadata to send with the call. This parameter is optional.</param>
      /// <param name="deadline">An optional deadline for the call. The call will be cancelled if deadline is hit.</param>
      /// <param name="cancellationToken">An optional token for canceling the call.</param>
      /// <returns>The response received from the server.</returns>
      public virtual global::Pelvefen.Mdm.V1.DeEnrollResponse DeEnroll(global::Pelvefen.Mdm.V1.DeEnrollRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return DeEnroll(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// DeEnroll unenrolls a device
      /// Scope: scan
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="options">The options for the call.</param>
      /// <returns>The response received from the server.</returns>
      public virtual global::Pelvefen.Mdm.V1.DeEnrollResponse DeEnroll(global::Pelvefen.Mdm.V1.DeEnrollRequest request, grpc::CallOptions options)
      {
        // The blocking form is shared with Scan: it waits for the reply and raises RpcException on
        // any non-OK status.
        return CallInvoker.BlockingUnaryCall(__Method_DeEnroll, null, options, request);
      }
      /// <summary>
      /// DeEnroll unenrolls a device
      /// Scope: scan
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="headers">The initial metadata to send with the call. This parameter is optional.</param>
      /// <param name="deadline">An optional deadline for the call. The call will be cancelled if deadline is hit.</param>
      /// <param name="cancellationToken">An optional token for canceling the call.</param>
      /// <returns>The call object.</returns>
      public virtual grpc::AsyncUnaryCall<global::Pelvefen.Mdm.V1.DeEnrollResponse> DeEnrollAsync(global::Pelvefen.Mdm.V1.DeEnrollRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return DeEnrollAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// DeEnroll unenrolls a device
      /// Scope: scan
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="options">The options for the call.</param>
      /// <returns>The call object.</returns>
      public virtual grpc::AsyncUnaryCall<global::Pelvefen.Mdm.V1.DeEnrollResponse> DeEnrollAsync(global::Pelvefen.Mdm.V1.DeEnrollRequest request, grpc::CallOptions options)
      {
        return CallInvoker.AsyncUnaryCall(__Method_DeEnroll, null, options, request);
      }
      /// <summary>
      /// DisplayMessage displays a message
      /// Scope: DispalyMessage
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="headers">The initial metadata to send with the call. This parameter is optional.</param>
      /// <param name="deadline">An optional deadline for the call. The call will be cancelled if deadline is hit.</param>
      /// <param name="cancellationToken">An optional token for canceling the call.</param>
      /// <returns>The response received from the server.</returns>
      public virtual global::Pelvefen.Mdm.V1.DisplayMessageResponse DisplayMessage(global::Pelvefen.Mdm.V1.DisplayMessageRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return DisplayMessage(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// DisplayMessage displays a message
      /// Scope: DispalyMessage
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="options">The options for the call.</param>
      /// <returns>The response received from the server.</returns>
      public virtual global::Pelvefen.Mdm.V1.DisplayMessageResponse DisplayMessage(global::Pelvefen.Mdm.V1.DisplayMessageRequest request, grpc::CallOptions options)
      {
        return CallInvoker.BlockingUnaryCall(__Method_DisplayMessage, null, options, request);
      }
      /// <summary>
      /// DisplayMessage displays a message
      /// Scope: DispalyMessage
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="headers">The initial metadata to send with the call. This parameter is optional.</param>
      /// <param name="deadline">An optional deadline for the call. The call will be cancelled if deadline is hit.</param>
      /// <param name="cancellationToken">An optional token for canceling the call.</param>
      /// <returns>The call object.</returns>
      public virtual grpc::AsyncUnaryCall<global::Pelvefen.Mdm.V1.DisplayMessageResponse> DisplayMessageAsync(global::Pelvefen.Mdm.V1.DisplayMessageRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return DisplayMessageAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// DisplayMessage displays a message
      /// Scope: DispalyMessage
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="options">The options for the call.</param>
      /// <returns>The call object.</returns>
      public virtual grpc::AsyncUnaryCall<global::Pelvefen.Mdm.V1.DisplayMessageResponse> DisplayMessageAsync(global::Pelvefen.Mdm.V1.DisplayMessageRequest request, grpc::CallOptions options)
      {
        return CallInvoker.AsyncUnaryCall(__Method_DisplayMessage, null, options, request);
      }
      /// <summary>
      /// SoundSiren starts the device siren
      /// Scope: Siren
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="headers">The initial metadata to send with the call. This parameter is optional.</param>
      /// <param name="deadline">An optional deadline for the call. The call will be cancelled if deadline is hit.</param>
      /// <param name="cancellationToken">An optional token for canceling the call.</param>
      /// <returns>The response received from the server.</returns>
      public virtual global::Pelvefen.Mdm.V1.SoundSirenResponse SoundSiren(global::Pelvefen.Mdm.V1.SoundSirenRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return SoundSiren(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// SoundSiren starts the device siren
      /// Scope: Siren
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="options">The options for the call.</param>
      /// <returns>The response received from the server.</returns>
      public virtual global::Pelvefen.Mdm.V1.SoundSirenResponse SoundSiren(global::Pelvefen.Mdm.V1.SoundSirenRequest request, grpc::CallOptions options)
      {
        return CallInvoker.BlockingUnaryCall(__Method_SoundSiren, null, options, request);
      }
      /// <summary>
      /// SoundSiren starts the device siren
      /// Scope: Siren
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="headers">The initial metadata to send with the call. This parameter is optional.</param>
      /// <param name="deadline">An optional deadline for the call. The call will be cancelled if deadline is hit.</param>
      /// <param name="cancellationToken">An optional token for canceling the call.</param>
      /// <returns>The call object.</returns>
      public virtual grpc::AsyncUnaryCall<global::Pelvefen.Mdm.V1.SoundSirenResponse> SoundSirenAsync(global::Pelvefen.Mdm.V1.SoundSirenRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return SoundSirenAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// SoundSiren starts the device siren
      /// Scope: Siren
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="options">The options for the call.</param>
      /// <returns>The call object.</returns>
      public virtual grpc::AsyncUnaryCall<global::Pelvefen.Mdm.V1.SoundSirenResponse> SoundSirenAsync(global::Pelvefen.Mdm.V1.SoundSirenRequest request, grpc::CallOptions options)
      {
        return CallInvoker.AsyncUnaryCall(__Method_SoundSiren, null, options, request);
      }
      /// <summary>
      /// Locks the lock
      /// Scope: Lock
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="headers">The initial metadata to send with the call. This parameter is optional.</param>
      /// <param name="deadline">An optional deadline for the call. The call will be cancelled if deadline is hit.</param>
      /// <param name="cancellationToken">An optional token for canceling the call.</param>
      /// <returns>The response received from the server.</returns>
      public virtual global::Pelvefen.Mdm.V1.LockResponse Lock(global::Pelvefen.Mdm.V1.LockRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return Lock(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// Locks the lock
      /// Scope: Lock
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="options">The options for the call.</param>
      /// <returns>The response received from the server.</returns>
      public virtual global::Pelvefen.Mdm.V1.LockResponse Lock(global::Pelvefen.Mdm.V1.LockRequest request, grpc::CallOptions options)
      {
        // A deadline that passes while the device is being reached ends the client call with
        // DeadlineExceeded. That ends only the client's wait and does not say whether the server
        // acted.
        return CallInvoker.BlockingUnaryCall(__Method_Lock, null, options, request);
      }
      /// <summary>
      /// Locks the lock
      /// Scope: Lock
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="headers">The initial metadata to send with the call. This parameter is optional.</param>
      /// <param name="deadline">An optional deadline for the call. The call will be cancelled if deadline is hit.</param>
      /// <param name="cancellationToken">An optional token for canceling the call.</param>
      /// <returns>The call object.</returns>
      public virtual grpc::AsyncUnaryCall<global::Pelvefen.Mdm.V1.LockResponse> LockAsync(global::Pelvefen.Mdm.V1.LockRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return LockAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// Locks the lock
      /// Scope: Lock
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="options">The options for the call.</param>
      /// <returns>The call object.</returns>
      public virtual grpc::AsyncUnaryCall<global::Pelvefen.Mdm.V1.LockResponse> LockAsync(global::Pelvefen.Mdm.V1.LockRequest request, grpc::CallOptions options)
      {
        return CallInvoker.AsyncUnaryCall(__Method_Lock, null, options, request);
      }
      /// <summary>
      ///Unlock unlocks the lock
      /// Scope: Unlock
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="headers">The initial metadata to send with the call. This parameter is optional.</param>
      /// <param name="deadline">An optional deadline for the call. The call will be cancelled if deadline is hit.</param>
      /// <param name="cancellationToken">An optional token for canceling the call.</param>
      /// <returns>The response received from the server.</returns>
      public virtual global::Pelvefen.Mdm.V1.UnlockResponse Unlock(global::Pelvefen.Mdm.V1.UnlockRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return Unlock(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      ///Unlock unlocks the lock
      /// Scope: Unlock
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="options">The options for the call.</param>
      /// <returns>The response received from the server.</returns>
      public virtual global::Pelvefen.Mdm.V1.UnlockResponse Unlock(global::Pelvefen.Mdm.V1.UnlockRequest request, grpc::CallOptions options)
      {
        return CallInvoker.BlockingUnaryCall(__Method_Unlock, null, options, request);
      }
      /// <summary>
      ///Unlock unlocks the lock
      /// Scope: Unlock
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="headers">The initial metadata to send with the call. This parameter is optional.</param>
      /// <param name="deadline">An optional deadline for the call. The call will be cancelled if deadline is hit.</param>
      /// <param name="cancellationToken">An optional token for canceling the call.</param>
      /// <returns>The call object.</returns>
      public virtual grpc::AsyncUnaryCall<global::Pelvefen.Mdm.V1.UnlockResponse> UnlockAsync(global::Pelvefen.Mdm.V1.UnlockRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return UnlockAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      ///Unlock unlocks the lock
      /// Scope: Unlock
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="options">The options for the call.</param>
      /// <returns>The call object.</returns>
      public virtual grpc::AsyncUnaryCall<global::Pelvefen.Mdm.V1.UnlockResponse> UnlockAsync(global::Pelvefen.Mdm.V1.UnlockRequest request, grpc::CallOptions options)
      {
        return CallInvoker.AsyncUnaryCall(__Method_Unlock, null, options, request);
      }
      /// <summary>
      /// GetLocation returns the location of a device
      /// Scope: Locate
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="headers">The initial metadata to send with the call. This parameter is optional.</param>
      /// <param name="deadline">An optional deadline for the call. The call will be cancelled if deadline is hit.</param>
      /// <param name="cancellationToken">An optional token for canceling the call.</param>
      /// <returns>The response received from the server.</returns>
      public virtual global::Pelvefen.Mdm.V1.GetLocationResponse GetLocation(global::Pelvefen.Mdm.V1.GetLocationRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return GetLocation(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// GetLocation returns the location of a device
      /// Scope: Locate
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="options">The options for the call.</param>
      /// <returns>The response received from the server.</returns>
      public virtual global::Pelvefen.Mdm.V1.GetLocationResponse GetLocation(global::Pelvefen.Mdm.V1.GetLocationRequest request, grpc::CallOptions options)
      {
        return CallInvoker.BlockingUnaryCall(__Method_GetLocation, null, options, request);
      }
      /// <summary>
      /// GetLocation returns the location of a device
      /// Scope: Locate
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="headers">The initial metadata to send with the call. This parameter is optional.</param>
      /// <param name="deadline">An optional deadline for the call. The call will be cancelled if deadline is hit.</param>
      /// <param name="cancellationToken">An optional token for canceling the call.</param>
      /// <returns>The call object.</returns>
      public virtual grpc::AsyncUnaryCall<global::Pelvefen.Mdm.V1.GetLocationResponse> GetLocationAsync(global::Pelvefen.Mdm.V1.GetLocationRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return GetLocationAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// GetLocation returns the location of a device
      /// Scope: Locate
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="options">The options for the call.</param>
      /// <returns>The call object.</returns>
      public virtual grpc::AsyncUnaryCall<global::Pelvefen.Mdm.V1.GetLocationResponse> GetLocationAsync(global::Pelvefen.Mdm.V1.GetLocationRequest request, grpc::CallOptions options)
      {
        return CallInvoker.AsyncUnaryCall(__Method_GetLocation, null, options, request);
      }
      /// <summary>
      /// Wipe wipes the device
      /// Scope: Wipe
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="headers">The initial metadata to send with the call. This parameter is optional.</param>
      /// <param name="deadline">An optional deadline for the call. The call will be cancelled if deadline is hit.</param>
      /// <param name="cancellationToken">An optional token for canceling the call.</param>
      /// <returns>The response received from the server.</returns>
      public virtual global::Pelvefen.Mdm.V1.WipeResponse Wipe(global::Pelvefen.Mdm.V1.WipeRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return Wipe(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// Wipe wipes the device
      /// Scope: Wipe
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="options">The options for the call.</param>
      /// <returns>The response received from the server.</returns>
      public virtual global::Pelvefen.Mdm.V1.WipeResponse Wipe(global::Pelvefen.Mdm.V1.WipeRequest request, grpc::CallOptions options)
      {
        // On a timeout or cancellation the client cannot tell whether the wipe was carried out, so
        // retrying blindly may repeat the action.
        return CallInvoker.BlockingUnaryCall(__Method_Wipe, null, options, request);
      }
      /// <summary>
      /// Wipe wipes the device
      /// Scope: Wipe
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="headers">The initial metadata to send with the call. This parameter is optional.</param>
      /// <param name="deadline">An optional deadline for the call. The call will be cancelled if deadline is hit.</param>
      /// <param name="cancellationToken">An optional token for canceling the call.</param>
      /// <returns>The call object.</returns>
      public virtual grpc::AsyncUnaryCall<global::Pelvefen.Mdm.V1.WipeResponse> WipeAsync(global::Pelvefen.Mdm.V1.WipeRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return WipeAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// Wipe wipes the device
      /// Scope: Wipe
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="options">The options for the call.</param>
      /// <returns>The call object.</returns>
      public virtual grpc::AsyncUnaryCall<global::Pelvefen.Mdm.V1.WipeResponse> WipeAsync(global::Pelvefen.Mdm.V1.WipeRequest request, grpc::CallOptions options)
      {
        return CallInvoker.AsyncUnaryCall(__Method_Wipe, null, options, request);
      }
      /// <summary>
      /// Restart restarts the PC
      /// Scope: Reboot
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="headers">The initial metadata to send with the call. This parameter is optional.</param>
      /// <param name="deadline">An optional deadline for the call. The call will be cancelled if deadline is hit.</param>
      /// <param name="cancellationToken">An optional token for canceling the call.</param>
      /// <returns>The response received from the server.</returns>
      public virtual global::Pelvefen.Mdm.V1.RestartResponse Restart(global::Pelvefen.Mdm.V1.RestartRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return Restart(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// Restart restarts the PC
      /// Scope: Reboot
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="options">The options for the call.</param>
      /// <returns>The response received from the server.</returns>
      public virtual global::Pelvefen.Mdm.V1.RestartResponse Restart(global::Pelvefen.Mdm.V1.RestartRequest request, grpc::CallOptions options)
      {
        // On a timeout or cancellation the client cannot tell whether the restart was carried out,
        // so retrying blindly may repeat the action.
        return CallInvoker.BlockingUnaryCall(__Method_Restart, null, options, request);
      }
      /// <summary>
      /// Restart restarts the PC
      /// Scope: Reboot
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="headers">The initial metadata to send with the call. This parameter is optional.</param>
      /// <param name="deadline">An optional deadline for the call. The call will be cancelled if deadline is hit.</param>
      /// <param name="cancellationToken">An optional token for canceling the call.</param>
      /// <returns>The call object.</returns>
      public virtual grpc::AsyncUnaryCall<global::Pelvefen.Mdm.V1.RestartResponse> RestartAsync(global::Pelvefen.Mdm.V1.RestartRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return RestartAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// Restart restarts the PC
      /// Scope: Reboot
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="options">The options for the call.</param>
      /// <returns>The call object.</returns>
      public virtual grpc::AsyncUnaryCall<global::Pelvefen.Mdm.V1.RestartResponse> RestartAsync(global::Pelvefen.Mdm.V1.RestartRequest request, grpc::CallOptions options)
      {
        return CallInvoker.AsyncUnaryCall(__Method_Restart, null, options, request);
      }
      /// <summary>
      /// UpdateProductModules updates the modules in the product 
      /// Scope: UpdateModules
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="headers">The initial metadata to send with the call. This parameter is optional.</param>
      /// <param name="deadline">An optional deadline for the call. The call will be cancelled if deadline is hit.</param>
      /// <param name="cancellationToken">An optional token for canceling the call.</param>
      /// <returns>The response received from the server.</returns>
      public virtual global::Pelvefen.Mdm.V1.UpdateProductModulesResponse UpdateProductModules(global::Pelvefen.Mdm.V1.UpdateProductModulesRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return UpdateProductModules(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// UpdateProductModules updates the modules in the product 
      /// Scope: UpdateModules
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="options">The options for the call.</param>
      /// <returns>The response received from the server.</returns>
      public virtual global::Pelvefen.Mdm.V1.UpdateProductModulesResponse UpdateProductModules(global::Pelvefen.Mdm.V1.UpdateProductModulesRequest request, grpc::CallOptions options)
      {
        return CallInvoker.BlockingUnaryCall(__Method_UpdateProductModules, null, options, request);
      }
      /// <summary>
      /// UpdateProductModules updates the modules in the product 
      /// Scope: UpdateModules
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="headers">The initial metadata to send with the call. This parameter is optional.</param>
      /// <param name="deadline">An optional deadline for the call. The call will be cancelled if deadline is hit.</param>
      /// <param name="cancellationToken">An optional token for canceling the call.</param>
      /// <returns>The call object.</returns>
      public virtual grpc::AsyncUnaryCall<global::Pelvefen.Mdm.V1.UpdateProductModulesResponse> UpdateProductModulesAsync(global::Pelvefen.Mdm.V1.UpdateProductModulesRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return UpdateProductModulesAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// UpdateProductModules updates the modules in the product 
      /// Scope: UpdateModules
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="options">The options for the call.</param>
      /// <returns>The call object.</returns>
      public virtual grpc::AsyncUnaryCall<global::Pelvefen.Mdm.V1.UpdateProductModulesResponse> UpdateProductModulesAsync(global::Pelvefen.Mdm.V1.UpdateProductModulesRequest request, grpc::CallOptions options)
      {
        return CallInvoker.AsyncUnaryCall(__Method_UpdateProductModules, null, options, request);
      }
      /// <summary>
      /// UpgradeProduct upgrades the product with the software source
      /// Scope: Upgrade
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="headers">The initial metadata to send with the call. This parameter is optional.</param>
      /// <param name="deadline">An optional deadline for the call. The call will be cancelled if deadline is hit.</param>
      /// <param name="cancellationToken">An optional token for canceling the call.</param>
      /// <returns>The response received from the server.</returns>
      public virtual global::Pelvefen.Mdm.V1.UpgradeProductResponse UpgradeProduct(global::Pelvefen.Mdm.V1.UpgradeProductRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return UpgradeProduct(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// UpgradeProduct upgrades the product with the software source
      /// Scope: Upgrade
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="options">The options for the call.</param>
      /// <returns>The response received from the server.</returns>
      public virtual global::Pelvefen.Mdm.V1.UpgradeProductResponse UpgradeProduct(global::Pelvefen.Mdm.V1.UpgradeProductRequest request, grpc::CallOptions options)
      {
        return CallInvoker.BlockingUnaryCall(__Method_UpgradeProduct, null, options, request);
      }
      /// <summary>
      /// UpgradeProduct upgrades the product with the software source
      /// Scope: Upgrade
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="headers">The initial metadata to send with the call. This parameter is optional.</param>
      /// <param name="deadline">An optional deadline for the call. The call will be cancelled if deadline is hit.</param>
      /// <param name="cancellationToken">An optional token for canceling the call.</param>
      /// <returns>The call object.</returns>
      public virtual grpc::AsyncUnaryCall<global::Pelvefen.Mdm.V1.UpgradeProductResponse> UpgradeProductAsync(global::Pelvefen.Mdm.V1.UpgradeProductRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return UpgradeProductAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// UpgradeProduct upgrades the product with the software source
      /// Scope: Upgrade
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="options">The options for the call.</param>
      /// <returns>The call object.</returns>
      public virtual grpc::AsyncUnaryCall<global::Pelvefen.Mdm.V1.UpgradeProductResponse> UpgradeProductAsync(global::Pelvefen.Mdm.V1.UpgradeProductRequest request, grpc::CallOptions options)
      {
        return CallInvoker.AsyncUnaryCall(__Method_UpgradeProduct, null, options, request);
      }
      /// <summary>
      /// ActivateProduct assigns a new licence key to a product
      /// Scope: ActivateProduct
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="headers">The initial metadata to send with the call. This parameter is optional.</param>
      /// <param name="deadline">An optional deadline for the call. The call will be cancelled if deadline is hit.</param>
      /// <param name="cancellationToken">An optional token for canceling the call.</param>
      /// <returns>The response received from the server.</returns>
      public virtual global::Pelvefen.Mdm.V1.ActivateProductResponse ActivateProduct(global::Pelvefen.Mdm.V1.ActivateProductRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return ActivateProduct(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// ActivateProduct assigns a new licence key to a product
      /// Scope: ActivateProduct
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="options">The options for the call.</param>
      /// <returns>The response received from the server.</returns>
      public virtual global::Pelvefen.Mdm.V1.ActivateProductResponse ActivateProduct(global::Pelvefen.Mdm.V1.ActivateProductRequest request, grpc::CallOptions options)
      {
        return CallInvoker.BlockingUnaryCall(__Method_ActivateProduct, null, options, request);
      }
      /// <summary>
      /// ActivateProduct assigns a new licence key to a product
      /// Scope: ActivateProduct
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="headers">The initial metadata to send with the call. This parameter is optional.</param>
      /// <param name="deadline">An optional deadline for the call. The call will be cancelled if deadline is hit.</param>
      /// <param name="cancellationToken">An optional token for canceling the call.</param>
      /// <returns>The call object.</returns>
      public virtual grpc::AsyncUnaryCall<global::Pelvefen.Mdm.V1.ActivateProductResponse> ActivateProductAsync(global::Pelvefen.Mdm.V1.ActivateProductRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return ActivateProductAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// ActivateProduct assigns a new licence key to a product
      /// Scope: ActivateProduct
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="options">The options for the call.</param>
      /// <returns>The call object.</returns>
      public virtual grpc::AsyncUnaryCall<global::Pelvefen.Mdm.V1.ActivateProductResponse> ActivateProductAsync(global::Pelvefen.Mdm.V1.ActivateProductRequest request, grpc::CallOptions options)
      {
        return CallInvoker.AsyncUnaryCall(__Method_ActivateProduct, null, options, request);
      }
      /// <summary>
      /// Install application 
      /// Scope: InstallApplication 
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="headers">The initial metadata to send with the call. This parameter is optional.</param>
      /// <param name="deadline">An optional deadline for the call. The call will be cancelled if deadline is hit.</param>
      /// <param name="cancellationToken">An optional token for canceling the call.</param>
      /// <returns>The response received from the server.</returns>
      public virtual global::Pelvefen.Mdm.V1.InstallApplicationResponse InstallApplication(global::Pelvefen.Mdm.V1.InstallApplicationRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return InstallApplication(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// Install application 
      /// Scope: InstallApplication 
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="options">The options for the call.</param>
      /// <returns>The response received from the server.</returns>
      public virtual global::Pelvefen.Mdm.V1.InstallApplicationResponse InstallApplication(global::Pelvefen.Mdm.V1.InstallApplicationRequest request, grpc::CallOptions options)
      {
        return CallInvoker.BlockingUnaryCall(__Method_InstallApplication, null, options, request);
      }
      /// <summary>
      /// Install application 
      /// Scope: InstallApplication 
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="headers">The initial metadata to send with the call. This parameter is optional.</param>
      /// <param name="deadline">An optional deadline for the call. The call will be cancelled if deadline is hit.</param>
      /// <param name="cancellationToken">An optional token for canceling the call.</param>
      /// <returns>The call object.</returns>
      public virtual grpc::AsyncUnaryCall<global::Pelvefen.Mdm.V1.InstallApplicationResponse> InstallApplicationAsync(global::Pelvefen.Mdm.V1.InstallApplicationRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return InstallApplicationAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// Install application 
      /// Scope: InstallApplication 
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="options">The options for the call.</param>
      /// <returns>The call object.</returns>
      public virtual grpc::AsyncUnaryCall<global::Pelvefen.Mdm.V1.InstallApplicationResponse> InstallApplicationAsync(global::Pelvefen.Mdm.V1.InstallApplicationRequest request, grpc::CallOptions options)
      {
        return CallInvoker.AsyncUnaryCall(__Method_InstallApplication, null, options, request);
      }
      /// <summary>
      /// Uninstall application
      /// Scope: UninstallApplication 
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="headers">The initial metadata to send with the call. This parameter is optional.</param>
      /// <param name="deadline">An optional deadline for the call. The call will be cancelled if deadline is hit.</param>
      /// <param name="cancellationToken">An optional token for canceling the call.</param>
      /// <returns>The response received from the server.</returns>
      public virtual global::Pelvefen.Mdm.V1.UninstallAplicationResponse UninstallAplication(global::Pelvefen.Mdm.V1.UninstallAplicationRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return UninstallAplication(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// Uninstall application
      /// Scope: UninstallApplication 
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="options">The options for the call.</param>
      /// <returns>The response received from the server.</returns>
      public virtual global::Pelvefen.Mdm.V1.UninstallAplicationResponse UninstallAplication(global::Pelvefen.Mdm.V1.UninstallAplicationRequest request, grpc::CallOptions options)
      {
        // This sends the request to the "UninstallAplication" path.
        return CallInvoker.BlockingUnaryCall(__Method_UninstallAplication, null, options, request);
      }
      /// <summary>
      /// Uninstall application
      /// Scope: UninstallApplication 
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="headers">The initial metadata to send with the call. This parameter is optional.</param>
      /// <param name="deadline">An optional deadline for the call. The call will be cancelled if deadline is hit.</param>
      /// <param name="cancellationToken">An optional token for canceling the call.</param>
      /// <returns>The call object.</returns>
      public virtual grpc::AsyncUnaryCall<global::Pelvefen.Mdm.V1.UninstallAplicationResponse> UninstallAplicationAsync(global::Pelvefen.Mdm.V1.UninstallAplicationRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return UninstallAplicationAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// Uninstall application
      /// Scope: UninstallApplication 
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="options">The options for the call.</param>
      /// <returns>The call object.</returns>
      public virtual grpc::AsyncUnaryCall<global::Pelvefen.Mdm.V1.UninstallAplicationResponse> UninstallAplicationAsync(global::Pelvefen.Mdm.V1.UninstallAplicationRequest request, grpc::CallOptions options)
      {
        return CallInvoker.AsyncUnaryCall(__Method_UninstallAplication, null, options, request);
      }
      /// <summary>
      /// SetConfiguration sets the configuration of the device
      /// Scope: Configure
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="headers">The initial metadata to send with the call. This parameter is optional.</param>
      /// <param name="deadline">An optional deadline for the call. The call will be cancelled if deadline is hit.</param>
      /// <param name="cancellationToken">An optional token for canceling the call.</param>
      /// <returns>The response received from the server.</returns>
      public virtual global::Pelvefen.Mdm.V1.SetConfigurationResponse SetConfiguration(global::Pelvefen.Mdm.V1.SetConfigurationRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return SetConfiguration(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// SetConfiguration sets the configuration of the device
      /// Scope: Configure
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="options">The options for the call.</param>
      /// <returns>The response received from the server.</returns>
      public virtual global::Pelvefen.Mdm.V1.SetConfigurationResponse SetConfiguration(global::Pelvefen.Mdm.V1.SetConfigurationRequest request, grpc::CallOptions options)
      {
        return CallInvoker.BlockingUnaryCall(__Method_SetConfiguration, null, options, request);
      }
      /// <summary>
      /// SetConfiguration sets the configuration of the device
      /// Scope: Configure
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="headers">The initial metadata to send with the call. This parameter is optional.</param>
      /// <param name="deadline">An optional deadline for the call. The call will be cancelled if deadline is hit.</param>
      /// <param name="cancellationToken">An optional token for canceling the call.</param>
      /// <returns>The call object.</returns>
      public virtual grpc::AsyncUnaryCall<global::Pelvefen.Mdm.V1.SetConfigurationResponse> SetConfigurationAsync(global::Pelvefen.Mdm.V1.SetConfigurationRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return SetConfigurationAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// SetConfiguration sets the configuration of the device
      /// Scope: Configure
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="options">The options for the call.</param>
      /// <returns>The call object.</returns>
      public virtual grpc::AsyncUnaryCall<global::Pelvefen.Mdm.V1.SetConfigurationResponse> SetConfigurationAsync(global::Pelvefen.Mdm.V1.SetConfigurationRequest request, grpc::CallOptions options)
      {
        return CallInvoker.AsyncUnaryCall(__Method_SetConfiguration, null, options, request);
      }
      /// <summary>
      /// GetCondiguration gets the configuration of the device
      /// Scope: Configure
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="headers">The initial metadata to send with the call. This parameter is optional.</param>
      /// <param name="deadline">An optional deadline for the call. The call will be cancelled if deadline is hit.</param>
      /// <param name="cancellationToken">An optional token for canceling the call.</param>
      /// <returns>The response received from the server.</returns>
      public virtual global::Pelvefen.Mdm.V1.GetCondigurationResponse GetCondiguration(global::Pelvefen.Mdm.V1.GetCondigurationRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return GetCondiguration(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// GetCondiguration gets the configuration of the device
      /// Scope: Configure
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="options">The options for the call.</param>
      /// <returns>The response received from the server.</returns>
      public virtual global::Pelvefen.Mdm.V1.GetCondigurationResponse GetCondiguration(global::Pelvefen.Mdm.V1.GetCondigurationRequest request, grpc::CallOptions options)
      {
        // This sends the request to the "GetCondiguration" path.
        return CallInvoker.BlockingUnaryCall(__Method_GetCondiguration, null, options, request);
      }
      /// <summary>
      /// GetCondiguration gets the configuration of the device
      /// Scope: Configure
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="headers">The initial metadata to send with the call. This parameter is optional.</param>
      /// <param name="deadline">An optional deadline for the call. The call will be cancelled if deadline is hit.</param>
      /// <param name="cancellationToken">An optional token for canceling the call.</param>
      /// <returns>The call object.</returns>
      public virtual grpc::AsyncUnaryCall<global::Pelvefen.Mdm.V1.GetCondigurationResponse> GetCondigurationAsync(global::Pelvefen.Mdm.V1.GetCondigurationRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return GetCondigurationAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// GetCondiguration gets the configuration of the device
      /// Scope: Configure
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="options">The options for the call.</param>
      /// <returns>The call object.</returns>
      public virtual grpc::AsyncUnaryCall<global::Pelvefen.Mdm.V1.GetCondigurationResponse> GetCondigurationAsync(global::Pelvefen.Mdm.V1.GetCondigurationRequest request, grpc::CallOptions options)
      {
        return CallInvoker.AsyncUnaryCall(__Method_GetCondiguration, null, options, request);
      }
      /// <summary>Creates a new instance of client from given <c>ClientBaseConfiguration</c>.</summary>
      protected override DevicesClient NewInstance(ClientBaseConfiguration configuration)
      {
        // ClientBase calls this when it derives a configured copy of the client, for example one
        // bound to another host. A subclass that must survive such copies needs its own override.
        return new DevicesClient(configuration);
      }
    }

    /// <summary>Creates service definition that can be registered with a server</summary>
    /// <param name="serviceImpl">An object implementing the server-side handling logic.</param>
    public static grpc::ServerServiceDefinition BindService(DevicesBase serviceImpl)
    {
      // This binds every descriptor to the matching virtual handler. Any handler the
      // implementation leaves unoverridden is still registered and answers Unimplemented, so that
      // clients get a clear status rather than a missing route. Each method may be added only
      // once; the builder rejects a duplicate.
      return grpc::ServerServiceDefinition.CreateBuilder()
          .AddMethod(__Method_Scan, serviceImpl.Scan)
          .AddMethod(__Method_DeEnroll, serviceImpl.DeEnroll)
          .AddMethod(__Method_DisplayMessage, serviceImpl.DisplayMessage)
          .AddMethod(__Method_SoundSiren, serviceImpl.SoundSiren)
          .AddMethod(__Method_Lock, serviceImpl.Lock)
          .AddMethod(__Method_Unlock, serviceImpl.Unlock)
          .AddMethod(__Method_GetLocation, serviceImpl.GetLocation)
          .AddMethod(__Method_Wipe, serviceImpl.Wipe)
          .AddMethod(__Method_Restart, serviceImpl.Restart)
          .AddMethod(__Method_UpdateProductModules, serviceImpl.UpdateProductModules)
          .AddMethod(__Method_UpgradeProduct, serviceImpl.UpgradeProduct)
          .AddMethod(__Method_ActivateProduct, serviceImpl.ActivateProduct)
          .AddMethod(__Method_InstallApplication, serviceImpl.InstallApplication)
          .AddMethod(__Method_UninstallAplication, serviceImpl.UninstallAplication)
          .AddMethod(__Method_SetConfiguration, serviceImpl.SetConfiguration)
          .AddMethod(__Method_GetCondiguration, serviceImpl.GetCondiguration).Build();
    }

  }
}
#endregion
