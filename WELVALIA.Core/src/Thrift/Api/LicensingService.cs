/*
 * Calls the remote licensing operations over Thrift. For each call, Client builds the matching
 * args struct and writes it as a Call message, flushes, then blocks while decoding the reply into
 * the matching result struct. The result's __isset flags decide the outcome: a flagged success
 * value is returned, a flagged declared error is thrown, and a reply with neither becomes a
 * MissingResult TApplicationException. Client's only shared state is its two protocols and seqid_.
 * Every send must therefore be followed by its own recv before the next call, and nothing here
 * serializes access from several threads.
 */
using System;
using System.Collections.Generic;

namespace WELVALIA.Core.Thrift.Api
{
    /// <summary>
    /// Thrift service at the "LicensingService" endpoint: activation and subscription changes.
    /// </summary>
    public class LicensingService
    {
        /// <summary>
        /// Each public operation is a send_ method followed by its recv_ method. The halves can
        /// also be called separately, but a recv_ must read the reply to the most recent send_,
        /// because it takes whatever message arrives next.
        /// </summary>
        public class Client : global::System.IDisposable, Iface {
            /// <summary>
            /// Replies are read from iprot_ and requests are written to oprot_. The client owns
            /// both and disposes them in Dispose(bool).
            /// </summary>
            protected global::Thrift.Protocol.TProtocol iprot_;
            protected global::Thrift.Protocol.TProtocol oprot_;
            /// <summary>
            /// Stamped on every outgoing message header. Nothing in this class changes it, and the
            /// recv_ methods never compare the reply's sequence id with it.
            /// </summary>
            protected int seqid_;
            /// <summary>
            /// Set by Dispose(bool) so that later calls do not release the protocols again.
            /// </summary>
            private bool _IsDisposed;
            /// <summary>
            /// The same protocol object is used for both reading and writing.
            /// </summary>
            public Client(global::Thrift.Protocol.TProtocol prot) : this(prot, prot)
            {
            }

            /// <summary>
            /// Stores both protocols without null checks. A null one fails only when an operation
            /// uses it, while Dispose skips nulls.
            /// </summary>
            public Client(global::Thrift.Protocol.TProtocol iprot, global::Thrift.Protocol.TProtocol oprot)
            {
                iprot_ = iprot;
                oprot_ = oprot;
            }
            /// <summary>
            /// Exposes the reading protocol. Reading from it between a send_ and its recv_ would
            /// consume bytes that recv_ expects to see.
            /// </summary>
            public global::Thrift.Protocol.TProtocol InputProtocol
            {
                get { return iprot_; }
            }
            public global::Thrift.Protocol.TProtocol OutputProtocol
            {
                get { return oprot_; }
            }
            /// <summary>
            /// Releases both protocols. The client has no finalizer, so they stay open until this
            /// is called.
            /// </summary>
            public void Dispose()
            {
                Dispose(true);
            }
            protected virtual void Dispose(bool disposing)
            {
                if (!_IsDisposed)
                {
                    // With disposing false nothing is released, but the client is still marked
                    // disposed. A later Dispose() will then not release the protocols either.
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
                // Set outside the check, so every call after the first does nothing.
                _IsDisposed = true;
            }


            /// <summary>
            /// The only licensing call without a session: it returns the server's new credentials.
            /// </summary>
            public ServerIdentity activate(string licenseIdentityJson, string serverVersion)
            {
                // If send_activate throws, recv_activate is never reached and the exception
                // propagates unchanged to the caller.
                send_activate(licenseIdentityJson, serverVersion);
                return recv_activate();
            }

            /// <summary>
            /// Builds the request in three framed steps: message header, args struct, message end.
            /// It then flushes.
            /// </summary>
            public void send_activate(string licenseIdentityJson, string serverVersion)
            {
                // The server picks its handler by this method name. The Call type marks the
                // message as one that expects a reply.
                oprot_.WriteMessageBegin(new global::Thrift.Protocol.TMessage("activate", global::Thrift.Protocol.TMessageType.Call, seqid_));
                activate_args args = new activate_args();
                // Each property setter also raises its __isset flag. A null argument still raises
                // it, but activate_args.Write leaves null strings out, so the server sees that
                // field as absent.
                args.LicenseIdentityJson = licenseIdentityJson;
                args.ServerVersion = serverVersion;
                // The args struct is written between WriteMessageBegin and WriteMessageEnd so that
                // it forms this message's body.
                args.Write(oprot_);
                oprot_.WriteMessageEnd();
                // Flushing pushes buffered bytes to the peer. Without it, a buffered transport
                // could hold back the request while recv_activate waits for a reply.
                oprot_.Transport.Flush();
            }


            /// <summary>
            /// Decodes one reply in a fixed order: the message header, then either an application
            /// exception or an activate_result, then the message end. Only after that does it
            /// decide between returning and throwing.
            /// </summary>
            public ServerIdentity recv_activate()
            {
                // Blocks until a reply header arrives. Only its type is examined; the name and
                // sequence id are ignored.
                global::Thrift.Protocol.TMessage msg = iprot_.ReadMessageBegin();
                // An Exception-type message carries a TApplicationException body instead of
                // activate_result. The body is read and the message closed before throwing, so no
                // part of it is left unread.
                if (msg.Type == global::Thrift.Protocol.TMessageType.Exception) {
                    global::Thrift.TApplicationException x = global::Thrift.TApplicationException.Read(iprot_);
                    iprot_.ReadMessageEnd();
                    throw x;
                }
                activate_result result = new activate_result();
                // Read fills only the fields present in the reply and raises their __isset flags.
                // Absent fields keep a false flag and a null value.
                result.Read(iprot_);
                iprot_.ReadMessageEnd();
                // Success is checked before the errors, so a reply carrying both a success value
                // and an error returns the value. When flagged by Read it is never null, because
                // Read creates the ServerIdentity before filling it.
                if (result.__isset.success) {
                    return result.Success;
                }
                // IdentityInvalid is tested before EdfCallException. Both derive from TException,
                // so callers can catch them separately or through that base.
                if (result.__isset.err) {
                    throw result.Err;
                }
                if (result.__isset.err2) {
                    throw result.Err2;
                }
                // Reached when the reply had no known field, for example an empty struct or a
                // struct with only ids that Read skipped.
                throw new global::Thrift.TApplicationException(global::Thrift.TApplicationException.ExceptionType.MissingResult, "activate failed: unknown result");
            }


            /// <summary>
            /// Same request and reply sequence as activate, with sessionId added as the first field
            /// and a bool result.
            /// </summary>
            public bool reactivate(string sessionId, string licenseIdentityJson, string serverVersion)
            {
                send_reactivate(sessionId, licenseIdentityJson, serverVersion);
                return recv_reactivate();
            }

            public void send_reactivate(string sessionId, string licenseIdentityJson, string serverVersion)
            {
                // Carries the same seqid_ as every other call, so only the order of replies ties a
                // reply to this request.
                oprot_.WriteMessageBegin(new global::Thrift.Protocol.TMessage("reactivate", global::Thrift.Protocol.TMessageType.Call, seqid_));
                reactivate_args args = new reactivate_args();
                // Each assignment flags its field. reactivate_args.Write emits them as ids 1, 2
                // and 3 in that order, skipping nulls.
                args.SessionId = sessionId;
                args.LicenseIdentityJson = licenseIdentityJson;
                args.ServerVersion = serverVersion;
                args.Write(oprot_);
                oprot_.WriteMessageEnd();
                oprot_.Transport.Flush();
            }


            /// <summary>
            /// Same decoding as recv_activate, but with three declared errors instead of two.
            /// </summary>
            public bool recv_reactivate()
            {
                global::Thrift.Protocol.TMessage msg = iprot_.ReadMessageBegin();
                if (msg.Type == global::Thrift.Protocol.TMessageType.Exception) {
                    global::Thrift.TApplicationException x = global::Thrift.TApplicationException.Read(iprot_);
                    iprot_.ReadMessageEnd();
                    throw x;
                }
                reactivate_result result = new reactivate_result();
                result.Read(iprot_);
                iprot_.ReadMessageEnd();
                // A false Success is a normal answer and is returned as is. Only a reply with no
                // field 0 and no error falls through to MissingResult.
                if (result.__isset.success) {
                    return result.Success;
                }
                // Errors are tested as SessionInvalid, then IdentityInvalid, then
                // EdfCallException. The first flagged one is thrown and the rest are ignored.
                if (result.__isset.err) {
                    throw result.Err;
                }
                if (result.__isset.err2) {
                    throw result.Err2;
                }
                if (result.__isset.err3) {
                    throw result.Err3;
                }
                // The text names this operation so the failure can be told apart from the other
                // MissingResult cases.
                throw new global::Thrift.TApplicationException(global::Thrift.TApplicationException.ExceptionType.MissingResult, "reactivate failed: unknown result");
            }


            /// <summary>
            /// Sends only the session id. The bool answer and its two declared errors follow the
            /// same rules as reactivate.
            /// </summary>
            public bool deactivate(string sessionId)
            {
                send_deactivate(sessionId);
                return recv_deactivate();
            }

            public void send_deactivate(string sessionId)
            {
                oprot_.WriteMessageBegin(new global::Thrift.Protocol.TMessage("deactivate", global::Thrift.Protocol.TMessageType.Call, seqid_));
                deactivate_args args = new deactivate_args();
                // A null sessionId still flags the field, but Write omits it, so the server
                // receives an empty deactivate_args struct.
                args.SessionId = sessionId;
                args.Write(oprot_);
                oprot_.WriteMessageEnd();
                oprot_.Transport.Flush();
            }


            public bool recv_deactivate()
            {
                global::Thrift.Protocol.TMessage msg = iprot_.ReadMessageBegin();
                if (msg.Type == global::Thrift.Protocol.TMessageType.Exception) {
                    global::Thrift.TApplicationException x = global::Thrift.TApplicationException.Read(iprot_);
                    iprot_.ReadMessageEnd();
                    throw x;
                }
                // The result struct knows ids 0 to 2. Any other id in the reply is skipped during
                // Read.
                deactivate_result result = new deactivate_result();
                result.Read(iprot_);
                iprot_.ReadMessageEnd();
                // Tested before Err and Err2, so a flagged Success is returned even when it is
                // false.
                if (result.__isset.success) {
                    return result.Success;
                }
                // SessionInvalid is thrown before EdfCallException is considered.
                if (result.__isset.err) {
                    throw result.Err;
                }
                if (result.__isset.err2) {
                    throw result.Err2;
                }
                throw new global::Thrift.TApplicationException(global::Thrift.TApplicationException.ExceptionType.MissingResult, "deactivate failed: unknown result");
            }


            /// <summary>
            /// Returns the string from field 0 as is. An empty string therefore counts as a
            /// success, not as an error.
            /// </summary>
            public string upgrade(string sessionId)
            {
                send_upgrade(sessionId);
                return recv_upgrade();
            }

            public void send_upgrade(string sessionId)
            {
                oprot_.WriteMessageBegin(new global::Thrift.Protocol.TMessage("upgrade", global::Thrift.Protocol.TMessageType.Call, seqid_));
                upgrade_args args = new upgrade_args();
                // Same single-field request as deactivate, sent under the upgrade message name.
                args.SessionId = sessionId;
                args.Write(oprot_);
                oprot_.WriteMessageEnd();
                oprot_.Transport.Flush();
            }


            public string recv_upgrade()
            {
                global::Thrift.Protocol.TMessage msg = iprot_.ReadMessageBegin();
                if (msg.Type == global::Thrift.Protocol.TMessageType.Exception) {
                    global::Thrift.TApplicationException x = global::Thrift.TApplicationException.Read(iprot_);
                    iprot_.ReadMessageEnd();
                    throw x;
                }
                upgrade_result result = new upgrade_result();
                result.Read(iprot_);
                iprot_.ReadMessageEnd();
                if (result.__isset.success) {
                    // The string is returned without inspection. Interpreting its content is left
                    // to the caller.
                    return result.Success;
                }
                // Errors are tested in the order SessionInvalid, LicenseInvalid, EdfCallException.
                // LicenseInvalid is declared only for this operation.
                if (result.__isset.err) {
                    throw result.Err;
                }
                if (result.__isset.err2) {
                    throw result.Err2;
                }
                if (result.__isset.err3) {
                    throw result.Err3;
                }
                // Reached when none of the four known fields came back in the reply.
                throw new global::Thrift.TApplicationException(global::Thrift.TApplicationException.ExceptionType.MissingResult, "upgrade failed: unknown result");
            }


            /// <summary>
            /// Sends the session id and the server version and returns a bool. Only SessionInvalid
            /// is declared, so any other server-side failure reaches the caller only as a
            /// TApplicationException.
            /// </summary>
            public bool sendServerInfo(string sessionId, string serverVersion)
            {
                send_sendServerInfo(sessionId, serverVersion);
                return recv_sendServerInfo();
            }

            public void send_sendServerInfo(string sessionId, string serverVersion)
            {
                oprot_.WriteMessageBegin(new global::Thrift.Protocol.TMessage("sendServerInfo", global::Thrift.Protocol.TMessageType.Call, seqid_));
                sendServerInfo_args args = new sendServerInfo_args();
                // Ids 1 and 2 carry the session id and version, in the same order as the
                // parameters.
                args.SessionId = sessionId;
                args.ServerVersion = serverVersion;
                args.Write(oprot_);
                oprot_.WriteMessageEnd();
                oprot_.Transport.Flush();
            }


            public bool recv_sendServerInfo()
            {
                global::Thrift.Protocol.TMessage msg = iprot_.ReadMessageBegin();
                if (msg.Type == global::Thrift.Protocol.TMessageType.Exception) {
                    global::Thrift.TApplicationException x = global::Thrift.TApplicationException.Read(iprot_);
                    iprot_.ReadMessageEnd();
                    throw x;
                }
                sendServerInfo_result result = new sendServerInfo_result();
                result.Read(iprot_);
                iprot_.ReadMessageEnd();
                if (result.__isset.success) {
                    return result.Success;
                }
                // This is the only declared error. An EdfCallException at id 2 would not be
                // decoded, since sendServerInfo_result.Read skips that id as unknown, and the call
                // would end in MissingResult instead.
                if (result.__isset.err) {
                    throw result.Err;
                }
                // Reached when neither field 0 nor field 1 came back in the reply.
                throw new global::Thrift.TApplicationException(global::Thrift.TApplicationException.ExceptionType.MissingResult, "sendServerInfo failed: unknown result");
            }

        }


        /// <summary>
        /// Request body for activate. Ids 1 and 2 are what the peer matches on, and Read never
        /// looks at field names, so renumbering a field breaks compatibility while renaming does
        /// not.
        /// </summary>
        [Serializable]
        public class activate_args : global::Thrift.Protocol.TBase, global::Thrift.Protocol.TAbstractBase
        {
            private string _licenseIdentityJson;
            private string _serverVersion;

            public string LicenseIdentityJson
            {
                get
                {
                    return _licenseIdentityJson;
                }
                set
                {
                    // Assigning, even null, marks the field set so that Write considers it.
                    __isset.licenseIdentityJson = true;
                    this._licenseIdentityJson = value;
                }
            }

            public string ServerVersion
            {
                get
                {
                    return _serverVersion;
                }
                set
                {
                    __isset.serverVersion = true;
                    this._serverVersion = value;
                }
            }

            /// <summary>
            /// Public flags, raised by the setters and by Read. Clearing one keeps that field out
            /// of Write even when it holds a value.
            /// </summary>
            public Isset __isset;
            [Serializable]
            public struct Isset {
                public bool licenseIdentityJson;
                public bool serverVersion;
            }

            public activate_args()
            {
            }

            /// <summary>
            /// Reads fields in any order until the Stop marker. A repeated id overwrites the
            /// earlier value, and fields with other ids or unexpected types are skipped, leaving
            /// their flag false.
            /// </summary>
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
                                LicenseIdentityJson = iprot.ReadString();
                            } else { 
                                global::Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
                            }
                            break;
                        case 2:
                            if (field.Type == global::Thrift.Protocol.TType.String) {
                                ServerVersion = iprot.ReadString();
                            } else { 
                                global::Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
                            }
                            break;
                        default: 
                            // Skipping unknown ids lets a peer send extra fields without breaking
                            // this reader.
                            global::Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
                            break;
                    }
                    // Each field is closed before the next header is read, whether it was read or
                    // skipped.
                    iprot.ReadFieldEnd();
                }
                iprot.ReadStructEnd();
            }

            /// <summary>
            /// One TField instance is reused for every field. Its name, type and id are overwritten
            /// before each WriteFieldBegin.
            /// </summary>
            public void Write(global::Thrift.Protocol.TProtocol oprot) {
                global::Thrift.Protocol.TStruct struc = new global::Thrift.Protocol.TStruct("activate_args");
                oprot.WriteStructBegin(struc);
                global::Thrift.Protocol.TField field = new global::Thrift.Protocol.TField();
                // Both conditions must hold, so a flagged null or an unflagged value is left out.
                // For example, with LicenseIdentityJson = null and ServerVersion set, only field 2
                // is written.
                if (LicenseIdentityJson != null && __isset.licenseIdentityJson) {
                    field.Name = "licenseIdentityJson";
                    field.Type = global::Thrift.Protocol.TType.String;
                    field.ID = 1;
                    oprot.WriteFieldBegin(field);
                    oprot.WriteString(LicenseIdentityJson);
                    oprot.WriteFieldEnd();
                }
                if (ServerVersion != null && __isset.serverVersion) {
                    field.Name = "serverVersion";
                    field.Type = global::Thrift.Protocol.TType.String;
                    field.ID = 2;
                    oprot.WriteFieldBegin(field);
                    oprot.WriteString(ServerVersion);
                    oprot.WriteFieldEnd();
                }
                // The Stop marker ends the peer's Read loop, which breaks only on that marker.
                oprot.WriteFieldStop();
                oprot.WriteStructEnd();
            }

            /// <summary>
            /// Null strings append nothing, so a fresh object prints as
            /// activate_args(LicenseIdentityJson: ,ServerVersion: ).
            /// </summary>
            public override string ToString() {
                System.Text.StringBuilder __sb = new System.Text.StringBuilder("activate_args(");
                __sb.Append("LicenseIdentityJson: ");
                __sb.Append(LicenseIdentityJson);
                __sb.Append(",ServerVersion: ");
                __sb.Append(ServerVersion);
                __sb.Append(")");
                return __sb.ToString();
            }
        }


        /// <summary>
        /// Reply body for activate. Id 0 holds the success value and ids 1 and 2 the declared
        /// errors. recv_activate reads it, and Write emits at most one of the three.
        /// </summary>
        [Serializable]
        public class activate_result : global::Thrift.Protocol.TBase, global::Thrift.Protocol.TAbstractBase
        {
            private ServerIdentity _success;
            private IdentityInvalid _err;
            private EdfCallException _err2;

            public ServerIdentity Success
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

            public IdentityInvalid Err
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

            public EdfCallException Err2
            {
                get
                {
                    return _err2;
                }
                set
                {
                    __isset.err2 = true;
                    this._err2 = value;
                }
            }

            /// <summary>
            /// recv_activate relies on these flags, not on null checks, to choose between returning
            /// and throwing.
            /// </summary>
            public Isset __isset;
            [Serializable]
            public struct Isset {
                public bool success;
                public bool err;
                public bool err2;
            }

            public activate_result()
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
                        // Id 0 holds the success value. The struct case creates a ServerIdentity
                        // and lets it read its own nested fields.
                        case 0:
                            if (field.Type == global::Thrift.Protocol.TType.Struct) {
                                Success = new ServerIdentity();
                                Success.Read(iprot);
                            } else { 
                                global::Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
                            }
                            break;
                        case 1:
                            // Each error is decoded as a full struct through its own Read, so its
                            // Message is restored as well.
                            if (field.Type == global::Thrift.Protocol.TType.Struct) {
                                Err = new IdentityInvalid();
                                Err.Read(iprot);
                            } else { 
                                global::Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
                            }
                            break;
                        case 2:
                            if (field.Type == global::Thrift.Protocol.TType.Struct) {
                                Err2 = new EdfCallException();
                                Err2.Read(iprot);
                            } else { 
                                global::Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
                            }
                            break;
                        default: 
                            // Unknown ids are skipped with their whole value, nested structs
                            // included, so the loop stays aligned on field boundaries.
                            global::Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
                            break;
                    }
                    iprot.ReadFieldEnd();
                }
                iprot.ReadStructEnd();
            }

            public void Write(global::Thrift.Protocol.TProtocol oprot) {
                global::Thrift.Protocol.TStruct struc = new global::Thrift.Protocol.TStruct("activate_result");
                oprot.WriteStructBegin(struc);
                global::Thrift.Protocol.TField field = new global::Thrift.Protocol.TField();
                // The else-if chain writes at most one field, preferring Success, then Err, then
                // Err2. For example, Success flagged but null with Err also set gives an empty
                // struct, which recv_activate reports as MissingResult.
                if (this.__isset.success) {
                    if (Success != null) {
                        field.Name = "Success";
                        field.Type = global::Thrift.Protocol.TType.Struct;
                        field.ID = 0;
                        oprot.WriteFieldBegin(field);
                        Success.Write(oprot);
                        oprot.WriteFieldEnd();
                    }
                } else if (this.__isset.err) {
                    if (Err != null) {
                        field.Name = "Err";
                        field.Type = global::Thrift.Protocol.TType.Struct;
                        field.ID = 1;
                        oprot.WriteFieldBegin(field);
                        Err.Write(oprot);
                        oprot.WriteFieldEnd();
                    }
                } else if (this.__isset.err2) {
                    if (Err2 != null) {
                        field.Name = "Err2";
                        field.Type = global::Thrift.Protocol.TType.Struct;
                        field.ID = 2;
                        oprot.WriteFieldBegin(field);
                        Err2.Write(oprot);
                        oprot.WriteFieldEnd();
                    }
                }
                // Always written, even when no branch produced a field.
                oprot.WriteFieldStop();
                oprot.WriteStructEnd();
            }

            public override string ToString() {
                System.Text.StringBuilder __sb = new System.Text.StringBuilder("activate_result(");
                __sb.Append("Success: ");
                // Nested values print through their own ToString, with <null> for absent ones.
                __sb.Append(Success== null ? "<null>" : Success.ToString());
                __sb.Append(",Err: ");
                __sb.Append(Err== null ? "<null>" : Err.ToString());
                __sb.Append(",Err2: ");
                __sb.Append(Err2== null ? "<null>" : Err2.ToString());
                __sb.Append(")");
                return __sb.ToString();
            }
        }


        /// <summary>
        /// Request body for reactivate: sessionId as id 1, licenseIdentityJson as id 2,
        /// serverVersion as id 3.
        /// </summary>
        [Serializable]
        public class reactivate_args : global::Thrift.Protocol.TBase, global::Thrift.Protocol.TAbstractBase
        {
            private string _sessionId;
            private string _licenseIdentityJson;
            private string _serverVersion;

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

            public string LicenseIdentityJson
            {
                get
                {
                    return _licenseIdentityJson;
                }
                set
                {
                    __isset.licenseIdentityJson = true;
                    this._licenseIdentityJson = value;
                }
            }

            public string ServerVersion
            {
                get
                {
                    return _serverVersion;
                }
                set
                {
                    __isset.serverVersion = true;
                    this._serverVersion = value;
                }
            }

            /// <summary>
            /// Raised only through the setters or Read, and reset only by writing to these fields
            /// directly.
            /// </summary>
            public Isset __isset;
            [Serializable]
            public struct Isset {
                public bool sessionId;
                public bool licenseIdentityJson;
                public bool serverVersion;
            }

            public reactivate_args()
            {
            }

            /// <summary>
            /// Accepts string values at ids 1 to 3 in any order and skips everything else until the
            /// Stop marker.
            /// </summary>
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
                                LicenseIdentityJson = iprot.ReadString();
                            } else { 
                                global::Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
                            }
                            break;
                        // Id 3 is the server version. A non-string value there is skipped and
                        // ServerVersion stays unset.
                        case 3:
                            if (field.Type == global::Thrift.Protocol.TType.String) {
                                ServerVersion = iprot.ReadString();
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

            /// <summary>
            /// Writes the flagged, non-null fields in id order 1 to 3, then the Stop marker.
            /// </summary>
            public void Write(global::Thrift.Protocol.TProtocol oprot) {
                global::Thrift.Protocol.TStruct struc = new global::Thrift.Protocol.TStruct("reactivate_args");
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
                if (LicenseIdentityJson != null && __isset.licenseIdentityJson) {
                    field.Name = "licenseIdentityJson";
                    field.Type = global::Thrift.Protocol.TType.String;
                    field.ID = 2;
                    oprot.WriteFieldBegin(field);
                    oprot.WriteString(LicenseIdentityJson);
                    oprot.WriteFieldEnd();
                }
                if (ServerVersion != null && __isset.serverVersion) {
                    field.Name = "serverVersion";
                    field.Type = global::Thrift.Protocol.TType.String;
                    field.ID = 3;
                    oprot.WriteFieldBegin(field);
                    oprot.WriteString(ServerVersion);
                    oprot.WriteFieldEnd();
                }
                oprot.WriteFieldStop();
                oprot.WriteStructEnd();
            }

            /// <summary>
            /// Strings append directly, so a null value leaves an empty slot after its label.
            /// </summary>
            public override string ToString() {
                System.Text.StringBuilder __sb = new System.Text.StringBuilder("reactivate_args(");
                __sb.Append("SessionId: ");
                __sb.Append(SessionId);
                __sb.Append(",LicenseIdentityJson: ");
                __sb.Append(LicenseIdentityJson);
                __sb.Append(",ServerVersion: ");
                __sb.Append(ServerVersion);
                __sb.Append(")");
                return __sb.ToString();
            }
        }


        /// <summary>
        /// Reply body for reactivate: a bool at id 0 and three errors at ids 1 to 3.
        /// </summary>
        [Serializable]
        public class reactivate_result : global::Thrift.Protocol.TBase, global::Thrift.Protocol.TAbstractBase
        {
            /// <summary>
            /// Defaults to false, so only __isset.success tells a returned false apart from no
            /// answer.
            /// </summary>
            private bool _success;
            private SessionInvalid _err;
            private IdentityInvalid _err2;
            private EdfCallException _err3;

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

            public IdentityInvalid Err2
            {
                get
                {
                    return _err2;
                }
                set
                {
                    __isset.err2 = true;
                    this._err2 = value;
                }
            }

            public EdfCallException Err3
            {
                get
                {
                    return _err3;
                }
                set
                {
                    __isset.err3 = true;
                    this._err3 = value;
                }
            }

            public Isset __isset;
            [Serializable]
            public struct Isset {
                public bool success;
                public bool err;
                public bool err2;
                public bool err3;
            }

            public reactivate_result()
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
                        case 0:
                            // Id 0 is accepted only as a bool. A value of another type is skipped,
                            // and the result then reads as if no answer came.
                            if (field.Type == global::Thrift.Protocol.TType.Bool) {
                                Success = iprot.ReadBool();
                            } else { 
                                global::Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
                            }
                            break;
                        case 1:
                            if (field.Type == global::Thrift.Protocol.TType.Struct) {
                                Err = new SessionInvalid();
                                Err.Read(iprot);
                            } else { 
                                global::Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
                            }
                            break;
                        case 2:
                            if (field.Type == global::Thrift.Protocol.TType.Struct) {
                                Err2 = new IdentityInvalid();
                                Err2.Read(iprot);
                            } else { 
                                global::Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
                            }
                            break;
                        case 3:
                            if (field.Type == global::Thrift.Protocol.TType.Struct) {
                                Err3 = new EdfCallException();
                                Err3.Read(iprot);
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
                global::Thrift.Protocol.TStruct struc = new global::Thrift.Protocol.TStruct("reactivate_result");
                oprot.WriteStructBegin(struc);
                global::Thrift.Protocol.TField field = new global::Thrift.Protocol.TField();
                // A bool has no null case, so a flagged Success is always written, false included,
                // and the error branches are then never reached.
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
                } else if (this.__isset.err2) {
                    if (Err2 != null) {
                        field.Name = "Err2";
                        field.Type = global::Thrift.Protocol.TType.Struct;
                        field.ID = 2;
                        oprot.WriteFieldBegin(field);
                        Err2.Write(oprot);
                        oprot.WriteFieldEnd();
                    }
                } else if (this.__isset.err3) {
                    if (Err3 != null) {
                        field.Name = "Err3";
                        field.Type = global::Thrift.Protocol.TType.Struct;
                        field.ID = 3;
                        oprot.WriteFieldBegin(field);
                        Err3.Write(oprot);
                        oprot.WriteFieldEnd();
                    }
                }
                oprot.WriteFieldStop();
                oprot.WriteStructEnd();
            }

            public override string ToString() {
                System.Text.StringBuilder __sb = new System.Text.StringBuilder("reactivate_result(");
                __sb.Append("Success: ");
                // A bool appends as True or False, even when Success was never flagged.
                __sb.Append(Success);
                __sb.Append(",Err: ");
                __sb.Append(Err== null ? "<null>" : Err.ToString());
                __sb.Append(",Err2: ");
                __sb.Append(Err2== null ? "<null>" : Err2.ToString());
                __sb.Append(",Err3: ");
                __sb.Append(Err3== null ? "<null>" : Err3.ToString());
                __sb.Append(")");
                return __sb.ToString();
            }
        }


        /// <summary>
        /// Request body for deactivate, holding only sessionId as id 1.
        /// </summary>
        [Serializable]
        public class deactivate_args : global::Thrift.Protocol.TBase, global::Thrift.Protocol.TAbstractBase
        {
            private string _sessionId;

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

            public Isset __isset;
            [Serializable]
            public struct Isset {
                public bool sessionId;
            }

            public deactivate_args()
            {
            }

            /// <summary>
            /// Only a string at id 1 is kept. Any other field is skipped until the Stop marker.
            /// </summary>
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
                        default: 
                            global::Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
                            break;
                    }
                    iprot.ReadFieldEnd();
                }
                iprot.ReadStructEnd();
            }

            public void Write(global::Thrift.Protocol.TProtocol oprot) {
                global::Thrift.Protocol.TStruct struc = new global::Thrift.Protocol.TStruct("deactivate_args");
                oprot.WriteStructBegin(struc);
                global::Thrift.Protocol.TField field = new global::Thrift.Protocol.TField();
                // A null or unflagged session id leaves the struct with only the Stop marker.
                if (SessionId != null && __isset.sessionId) {
                    field.Name = "sessionId";
                    field.Type = global::Thrift.Protocol.TType.String;
                    field.ID = 1;
                    oprot.WriteFieldBegin(field);
                    oprot.WriteString(SessionId);
                    oprot.WriteFieldEnd();
                }
                oprot.WriteFieldStop();
                oprot.WriteStructEnd();
            }

            public override string ToString() {
                System.Text.StringBuilder __sb = new System.Text.StringBuilder("deactivate_args(");
                __sb.Append("SessionId: ");
                __sb.Append(SessionId);
                __sb.Append(")");
                return __sb.ToString();
            }
        }


        /// <summary>
        /// Reply body for deactivate: a bool at id 0, SessionInvalid at id 1, EdfCallException at
        /// id 2.
        /// </summary>
        [Serializable]
        public class deactivate_result : global::Thrift.Protocol.TBase, global::Thrift.Protocol.TAbstractBase
        {
            private bool _success;
            private SessionInvalid _err;
            private EdfCallException _err2;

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

            public EdfCallException Err2
            {
                get
                {
                    return _err2;
                }
                set
                {
                    __isset.err2 = true;
                    this._err2 = value;
                }
            }

            public Isset __isset;
            [Serializable]
            public struct Isset {
                public bool success;
                public bool err;
                public bool err2;
            }

            public deactivate_result()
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
                        // The success value must arrive as a bool. Any other type at id 0 is
                        // skipped.
                        case 0:
                            if (field.Type == global::Thrift.Protocol.TType.Bool) {
                                Success = iprot.ReadBool();
                            } else { 
                                global::Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
                            }
                            break;
                        case 1:
                            if (field.Type == global::Thrift.Protocol.TType.Struct) {
                                Err = new SessionInvalid();
                                Err.Read(iprot);
                            } else { 
                                global::Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
                            }
                            break;
                        case 2:
                            if (field.Type == global::Thrift.Protocol.TType.Struct) {
                                Err2 = new EdfCallException();
                                Err2.Read(iprot);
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
                global::Thrift.Protocol.TStruct struc = new global::Thrift.Protocol.TStruct("deactivate_result");
                oprot.WriteStructBegin(struc);
                global::Thrift.Protocol.TField field = new global::Thrift.Protocol.TField();
                // Writes only the first flagged field in the order Success, Err, Err2.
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
                } else if (this.__isset.err2) {
                    if (Err2 != null) {
                        field.Name = "Err2";
                        field.Type = global::Thrift.Protocol.TType.Struct;
                        field.ID = 2;
                        oprot.WriteFieldBegin(field);
                        Err2.Write(oprot);
                        oprot.WriteFieldEnd();
                    }
                }
                oprot.WriteFieldStop();
                oprot.WriteStructEnd();
            }

            public override string ToString() {
                System.Text.StringBuilder __sb = new System.Text.StringBuilder("deactivate_result(");
                __sb.Append("Success: ");
                // Printed as True or False whether or not the flag is set.
                __sb.Append(Success);
                __sb.Append(",Err: ");
                __sb.Append(Err== null ? "<null>" : Err.ToString());
                __sb.Append(",Err2: ");
                __sb.Append(Err2== null ? "<null>" : Err2.ToString());
                __sb.Append(")");
                return __sb.ToString();
            }
        }


        /// <summary>
        /// Request body for upgrade. It has the same shape as deactivate_args but is written under
        /// its own struct name.
        /// </summary>
        [Serializable]
        public class upgrade_args : global::Thrift.Protocol.TBase, global::Thrift.Protocol.TAbstractBase
        {
            private string _sessionId;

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

            public Isset __isset;
            [Serializable]
            public struct Isset {
                public bool sessionId;
            }

            public upgrade_args()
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
                        default: 
                            global::Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
                            break;
                    }
                    iprot.ReadFieldEnd();
                }
                iprot.ReadStructEnd();
            }

            public void Write(global::Thrift.Protocol.TProtocol oprot) {
                global::Thrift.Protocol.TStruct struc = new global::Thrift.Protocol.TStruct("upgrade_args");
                oprot.WriteStructBegin(struc);
                global::Thrift.Protocol.TField field = new global::Thrift.Protocol.TField();
                // Written only when both flagged and non-null.
                if (SessionId != null && __isset.sessionId) {
                    field.Name = "sessionId";
                    field.Type = global::Thrift.Protocol.TType.String;
                    field.ID = 1;
                    oprot.WriteFieldBegin(field);
                    oprot.WriteString(SessionId);
                    oprot.WriteFieldEnd();
                }
                oprot.WriteFieldStop();
                oprot.WriteStructEnd();
            }

            public override string ToString() {
                System.Text.StringBuilder __sb = new System.Text.StringBuilder("upgrade_args(");
                __sb.Append("SessionId: ");
                __sb.Append(SessionId);
                __sb.Append(")");
                return __sb.ToString();
            }
        }


        /// <summary>
        /// Reply body for upgrade: a string at id 0, then SessionInvalid, LicenseInvalid and
        /// EdfCallException at ids 1 to 3.
        /// </summary>
        [Serializable]
        public class upgrade_result : global::Thrift.Protocol.TBase, global::Thrift.Protocol.TAbstractBase
        {
            private string _success;
            private SessionInvalid _err;
            private LicenseInvalid _err2;
            private EdfCallException _err3;

            public string Success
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

            public LicenseInvalid Err2
            {
                get
                {
                    return _err2;
                }
                set
                {
                    __isset.err2 = true;
                    this._err2 = value;
                }
            }

            public EdfCallException Err3
            {
                get
                {
                    return _err3;
                }
                set
                {
                    __isset.err3 = true;
                    this._err3 = value;
                }
            }

            public Isset __isset;
            [Serializable]
            public struct Isset {
                public bool success;
                public bool err;
                public bool err2;
                public bool err3;
            }

            public upgrade_result()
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
                        case 0:
                            // Here id 0 is a string, not a struct or bool. A differently typed id
                            // 0 is skipped.
                            if (field.Type == global::Thrift.Protocol.TType.String) {
                                Success = iprot.ReadString();
                            } else { 
                                global::Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
                            }
                            break;
                        case 1:
                            if (field.Type == global::Thrift.Protocol.TType.Struct) {
                                Err = new SessionInvalid();
                                Err.Read(iprot);
                            } else { 
                                global::Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
                            }
                            break;
                        case 2:
                            if (field.Type == global::Thrift.Protocol.TType.Struct) {
                                // LicenseInvalid is read as its own struct, which restores its
                                // Message.
                                Err2 = new LicenseInvalid();
                                Err2.Read(iprot);
                            } else { 
                                global::Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
                            }
                            break;
                        case 3:
                            if (field.Type == global::Thrift.Protocol.TType.Struct) {
                                Err3 = new EdfCallException();
                                Err3.Read(iprot);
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
                global::Thrift.Protocol.TStruct struc = new global::Thrift.Protocol.TStruct("upgrade_result");
                oprot.WriteStructBegin(struc);
                global::Thrift.Protocol.TField field = new global::Thrift.Protocol.TField();
                // Unlike the bool results, a flagged but null Success writes nothing and also
                // blocks the error branches below it.
                if (this.__isset.success) {
                    if (Success != null) {
                        field.Name = "Success";
                        field.Type = global::Thrift.Protocol.TType.String;
                        field.ID = 0;
                        oprot.WriteFieldBegin(field);
                        oprot.WriteString(Success);
                        oprot.WriteFieldEnd();
                    }
                } else if (this.__isset.err) {
                    if (Err != null) {
                        field.Name = "Err";
                        field.Type = global::Thrift.Protocol.TType.Struct;
                        field.ID = 1;
                        oprot.WriteFieldBegin(field);
                        Err.Write(oprot);
                        oprot.WriteFieldEnd();
                    }
                } else if (this.__isset.err2) {
                    if (Err2 != null) {
                        field.Name = "Err2";
                        field.Type = global::Thrift.Protocol.TType.Struct;
                        field.ID = 2;
                        oprot.WriteFieldBegin(field);
                        Err2.Write(oprot);
                        oprot.WriteFieldEnd();
                    }
                } else if (this.__isset.err3) {
                    if (Err3 != null) {
                        field.Name = "Err3";
                        field.Type = global::Thrift.Protocol.TType.Struct;
                        field.ID = 3;
                        oprot.WriteFieldBegin(field);
                        Err3.Write(oprot);
                        oprot.WriteFieldEnd();
                    }
                }
                oprot.WriteFieldStop();
                oprot.WriteStructEnd();
            }

            public override string ToString() {
                System.Text.StringBuilder __sb = new System.Text.StringBuilder("upgrade_result(");
                __sb.Append("Success: ");
                // A null Success appends nothing, while null errors print <null>.
                __sb.Append(Success);
                __sb.Append(",Err: ");
                __sb.Append(Err== null ? "<null>" : Err.ToString());
                __sb.Append(",Err2: ");
                __sb.Append(Err2== null ? "<null>" : Err2.ToString());
                __sb.Append(",Err3: ");
                __sb.Append(Err3== null ? "<null>" : Err3.ToString());
                __sb.Append(")");
                return __sb.ToString();
            }
        }


        /// <summary>
        /// Request body for sendServerInfo: sessionId as id 1, serverVersion as id 2.
        /// </summary>
        [Serializable]
        public class sendServerInfo_args : global::Thrift.Protocol.TBase, global::Thrift.Protocol.TAbstractBase
        {
            private string _sessionId;
            private string _serverVersion;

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

            public string ServerVersion
            {
                get
                {
                    return _serverVersion;
                }
                set
                {
                    __isset.serverVersion = true;
                    this._serverVersion = value;
                }
            }

            public Isset __isset;
            [Serializable]
            public struct Isset {
                public bool sessionId;
                public bool serverVersion;
            }

            public sendServerInfo_args()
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
                                ServerVersion = iprot.ReadString();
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
                global::Thrift.Protocol.TStruct struc = new global::Thrift.Protocol.TStruct("sendServerInfo_args");
                oprot.WriteStructBegin(struc);
                global::Thrift.Protocol.TField field = new global::Thrift.Protocol.TField();
                // Each field is emitted independently, so a null session id still lets the version
                // go out as id 2.
                if (SessionId != null && __isset.sessionId) {
                    field.Name = "sessionId";
                    field.Type = global::Thrift.Protocol.TType.String;
                    field.ID = 1;
                    oprot.WriteFieldBegin(field);
                    oprot.WriteString(SessionId);
                    oprot.WriteFieldEnd();
                }
                if (ServerVersion != null && __isset.serverVersion) {
                    field.Name = "serverVersion";
                    field.Type = global::Thrift.Protocol.TType.String;
                    field.ID = 2;
                    oprot.WriteFieldBegin(field);
                    oprot.WriteString(ServerVersion);
                    oprot.WriteFieldEnd();
                }
                oprot.WriteFieldStop();
                oprot.WriteStructEnd();
            }

            public override string ToString() {
                System.Text.StringBuilder __sb = new System.Text.StringBuilder("sendServerInfo_args(");
                __sb.Append("SessionId: ");
                __sb.Append(SessionId);
                __sb.Append(",ServerVersion: ");
                __sb.Append(ServerVersion);
                __sb.Append(")");
                return __sb.ToString();
            }
        }


        /// <summary>
        /// Reply body for sendServerInfo: a bool at id 0 and SessionInvalid at id 1. Every other id
        /// is skipped on Read.
        /// </summary>
        [Serializable]
        public class sendServerInfo_result : global::Thrift.Protocol.TBase, global::Thrift.Protocol.TAbstractBase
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

            public sendServerInfo_result()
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
                        // A bool at id 0 is the answer. Anything else there is skipped and leaves
                        // Success unflagged.
                        case 0:
                            if (field.Type == global::Thrift.Protocol.TType.Bool) {
                                Success = iprot.ReadBool();
                            } else { 
                                global::Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
                            }
                            break;
                        case 1:
                            if (field.Type == global::Thrift.Protocol.TType.Struct) {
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
                global::Thrift.Protocol.TStruct struc = new global::Thrift.Protocol.TStruct("sendServerInfo_result");
                oprot.WriteStructBegin(struc);
                global::Thrift.Protocol.TField field = new global::Thrift.Protocol.TField();
                // At most one field is written, with Success taking precedence over Err.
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
                System.Text.StringBuilder __sb = new System.Text.StringBuilder("sendServerInfo_result(");
                __sb.Append("Success: ");
                // An unflagged Success still prints as False.
                __sb.Append(Success);
                __sb.Append(",Err: ");
                __sb.Append(Err== null ? "<null>" : Err.ToString());
                __sb.Append(")");
                return __sb.ToString();
            }
        }

        /// <summary>
        /// The five operations Client implements. The Client versions block for the reply and raise
        /// the declared errors as TException-derived exceptions, so code using this interface
        /// should expect those.
        /// </summary>
        public interface Iface {
            /// <summary>
            /// The only operation that takes no sessionId.
            /// </summary>
            ServerIdentity activate(string licenseIdentityJson, string serverVersion);
            bool reactivate(string sessionId, string licenseIdentityJson, string serverVersion);
            bool deactivate(string sessionId);
            string upgrade(string sessionId);
            bool sendServerInfo(string sessionId, string serverVersion);
        }
    }
}
