// Stand-in for the old synchronous Apache Thrift C# library (not served): the protocol types
// and the strict binary protocol (big-endian, message header version 0x80010000) that the
// generated code reads and writes with.
using System;
using System.Text;
using Thrift.Transport;

namespace Thrift.Protocol
{
    /// <summary>Wire type codes of the Thrift protocols.</summary>
    public enum TType : byte
    {
        Stop = 0,
        Void = 1,
        Bool = 2,
        Byte = 3,
        Double = 4,
        I16 = 6,
        I32 = 8,
        I64 = 10,
        String = 11,
        Struct = 12,
        Map = 13,
        Set = 14,
        List = 15
    }

    public enum TMessageType
    {
        Call = 1,
        Reply = 2,
        Exception = 3,
        Oneway = 4
    }

    public struct TMessage
    {
        public TMessage(string name, TMessageType type, int seqid)
            : this()
        {
            Name = name;
            Type = type;
            SeqID = seqid;
        }

        public string Name { get; set; }
        public TMessageType Type { get; set; }
        public int SeqID { get; set; }
    }

    public struct TStruct
    {
        public TStruct(string name)
            : this()
        {
            Name = name;
        }

        public string Name { get; set; }
    }

    public struct TField
    {
        public TField(string name, TType type, short id)
            : this()
        {
            Name = name;
            Type = type;
            ID = id;
        }

        public string Name { get; set; }
        public TType Type { get; set; }
        public short ID { get; set; }
    }

    public struct TList
    {
        public TList(TType elementType, int count)
            : this()
        {
            ElementType = elementType;
            Count = count;
        }

        public TType ElementType { get; set; }
        public int Count { get; set; }
    }

    public struct TSet
    {
        public TSet(TType elementType, int count)
            : this()
        {
            ElementType = elementType;
            Count = count;
        }

        public TType ElementType { get; set; }
        public int Count { get; set; }
    }

    public struct TMap
    {
        public TMap(TType keyType, TType valueType, int count)
            : this()
        {
            KeyType = keyType;
            ValueType = valueType;
            Count = count;
        }

        public TType KeyType { get; set; }
        public TType ValueType { get; set; }
        public int Count { get; set; }
    }

    /// <summary>Something that writes itself to a protocol.</summary>
    public interface TAbstractBase
    {
        void Write(TProtocol oprot);
    }

    /// <summary>A generated struct: it reads and writes itself.</summary>
    public interface TBase : TAbstractBase
    {
        void Read(TProtocol iprot);
    }

    /// <summary>
    /// Encodes Thrift values onto a transport. Disposing the protocol disposes its transport.
    /// </summary>
    public abstract class TProtocol : IDisposable
    {
        protected TTransport trans;

        protected TProtocol(TTransport trans)
        {
            this.trans = trans;
        }

        public TTransport Transport
        {
            get { return trans; }
        }

        public void Dispose()
        {
            if (trans != null)
            {
                trans.Dispose();
            }
        }

        /// <summary>
        /// The writers stop at these. There is no public WriteByte, WriteI16, WriteI64,
        /// WriteDouble, WriteBinary or WriteSetBegin, all of which the library's TProtocol
        /// declares, so generated code writing such fields will not compile.
        /// </summary>
        public abstract void WriteMessageBegin(TMessage message);
        public abstract void WriteMessageEnd();
        public abstract void WriteStructBegin(TStruct struc);
        public abstract void WriteStructEnd();
        public abstract void WriteFieldBegin(TField field);
        public abstract void WriteFieldEnd();
        public abstract void WriteFieldStop();
        public abstract void WriteMapBegin(TMap map);
        public abstract void WriteMapEnd();
        public abstract void WriteListBegin(TList list);
        public abstract void WriteListEnd();
        public abstract void WriteBool(bool b);
        public abstract void WriteI32(int i32);
        public abstract void WriteString(string s);

        public abstract TMessage ReadMessageBegin();
        public abstract void ReadMessageEnd();
        public abstract TStruct ReadStructBegin();
        public abstract void ReadStructEnd();
        public abstract TField ReadFieldBegin();
        public abstract void ReadFieldEnd();
        public abstract TMap ReadMapBegin();
        public abstract void ReadMapEnd();
        public abstract TList ReadListBegin();
        public abstract void ReadListEnd();
        public abstract TSet ReadSetBegin();
        public abstract void ReadSetEnd();
        public abstract bool ReadBool();
        public abstract sbyte ReadByte();
        public abstract short ReadI16();
        public abstract int ReadI32();
        public abstract long ReadI64();
        public abstract double ReadDouble();
        public abstract string ReadString();
        public abstract byte[] ReadBinary();
    }

    /// <summary>
    /// The strict binary protocol: integers big-endian, strings as an i32 byte count and UTF-8
    /// bytes, a field as its type byte and i16 id, a message as the i32 version word 0x80010000
    /// or-ed with the message type, then the name and the i32 sequence id.
    /// </summary>
    public class TBinaryProtocol : TProtocol
    {
        private const uint Version1 = 0x80010000;
        private const uint VersionMask = 0xffff0000;

        private readonly byte[] _buffer = new byte[8];

        /// <summary>
        /// The library's constructor with only a transport also reads the unversioned header
        /// (strict read off). This stub has no such switch and takes only the strict form.
        /// </summary>
        public TBinaryProtocol(TTransport trans)
            : base(trans)
        {
        }

        public override void WriteMessageBegin(TMessage message)
        {
            WriteI32((int)(Version1 | (uint)message.Type));
            WriteString(message.Name);
            WriteI32(message.SeqID);
        }

        public override void WriteMessageEnd()
        {
        }

        public override void WriteStructBegin(TStruct struc)
        {
        }

        public override void WriteStructEnd()
        {
        }

        public override void WriteFieldBegin(TField field)
        {
            WriteByte((byte)field.Type);
            WriteI16(field.ID);
        }

        public override void WriteFieldEnd()
        {
        }

        public override void WriteFieldStop()
        {
            WriteByte((byte)TType.Stop);
        }

        public override void WriteMapBegin(TMap map)
        {
            WriteByte((byte)map.KeyType);
            WriteByte((byte)map.ValueType);
            WriteI32(map.Count);
        }

        public override void WriteMapEnd()
        {
        }

        public override void WriteListBegin(TList list)
        {
            WriteByte((byte)list.ElementType);
            WriteI32(list.Count);
        }

        public override void WriteListEnd()
        {
        }

        public override void WriteBool(bool b)
        {
            WriteByte(b ? (byte)1 : (byte)0);
        }

        public override void WriteI32(int i32)
        {
            _buffer[0] = (byte)(i32 >> 24);
            _buffer[1] = (byte)(i32 >> 16);
            _buffer[2] = (byte)(i32 >> 8);
            _buffer[3] = (byte)i32;
            trans.Write(_buffer, 0, 4);
        }

        public override void WriteString(string s)
        {
            var bytes = Encoding.UTF8.GetBytes(s);
            WriteI32(bytes.Length);
            trans.Write(bytes, 0, bytes.Length);
        }

        private void WriteByte(byte b)
        {
            _buffer[0] = b;
            trans.Write(_buffer, 0, 1);
        }

        private void WriteI16(short i16)
        {
            _buffer[0] = (byte)(i16 >> 8);
            _buffer[1] = (byte)i16;
            trans.Write(_buffer, 0, 2);
        }

        public override TMessage ReadMessageBegin()
        {
            var versionAndType = (uint)ReadI32();
            // Only the strict form is accepted: the old unversioned form starts with the name's
            // length, which is never negative.
            if ((versionAndType & VersionMask) != Version1)
            {
                // The library throws TProtocolException here. This stub has no TProtocolException,
                // so callers catching it will miss this.
                throw new TException(string.Format("Bad version in message header: 0x{0:x8}", versionAndType));
            }
            var type = (TMessageType)(versionAndType & 0xff);
            var name = ReadString();
            var seqid = ReadI32();
            return new TMessage(name, type, seqid);
        }

        public override void ReadMessageEnd()
        {
        }

        public override TStruct ReadStructBegin()
        {
            return new TStruct();
        }

        public override void ReadStructEnd()
        {
        }

        public override TField ReadFieldBegin()
        {
            var type = (TType)ReadByte();
            // The stop marker has no id after it.
            var id = type == TType.Stop ? (short)0 : ReadI16();
            return new TField(null, type, id);
        }

        public override void ReadFieldEnd()
        {
        }

        public override TMap ReadMapBegin()
        {
            var keyType = (TType)ReadByte();
            var valueType = (TType)ReadByte();
            return new TMap(keyType, valueType, ReadSize());
        }

        public override void ReadMapEnd()
        {
        }

        public override TList ReadListBegin()
        {
            var elementType = (TType)ReadByte();
            return new TList(elementType, ReadSize());
        }

        public override void ReadListEnd()
        {
        }

        public override TSet ReadSetBegin()
        {
            var elementType = (TType)ReadByte();
            return new TSet(elementType, ReadSize());
        }

        public override void ReadSetEnd()
        {
        }

        public override bool ReadBool()
        {
            return ReadByte() == 1;
        }

        public override sbyte ReadByte()
        {
            trans.ReadAll(_buffer, 0, 1);
            return (sbyte)_buffer[0];
        }

        public override short ReadI16()
        {
            trans.ReadAll(_buffer, 0, 2);
            return (short)((_buffer[0] << 8) | _buffer[1]);
        }

        public override int ReadI32()
        {
            trans.ReadAll(_buffer, 0, 4);
            return (_buffer[0] << 24) | (_buffer[1] << 16) | (_buffer[2] << 8) | _buffer[3];
        }

        public override long ReadI64()
        {
            trans.ReadAll(_buffer, 0, 8);
            long value = 0;
            for (int i = 0; i < 8; i++)
            {
                value = (value << 8) | _buffer[i];
            }
            return value;
        }

        public override double ReadDouble()
        {
            return BitConverter.Int64BitsToDouble(ReadI64());
        }

        public override string ReadString()
        {
            var bytes = ReadBinary();
            return Encoding.UTF8.GetString(bytes, 0, bytes.Length);
        }

        public override byte[] ReadBinary()
        {
            var bytes = new byte[ReadSize()];
            trans.ReadAll(bytes, 0, bytes.Length);
            return bytes;
        }

        private int ReadSize()
        {
            var size = ReadI32();
            if (size < 0)
            {
                throw new TException("Negative length: " + size);
            }
            return size;
        }
    }

    public static class TProtocolUtil
    {
        /// <summary>
        /// Reads past one value of the given type, nested containers and structs included.
        /// </summary>
        public static void Skip(TProtocol prot, TType type)
        {
            switch (type)
            {
                case TType.Bool:
                    prot.ReadBool();
                    break;
                case TType.Byte:
                    prot.ReadByte();
                    break;
                case TType.I16:
                    prot.ReadI16();
                    break;
                case TType.I32:
                    prot.ReadI32();
                    break;
                case TType.I64:
                    prot.ReadI64();
                    break;
                case TType.Double:
                    prot.ReadDouble();
                    break;
                case TType.String:
                    prot.ReadBinary();
                    break;
                case TType.Struct:
                    prot.ReadStructBegin();
                    while (true)
                    {
                        TField field = prot.ReadFieldBegin();
                        if (field.Type == TType.Stop)
                        {
                            break;
                        }
                        Skip(prot, field.Type);
                        prot.ReadFieldEnd();
                    }
                    prot.ReadStructEnd();
                    break;
                case TType.Map:
                    TMap map = prot.ReadMapBegin();
                    for (int i = 0; i < map.Count; i++)
                    {
                        Skip(prot, map.KeyType);
                        Skip(prot, map.ValueType);
                    }
                    prot.ReadMapEnd();
                    break;
                case TType.Set:
                    TSet set = prot.ReadSetBegin();
                    for (int i = 0; i < set.Count; i++)
                    {
                        Skip(prot, set.ElementType);
                    }
                    prot.ReadSetEnd();
                    break;
                case TType.List:
                    TList list = prot.ReadListBegin();
                    for (int i = 0; i < list.Count; i++)
                    {
                        Skip(prot, list.ElementType);
                    }
                    prot.ReadListEnd();
                    break;
                default:
                    // An unknown type code cannot be skipped: its length is unknown.
                    throw new TException("Cannot skip a value of unknown type " + (int)type);
            }
        }
    }
}
