#pragma warning disable 0414, 1591, 8981
#region Designer generated code

using grpc = global::Grpc.Core;

namespace Pelvefen.Iam {
  /// <summary>
  /// CredentialService is to deal with data related to credentials services.
  /// </summary>
  public static class CredentialsServiceProvider
  {
    /// <summary>
    /// The full service name, package plus service, is part of every method path, such as
    /// "/pelvefen.iam.CredentialsServiceProvider/VerifyLK". Client and server must agree on it exactly,
    /// so renaming the package or service breaks every existing caller even though the C# types
    /// stay the same.
    /// </summary>
    static readonly string __ServiceName = "pelvefen.iam.CredentialsServiceProvider";

    /// <summary>
    /// Each marshaller pairs plain protobuf serialization with the message's own parser. A payload
    /// that fails to parse surfaces as a failed call on the receiving side rather than as a null
    /// message. Request and response marshallers are kept separate because the two directions carry
    /// different message types.
    /// </summary>
    static readonly grpc::Marshaller<global::Pelvefen.Iam.VerifyLKRequest> __Marshaller_pelvefen_iam_VerifyLKRequest = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::Pelvefen.Iam.VerifyLKRequest.Parser.ParseFrom);
    static readonly grpc::Marshaller<global::Pelvefen.Iam.VerifyLKResponse> __Marshaller_pelvefen_iam_VerifyLKResponse = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::Pelvefen.Iam.VerifyLKResponse.Parser.ParseFrom);
    static readonly grpc::Marshaller<global::Pelvefen.Iam.VerifyUserRequest> __Marshaller_pelvefen_iam_VerifyUserRequest = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::Pelvefen.Iam.VerifyUserRequest.Parser.ParseFrom);
    static readonly grpc::Marshaller<global::Pelvefen.Iam.VerifyUserResponse> __Marshaller_pelvefen_iam_VerifyUserResponse = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::Pelvefen.Iam.VerifyUserResponse.Parser.ParseFrom);
    static readonly grpc::Marshaller<global::Pelvefen.Iam.VerifyProductInstanceRequest> __Marshaller_pelvefen_iam_VerifyProductInstanceRequest = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::Pelvefen.Iam.VerifyProductInstanceRequest.Parser.ParseFrom);
    static readonly grpc::Marshaller<global::Pelvefen.Iam.VerifyProductInstanceResponse> __Marshaller_pelvefen_iam_VerifyProductInstanceResponse = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::Pelvefen.Iam.VerifyProductInstanceResponse.Parser.ParseFrom);
    static readonly grpc::Marshaller<global::Pelvefen.Iam.VerifyIdentityClaimsRequest> __Marshaller_pelvefen_iam_VerifyIdentityClaimsRequest = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::Pelvefen.Iam.VerifyIdentityClaimsRequest.Parser.ParseFrom);
    static readonly grpc::Marshaller<global::Pelvefen.Iam.VerifyIdentityClaimsResponse> __Marshaller_pelvefen_iam_VerifyIdentityClaimsResponse = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::Pelvefen.Iam.VerifyIdentityClaimsResponse.Parser.ParseFrom);
    static readonly grpc::Marshaller<global::Pelvefen.Iam.VerifyServiceRequest> __Marshaller_pelvefen_iam_VerifyServiceRequest = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::Pelvefen.Iam.VerifyServiceRequest.Parser.ParseFrom);
    static readonly grpc::Marshaller<global::Pelvefen.Iam.VerifyServiceResponse> __Marshaller_pelvefen_iam_VerifyServiceResponse = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::Pelvefen.Iam.VerifyServiceResponse.Parser.ParseFrom);
    static readonly grpc::Marshaller<global::Pelvefen.Iam.VerifyLicenseUsernameRequest> __Marshaller_pelvefen_iam_VerifyLicenseUsernameRequest = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::Pelvefen.Iam.VerifyLicenseUsernameRequest.Parser.ParseFrom);
    static readonly grpc::Marshaller<global::Pelvefen.Iam.VerifyLicenseUsernameResponse> __Marshaller_pelvefen_iam_VerifyLicenseUsernameResponse = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::Pelvefen.Iam.VerifyLicenseUsernameResponse.Parser.ParseFrom);
    static readonly grpc::Marshaller<global::Pelvefen.Iam.VerifyTokenRequest> __Marshaller_pelvefen_iam_VerifyTokenRequest = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::Pelvefen.Iam.VerifyTokenRequest.Parser.ParseFrom);
    static readonly grpc::Marshaller<global::Pelvefen.Iam.VerifyTokenResponse> __Marshaller_pelvefen_iam_VerifyTokenResponse = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::Pelvefen.Iam.VerifyTokenResponse.Parser.ParseFrom);

    /// <summary>
    /// Every method here is unary, meaning one request message and one response message with no
    /// streaming. The string "VerifyLK" is the wire name the server routes on, so it must match the
    /// rpc name in the service definition, not the C# member name.
    /// </summary>
    static readonly grpc::Method<global::Pelvefen.Iam.VerifyLKRequest, global::Pelvefen.Iam.VerifyLKResponse> __Method_VerifyLK = new grpc::Method<global::Pelvefen.Iam.VerifyLKRequest, global::Pelvefen.Iam.VerifyLKResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "VerifyLK",
        __Marshaller_pelvefen_iam_VerifyLKRequest,
        __Marshaller_pelvefen_iam_VerifyLKResponse);

    /// <summary>
    /// As with VerifyLK, this wire name is matched literally by the server. Changing it here alone
    /// makes calls fail as unimplemented on an unchanged server.
    /// </summary>
    static readonly grpc::Method<global::Pelvefen.Iam.VerifyUserRequest, global::Pelvefen.Iam.VerifyUserResponse> __Method_VerifyUser = new grpc::Method<global::Pelvefen.Iam.VerifyUserRequest, global::Pelvefen.Iam.VerifyUserResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "VerifyUser",
        __Marshaller_pelvefen_iam_VerifyUserRequest,
        __Marshaller_pelvefen_iam_VerifyUserResponse);

    /// <summary>
    /// The wire name must stay identical on both sides, because routing is by exact service and
    /// method path.
    /// </summary>
    static readonly grpc::Method<global::Pelvefen.Iam.VerifyProductInstanceRequest, global::Pelvefen.Iam.VerifyProductInstanceResponse> __Method_VerifyProductInstance = new grpc::Method<global::Pelvefen.Iam.VerifyProductInstanceRequest, global::Pelvefen.Iam.VerifyProductInstanceResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "VerifyProductInstance",
        __Marshaller_pelvefen_iam_VerifyProductInstanceRequest,
        __Marshaller_pelvefen_iam_VerifyProductInstanceResponse);

    /// <summary>
    /// The wire name must stay identical on both sides, because routing is by exact service and
    /// method path.
    /// </summary>
    static readonly grpc::Method<global::Pelvefen.Iam.VerifyIdentityClaimsRequest, global::Pelvefen.Iam.VerifyIdentityClaimsResponse> __Method_VerifyIdentityClaims = new grpc::Method<global::Pelvefen.Iam.VerifyIdentityClaimsRequest, global::Pelvefen.Iam.VerifyIdentityClaimsResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "VerifyIdentityClaims",
        __Marshaller_pelvefen_iam_VerifyIdentityClaimsRequest,
        __Marshaller_pelvefen_iam_VerifyIdentityClaimsResponse);

    /// <summary>
    /// The wire name must stay identical on both sides, because routing is by exact service and
    /// method path.
    /// </summary>
    static readonly grpc::Method<global::Pelvefen.Iam.VerifyServiceRequest, global::Pelvefen.Iam.VerifyServiceResponse> __Method_VerifyService = new grpc::Method<global::Pelvefen.Iam.VerifyServiceRequest, global::Pelvefen.Iam.VerifyServiceResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "VerifyService",
        __Marshaller_pelvefen_iam_VerifyServiceRequest,
        __Marshaller_pelvefen_iam_VerifyServiceResponse);

    /// <summary>
    /// The wire name must stay identical on both sides, because routing is by exact service and
    /// method path.
    /// </summary>
    static readonly grpc::Method<global::Pelvefen.Iam.VerifyLicenseUsernameRequest, global::Pelvefen.Iam.VerifyLicenseUsernameResponse> __Method_VerifyLicenseUsername = new grpc::Method<global::Pelvefen.Iam.VerifyLicenseUsernameRequest, global::Pelvefen.Iam.VerifyLicenseUsernameResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "VerifyLicenseUsername",
        __Marshaller_pelvefen_iam_VerifyLicenseUsernameRequest,
        __Marshaller_pelvefen_iam_VerifyLicenseUsernameResponse);

    /// <summary>
    /// The wire name must stay identical on both sides, because routing is by exact service and
    /// method path.
    /// </summary>
    static readonly grpc::Method<global::Pelvefen.Iam.VerifyTokenRequest, global::Pelvefen.Iam.VerifyTokenResponse> __Method_VerifyToken = new grpc::Method<global::Pelvefen.Iam.VerifyTokenRequest, global::Pelvefen.Iam.VerifyTokenResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "VerifyToken",
        __Marshaller_pelvefen_iam_VerifyTokenRequest,
        __Marshaller_pelvefen_iam_VerifyTokenResponse);

    /// <summary>Service descriptor</summary>
    public static global::Google.Protobuf.Reflection.ServiceDescriptor Descriptor
    {
      // Services[0] assumes this service is the first, and only, service declared in the
      // reflection descriptor's file. If another service were declared ahead of it in the same
      // proto file, this index would return the wrong descriptor while the method table below
      // still used this service's names.
      get { return global::Pelvefen.Iam.CredentialsServiceProviderReflection.Descriptor.Services[0]; }
    }

    /// <summary>Base class for server-side implementations of CredentialsServiceProvider</summary>
    public abstract class CredentialsServiceProviderBase
    {
      /// <summary>
      ///An old simple way to verify a license.
      ///LK is "Lisensi Kunci" in Indonesia, meaning "key license".
      /// </summary>
      /// <param name="request">The request received from the client.</param>
      /// <param name="context">The context of the server-side call handler being invoked.</param>
      /// <returns>The response to send back to the client (wrapped by a task).</returns>
      public virtual global::System.Threading.Tasks.Task<global::Pelvefen.Iam.VerifyLKResponse> VerifyLK(global::Pelvefen.Iam.VerifyLKRequest request, grpc::ServerCallContext context)
      {
        // This is the default for any handler the subclass does not override. The client receives
        // StatusCode.Unimplemented with an empty detail string, so a server can implement only
        // some of the methods and still bind all of them.
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      /// <summary>
      /// For now user can be verified with API key or license key.
      /// </summary>
      /// <param name="request">The request received from the client.</param>
      /// <param name="context">The context of the server-side call handler being invoked.</param>
      /// <returns>The response to send back to the client (wrapped by a task).</returns>
      public virtual global::System.Threading.Tasks.Task<global::Pelvefen.Iam.VerifyUserResponse> VerifyUser(global::Pelvefen.Iam.VerifyUserRequest request, grpc::ServerCallContext context)
      {
        // An override that is not supplied reaches the caller as Unimplemented and is never
        // silently answered.
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      /// <summary>
      /// Verify a product instance.
      /// </summary>
      /// <param name="request">The request received from the client.</param>
      /// <param name="context">The context of the server-side call handler being invoked.</param>
      /// <returns>The response to send back to the client (wrapped by a task).</returns>
      public virtual global::System.Threading.Tasks.Task<global::Pelvefen.Iam.VerifyProductInstanceResponse> VerifyProductInstance(global::Pelvefen.Iam.VerifyProductInstanceRequest request, grpc::ServerCallContext context)
      {
        // An override that is not supplied reaches the caller as Unimplemented and is never
        // silently answered.
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      /// <summary>
      /// Verify an Identity Claims for Pelvefen Identity Provider.
      /// </summary>
      /// <param name="request">The request received from the client.</param>
      /// <param name="context">The context of the server-side call handler being invoked.</param>
      /// <returns>The response to send back to the client (wrapped by a task).</returns>
      public virtual global::System.Threading.Tasks.Task<global::Pelvefen.Iam.VerifyIdentityClaimsResponse> VerifyIdentityClaims(global::Pelvefen.Iam.VerifyIdentityClaimsRequest request, grpc::ServerCallContext context)
      {
        // An override that is not supplied reaches the caller as Unimplemented and is never
        // silently answered.
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      /// <summary>
      /// Verify a service request for PELVEFEN Licensing Server to other PELVEFEN service.
      /// </summary>
      /// <param name="request">The request received from the client.</param>
      /// <param name="context">The context of the server-side call handler being invoked.</param>
      /// <returns>The response to send back to the client (wrapped by a task).</returns>
      public virtual global::System.Threading.Tasks.Task<global::Pelvefen.Iam.VerifyServiceResponse> VerifyService(global::Pelvefen.Iam.VerifyServiceRequest request, grpc::ServerCallContext context)
      {
        // An override that is not supplied reaches the caller as Unimplemented and is never
        // silently answered.
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      /// <summary>
      /// Verify a username against logged license.
      /// </summary>
      /// <param name="request">The request received from the client.</param>
      /// <param name="context">The context of the server-side call handler being invoked.</param>
      /// <returns>The response to send back to the client (wrapped by a task).</returns>
      public virtual global::System.Threading.Tasks.Task<global::Pelvefen.Iam.VerifyLicenseUsernameResponse> VerifyLicenseUsername(global::Pelvefen.Iam.VerifyLicenseUsernameRequest request, grpc::ServerCallContext context)
      {
        // An override that is not supplied reaches the caller as Unimplemented and is never
        // silently answered.
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      /// <summary>
      /// Verify signed PELVEFEN identity JWT from request to PELVEFEN Licensing Service.
      /// </summary>
      /// <param name="request">The request received from the client.</param>
      /// <param name="context">The context of the server-side call handler being invoked.</param>
      /// <returns>The response to send back to the client (wrapped by a task).</returns>
      public virtual global::System.Threading.Tasks.Task<global::Pelvefen.Iam.VerifyTokenResponse> VerifyToken(global::Pelvefen.Iam.VerifyTokenRequest request, grpc::ServerCallContext context)
      {
        // An override that is not supplied reaches the caller as Unimplemented and is never
        // silently answered.
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

    }

    /// <summary>Client for CredentialsServiceProvider</summary>
    public class CredentialsServiceProviderClient : grpc::ClientBase<CredentialsServiceProviderClient>
    {
      /// <summary>Creates a new client for CredentialsServiceProvider</summary>
      /// <param name="channel">The channel to use to make remote calls.</param>
      public CredentialsServiceProviderClient(grpc::Channel channel) : base(channel)
      {
      }
      /// <summary>Creates a new client for CredentialsServiceProvider that uses a custom <c>CallInvoker</c>.</summary>
      /// <param name="callInvoker">The callInvoker to use to make remote calls.</param>
      public CredentialsServiceProviderClient(grpc::CallInvoker callInvoker) : base(callInvoker)
      {
      }
      /// <summary>Protected parameterless constructor to allow creation of test doubles.</summary>
      protected CredentialsServiceProviderClient() : base()
      {
      }
      /// <summary>Protected constructor to allow creation of configured clients.</summary>
      /// <param name="configuration">The client configuration.</param>
      protected CredentialsServiceProviderClient(ClientBaseConfiguration configuration) : base(configuration)
      {
      }

      /// <summary>
      ///An old simple way to verify a license.
      ///LK is "Lisensi Kunci" in Indonesia, meaning "key license".
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="headers">The initial metadata to send with the call. This parameter is optional.</param>
      /// <param name="deadline">An optional deadline for the call. The call will be cancelled if deadline is hit.</param>
      /// <param name="cancellationToken">An optional token for canceling the call.</param>
      /// <returns>The response received from the server.</returns>
      public virtual global::Pelvefen.Iam.VerifyLKResponse VerifyLK(global::Pelvefen.Iam.VerifyLKRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        // This convenience overload only packs headers, deadline and token into CallOptions. Null
        // headers, a null deadline and a default token are passed through unchanged, and the
        // CallOptions overload decides the call's behaviour. Overriding that overload in a test
        // double therefore also covers this one.
        return VerifyLK(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      ///An old simple way to verify a license.
      ///LK is "Lisensi Kunci" in Indonesia, meaning "key license".
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="options">The options for the call.</param>
      /// <returns>The response received from the server.</returns>
      public virtual global::Pelvefen.Iam.VerifyLKResponse VerifyLK(global::Pelvefen.Iam.VerifyLKRequest request, grpc::CallOptions options)
      {
        // This call blocks the calling thread until the response arrives or the call fails.
        // Failures, including a passed deadline or cancellation, are thrown as RpcException rather
        // than returned. The null host lets the channel choose its own target.
        return CallInvoker.BlockingUnaryCall(__Method_VerifyLK, null, options, request);
      }
      /// <summary>
      ///An old simple way to verify a license.
      ///LK is "Lisensi Kunci" in Indonesia, meaning "key license".
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="headers">The initial metadata to send with the call. This parameter is optional.</param>
      /// <param name="deadline">An optional deadline for the call. The call will be cancelled if deadline is hit.</param>
      /// <param name="cancellationToken">An optional token for canceling the call.</param>
      /// <returns>The call object.</returns>
      public virtual grpc::AsyncUnaryCall<global::Pelvefen.Iam.VerifyLKResponse> VerifyLKAsync(global::Pelvefen.Iam.VerifyLKRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        // This overload forwards to the CallOptions overload, so options handling stays in one
        // place for the async path too.
        return VerifyLKAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      ///An old simple way to verify a license.
      ///LK is "Lisensi Kunci" in Indonesia, meaning "key license".
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="options">The options for the call.</param>
      /// <returns>The call object.</returns>
      public virtual grpc::AsyncUnaryCall<global::Pelvefen.Iam.VerifyLKResponse> VerifyLKAsync(global::Pelvefen.Iam.VerifyLKRequest request, grpc::CallOptions options)
      {
        // This returns at once with a call object. The response and any RpcException are observed
        // only by awaiting it or reading ResponseAsync, and disposing the call cancels it if it is
        // still running.
        return CallInvoker.AsyncUnaryCall(__Method_VerifyLK, null, options, request);
      }
      /// <summary>
      /// For now user can be verified with API key or license key.
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="headers">The initial metadata to send with the call. This parameter is optional.</param>
      /// <param name="deadline">An optional deadline for the call. The call will be cancelled if deadline is hit.</param>
      /// <param name="cancellationToken">An optional token for canceling the call.</param>
      /// <returns>The response received from the server.</returns>
      public virtual global::Pelvefen.Iam.VerifyUserResponse VerifyUser(global::Pelvefen.Iam.VerifyUserRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        // This overload only packs its arguments into CallOptions and forwards them.
        return VerifyUser(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// For now user can be verified with API key or license key.
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="options">The options for the call.</param>
      /// <returns>The response received from the server.</returns>
      public virtual global::Pelvefen.Iam.VerifyUserResponse VerifyUser(global::Pelvefen.Iam.VerifyUserRequest request, grpc::CallOptions options)
      {
        // This call blocks until the call completes, and failures are thrown as RpcException.
        return CallInvoker.BlockingUnaryCall(__Method_VerifyUser, null, options, request);
      }
      /// <summary>
      /// For now user can be verified with API key or license key.
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="headers">The initial metadata to send with the call. This parameter is optional.</param>
      /// <param name="deadline">An optional deadline for the call. The call will be cancelled if deadline is hit.</param>
      /// <param name="cancellationToken">An optional token for canceling the call.</param>
      /// <returns>The call object.</returns>
      public virtual grpc::AsyncUnaryCall<global::Pelvefen.Iam.VerifyUserResponse> VerifyUserAsync(global::Pelvefen.Iam.VerifyUserRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        // This overload only packs its arguments into CallOptions and forwards them.
        return VerifyUserAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// For now user can be verified with API key or license key.
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="options">The options for the call.</param>
      /// <returns>The call object.</returns>
      public virtual grpc::AsyncUnaryCall<global::Pelvefen.Iam.VerifyUserResponse> VerifyUserAsync(global::Pelvefen.Iam.VerifyUserRequest request, grpc::CallOptions options)
      {
        // This returns without waiting. Errors appear when the returned call is awaited.
        return CallInvoker.AsyncUnaryCall(__Method_VerifyUser, null, options, request);
      }
      /// <summary>
      /// Verify a product instance.
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="headers">The initial metadata to send with the call. This parameter is optional.</param>
      /// <param name="deadline">An optional deadline for the call. The call will be cancelled if deadline is hit.</param>
      /// <param name="cancellationToken">An optional token for canceling the call.</param>
      /// <returns>The response received from the server.</returns>
      public virtual global::Pelvefen.Iam.VerifyProductInstanceResponse VerifyProductInstance(global::Pelvefen.Iam.VerifyProductInstanceRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        // This overload only packs its arguments into CallOptions and forwards them.
        return VerifyProductInstance(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// Verify a product instance.
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="options">The options for the call.</param>
      /// <returns>The response received from the server.</returns>
      public virtual global::Pelvefen.Iam.VerifyProductInstanceResponse VerifyProductInstance(global::Pelvefen.Iam.VerifyProductInstanceRequest request, grpc::CallOptions options)
      {
        // This call blocks until the call completes, and failures are thrown as RpcException.
        return CallInvoker.BlockingUnaryCall(__Method_VerifyProductInstance, null, options, request);
      }
      /// <summary>
      /// Verify a product instance.
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="headers">The initial metadata to send with the call. This parameter is optional.</param>
      /// <param name="deadline">An optional deadline for the call. The call will be cancelled if deadline is hit.</param>
      /// <param name="cancellationToken">An optional token for canceling the call.</param>
      /// <returns>The call object.</returns>
      public virtual grpc::AsyncUnaryCall<global::Pelvefen.Iam.VerifyProductInstanceResponse> VerifyProductInstanceAsync(global::Pelvefen.Iam.VerifyProductInstanceRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        // This overload only packs its arguments into CallOptions and forwards them.
        return VerifyProductInstanceAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// Verify a product instance.
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="options">The options for the call.</param>
      /// <returns>The call object.</returns>
      public virtual grpc::AsyncUnaryCall<global::Pelvefen.Iam.VerifyProductInstanceResponse> VerifyProductInstanceAsync(global::Pelvefen.Iam.VerifyProductInstanceRequest request, grpc::CallOptions options)
      {
        // This returns without waiting. Errors appear when the returned call is awaited.
        return CallInvoker.AsyncUnaryCall(__Method_VerifyProductInstance, null, options, request);
      }
      /// <summary>
      /// Verify an Identity Claims for Pelvefen Identity Provider.
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="headers">The initial metadata to send with the call. This parameter is optional.</param>
      /// <param name="deadline">An optional deadline for the call. The call will be cancelled if deadline is hit.</param>
      /// <param name="cancellationToken">An optional token for canceling the call.</param>
      /// <returns>The response received from the server.</returns>
      public virtual global::Pelvefen.Iam.VerifyIdentityClaimsResponse VerifyIdentityClaims(global::Pelvefen.Iam.VerifyIdentityClaimsRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        // This overload only packs its arguments into CallOptions and forwards them.
        return VerifyIdentityClaims(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// Verify an Identity Claims for Pelvefen Identity Provider.
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="options">The options for the call.</param>
      /// <returns>The response received from the server.</returns>
      public virtual global::Pelvefen.Iam.VerifyIdentityClaimsResponse VerifyIdentityClaims(global::Pelvefen.Iam.VerifyIdentityClaimsRequest request, grpc::CallOptions options)
      {
        // This call blocks until the call completes, and failures are thrown as RpcException.
        return CallInvoker.BlockingUnaryCall(__Method_VerifyIdentityClaims, null, options, request);
      }
      /// <summary>
      /// Verify an Identity Claims for Pelvefen Identity Provider.
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="headers">The initial metadata to send with the call. This parameter is optional.</param>
      /// <param name="deadline">An optional deadline for the call. The call will be cancelled if deadline is hit.</param>
      /// <param name="cancellationToken">An optional token for canceling the call.</param>
      /// <returns>The call object.</returns>
      public virtual grpc::AsyncUnaryCall<global::Pelvefen.Iam.VerifyIdentityClaimsResponse> VerifyIdentityClaimsAsync(global::Pelvefen.Iam.VerifyIdentityClaimsRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        // This overload only packs its arguments into CallOptions and forwards them.
        return VerifyIdentityClaimsAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// Verify an Identity Claims for Pelvefen Identity Provider.
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="options">The options for the call.</param>
      /// <returns>The call object.</returns>
      public virtual grpc::AsyncUnaryCall<global::Pelvefen.Iam.VerifyIdentityClaimsResponse> VerifyIdentityClaimsAsync(global::Pelvefen.Iam.VerifyIdentityClaimsRequest request, grpc::CallOptions options)
      {
        // This returns without waiting. Errors appear when the returned call is awaited.
        return CallInvoker.AsyncUnaryCall(__Method_VerifyIdentityClaims, null, options, request);
      }
      /// <summary>
      /// Verify a service request for PELVEFEN Licensing Server to other PELVEFEN service.
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="headers">The initial metadata to send with the call. This parameter is optional.</param>
      /// <param name="deadline">An optional deadline for the call. The call will be cancelled if deadline is hit.</param>
      /// <param name="cancellationToken">An optional token for canceling the call.</param>
      /// <returns>The response received from the server.</returns>
      public virtual global::Pelvefen.Iam.VerifyServiceResponse VerifyService(global::Pelvefen.Iam.VerifyServiceRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        // This overload only packs its arguments into CallOptions and forwards them.
        return VerifyService(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// Verify a service request for PELVEFEN Licensing Server to other PELVEFEN service.
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="options">The options for the call.</param>
      /// <returns>The response received from the server.</returns>
      public virtual global::Pelvefen.Iam.VerifyServiceResponse VerifyService(global::Pelvefen.Iam.VerifyServiceRequest request, grpc::CallOptions options)
      {
        // This call blocks until the call completes, and failures are thrown as RpcException.
        return CallInvoker.BlockingUnaryCall(__Method_VerifyService, null, options, request);
      }
      /// <summary>
      /// Verify a service request for PELVEFEN Licensing Server to other PELVEFEN service.
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="headers">The initial metadata to send with the call. This parameter is optional.</param>
      /// <param name="deadline">An optional deadline for the call. The call will be cancelled if deadline is hit.</param>
      /// <param name="cancellationToken">An optional token for canceling the call.</param>
      /// <returns>The call object.</returns>
      public virtual grpc::AsyncUnaryCall<global::Pelvefen.Iam.VerifyServiceResponse> VerifyServiceAsync(global::Pelvefen.Iam.VerifyServiceRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        // This overload only packs its arguments into CallOptions and forwards them.
        return VerifyServiceAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// Verify a service request for PELVEFEN Licensing Server to other PELVEFEN service.
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="options">The options for the call.</param>
      /// <returns>The call object.</returns>
      public virtual grpc::AsyncUnaryCall<global::Pelvefen.Iam.VerifyServiceResponse> VerifyServiceAsync(global::Pelvefen.Iam.VerifyServiceRequest request, grpc::CallOptions options)
      {
        // This returns without waiting. Errors appear when the returned call is awaited.
        return CallInvoker.AsyncUnaryCall(__Method_VerifyService, null, options, request);
      }
      /// <summary>
      /// Verify a username against logged license.
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="headers">The initial metadata to send with the call. This parameter is optional.</param>
      /// <param name="deadline">An optional deadline for the call. The call will be cancelled if deadline is hit.</param>
      /// <param name="cancellationToken">An optional token for canceling the call.</param>
      /// <returns>The response received from the server.</returns>
      public virtual global::Pelvefen.Iam.VerifyLicenseUsernameResponse VerifyLicenseUsername(global::Pelvefen.Iam.VerifyLicenseUsernameRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        // This overload only packs its arguments into CallOptions and forwards them.
        return VerifyLicenseUsername(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// Verify a username against logged license.
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="options">The options for the call.</param>
      /// <returns>The response received from the server.</returns>
      public virtual global::Pelvefen.Iam.VerifyLicenseUsernameResponse VerifyLicenseUsername(global::Pelvefen.Iam.VerifyLicenseUsernameRequest request, grpc::CallOptions options)
      {
        // This call blocks until the call completes, and failures are thrown as RpcException.
        return CallInvoker.BlockingUnaryCall(__Method_VerifyLicenseUsername, null, options, request);
      }
      /// <summary>
      /// Verify a username against logged license.
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="headers">The initial metadata to send with the call. This parameter is optional.</param>
      /// <param name="deadline">An optional deadline for the call. The call will be cancelled if deadline is hit.</param>
      /// <param name="cancellationToken">An optional token for canceling the call.</param>
      /// <returns>The call object.</returns>
      public virtual grpc::AsyncUnaryCall<global::Pelvefen.Iam.VerifyLicenseUsernameResponse> VerifyLicenseUsernameAsync(global::Pelvefen.Iam.VerifyLicenseUsernameRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        // This overload only packs its arguments into CallOptions and forwards them.
        return VerifyLicenseUsernameAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// Verify a username against logged license.
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="options">The options for the call.</param>
      /// <returns>The call object.</returns>
      public virtual grpc::AsyncUnaryCall<global::Pelvefen.Iam.VerifyLicenseUsernameResponse> VerifyLicenseUsernameAsync(global::Pelvefen.Iam.VerifyLicenseUsernameRequest request, grpc::CallOptions options)
      {
        // This returns without waiting. Errors appear when the returned call is awaited.
        return CallInvoker.AsyncUnaryCall(__Method_VerifyLicenseUsername, null, options, request);
      }
      /// <summary>
      /// Verify signed PELVEFEN identity JWT from request to PELVEFEN Licensing Service.
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="headers">The initial metadata to send with the call. This parameter is optional.</param>
      /// <param name="deadline">An optional deadline for the call. The call will be cancelled if deadline is hit.</param>
      /// <param name="cancellationToken">An optional token for canceling the call.</param>
      /// <returns>The response received from the server.</returns>
      public virtual global::Pelvefen.Iam.VerifyTokenResponse VerifyToken(global::Pelvefen.Iam.VerifyTokenRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        // This overload only packs its arguments into CallOptions and forwards them.
        return VerifyToken(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// Verify signed PELVEFEN identity JWT from request to PELVEFEN Licensing Service.
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="options">The options for the call.</param>
      /// <returns>The response received from the server.</returns>
      public virtual global::Pelvefen.Iam.VerifyTokenResponse VerifyToken(global::Pelvefen.Iam.VerifyTokenRequest request, grpc::CallOptions options)
      {
        // This call blocks until the call completes, and failures are thrown as RpcException.
        return CallInvoker.BlockingUnaryCall(__Method_VerifyToken, null, options, request);
      }
      /// <summary>
      /// Verify signed PELVEFEN identity JWT from request to PELVEFEN Licensing Service.
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="headers">The initial metadata to send with the call. This parameter is optional.</param>
      /// <param name="deadline">An optional deadline for the call. The call will be cancelled if deadline is hit.</param>
      /// <param name="cancellationToken">An optional token for canceling the call.</param>
      /// <returns>The call object.</returns>
      public virtual grpc::AsyncUnaryCall<global::Pelvefen.Iam.VerifyTokenResponse> VerifyTokenAsync(global::Pelvefen.Iam.VerifyTokenRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        // This overload only packs its arguments into CallOptions and forwards them.
        return VerifyTokenAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// Verify signed PELVEFEN identity JWT from request to PELVEFEN Licensing Service.
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="options">The options for the call.</param>
      /// <returns>The call object.</returns>
      public virtual grpc::AsyncUnaryCall<global::Pelvefen.Iam.VerifyTokenResponse> VerifyTokenAsync(global::Pelvefen.Iam.VerifyTokenRequest request, grpc::CallOptions options)
      {
        // This returns without waiting. Errors appear when the returned call is awaited.
        return CallInvoker.AsyncUnaryCall(__Method_VerifyToken, null, options, request);
      }
      /// <summary>Creates a new instance of client from given <c>ClientBaseConfiguration</c>.</summary>
      protected override CredentialsServiceProviderClient NewInstance(ClientBaseConfiguration configuration)
      {
        // ClientBase calls this to build derived clients, for example when adding an interceptor
        // or a host. A subclass that adds its own state must override it, or the derived client
        // comes back as this base type without that state.
        return new CredentialsServiceProviderClient(configuration);
      }
    }

    /// <summary>Creates service definition that can be registered with a server</summary>
    /// <param name="serviceImpl">An object implementing the server-side handling logic.</param>
    public static grpc::ServerServiceDefinition BindService(CredentialsServiceProviderBase serviceImpl)
    {
      // Every method descriptor is registered against the matching virtual handler, so any method
      // the implementation does not override answers Unimplemented instead of being missing. A
      // method added to the service must also be added to this builder, or the server will not
      // route it. Passing a null serviceImpl fails here, when the method groups are created, not
      // later when a call arrives.
      return grpc::ServerServiceDefinition.CreateBuilder()
          .AddMethod(__Method_VerifyLK, serviceImpl.VerifyLK)
          .AddMethod(__Method_VerifyUser, serviceImpl.VerifyUser)
          .AddMethod(__Method_VerifyProductInstance, serviceImpl.VerifyProductInstance)
          .AddMethod(__Method_VerifyIdentityClaims, serviceImpl.VerifyIdentityClaims)
          .AddMethod(__Method_VerifyService, serviceImpl.VerifyService)
          .AddMethod(__Method_VerifyLicenseUsername, serviceImpl.VerifyLicenseUsername)
          .AddMethod(__Method_VerifyToken, serviceImpl.VerifyToken).Build();
    }

  }
}
#endregion
