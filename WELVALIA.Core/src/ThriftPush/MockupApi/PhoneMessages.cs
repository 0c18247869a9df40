/*
 * Holds a Thrift struct of four optional fields (a string-keyed map of TokenKey structs, a list of
 * Signature structs and two 32-bit timeouts) and converts it to and from a Thrift protocol stream.
 * Each property setter marks its field in __isset. Write emits only fields whose flag is set, and
 * for the two collections only when the value is also non-null, so a freshly constructed instance
 * writes just the stop marker. Read assigns through the same properties, so every field it decodes
 * is flagged and will be written back out. Field IDs 1 to 4 link Read and Write, and nested
 * structs are handled by their own Read and Write.
 */
using System.Collections.Generic;
using System;
using System.Text;

namespace WELVALIA.Core.ThriftPush.MockupApi
{
  [Serializable]
  public class PhoneMessages :
  global::Thrift.Protocol.TBase, 
  global::Thrift.Protocol.TAbstractBase {
    private Dictionary<string, TokenKey> _tokenKeys;
    private List<Signature> _signatures;
    /// <summary>
    /// An int cannot be null, so only __isset.nextTimeoutBigSec tells Write whether to emit this
    /// value; the default 0 is never sent on its own.
    /// </summary>
    private int _nextTimeoutBigSec;
    private int _nextTimeoutSmallSec;

    public Dictionary<string, TokenKey> TokenKeys
    {
      get
      {
        return _tokenKeys;
      }
      set
      {
        // Setting the property marks the field as set even when the value is null; Write still
        // skips it while the value is null.
        __isset.tokenKeys = true;
        this._tokenKeys = value;
      }
    }

    public List<Signature> Signatures
    {
      get
      {
        return _signatures;
      }
      set
      {
        __isset.signatures = true;
        this._signatures = value;
      }
    }

    public int NextTimeoutBigSec
    {
      get
      {
        return _nextTimeoutBigSec;
      }
      set
      {
        __isset.nextTimeoutBigSec = true;
        this._nextTimeoutBigSec = value;
      }
    }

    public int NextTimeoutSmallSec
    {
      get
      {
        return _nextTimeoutSmallSec;
      }
      set
      {
        __isset.nextTimeoutSmallSec = true;
        this._nextTimeoutSmallSec = value;
      }
    }


    /// <summary>
    /// Per-field presence flags read by Write; in this class only the property setters change them,
    /// and nothing here clears them.
    /// </summary>
    public Isset __isset;
    [Serializable]
    public struct Isset {
      public bool tokenKeys;
      public bool signatures;
      public bool nextTimeoutBigSec;
      public bool nextTimeoutSmallSec;
    }

    public PhoneMessages() {
    }

    /// <summary>
    /// Consumes fields until the Stop marker, dispatching on field ID. A known ID with an
    /// unexpected wire type, or an unknown ID, is skipped rather than rejected, so streams carrying
    /// extra fields can still be read. Fields absent from the stream keep their current values and
    /// flags.
    /// </summary>
    public void Read (global::Thrift.Protocol.TProtocol iprot)
    {
      @iprot.ReadStructBegin();
      while (true)
      {
        global::Thrift.Protocol.TField field = @iprot.ReadFieldBegin();
        if (field.Type == global::Thrift.Protocol.TType.Stop) { 
          break;
        }
        switch (field.ID)
        {
          case 1:
            if (field.Type == global::Thrift.Protocol.TType.Map) {
              {
                // A fresh dictionary replaces any earlier one; if a key repeats in the stream, the
                // indexer overwrites it, so the last value read for that key wins.
                TokenKeys = new Dictionary<string, TokenKey>();
                global::Thrift.Protocol.TMap _map7 = iprot.ReadMapBegin();
                for( int _i8 = 0; _i8 < _map7.Count; ++_i8)
                {
                  string _key9;
                  TokenKey _val10;
                  _key9 = iprot.ReadString();
                  _val10 = new TokenKey();
                  _val10.Read(iprot);
                  TokenKeys[_key9] = _val10;
                }
                iprot.ReadMapEnd();
              }
            } else { 
              global::Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 2:
            if (field.Type == global::Thrift.Protocol.TType.List) {
              {
                // A fresh list replaces any earlier one, and elements are appended in stream
                // order.
                Signatures = new List<Signature>();
                global::Thrift.Protocol.TList _list11 = iprot.ReadListBegin();
                for( int _i12 = 0; _i12 < _list11.Count; ++_i12)
                {
                  Signature _elem13;
                  _elem13 = new Signature();
                  _elem13 = new Signature();
                  _elem13.Read(iprot);
                  Signatures.Add(_elem13);
                }
                iprot.ReadListEnd();
              }
            } else { 
              global::Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 3:
            if (field.Type == global::Thrift.Protocol.TType.I32) {
              NextTimeoutBigSec = iprot.ReadI32();
            } else { 
              global::Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 4:
            if (field.Type == global::Thrift.Protocol.TType.I32) {
              NextTimeoutSmallSec = iprot.ReadI32();
            } else { 
              global::Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          default: 
            global::Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
            break;
        }
        // ReadFieldEnd runs after every field, including skipped ones, so the protocol is
        // positioned for the next ReadFieldBegin.
        iprot.ReadFieldEnd();
      }
      iprot.ReadStructEnd();
    }

    /// <summary>
    /// Emits set fields in ID order 1 to 4, then a stop marker; one TField instance is reused for
    /// every field header.
    /// </summary>
    public void Write(global::Thrift.Protocol.TProtocol oprot) {
      global::Thrift.Protocol.TStruct struc = new global::Thrift.Protocol.TStruct("PhoneMessages");
      oprot.WriteStructBegin(struc);
      global::Thrift.Protocol.TField field = new global::Thrift.Protocol.TField();
      if (TokenKeys != null && __isset.tokenKeys) {
        field.Name = "tokenKeys";
        field.Type = global::Thrift.Protocol.TType.Map;
        field.ID = 1;
        oprot.WriteFieldBegin(field);
        {
          // The map header declares string keys, struct values and the current count, e.g. 3
          // entries makes the reader's loop run 3 times.
          oprot.WriteMapBegin(new global::Thrift.Protocol.TMap(global::Thrift.Protocol.TType.String, global::Thrift.Protocol.TType.Struct, TokenKeys.Count));
          foreach (string _iter20 in TokenKeys.Keys)
          {
            oprot.WriteString(_iter20);
            TokenKeys[_iter20].Write(oprot);
          }
          oprot.WriteMapEnd();
        }
        oprot.WriteFieldEnd();
      }
      if (Signatures != null && __isset.signatures) {
        field.Name = "signatures";
        field.Type = global::Thrift.Protocol.TType.List;
        field.ID = 2;
        oprot.WriteFieldBegin(field);
        {
          oprot.WriteListBegin(new global::Thrift.Protocol.TList(global::Thrift.Protocol.TType.Struct, Signatures.Count));
          foreach (Signature _iter21 in Signatures)
          {
            _iter21.Write(oprot);
          }
          oprot.WriteListEnd();
        }
        oprot.WriteFieldEnd();
      }
      if (__isset.nextTimeoutBigSec) {
        field.Name = "nextTimeoutBigSec";
        field.Type = global::Thrift.Protocol.TType.I32;
        field.ID = 3;
        oprot.WriteFieldBegin(field);
        oprot.WriteI32(NextTimeoutBigSec);
        oprot.WriteFieldEnd();
      }
      if (__isset.nextTimeoutSmallSec) {
        field.Name = "nextTimeoutSmallSec";
        field.Type = global::Thrift.Protocol.TType.I32;
        field.ID = 4;
        oprot.WriteFieldBegin(field);
        oprot.WriteI32(NextTimeoutSmallSec);
        oprot.WriteFieldEnd();
      }
      // The stop marker is what ends the loop in Read.
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    /// <summary>
    /// Appends every field regardless of __isset, so an unset timeout shows as 0.
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("PhoneMessages(");
      __sb.Append("TokenKeys: ");
      __sb.Append(TokenKeys);
      __sb.Append(",Signatures: ");
      __sb.Append(Signatures);
      __sb.Append(",NextTimeoutBigSec: ");
      __sb.Append(NextTimeoutBigSec);
      __sb.Append(",NextTimeoutSmallSec: ");
      __sb.Append(NextTimeoutSmallSec);
      __sb.Append(")");
      return __sb.ToString();
    }

  }

}
