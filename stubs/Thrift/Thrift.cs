// Stand-in for the old synchronous Apache Thrift C# library (not served): the exception types
// and the processor interface the generated code uses.
using System;
using Thrift.Protocol;

namespace Thrift
{
    /// <summary>Base of every exception that travels over Thrift, declared or not.</summary>
    [Serializable]
    public class TException : Exception
    {
        public TException()
        {
        }

        public TException(string message)
            : base(message)
        {
        }
    }

    /// <summary>
    /// An error reported at the message level (a message of type Exception), not declared by the
    /// method. On the wire it is a struct with the message as field 1 (string) and the type as
    /// field 2 (i32).
    /// </summary>
    [Serializable]
    public class TApplicationException : TException
    {
        public enum ExceptionType
        {
            Unknown = 0,
            UnknownMethod = 1,
            InvalidMessageType = 2,
            WrongMethodName = 3,
            BadSequenceID = 4,
            MissingResult = 5,
            InternalError = 6,
            ProtocolError = 7
        }

        private readonly ExceptionType _type;

        public TApplicationException(ExceptionType type, string message)
            : base(message)
        {
            _type = type;
        }

        public static TApplicationException Read(TProtocol iprot)
        {
            string message = null;
            var type = ExceptionType.Unknown;

            iprot.ReadStructBegin();
            while (true)
            {
                TField field = iprot.ReadFieldBegin();
                if (field.Type == TType.Stop)
                {
                    break;
                }
                if (field.ID == 1 && field.Type == TType.String)
                {
                    message = iprot.ReadString();
                }
                else if (field.ID == 2 && field.Type == TType.I32)
                {
                    type = (ExceptionType)iprot.ReadI32();
                }
                else
                {
                    TProtocolUtil.Skip(iprot, field.Type);
                }
                iprot.ReadFieldEnd();
            }
            iprot.ReadStructEnd();

            return new TApplicationException(type, message);
        }

        public void Write(TProtocol oprot)
        {
            oprot.WriteStructBegin(new TStruct("TApplicationException"));
            if (!string.IsNullOrEmpty(Message))
            {
                oprot.WriteFieldBegin(new TField("message", TType.String, 1));
                oprot.WriteString(Message);
                oprot.WriteFieldEnd();
            }
            oprot.WriteFieldBegin(new TField("type", TType.I32, 2));
            oprot.WriteI32((int)_type);
            oprot.WriteFieldEnd();
            oprot.WriteFieldStop();
            oprot.WriteStructEnd();
        }
    }

    /// <summary>Server side: reads one request from iprot and writes its reply to oprot.</summary>
    public interface TProcessor
    {
        bool Process(TProtocol iprot, TProtocol oprot);
    }
}
