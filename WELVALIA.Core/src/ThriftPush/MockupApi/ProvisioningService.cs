/*
 * Implements the calling side of a Thrift service with three calls, Ping, GetPhoneMessages and
 * SendPushNotification, plus the argument and result structs that carry each call over the wire.
 * Each public call on Client writes a Call message holding an _args struct to the output protocol,
 * flushes the transport, and then blocks while it reads the reply from the input protocol into the
 * matching _result struct. Every struct records which fields have been assigned in an Isset flag
 * set by its property setters. Write emits only flagged, non-null fields, and Read sets fields as
 * they arrive. A reply of type Exception, or a reply with no Success field, is raised as a
 * TApplicationException.
 */
using System.Collections.Generic;
using System;
using System.Text;

namespace WELVALIA.Core.ThriftPush.MockupApi
{
  /// <summary>
  /// Thrift service of the mockup push server: the older push interface, with phone messages of the
  /// first version.
  /// </summary>
  public class ProvisioningService
  {
    /// <summary>
    /// A synchronous client over an input and an output protocol. Replies are matched to requests
    /// only by order, because the recv_ methods check neither the message name nor the sequence id.
    /// Each send_ must therefore be followed by its own recv_ before another call starts on the
    /// same connection.
    /// </summary>
    public class Client : global::System.IDisposable, Iface {
      protected global::Thrift.Protocol.TProtocol iprot_;
      protected global::Thrift.Protocol.TProtocol oprot_;
      /// <summary>
      /// The sequence id stamped on every outgoing Call message. No member of Client assigns it, so
      /// every call carries 0 unless a derived class sets it.
      /// </summary>
      protected int seqid_;
      /// <summary>
      /// Guards Dispose(bool) so the protocols are released at most once per Client.
      /// </summary>
      private bool _IsDisposed;
      /// <summary>
      /// The same protocol object is used for both reading and writing.
      /// </summary>
      public Client(global::Thrift.Protocol.TProtocol prot) : this(prot, prot)
      {
      }

      /// <summary>
      /// Stores both protocols without a null check. Dispose skips a null protocol, but any call
      /// made with one fails at its first read or write.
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
      /// Runs the disposing path of the virtual overload, which disposes the input and output
      /// protocols.
      /// </summary>
      public void Dispose()
      {
        Dispose(true);
      }
      /// <summary>
      /// Through the one-argument constructor, iprot_ and oprot_ are the same object, and that
      /// object receives two Dispose calls here. A second call to Dispose on the Client does
      /// nothing because _IsDisposed is already true.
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
        // The flag is set outside the disposing check, so Dispose(false) marks the Client disposed
        // without touching the protocols.
        _IsDisposed = true;
      }


      /// <summary>
      /// Echoes data back.
      /// </summary>
      public string Ping(string data)
      {
        // Any exception thrown while sending, receiving or decoding propagates unchanged to the
        // caller.
        send_Ping(data);
        return recv_Ping();
      }

      public void send_Ping(string data)
      {
        // The server dispatches on the message name, so "Ping" must match the service method name
        // exactly.
        oprot_.WriteMessageBegin(new global::Thrift.Protocol.TMessage("Ping", global::Thrift.Protocol.TMessageType.Call, seqid_));
        Ping_args args = new Ping_args();
        // Assigning a value flags __isset.data. A null data is still flagged, but Write omits it,
        // so the request carries no field 1 at all.
        args.Data = data;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        // Flushing pushes any buffered bytes onto the wire. Without it, a buffered transport could
        // keep holding the request while recv_Ping waits for a reply.
        oprot_.Transport.Flush();
      }


      public string recv_Ping()
      {
        // Only the message type is examined; the name and sequence id in the header are read and
        // then ignored.
        global::Thrift.Protocol.TMessage msg = iprot_.ReadMessageBegin();
        // An Exception reply holds a serialized TApplicationException in place of a result. It is
        // read and the message end is consumed before the throw, which leaves the stream
        // positioned at the next message.
        if (msg.Type == global::Thrift.Protocol.TMessageType.Exception) {
          global::Thrift.TApplicationException x = global::Thrift.TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        Ping_result result = new Ping_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        // The flag is set only if field 0 arrived as a string. For example, if the server's result
        // holds a null string, Ping_result.Write emits no field, and this client then throws
        // MissingResult rather than returning null.
        if (result.__isset.success) {
          return result.Success;
        }
        throw new global::Thrift.TApplicationException(global::Thrift.TApplicationException.ExceptionType.MissingResult, "Ping failed: unknown result");
      }


      /// <summary>
      /// Makes the same send-then-receive round trip as Ping, but the reply is a PhoneMessages
      /// struct decoded from the result.
      /// </summary>
      public PhoneMessages GetPhoneMessages(string sessionId)
      {
        send_GetPhoneMessages(sessionId);
        return recv_GetPhoneMessages();
      }

      public void send_GetPhoneMessages(string sessionId)
      {
        oprot_.WriteMessageBegin(new global::Thrift.Protocol.TMessage("GetPhoneMessages", global::Thrift.Protocol.TMessageType.Call, seqid_));
        GetPhoneMessages_args args = new GetPhoneMessages_args();
        args.SessionId = sessionId;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }


      /// <summary>
      /// When the result is flagged, the returned PhoneMessages is the instance that
      /// GetPhoneMessages_result.Read created, so it is never null.
      /// </summary>
      public PhoneMessages recv_GetPhoneMessages()
      {
        global::Thrift.Protocol.TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == global::Thrift.Protocol.TMessageType.Exception) {
          global::Thrift.TApplicationException x = global::Thrift.TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        GetPhoneMessages_result result = new GetPhoneMessages_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        if (result.__isset.success) {
          return result.Success;
        }
        throw new global::Thrift.TApplicationException(global::Thrift.TApplicationException.ExceptionType.MissingResult, "GetPhoneMessages failed: unknown result");
      }


      /// <summary>
      /// Each of the five strings is optional on the wire. A null argument is left out of the
      /// request rather than being sent as empty.
      /// </summary>
      public bool SendPushNotification(string sessionId, string phoneNumber, string message, string challenge, string userId)
      {
        send_SendPushNotification(sessionId, phoneNumber, message, challenge, userId);
        return recv_SendPushNotification();
      }

      public void send_SendPushNotification(string sessionId, string phoneNumber, string message, string challenge, string userId)
      {
        oprot_.WriteMessageBegin(new global::Thrift.Protocol.TMessage("SendPushNotification", global::Thrift.Protocol.TMessageType.Call, seqid_));
        SendPushNotification_args args = new SendPushNotification_args();
        // The order of assignment has no effect on the request, because Write always emits the
        // fields in ID order 1 through 5.
        args.SessionId = sessionId;
        args.PhoneNumber = phoneNumber;
        args.Message = message;
        args.Challenge = challenge;
        args.UserId = userId;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }


      public bool recv_SendPushNotification()
      {
        global::Thrift.Protocol.TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == global::Thrift.Protocol.TMessageType.Exception) {
          global::Thrift.TApplicationException x = global::Thrift.TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        SendPushNotification_result result = new SendPushNotification_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        // A false reply differs from a missing one. If field 0 arrived as false, the flag is set
        // and false is returned; if it is absent, MissingResult is thrown.
        if (result.__isset.success) {
          return result.Success;
        }
        throw new global::Thrift.TApplicationException(global::Thrift.TApplicationException.ExceptionType.MissingResult, "SendPushNotification failed: unknown result");
      }

    }


    /// <summary>
    /// The request struct for Ping, holding a single string at field ID 1.
    /// </summary>
    [Serializable]
    public class Ping_args : global::Thrift.Protocol.TBase, global::Thrift.Protocol.TAbstractBase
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

      /// <summary>
      /// The flags are public. Clearing one makes Write skip that field while the stored value
      /// stays in place.
      /// </summary>
      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool data;
      }

      public Ping_args()
      {
      }

      /// <summary>
      /// Reads fields until the Stop marker. An unknown ID, or a known ID with an unexpected type,
      /// is skipped with TProtocolUtil.Skip, so extra or mistyped fields are consumed without
      /// failing the read.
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
          // Called for every field, including skipped ones, so each ReadFieldBegin is paired with
          // a ReadFieldEnd.
          iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
      }

      public void Write(global::Thrift.Protocol.TProtocol oprot) {
        global::Thrift.Protocol.TStruct struc = new global::Thrift.Protocol.TStruct("Ping_args");
        oprot.WriteStructBegin(struc);
        global::Thrift.Protocol.TField field = new global::Thrift.Protocol.TField();
        // Both checks must pass: the field must be flagged and non-null before it is written.
        if (Data != null && __isset.data) {
          field.Name = "data";
          field.Type = global::Thrift.Protocol.TType.String;
          field.ID = 1;
          oprot.WriteFieldBegin(field);
          oprot.WriteString(Data);
          oprot.WriteFieldEnd();
        }
        // The Stop marker ends the struct, and the reader's loop exits on it; without it, reading
        // would run into the next bytes.
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }

      /// <summary>
      /// StringBuilder.Append writes nothing for a null string, so an unset Data prints as
      /// "Ping_args(Data: )".
      /// </summary>
      public override string ToString() {
        System.Text.StringBuilder __sb = new System.Text.StringBuilder("Ping_args(");
        __sb.Append("Data: ");
        __sb.Append(Data);
        __sb.Append(")");
        return __sb.ToString();
      }
    }


    /// <summary>
    /// The reply struct for Ping. By the Thrift convention for return values, the result sits at
    /// field ID 0.
    /// </summary>
    [Serializable]
    public class Ping_result : global::Thrift.Protocol.TBase, global::Thrift.Protocol.TAbstractBase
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

      public Ping_result()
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
        global::Thrift.Protocol.TStruct struc = new global::Thrift.Protocol.TStruct("Ping_result");
        oprot.WriteStructBegin(struc);
        global::Thrift.Protocol.TField field = new global::Thrift.Protocol.TField();
        // A flagged but null Success writes no field, which the receiving client reports as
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

      public override string ToString() {
        System.Text.StringBuilder __sb = new System.Text.StringBuilder("Ping_result(");
        __sb.Append("Success: ");
        __sb.Append(Success);
        __sb.Append(")");
        return __sb.ToString();
      }
    }


    /// <summary>
    /// The request struct for GetPhoneMessages, holding a single string sessionId at field ID 1.
    /// </summary>
    [Serializable]
    public class GetPhoneMessages_args : global::Thrift.Protocol.TBase, global::Thrift.Protocol.TAbstractBase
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

      public GetPhoneMessages_args()
      {
      }

      /// <summary>
      /// Decodes the struct the same way Ping_args.Read does. If field 1 appears more than once,
      /// the last value wins.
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
        global::Thrift.Protocol.TStruct struc = new global::Thrift.Protocol.TStruct("GetPhoneMessages_args");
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
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }

      public override string ToString() {
        System.Text.StringBuilder __sb = new System.Text.StringBuilder("GetPhoneMessages_args(");
        __sb.Append("SessionId: ");
        __sb.Append(SessionId);
        __sb.Append(")");
        return __sb.ToString();
      }
    }


    /// <summary>
    /// The reply struct for GetPhoneMessages, carrying a nested PhoneMessages struct at field ID 0.
    /// </summary>
    [Serializable]
    public class GetPhoneMessages_result : global::Thrift.Protocol.TBase, global::Thrift.Protocol.TAbstractBase
    {
      private PhoneMessages _success;

      public PhoneMessages Success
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

      public GetPhoneMessages_result()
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
              if (field.Type == global::Thrift.Protocol.TType.Struct) {
                // Assigning the new instance sets the success flag before the nested Read runs. If
                // that Read throws, the flag is already true, but the exception still leaves this
                // method.
                Success = new PhoneMessages();
                Success.Read(iprot);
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
        global::Thrift.Protocol.TStruct struc = new global::Thrift.Protocol.TStruct("GetPhoneMessages_result");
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
        }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }

      public override string ToString() {
        System.Text.StringBuilder __sb = new System.Text.StringBuilder("GetPhoneMessages_result(");
        __sb.Append("Success: ");
        // Guarded against null because a struct, unlike a string, must be asked for its own
        // ToString.
        __sb.Append(Success== null ? "<null>" : Success.ToString());
        __sb.Append(")");
        return __sb.ToString();
      }
    }


    /// <summary>
    /// The request struct for SendPushNotification, holding five strings at field IDs 1 to 5.
    /// </summary>
    [Serializable]
    public class SendPushNotification_args : global::Thrift.Protocol.TBase, global::Thrift.Protocol.TAbstractBase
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

      /// <summary>
      /// There is one flag per field. Each flag is set only by that field's setter, whether the
      /// value comes from the caller or from Read.
      /// </summary>
      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool sessionId;
        public bool phoneNumber;
        public bool message;
        public bool challenge;
        public bool userId;
      }

      public SendPushNotification_args()
      {
      }

      /// <summary>
      /// Fields may arrive in any order and are matched by ID. When an ID repeats, the later value
      /// overwrites the earlier one and its flag stays set.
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
      /// Emits the fields in fixed ID order and skips each one that is null or unflagged. For
      /// example, with only SessionId and UserId set, the output is field 1, field 5, and then
      /// Stop.
      /// </summary>
      public void Write(global::Thrift.Protocol.TProtocol oprot) {
        global::Thrift.Protocol.TStruct struc = new global::Thrift.Protocol.TStruct("SendPushNotification_args");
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

      /// <summary>
      /// Null fields print as nothing, and no space follows the commas. For example, with only
      /// SessionId "s" set, the output is "SendPushNotification_args(SessionId: s,PhoneNumber:
      /// ,Message: ,Challenge: ,UserId: )".
      /// </summary>
      public override string ToString() {
        System.Text.StringBuilder __sb = new System.Text.StringBuilder("SendPushNotification_args(");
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
    /// The reply struct for SendPushNotification, carrying a bool at field ID 0.
    /// </summary>
    [Serializable]
    public class SendPushNotification_result : global::Thrift.Protocol.TBase, global::Thrift.Protocol.TAbstractBase
    {
      /// <summary>
      /// Defaults to false. Only the Isset flag tells an unset value apart from an explicit false.
      /// </summary>
      private bool _success;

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

      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool success;
      }

      public SendPushNotification_result()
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
              // A field 0 of any type other than Bool is skipped. The flag then stays clear, and
              // recv_SendPushNotification throws MissingResult.
              if (field.Type == global::Thrift.Protocol.TType.Bool) {
                Success = iprot.ReadBool();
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
        global::Thrift.Protocol.TStruct struc = new global::Thrift.Protocol.TStruct("SendPushNotification_result");
        oprot.WriteStructBegin(struc);
        global::Thrift.Protocol.TField field = new global::Thrift.Protocol.TField();
        // A bool cannot be null, so the flag alone decides whether field 0 is written.
        if (this.__isset.success) {
          field.Name = "Success";
          field.Type = global::Thrift.Protocol.TType.Bool;
          field.ID = 0;
          oprot.WriteFieldBegin(field);
          oprot.WriteBool(Success);
          oprot.WriteFieldEnd();
        }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }

      public override string ToString() {
        System.Text.StringBuilder __sb = new System.Text.StringBuilder("SendPushNotification_result(");
        __sb.Append("Success: ");
        // Append(bool) writes "True" or "False", and an unset result prints as "False".
        __sb.Append(Success);
        __sb.Append(")");
        return __sb.ToString();
      }
    }

    /// <summary>
    /// The contract for the three calls. Client fulfils it by making remote round trips, so any
    /// other implementation can stand in wherever an Iface is expected.
    /// </summary>
    public interface Iface {
      string Ping(string data);
      PhoneMessages GetPhoneMessages(string sessionId);
      bool SendPushNotification(string sessionId, string phoneNumber, string message, string challenge, string userId);
    }
  }
}
