/*
 * Implements the caller's side of a Thrift service with three operations: authenticate, ping and
 * sendFeedback. Client turns each call into one request message by filling the matching args
 * struct and writing it to the output protocol. It then blocks while it reads one reply from the
 * input protocol into the matching result struct. A result holds a success value, or a declared
 * error that Client throws, or neither, which Client turns into a MissingResult
 * TApplicationException. The args and result structs record which fields were assigned in an Isset
 * struct and serialize only those fields, keyed by numeric field ID.
 */
using System;
using System.Collections.Generic;

namespace WELVALIA.Core.Thrift.Api
{
    /// <summary>
    /// Thrift service at the "ClientService" endpoint: login, ping and feedback.
    /// </summary>
    public class ClientService
    {
        /// <summary>
        /// Blocking RPC stub. Every public operation is a send_ method followed by its recv_ method
        /// on the same pair of protocols. No state is kept between calls except the protocols and
        /// seqid_. Replies are matched to requests only by order, so the class is meant for one
        /// call in flight at a time.
        /// </summary>
        public class Client : global::System.IDisposable, Iface {
            protected global::Thrift.Protocol.TProtocol iprot_;
            protected global::Thrift.Protocol.TProtocol oprot_;
            /// <summary>
            /// Copied into the header of every outgoing call message. The methods shown here read
            /// it but never change it.
            /// </summary>
            protected int seqid_;
            /// <summary>
            /// Set after the first Dispose(bool) call so that later calls do not dispose the
            /// protocols again.
            /// </summary>
            private bool _IsDisposed;
            /// <summary>
            /// The same protocol object is used for both reading and writing.
            /// </summary>
            public Client(global::Thrift.Protocol.TProtocol prot) : this(prot, prot)
            {
            }

            /// <summary>
            /// Reading and writing can go through different protocol objects. The one-argument
            /// constructor passes the same object twice, so then iprot_ and oprot_ refer to one
            /// instance.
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
            /// Disposes both protocols only when called with disposing true and only the first
            /// time. _IsDisposed is set outside the guard, so even a call with disposing false
            /// marks the client as disposed, and any later call then does nothing.
            /// </summary>
            protected virtual void Dispose(bool disposing)
            {
                if (!_IsDisposed)
                {
                    if (disposing)
                    {
                        // Each protocol is null-checked on its own, so a client built with only
                        // one non-null protocol still disposes the other one.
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
            /// Logs in with the server's credentials and returns the session id the other calls take.
            /// </summary>
            public string authenticate(string apiKey, string sharedSecret, ClientVersion clientVersion)
            {
                // The request is fully written and flushed before the reply is read. Calling
                // recv_authenticate on its own, without a preceding send, would block until some
                // message arrives on the input protocol.
                send_authenticate(apiKey, sharedSecret, clientVersion);
                return recv_authenticate();
            }

            public void send_authenticate(string apiKey, string sharedSecret, ClientVersion clientVersion)
            {
                // The header carries the operation name, the Call type and seqid_. The args struct
                // follows, then the message end, which frames the request for the server.
                oprot_.WriteMessageBegin(new global::Thrift.Protocol.TMessage("authenticate", global::Thrift.Protocol.TMessageType.Call, seqid_));
                authenticate_args args = new authenticate_args();
                args.ApiKey = apiKey;
                args.SharedSecret = sharedSecret;
                args.ClientVersion = clientVersion;
                args.Write(oprot_);
                oprot_.WriteMessageEnd();
                // Flushing the transport pushes any buffered bytes to the peer. Without it the
                // server might never see the request while recv_ waits for a reply.
                oprot_.Transport.Flush();
            }


            public string recv_authenticate()
            {
                // The header's name and sequence id are not compared with the request. Whatever
                // message comes next is taken as this call's reply.
                global::Thrift.Protocol.TMessage msg = iprot_.ReadMessageBegin();
                // A reply of type Exception carries a TApplicationException instead of a result
                // struct. ReadMessageEnd runs before the throw so that the input stream stays
                // positioned at the start of the next message.
                if (msg.Type == global::Thrift.Protocol.TMessageType.Exception) {
                    global::Thrift.TApplicationException x = global::Thrift.TApplicationException.Read(iprot_);
                    iprot_.ReadMessageEnd();
                    throw x;
                }
                authenticate_result result = new authenticate_result();
                result.Read(iprot_);
                iprot_.ReadMessageEnd();
                // The success value is checked first. For example, a reply holding field 0 with
                // the string "abc" returns "abc" even if field 1 is also present.
                if (result.__isset.success) {
                    return result.Success;
                }
                // Field 1 is read as a VersionNotSupported struct and thrown as is, so that type
                // must be an exception type.
                if (result.__isset.err) {
                    throw result.Err;
                }
                // Reached when the reply struct had neither field set. This happens for an empty
                // struct, or when a field arrived with an unexpected wire type and Read skipped
                // it.
                throw new global::Thrift.TApplicationException(global::Thrift.TApplicationException.ExceptionType.MissingResult, "authenticate failed: unknown result");
            }


            /// <summary>
            /// Echoes data back.
            /// </summary>
            public string ping(string data)
            {
                // Same send-then-receive pairing as authenticate, using the ping_args and
                // ping_result structs.
                send_ping(data);
                return recv_ping();
            }

            public void send_ping(string data)
            {
                oprot_.WriteMessageBegin(new global::Thrift.Protocol.TMessage("ping", global::Thrift.Protocol.TMessageType.Call, seqid_));
                ping_args args = new ping_args();
                args.Data = data;
                args.Write(oprot_);
                oprot_.WriteMessageEnd();
                oprot_.Transport.Flush();
            }


            /// <summary>
            /// Mirrors recv_authenticate. If the server sends field 0 with a type other than
            /// String, ping_result.Read skips it, leaving success unset, and this method throws
            /// MissingResult.
            /// </summary>
            public string recv_ping()
            {
                global::Thrift.Protocol.TMessage msg = iprot_.ReadMessageBegin();
                if (msg.Type == global::Thrift.Protocol.TMessageType.Exception) {
                    global::Thrift.TApplicationException x = global::Thrift.TApplicationException.Read(iprot_);
                    iprot_.ReadMessageEnd();
                    throw x;
                }
                ping_result result = new ping_result();
                result.Read(iprot_);
                iprot_.ReadMessageEnd();
                if (result.__isset.success) {
                    return result.Success;
                }
                if (result.__isset.err) {
                    // A declared error here is read into a VersionNotSupported, the same type
                    // authenticate uses.
                    throw result.Err;
                }
                throw new global::Thrift.TApplicationException(global::Thrift.TApplicationException.ExceptionType.MissingResult, "ping failed: unknown result");
            }


            /// <summary>
            /// Returns the server's bool. A false reply still counts as a success and is returned,
            /// not thrown.
            /// </summary>
            public bool sendFeedback(string sessionId, string text, string email)
            {
                send_sendFeedback(sessionId, text, email);
                return recv_sendFeedback();
            }

            public void send_sendFeedback(string sessionId, string text, string email)
            {
                oprot_.WriteMessageBegin(new global::Thrift.Protocol.TMessage("sendFeedback", global::Thrift.Protocol.TMessageType.Call, seqid_));
                sendFeedback_args args = new sendFeedback_args();
                args.SessionId = sessionId;
                args.Text = text;
                args.Email = email;
                args.Write(oprot_);
                oprot_.WriteMessageEnd();
                oprot_.Transport.Flush();
            }


            /// <summary>
            /// A SessionInvalid in field 1 is thrown to the caller. Any other failure follows the
            /// same Exception-message and MissingResult paths as the other recv_ methods.
            /// </summary>
            public bool recv_sendFeedback()
            {
                global::Thrift.Protocol.TMessage msg = iprot_.ReadMessageBegin();
                if (msg.Type == global::Thrift.Protocol.TMessageType.Exception) {
                    global::Thrift.TApplicationException x = global::Thrift.TApplicationException.Read(iprot_);
                    iprot_.ReadMessageEnd();
                    throw x;
                }
                sendFeedback_result result = new sendFeedback_result();
                result.Read(iprot_);
                iprot_.ReadMessageEnd();
                // Success is a bool, so its presence is known only through __isset.success, never
                // through a null check.
                if (result.__isset.success) {
                    return result.Success;
                }
                if (result.__isset.err) {
                    throw result.Err;
                }
                throw new global::Thrift.TApplicationException(global::Thrift.TApplicationException.ExceptionType.MissingResult, "sendFeedback failed: unknown result");
            }

        }


        /// <summary>
        /// Request payload for authenticate: field 1 apiKey (string), field 2 sharedSecret
        /// (string), field 3 clientVersion (struct). Every field is optional on the wire and is
        /// sent only when it was assigned and is non-null.
        /// </summary>
        [Serializable]
        public class authenticate_args : global::Thrift.Protocol.TBase, global::Thrift.Protocol.TAbstractBase
        {
            private string _apiKey;
            private string _sharedSecret;
            private ClientVersion _clientVersion;

            public string ApiKey
            {
                get
                {
                    return _apiKey;
                }
                set
                {
                    // Assigning through the property marks the field as set even when the value is
                    // null. Write still leaves out null values.
                    __isset.apiKey = true;
                    this._apiKey = value;
                }
            }

            public string SharedSecret
            {
                get
                {
                    return _sharedSecret;
                }
                set
                {
                    __isset.sharedSecret = true;
                    this._sharedSecret = value;
                }
            }

            public ClientVersion ClientVersion
            {
                get
                {
                    return _clientVersion;
                }
                set
                {
                    __isset.clientVersion = true;
                    this._clientVersion = value;
                }
            }

            /// <summary>
            /// Public value-type field whose flags all start false. Code that assigns the backing
            /// fields directly, or clears these flags, changes what Write emits.
            /// </summary>
            public Isset __isset;
            [Serializable]
            public struct Isset {
                public bool apiKey;
                public bool sharedSecret;
                public bool clientVersion;
            }

            public authenticate_args()
            {
            }

            /// <summary>
            /// Reads fields until the Stop marker. Fields may arrive in any order, and a repeated
            /// ID overwrites the earlier value. Fields never seen keep their null values and unset
            /// flags.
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
                    // Each known ID is accepted only with its expected wire type. A mismatch is
                    // skipped as a whole value, so the stream stays aligned for the next field.
                    switch (field.ID)
                    {
                        case 1:
                            if (field.Type == global::Thrift.Protocol.TType.String) {
                                ApiKey = iprot.ReadString();
                            } else { 
                                global::Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
                            }
                            break;
                        case 2:
                            if (field.Type == global::Thrift.Protocol.TType.String) {
                                SharedSecret = iprot.ReadString();
                            } else { 
                                global::Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
                            }
                            break;
                        case 3:
                            if (field.Type == global::Thrift.Protocol.TType.Struct) {
                                // A fresh ClientVersion is created before it reads itself, so no
                                // data from an earlier Read carries over into this field.
                                ClientVersion = new ClientVersion();
                                ClientVersion.Read(iprot);
                            } else { 
                                global::Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
                            }
                            break;
                        // Unknown field IDs are skipped, which lets a reader accept structs that
                        // carry fields it does not know.
                        default: 
                            global::Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
                            break;
                    }
                    iprot.ReadFieldEnd();
                }
                iprot.ReadStructEnd();
            }

            /// <summary>
            /// Writes the fields in ID order 1, 2, 3 and ends with a Stop marker. A single TField
            /// object is reused, and its name, type and ID are overwritten for each field before it
            /// is written.
            /// </summary>
            public void Write(global::Thrift.Protocol.TProtocol oprot) {
                global::Thrift.Protocol.TStruct struc = new global::Thrift.Protocol.TStruct("authenticate_args");
                oprot.WriteStructBegin(struc);
                global::Thrift.Protocol.TField field = new global::Thrift.Protocol.TField();
                // Both conditions must hold. A value set to null is marked set but is still left
                // out, and a value never assigned is also left out.
                if (ApiKey != null && __isset.apiKey) {
                    field.Name = "apiKey";
                    field.Type = global::Thrift.Protocol.TType.String;
                    field.ID = 1;
                    oprot.WriteFieldBegin(field);
                    oprot.WriteString(ApiKey);
                    oprot.WriteFieldEnd();
                }
                if (SharedSecret != null && __isset.sharedSecret) {
                    field.Name = "sharedSecret";
                    field.Type = global::Thrift.Protocol.TType.String;
                    field.ID = 2;
                    oprot.WriteFieldBegin(field);
                    oprot.WriteString(SharedSecret);
                    oprot.WriteFieldEnd();
                }
                if (ClientVersion != null && __isset.clientVersion) {
                    field.Name = "clientVersion";
                    field.Type = global::Thrift.Protocol.TType.Struct;
                    field.ID = 3;
                    oprot.WriteFieldBegin(field);
                    ClientVersion.Write(oprot);
                    oprot.WriteFieldEnd();
                }
                // The Stop marker is what ends the field loop in a reader's Read. Without it the
                // peer would keep reading into whatever follows.
                oprot.WriteFieldStop();
                oprot.WriteStructEnd();
            }

            /// <summary>
            /// Null string fields add nothing after their label, because StringBuilder.Append
            /// ignores a null string. Only the struct field prints "&lt;null&gt;".
            /// </summary>
            public override string ToString() {
                System.Text.StringBuilder __sb = new System.Text.StringBuilder("authenticate_args(");
                __sb.Append("ApiKey: ");
                __sb.Append(ApiKey);
                __sb.Append(",SharedSecret: ");
                __sb.Append(SharedSecret);
                __sb.Append(",ClientVersion: ");
                __sb.Append(ClientVersion== null ? "<null>" : ClientVersion.ToString());
                __sb.Append(")");
                return __sb.ToString();
            }
        }


        /// <summary>
        /// Reply payload for authenticate. Field 0 holds the success string and field 1 holds a
        /// VersionNotSupported error. Client.recv_authenticate treats whichever flag is set as the
        /// outcome.
        /// </summary>
        [Serializable]
        public class authenticate_result : global::Thrift.Protocol.TBase, global::Thrift.Protocol.TAbstractBase
        {
            private string _success;
            private VersionNotSupported _err;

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

            public VersionNotSupported Err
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

            public authenticate_result()
            {
            }

            /// <summary>
            /// The same skip-on-mismatch loop as the args structs, but with IDs 0 and 1. A reply
            /// with both fields present leaves both flags set.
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
                        case 0:
                            if (field.Type == global::Thrift.Protocol.TType.String) {
                                Success = iprot.ReadString();
                            } else { 
                                global::Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
                            }
                            break;
                        case 1:
                            if (field.Type == global::Thrift.Protocol.TType.Struct) {
                                Err = new VersionNotSupported();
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

            /// <summary>
            /// At most one field is written: success if its flag is set, otherwise err. A set but
            /// null Success writes no field at all and does not fall back to Err, so the reply
            /// would be read as MissingResult.
            /// </summary>
            public void Write(global::Thrift.Protocol.TProtocol oprot) {
                global::Thrift.Protocol.TStruct struc = new global::Thrift.Protocol.TStruct("authenticate_result");
                oprot.WriteStructBegin(struc);
                global::Thrift.Protocol.TField field = new global::Thrift.Protocol.TField();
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
                }
                oprot.WriteFieldStop();
                oprot.WriteStructEnd();
            }

            public override string ToString() {
                System.Text.StringBuilder __sb = new System.Text.StringBuilder("authenticate_result(");
                __sb.Append("Success: ");
                __sb.Append(Success);
                __sb.Append(",Err: ");
                __sb.Append(Err== null ? "<null>" : Err.ToString());
                __sb.Append(")");
                return __sb.ToString();
            }
        }


        /// <summary>
        /// Request payload for ping, with a single string field, ID 1.
        /// </summary>
        [Serializable]
        public class ping_args : global::Thrift.Protocol.TBase, global::Thrift.Protocol.TAbstractBase
        {
            private string _data;

            public string Data
            {
                get
                {
                    return _data;
                }
                set
                {
                    __isset.data = true;
                    this._data = value;
                }
            }

            public Isset __isset;
            [Serializable]
            public struct Isset {
                public bool data;
            }

            public ping_args()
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
                                Data = iprot.ReadString();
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
                global::Thrift.Protocol.TStruct struc = new global::Thrift.Protocol.TStruct("ping_args");
                oprot.WriteStructBegin(struc);
                global::Thrift.Protocol.TField field = new global::Thrift.Protocol.TField();
                // A null or unassigned Data produces a struct with only the Stop marker.
                if (Data != null && __isset.data) {
                    field.Name = "data";
                    field.Type = global::Thrift.Protocol.TType.String;
                    field.ID = 1;
                    oprot.WriteFieldBegin(field);
                    oprot.WriteString(Data);
                    oprot.WriteFieldEnd();
                }
                oprot.WriteFieldStop();
                oprot.WriteStructEnd();
            }

            public override string ToString() {
                System.Text.StringBuilder __sb = new System.Text.StringBuilder("ping_args(");
                __sb.Append("Data: ");
                __sb.Append(Data);
                __sb.Append(")");
                return __sb.ToString();
            }
        }


        /// <summary>
        /// Reply payload for ping. Its shape matches authenticate_result: a string success in field
        /// 0 and a VersionNotSupported error in field 1.
        /// </summary>
        [Serializable]
        public class ping_result : global::Thrift.Protocol.TBase, global::Thrift.Protocol.TAbstractBase
        {
            private string _success;
            private VersionNotSupported _err;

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

            public VersionNotSupported Err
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

            public ping_result()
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
                            if (field.Type == global::Thrift.Protocol.TType.String) {
                                Success = iprot.ReadString();
                            } else { 
                                global::Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
                            }
                            break;
                        case 1:
                            if (field.Type == global::Thrift.Protocol.TType.Struct) {
                                // The error struct is read in place after it is created, and
                                // assigning it through Err sets the err flag.
                                Err = new VersionNotSupported();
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
                global::Thrift.Protocol.TStruct struc = new global::Thrift.Protocol.TStruct("ping_result");
                oprot.WriteStructBegin(struc);
                global::Thrift.Protocol.TField field = new global::Thrift.Protocol.TField();
                // Success takes precedence over Err, and a null Success writes neither field.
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
                }
                oprot.WriteFieldStop();
                oprot.WriteStructEnd();
            }

            public override string ToString() {
                System.Text.StringBuilder __sb = new System.Text.StringBuilder("ping_result(");
                __sb.Append("Success: ");
                __sb.Append(Success);
                __sb.Append(",Err: ");
                __sb.Append(Err== null ? "<null>" : Err.ToString());
                __sb.Append(")");
                return __sb.ToString();
            }
        }


        /// <summary>
        /// Request payload for sendFeedback. It has three string fields: sessionId (ID 1), text (ID
        /// 2) and email (ID 3).
        /// </summary>
        [Serializable]
        public class sendFeedback_args : global::Thrift.Protocol.TBase, global::Thrift.Protocol.TAbstractBase
        {
            private string _sessionId;
            private string _text;
            private string _email;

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

            public string Text
            {
                get
                {
                    return _text;
                }
                set
                {
                    __isset.text = true;
                    this._text = value;
                }
            }

            public string Email
            {
                get
                {
                    return _email;
                }
                set
                {
                    __isset.email = true;
                    this._email = value;
                }
            }

            public Isset __isset;
            [Serializable]
            public struct Isset {
                public bool sessionId;
                public bool text;
                public bool email;
            }

            public sendFeedback_args()
            {
            }

            /// <summary>
            /// Strings only: any of the three IDs arriving with a non-String type is skipped, and
            /// that property stays unset.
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
                                Text = iprot.ReadString();
                            } else { 
                                global::Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
                            }
                            break;
                        case 3:
                            if (field.Type == global::Thrift.Protocol.TType.String) {
                                Email = iprot.ReadString();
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
                global::Thrift.Protocol.TStruct struc = new global::Thrift.Protocol.TStruct("sendFeedback_args");
                oprot.WriteStructBegin(struc);
                global::Thrift.Protocol.TField field = new global::Thrift.Protocol.TField();
                // Each field is written only if it is assigned and non-null, so a caller that
                // passes null for email sends just fields 1 and 2.
                if (SessionId != null && __isset.sessionId) {
                    field.Name = "sessionId";
                    field.Type = global::Thrift.Protocol.TType.String;
                    field.ID = 1;
                    oprot.WriteFieldBegin(field);
                    oprot.WriteString(SessionId);
                    oprot.WriteFieldEnd();
                }
                if (Text != null && __isset.text) {
                    field.Name = "text";
                    field.Type = global::Thrift.Protocol.TType.String;
                    field.ID = 2;
                    oprot.WriteFieldBegin(field);
                    oprot.WriteString(Text);
                    oprot.WriteFieldEnd();
                }
                if (Email != null && __isset.email) {
                    field.Name = "email";
                    field.Type = global::Thrift.Protocol.TType.String;
                    field.ID = 3;
                    oprot.WriteFieldBegin(field);
                    oprot.WriteString(Email);
                    oprot.WriteFieldEnd();
                }
                oprot.WriteFieldStop();
                oprot.WriteStructEnd();
            }

            public override string ToString() {
                System.Text.StringBuilder __sb = new System.Text.StringBuilder("sendFeedback_args(");
                __sb.Append("SessionId: ");
                __sb.Append(SessionId);
                __sb.Append(",Text: ");
                __sb.Append(Text);
                __sb.Append(",Email: ");
                __sb.Append(Email);
                __sb.Append(")");
                return __sb.ToString();
            }
        }


        /// <summary>
        /// Reply payload for sendFeedback, with a bool success in field 0 and a SessionInvalid
        /// error in field 1.
        /// </summary>
        [Serializable]
        public class sendFeedback_result : global::Thrift.Protocol.TBase, global::Thrift.Protocol.TAbstractBase
        {
            /// <summary>
            /// Defaults to false. Whether false was actually received can only be told from
            /// __isset.success.
            /// </summary>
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

            public sendFeedback_result()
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
                            // Accepted only with the Bool wire type. Any other type in field 0 is
                            // skipped, and success stays unset.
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
                global::Thrift.Protocol.TStruct struc = new global::Thrift.Protocol.TStruct("sendFeedback_result");
                oprot.WriteStructBegin(struc);
                global::Thrift.Protocol.TField field = new global::Thrift.Protocol.TField();
                // Because bool cannot be null, a set flag always writes field 0. Setting Success
                // to false therefore still sends an explicit false and suppresses Err.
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
                System.Text.StringBuilder __sb = new System.Text.StringBuilder("sendFeedback_result(");
                __sb.Append("Success: ");
                // The bool is appended in .NET's text form, so the output reads "True" or "False"
                // even when the flag is unset.
                __sb.Append(Success);
                __sb.Append(",Err: ");
                __sb.Append(Err== null ? "<null>" : Err.ToString());
                __sb.Append(")");
                return __sb.ToString();
            }
        }

        /// <summary>
        /// The operation contract Client implements. Each method takes plain values and returns the
        /// unwrapped success value, raising declared errors as exceptions.
        /// </summary>
        public interface Iface {
            string authenticate(string apiKey, string sharedSecret, ClientVersion clientVersion);
            string ping(string data);
            bool sendFeedback(string sessionId, string text, string email);
        }
    }
}
