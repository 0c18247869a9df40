/*
 * Holds two optional strings, an internal version and a platform, and converts them to and from
 * the Thrift wire format. Read fills the properties through their setters, so each value it reads
 * also turns on the matching __isset flag. Write emits only fields that are both flagged and
 * non-null, so a field that was never read or assigned stays absent after a round trip.
 */
using System;
using System.Text;
using Thrift;
using Thrift.Collections;
using Thrift.Protocol;
using Thrift.Transport;

namespace WELVALIA.Core.Thrift.Api
{
	[Serializable]
	public class ClientVersion : TBase
	{
		private string _internalVersion;
		private string _platform;

		public string InternalVersion
		{
			get
			{
				return _internalVersion;
			}
			set
			{
				__isset.internalVersion = true;
				this._internalVersion = value;
			}
		}

		public string Platform
		{
			get
			{
				return _platform;
			}
			set
			{
				__isset.platform = true;
				this._platform = value;
			}
		}

		/// <summary>
		/// Presence flags, one per field. The property setters set them and Write reads them;
		/// nothing here sets them back to false.
		/// </summary>
		public Isset __isset;
		[Serializable]
		public struct Isset {
			public bool internalVersion;
			public bool platform;
		}

		public ClientVersion()
		{
		}

		public void Read (TProtocol iprot)
		{
			TField field;
			iprot.ReadStructBegin();
			// Reads until the Stop marker. Fields 1 and 2 are kept only when they are strings; an
			// unknown id or a wrong type is skipped, so extra fields from the peer don't break
			// parsing.
			while (true)
			{
				field = iprot.ReadFieldBegin();
				if (field.Type == TType.Stop) { 
					break;
				}
				switch (field.ID)
				{
					case 1:
						if (field.Type == TType.String) {
							InternalVersion = iprot.ReadString();
						} else { 
							TProtocolUtil.Skip(iprot, field.Type);
						}
						break;
					case 2:
						if (field.Type == TType.String) {
							Platform = iprot.ReadString();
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
			TStruct struc = new TStruct("ClientVersion");
			oprot.WriteStructBegin(struc);
			TField field = new TField();
			// Assigning null still sets the flag, but the null check keeps the field off the wire.
			if (InternalVersion != null && __isset.internalVersion) {
				field.Name = "internalVersion";
				field.Type = TType.String;
				field.ID = 1;
				oprot.WriteFieldBegin(field);
				oprot.WriteString(InternalVersion);
				oprot.WriteFieldEnd();
			}
			if (Platform != null && __isset.platform) {
				field.Name = "platform";
				field.Type = TType.String;
				field.ID = 2;
				oprot.WriteFieldBegin(field);
				oprot.WriteString(Platform);
				oprot.WriteFieldEnd();
			}
			oprot.WriteFieldStop();
			oprot.WriteStructEnd();
		}

		public override string ToString() {
			StringBuilder __sb = new StringBuilder("ClientVersion(");
			__sb.Append("InternalVersion: ");
			// Appending a null string adds nothing, so unset values print as an empty gap after
			// the label.
			__sb.Append(InternalVersion);
			__sb.Append(",Platform: ");
			__sb.Append(Platform);
			__sb.Append(")");
			return __sb.ToString();
		}
	}
}
