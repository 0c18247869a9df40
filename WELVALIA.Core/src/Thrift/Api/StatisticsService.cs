/*
 * Defines the remote call sendServerStatistics, which sends a session id, an installation id and a
 * list of ServerStatistic entries and returns a bool. Client performs the call synchronously over
 * Thrift protocols. send_ writes a Call message built from sendServerStatistics_args and flushes
 * the transport; recv_ then reads the reply into sendServerStatistics_result and turns it into a
 * return value or an exception. The args and result classes define the wire layout of request and
 * reply, and Iface is the contract Client implements. Each send_ must be followed by its recv_
 * before the next call on the same client.
 */
using System;
using System.Collections.Generic;

namespace WELVALIA.Core.Thrift.Api
{
    /// <summary>
    /// Thrift service at the "StatisticsService" endpoint.
    /// </summary>
    public class StatisticsService
    {
        /// <summary>
        /// Client state is one input protocol, one output protocol and the sequence id placed in
        /// each outgoing message header. seqid_ starts at 0 and this class never assigns it.
        /// </summary>
        public class Client : global::System.IDisposable, Iface {
            protected global::Thrift.Protocol.TProtocol iprot_;
            protected global::Thrift.Protocol.TProtocol oprot_;
            protected int seqid_;
            private bool _IsDisposed;
            /// <summary>
            /// The same protocol object is used for both reading and writing.
            /// </summary>
            public Client(global::Thrift.Protocol.TProtocol prot) : this(prot, prot)
            {
            }

            /// <summary>
            /// The input and output protocols may differ, for example separate channels for request
            /// and reply. The client only stores them and opens nothing itself.
            /// </summary>
            public Client(global::Thrift.Protocol.TProtocol iprot, global::Thrift.Protocol.TProtocol oprot)
            {
                iprot_ = iprot;
                oprot_ = oprot;
            }
            public global::Thrift.Protocol.TProtocol InputProtocol
            {
                get { return iprot_; }
            }
            public global::Thrift.Protocol.TProtocol OutputProtocol
            {
                get { return oprot_; }
            }
            public void Dispose()
            {
                Dispose(true);
            }
            /// <summary>
            /// Follows the usual dispose pattern: with disposing true, both protocols are disposed
            /// through IDisposable. The flag is set even when disposing is false, so any later call
            /// does nothing.
            /// </summary>
            protected virtual void Dispose(bool disposing)
            {
                if (!_IsDisposed)
                {
                    if (disposing)
                    {
                        if (iprot_ != null)
                        {
                            ((global::System.IDisposable)iprot_).Dispose();
                        }
                        if (oprot_ != null)
                        {
                            ((global::System.IDisposable)oprot_).Dispose();
                        }
                    }
                }
                _IsDisposed = true;
            }


            /// <summary>
            /// Blocking round trip. The request is fully written and flushed before the reply is
            /// read, so the call returns only after the server answers or a read fails.
            /// </summary>
            public bool sendServerStatistics(string sessionId, string installationId, List<ServerStatistic> stats)
            {
                send_sendServerStatistics(sessionId, installationId, stats);
                return recv_sendServerStatistics();
            }

            public void send_sendServerStatistics(string sessionId, string installationId, List<ServerStatistic> stats)
            {
                // The message header carries the method name, the Call type and seqid_. recv_
                // simply reads the next message on the input protocol without comparing ids.
                oprot_.WriteMessageBegin(new global::Thrift.Protocol.TMessage("sendServerStatistics", global::Thrift.Protocol.TMessageType.Call, seqid_));
                // All three arguments are assigned through setters, so each is marked present;
                // args.Write still leaves out any that are null.
                sendServerStatistics_args args = new sendServerStatistics_args();
                args.SessionId = sessionId;
                args.InstallationId = installationId;
                args.Stats = stats;
                args.Write(oprot_);
                oprot_.WriteMessageEnd();
                // Flushing pushes buffered bytes out to the server, so the request is sent before
                // recv_ starts waiting for a reply.
                oprot_.Transport.Flush();
            }


            /// <summary>
            /// Must follow send_ on the same connection. The outcomes, checked in order, are: an
            /// Exception message throws TApplicationException after the message end is read; a
            /// result with success set returns that value, even if err is also set; a result with
            /// err set throws that SessionInvalid; a result with neither throws
            /// TApplicationException with MissingResult.
            /// </summary>
            public bool recv_sendServerStatistics()
            {
                global::Thrift.Protocol.TMessage msg = iprot_.ReadMessageBegin();
                if (msg.Type == global::Thrift.Protocol.TMessageType.Exception) {
                    global::Thrift.TApplicationException x = global::Thrift.TApplicationException.Read(iprot_);
                    // The message end is consumed before throwing, so the protocol is left
                    // positioned after this reply.
                    iprot_.ReadMessageEnd();
                    throw x;
                }
                sendServerStatistics_result result = new sendServerStatistics_result();
                result.Read(iprot_);
                iprot_.ReadMessageEnd();
                // A false return is a real answer here: the flag, not the bool value, shows that
                // the server returned something.
                if (result.__isset.success) {
                    return result.Success;
                }
                if (result.__isset.err) {
                    throw result.Err;
                }
                throw new global::Thrift.TApplicationException(global::Thrift.TApplicationException.ExceptionType.MissingResult, "sendServerStatistics failed: unknown result");
            }

        }


        /// <summary>
        /// Request body, with sessionId as field 1, installationId as field 2 and stats as field 3,
        /// a list of ServerStatistic structs. Client fills it through the setters and calls Write;
        /// Read is the matching decoder.
        /// </summary>
        [Serializable]
        public class sendServerStatistics_args : global::Thrift.Protocol.TBase, global::Thrift.Protocol.TAbstractBase
        {
            private string _sessionId;
            private string _installationId;
            private List<ServerStatistic> _stats;

            public string SessionId
            {
                get
                {
                    return _sessionId;
                }
                set
                {
                    __isset.sessionId = true;
                    this._sessionId = value;
                }
            }

            public string InstallationId
            {
                get
                {
                    return _installationId;
                }
                set
                {
                    __isset.installationId = true;
                    this._installationId = value;
                }
            }

            public List<ServerStatistic> Stats
            {
                get
                {
                    return _stats;
                }
                set
                {
                    __isset.stats = true;
                    this._stats = value;
                }
            }

            /// <summary>
            /// One presence flag per argument, set by the setters. Write needs both the flag and a
            /// non-null value before it emits a field.
            /// </summary>
            public Isset __isset;
            [Serializable]
            public struct Isset {
                public bool sessionId;
                public bool installationId;
                public bool stats;
            }

            public sendServerStatistics_args()
            {
            }

            public void Read (global::Thrift.Protocol.TProtocol iprot)
            {
                iprot.ReadStructBegin();
                while (true)
                {
                    global::Thrift.Protocol.TField field = iprot.ReadFieldBegin();
                    if (field.Type == global::Thrift.Protocol.TType.Stop) { 
                        break;
                    }
                    switch (field.ID)
                    {
                        case 1:
                            if (field.Type == global::Thrift.Protocol.TType.String) {
                                SessionId = iprot.ReadString();
                            } else { 
                                global::Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
                            }
                            break;
                        case 2:
                            if (field.Type == global::Thrift.Protocol.TType.String) {
                                InstallationId = iprot.ReadString();
                            } else { 
                                global::Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
                            }
                            break;
                        case 3:
                            // Example: a list header announcing two structs creates a fresh Stats
                            // list and reads two ServerStatistic entries, each up to its own stop
                            // marker. A count of zero yields an empty but present list. Any
                            // earlier Stats value is replaced.
                            if (field.Type == global::Thrift.Protocol.TType.List) {
                                {
                                    Stats = new List<ServerStatistic>();
                                    global::Thrift.Protocol.TList _list1 = iprot.ReadListBegin();
                                    for( int _i2 = 0; _i2 < _list1.Count; ++_i2)
                                    {
                                        ServerStatistic _elem3;
                                        _elem3 = new ServerStatistic();
                                        _elem3.Read(iprot);
                                        Stats.Add(_elem3);
                                    }
                                    iprot.ReadListEnd();
                                }
                            } else { 
                                global::Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
                            }
                            break;
                        default: 
                            global::Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
                            break;
                    }
                    iprot.ReadFieldEnd();
                }
                iprot.ReadStructEnd();
            }

            public void Write(global::Thrift.Protocol.TProtocol oprot) {
                global::Thrift.Protocol.TStruct struc = new global::Thrift.Protocol.TStruct("sendServerStatistics_args");
                oprot.WriteStructBegin(struc);
                global::Thrift.Protocol.TField field = new global::Thrift.Protocol.TField();
                if (SessionId != null && __isset.sessionId) {
                    field.Name = "sessionId";
                    field.Type = global::Thrift.Protocol.TType.String;
                    field.ID = 1;
                    oprot.WriteFieldBegin(field);
                    oprot.WriteString(SessionId);
                    oprot.WriteFieldEnd();
                }
                if (InstallationId != null && __isset.installationId) {
                    field.Name = "installationId";
                    field.Type = global::Thrift.Protocol.TType.String;
                    field.ID = 2;
                    oprot.WriteFieldBegin(field);
                    oprot.WriteString(InstallationId);
                    oprot.WriteFieldEnd();
                }
                // The list header states element type Struct and Stats.Count, and then each entry
                // writes itself. Stats must hold no null entries, because Write is called on each
                // one directly.
                if (Stats != null && __isset.stats) {
                    field.Name = "stats";
                    field.Type = global::Thrift.Protocol.TType.List;
                    field.ID = 3;
                    oprot.WriteFieldBegin(field);
                    {
                        oprot.WriteListBegin(new global::Thrift.Protocol.TList(global::Thrift.Protocol.TType.Struct, Stats.Count));
                        foreach (ServerStatistic _iter4 in Stats)
                        {
                            _iter4.Write(oprot);
                        }
                        oprot.WriteListEnd();
                    }
                    oprot.WriteFieldEnd();
                }
                oprot.WriteFieldStop();
                oprot.WriteStructEnd();
            }

            /// <summary>
            /// Stats is appended using List's own ToString, which prints the type name rather than
            /// the entries.
            /// </summary>
            public override string ToString() {
                System.Text.StringBuilder __sb = new System.Text.StringBuilder("sendServerStatistics_args(");
                __sb.Append("SessionId: ");
                __sb.Append(SessionId);
                __sb.Append(",InstallationId: ");
                __sb.Append(InstallationId);
                __sb.Append(",Stats: ");
                __sb.Append(Stats);
                __sb.Append(")");
                return __sb.ToString();
            }
        }


        /// <summary>
        /// Reply body, with the bool return value as field 0 and a SessionInvalid error as field 1.
        /// Write emits at most one of them.
        /// </summary>
        [Serializable]
        public class sendServerStatistics_result : global::Thrift.Protocol.TBase, global::Thrift.Protocol.TAbstractBase
        {
            private bool _success;
            private SessionInvalid _err;

            public bool Success
            {
                get
                {
                    return _success;
                }
                set
                {
                    __isset.success = true;
                    this._success = value;
                }
            }

            public SessionInvalid Err
            {
                get
                {
                    return _err;
                }
                set
                {
                    __isset.err = true;
                    this._err = value;
                }
            }

            public Isset __isset;
            [Serializable]
            public struct Isset {
                public bool success;
                public bool err;
            }

            public sendServerStatistics_result()
            {
            }

            public void Read (global::Thrift.Protocol.TProtocol iprot)
            {
                iprot.ReadStructBegin();
                while (true)
                {
                    global::Thrift.Protocol.TField field = iprot.ReadFieldBegin();
                    if (field.Type == global::Thrift.Protocol.TType.Stop) { 
                        break;
                    }
                    switch (field.ID)
                    {
                        // Field id 0 holds the return value. If it arrives with a wrong type it is
                        // skipped and success stays unset, which makes recv_ throw MissingResult.
                        case 0:
                            if (field.Type == global::Thrift.Protocol.TType.Bool) {
                                Success = iprot.ReadBool();
                            } else { 
                                global::Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
                            }
                            break;
                        case 1:
                            if (field.Type == global::Thrift.Protocol.TType.Struct) {
                                // The error struct is decoded into a new SessionInvalid, which
                                // recv_ then throws as it is.
                                Err = new SessionInvalid();
                                Err.Read(iprot);
                            } else { 
                                global::Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
                            }
                            break;
                        default: 
                            global::Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
                            break;
                    }
                    iprot.ReadFieldEnd();
                }
                iprot.ReadStructEnd();
            }

            public void Write(global::Thrift.Protocol.TProtocol oprot) {
                global::Thrift.Protocol.TStruct struc = new global::Thrift.Protocol.TStruct("sendServerStatistics_result");
                oprot.WriteStructBegin(struc);
                global::Thrift.Protocol.TField field = new global::Thrift.Protocol.TField();
                // Success wins: when its flag is set, err is not written at all. Err is written
                // only when flagged and not null; otherwise the reply carries only the stop
                // marker.
                if (this.__isset.success) {
                    field.Name = "Success";
                    field.Type = global::Thrift.Protocol.TType.Bool;
                    field.ID = 0;
                    oprot.WriteFieldBegin(field);
                    oprot.WriteBool(Success);
                    oprot.WriteFieldEnd();
                } else if (this.__isset.err) {
                    if (Err != null) {
                        field.Name = "Err";
                        field.Type = global::Thrift.Protocol.TType.Struct;
                        field.ID = 1;
                        oprot.WriteFieldBegin(field);
                        Err.Write(oprot);
                        oprot.WriteFieldEnd();
                    }
                }
                oprot.WriteFieldStop();
                oprot.WriteStructEnd();
            }

            public override string ToString() {
                System.Text.StringBuilder __sb = new System.Text.StringBuilder("sendServerStatistics_result(");
                // Success prints false when unset, so this text does not show whether a result
                // arrived.
                __sb.Append("Success: ");
                __sb.Append(Success);
                __sb.Append(",Err: ");
                __sb.Append(Err== null ? "<null>" : Err.ToString());
                __sb.Append(")");
                return __sb.ToString();
            }
        }

        /// <summary>
        /// Client implements this, so callers can depend on Iface and receive a Client or any other
        /// implementation.
        /// </summary>
        public interface Iface {
            bool sendServerStatistics(string sessionId, string installationId, List<ServerStatistic> stats);
        }
    }
}
