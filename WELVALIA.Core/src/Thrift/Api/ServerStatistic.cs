/*
 * Carries one statistic as a string key and an int value, and converts it to and from the Thrift
 * wire form as field ids 1 and 2. Each property setter records presence in __isset. Write emits
 * only fields marked present, and for the key only when it is also non-null. Read fills fields
 * through those same setters, so a round trip keeps the presence flags.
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
	/// One named counter value; what the statistics service receives as one entry of a list.
	/// </summary>
	[Serializable]
	public class ServerStatistic : TBase
	{
		private string _key;
		private int _value;

		public string Key
		{
			get { return _key; }
			set { __isset.key = true; _key = value; }
		}

		public int Value
		{
			get { return _value; }
			set { __isset.value = true; _value = value; }
		}

		/// <summary>
		/// Presence flags, one per field. They start false on a new instance and Read never clears
		/// them, so a reused instance keeps flags from earlier reads.
		/// </summary>
		public Isset __isset;
		[Serializable]
		public struct Isset {
			public bool key;
			public bool value;
		}

		public ServerStatistic()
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
							Key = iprot.ReadString();
						} else { 
							TProtocolUtil.Skip(iprot, field.Type);
						}
						break;
					case 2:
						if (field.Type == TType.I32) {
							Value = iprot.ReadI32();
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
			TStruct struc = new TStruct("ServerStatistic");
			oprot.WriteStructBegin(struc);
			TField field = new TField();
			if (Key != null && __isset.key) {
				field.Name = "key";
				field.Type = TType.String;
				field.ID = 1;
				oprot.WriteFieldBegin(field);
				oprot.WriteString(Key);
				oprot.WriteFieldEnd();
			}
			// Value has no null state, so presence alone decides. After Value = 0 the field is
			// still written, while an untouched instance writes nothing for it.
			if (__isset.value) {
				field.Name = "value";
				field.Type = TType.I32;
				field.ID = 2;
				oprot.WriteFieldBegin(field);
				oprot.WriteI32(Value);
				oprot.WriteFieldEnd();
			}
			oprot.WriteFieldStop();
			oprot.WriteStructEnd();
		}

		public override string ToString() {
			StringBuilder __sb = new StringBuilder("ServerStatistic(");
			__sb.Append("Key: ").Append(Key).Append(",Value: ").Append(Value);
			__sb.Append(")");
			return __sb.ToString();
		}
	}
}
