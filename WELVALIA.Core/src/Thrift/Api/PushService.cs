/*
 * Client side of a Thrift service with three calls: getPhoneMessages2, sendPushNotification and
 * ping. Each Client call writes a Call message holding an _args struct to the output protocol,
 * flushes the transport, then blocks while it reads the reply from the input protocol into the
 * matching _result struct. A result struct holds either a success value at field id 0 or a
 * SessionInvalid error at id 1. The recv_ step turns that into a return value or a thrown
 * exception. Iface lists the calls Client implements, and the args/result classes also read and
 * write themselves for use on the receiving side.
 */
using System;
using System.Collections.Generic;

namespace WELVALIA.Core.Thrift.Api
{
    /// <summary>
    /// Thrift service at the "PushService" endpoint: push notifications and the phones' answers.
    /// </summary>
    public class PushService
    {
        public class Client : global::System.IDisposable, Iface {
            /// <summary>
            /// The reply reader. With the one-argument constructor it is the same object as oprot_.
            /// </summary>
            protected global::Thrift.Protocol.TProtocol iprot_;
            protected global::Thrift.Protocol.TProtocol oprot_;
            /// <summary>
            /// Stamped into every outgoing message header. Nothing in Client changes it, so every
            /// call carries the same value.
            /// </summary>
            protected int seqid_;
            /// <summary>
            /// Makes Dispose(bool) release the protocols at most once.
            /// </summary>
            private bool _IsDisposed;
            /// <summary>
            /// The same protocol object is used for both reading and writing.
            /// </summary>
            public Client(global::Thrift.Protocol.TProtocol prot) : this(prot, prot)
            {
            }

            /// <summary>
            /// Stores the protocols without checks; a null one fails only when a call first uses
            /// it.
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
            /// With the one-protocol constructor both fields refer to one object, so it receives
            /// two Dispose calls in this pass. The casts require each protocol to implement
            /// IDisposable.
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
                // Set outside the disposing branch, so after any first call every later call does
                // nothing.
                _IsDisposed = true;
            }


            /// <summary>
            /// Returns the token keys and signatures the phones sent since the last call.
            /// </summary>
            public PhoneMessages2 getPhoneMessages2(string sessionId)
            {
                // The send and the receive run back to back on the calling thread. One Client
                // therefore cannot overlap calls: the next reply read must belong to this request.
                send_getPhoneMessages2(sessionId);
                return recv_getPhoneMessages2();
            }

            public void send_getPhoneMessages2(string sessionId)
            {
                // The header names the method and marks the message as a Call. The args struct
                // follows, then the message end and a flush that pushes buffered bytes to the
                // server before the recv_ step starts waiting.
                oprot_.WriteMessageBegin(new global::Thrift.Protocol.TMessage("getPhoneMessages2", global::Thrift.Protocol.TMessageType.Call, seqid_));
                getPhoneMessages2_args args = new getPhoneMessages2_args();
                args.SessionId = sessionId;
                args.Write(oprot_);
                oprot_.WriteMessageEnd();
                oprot_.Transport.Flush();
            }


            public PhoneMessages2 recv_getPhoneMessages2()
            {
                // Three outcomes. An Exception-type message is decoded as TApplicationException
                // and thrown. Otherwise the result struct is read, and its flags choose between
                // returning Success, throwing Err, or throwing MissingResult.
                global::Thrift.Protocol.TMessage msg = iprot_.ReadMessageBegin();
                if (msg.Type == global::Thrift.Protocol.TMessageType.Exception) {
                    global::Thrift.TApplicationException x = global::Thrift.TApplicationException.Read(iprot_);
                    // The message end is read before throwing, so the input protocol sits at the
                    // next message if the Client is reused.
                    iprot_.ReadMessageEnd();
                    throw x;
                }
                getPhoneMessages2_result result = new getPhoneMessages2_result();
                result.Read(iprot_);
                iprot_.ReadMessageEnd();
                // Success is checked first, so a result carrying both fields returns the value and
                // ignores Err.
                if (result.__isset.success) {
                    return result.Success;
                }
                if (result.__isset.err) {
                    // The decoded SessionInvalid struct itself is thrown, so callers catch that
                    // type directly.
                    throw result.Err;
                }
                // Reached when the reply has neither flag, for example when the server's result
                // had Success flagged but null and its Write therefore sent no field.
                throw new global::Thrift.TApplicationException(global::Thrift.TApplicationException.ExceptionType.MissingResult, "getPhoneMessages2 failed: unknown result");
            }


            /// <summary>
            /// A false result is an ordinary return value. Only SessionInvalid, a
            /// TApplicationException or MissingResult make this throw.
            /// </summary>
            public bool sendPushNotification(string sessionId, string phoneNumber, string message, string challenge, string userId)
            {
                send_sendPushNotification(sessionId, phoneNumber, message, challenge, userId);
                return recv_sendPushNotification();
            }

            public void send_sendPushNotification(string sessionId, string phoneNumber, string message, string challenge, string userId)
            {
                oprot_.WriteMessageBegin(new global::Thrift.Protocol.TMessage("sendPushNotification", global::Thrift.Protocol.TMessageType.Call, seqid_));
                // All five parameters are copied into the args struct. A null argument still
                // raises its flag, but Write leaves it off the wire, so the receiver sees that
                // field as absent.
                sendPushNotification_args args = new sendPushNotification_args();
                args.SessionId = sessionId;
                args.PhoneNumber = phoneNumber;
                args.Message = message;
                args.Challenge = challenge;
                args.UserId = userId;
                args.Write(oprot_);
                oprot_.WriteMessageEnd();
                oprot_.Transport.Flush();
            }


            /// <summary>
            /// Same sequence as recv_getPhoneMessages2, but the success value is a bool. Its flag
            /// is the only sign that an answer arrived, so false is returned rather than treated as
            /// missing.
            /// </summary>
            public bool recv_sendPushNotification()
            {
                global::Thrift.Protocol.TMessage msg = iprot_.ReadMessageBegin();
                if (msg.Type == global::Thrift.Protocol.TMessageType.Exception) {
                    global::Thrift.TApplicationException x = global::Thrift.TApplicationException.Read(iprot_);
                    iprot_.ReadMessageEnd();
                    throw x;
                }
                sendPushNotification_result result = new sendPushNotification_result();
                result.Read(iprot_);
                iprot_.ReadMessageEnd();
                // A reply that decodes to Success = false takes this branch, because Read raises
                // the flag for any Bool-typed field 0.
                if (result.__isset.success) {
                    return result.Success;
                }
                if (result.__isset.err) {
                    throw result.Err;
                }
                throw new global::Thrift.TApplicationException(global::Thrift.TApplicationException.ExceptionType.MissingResult, "sendPushNotification failed: unknown result");
            }


            /// <summary>
            /// Echoes data back.
            /// </summary>
            public string ping(string data)
            {
                // No error type is declared for ping. The only failures are a
                // TApplicationException from the server, a MissingResult, or a transport or
                // protocol error.
                send_ping(data);
                return recv_ping();
            }

            public void send_ping(string data)
            {
                // The same header-args-flush sequence as the other calls. The only field sent is
                // data at id 1.
                oprot_.WriteMessageBegin(new global::Thrift.Protocol.TMessage("ping", global::Thrift.Protocol.TMessageType.Call, seqid_));
                ping_args args = new ping_args();
                args.Data = data;
                args.Write(oprot_);
                oprot_.WriteMessageEnd();
                oprot_.Transport.Flush();
            }


            /// <summary>
            /// With no Err field to check, a reply lacking field 0 goes straight to MissingResult.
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
                // The echoed string is returned as the server sent it. It is only set when field 0
                // arrived with the String wire type.
                if (result.__isset.success) {
                    return result.Success;
                }
                throw new global::Thrift.TApplicationException(global::Thrift.TApplicationException.ExceptionType.MissingResult, "ping failed: unknown result");
            }

        }


        /// <summary>
        /// Request payload for getPhoneMessages2, with the session id at field 1. It reads as well
        /// as writes, so the side handling the call can decode what send_getPhoneMessages2 encodes.
        /// </summary>
        [Serializable]
        public class getPhoneMessages2_args : global::Thrift.Protocol.TBase, global::Thrift.Protocol.TAbstractBase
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

            public getPhoneMessages2_args()
            {
            }

            /// <summary>
            /// Only id 1 with the String wire type sets SessionId. Every other field is skipped, so
            /// an unknown extra field from a newer sender does not break decoding.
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
                global::Thrift.Protocol.TStruct struc = new global::Thrift.Protocol.TStruct("getPhoneMessages2_args");
                oprot.WriteStructBegin(struc);
                global::Thrift.Protocol.TField field = new global::Thrift.Protocol.TField();
                // A null SessionId is sent as no field at all, even though send_getPhoneMessages2
                // always calls the setter.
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
                System.Text.StringBuilder __sb = new System.Text.StringBuilder("getPhoneMessages2_args(");
                __sb.Append("SessionId: ");
                __sb.Append(SessionId);
                __sb.Append(")");
                return __sb.ToString();
            }
        }


        /// <summary>
        /// Reply payload for getPhoneMessages2: field 0 holds the PhoneMessages2 on success, and
        /// field 1 holds a SessionInvalid error.
        /// </summary>
        [Serializable]
        public class getPhoneMessages2_result : global::Thrift.Protocol.TBase, global::Thrift.Protocol.TAbstractBase
        {
            private PhoneMessages2 _success;
            private SessionInvalid _err;

            public PhoneMessages2 Success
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

            public getPhoneMessages2_result()
            {
            }

            /// <summary>
            /// If both fields arrive, both are read and both flags are raised. The Client's recv_
            /// step then prefers Success.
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
                            if (field.Type == global::Thrift.Protocol.TType.Struct) {
                                // The nested struct is created before reading, so Success is never
                                // null after this branch, even when the nested struct arrives with
                                // no fields.
                                Success = new PhoneMessages2();
                                Success.Read(iprot);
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

            /// <summary>
            /// Writes at most one field. Because of the else-if, a flagged Success hides any Err. A
            /// flagged but null value writes nothing, leaving a result the client reports as
            /// MissingResult.
            /// </summary>
            public void Write(global::Thrift.Protocol.TProtocol oprot) {
                global::Thrift.Protocol.TStruct struc = new global::Thrift.Protocol.TStruct("getPhoneMessages2_result");
                oprot.WriteStructBegin(struc);
                global::Thrift.Protocol.TField field = new global::Thrift.Protocol.TField();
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
                }
                oprot.WriteFieldStop();
                oprot.WriteStructEnd();
            }

            /// <summary>
            /// Nested structs print through their own ToString, and missing ones print as
            /// &lt;null&gt;.
            /// </summary>
            public override string ToString() {
                System.Text.StringBuilder __sb = new System.Text.StringBuilder("getPhoneMessages2_result(");
                __sb.Append("Success: ");
                __sb.Append(Success== null ? "<null>" : Success.ToString());
                __sb.Append(",Err: ");
                __sb.Append(Err== null ? "<null>" : Err.ToString());
                __sb.Append(")");
                return __sb.ToString();
            }
        }


        /// <summary>
        /// Request payload for sendPushNotification: five strings at ids 1 to 5, in the order of
        /// the Client method's parameters.
        /// </summary>
        [Serializable]
        public class sendPushNotification_args : global::Thrift.Protocol.TBase, global::Thrift.Protocol.TAbstractBase
        {
            private string _sessionId;
            private string _phoneNumber;
            private string _message;
            private string _challenge;
            private string _userId;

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

            public string PhoneNumber
            {
                get
                {
                    return _phoneNumber;
                }
                set
                {
                    __isset.phoneNumber = true;
                    this._phoneNumber = value;
                }
            }

            public string Message
            {
                get
                {
                    return _message;
                }
                set
                {
                    __isset.message = true;
                    this._message = value;
                }
            }

            public string Challenge
            {
                get
                {
                    return _challenge;
                }
                set
                {
                    __isset.challenge = true;
                    this._challenge = value;
                }
            }

            public string UserId
            {
                get
                {
                    return _userId;
                }
                set
                {
                    __isset.userId = true;
                    this._userId = value;
                }
            }

            public Isset __isset;
            [Serializable]
            public struct Isset {
                public bool sessionId;
                public bool phoneNumber;
                public bool message;
                public bool challenge;
                public bool userId;
            }

            public sendPushNotification_args()
            {
            }

            /// <summary>
            /// Each id from 1 to 5 is accepted only with the String wire type; anything else is
            /// skipped and leaves that property unset.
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
                                PhoneNumber = iprot.ReadString();
                            } else { 
                                global::Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
                            }
                            break;
                        case 3:
                            if (field.Type == global::Thrift.Protocol.TType.String) {
                                Message = iprot.ReadString();
                            } else { 
                                global::Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
                            }
                            break;
                        case 4:
                            if (field.Type == global::Thrift.Protocol.TType.String) {
                                Challenge = iprot.ReadString();
                            } else { 
                                global::Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
                            }
                            break;
                        case 5:
                            if (field.Type == global::Thrift.Protocol.TType.String) {
                                UserId = iprot.ReadString();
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
            /// Fields are emitted in id order, each only when it is flagged and non-null. For
            /// example, a call with every argument set but userId null writes ids 1 to 4 and then
            /// Stop.
            /// </summary>
            public void Write(global::Thrift.Protocol.TProtocol oprot) {
                global::Thrift.Protocol.TStruct struc = new global::Thrift.Protocol.TStruct("sendPushNotification_args");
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
                if (PhoneNumber != null && __isset.phoneNumber) {
                    field.Name = "phoneNumber";
                    field.Type = global::Thrift.Protocol.TType.String;
                    field.ID = 2;
                    oprot.WriteFieldBegin(field);
                    oprot.WriteString(PhoneNumber);
                    oprot.WriteFieldEnd();
                }
                if (Message != null && __isset.message) {
                    field.Name = "message";
                    field.Type = global::Thrift.Protocol.TType.String;
                    field.ID = 3;
                    oprot.WriteFieldBegin(field);
                    oprot.WriteString(Message);
                    oprot.WriteFieldEnd();
                }
                if (Challenge != null && __isset.challenge) {
                    field.Name = "challenge";
                    field.Type = global::Thrift.Protocol.TType.String;
                    field.ID = 4;
                    oprot.WriteFieldBegin(field);
                    oprot.WriteString(Challenge);
                    oprot.WriteFieldEnd();
                }
                if (UserId != null && __isset.userId) {
                    field.Name = "userId";
                    field.Type = global::Thrift.Protocol.TType.String;
                    field.ID = 5;
                    oprot.WriteFieldBegin(field);
                    oprot.WriteString(UserId);
                    oprot.WriteFieldEnd();
                }
                oprot.WriteFieldStop();
                oprot.WriteStructEnd();
            }

            public override string ToString() {
                System.Text.StringBuilder __sb = new System.Text.StringBuilder("sendPushNotification_args(");
                __sb.Append("SessionId: ");
                __sb.Append(SessionId);
                __sb.Append(",PhoneNumber: ");
                __sb.Append(PhoneNumber);
                __sb.Append(",Message: ");
                __sb.Append(Message);
                __sb.Append(",Challenge: ");
                __sb.Append(Challenge);
                __sb.Append(",UserId: ");
                __sb.Append(UserId);
                __sb.Append(")");
                return __sb.ToString();
            }
        }


        /// <summary>
        /// Reply payload for sendPushNotification: a bool at field 0 or a SessionInvalid at field
        /// 1.
        /// </summary>
        [Serializable]
        public class sendPushNotification_result : global::Thrift.Protocol.TBase, global::Thrift.Protocol.TAbstractBase
        {
            /// <summary>
            /// Defaults to false, which is why recv_sendPushNotification relies on __isset.success
            /// instead of this value to know that an answer came.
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

            public sendPushNotification_result()
            {
            }

            /// <summary>
            /// A Bool-typed field 0 raises the success flag even for false. This lets the client
            /// tell a false answer from a missing one.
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

            /// <summary>
            /// A flagged bool is always written, including false, because it has no null to test.
            /// Err is considered only when Success is unflagged.
            /// </summary>
            public void Write(global::Thrift.Protocol.TProtocol oprot) {
                global::Thrift.Protocol.TStruct struc = new global::Thrift.Protocol.TStruct("sendPushNotification_result");
                oprot.WriteStructBegin(struc);
                global::Thrift.Protocol.TField field = new global::Thrift.Protocol.TField();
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

            /// <summary>
            /// Success prints as False when it was never set, which is the same as an explicit
            /// false.
            /// </summary>
            public override string ToString() {
                System.Text.StringBuilder __sb = new System.Text.StringBuilder("sendPushNotification_result(");
                __sb.Append("Success: ");
                __sb.Append(Success);
                __sb.Append(",Err: ");
                __sb.Append(Err== null ? "<null>" : Err.ToString());
                __sb.Append(")");
                return __sb.ToString();
            }
        }


        /// <summary>
        /// Request payload for ping: one string at field 1 that the server is expected to echo
        /// back.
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

            /// <summary>
            /// A non-String field 1, or any other id, is skipped, leaving Data unset.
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
                // A null Data sends an empty struct, and the receiver sees Data as absent.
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
        /// Reply payload for ping: only a success string at field 0, with no error field.
        /// </summary>
        [Serializable]
        public class ping_result : global::Thrift.Protocol.TBase, global::Thrift.Protocol.TAbstractBase
        {
            private string _success;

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

            public Isset __isset;
            [Serializable]
            public struct Isset {
                public bool success;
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
                // A flagged null Success writes nothing, and the Client then reports
                // MissingResult.
                if (this.__isset.success) {
                    if (Success != null) {
                        field.Name = "Success";
                        field.Type = global::Thrift.Protocol.TType.String;
                        field.ID = 0;
                        oprot.WriteFieldBegin(field);
                        oprot.WriteString(Success);
                        oprot.WriteFieldEnd();
                    }
                }
                oprot.WriteFieldStop();
                oprot.WriteStructEnd();
            }

            /// <summary>
            /// An unset or null Success prints as nothing after the label.
            /// </summary>
            public override string ToString() {
                System.Text.StringBuilder __sb = new System.Text.StringBuilder("ping_result(");
                __sb.Append("Success: ");
                __sb.Append(Success);
                __sb.Append(")");
                return __sb.ToString();
            }
        }

        /// <summary>
        /// Client implements these three calls, and each one blocks until its reply is decoded.
        /// Code written against this interface can therefore switch between Client and another
        /// implementation without change.
        /// </summary>
        public interface Iface {
            PhoneMessages2 getPhoneMessages2(string sessionId);
            bool sendPushNotification(string sessionId, string phoneNumber, string message, string challenge, string userId);
            string ping(string data);
        }
    }
}
