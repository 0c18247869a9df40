/*
 * Holds two optional strings and moves them to and from a Thrift protocol stream. Each property
 * setter also raises its flag in __isset, and Read assigns through those setters, so any value it
 * reads will be written again. Write emits only fields that are both flagged and non-null, then a
 * stop marker.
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
	/// Thrift struct with two optional string fields, apiKey as id 1 and sharedSecret as id 2: the
	/// credentials the licensing service hands out on activation.
	/// </summary>
	[Serializable]
	public class ServerIdentity : TBase
	{
		private string _apiKey;
		private string _sharedSecret;

		public string ApiKey
		{
			get
			{
				return _apiKey;
			}
			set
			{
				__isset.apiKey = true;
				this._apiKey = value;
			}
		}

		public string SharedSecret
		{
			get
			{
				return _sharedSecret;
			}
			set
			{
				__isset.sharedSecret = true;
				this._sharedSecret = value;
			}
		}

		/// <summary>
		/// Flags record whether each field was ever assigned; a field set to null stays flagged,
		/// but Write still skips it.
		/// </summary>
		public Isset __isset;
		[Serializable]
		public struct Isset {
			public bool apiKey;
			public bool sharedSecret;
		}

		public ServerIdentity()
		{
		}

		public void Read (TProtocol iprot)
		{
			iprot.ReadStructBegin();
			// Reads field by field until the stop marker. Unknown ids, and known ids whose wire
			// type isn't string, are skipped, so an unexpected field does not end the read.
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
							ApiKey = iprot.ReadString();
						} else { 
							TProtocolUtil.Skip(iprot, field.Type);
						}
						break;
					case 2:
						if (field.Type == TType.String) {
							SharedSecret = iprot.ReadString();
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
			TStruct struc = new TStruct("ServerIdentity");
			oprot.WriteStructBegin(struc);
			TField field = new TField();
			// For example, with only ApiKey set, the output holds field 1 and the stop marker,
			// with no field 2.
			if (ApiKey != null && __isset.apiKey) {
				field.Name = "apiKey";
				field.Type = TType.String;
				field.ID = 1;
				oprot.WriteFieldBegin(field);
				oprot.WriteString(ApiKey);
				oprot.WriteFieldEnd();
			}
			if (SharedSecret != null && __isset.sharedSecret) {
				field.Name = "sharedSecret";
				field.Type = TType.String;
				field.ID = 2;
				oprot.WriteFieldBegin(field);
				oprot.WriteString(SharedSecret);
				oprot.WriteFieldEnd();
			}
			oprot.WriteFieldStop();
			oprot.WriteStructEnd();
		}

		/// <summary>
		/// Prints both values as stored, and a null value appends nothing.
		/// </summary>
		public override string ToString() {
			StringBuilder __sb = new StringBuilder("ServerIdentity(");
			__sb.Append("ApiKey: ");
			__sb.Append(ApiKey);
			__sb.Append(",SharedSecret: ");
			__sb.Append(SharedSecret);
			__sb.Append(")");
			return __sb.ToString();
		}
	}
}
