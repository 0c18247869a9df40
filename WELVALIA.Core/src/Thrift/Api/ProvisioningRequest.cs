/*
 * Four optional strings travel as one Thrift struct. Each setter raises a presence flag, Write
 * sends a field only when its flag is set and its value is non-null, and Read fills fields through
 * the setters. Reading a serialized instance and writing it again reproduces the same set of
 * fields.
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
	/// Thrift struct with four optional string fields: name as id 1, phoneNumber as id 2, email as
	/// id 3 and tokenData as id 4.
	/// </summary>
	[Serializable]
	public class ProvisioningRequest : TBase
	{
		/// <summary>
		/// Any of these may be null: a null value is simply left off the wire by Write, even when
		/// its flag is set.
		/// </summary>
		private string _name;
		private string _phoneNumber;
		private string _email;
		private string _tokenData;

		public string Name
		{
			get
			{
				return _name;
			}
			set
			{
				__isset.name = true;
				this._name = value;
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

		public string Email
		{
			get
			{
				return _email;
			}
			set
			{
				__isset.email = true;
				this._email = value;
			}
		}

		public string TokenData
		{
			get
			{
				return _tokenData;
			}
			set
			{
				__isset.tokenData = true;
				this._tokenData = value;
			}
		}

		/// <summary>
		/// A flag becomes true on any assignment, including null, and nothing here clears it.
		/// </summary>
		public Isset __isset;
		[Serializable]
		public struct Isset {
			public bool name;
			public bool phoneNumber;
			public bool email;
			public bool tokenData;
		}

		public ProvisioningRequest()
		{
		}

		/// <summary>
		/// All four fields are strings. A field whose id matches but whose wire type is not String
		/// is skipped, like an unknown id, leaving that property unset.
		/// </summary>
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
							Name = iprot.ReadString();
						} else { 
							TProtocolUtil.Skip(iprot, field.Type);
						}
						break;
					case 2:
						if (field.Type == TType.String) {
							PhoneNumber = iprot.ReadString();
						} else { 
							TProtocolUtil.Skip(iprot, field.Type);
						}
						break;
					case 3:
						if (field.Type == TType.String) {
							Email = iprot.ReadString();
						} else { 
							TProtocolUtil.Skip(iprot, field.Type);
						}
						break;
					case 4:
						if (field.Type == TType.String) {
							TokenData = iprot.ReadString();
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
			TStruct struc = new TStruct("ProvisioningRequest");
			oprot.WriteStructBegin(struc);
			TField field = new TField();
			// Each field needs both its flag and a non-null value. For example, setting only Email
			// and TokenData writes ids 3 and 4 and then the Stop marker.
			if (Name != null && __isset.name) {
				field.Name = "name";
				field.Type = TType.String;
				field.ID = 1;
				oprot.WriteFieldBegin(field);
				oprot.WriteString(Name);
				oprot.WriteFieldEnd();
			}
			if (PhoneNumber != null && __isset.phoneNumber) {
				field.Name = "phoneNumber";
				field.Type = TType.String;
				field.ID = 2;
				oprot.WriteFieldBegin(field);
				oprot.WriteString(PhoneNumber);
				oprot.WriteFieldEnd();
			}
			if (Email != null && __isset.email) {
				field.Name = "email";
				field.Type = TType.String;
				field.ID = 3;
				oprot.WriteFieldBegin(field);
				oprot.WriteString(Email);
				oprot.WriteFieldEnd();
			}
			if (TokenData != null && __isset.tokenData) {
				field.Name = "tokenData";
				field.Type = TType.String;
				field.ID = 4;
				oprot.WriteFieldBegin(field);
				oprot.WriteString(TokenData);
				oprot.WriteFieldEnd();
			}
			oprot.WriteFieldStop();
			oprot.WriteStructEnd();
		}

		/// <summary>
		/// Unset fields print as empty, because appending a null string adds nothing.
		/// </summary>
		public override string ToString() {
			StringBuilder __sb = new StringBuilder("ProvisioningRequest(");
			__sb.Append("Name: ");
			__sb.Append(Name);
			__sb.Append(",PhoneNumber: ");
			__sb.Append(PhoneNumber);
			__sb.Append(",Email: ");
			__sb.Append(Email);
			__sb.Append(",TokenData: ");
			__sb.Append(TokenData);
			__sb.Append(")");
			return __sb.ToString();
		}
	}
}
