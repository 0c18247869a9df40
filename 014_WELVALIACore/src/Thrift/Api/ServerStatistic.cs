using System;
using System.Text;
using Thrift;
using Thrift.Collections;
using Thrift.Protocol;
using Thrift.Transport;

namespace WELVALIA.Core.Thrift.Api
{
	/// <summary>
	/// Thrift struct without fields; what the statistics service receives as one entry of a list.
	/// </summary>
	[Serializable]
	public class ServerStatistic : TBase
	{
		public Isset __isset;
		[Serializable]
		public struct Isset {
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
			oprot.WriteFieldStop();
			oprot.WriteStructEnd();
		}

		public override string ToString() {
			StringBuilder __sb = new StringBuilder("ServerStatistic(");
			__sb.Append(")");
			return __sb.ToString();
		}
	}
}
