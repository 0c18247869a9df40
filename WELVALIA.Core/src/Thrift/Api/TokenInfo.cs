/*
 * Pairs a phone number string with a nested TokenKey, and converts both to and from a Thrift
 * struct as field ids 1 and 2. The nested key is encoded by delegating to TokenKey.Write. It is
 * decoded by creating a new TokenKey and calling its Read, so both classes consume the same
 * protocol stream in order. Presence flags set by the setters decide what Write emits.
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
	/// Thrift struct describing one token: phoneNumber (string) as id 1 and tokenKey (TokenKey) as id 2.
	/// </summary>
	[Serializable]
	public class TokenInfo : TBase
	{
		private string _phoneNumber;
		private TokenKey _tokenKey;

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

		public TokenKey TokenKey
		{
			get
			{
				return _tokenKey;
			}
			set
			{
				__isset.tokenKey = true;
				this._tokenKey = value;
			}
		}

		public Isset __isset;
		[Serializable]
		public struct Isset {
			public bool phoneNumber;
			public bool tokenKey;
		}

		public TokenInfo()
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
					case 1:
						if (field.Type == TType.String) {
							PhoneNumber = iprot.ReadString();
						} else { 
							TProtocolUtil.Skip(iprot, field.Type);
						}
						break;
					case 2:
						// A struct at id 2 always replaces any earlier TokenKey with a fresh
						// object before reading, so no values carry over from a previous key.
						if (field.Type == TType.Struct) {
							TokenKey = new TokenKey();
							TokenKey.Read(iprot);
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
			TStruct struc = new TStruct("TokenInfo");
			oprot.WriteStructBegin(struc);
			TField field = new TField();
			if (PhoneNumber != null && __isset.phoneNumber) {
				field.Name = "phoneNumber";
				field.Type = TType.String;
				field.ID = 1;
				oprot.WriteFieldBegin(field);
				oprot.WriteString(PhoneNumber);
				oprot.WriteFieldEnd();
			}
			// A key that is null or unflagged is left out. A TokenKey that is present but empty
			// still writes a struct holding only its stop marker.
			if (TokenKey != null && __isset.tokenKey) {
				field.Name = "tokenKey";
				field.Type = TType.Struct;
				field.ID = 2;
				oprot.WriteFieldBegin(field);
				TokenKey.Write(oprot);
				oprot.WriteFieldEnd();
			}
			oprot.WriteFieldStop();
			oprot.WriteStructEnd();
		}

		public override string ToString() {
			StringBuilder __sb = new StringBuilder("TokenInfo(");
			__sb.Append("PhoneNumber: ");
			__sb.Append(PhoneNumber);
			__sb.Append(",TokenKey: ");
			__sb.Append(TokenKey== null ? "<null>" : TokenKey.ToString());
			__sb.Append(")");
			return __sb.ToString();
		}
	}
}
