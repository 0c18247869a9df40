#pragma warning disable 0414, 1591
#region Designer generated code

using grpc = global::Grpc.Core;

namespace Pelvefen.Iam {
  public static partial class IdentityVerifier
  {
    /// <summary>
    /// Client and server build each call's route from this name and the method name, as
    /// "/pelvefen.iam.IdentityVerifier/Verify", so both ends must use the same string or calls will
    /// not match.
    /// </summary>
    static readonly string __ServiceName = "pelvefen.iam.IdentityVerifier";

    /// <summary>
    /// Every marshaller writes a message with ToByteArray and reads it back with that type's
    /// Parser.ParseFrom. Malformed bytes make ParseFrom throw, and gRPC reports that as a failed
    /// call instead of handing back a partial message.
    /// </summary>
    static readonly grpc::Marshaller<global::Pelvefen.Iam.VerifyRequest> __Marshaller_pelvefen_iam_VerifyRequest = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::Pelvefen.Iam.VerifyRequest.Parser.ParseFrom);
    static readonly grpc::Marshaller<global::Pelvefen.Iam.VerifyResponse> __Marshaller_pelvefen_iam_VerifyResponse = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::Pelvefen.Iam.VerifyResponse.Parser.ParseFrom);
    static readonly grpc::Marshaller<global::Pelvefen.Iam.IssueNewRequest> __Marshaller_pelvefen_iam_IssueNewRequest = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::Pelvefen.Iam.IssueNewRequest.Parser.ParseFrom);
    static readonly grpc::Marshaller<global::Pelvefen.Iam.IssueNewResponse> __Marshaller_pelvefen_iam_IssueNewResponse = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::Pelvefen.Iam.IssueNewResponse.Parser.ParseFrom);
    static readonly grpc::Marshaller<global::Pelvefen.Iam.GetKeysRequest> __Marshaller_pelvefen_iam_GetKeysRequest = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::Pelvefen.Iam.GetKeysRequest.Parser.ParseFrom);
    static readonly grpc::Marshaller<global::Pelvefen.Iam.GetKeysResponse> __Marshaller_pelvefen_iam_GetKeysResponse = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::Pelvefen.Iam.GetKeysResponse.Parser.ParseFrom);

    /// <summary>
    /// Static field initializers run in the order they are written. The marshaller fields above are
    /// therefore already set when this descriptor reads them; placing these Method fields first
    /// would capture null marshallers.
    /// </summary>
    static readonly grpc::Method<global::Pelvefen.Iam.VerifyRequest, global::Pelvefen.Iam.VerifyResponse> __Method_Verify = new grpc::Method<global::Pelvefen.Iam.VerifyRequest, global::Pelvefen.Iam.VerifyResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "Verify",
        __Marshaller_pelvefen_iam_VerifyRequest,
        __Marshaller_pelvefen_iam_VerifyResponse);

    /// <summary>
    /// Works like Verify, routed as "IssueNew" with its own request and response marshallers.
    /// </summary>
    static readonly grpc::Method<global::Pelvefen.Iam.IssueNewRequest, global::Pelvefen.Iam.IssueNewResponse> __Method_IssueNew = new grpc::Method<global::Pelvefen.Iam.IssueNewRequest, global::Pelvefen.Iam.IssueNewResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "IssueNew",
        __Marshaller_pelvefen_iam_IssueNewRequest,
        __Marshaller_pelvefen_iam_IssueNewResponse);

    /// <summary>
    /// Works like Verify, routed as "GetKeys" with its own request and response marshallers.
    /// </summary>
    static readonly grpc::Method<global::Pelvefen.Iam.GetKeysRequest, global::Pelvefen.Iam.GetKeysResponse> __Method_GetKeys = new grpc::Method<global::Pelvefen.Iam.GetKeysRequest, global::Pelvefen.Iam.GetKeysResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetKeys",
        __Marshaller_pelvefen_iam_GetKeysRequest,
        __Marshaller_pelvefen_iam_GetKeysResponse);

    /// <summary>Service descriptor</summary>
    public static global::Google.Protobuf.Reflection.ServiceDescriptor Descriptor
    {
      // Index 0 picks the first service declared in the reflected descriptor file. If another
      // service were declared ahead of this one, the index would return the wrong descriptor.
      get { return global::Pelvefen.Iam.IdentityVerifierReflection.Descriptor.Services[0]; }
    }

    /// <summary>Base class for server-side implementations of IdentityVerifier</summary>
    public abstract partial class IdentityVerifierBase
    {
      /// <summary>
      /// By default every call fails with StatusCode.Unimplemented and an empty detail string. A
      /// subclass therefore only overrides the calls it actually serves, and clients of the others
      /// receive that status.
      /// </summary>
      public virtual global::System.Threading.Tasks.Task<global::Pelvefen.Iam.VerifyResponse> Verify(global::Pelvefen.Iam.VerifyRequest request, grpc::ServerCallContext context)
      {
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      /// <summary>
      /// Like Verify, fails with Unimplemented until a subclass overrides it.
      /// </summary>
      public virtual global::System.Threading.Tasks.Task<global::Pelvefen.Iam.IssueNewResponse> IssueNew(global::Pelvefen.Iam.IssueNewRequest request, grpc::ServerCallContext context)
      {
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      /// <summary>
      /// Like Verify, fails with Unimplemented until a subclass overrides it.
      /// </summary>
      public virtual global::System.Threading.Tasks.Task<global::Pelvefen.Iam.GetKeysResponse> GetKeys(global::Pelvefen.Iam.GetKeysRequest request, grpc::ServerCallContext context)
      {
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

    }

    /// <summary>Client for IdentityVerifier</summary>
    public partial class IdentityVerifierClient : grpc::ClientBase<IdentityVerifierClient>
    {
      /// <summary>Creates a new client for IdentityVerifier</summary>
      /// <param name="channel">The channel to use to make remote calls.</param>
      public IdentityVerifierClient(grpc::Channel channel) : base(channel)
      {
      }
      /// <summary>Creates a new client for IdentityVerifier that uses a custom <c>CallInvoker</c>.</summary>
      /// <param name="callInvoker">The callInvoker to use to make remote calls.</param>
      public IdentityVerifierClient(grpc::CallInvoker callInvoker) : base(callInvoker)
      {
      }
      /// <summary>Protected parameterless constructor to allow creation of test doubles.</summary>
      protected IdentityVerifierClient() : base()
      {
      }
      /// <summary>Protected constructor to allow creation of configured clients.</summary>
      /// <param name="configuration">The client configuration.</param>
      protected IdentityVerifierClient(ClientBaseConfiguration configuration) : base(configuration)
      {
      }

      /// <summary>
      /// Convenience overload that bundles headers, the deadline and the cancellation token into
      /// CallOptions. A null deadline leaves the call without a time limit.
      /// </summary>
      public virtual global::Pelvefen.Iam.VerifyResponse Verify(global::Pelvefen.Iam.VerifyRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return Verify(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      public virtual global::Pelvefen.Iam.VerifyResponse Verify(global::Pelvefen.Iam.VerifyRequest request, grpc::CallOptions options)
      {
        // Blocks the calling thread until the response arrives or the call fails, and a failure
        // surfaces as an RpcException. The null host argument leaves the target to the channel or
        // invoker.
        return CallInvoker.BlockingUnaryCall(__Method_Verify, null, options, request);
      }
      /// <summary>
      /// Bundles the loose arguments into CallOptions in the same way as the blocking Verify
      /// overload.
      /// </summary>
      public virtual grpc::AsyncUnaryCall<global::Pelvefen.Iam.VerifyResponse> VerifyAsync(global::Pelvefen.Iam.VerifyRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return VerifyAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// Returns at once with a handle to the pending call. Awaiting its ResponseAsync yields the
      /// response or throws RpcException, and the handle also exposes response headers and the
      /// final status.
      /// </summary>
      public virtual grpc::AsyncUnaryCall<global::Pelvefen.Iam.VerifyResponse> VerifyAsync(global::Pelvefen.Iam.VerifyRequest request, grpc::CallOptions options)
      {
        return CallInvoker.AsyncUnaryCall(__Method_Verify, null, options, request);
      }
      /// <summary>
      /// Bundles the loose arguments into CallOptions, mirroring the Verify overload.
      /// </summary>
      public virtual global::Pelvefen.Iam.IssueNewResponse IssueNew(global::Pelvefen.Iam.IssueNewRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return IssueNew(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      public virtual global::Pelvefen.Iam.IssueNewResponse IssueNew(global::Pelvefen.Iam.IssueNewRequest request, grpc::CallOptions options)
      {
        // Blocking call over the IssueNew descriptor, so a failure throws RpcException here.
        return CallInvoker.BlockingUnaryCall(__Method_IssueNew, null, options, request);
      }
      /// <summary>
      /// Bundles the loose arguments into CallOptions, mirroring the VerifyAsync overload.
      /// </summary>
      public virtual grpc::AsyncUnaryCall<global::Pelvefen.Iam.IssueNewResponse> IssueNewAsync(global::Pelvefen.Iam.IssueNewRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return IssueNewAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      public virtual grpc::AsyncUnaryCall<global::Pelvefen.Iam.IssueNewResponse> IssueNewAsync(global::Pelvefen.Iam.IssueNewRequest request, grpc::CallOptions options)
      {
        // Non-blocking call over the IssueNew descriptor.
        return CallInvoker.AsyncUnaryCall(__Method_IssueNew, null, options, request);
      }
      /// <summary>
      /// Bundles the loose arguments into CallOptions, mirroring the Verify overload.
      /// </summary>
      public virtual global::Pelvefen.Iam.GetKeysResponse GetKeys(global::Pelvefen.Iam.GetKeysRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return GetKeys(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      public virtual global::Pelvefen.Iam.GetKeysResponse GetKeys(global::Pelvefen.Iam.GetKeysRequest request, grpc::CallOptions options)
      {
        // Blocking call over the GetKeys descriptor, so a failure throws RpcException here.
        return CallInvoker.BlockingUnaryCall(__Method_GetKeys, null, options, request);
      }
      /// <summary>
      /// Bundles the loose arguments into CallOptions, mirroring the VerifyAsync overload.
      /// </summary>
      public virtual grpc::AsyncUnaryCall<global::Pelvefen.Iam.GetKeysResponse> GetKeysAsync(global::Pelvefen.Iam.GetKeysRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return GetKeysAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      public virtual grpc::AsyncUnaryCall<global::Pelvefen.Iam.GetKeysResponse> GetKeysAsync(global::Pelvefen.Iam.GetKeysRequest request, grpc::CallOptions options)
      {
        // Non-blocking call over the GetKeys descriptor.
        return CallInvoker.AsyncUnaryCall(__Method_GetKeys, null, options, request);
      }
      /// <summary>Creates a new instance of client from given <c>ClientBaseConfiguration</c>.</summary>
      protected override IdentityVerifierClient NewInstance(ClientBaseConfiguration configuration)
      {
        // ClientBase calls this when it derives a reconfigured client, as WithHost does. Returning
        // this concrete type keeps derived clients typed as IdentityVerifierClient.
        return new IdentityVerifierClient(configuration);
      }
    }

    /// <summary>Creates service definition that can be registered with a server</summary>
    /// <param name="serviceImpl">An object implementing the server-side handling logic.</param>
    public static grpc::ServerServiceDefinition BindService(IdentityVerifierBase serviceImpl)
    {
      // Binds each descriptor to the matching instance method of serviceImpl, so the server routes
      // a call to whatever override the subclass supplies. This overload has no null handling; the
      // binder overload below is the one that accepts a null implementation.
      return grpc::ServerServiceDefinition.CreateBuilder()
          .AddMethod(__Method_Verify, serviceImpl.Verify)
          .AddMethod(__Method_IssueNew, serviceImpl.IssueNew)
          .AddMethod(__Method_GetKeys, serviceImpl.GetKeys).Build();
    }

    /// <summary>Register service method with a service binder with or without implementation. Useful when customizing the  service binding logic.
    /// Note: this method is part of an experimental API that can change or be removed without any prior notice.</summary>
    /// <param name="serviceBinder">Service methods will be bound by calling <c>AddMethod</c> on this object.</param>
    /// <param name="serviceImpl">An object implementing the server-side handling logic.</param>
    public static void BindService(grpc::ServiceBinderBase serviceBinder, IdentityVerifierBase serviceImpl)
    {
      // Building the UnaryServerMethod delegate explicitly gives the binder a typed handler. When
      // serviceImpl is null, a null handler is passed instead, so only the descriptor is
      // registered, which suits binders that list methods without serving them.
      serviceBinder.AddMethod(__Method_Verify, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::Pelvefen.Iam.VerifyRequest, global::Pelvefen.Iam.VerifyResponse>(serviceImpl.Verify));
      serviceBinder.AddMethod(__Method_IssueNew, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::Pelvefen.Iam.IssueNewRequest, global::Pelvefen.Iam.IssueNewResponse>(serviceImpl.IssueNew));
      serviceBinder.AddMethod(__Method_GetKeys, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::Pelvefen.Iam.GetKeysRequest, global::Pelvefen.Iam.GetKeysResponse>(serviceImpl.GetKeys));
    }

  }
}
#endregion
