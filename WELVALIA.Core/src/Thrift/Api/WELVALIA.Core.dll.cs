/*
 * Defines a Thrift RPC service for sending SMS messages and querying their status, a Thrift
 * exception type, and an in-memory store of push signature data keyed by id. On the calling side,
 * Client writes a Call message holding an argument struct, flushes it, and then reads a Reply
 * whose result struct carries either a value or one declared exception. On the serving side,
 * Processor reads one message, finds a handler by method name, runs it against an Iface
 * implementation, and writes back a Reply with the same sequence id. Each argument and result
 * struct keeps an Isset record that its setters fill and that Write consults, so only assigned
 * fields reach the wire. Every send_ call must be followed by its matching recv_ call on the same
 * Client before another call starts.
 */
using System;
using System.Collections.Generic;
using NLog;

namespace WELVALIA.Core.Thrift.Api
{
    /// <summary>
    /// Groups the client, the server-side processor, the wire structs and the service contract for
    /// the two SMS operations under one outer type.
    /// </summary>
    public class SmsService 
    {
        /// <summary>
        /// Implements Iface, so callers can use it like a local service while every call becomes a
        /// blocking round-trip. recv_ methods take whatever message arrives next and never compare
        /// its name or sequence id with the request, so calls on one Client must not overlap.
        /// </summary>
        public class Client : global::System.IDisposable, Iface {
            protected global::Thrift.Protocol.TProtocol iprot_;
            protected global::Thrift.Protocol.TProtocol oprot_;
            /// <summary>
            /// Written into the header of each Call message; the Processor copies the value it
            /// receives into its Reply header.
            /// </summary>
            protected int seqid_;
            /// <summary>
            /// Makes the second and later Dispose calls do nothing, so the protocols are not
            /// released twice through this instance.
            /// </summary>
            private bool _IsDisposed;
            /// <summary>
            /// Uses one protocol object for both directions. This suits a single two-way transport
            /// where requests and replies travel over the same connection.
            /// </summary>
            public Client(global::Thrift.Protocol.TProtocol prot) : this(prot, prot)
            {
            }
            
            /// <summary>
            /// Accepts separate protocols for reading and writing. Neither is checked for null; a
            /// null protocol only fails when the first call or Dispose touches it.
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
            /// <summary>
            /// Releases both protocols. No finalizer is shown, so within this code Dispose(false)
            /// is only reached from a subclass.
            /// </summary>
            public void Dispose()
            {
                Dispose(true);
            }
      /// <summary>
      /// Protocols are released only when disposing is true and the object is not yet disposed.
      /// After this runs, further calls leave the protocols alone.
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
        // The flag is set even when disposing is false. A later Dispose(true) then skips releasing
        // the protocols.
        _IsDisposed = true;
      }
      
      
                /// <summary>
                /// Returns the service's string result. It throws SessionInvalid,
                /// InsufficientSmsCredits or LicenseExpired when the server reports one of them,
                /// and TApplicationException for a server-side protocol failure or an empty result.
                /// </summary>
                public string sendSms(string sessionId, string phoneNumber, string message)
            {
                send_sendSms(sessionId, phoneNumber, message);
                return recv_sendSms();
            }

            /// <summary>
            /// Emits a Call header named "sendSms" and then the argument struct with field ids 1 to
            /// 3. A null argument is left out by sendSms_args.Write, so the server sees that field
            /// as unset and gets null.
            /// </summary>
            public void send_sendSms(string sessionId, string phoneNumber, string message)
            {
                oprot_.WriteMessageBegin(new global::Thrift.Protocol.TMessage("sendSms", global::Thrift.Protocol.TMessageType.Call, seqid_));
                sendSms_args args = new sendSms_args();
                args.SessionId = sessionId;
                args.PhoneNumber = phoneNumber;
                args.Message = message;
                args.Write(oprot_);
                oprot_.WriteMessageEnd();
                // Pushes any buffered bytes to the peer. Without the flush, a buffered transport
                // could still hold the request while recv_sendSms waits for the reply.
                oprot_.Transport.Flush();
            }


            /// <summary>
            /// Checks the outcomes in a fixed order: a transport-level Exception message, then
            /// success, then each declared exception, and last a MissingResult error.
            /// </summary>
            public string recv_sendSms()
            {
                global::Thrift.Protocol.TMessage msg = iprot_.ReadMessageBegin();
                // An Exception message means the server could not produce a result struct, for
                // example because the method name was unknown. ReadMessageEnd runs before the
                // throw so that the input stream stays aligned on message boundaries.
                if (msg.Type == global::Thrift.Protocol.TMessageType.Exception) {
                    global::Thrift.TApplicationException x = global::Thrift.TApplicationException.Read(iprot_);
                    iprot_.ReadMessageEnd();
                    throw x;
                }
                sendSms_result result = new sendSms_result();
                result.Read(iprot_);
                iprot_.ReadMessageEnd();
                // Success wins if the stream set several fields. A null return on the server side
                // writes no field 0, so no flag is set here and the call ends in the MissingResult
                // exception below.
                if (result.__isset.success) {
                    return result.Success;
                }
                if (result.__isset.err) {
                    throw result.Err;
                }
                if (result.__isset.err2) {
                    throw result.Err2;
                }
                if (result.__isset.err3) {
                    throw result.Err3;
                }
                // Reached when the reply held none of the known field ids, or held only fields
                // with unexpected types that Read skipped.
                throw new global::Thrift.TApplicationException(global::Thrift.TApplicationException.ExceptionType.MissingResult, "sendSms failed: unknown result");
            }

            /// <summary>
            /// Same round-trip as sendSms, but SessionInvalid is the only declared exception it can
            /// rethrow.
            /// </summary>
            public string queryStatus(string sessionId, string smsId)
            {
                send_queryStatus(sessionId, smsId);
                return recv_queryStatus();
            }

            /// <summary>
            /// Writes a "queryStatus" Call header with SessionId as field 1 and SmsId as field 2,
            /// then flushes so the reply can arrive.
            /// </summary>
            public void send_queryStatus(string sessionId, string smsId)
            {
                oprot_.WriteMessageBegin(new global::Thrift.Protocol.TMessage("queryStatus", global::Thrift.Protocol.TMessageType.Call, seqid_));
                queryStatus_args args = new queryStatus_args();
                args.SessionId = sessionId;
                args.SmsId = smsId;
                args.Write(oprot_);
                oprot_.WriteMessageEnd();
                oprot_.Transport.Flush();
            }


            /// <summary>
            /// Mirrors recv_sendSms with a single declared exception. Any result without field 0 or
            /// field 1 ends in MissingResult.
            /// </summary>
            public string recv_queryStatus()
            {
                global::Thrift.Protocol.TMessage msg = iprot_.ReadMessageBegin();
                if (msg.Type == global::Thrift.Protocol.TMessageType.Exception) {
                    global::Thrift.TApplicationException x = global::Thrift.TApplicationException.Read(iprot_);
                    iprot_.ReadMessageEnd();
                    throw x;
                }
                queryStatus_result result = new queryStatus_result();
                result.Read(iprot_);
                iprot_.ReadMessageEnd();
                if (result.__isset.success) {
                    return result.Success;
                }
                if (result.__isset.err) {
                    throw result.Err;
                }
                throw new global::Thrift.TApplicationException(global::Thrift.TApplicationException.ExceptionType.MissingResult, "queryStatus failed: unknown result");
            }

        }
        /// <summary>
        /// Server-side dispatcher: each Process call consumes exactly one request message from
        /// iprot and writes exactly one response to oprot. The only exception is an unexpected
        /// exception thrown by the handler, in which case nothing is written.
        /// </summary>
        public class Processor : global::Thrift.TProcessor {
            public Processor(Iface iface)
            {
                iface_ = iface;
                // The keys must match the method names that Client writes into its Call headers. A
                // name missing from the map is answered with an UnknownMethod exception.
                processMap_["sendSms"] = sendSms_Process;
                processMap_["queryStatus"] = queryStatus_Process;
            }

            /// <summary>
            /// Each handler receives the sequence id from the incoming header so it can echo it in
            /// the Reply.
            /// </summary>
            protected delegate void ProcessFunction(int seqid, global::Thrift.Protocol.TProtocol iprot, global::Thrift.Protocol.TProtocol oprot);
            private Iface iface_;
            protected System.Collections.Generic.Dictionary<string, ProcessFunction> processMap_ = new System.Collections.Generic.Dictionary<string, ProcessFunction>();

            /// <summary>
            /// Returns false only when an IOException occurs, which signals that the transport
            /// failed. Unknown methods and handled calls both return true. Exceptions other than
            /// IOException, including undeclared ones thrown by the service, propagate to the
            /// caller.
            /// </summary>
            public bool Process(global::Thrift.Protocol.TProtocol iprot, global::Thrift.Protocol.TProtocol oprot)
            {
                try
                {
                    global::Thrift.Protocol.TMessage msg = iprot.ReadMessageBegin();
                    ProcessFunction fn;
                    processMap_.TryGetValue(msg.Name, out fn);
                    if (fn == null) {
                        // Skips the unread argument struct and closes the incoming message, so the
                        // next Process call starts at the next message. The reply reuses the
                        // request's name and sequence id, and a Client's recv_ method turns it
                        // into a TApplicationException.
                        global::Thrift.Protocol.TProtocolUtil.Skip(iprot, global::Thrift.Protocol.TType.Struct);
                        iprot.ReadMessageEnd();
                        global::Thrift.TApplicationException x = new global::Thrift.TApplicationException (global::Thrift.TApplicationException.ExceptionType.UnknownMethod, "Invalid method name: '" + msg.Name + "'");
                        oprot.WriteMessageBegin(new global::Thrift.Protocol.TMessage(msg.Name, global::Thrift.Protocol.TMessageType.Exception, msg.SeqID));
                        x.Write(oprot);
                        oprot.WriteMessageEnd();
                        oprot.Transport.Flush();
                        return true;
                    }
                    fn(msg.SeqID, iprot, oprot);
                }
                catch (System.IO.IOException)
                {
                    return false;
                }
                return true;
            }

            /// <summary>
            /// Reads and closes the whole request before calling the service, so the input is
            /// consumed even if the call throws. Each declared exception is stored in its own
            /// result field and sent back as a normal Reply. Any other exception escapes before a
            /// reply is written.
            /// </summary>
            public void sendSms_Process(int seqid, global::Thrift.Protocol.TProtocol iprot, global::Thrift.Protocol.TProtocol oprot)
            {
                sendSms_args args = new sendSms_args();
                args.Read(iprot);
                iprot.ReadMessageEnd();
                sendSms_result result = new sendSms_result();
                try {
                    result.Success = iface_.sendSms(args.SessionId, args.PhoneNumber, args.Message);
                } catch (SessionInvalid err) {
                    result.Err = err;
                } catch (InsufficientSmsCredits err2) {
                    result.Err2 = err2;
                } catch (LicenseExpired err3) {
                    result.Err3 = err3;
                }
                // A declared error is still sent with message type Reply, not Exception. The
                // client tells an error from a success only by which result field is set.
                oprot.WriteMessageBegin(new global::Thrift.Protocol.TMessage("sendSms", global::Thrift.Protocol.TMessageType.Reply, seqid)); 
                result.Write(oprot);
                oprot.WriteMessageEnd();
                oprot.Transport.Flush();
            }

            /// <summary>
            /// Same flow as sendSms_Process, with SessionInvalid as the only exception converted
            /// into a reply field.
            /// </summary>
            public void queryStatus_Process(int seqid, global::Thrift.Protocol.TProtocol iprot, global::Thrift.Protocol.TProtocol oprot)
            {
                queryStatus_args args = new queryStatus_args();
                args.Read(iprot);
                iprot.ReadMessageEnd();
                queryStatus_result result = new queryStatus_result();
                try {
                    result.Success = iface_.queryStatus(args.SessionId, args.SmsId);
                } catch (SessionInvalid err) {
                    result.Err = err;
                }
                oprot.WriteMessageBegin(new global::Thrift.Protocol.TMessage("queryStatus", global::Thrift.Protocol.TMessageType.Reply, seqid)); 
                result.Write(oprot);
                oprot.WriteMessageEnd();
                oprot.Transport.Flush();
            }

        }


        /// <summary>
        /// Argument struct for sendSms on the wire: SessionId is field 1, PhoneNumber field 2 and
        /// Message field 3, all strings.
        /// </summary>
        [Serializable]
        public class sendSms_args : global::Thrift.Protocol.TBase, global::Thrift.Protocol.TAbstractBase
        {
            private string _sessionId;
            private string _phoneNumber;
            private string _message;

            /// <summary>
            /// Every setter also raises the matching Isset flag, even when it assigns null. Write
            /// still leaves a null value out.
            /// </summary>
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


            /// <summary>
            /// A new instance has every flag false. In the shown code, flags become true only
            /// through the property setters, either on direct assignment or during Read.
            /// </summary>
            public Isset __isset;
            [Serializable]
            public struct Isset {
                public bool sessionId;
                public bool phoneNumber;
                public bool message;
            }

            /// <summary>
            /// Reads fields until the Stop marker. A field is accepted only when both its id and
            /// its type match. Other fields are skipped, so extra or mistyped fields from the peer
            /// do not break parsing. Fields that never appear stay null with their flag false, and
            /// a repeated id overwrites the earlier value.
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
                        default: 
                            global::Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
                            break;
                    }
                    iprot.ReadFieldEnd();
                }
                iprot.ReadStructEnd();
            }

            /// <summary>
            /// Writes each field only when it is both non-null and flagged as set. The single
            /// TField instance is reused, and its name, type and id are overwritten before each
            /// field.
            /// </summary>
            public void Write(global::Thrift.Protocol.TProtocol oprot) {
                global::Thrift.Protocol.TStruct struc = new global::Thrift.Protocol.TStruct("sendSms_args");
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
                // The Stop marker is what ends the peer's Read loop. Without it, the reader would
                // go on consuming the next message as fields.
                oprot.WriteFieldStop();
                oprot.WriteStructEnd();
            }

            /// <summary>
            /// StringBuilder.Append treats a null string as empty. An unset field therefore shows
            /// as nothing after its label, for example "sendSms_args(SessionId: ,PhoneNumber: ...".
            /// </summary>
            public override string ToString() {
                System.Text.StringBuilder __sb = new System.Text.StringBuilder("sendSms_args(");
                __sb.Append("SessionId: ");
                __sb.Append(SessionId);
                __sb.Append(",PhoneNumber: ");
                __sb.Append(PhoneNumber);
                __sb.Append(",Message: ");
                __sb.Append(Message);
                __sb.Append(")");
                return __sb.ToString();
            }

        }


        /// <summary>
        /// Result struct for sendSms. Field 0 carries the string result, and fields 1 to 3 carry
        /// SessionInvalid, InsufficientSmsCredits and LicenseExpired as nested structs.
        /// </summary>
        [Serializable]
        public class sendSms_result : global::Thrift.Protocol.TBase, global::Thrift.Protocol.TAbstractBase
        {
            private string _success;
            private SessionInvalid _err;
            private InsufficientSmsCredits _err2;
            private LicenseExpired _err3;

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

            public InsufficientSmsCredits Err2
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

            public LicenseExpired Err3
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


            /// <summary>
            /// Used by recv_sendSms to tell which outcome arrived, and by Write to choose the one
            /// field it sends.
            /// </summary>
            public Isset __isset;
            [Serializable]
            public struct Isset {
                public bool success;
                public bool err;
                public bool err2;
                public bool err3;
            }

            /// <summary>
            /// Each exception field is created fresh and filled by its own Read, which consumes the
            /// nested struct up to its Stop marker.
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
                                Err = new SessionInvalid();
                                Err.Read(iprot);
                            } else { 
                                global::Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
                            }
                            break;
                        case 2:
                            if (field.Type == global::Thrift.Protocol.TType.Struct) {
                                Err2 = new InsufficientSmsCredits();
                                Err2.Read(iprot);
                            } else { 
                                global::Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
                            }
                            break;
                        case 3:
                            if (field.Type == global::Thrift.Protocol.TType.Struct) {
                                Err3 = new LicenseExpired();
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

            /// <summary>
            /// The else-if chain writes at most one field, in the order success, err, err2, err3.
            /// If a higher flag is set but its value is null, no field is written and lower fields
            /// are not considered. For example, success set to null together with err set produces
            /// an empty struct.
            /// </summary>
            public void Write(global::Thrift.Protocol.TProtocol oprot) {
                global::Thrift.Protocol.TStruct struc = new global::Thrift.Protocol.TStruct("sendSms_result");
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

            /// <summary>
            /// Exception fields print as "&lt;null&gt;" when absent, while a missing Success
            /// appends as an empty string.
            /// </summary>
            public override string ToString() {
                System.Text.StringBuilder __sb = new System.Text.StringBuilder("sendSms_result(");
                __sb.Append("Success: ");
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
        /// Argument struct for queryStatus on the wire: SessionId is field 1 and SmsId is field 2,
        /// both strings.
        /// </summary>
        [Serializable]
        public class queryStatus_args : global::Thrift.Protocol.TBase, global::Thrift.Protocol.TAbstractBase
        {
            private string _sessionId;
            private string _smsId;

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

            public string SmsId
            {
                get
                {
                    return _smsId;
                }
                set
                {
                    __isset.smsId = true;
                    this._smsId = value;
                }
            }


            /// <summary>
            /// Flags start false and are raised only by the property setters. Write needs both the
            /// flag and a non-null value before it emits a field.
            /// </summary>
            public Isset __isset;
            [Serializable]
            public struct Isset {
                public bool sessionId;
                public bool smsId;
            }

            /// <summary>
            /// Same parsing rules as sendSms_args.Read: an id with the wrong type, or an unknown
            /// id, is skipped, and absent fields remain null.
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
                                SmsId = iprot.ReadString();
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
            /// Leaves out null or unflagged fields, then ends with the Stop marker that the peer's
            /// Read loop needs.
            /// </summary>
            public void Write(global::Thrift.Protocol.TProtocol oprot) {
                global::Thrift.Protocol.TStruct struc = new global::Thrift.Protocol.TStruct("queryStatus_args");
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
                if (SmsId != null && __isset.smsId) {
                    field.Name = "smsId";
                    field.Type = global::Thrift.Protocol.TType.String;
                    field.ID = 2;
                    oprot.WriteFieldBegin(field);
                    oprot.WriteString(SmsId);
                    oprot.WriteFieldEnd();
                }
                oprot.WriteFieldStop();
                oprot.WriteStructEnd();
            }

            /// <summary>
            /// Unset fields print as empty text after their labels.
            /// </summary>
            public override string ToString() {
                System.Text.StringBuilder __sb = new System.Text.StringBuilder("queryStatus_args(");
                __sb.Append("SessionId: ");
                __sb.Append(SessionId);
                __sb.Append(",SmsId: ");
                __sb.Append(SmsId);
                __sb.Append(")");
                return __sb.ToString();
            }

        }


        /// <summary>
        /// Result struct for queryStatus: field 0 holds the string result and field 1 holds a
        /// SessionInvalid struct.
        /// </summary>
        [Serializable]
        public class queryStatus_result : global::Thrift.Protocol.TBase, global::Thrift.Protocol.TAbstractBase
        {
            private string _success;
            private SessionInvalid _err;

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


            public Isset __isset;
            [Serializable]
            public struct Isset {
                public bool success;
                public bool err;
            }

            /// <summary>
            /// Field 0 must be a string and field 1 a struct. Anything else is skipped, which
            /// leaves both flags false and makes recv_queryStatus throw MissingResult.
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
            /// Writes at most one field. Success takes precedence over Err, and a flagged but null
            /// value writes nothing.
            /// </summary>
            public void Write(global::Thrift.Protocol.TProtocol oprot) {
                global::Thrift.Protocol.TStruct struc = new global::Thrift.Protocol.TStruct("queryStatus_result");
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

            /// <summary>
            /// Err prints as "&lt;null&gt;" when absent, and a missing Success prints as empty
            /// text.
            /// </summary>
            public override string ToString() {
                System.Text.StringBuilder __sb = new System.Text.StringBuilder("queryStatus_result(");
                __sb.Append("Success: ");
                __sb.Append(Success);
                __sb.Append(",Err: ");
                __sb.Append(Err== null ? "<null>" : Err.ToString());
                __sb.Append(")");
                return __sb.ToString();
            }

        }

        /// <summary>
        /// Contract shared by Client, which performs each method remotely, and by the server-side
        /// implementation handed to Processor. Client's recv_ methods rethrow declared exceptions
        /// to the caller just as a local implementation would throw them.
        /// </summary>
        public interface Iface {
            string sendSms(string sessionId, string phoneNumber, string message);
            string queryStatus(string sessionId, string smsId);
        }
    }

    /// <summary>
    /// Thrift exception that also serializes as a struct with one string field, Message, under id
    /// 1.
    /// </summary>
    [Serializable]
    public class VersionNotSupported : global::Thrift.TException, global::Thrift.Protocol.TBase, global::Thrift.Protocol.TAbstractBase
    {
        private string _message;

        /// <summary>
        /// This property is declared without override. Read through an Exception-typed reference,
        /// Message resolves to the base property instead of this field.
        /// </summary>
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


        /// <summary>
        /// Flag raised by the Message setter and checked by Write together with a non-null value.
        /// </summary>
        public Isset __isset;
        [Serializable]
        public struct Isset {
            public bool message;
        }

        /// <summary>
        /// Accepts id 1 only as a string; any other field, or id 1 with another type, is skipped
        /// until the Stop marker.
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
                            Message = iprot.ReadString();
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
        /// Writes the struct name and field 1 only when Message is set and non-null, followed by
        /// the Stop marker.
        /// </summary>
        public void Write(global::Thrift.Protocol.TProtocol oprot) {
            global::Thrift.Protocol.TStruct struc = new global::Thrift.Protocol.TStruct("VersionNotSupported");
            oprot.WriteStructBegin(struc);
            global::Thrift.Protocol.TField field = new global::Thrift.Protocol.TField();
            if (Message != null && __isset.message) {
                field.Name = "message";
                field.Type = global::Thrift.Protocol.TType.String;
                field.ID = 1;
                oprot.WriteFieldBegin(field);
                oprot.WriteString(Message);
                oprot.WriteFieldEnd();
            }
            oprot.WriteFieldStop();
            oprot.WriteStructEnd();
        }

        /// <summary>
        /// A null Message appends as empty text, giving "VersionNotSupported(Message: )".
        /// </summary>
        public override string ToString() {
            System.Text.StringBuilder __sb = new System.Text.StringBuilder("VersionNotSupported(");
            __sb.Append("Message: ");
            __sb.Append(Message);
            __sb.Append(")");
            return __sb.ToString();
        }

    }
}
namespace WELVALIA.Core.ThriftPush
{
    /// <summary>
    ///     Stores THRIFT push signatures in the memory.
    ///     This implementation is not thread safe - synchronization must be handled by the caller.
    /// </summary>
    public class InMemoryThriftPushProvSignaturesStorage : IThriftPushProvSignaturesStorage
    {
        /// <summary>
        /// Shared by all instances; used here only for trace-level messages from Save and
        /// deleteSignature.
        /// </summary>
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Copies only the Sign value onto entries that already exist under the same key. Keys not
        /// yet stored through SaveOne are ignored, so this method never adds entries. The stored
        /// entry is changed in place, which the indexer allows only because SignatureData is a
        /// reference type. A null dictionary throws when it is enumerated.
        /// </summary>
        public void Save(Dictionary<string, Thrift.Api.Signature> signatures)
        {
            foreach (var virtualSignature in signatures)
            {
                if (_signatures.ContainsKey(virtualSignature.Key))
                {
                    Logger.Trace("Data for the signature available, assigning signature.");
                    _signatures[virtualSignature.Key].Sign = virtualSignature.Value.Sign;
                }
            }
        }

        /// <summary>
        /// Inserts or replaces the entry for the id. Replacing swaps the whole SignatureData, so a
        /// Sign set earlier by Save is replaced by whatever the new signature object carries.
        /// </summary>
        public void SaveOne(string id, Thrift.Api.Signature signature, string challengeJson, string offlineCacheKey, int pushTimeout)
        {
            var signatureData = new Push.SignatureData(signature, challengeJson, offlineCacheKey, pushTimeout);
            if (_signatures.ContainsKey(id))
            {
                _signatures[id] = signatureData;
            }
            else
            {
                _signatures.Add(id, signatureData);
            }
        }

        /// <summary>
        /// Returns the live dictionary, not a copy. Changes the caller makes alter this store, and
        /// a later Clear or deleteSignature also changes the instance the caller holds.
        /// </summary>
        public Dictionary<string, Push.SignatureData> Load()
        {
            return _signatures;
        }

        /// <summary>
        /// Empties the shared dictionary in place, so dictionaries returned earlier by Load become
        /// empty as well.
        /// </summary>
        public void Clear()
        {
            _signatures.Clear();
        }

        /// <summary>
        /// Returns null when the id is absent, so callers must handle null rather than catch
        /// KeyNotFoundException.
        /// </summary>
        public Push.SignatureData getSignature(string id)
        {
            if (_signatures.ContainsKey(id))
            {
                return _signatures[id];
            }
            return null;
        }

        /// <summary>
        /// Returns true when the store is empty after the call, whether or not the id was present.
        /// For example, with only "a" stored, deleting "b" returns false, deleting "a" returns
        /// true, and deleting any id again returns true.
        /// </summary>
        public bool deleteSignature(string id)
        {
            if (_signatures.ContainsKey(id))
            {
                _signatures.Remove(id);
            }
            Logger.Trace("deleteSignature _signatures.Count = {0}", _signatures.Count);
            return _signatures.Count == 0;
        }

        /// <summary>
        /// Returns null both for an unknown id and for an entry whose OfflineCacheKey is null;
        /// callers cannot tell these cases apart.
        /// </summary>
        public string getOfflineCacheKey(string id)
        {
            return _signatures.ContainsKey(id) ? _signatures[id].OfflineCacheKey : null;
        }

        /// <summary>
        /// Keyed by the id passed to SaveOne, using the default string comparer, which is
        /// case-sensitive and ordinal. A null id makes ContainsKey throw ArgumentNullException in
        /// every method that uses it.
        /// </summary>
        private Dictionary<string, Push.SignatureData> _signatures = new Dictionary<string, Push.SignatureData>();
    }
}
