/*
 * Declares the client and server bindings for the Customer gRPC service and its two unary calls,
 * GetEnrollmentUrl and SetConfiguration. Static marshallers turn each request and response message
 * into bytes and back. Two Method objects join those marshallers with the service name and method
 * name, and both client and server use those same objects. CustomerClient sends calls through its
 * CallInvoker, either blocking or asynchronously. BindService maps each Method to the matching
 * virtual handler on a CustomerBase subclass, and any handler that is not overridden answers with
 * Unimplemented.
 */
#pragma warning disable 0414, 1591
#region Designer generated code

using grpc = global::Grpc.Core;

namespace Pelvefen.Mdm.V1 {
  public static partial class Customer
  {
    /// <summary>
    /// Fully qualified service name that goes into each method path, e.g.
    /// "/pelvefen.mdm.v1.Customer/GetEnrollmentUrl"; it has to match the server's registration exactly
    /// or calls fail as unimplemented.
    /// </summary>
    static readonly string __ServiceName = "pelvefen.mdm.v1.Customer";

    /// <summary>
    /// Each marshaller serializes with ToByteArray and deserializes with the message type's shared
    /// Parser; ParseFrom throws when the bytes are not a valid message of that type.
    /// </summary>
    static readonly grpc::Marshaller<global::Pelvefen.Mdm.V1.GetEnrollmentUrlRequest> __Marshaller_pelvefen_mdm_v1_GetEnrollmentUrlRequest = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::Pelvefen.Mdm.V1.GetEnrollmentUrlRequest.Parser.ParseFrom);
    static readonly grpc::Marshaller<global::Pelvefen.Mdm.V1.GetEnrollmentUrlResponse> __Marshaller_pelvefen_mdm_v1_GetEnrollmentUrlResponse = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::Pelvefen.Mdm.V1.GetEnrollmentUrlResponse.Parser.ParseFrom);
    static readonly grpc::Marshaller<global::Pelvefen.Mdm.V1.SetConfigurationRequest> __Marshaller_pelvefen_mdm_v1_SetConfigurationRequest = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::Pelvefen.Mdm.V1.SetConfigurationRequest.Parser.ParseFrom);
    static readonly grpc::Marshaller<global::Pelvefen.Mdm.V1.SetConfigurationResponse> __Marshaller_pelvefen_mdm_v1_SetConfigurationResponse = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::Pelvefen.Mdm.V1.SetConfigurationResponse.Parser.ParseFrom);

    /// <summary>
    /// Unary means exactly one request message and one response message per call. Because client
    /// and server share this object, the method name and marshallers match on both ends.
    /// </summary>
    static readonly grpc::Method<global::Pelvefen.Mdm.V1.GetEnrollmentUrlRequest, global::Pelvefen.Mdm.V1.GetEnrollmentUrlResponse> __Method_GetEnrollmentUrl = new grpc::Method<global::Pelvefen.Mdm.V1.GetEnrollmentUrlRequest, global::Pelvefen.Mdm.V1.GetEnrollmentUrlResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetEnrollmentUrl",
        __Marshaller_pelvefen_mdm_v1_GetEnrollmentUrlRequest,
        __Marshaller_pelvefen_mdm_v1_GetEnrollmentUrlResponse);

    /// <summary>
    /// Same shape as GetEnrollmentUrl, with a path ending in /SetConfiguration.
    /// </summary>
    static readonly grpc::Method<global::Pelvefen.Mdm.V1.SetConfigurationRequest, global::Pelvefen.Mdm.V1.SetConfigurationResponse> __Method_SetConfiguration = new grpc::Method<global::Pelvefen.Mdm.V1.SetConfigurationRequest, global::Pelvefen.Mdm.V1.SetConfigurationResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "SetConfiguration",
        __Marshaller_pelvefen_mdm_v1_SetConfigurationRequest,
        __Marshaller_pelvefen_mdm_v1_SetConfigurationResponse);

    /// <summary>Service descriptor</summary>
    public static global::Google.Protobuf.Reflection.ServiceDescriptor Descriptor
    {
      // Index 1 selects the second service declared in the devices schema file, so the order of
      // services there decides which descriptor this returns.
      get { return global::Pelvefen.Mdm.V1.DevicesReflection.Descriptor.Services[1]; }
    }

    /// <summary>Base class for server-side implementations of Customer</summary>
    public abstract partial class CustomerBase
    {
      public virtual global::System.Threading.Tasks.Task<global::Pelvefen.Mdm.V1.GetEnrollmentUrlResponse> GetEnrollmentUrl(global::Pelvefen.Mdm.V1.GetEnrollmentUrlRequest request, grpc::ServerCallContext context)
      {
        // A server that does not override this method answers with status Unimplemented and an
        // empty message instead of a response.
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      public virtual global::System.Threading.Tasks.Task<global::Pelvefen.Mdm.V1.SetConfigurationResponse> SetConfiguration(global::Pelvefen.Mdm.V1.SetConfigurationRequest request, grpc::ServerCallContext context)
      {
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

    }

    /// <summary>Client for Customer</summary>
    public partial class CustomerClient : grpc::ClientBase<CustomerClient>
    {
      /// <summary>Creates a new client for Customer</summary>
      /// <param name="channel">The channel to use to make remote calls.</param>
      public CustomerClient(grpc::Channel channel) : base(channel)
      {
      }
      /// <summary>Creates a new client for Customer that uses a custom <c>CallInvoker</c>.</summary>
      /// <param name="callInvoker">The callInvoker to use to make remote calls.</param>
      public CustomerClient(grpc::CallInvoker callInvoker) : base(callInvoker)
      {
      }
      /// <summary>Protected parameterless constructor to allow creation of test doubles.</summary>
      protected CustomerClient() : base()
      {
      }
      /// <summary>Protected constructor to allow creation of configured clients.</summary>
      /// <param name="configuration">The client configuration.</param>
      protected CustomerClient(ClientBaseConfiguration configuration) : base(configuration)
      {
      }

      public virtual global::Pelvefen.Mdm.V1.GetEnrollmentUrlResponse GetEnrollmentUrl(global::Pelvefen.Mdm.V1.GetEnrollmentUrlRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        // Folds the optional headers, deadline and cancellation token into one CallOptions and
        // forwards it to the overload below; a null deadline means the call has no deadline.
        return GetEnrollmentUrl(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      public virtual global::Pelvefen.Mdm.V1.GetEnrollmentUrlResponse GetEnrollmentUrl(global::Pelvefen.Mdm.V1.GetEnrollmentUrlRequest request, grpc::CallOptions options)
      {
        // Blocks the calling thread until the response arrives, and a non-OK status surfaces as an
        // RpcException. The null argument is the host, so the call goes to the channel's own
        // target.
        return CallInvoker.BlockingUnaryCall(__Method_GetEnrollmentUrl, null, options, request);
      }
      public virtual grpc::AsyncUnaryCall<global::Pelvefen.Mdm.V1.GetEnrollmentUrlResponse> GetEnrollmentUrlAsync(global::Pelvefen.Mdm.V1.GetEnrollmentUrlRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return GetEnrollmentUrlAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      public virtual grpc::AsyncUnaryCall<global::Pelvefen.Mdm.V1.GetEnrollmentUrlResponse> GetEnrollmentUrlAsync(global::Pelvefen.Mdm.V1.GetEnrollmentUrlRequest request, grpc::CallOptions options)
      {
        // Returns at once; awaiting the AsyncUnaryCall yields the response or throws RpcException
        // on a non-OK status, and the call also gives access to response headers and trailers.
        return CallInvoker.AsyncUnaryCall(__Method_GetEnrollmentUrl, null, options, request);
      }
      public virtual global::Pelvefen.Mdm.V1.SetConfigurationResponse SetConfiguration(global::Pelvefen.Mdm.V1.SetConfigurationRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return SetConfiguration(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      public virtual global::Pelvefen.Mdm.V1.SetConfigurationResponse SetConfiguration(global::Pelvefen.Mdm.V1.SetConfigurationRequest request, grpc::CallOptions options)
      {
        // Blocking form of SetConfiguration, with the same error behaviour as GetEnrollmentUrl.
        return CallInvoker.BlockingUnaryCall(__Method_SetConfiguration, null, options, request);
      }
      public virtual grpc::AsyncUnaryCall<global::Pelvefen.Mdm.V1.SetConfigurationResponse> SetConfigurationAsync(global::Pelvefen.Mdm.V1.SetConfigurationRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return SetConfigurationAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      public virtual grpc::AsyncUnaryCall<global::Pelvefen.Mdm.V1.SetConfigurationResponse> SetConfigurationAsync(global::Pelvefen.Mdm.V1.SetConfigurationRequest request, grpc::CallOptions options)
      {
        // Asynchronous form of SetConfiguration, with no host override.
        return CallInvoker.AsyncUnaryCall(__Method_SetConfiguration, null, options, request);
      }
      protected override CustomerClient NewInstance(ClientBaseConfiguration configuration)
      {
        // ClientBase calls this when it derives a differently configured client, such as through
        // WithHost, so the new client keeps this type.
        return new CustomerClient(configuration);
      }
    }

    /// <summary>Creates service definition that can be registered with a server</summary>
    /// <param name="serviceImpl">An object implementing the server-side handling logic.</param>
    public static grpc::ServerServiceDefinition BindService(CustomerBase serviceImpl)
    {
      // Pairs each Method with the implementation's handler as a delegate. Virtual dispatch calls
      // an override when one exists and the Unimplemented default otherwise. Build returns the
      // finished definition, ready to register with a server.
      return grpc::ServerServiceDefinition.CreateBuilder()
          .AddMethod(__Method_GetEnrollmentUrl, serviceImpl.GetEnrollmentUrl)
          .AddMethod(__Method_SetConfiguration, serviceImpl.SetConfiguration).Build();
    }

  }
}
#endregion
