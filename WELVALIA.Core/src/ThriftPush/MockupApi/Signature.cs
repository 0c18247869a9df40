/*
 * Carries a sign string and a timestamp string through the Thrift TBase interface, with sign as
 * field id 1 and timestamp as field id 2. Both setters mark their field present in __isset, and
 * Read assigns through those setters as fields arrive. Write emits a field only when it is marked
 * and non-null, and closes the struct with a stop marker either way.
 */
using System.Collections.Generic;
using System;
using System.Text;

namespace WELVALIA.Core.ThriftPush.MockupApi
{
  /// <summary>
  /// Thrift struct with two optional string fields, sign as id 1 and timestamp as id 2.
  /// </summary>
  [Serializable]
  public class Signature : global::Thrift.Protocol.TBase, global::Thrift.Protocol.TAbstractBase
  {
    private string _sign;
    private string _timestamp;

    public string Sign
    {
      get
      {
        return _sign;
      }
      set
      {
        __isset.sign = true;
        this._sign = value;
      }
    }

    public string Timestamp
    {
      get
      {
        return _timestamp;
      }
      set
      {
        __isset.timestamp = true;
        this._timestamp = value;
      }
    }

    /// <summary>
    /// Public presence flags. They let callers tell an unset property from one explicitly set to
    /// null, since the getter returns null in both cases.
    /// </summary>
    public Isset __isset;
    [Serializable]
    public struct Isset {
      public bool sign;
      public bool timestamp;
    }

    public Signature()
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
        // Fields may arrive in any order and are matched by id only. An id with the wrong type,
        // and any unknown id, is skipped with TProtocolUtil.Skip, so the reader stays aligned with
        // the next field.
        switch (field.ID)
        {
          case 1:
            if (field.Type == global::Thrift.Protocol.TType.String) {
              Sign = iprot.ReadString();
            } else { 
              global::Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 2:
            if (field.Type == global::Thrift.Protocol.TType.String) {
              Timestamp = iprot.ReadString();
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
      global::Thrift.Protocol.TStruct struc = new global::Thrift.Protocol.TStruct("Signature");
      oprot.WriteStructBegin(struc);
      global::Thrift.Protocol.TField field = new global::Thrift.Protocol.TField();
      if (Sign != null && __isset.sign) {
        field.Name = "sign";
        field.Type = global::Thrift.Protocol.TType.String;
        field.ID = 1;
        oprot.WriteFieldBegin(field);
        oprot.WriteString(Sign);
        oprot.WriteFieldEnd();
      }
      // Example: Sign = "a" and Timestamp = "b" writes field 1, field 2 and the stop marker. With
      // only Timestamp set, field 1 is left out.
      if (Timestamp != null && __isset.timestamp) {
        field.Name = "timestamp";
        field.Type = global::Thrift.Protocol.TType.String;
        field.ID = 2;
        oprot.WriteFieldBegin(field);
        oprot.WriteString(Timestamp);
        oprot.WriteFieldEnd();
      }
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    public override string ToString() {
      System.Text.StringBuilder __sb = new System.Text.StringBuilder("Signature(");
      __sb.Append("Sign: ");
      __sb.Append(Sign);
      __sb.Append(",Timestamp: ");
      __sb.Append(Timestamp);
      __sb.Append(")");
      return __sb.ToString();
    }
  }
}
