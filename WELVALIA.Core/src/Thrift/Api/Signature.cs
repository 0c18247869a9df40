/*
 * Holds a sign string and a timestamp string, and converts them to and from a Thrift struct with
 * field ids 1 and 2. Each setter marks its field present in __isset, and Write skips a field that
 * is unmarked or null. Read leaves a field untouched when the input lacks it, so both properties
 * may be null after reading.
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
	/// Thrift struct with two optional string fields, sign as id 1 and timestamp as id 2.
	/// </summary>
	[Serializable]
	public class Signature : TBase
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

		public Isset __isset;
		[Serializable]
		public struct Isset {
			public bool sign;
			public bool timestamp;
		}

		public Signature()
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
				// Fields are read until the stop marker, in whatever order they arrive. A known id
				// with an unexpected type is skipped instead of failing, which leaves that
				// property unset.
				switch (field.ID)
				{
					case 1:
						if (field.Type == TType.String) {
							Sign = iprot.ReadString();
						} else { 
							TProtocolUtil.Skip(iprot, field.Type);
						}
						break;
					case 2:
						if (field.Type == TType.String) {
							Timestamp = iprot.ReadString();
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
			TStruct struc = new TStruct("Signature");
			oprot.WriteStructBegin(struc);
			TField field = new TField();
			// Example: Sign = "x" with Timestamp never set writes field 1, then the stop marker.
			// Setting Timestamp = null marks it present but still writes nothing for it.
			if (Sign != null && __isset.sign) {
				field.Name = "sign";
				field.Type = TType.String;
				field.ID = 1;
				oprot.WriteFieldBegin(field);
				oprot.WriteString(Sign);
				oprot.WriteFieldEnd();
			}
			if (Timestamp != null && __isset.timestamp) {
				field.Name = "timestamp";
				field.Type = TType.String;
				field.ID = 2;
				oprot.WriteFieldBegin(field);
				oprot.WriteString(Timestamp);
				oprot.WriteFieldEnd();
			}
			oprot.WriteFieldStop();
			oprot.WriteStructEnd();
		}

		public override string ToString() {
			StringBuilder __sb = new StringBuilder("Signature(");
			__sb.Append("Sign: ");
			__sb.Append(Sign);
			__sb.Append(",Timestamp: ");
			__sb.Append(Timestamp);
			__sb.Append(")");
			return __sb.ToString();
		}
	}
}
