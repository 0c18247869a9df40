/*
 * Defines the gRPC contract for a licensing service with seven unary calls: create, update and
 * delete product instances, read their permissions and current license, and consume or release a
 * license. Static marshallers turn each protobuf request and response into bytes and back. Each
 * Method object ties one pair of marshallers to the service name and a call name. The client class
 * sends requests through its CallInvoker using those Method objects, and BindService maps the same
 * objects onto a server implementation derived from ProductInstancesBase. Because both sides share
 * these static fields, changing a call name or message type here changes the wire contract for
 * both.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using grpc = global::Grpc.Core;
using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Pelvefen.Licensing {
  /// <summary>
  /// instance services
  /// </summary>
  public static class ProductInstances
  {
    /// <summary>
    /// The full method path is built as "/" + this name + "/" + method name, for example
    /// "/pelvefen.licensing.ProductInstances/Consume". Client and server must agree on it exactly.
    /// Renaming it here without the same change on the other side makes every call end with
    /// Unimplemented.
    /// </summary>
    static readonly string __ServiceName = "pelvefen.licensing.ProductInstances";

    /// <summary>
    /// Serializes with ToByteArray and deserializes by handing the received byte array to the
    /// generated parser's ParseFrom. Every marshaller below follows this pattern and differs only
    /// in the message type it handles.
    /// </summary>
    static readonly grpc::Marshaller<global::Pelvefen.Licensing.CreateProductInstanceRequest> __Marshaller_pelvefen_licensing_CreateProductInstanceRequest = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::Pelvefen.Licensing.CreateProductInstanceRequest.Parser.ParseFrom);
    /// <summary>
    /// Response half of Create. The client uses it to parse the reply and the server uses it to
    /// encode that reply, so both ends must be built from the same message definition or fields
    /// will be lost or misread.
    /// </summary>
    static readonly grpc::Marshaller<global::Pelvefen.Licensing.CreateProductInstanceResponse> __Marshaller_pelvefen_licensing_CreateProductInstanceResponse = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::Pelvefen.Licensing.CreateProductInstanceResponse.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for GetPermissions. It is paired with the response marshaller on the next
    /// line inside __Method_GetPermissions.
    /// </summary>
    static readonly grpc::Marshaller<global::Pelvefen.Licensing.GetPermissionsRequest> __Marshaller_pelvefen_licensing_GetPermissionsRequest = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::Pelvefen.Licensing.GetPermissionsRequest.Parser.ParseFrom);
    /// <summary>
    /// Parses GetPermissions replies on the client and encodes them on the server.
    /// </summary>
    static readonly grpc::Marshaller<global::Pelvefen.Licensing.GetPermissionsResponse> __Marshaller_pelvefen_licensing_GetPermissionsResponse = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::Pelvefen.Licensing.GetPermissionsResponse.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for Consume. It is used by both the blocking and the async client
    /// overloads of that call.
    /// </summary>
    static readonly grpc::Marshaller<global::Pelvefen.Licensing.ConsumeRequest> __Marshaller_pelvefen_licensing_ConsumeRequest = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::Pelvefen.Licensing.ConsumeRequest.Parser.ParseFrom);
    /// <summary>
    /// Parses Consume replies. The same instance serves every client and every server binding in
    /// the process, because the field is static and readonly.
    /// </summary>
    static readonly grpc::Marshaller<global::Pelvefen.Licensing.ConsumeResponse> __Marshaller_pelvefen_licensing_ConsumeResponse = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::Pelvefen.Licensing.ConsumeResponse.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for the GetLicense call. The message type name differs from the call
    /// name, so search by type rather than by call when tracing it.
    /// </summary>
    static readonly grpc::Marshaller<global::Pelvefen.Licensing.GetProductInstanceLicenseRequest> __Marshaller_pelvefen_licensing_GetProductInstanceLicenseRequest = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::Pelvefen.Licensing.GetProductInstanceLicenseRequest.Parser.ParseFrom);
    /// <summary>
    /// Response marshaller for GetLicense, paired with the request marshaller above in
    /// __Method_GetLicense.
    /// </summary>
    static readonly grpc::Marshaller<global::Pelvefen.Licensing.GetProductInstanceLicenseResponse> __Marshaller_pelvefen_licensing_GetProductInstanceLicenseResponse = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::Pelvefen.Licensing.GetProductInstanceLicenseResponse.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for Release, the counterpart of Consume in the client and server
    /// surfaces.
    /// </summary>
    static readonly grpc::Marshaller<global::Pelvefen.Licensing.ReleaseRequest> __Marshaller_pelvefen_licensing_ReleaseRequest = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::Pelvefen.Licensing.ReleaseRequest.Parser.ParseFrom);
    /// <summary>
    /// Parses Release replies on the client and encodes them on the server.
    /// </summary>
    static readonly grpc::Marshaller<global::Pelvefen.Licensing.ReleaseResponse> __Marshaller_pelvefen_licensing_ReleaseResponse = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::Pelvefen.Licensing.ReleaseResponse.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for Update.
    /// </summary>
    static readonly grpc::Marshaller<global::Pelvefen.Licensing.UpdateProductInstanceRequest> __Marshaller_pelvefen_licensing_UpdateProductInstanceRequest = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::Pelvefen.Licensing.UpdateProductInstanceRequest.Parser.ParseFrom);
    /// <summary>
    /// Response marshaller for Update, used for both the blocking and the async client paths.
    /// </summary>
    static readonly grpc::Marshaller<global::Pelvefen.Licensing.UpdateProductInstanceResponse> __Marshaller_pelvefen_licensing_UpdateProductInstanceResponse = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::Pelvefen.Licensing.UpdateProductInstanceResponse.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller for Delete. Its response marshaller on the next line uses a type from
    /// another namespace.
    /// </summary>
    static readonly grpc::Marshaller<global::Pelvefen.Licensing.DeleteProductInstanceRequest> __Marshaller_pelvefen_licensing_DeleteProductInstanceRequest = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::Pelvefen.Licensing.DeleteProductInstanceRequest.Parser.ParseFrom);
    /// <summary>
    /// DeleteResponse comes from the Pelvefen namespace rather than Pelvefen.Licensing, so it is a
    /// shared message type. Changing its definition affects this service's Delete call as well as
    /// anything else that uses that type.
    /// </summary>
    static readonly grpc::Marshaller<global::Pelvefen.DeleteResponse> __Marshaller_pelvefen_DeleteResponse = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::Pelvefen.DeleteResponse.Parser.ParseFrom);

    /// <summary>
    /// Unary means exactly one request message and one response message per call. The path becomes
    /// /pelvefen.licensing.ProductInstances/Create, and the two marshallers are given in the order
    /// request first, then response.
    /// </summary>
    static readonly grpc::Method<global::Pelvefen.Licensing.CreateProductInstanceRequest, global::Pelvefen.Licensing.CreateProductInstanceResponse> __Method_Create = new grpc::Method<global::Pelvefen.Licensing.CreateProductInstanceRequest, global::Pelvefen.Licensing.CreateProductInstanceResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "Create",
        __Marshaller_pelvefen_licensing_CreateProductInstanceRequest,
        __Marshaller_pelvefen_licensing_CreateProductInstanceResponse);

    /// <summary>
    /// Binds the call name GetPermissions to its marshaller pair. The string must match the
    /// server's method name exactly, including case, or the call fails with Unimplemented.
    /// </summary>
    static readonly grpc::Method<global::Pelvefen.Licensing.GetPermissionsRequest, global::Pelvefen.Licensing.GetPermissionsResponse> __Method_GetPermissions = new grpc::Method<global::Pelvefen.Licensing.GetPermissionsRequest, global::Pelvefen.Licensing.GetPermissionsResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetPermissions",
        __Marshaller_pelvefen_licensing_GetPermissionsRequest,
        __Marshaller_pelvefen_licensing_GetPermissionsResponse);

    /// <summary>
    /// Method definition for Consume. It is shared by the blocking Consume, the async ConsumeAsync
    /// and the server binding in BindService.
    /// </summary>
    static readonly grpc::Method<global::Pelvefen.Licensing.ConsumeRequest, global::Pelvefen.Licensing.ConsumeResponse> __Method_Consume = new grpc::Method<global::Pelvefen.Licensing.ConsumeRequest, global::Pelvefen.Licensing.ConsumeResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "Consume",
        __Marshaller_pelvefen_licensing_ConsumeRequest,
        __Marshaller_pelvefen_licensing_ConsumeResponse);

    /// <summary>
    /// The wire name is GetLicense, while the messages are named GetProductInstanceLicense. Only
    /// the string given here decides the path that is sent.
    /// </summary>
    static readonly grpc::Method<global::Pelvefen.Licensing.GetProductInstanceLicenseRequest, global::Pelvefen.Licensing.GetProductInstanceLicenseResponse> __Method_GetLicense = new grpc::Method<global::Pelvefen.Licensing.GetProductInstanceLicenseRequest, global::Pelvefen.Licensing.GetProductInstanceLicenseResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetLicense",
        __Marshaller_pelvefen_licensing_GetProductInstanceLicenseRequest,
        __Marshaller_pelvefen_licensing_GetProductInstanceLicenseResponse);

    /// <summary>
    /// Method definition for Release. It is unary like the others, so a release is a single request
    /// followed by a single reply.
    /// </summary>
    static readonly grpc::Method<global::Pelvefen.Licensing.ReleaseRequest, global::Pelvefen.Licensing.ReleaseResponse> __Method_Release = new grpc::Method<global::Pelvefen.Licensing.ReleaseRequest, global::Pelvefen.Licensing.ReleaseResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "Release",
        __Marshaller_pelvefen_licensing_ReleaseRequest,
        __Marshaller_pelvefen_licensing_ReleaseResponse);

    /// <summary>
    /// Method definition for Update, with path /pelvefen.licensing.ProductInstances/Update.
    /// </summary>
    static readonly grpc::Method<global::Pelvefen.Licensing.UpdateProductInstanceRequest, global::Pelvefen.Licensing.UpdateProductInstanceResponse> __Method_Update = new grpc::Method<global::Pelvefen.Licensing.UpdateProductInstanceRequest, global::Pelvefen.Licensing.UpdateProductInstanceResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "Update",
        __Marshaller_pelvefen_licensing_UpdateProductInstanceRequest,
        __Marshaller_pelvefen_licensing_UpdateProductInstanceResponse);

    /// <summary>
    /// Method definition for Delete. Its response type parameter is the shared
    /// Pelvefen.DeleteResponse, and that type must agree with the marshaller and with the return
    /// types of the client and server Delete members.
    /// </summary>
    static readonly grpc::Method<global::Pelvefen.Licensing.DeleteProductInstanceRequest, global::Pelvefen.DeleteResponse> __Method_Delete = new grpc::Method<global::Pelvefen.Licensing.DeleteProductInstanceRequest, global::Pelvefen.DeleteResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "Delete",
        __Marshaller_pelvefen_licensing_DeleteProductInstanceRequest,
        __Marshaller_pelvefen_DeleteResponse);

    /// <summary>Service descriptor</summary>
    public static pbr::ServiceDescriptor Descriptor
    {
      // Takes the first service listed in the reflection descriptor for this proto file. The index
      // assumes ProductInstances is declared first there; a service declared ahead of it would be
      // returned instead.
      get { return global::Pelvefen.Licensing.ProductInstancesReflection.Descriptor.Services[0]; }
    }

    /// <summary>Base class for server-side implementations of ProductInstances</summary>
    public abstract class ProductInstancesBase
    {
      /// <summary>
      /// Create an instance
      /// </summary>
      public virtual global::System.Threading.Tasks.Task<global::Pelvefen.Licensing.CreateProductInstanceResponse> Create(global::Pelvefen.Licensing.CreateProductInstanceRequest request, grpc::ServerCallContext context)
      {
        // Any Create call that reaches a derived class that does not override this method fails
        // with StatusCode.Unimplemented and an empty detail string. The exception is thrown
        // directly rather than returned as a faulted task, and the server reports it to the client
        // as that status.
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      /// <summary>
      /// Determine available permissions
      /// </summary>
      public virtual global::System.Threading.Tasks.Task<global::Pelvefen.Licensing.GetPermissionsResponse> GetPermissions(global::Pelvefen.Licensing.GetPermissionsRequest request, grpc::ServerCallContext context)
      {
        // An implementation that does not override GetPermissions answers every such call with
        // Unimplemented. Override it and return a completed task carrying the response.
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      /// <summary>
      /// obtain (or extend) a temporary license
      /// </summary>
      public virtual global::System.Threading.Tasks.Task<global::Pelvefen.Licensing.ConsumeResponse> Consume(global::Pelvefen.Licensing.ConsumeRequest request, grpc::ServerCallContext context)
      {
        // Default for Consume. Overriding it is the only way a server built from this base can
        // hand out or extend a license, because without an override every call gets Unimplemented.
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      /// <summary>
      /// Get current license information
      /// </summary>
      public virtual global::System.Threading.Tasks.Task<global::Pelvefen.Licensing.GetProductInstanceLicenseResponse> GetLicense(global::Pelvefen.Licensing.GetProductInstanceLicenseRequest request, grpc::ServerCallContext context)
      {
        // Default GetLicense behaviour: the call fails with Unimplemented and an empty message.
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      /// <summary>
      /// Release a license
      /// </summary>
      public virtual global::System.Threading.Tasks.Task<global::Pelvefen.Licensing.ReleaseResponse> Release(global::Pelvefen.Licensing.ReleaseRequest request, grpc::ServerCallContext context)
      {
        // Default Release behaviour. A server that overrides Consume but not Release can grant
        // licenses but cannot take them back through this call.
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      /// <summary>
      /// Update instance properties
      /// </summary>
      public virtual global::System.Threading.Tasks.Task<global::Pelvefen.Licensing.UpdateProductInstanceResponse> Update(global::Pelvefen.Licensing.UpdateProductInstanceRequest request, grpc::ServerCallContext context)
      {
        // Default Update behaviour: the call fails with Unimplemented.
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      /// <summary>
      /// Delete an instance
      /// </summary>
      public virtual global::System.Threading.Tasks.Task<global::Pelvefen.DeleteResponse> Delete(global::Pelvefen.Licensing.DeleteProductInstanceRequest request, grpc::ServerCallContext context)
      {
        // Default Delete behaviour. Its task type uses the shared DeleteResponse, so an override
        // must return that type, not a Licensing one.
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

    }

    /// <summary>Client for ProductInstances</summary>
    public class ProductInstancesClient : grpc::ClientBase<ProductInstancesClient>
    {
      /// <summary>Creates a new client for ProductInstances</summary>
      /// <param name="channel">The channel to use to make remote calls.</param>
      public ProductInstancesClient(grpc::Channel channel) : base(channel)
      {
      }
      /// <summary>Creates a new client for ProductInstances that uses a custom <c>CallInvoker</c>.</summary>
      /// <param name="callInvoker">The callInvoker to use to make remote calls.</param>
      public ProductInstancesClient(grpc::CallInvoker callInvoker) : base(callInvoker)
      {
      }
      /// <summary>Protected parameterless constructor to allow creation of test doubles.</summary>
      protected ProductInstancesClient() : base()
      {
      }
      /// <summary>Protected constructor to allow creation of configured clients.</summary>
      /// <param name="configuration">The client configuration.</param>
      protected ProductInstancesClient(ClientBaseConfiguration configuration) : base(configuration)
      {
      }

      /// <summary>
      /// Create an instance
      /// </summary>
      public virtual global::Pelvefen.Licensing.CreateProductInstanceResponse Create(global::Pelvefen.Licensing.CreateProductInstanceRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        // Packs the optional headers, deadline and cancellation token into a CallOptions and
        // delegates to the overload below. A null deadline leaves the call with no time limit, and
        // the default token never cancels.
        return Create(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// Create an instance
      /// </summary>
      public virtual global::Pelvefen.Licensing.CreateProductInstanceResponse Create(global::Pelvefen.Licensing.CreateProductInstanceRequest request, grpc::CallOptions options)
      {
        // Blocks the calling thread until the server replies. A non-OK status, such as
        // Unimplemented from an unoverridden server method, surfaces as an RpcException. The null
        // argument is the host, so the channel's own target is used.
        return CallInvoker.BlockingUnaryCall(__Method_Create, null, options, request);
      }
      /// <summary>
      /// Create an instance
      /// </summary>
      public virtual grpc::AsyncUnaryCall<global::Pelvefen.Licensing.CreateProductInstanceResponse> CreateAsync(global::Pelvefen.Licensing.CreateProductInstanceRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        // Same bundling as the blocking overload, except that the result is an AsyncUnaryCall
        // instead of the response itself.
        return CreateAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// Create an instance
      /// </summary>
      public virtual grpc::AsyncUnaryCall<global::Pelvefen.Licensing.CreateProductInstanceResponse> CreateAsync(global::Pelvefen.Licensing.CreateProductInstanceRequest request, grpc::CallOptions options)
      {
        // Returns without waiting. The response is obtained by awaiting the returned call or its
        // ResponseAsync, and errors appear as an RpcException at that point rather than here. The
        // call object is disposable and should be disposed once it is no longer needed.
        return CallInvoker.AsyncUnaryCall(__Method_Create, null, options, request);
      }
      /// <summary>
      /// Determine available permissions
      /// </summary>
      public virtual global::Pelvefen.Licensing.GetPermissionsResponse GetPermissions(global::Pelvefen.Licensing.GetPermissionsRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        // Convenience overload. For example, passing a deadline of DateTime.UtcNow.AddSeconds(5)
        // makes the call fail with DeadlineExceeded if no reply arrives within five seconds.
        return GetPermissions(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// Determine available permissions
      /// </summary>
      public virtual global::Pelvefen.Licensing.GetPermissionsResponse GetPermissions(global::Pelvefen.Licensing.GetPermissionsRequest request, grpc::CallOptions options)
      {
        // Synchronous GetPermissions. It runs through the CallInvoker, so any interceptors
        // configured on the client also see this call.
        return CallInvoker.BlockingUnaryCall(__Method_GetPermissions, null, options, request);
      }
      /// <summary>
      /// Determine available permissions
      /// </summary>
      public virtual grpc::AsyncUnaryCall<global::Pelvefen.Licensing.GetPermissionsResponse> GetPermissionsAsync(global::Pelvefen.Licensing.GetPermissionsRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        // Async convenience overload for GetPermissions. It forwards to the CallOptions overload
        // below.
        return GetPermissionsAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// Determine available permissions
      /// </summary>
      public virtual grpc::AsyncUnaryCall<global::Pelvefen.Licensing.GetPermissionsResponse> GetPermissionsAsync(global::Pelvefen.Licensing.GetPermissionsRequest request, grpc::CallOptions options)
      {
        // Starts GetPermissions without blocking. Await the returned call to get the
        // GetPermissionsResponse.
        return CallInvoker.AsyncUnaryCall(__Method_GetPermissions, null, options, request);
      }
      /// <summary>
      /// obtain (or extend) a temporary license
      /// </summary>
      public virtual global::Pelvefen.Licensing.ConsumeResponse Consume(global::Pelvefen.Licensing.ConsumeRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        // Bundles the optional arguments for Consume. Cancelling the token aborts the call on the
        // client with StatusCode.Cancelled.
        return Consume(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// obtain (or extend) a temporary license
      /// </summary>
      public virtual global::Pelvefen.Licensing.ConsumeResponse Consume(global::Pelvefen.Licensing.ConsumeRequest request, grpc::CallOptions options)
      {
        // Blocking Consume. Whether a repeated call extends an existing license is decided by the
        // server, not by this client.
        return CallInvoker.BlockingUnaryCall(__Method_Consume, null, options, request);
      }
      /// <summary>
      /// obtain (or extend) a temporary license
      /// </summary>
      public virtual grpc::AsyncUnaryCall<global::Pelvefen.Licensing.ConsumeResponse> ConsumeAsync(global::Pelvefen.Licensing.ConsumeRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        // Async convenience overload for Consume.
        return ConsumeAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// obtain (or extend) a temporary license
      /// </summary>
      public virtual grpc::AsyncUnaryCall<global::Pelvefen.Licensing.ConsumeResponse> ConsumeAsync(global::Pelvefen.Licensing.ConsumeRequest request, grpc::CallOptions options)
      {
        // Non-blocking Consume. Because it returns immediately, callers that must finish consuming
        // before they proceed have to await the result first.
        return CallInvoker.AsyncUnaryCall(__Method_Consume, null, options, request);
      }
      /// <summary>
      /// Get current license information
      /// </summary>
      public virtual global::Pelvefen.Licensing.GetProductInstanceLicenseResponse GetLicense(global::Pelvefen.Licensing.GetProductInstanceLicenseRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        // Bundles the optional arguments and forwards to the CallOptions overload of GetLicense.
        return GetLicense(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// Get current license information
      /// </summary>
      public virtual global::Pelvefen.Licensing.GetProductInstanceLicenseResponse GetLicense(global::Pelvefen.Licensing.GetProductInstanceLicenseRequest request, grpc::CallOptions options)
      {
        // Blocking GetLicense. The result reflects the server's state when the reply was produced.
        return CallInvoker.BlockingUnaryCall(__Method_GetLicense, null, options, request);
      }
      /// <summary>
      /// Get current license information
      /// </summary>
      public virtual grpc::AsyncUnaryCall<global::Pelvefen.Licensing.GetProductInstanceLicenseResponse> GetLicenseAsync(global::Pelvefen.Licensing.GetProductInstanceLicenseRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        // Async convenience overload for GetLicense.
        return GetLicenseAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// Get current license information
      /// </summary>
      public virtual grpc::AsyncUnaryCall<global::Pelvefen.Licensing.GetProductInstanceLicenseResponse> GetLicenseAsync(global::Pelvefen.Licensing.GetProductInstanceLicenseRequest request, grpc::CallOptions options)
      {
        // Non-blocking GetLicense. Await the returned call for the
        // GetProductInstanceLicenseResponse.
        return CallInvoker.AsyncUnaryCall(__Method_GetLicense, null, options, request);
      }
      /// <summary>
      /// Release a license
      /// </summary>
      public virtual global::Pelvefen.Licensing.ReleaseResponse Release(global::Pelvefen.Licensing.ReleaseRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        // Bundles the optional arguments for Release.
        return Release(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// Release a license
      /// </summary>
      public virtual global::Pelvefen.Licensing.ReleaseResponse Release(global::Pelvefen.Licensing.ReleaseRequest request, grpc::CallOptions options)
      {
        // Blocking Release. A failure raises RpcException, so callers that release during shutdown
        // may need to catch it.
        return CallInvoker.BlockingUnaryCall(__Method_Release, null, options, request);
      }
      /// <summary>
      /// Release a license
      /// </summary>
      public virtual grpc::AsyncUnaryCall<global::Pelvefen.Licensing.ReleaseResponse> ReleaseAsync(global::Pelvefen.Licensing.ReleaseRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        // Async convenience overload for Release.
        return ReleaseAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// Release a license
      /// </summary>
      public virtual grpc::AsyncUnaryCall<global::Pelvefen.Licensing.ReleaseResponse> ReleaseAsync(global::Pelvefen.Licensing.ReleaseRequest request, grpc::CallOptions options)
      {
        // Non-blocking Release. If the returned call is never awaited, a failure goes unnoticed by
        // the caller.
        return CallInvoker.AsyncUnaryCall(__Method_Release, null, options, request);
      }
      /// <summary>
      /// Update instance properties
      /// </summary>
      public virtual global::Pelvefen.Licensing.UpdateProductInstanceResponse Update(global::Pelvefen.Licensing.UpdateProductInstanceRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        // Bundles the optional arguments for Update.
        return Update(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// Update instance properties
      /// </summary>
      public virtual global::Pelvefen.Licensing.UpdateProductInstanceResponse Update(global::Pelvefen.Licensing.UpdateProductInstanceRequest request, grpc::CallOptions options)
      {
        // Blocking Update through the shared __Method_Update definition.
        return CallInvoker.BlockingUnaryCall(__Method_Update, null, options, request);
      }
      /// <summary>
      /// Update instance properties
      /// </summary>
      public virtual grpc::AsyncUnaryCall<global::Pelvefen.Licensing.UpdateProductInstanceResponse> UpdateAsync(global::Pelvefen.Licensing.UpdateProductInstanceRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        // Async convenience overload for Update.
        return UpdateAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// Update instance properties
      /// </summary>
      public virtual grpc::AsyncUnaryCall<global::Pelvefen.Licensing.UpdateProductInstanceResponse> UpdateAsync(global::Pelvefen.Licensing.UpdateProductInstanceRequest request, grpc::CallOptions options)
      {
        // Non-blocking Update. Await it for the UpdateProductInstanceResponse.
        return CallInvoker.AsyncUnaryCall(__Method_Update, null, options, request);
      }
      /// <summary>
      /// Delete an instance
      /// </summary>
      public virtual global::Pelvefen.DeleteResponse Delete(global::Pelvefen.Licensing.DeleteProductInstanceRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        // Bundles the optional arguments for Delete. The reply type is the shared
        // Pelvefen.DeleteResponse.
        return Delete(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// Delete an instance
      /// </summary>
      public virtual global::Pelvefen.DeleteResponse Delete(global::Pelvefen.Licensing.DeleteProductInstanceRequest request, grpc::CallOptions options)
      {
        // Blocking Delete. It returns the shared DeleteResponse, which is parsed by
        // __Marshaller_pelvefen_DeleteResponse.
        return CallInvoker.BlockingUnaryCall(__Method_Delete, null, options, request);
      }
      /// <summary>
      /// Delete an instance
      /// </summary>
      public virtual grpc::AsyncUnaryCall<global::Pelvefen.DeleteResponse> DeleteAsync(global::Pelvefen.Licensing.DeleteProductInstanceRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        // Async convenience overload for Delete.
        return DeleteAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// Delete an instance
      /// </summary>
      public virtual grpc::AsyncUnaryCall<global::Pelvefen.DeleteResponse> DeleteAsync(global::Pelvefen.Licensing.DeleteProductInstanceRequest request, grpc::CallOptions options)
      {
        // Non-blocking Delete. It completes when awaited, with the DeleteResponse or an
        // RpcException.
        return CallInvoker.AsyncUnaryCall(__Method_Delete, null, options, request);
      }
      /// <summary>Creates a new instance of client from given <c>ClientBaseConfiguration</c>.</summary>
      protected override ProductInstancesClient NewInstance(ClientBaseConfiguration configuration)
      {
        // ClientBase calls this to build a copy with altered configuration, for example from
        // WithHost. It needs the protected configuration constructor above, so removing that
        // constructor breaks those helpers.
        return new ProductInstancesClient(configuration);
      }
    }

    /// <summary>Creates service definition that can be registered with a server</summary>
    /// <param name="serviceImpl">An object implementing the server-side handling logic.</param>
    public static grpc::ServerServiceDefinition BindService(ProductInstancesBase serviceImpl)
    {
      // Registers each of the seven Method definitions against the matching virtual method of
      // serviceImpl. Every method is bound, even when the implementation has not overridden it, so
      // such calls reach the base method and get Unimplemented. The delegates capture this single
      // serviceImpl instance, so it is shared by all concurrent calls and must tolerate concurrent
      // use.
      return grpc::ServerServiceDefinition.CreateBuilder()
          .AddMethod(__Method_Create, serviceImpl.Create)
          .AddMethod(__Method_GetPermissions, serviceImpl.GetPermissions)
          .AddMethod(__Method_Consume, serviceImpl.Consume)
          .AddMethod(__Method_GetLicense, serviceImpl.GetLicense)
          .AddMethod(__Method_Release, serviceImpl.Release)
          .AddMethod(__Method_Update, serviceImpl.Update)
          .AddMethod(__Method_Delete, serviceImpl.Delete).Build();
    }

  }
}
#endregion
