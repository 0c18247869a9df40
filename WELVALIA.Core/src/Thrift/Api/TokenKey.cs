/*
 * Wraps one public key string as a Thrift struct with field id 1. The setter marks the field
 * present, and Write emits it only when it is marked and non-null. Read assigns it only when id 1
 * arrives as a string, and skips every other field.
 */
using System;
using System.Text;
using Thrift;
using Thrift.Collections;
using Thrift.Protocol;
using Thrift.Transport;

namespace WELVALIA.Core.Thrift.Api
{
	/// <summary>
	/// Thrift struct with one optional string field, publicKey, as id 1.
	/// </summary>
	[Serializable]
	public class TokenKey : TBase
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

		public Isset __isset;
		[Serializable]
		public struct Isset {
			public bool publicKey;
		}

		public TokenKey()
		{
		}

		public void Read (TProtocol iprot)
		{
			iprot.ReadStructBegin();
			while (true)
			{
				TField field = iprot.ReadFieldBegin();
				if (field.Type == TType.Stop) { 
					break;
				}
				switch (field.ID)
				{
					// If id 1 appears more than once, the last value read wins.
					case 1:
						if (field.Type == TType.String) {
							PublicKey = iprot.ReadString();
						} else { 
							TProtocolUtil.Skip(iprot, field.Type);
						}
						break;
					default: 
						TProtocolUtil.Skip(iprot, field.Type);
						break;
				}
				iprot.ReadFieldEnd();
			}
			iprot.ReadStructEnd();
		}

		public void Write(TProtocol oprot) {
			TStruct struc = new TStruct("TokenKey");
			oprot.WriteStructBegin(struc);
			TField field = new TField();
			// An instance whose key was never set, or was set to null, still writes a valid
			// struct: the struct begin, the stop marker and the struct end.
			if (PublicKey != null && __isset.publicKey) {
				field.Name = "publicKey";
				field.Type = TType.String;
				field.ID = 1;
				oprot.WriteFieldBegin(field);
				oprot.WriteString(PublicKey);
				oprot.WriteFieldEnd();
			}
			oprot.WriteFieldStop();
			oprot.WriteStructEnd();
		}

		public override string ToString() {
			StringBuilder __sb = new StringBuilder("TokenKey(");
			__sb.Append("PublicKey: ");
			__sb.Append(PublicKey);
			__sb.Append(")");
			return __sb.ToString();
		}
	}
}
