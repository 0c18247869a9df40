// GENERATED CODE -- DO NOT EDIT!

using grpc = global::Grpc.Core;

namespace Pelvefen.Licensing {
  public static class Licensing
  {
    static readonly string __ServiceName = "pelvefen.licensing.Licensing";

    static readonly grpc::Marshaller<global::Pelvefen.Licensing.CreateSessionRequest> __Marshaller_pelvefen_licensing_CreateSessionRequest = grpc::Marshallers.Create(arg => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::Pelvefen.Licensing.CreateSessionRequest.Parser.ParseFrom);
    static readonly grpc::Marshaller<global::Pelvefen.Licensing.CreateSessionResponse> __Marshaller_pelvefen_licensing_CreateSessionResponse = grpc::Marshallers.Create(arg => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::Pelvefen.Licensing.CreateSessionResponse.Parser.ParseFrom);

    static readonly grpc::Method<global::Pelvefen.Licensing.CreateSessionRequest, global::Pelvefen.Licensing.CreateSessionResponse> __Method_CreateSession = new grpc::Method<global::Pelvefen.Licensing.CreateSessionRequest, global::Pelvefen.Licensing.CreateSessionResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "CreateSession",
        __Marshaller_pelvefen_licensing_CreateSessionRequest,
        __Marshaller_pelvefen_licensing_CreateSessionResponse);

    /// <summary>Service descriptor</summary>
    public static global::Google.Protobuf.Reflection.ServiceDescriptor Descriptor
    {
      get { return global::Pelvefen.Licensing.LicensingReflection.Descriptor.Services[0]; }
    }

    /// <summary>Base class for server-side implementations of Licensing</summary>
    public abstract class LicensingBase
    {
      public virtual global::System.Threading.Tasks.Task<global::Pelvefen.Licensing.CreateSessionResponse> CreateSession(global::Pelvefen.Licensing.CreateSessionRequest request, grpc::ServerCallContext context)
      {
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

    }

    /// <summary>Client for Licensing</summary>
    public class LicensingClient : grpc::ClientBase<LicensingClient>
    {
      /// <summary>Creates a new client for Licensing</summary>
      /// <param name="channel">The channel to use to make remote calls.</param>
      public LicensingClient(grpc::Channel channel) : base(channel)
      {
      }
      /// <summary>Creates a new client for Licensing that uses a custom <c>CallInvoker</c>.</summary>
      /// <param name="callInvoker">The callInvoker to use to make remote calls.</param>
      public LicensingClient(grpc::CallInvoker callInvoker) : base(callInvoker) { }
      /// <summary>Protected parameterless constructor to allow creation of test doubles.</summary>
      protected LicensingClient() : base()
      {
      }
      /// <summary>Protected constructor to allow creation of configured clients.</summary>
      /// <param name="configuration">The client configuration.</param>
      protected LicensingClient(ClientBaseConfiguration configuration) : base(configuration)
      {
      }

      public virtual global::Pelvefen.Licensing.CreateSessionResponse CreateSession(global::Pelvefen.Licensing.CreateSessionRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return CreateSession(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      public virtual global::Pelvefen.Licensing.CreateSessionResponse CreateSession(global::Pelvefen.Licensing.CreateSessionRequest request, grpc::CallOptions options)
      {
        return CallInvoker.BlockingUnaryCall(__Method_CreateSession, null, options, request);
      }
      public virtual grpc::AsyncUnaryCall<global::Pelvefen.Licensing.CreateSessionResponse> CreateSessionAsync(global::Pelvefen.Licensing.CreateSessionRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return CreateSessionAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      public virtual grpc::AsyncUnaryCall<global::Pelvefen.Licensing.CreateSessionResponse> CreateSessionAsync(global::Pelvefen.Licensing.CreateSessionRequest request, grpc::CallOptions options)
      {
        return CallInvoker.AsyncUnaryCall(__Method_CreateSession, null, options, request);
      }
      /// <summary>Creates a new instance of client from given <c>ClientBaseConfiguration</c>.</summary>
      protected override LicensingClient NewInstance(ClientBaseConfiguration configuration)
      {
        return new LicensingClient(configuration);
      }
    }

    /// <summary>Creates service definition that can be registered with a server</summary>
    /// <param name="serviceImpl">An object implementing the server-side handling logic.</param>
    public static grpc::ServerServiceDefinition BindService(LicensingBase serviceImpl)
    {
      return grpc::ServerServiceDefinition.CreateBuilder()
          .AddMethod(__Method_CreateSession, serviceImpl.CreateSession).Build();
    }

  }
}
