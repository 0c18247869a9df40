/*
 * Wraps one public key string for the Thrift TBase interface as field id 1 of a struct. The setter
 * marks presence, and Read assigns the key only when id 1 arrives typed as a string. Write emits
 * the field only when it is both marked and non-null.
 */
using System.Collections.Generic;
using System;
using System.Text;

namespace WELVALIA.Core.ThriftPush.MockupApi
{
  /// <summary>
  /// Thrift struct with one optional string field, publicKey, as id 1.
  /// </summary>
  [Serializable]
  public class TokenKey : global::Thrift.Protocol.TBase, global::Thrift.Protocol.TAbstractBase
  {
    private string _publicKey;

    public string PublicKey
    {
      get
      {
        return _publicKey;
      }
      set
      {
        __isset.publicKey = true;
        this._publicKey = value;
      }
    }

    /// <summary>
    /// Presence flag for PublicKey. It starts false, the setter sets it even for a null value, and
    /// Read never clears it.
    /// </summary>
    public Isset __isset;
    [Serializable]
    public struct Isset {
      public bool publicKey;
    }

    public TokenKey()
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
        // A repeated id 1 overwrites the earlier value; ids other than 1 are skipped by their
        // type.
        switch (field.ID)
        {
          case 1:
            if (field.Type == global::Thrift.Protocol.TType.String) {
              PublicKey = iprot.ReadString();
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
      global::Thrift.Protocol.TStruct struc = new global::Thrift.Protocol.TStruct("TokenKey");
      oprot.WriteStructBegin(struc);
      global::Thrift.Protocol.TField field = new global::Thrift.Protocol.TField();
      // When no key is written, the output is still a complete struct: begin, stop marker, end.
      if (PublicKey != null && __isset.publicKey) {
        field.Name = "publicKey";
        field.Type = global::Thrift.Protocol.TType.String;
        field.ID = 1;
        oprot.WriteFieldBegin(field);
        oprot.WriteString(PublicKey);
        oprot.WriteFieldEnd();
      }
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    public override string ToString() {
      System.Text.StringBuilder __sb = new System.Text.StringBuilder("TokenKey(");
      __sb.Append("PublicKey: ");
      __sb.Append(PublicKey);
      __sb.Append(")");
      return __sb.ToString();
    }
  }
}
