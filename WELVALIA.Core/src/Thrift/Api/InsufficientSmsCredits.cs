/*
 * Lets a single text travel through Thrift as an exception object. Read restores it from a
 * protocol, Write emits it, and the __isset flag set by the Message setter controls whether Write
 * includes it.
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
	/// Thrift exception with one optional string field, message, as id 1.
	/// </summary>
	[Serializable]
	public class InsufficientSmsCredits : TException, TBase
	{
		private string _message;

		public string Message
		{
			get
			{
				return _message;
			}
			set
			{
				// Raised on every assignment, even null, so the flag alone does not mean a value
				// exists.
				__isset.message = true;
				this._message = value;
			}
		}

		public Isset __isset;
		[Serializable]
		public struct Isset {
			public bool message;
		}

		public InsufficientSmsCredits()
		{
		}

		public void Read (TProtocol iprot)
		{
			iprot.ReadStructBegin();
			// Loops until the Stop marker. A field with an unexpected id or type is skipped rather
			// than failing the read.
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
							Message = iprot.ReadString();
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
			TStruct struc = new TStruct("InsufficientSmsCredits");
			oprot.WriteStructBegin(struc);
			TField field = new TField();
			// Message is written only when it is both flagged and non-null. Otherwise the struct
			// holds just the Stop marker.
			if (Message != null && __isset.message) {
				field.Name = "message";
				field.Type = TType.String;
				field.ID = 1;
				oprot.WriteFieldBegin(field);
				oprot.WriteString(Message);
				oprot.WriteFieldEnd();
			}
			oprot.WriteFieldStop();
			oprot.WriteStructEnd();
		}

		public override string ToString() {
			StringBuilder __sb = new StringBuilder("InsufficientSmsCredits(");
			__sb.Append("Message: ");
			// A null Message appends nothing here.
			__sb.Append(Message);
			__sb.Append(")");
			return __sb.ToString();
		}
	}
}
