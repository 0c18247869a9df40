/*
 * Carries a map of TokenInfo structs, a list of Signature structs and two int timeouts across a
 * Thrift protocol, with the same write-if-flagged scheme as the other structs in this namespace.
 * Setters raise presence flags, Write emits only fields that are flagged (and non-null, for the
 * collections), and Read assigns through the setters. The reply of PushService.getPhoneMessages2
 * is decoded into this type.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Thrift;
using Thrift.Collections;
using Thrift.Protocol;
using Thrift.Transport;

namespace WELVALIA.Core.Thrift.Api
{
	/// <summary>
	/// Thrift struct carrying token infos by user id as id 1, a list of signatures as id 2 and the
	/// two polling timeouts in seconds (i32) as ids 3 and 4.
	/// </summary>
	[Serializable]
	public class PhoneMessages2 : TBase
	{
		/// <summary>
		/// Replaced as a whole whenever field 1 is read. Within one map, a duplicate key keeps the
		/// entry read last.
		/// </summary>
		private Dictionary<string, TokenInfo> _tokens;
		private List<Signature> _signatures;
		private int _nextTimeoutBigSec;
		private int _nextTimeoutSmallSec;

		public Dictionary<string, TokenInfo> Tokens
		{
			get
			{
				return _tokens;
			}
			// The flag is raised even for null; the Tokens != null test in Write then keeps the
			// field out.
			set
			{
				__isset.tokens = true;
				this._tokens = value;
			}
		}

		public List<Signature> Signatures
		{
			get
			{
				return _signatures;
			}
			set
			{
				__isset.signatures = true;
				this._signatures = value;
			}
		}

		public int NextTimeoutBigSec
		{
			get
			{
				return _nextTimeoutBigSec;
			}
			set
			{
				__isset.nextTimeoutBigSec = true;
				this._nextTimeoutBigSec = value;
			}
		}

		public int NextTimeoutSmallSec
		{
			get
			{
				return _nextTimeoutSmallSec;
			}
			set
			{
				__isset.nextTimeoutSmallSec = true;
				this._nextTimeoutSmallSec = value;
			}
		}

		/// <summary>
		/// One flag per field, set only by the setters and never reset. This is how Write tells an
		/// unset int from one deliberately set to 0.
		/// </summary>
		public Isset __isset;
		[Serializable]
		public struct Isset {
			public bool tokens;
			public bool signatures;
			public bool nextTimeoutBigSec;
			public bool nextTimeoutSmallSec;
		}

		public PhoneMessages2()
		{
		}

		/// <summary>
		/// Reads fields until Stop, in any order. Mismatched wire types and unknown ids are skipped
		/// with TProtocolUtil.Skip, which leaves the property and its flag untouched and keeps
		/// later fields readable.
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
						if (field.Type == TType.Map) {
							{
								// Assigned before ReadMapBegin, so an empty map on the wire still
								// yields a non-null, flagged, empty dictionary.
								Tokens = new Dictionary<string, TokenInfo>();
								TMap _map1 = iprot.ReadMapBegin();
								// For each of the header's Count entries, a string key is read,
								// then a TokenInfo reads its own nested struct from the same
								// stream.
								for( int _i2 = 0; _i2 < _map1.Count; ++_i2)
								{
									string _key3;
									TokenInfo _val4;
									_key3 = iprot.ReadString();
									_val4 = new TokenInfo();
									_val4.Read(iprot);
									Tokens[_key3] = _val4;
								}
								iprot.ReadMapEnd();
							}
						} else { 
							TProtocolUtil.Skip(iprot, field.Type);
						}
						break;
					case 2:
						if (field.Type == TType.List) {
							{
								// An empty list on the wire gives a flagged, empty list, so Write
								// sends it back as an empty list rather than omitting it.
								Signatures = new List<Signature>();
								TList _list5 = iprot.ReadListBegin();
								for( int _i6 = 0; _i6 < _list5.Count; ++_i6)
								{
									Signature _elem7;
									_elem7 = new Signature();
									_elem7.Read(iprot);
									Signatures.Add(_elem7);
								}
								iprot.ReadListEnd();
							}
						} else { 
							TProtocolUtil.Skip(iprot, field.Type);
						}
						break;
					case 3:
						if (field.Type == TType.I32) {
							NextTimeoutBigSec = iprot.ReadI32();
						} else { 
							TProtocolUtil.Skip(iprot, field.Type);
						}
						break;
					case 4:
						if (field.Type == TType.I32) {
							NextTimeoutSmallSec = iprot.ReadI32();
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

		/// <summary>
		/// Fields go out in id order, each guarded by its flag, and the struct closes with
		/// WriteFieldStop. Without that Stop marker, a reader's loop would not end.
		/// </summary>
		public void Write(TProtocol oprot) {
			TStruct struc = new TStruct("PhoneMessages2");
			oprot.WriteStructBegin(struc);
			TField field = new TField();
			if (Tokens != null && __isset.tokens) {
				field.Name = "tokens";
				field.Type = TType.Map;
				field.ID = 1;
				oprot.WriteFieldBegin(field);
				{
					// Each TokenInfo writes itself, so a null value stored under a key makes this
					// loop throw.
					oprot.WriteMapBegin(new TMap(TType.String, TType.Struct, Tokens.Count));
					foreach (string _iter8 in Tokens.Keys)
					{
						oprot.WriteString(_iter8);
						Tokens[_iter8].Write(oprot);
					}
					oprot.WriteMapEnd();
				}
				oprot.WriteFieldEnd();
			}
			if (Signatures != null && __isset.signatures) {
				field.Name = "signatures";
				field.Type = TType.List;
				field.ID = 2;
				oprot.WriteFieldBegin(field);
				{
					oprot.WriteListBegin(new TList(TType.Struct, Signatures.Count));
					foreach (Signature _iter9 in Signatures)
					{
						_iter9.Write(oprot);
					}
					oprot.WriteListEnd();
				}
				oprot.WriteFieldEnd();
			}
			// No null check is possible for an int; a flagged 0 is written and an unflagged value
			// is not.
			if (__isset.nextTimeoutBigSec) {
				field.Name = "nextTimeoutBigSec";
				field.Type = TType.I32;
				field.ID = 3;
				oprot.WriteFieldBegin(field);
				oprot.WriteI32(NextTimeoutBigSec);
				oprot.WriteFieldEnd();
			}
			if (__isset.nextTimeoutSmallSec) {
				field.Name = "nextTimeoutSmallSec";
				field.Type = TType.I32;
				field.ID = 4;
				oprot.WriteFieldBegin(field);
				oprot.WriteI32(NextTimeoutSmallSec);
				oprot.WriteFieldEnd();
			}
			oprot.WriteFieldStop();
			oprot.WriteStructEnd();
		}

		/// <summary>
		/// Collections appear as their ToString result, not element by element. The ints show even
		/// when unset.
		/// </summary>
		public override string ToString() {
			StringBuilder __sb = new StringBuilder("PhoneMessages2(");
			__sb.Append("Tokens: ");
			__sb.Append(Tokens);
			__sb.Append(",Signatures: ");
			__sb.Append(Signatures);
			__sb.Append(",NextTimeoutBigSec: ");
			__sb.Append(NextTimeoutBigSec);
			__sb.Append(",NextTimeoutSmallSec: ");
			__sb.Append(NextTimeoutSmallSec);
			__sb.Append(")");
			return __sb.ToString();
		}
	}
}
