/*
 * The client side and wire structures of a two-step enrolment service. provision sends a session
 * id and a ProvisioningRequest and gets back a token, which getPhoneInstallUrl then sends with the
 * session id to get back a string. Each Client call writes a Call message holding an args struct
 * to the output protocol and flushes the transport. It then reads the reply from the input
 * protocol and turns it into either a return value or a thrown exception. The args and result
 * classes share one pattern: setters raise __isset flags, Read walks fields by id until a Stop
 * marker, and Write emits only flagged, non-null fields. A recv method reads whatever message
 * comes next without checking its name or sequence id, so each send must be followed by its own
 * recv before the next call starts.
 */
using System;
using System.Collections.Generic;

namespace WELVALIA.Core.Thrift.Api
{
    /// <summary>
    /// Thrift service at the "ProvisioningService" endpoint: enrolment of mobile app users.
    /// </summary>
    public class ProvisioningService
    {
        /// <summary>
        /// Implements Iface with one blocking request and reply per method, and takes ownership of
        /// both protocols, which it disposes with itself.
        /// </summary>
        public class Client : global::System.IDisposable, Iface {
            protected global::Thrift.Protocol.TProtocol iprot_;
            protected global::Thrift.Protocol.TProtocol oprot_;
            /// <summary>
            /// Put into the header of every outgoing call; the recv methods never compare it with
            /// the header of the reply.
            /// </summary>
            protected int seqid_;
            /// <summary>
            /// Makes Dispose run its body once; every later call finds the flag set and does
            /// nothing.
            /// </summary>
            private bool _IsDisposed;
            /// <summary>
            /// The same protocol object is used for both reading and writing.
            /// </summary>
            public Client(global::Thrift.Protocol.TProtocol prot) : this(prot, prot)
            {
            }

            /// <summary>
            /// Reading and writing can use separate protocol objects; the one-argument constructor
            /// passes the same object for both.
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
            /// Public disposal always takes the path that releases the protocols.
            /// </summary>
            public void Dispose()
            {
                Dispose(true);
            }
            /// <summary>
            /// A subclass can override this to release its own resources; with disposing false,
            /// only the flag is set and the protocols are left alone.
            /// </summary>
            protected virtual void Dispose(bool disposing)
            {
                if (!_IsDisposed)
                {
                    if (disposing)
                    {
                        // Each protocol is disposed through IDisposable; when both fields hold the
                        // same object, that object receives Dispose twice.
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
                // The flag is set outside the disposing check, so even a Dispose(false) call stops
                // a later Dispose(true) from disposing the protocols.
                _IsDisposed = true;
            }


            /// <summary>
            /// Registers the user and returns the download token that getPhoneInstallUrl takes.
            /// </summary>
            public string provision(string sessionId, ProvisioningRequest request)
            {
                // The two halves run in this order on the same client: the reply can only be read
                // after the call has been written and flushed.
                send_provision(sessionId, request);
                return recv_provision();
            }

            public void send_provision(string sessionId, ProvisioningRequest request)
            {
                // The message name must match the name the server dispatches on; the message type
                // marks it as a call that expects a reply.
                oprot_.WriteMessageBegin(new global::Thrift.Protocol.TMessage("provision", global::Thrift.Protocol.TMessageType.Call, seqid_));
                provision_args args = new provision_args();
                args.SessionId = sessionId;
                args.Request = request;
                // Only fields that were assigned and are non-null go on the wire, so a null
                // sessionId is left out entirely rather than sent as an empty string.
                args.Write(oprot_);
                oprot_.WriteMessageEnd();
                // Flushing pushes any buffered bytes to the server; without it, recv_provision
                // could wait for a reply to a call the server never received.
                oprot_.Transport.Flush();
            }


            public string recv_provision()
            {
                // The header is read for its type only; its name and sequence id are not checked
                // against the call just sent.
                global::Thrift.Protocol.TMessage msg = iprot_.ReadMessageBegin();
                // A failure the service does not declare arrives as an Exception message. It is
                // read as a TApplicationException and thrown after the message is finished.
                if (msg.Type == global::Thrift.Protocol.TMessageType.Exception) {
                    global::Thrift.TApplicationException x = global::Thrift.TApplicationException.Read(iprot_);
                    // Ending the message before throwing leaves the input protocol positioned
                    // after this reply, ready for the next call.
                    iprot_.ReadMessageEnd();
                    throw x;
                }
                provision_result result = new provision_result();
                result.Read(iprot_);
                iprot_.ReadMessageEnd();
                // Fields are tested in a fixed order: success, then SessionInvalid,
                // LicenseExceeded and LicenseExpired. For example, a reply whose only set field
                // has id 2 throws Err2.
                if (result.__isset.success) {
                    return result.Success;
                }
                if (result.__isset.err) {
                    // The declared errors are exception types themselves, so the deserialized
                    // object is thrown as it is.
                    throw result.Err;
                }
                if (result.__isset.err2) {
                    throw result.Err2;
                }
                if (result.__isset.err3) {
                    throw result.Err3;
                }
                // Reached when no field was set. This happens when the server's result carried a
                // null Success, because provision_result.Write leaves a null Success off the wire.
                throw new global::Thrift.TApplicationException(global::Thrift.TApplicationException.ExceptionType.MissingResult, "provision failed: unknown result");
            }


            /// <summary>
            /// Returns the string the server sends back, or throws SessionInvalid, a
            /// TApplicationException, or the missing-result error.
            /// </summary>
            public string getPhoneInstallUrl(string sessionId, string downloadToken)
            {
                send_getPhoneInstallUrl(sessionId, downloadToken);
                return recv_getPhoneInstallUrl();
            }

            public void send_getPhoneInstallUrl(string sessionId, string downloadToken)
            {
                // Built the same way as provision: a Call message named after the method, then the
                // args struct, then a flush.
                oprot_.WriteMessageBegin(new global::Thrift.Protocol.TMessage("getPhoneInstallUrl", global::Thrift.Protocol.TMessageType.Call, seqid_));
                getPhoneInstallUrl_args args = new getPhoneInstallUrl_args();
                args.SessionId = sessionId;
                args.DownloadToken = downloadToken;
                args.Write(oprot_);
                oprot_.WriteMessageEnd();
                oprot_.Transport.Flush();
            }


            /// <summary>
            /// Same reply handling as recv_provision, except that SessionInvalid is the only
            /// declared error.
            /// </summary>
            public string recv_getPhoneInstallUrl()
            {
                global::Thrift.Protocol.TMessage msg = iprot_.ReadMessageBegin();
                if (msg.Type == global::Thrift.Protocol.TMessageType.Exception) {
                    global::Thrift.TApplicationException x = global::Thrift.TApplicationException.Read(iprot_);
                    iprot_.ReadMessageEnd();
                    throw x;
                }
                getPhoneInstallUrl_result result = new getPhoneInstallUrl_result();
                result.Read(iprot_);
                iprot_.ReadMessageEnd();
                if (result.__isset.success) {
                    return result.Success;
                }
                if (result.__isset.err) {
                    throw result.Err;
                }
                // A reply with no field set, such as a null Success on the server side, ends here
                // instead of returning null.
                throw new global::Thrift.TApplicationException(global::Thrift.TApplicationException.ExceptionType.MissingResult, "getPhoneInstallUrl failed: unknown result");
            }

        }


        /// <summary>
        /// The argument struct of a provision call: sessionId travels as field 1 and request as
        /// field 2.
        /// </summary>
        [Serializable]
        public class provision_args : global::Thrift.Protocol.TBase, global::Thrift.Protocol.TAbstractBase
        {
            private string _sessionId;
            private ProvisioningRequest _request;

            /// <summary>
            /// The setter raises the flag even for null; Write still skips the field because it
            /// also tests for null.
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

            public ProvisioningRequest Request
            {
                get
                {
                    return _request;
                }
                set
                {
                    __isset.request = true;
                    this._request = value;
                }
            }

            /// <summary>
            /// The flags are public and can be changed directly, which controls whether Write emits
            /// a field without going through the property.
            /// </summary>
            public Isset __isset;
            [Serializable]
            public struct Isset {
                public bool sessionId;
                public bool request;
            }

            public provision_args()
            {
            }

            /// <summary>
            /// Reads fields until the Stop marker. An unknown id, or a known id with an unexpected
            /// wire type, is skipped, so messages with extra or differently typed fields still
            /// parse.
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
                            if (field.Type == global::Thrift.Protocol.TType.Struct) {
                                // A fresh ProvisioningRequest is created before it is filled, so
                                // if field 2 appears twice, the last occurrence replaces the
                                // first.
                                Request = new ProvisioningRequest();
                                Request.Read(iprot);
                            } else { 
                                global::Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
                            }
                            break;
                        default: 
                            global::Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
                            break;
                    }
                    // Called for every field, skipped ones included, so the protocol stays in step
                    // with the field structure.
                    iprot.ReadFieldEnd();
                }
                iprot.ReadStructEnd();
            }

            /// <summary>
            /// Writes the struct header, then each field that is both flagged and non-null, then
            /// the Stop marker.
            /// </summary>
            public void Write(global::Thrift.Protocol.TProtocol oprot) {
                global::Thrift.Protocol.TStruct struc = new global::Thrift.Protocol.TStruct("provision_args");
                oprot.WriteStructBegin(struc);
                // One TField instance is reused for every field; its name, type and id are
                // overwritten before each WriteFieldBegin.
                global::Thrift.Protocol.TField field = new global::Thrift.Protocol.TField();
                // Both checks must pass: a field that was never assigned, or was assigned null,
                // produces no bytes.
                if (SessionId != null && __isset.sessionId) {
                    field.Name = "sessionId";
                    field.Type = global::Thrift.Protocol.TType.String;
                    field.ID = 1;
                    oprot.WriteFieldBegin(field);
                    oprot.WriteString(SessionId);
                    oprot.WriteFieldEnd();
                }
                if (Request != null && __isset.request) {
                    field.Name = "request";
                    field.Type = global::Thrift.Protocol.TType.Struct;
                    field.ID = 2;
                    oprot.WriteFieldBegin(field);
                    Request.Write(oprot);
                    oprot.WriteFieldEnd();
                }
                // The Stop marker ends the struct; Read loops depend on it to know when to stop.
                oprot.WriteFieldStop();
                oprot.WriteStructEnd();
            }

            /// <summary>
            /// For debugging output only. A null SessionId appends nothing, while a null Request
            /// prints as &lt;null&gt;.
            /// </summary>
            public override string ToString() {
                System.Text.StringBuilder __sb = new System.Text.StringBuilder("provision_args(");
                __sb.Append("SessionId: ");
                __sb.Append(SessionId);
                __sb.Append(",Request: ");
                __sb.Append(Request== null ? "<null>" : Request.ToString());
                __sb.Append(")");
                return __sb.ToString();
            }
        }


        /// <summary>
        /// The reply struct of provision. Id 0 carries the returned token, and ids 1 to 3 carry the
        /// three declared errors; Write sends at most one of them.
        /// </summary>
        [Serializable]
        public class provision_result : global::Thrift.Protocol.TBase, global::Thrift.Protocol.TAbstractBase
        {
            /// <summary>
            /// Each backing field pairs with an Isset flag; the flag, not the value, tells the
            /// client which outcome the server chose.
            /// </summary>
            private string _success;
            private SessionInvalid _err;
            private LicenseExceeded _err2;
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

            public LicenseExceeded Err2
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

            public Isset __isset;
            [Serializable]
            public struct Isset {
                public bool success;
                public bool err;
                public bool err2;
                public bool err3;
            }

            public provision_result()
            {
            }

            /// <summary>
            /// Accepts the success string as id 0 and each error struct under its own id. Anything
            /// else, or a matching id with the wrong wire type, is skipped.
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
                                // A new error object is created and read in place, so its contents
                                // come wholly from this reply.
                                Err = new SessionInvalid();
                                Err.Read(iprot);
                            } else { 
                                global::Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
                            }
                            break;
                        case 2:
                            if (field.Type == global::Thrift.Protocol.TType.Struct) {
                                Err2 = new LicenseExceeded();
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
            /// Writes at most one field, chosen in the order success, err, err2, err3. If success
            /// is flagged but null, nothing is written and the later flags are never checked. The
            /// struct then arrives empty, and the client raises MissingResult.
            /// </summary>
            public void Write(global::Thrift.Protocol.TProtocol oprot) {
                global::Thrift.Protocol.TStruct struc = new global::Thrift.Protocol.TStruct("provision_result");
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
                // An empty result is still closed with a Stop marker, so the reader ends cleanly
                // and finds no flag set.
                oprot.WriteFieldStop();
                oprot.WriteStructEnd();
            }

            /// <summary>
            /// Lists all four slots whatever is set. A null Success appends nothing, while a null
            /// error prints &lt;null&gt;.
            /// </summary>
            public override string ToString() {
                System.Text.StringBuilder __sb = new System.Text.StringBuilder("provision_result(");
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
        /// The argument struct of getPhoneInstallUrl: sessionId is field 1 and downloadToken is
        /// field 2, both strings.
        /// </summary>
        [Serializable]
        public class getPhoneInstallUrl_args : global::Thrift.Protocol.TBase, global::Thrift.Protocol.TAbstractBase
        {
            private string _sessionId;
            private string _downloadToken;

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

            public string DownloadToken
            {
                get
                {
                    return _downloadToken;
                }
                set
                {
                    __isset.downloadToken = true;
                    this._downloadToken = value;
                }
            }

            public Isset __isset;
            [Serializable]
            public struct Isset {
                public bool sessionId;
                public bool downloadToken;
            }

            public getPhoneInstallUrl_args()
            {
            }

            /// <summary>
            /// Same reading loop as provision_args, but both known fields must arrive as strings;
            /// any other type for them is skipped.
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
                                DownloadToken = iprot.ReadString();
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
            /// Each string is written only when it was assigned and is non-null, so an absent token
            /// is omitted rather than sent empty.
            /// </summary>
            public void Write(global::Thrift.Protocol.TProtocol oprot) {
                global::Thrift.Protocol.TStruct struc = new global::Thrift.Protocol.TStruct("getPhoneInstallUrl_args");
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
                if (DownloadToken != null && __isset.downloadToken) {
                    field.Name = "downloadToken";
                    field.Type = global::Thrift.Protocol.TType.String;
                    field.ID = 2;
                    oprot.WriteFieldBegin(field);
                    oprot.WriteString(DownloadToken);
                    oprot.WriteFieldEnd();
                }
                oprot.WriteFieldStop();
                oprot.WriteStructEnd();
            }

            /// <summary>
            /// Both values are appended as they are, so a null prints as nothing between the
            /// labels.
            /// </summary>
            public override string ToString() {
                System.Text.StringBuilder __sb = new System.Text.StringBuilder("getPhoneInstallUrl_args(");
                __sb.Append("SessionId: ");
                __sb.Append(SessionId);
                __sb.Append(",DownloadToken: ");
                __sb.Append(DownloadToken);
                __sb.Append(")");
                return __sb.ToString();
            }
        }


        /// <summary>
        /// The reply struct of getPhoneInstallUrl: the returned string under id 0, or
        /// SessionInvalid under id 1.
        /// </summary>
        [Serializable]
        public class getPhoneInstallUrl_result : global::Thrift.Protocol.TBase, global::Thrift.Protocol.TAbstractBase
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

            public getPhoneInstallUrl_result()
            {
            }

            /// <summary>
            /// Same pattern as provision_result.Read with two known ids. A reply with neither field
            /// present leaves both flags false.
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
            /// Success is preferred over Err. A flagged but null Success writes nothing and hides
            /// any Err that was also set.
            /// </summary>
            public void Write(global::Thrift.Protocol.TProtocol oprot) {
                global::Thrift.Protocol.TStruct struc = new global::Thrift.Protocol.TStruct("getPhoneInstallUrl_result");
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
            /// Prints both slots; a null Err shows as &lt;null&gt;, and a null Success shows as
            /// nothing.
            /// </summary>
            public override string ToString() {
                System.Text.StringBuilder __sb = new System.Text.StringBuilder("getPhoneInstallUrl_result(");
                __sb.Append("Success: ");
                __sb.Append(Success);
                __sb.Append(",Err: ");
                __sb.Append(Err== null ? "<null>" : Err.ToString());
                __sb.Append(")");
                return __sb.ToString();
            }
        }

        /// <summary>
        /// The operations of the service; Client implements each one as a remote call through its
        /// protocols.
        /// </summary>
        public interface Iface {
            string provision(string sessionId, ProvisioningRequest request);
            string getPhoneInstallUrl(string sessionId, string downloadToken);
        }
    }
}
