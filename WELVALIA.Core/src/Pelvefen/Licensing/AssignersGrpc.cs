/*
 * Connects three unary remote calls, GetLicenses, Create and Reassign, to their protobuf request
 * and response messages on both the server and the client side. The static marshallers turn each
 * message into bytes with ToByteArray and read it back with that type's static Parser. The static
 * Method objects pair each request and response marshaller with the service name and a call name.
 * A server subclasses AssignersBase and registers it through BindService, while AssignersClient
 * sends each call through the CallInvoker it inherits from ClientBase. Both sides reference the
 * same Method objects, so the call paths and the wire formats always agree.
 */
#pragma warning disable 0414, 1591
#region Designer generated code

using grpc = global::Grpc.Core;

namespace Pelvefen.Licensing {
  public static partial class Assigners
  {
    /// <summary>
    /// gRPC joins this service name with each call name to form the request path, in the form
    /// "/service/method". A server and a client must use the same string, because a server answers
    /// a path it does not know with StatusCode.Unimplemented.
    /// </summary>
    static readonly string __ServiceName = "pelvefen.licensing.Assigners";

    /// <summary>
    /// Each marshaller is a pair of delegates. The serializer writes the whole message with
    /// ToByteArray, and the deserializer hands the received bytes to the message type's shared
    /// MessageParser, which builds a new instance and fills it through MergeFrom.
    /// </summary>
    static readonly grpc::Marshaller<global::Pelvefen.Licensing.GetAssignerLicensesRequest> __Marshaller_pelvefen_licensing_GetAssignerLicensesRequest = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::Pelvefen.Licensing.GetAssignerLicensesRequest.Parser.ParseFrom);
    static readonly grpc::Marshaller<global::Pelvefen.Licensing.GetAssignerLicensesResponse> __Marshaller_pelvefen_licensing_GetAssignerLicensesResponse = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::Pelvefen.Licensing.GetAssignerLicensesResponse.Parser.ParseFrom);
    static readonly grpc::Marshaller<global::Pelvefen.Licensing.CreateAssignerRequest> __Marshaller_pelvefen_licensing_CreateAssignerRequest = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::Pelvefen.Licensing.CreateAssignerRequest.Parser.ParseFrom);
    static readonly grpc::Marshaller<global::Pelvefen.Licensing.CreateAssignerResponse> __Marshaller_pelvefen_licensing_CreateAssignerResponse = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::Pelvefen.Licensing.CreateAssignerResponse.Parser.ParseFrom);
    static readonly grpc::Marshaller<global::Pelvefen.Licensing.ReassignRequest> __Marshaller_pelvefen_licensing_ReassignRequest = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::Pelvefen.Licensing.ReassignRequest.Parser.ParseFrom);
    static readonly grpc::Marshaller<global::Pelvefen.Licensing.ReassignResponse> __Marshaller_pelvefen_licensing_ReassignResponse = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::Pelvefen.Licensing.ReassignResponse.Parser.ParseFrom);

    /// <summary>
    /// Unary means exactly one request message and one response message for each call. BindService
    /// registers the server handler under this object, and the client methods pass the same object
    /// to the CallInvoker.
    /// </summary>
    static readonly grpc::Method<global::Pelvefen.Licensing.GetAssignerLicensesRequest, global::Pelvefen.Licensing.GetAssignerLicensesResponse> __Method_GetLicenses = new grpc::Method<global::Pelvefen.Licensing.GetAssignerLicensesRequest, global::Pelvefen.Licensing.GetAssignerLicensesResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetLicenses",
        __Marshaller_pelvefen_licensing_GetAssignerLicensesRequest,
        __Marshaller_pelvefen_licensing_GetAssignerLicensesResponse);

    static readonly grpc::Method<global::Pelvefen.Licensing.CreateAssignerRequest, global::Pelvefen.Licensing.CreateAssignerResponse> __Method_Create = new grpc::Method<global::Pelvefen.Licensing.CreateAssignerRequest, global::Pelvefen.Licensing.CreateAssignerResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "Create",
        __Marshaller_pelvefen_licensing_CreateAssignerRequest,
        __Marshaller_pelvefen_licensing_CreateAssignerResponse);

    static readonly grpc::Method<global::Pelvefen.Licensing.ReassignRequest, global::Pelvefen.Licensing.ReassignResponse> __Method_Reassign = new grpc::Method<global::Pelvefen.Licensing.ReassignRequest, global::Pelvefen.Licensing.ReassignResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "Reassign",
        __Marshaller_pelvefen_licensing_ReassignRequest,
        __Marshaller_pelvefen_licensing_ReassignResponse);

    /// <summary>Service descriptor</summary>
    public static global::Google.Protobuf.Reflection.ServiceDescriptor Descriptor
    {
      // Takes the first service declared in the schema file that AssignersReflection describes.
      // The index depends on where this service sits in that file's list of services.
      get { return global::Pelvefen.Licensing.AssignersReflection.Descriptor.Services[0]; }
    }

    /// <summary>Base class for server-side implementations of Assigners</summary>
    public abstract partial class AssignersBase
    {
      /// <summary>
      /// Until a subclass overrides this method, the server answers the call with an RpcException
      /// carrying StatusCode.Unimplemented and an empty detail string. The client then sees a
      /// status error rather than a response.
      /// </summary>
      public virtual global::System.Threading.Tasks.Task<global::Pelvefen.Licensing.GetAssignerLicensesResponse> GetLicenses(global::Pelvefen.Licensing.GetAssignerLicensesRequest request, grpc::ServerCallContext context)
      {
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      /// <summary>
      /// Create and Reassign use the same default, so each call can be overridden on its own.
      /// </summary>
      public virtual global::System.Threading.Tasks.Task<global::Pelvefen.Licensing.CreateAssignerResponse> Create(global::Pelvefen.Licensing.CreateAssignerRequest request, grpc::ServerCallContext context)
      {
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      public virtual global::System.Threading.Tasks.Task<global::Pelvefen.Licensing.ReassignResponse> Reassign(global::Pelvefen.Licensing.ReassignRequest request, grpc::ServerCallContext context)
      {
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

    }

    /// <summary>Client for Assigners</summary>
    public partial class AssignersClient : grpc::ClientBase<AssignersClient>
    {
      /// <summary>Creates a new client for Assigners</summary>
      /// <param name="channel">The channel to use to make remote calls.</param>
      public AssignersClient(grpc::Channel channel) : base(channel)
      {
      }
      /// <summary>Creates a new client for Assigners that uses a custom <c>CallInvoker</c>.</summary>
      /// <param name="callInvoker">The callInvoker to use to make remote calls.</param>
      public AssignersClient(grpc::CallInvoker callInvoker) : base(callInvoker)
      {
      }
      /// <summary>Protected parameterless constructor to allow creation of test doubles.</summary>
      protected AssignersClient() : base()
      {
      }
      /// <summary>Protected constructor to allow creation of configured clients.</summary>
      /// <param name="configuration">The client configuration.</param>
      protected AssignersClient(ClientBaseConfiguration configuration) : base(configuration)
      {
      }

      /// <summary>
      /// Packs the optional headers, deadline and cancellation token into one CallOptions value and
      /// passes it to the overload below. A null deadline means the call has no deadline, and the
      /// default token never cancels.
      /// </summary>
      public virtual global::Pelvefen.Licensing.GetAssignerLicensesResponse GetLicenses(global::Pelvefen.Licensing.GetAssignerLicensesRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return GetLicenses(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      public virtual global::Pelvefen.Licensing.GetAssignerLicensesResponse GetLicenses(global::Pelvefen.Licensing.GetAssignerLicensesRequest request, grpc::CallOptions options)
      {
        // Blocks the calling thread until the response arrives. A non-OK status is raised as an
        // RpcException. A null host tells the invoker to use the channel's own target.
        return CallInvoker.BlockingUnaryCall(__Method_GetLicenses, null, options, request);
      }
      public virtual grpc::AsyncUnaryCall<global::Pelvefen.Licensing.GetAssignerLicensesResponse> GetLicensesAsync(global::Pelvefen.Licensing.GetAssignerLicensesRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return GetLicensesAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// Returns at once with an AsyncUnaryCall. Awaiting it gives the response, or throws an
      /// RpcException when the status is not OK; the same object also exposes the response headers
      /// and the trailers.
      /// </summary>
      public virtual grpc::AsyncUnaryCall<global::Pelvefen.Licensing.GetAssignerLicensesResponse> GetLicensesAsync(global::Pelvefen.Licensing.GetAssignerLicensesRequest request, grpc::CallOptions options)
      {
        return CallInvoker.AsyncUnaryCall(__Method_GetLicenses, null, options, request);
      }
      /// <summary>
      /// Create follows the same pattern as GetLicenses: the convenience overload builds
      /// CallOptions, and the options overload chooses blocking or async dispatch.
      /// </summary>
      public virtual global::Pelvefen.Licensing.CreateAssignerResponse Create(global::Pelvefen.Licensing.CreateAssignerRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return Create(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      public virtual global::Pelvefen.Licensing.CreateAssignerResponse Create(global::Pelvefen.Licensing.CreateAssignerRequest request, grpc::CallOptions options)
      {
        // Sends the call through __Method_Create, so the request is serialized by the
        // CreateAssignerRequest marshaller and the response is parsed as CreateAssignerResponse.
        return CallInvoker.BlockingUnaryCall(__Method_Create, null, options, request);
      }
      public virtual grpc::AsyncUnaryCall<global::Pelvefen.Licensing.CreateAssignerResponse> CreateAsync(global::Pelvefen.Licensing.CreateAssignerRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return CreateAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      public virtual grpc::AsyncUnaryCall<global::Pelvefen.Licensing.CreateAssignerResponse> CreateAsync(global::Pelvefen.Licensing.CreateAssignerRequest request, grpc::CallOptions options)
      {
        return CallInvoker.AsyncUnaryCall(__Method_Create, null, options, request);
      }
      public virtual global::Pelvefen.Licensing.ReassignResponse Reassign(global::Pelvefen.Licensing.ReassignRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return Reassign(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      public virtual global::Pelvefen.Licensing.ReassignResponse Reassign(global::Pelvefen.Licensing.ReassignRequest request, grpc::CallOptions options)
      {
        // Reassign follows the same pattern as the other two calls, using the ReassignRequest and
        // ReassignResponse marshallers through __Method_Reassign.
        return CallInvoker.BlockingUnaryCall(__Method_Reassign, null, options, request);
      }
      public virtual grpc::AsyncUnaryCall<global::Pelvefen.Licensing.ReassignResponse> ReassignAsync(global::Pelvefen.Licensing.ReassignRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return ReassignAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      public virtual grpc::AsyncUnaryCall<global::Pelvefen.Licensing.ReassignResponse> ReassignAsync(global::Pelvefen.Licensing.ReassignRequest request, grpc::CallOptions options)
      {
        return CallInvoker.AsyncUnaryCall(__Method_Reassign, null, options, request);
      }
      /// <summary>Creates a new instance of client from given <c>ClientBaseConfiguration</c>.</summary>
      protected override AssignersClient NewInstance(ClientBaseConfiguration configuration)
      {
        // ClientBase calls this when it derives a reconfigured client, so that the copy keeps the
        // concrete AssignersClient type and all of its call methods.
        return new AssignersClient(configuration);
      }
    }

    /// <summary>Creates service definition that can be registered with a server</summary>
    /// <param name="serviceImpl">An object implementing the server-side handling logic.</param>
    public static grpc::ServerServiceDefinition BindService(AssignersBase serviceImpl)
    {
      // Registers all three handlers in one definition. Each method group binds to serviceImpl, so
      // calls dispatch to whatever overrides the subclass provides; any call it leaves alone keeps
      // the Unimplemented default.
      return grpc::ServerServiceDefinition.CreateBuilder()
          .AddMethod(__Method_GetLicenses, serviceImpl.GetLicenses)
          .AddMethod(__Method_Create, serviceImpl.Create)
          .AddMethod(__Method_Reassign, serviceImpl.Reassign).Build();
    }

    /// <summary>Register service method with a service binder with or without implementation. Useful when customizing the  service binding logic.
    /// Note: this method is part of an experimental API that can change or be removed without any prior notice.</summary>
    /// <param name="serviceBinder">Service methods will be bound by calling <c>AddMethod</c> on this object.</param>
    /// <param name="serviceImpl">An object implementing the server-side handling logic.</param>
    public static void BindService(grpc::ServiceBinderBase serviceBinder, AssignersBase serviceImpl)
    {
      // When serviceImpl is null, null handlers are passed in. The binder can then learn each
      // method's name, type and marshallers without an implementation being present.
      serviceBinder.AddMethod(__Method_GetLicenses, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::Pelvefen.Licensing.GetAssignerLicensesRequest, global::Pelvefen.Licensing.GetAssignerLicensesResponse>(serviceImpl.GetLicenses));
      serviceBinder.AddMethod(__Method_Create, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::Pelvefen.Licensing.CreateAssignerRequest, global::Pelvefen.Licensing.CreateAssignerResponse>(serviceImpl.Create));
      serviceBinder.AddMethod(__Method_Reassign, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::Pelvefen.Licensing.ReassignRequest, global::Pelvefen.Licensing.ReassignResponse>(serviceImpl.Reassign));
    }

  }
}
#endregion
