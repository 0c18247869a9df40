#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Zalsarel {

#region Messages
/// <summary>
/// The debugger steps over members marked this way, so stepping into a parse or write call returns
/// to the caller's code. Implementing IMessage&lt;Country&gt; lets the library's parser and
/// formatters handle this type like any other message, even though it declares no fields.
/// </summary>
[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
public sealed class Country : pb::IMessage<Country> {
  /// <summary>
  /// One shared parser for the type. Its factory lambda creates an empty Country for each parse,
  /// and MergeFrom then fills it from the input.
  /// </summary>
  private static readonly pb::MessageParser<Country> _parser = new pb::MessageParser<Country>(() => new Country());
  /// <summary>
  /// Holds every field seen while parsing, because the class declares none. It stays null until the
  /// first field is read or merged in, and each method below checks for null rather than assuming a
  /// set exists.
  /// </summary>
  private pb::UnknownFieldSet _unknownFields;

  /// <summary>
  /// Callers parse with Country.Parser.ParseFrom(bytes), and the same parser instance is returned
  /// on every call.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public static pb::MessageParser<Country> Parser { get { return _parser; } }

  /// <summary>
  /// The static descriptor is looked up by position, not by name: index 0 takes the first message
  /// type in the file descriptor held by CountryReflection.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public static pbr::MessageDescriptor Descriptor {
    get { return global::Zalsarel.CountryReflection.Descriptor.MessageTypes[0]; }
  }

  /// <summary>
  /// Explicit implementation, so code that holds the message only as IMessage still reaches the
  /// same static descriptor.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  pbr::MessageDescriptor pb::IMessage.Descriptor {
    get { return Descriptor; }
  }

  /// <summary>
  /// Creates an empty Country with no unknown fields. It serializes to zero bytes and compares
  /// equal to any other empty instance.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public Country() {
  }

  /// <summary>
  /// Copy constructor. Passing a null other throws a NullReferenceException when it reads
  /// other._unknownFields.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public Country(Country other) : this() {
    // Cloning the set, rather than copying the reference, means later merges into the copy do not
    // change the source. When other holds no unknown fields the clone is null, so the copy stays
    // empty too.
    _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
  }

  /// <summary>
  /// Deep copy through the copy constructor. The result is a separate object whose unknown fields
  /// can change independently of this one.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public Country Clone() {
    return new Country(this);
  }

  /// <summary>
  /// Routes any object to the typed overload. A non-Country argument, or null, becomes null after
  /// the as cast and so compares unequal.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public override bool Equals(object other) {
    return Equals(other as Country);
  }

  /// <summary>
  /// Value equality over the only state the class has, the unknown-field set.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public bool Equals(Country other) {
    // Null is never equal to an instance.
    if (ReferenceEquals(other, null)) {
      return false;
    }
    // The same reference short-circuits to true without comparing the field sets.
    if (ReferenceEquals(other, this)) {
      return true;
    }
    // object.Equals treats two nulls as equal, so two empty messages match. When both sets exist,
    // UnknownFieldSet's own Equals compares their contents, so two separate messages parsed from
    // the same fields compare equal.
    return object.Equals(_unknownFields, other._unknownFields);
  }

  /// <summary>
  /// The hash is built from the unknown-field set only, which keeps it consistent with Equals.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public override int GetHashCode() {
    // Starts at 1, so an empty message hashes to 1, not 0. When fields are present the set's hash
    // is XORed in: for example, a set hash of 6 gives 1 ^ 6 = 7.
    int hash = 1;
    if (_unknownFields != null) {
      hash ^= _unknownFields.GetHashCode();
    }
    return hash;
  }

  /// <summary>
  /// Text form for logs and debugging rather than a stable interchange format.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public override string ToString() {
    // JsonFormatter writes declared fields only. Country declares none, so the text shows an empty
    // object whatever unknown fields the instance holds.
    return pb::JsonFormatter.ToDiagnosticString(this);
  }

  /// <summary>
  /// Serializes the message into a stream owned by the caller. That stream buffers, so a caller
  /// writing to it directly must flush it.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void WriteTo(pb::CodedOutputStream output) {
    // With no unknown fields nothing is written, so an empty Country is zero bytes on the wire.
    if (_unknownFields != null) {
      // Writes each stored field back as its tag and value. This is how data the class cannot name
      // survives a parse-and-write round trip.
      _unknownFields.WriteTo(output);
    }
  }

  /// <summary>
  /// Returns the byte count WriteTo will produce, which callers use to size buffers or length
  /// prefixes. Both methods must keep walking the same data, or a length prefix would disagree with
  /// the bytes written.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public int CalculateSize() {
    // Zero is the correct size for an empty message, matching WriteTo writing nothing.
    int size = 0;
    if (_unknownFields != null) {
      // Adds the exact byte length of the stored fields, including their tags.
      size += _unknownFields.CalculateSize();
    }
    return size;
  }

  /// <summary>
  /// Merges another Country into this one. Afterwards this instance holds the fields of both, and
  /// other is left unchanged.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void MergeFrom(Country other) {
    // Merging from null does nothing instead of throwing.
    if (other == null) {
      return;
    }
    // The library returns the combined set and creates one when this instance has none, so the
    // result must be stored back into the field.
    _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
  }

  /// <summary>
  /// Reads fields until the input ends and appends them to whatever this instance already holds, so
  /// calling it on two inputs in turn gives their union.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void MergeFrom(pb::CodedInputStream input) {
    uint tag;
    // ReadTag returns 0 at the end of the input, which stops the loop. Every non-zero tag is a
    // field still to be consumed.
    while ((tag = input.ReadTag()) != 0) {
      // With no declared fields there is no switch on the tag: every field, whatever its number,
      // goes to the unknown set. MergeFieldFrom reads the value that follows the tag the stream
      // just returned, so the ReadTag call above must come first or the stream would fall out of
      // step.
      _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
    }
  }

  #region Nested types
  /// <summary>Container for nested types declared in the Country message type.</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public static class Types {
    /// <summary>
    /// Number-keyed codes nested under the message. The zero member EmptyCode is also what
    /// default(Code) and an unset field of this type hold. The runtime's JSON formatter writes and
    /// accepts the OriginalName strings rather than the C# member names, so Sk appears in JSON as
    /// "SK".
    /// </summary>
    public enum Code {
      /// <summary>
      ///  Empty field specifying country code
      /// </summary>
      [pbr::OriginalName("EMPTY_CODE")] EmptyCode = 0,
      /// <summary>
      /// After zero, numbering starts with Sk at 1, and the same number selects Slovakia in the
      /// Name enum. From 2 onward the order follows the Name list, not the letters of the codes: Kh
      /// is 38 because it pairs with Cambodia at 38.
      /// </summary>
      [pbr::OriginalName("SK")] Sk = 1,
      [pbr::OriginalName("AF")] Af = 2,
      [pbr::OriginalName("AX")] Ax = 3,
      [pbr::OriginalName("AL")] Al = 4,
      [pbr::OriginalName("DZ")] Dz = 5,
      [pbr::OriginalName("AS")] As = 6,
      [pbr::OriginalName("AD")] Ad = 7,
      [pbr::OriginalName("AO")] Ao = 8,
      [pbr::OriginalName("AI")] Ai = 9,
      [pbr::OriginalName("AQ")] Aq = 10,
      [pbr::OriginalName("AG")] Ag = 11,
      [pbr::OriginalName("AR")] Ar = 12,
      [pbr::OriginalName("AM")] Am = 13,
      [pbr::OriginalName("AW")] Aw = 14,
      [pbr::OriginalName("AU")] Au = 15,
      [pbr::OriginalName("AT")] At = 16,
      [pbr::OriginalName("AZ")] Az = 17,
      [pbr::OriginalName("BS")] Bs = 18,
      [pbr::OriginalName("BH")] Bh = 19,
      [pbr::OriginalName("BD")] Bd = 20,
      [pbr::OriginalName("BB")] Bb = 21,
      [pbr::OriginalName("BY")] By = 22,
      [pbr::OriginalName("BE")] Be = 23,
      [pbr::OriginalName("BZ")] Bz = 24,
      [pbr::OriginalName("BJ")] Bj = 25,
      [pbr::OriginalName("BM")] Bm = 26,
      [pbr::OriginalName("BT")] Bt = 27,
      [pbr::OriginalName("BO")] Bo = 28,
      [pbr::OriginalName("BA")] Ba = 29,
      [pbr::OriginalName("BW")] Bw = 30,
      [pbr::OriginalName("BV")] Bv = 31,
      [pbr::OriginalName("BR")] Br = 32,
      [pbr::OriginalName("IO")] Io = 33,
      [pbr::OriginalName("BN")] Bn = 34,
      [pbr::OriginalName("BG")] Bg = 35,
      [pbr::OriginalName("BF")] Bf = 36,
      [pbr::OriginalName("BI")] Bi = 37,
      [pbr::OriginalName("KH")] Kh = 38,
      [pbr::OriginalName("CM")] Cm = 39,
      [pbr::OriginalName("CA")] Ca = 40,
      [pbr::OriginalName("CV")] Cv = 41,
      [pbr::OriginalName("KY")] Ky = 42,
      [pbr::OriginalName("CF")] Cf = 43,
      [pbr::OriginalName("TD")] Td = 44,
      [pbr::OriginalName("CL")] Cl = 45,
      [pbr::OriginalName("CN")] Cn = 46,
      [pbr::OriginalName("CX")] Cx = 47,
      [pbr::OriginalName("CC")] Cc = 48,
      [pbr::OriginalName("CO")] Co = 49,
      [pbr::OriginalName("KM")] Km = 50,
      [pbr::OriginalName("CG")] Cg = 51,
      [pbr::OriginalName("CD")] Cd = 52,
      [pbr::OriginalName("CK")] Ck = 53,
      [pbr::OriginalName("CR")] Cr = 54,
      [pbr::OriginalName("CI")] Ci = 55,
      [pbr::OriginalName("HR")] Hr = 56,
      [pbr::OriginalName("CU")] Cu = 57,
      [pbr::OriginalName("CY")] Cy = 58,
      [pbr::OriginalName("CZ")] Cz = 59,
      [pbr::OriginalName("DK")] Dk = 60,
      [pbr::OriginalName("DJ")] Dj = 61,
      [pbr::OriginalName("DM")] Dm = 62,
      [pbr::OriginalName("DO")] Do = 63,
      [pbr::OriginalName("EC")] Ec = 64,
      [pbr::OriginalName("EG")] Eg = 65,
      [pbr::OriginalName("SV")] Sv = 66,
      [pbr::OriginalName("GQ")] Gq = 67,
      [pbr::OriginalName("ER")] Er = 68,
      [pbr::OriginalName("EE")] Ee = 69,
      [pbr::OriginalName("ET")] Et = 70,
      [pbr::OriginalName("FK")] Fk = 71,
      [pbr::OriginalName("FO")] Fo = 72,
      [pbr::OriginalName("FJ")] Fj = 73,
      [pbr::OriginalName("FI")] Fi = 74,
      [pbr::OriginalName("FR")] Fr = 75,
      [pbr::OriginalName("GF")] Gf = 76,
      [pbr::OriginalName("PF")] Pf = 77,
      [pbr::OriginalName("TF")] Tf = 78,
      [pbr::OriginalName("GA")] Ga = 79,
      [pbr::OriginalName("GM")] Gm = 80,
      [pbr::OriginalName("GE")] Ge = 81,
      /// <summary>
      /// De is 82 and Germany is 82 in Name. The two enums are paired by number alone, so the
      /// letters of a code need not match the start of its name.
      /// </summary>
      [pbr::OriginalName("DE")] De = 82,
      [pbr::OriginalName("GH")] Gh = 83,
      [pbr::OriginalName("GI")] Gi = 84,
      [pbr::OriginalName("GR")] Gr = 85,
      [pbr::OriginalName("GL")] Gl = 86,
      [pbr::OriginalName("GD")] Gd = 87,
      [pbr::OriginalName("GP")] Gp = 88,
      [pbr::OriginalName("GU")] Gu = 89,
      [pbr::OriginalName("GT")] Gt = 90,
      [pbr::OriginalName("GG")] Gg = 91,
      [pbr::OriginalName("GN")] Gn = 92,
      [pbr::OriginalName("GW")] Gw = 93,
      [pbr::OriginalName("GY")] Gy = 94,
      [pbr::OriginalName("HT")] Ht = 95,
      [pbr::OriginalName("HM")] Hm = 96,
      [pbr::OriginalName("VA")] Va = 97,
      [pbr::OriginalName("HN")] Hn = 98,
      [pbr::OriginalName("HK")] Hk = 99,
      [pbr::OriginalName("HU")] Hu = 100,
      [pbr::OriginalName("IS")] Is = 101,
      [pbr::OriginalName("IN")] In = 102,
      [pbr::OriginalName("ID")] Id = 103,
      [pbr::OriginalName("IR")] Ir = 104,
      [pbr::OriginalName("IQ")] Iq = 105,
      [pbr::OriginalName("IE")] Ie = 106,
      [pbr::OriginalName("IM")] Im = 107,
      [pbr::OriginalName("IL")] Il = 108,
      [pbr::OriginalName("IT")] It = 109,
      [pbr::OriginalName("JM")] Jm = 110,
      [pbr::OriginalName("JP")] Jp = 111,
      [pbr::OriginalName("JE")] Je = 112,
      [pbr::OriginalName("JO")] Jo = 113,
      [pbr::OriginalName("KZ")] Kz = 114,
      [pbr::OriginalName("KE")] Ke = 115,
      [pbr::OriginalName("KI")] Ki = 116,
      [pbr::OriginalName("KP")] Kp = 117,
      [pbr::OriginalName("KR")] Kr = 118,
      [pbr::OriginalName("KW")] Kw = 119,
      [pbr::OriginalName("KG")] Kg = 120,
      [pbr::OriginalName("LA")] La = 121,
      [pbr::OriginalName("LV")] Lv = 122,
      [pbr::OriginalName("LB")] Lb = 123,
      [pbr::OriginalName("LS")] Ls = 124,
      [pbr::OriginalName("LR")] Lr = 125,
      [pbr::OriginalName("LY")] Ly = 126,
      [pbr::OriginalName("LI")] Li = 127,
      [pbr::OriginalName("LT")] Lt = 128,
      [pbr::OriginalName("LU")] Lu = 129,
      [pbr::OriginalName("MO")] Mo = 130,
      [pbr::OriginalName("MK")] Mk = 131,
      [pbr::OriginalName("MG")] Mg = 132,
      [pbr::OriginalName("MW")] Mw = 133,
      [pbr::OriginalName("MY")] My = 134,
      [pbr::OriginalName("MV")] Mv = 135,
      [pbr::OriginalName("ML")] Ml = 136,
      [pbr::OriginalName("MT")] Mt = 137,
      [pbr::OriginalName("MH")] Mh = 138,
      [pbr::OriginalName("MQ")] Mq = 139,
      [pbr::OriginalName("MR")] Mr = 140,
      [pbr::OriginalName("MU")] Mu = 141,
      [pbr::OriginalName("YT")] Yt = 142,
      [pbr::OriginalName("MX")] Mx = 143,
      [pbr::OriginalName("FM")] Fm = 144,
      [pbr::OriginalName("MD")] Md = 145,
      [pbr::OriginalName("MC")] Mc = 146,
      [pbr::OriginalName("MN")] Mn = 147,
      [pbr::OriginalName("ME")] Me = 148,
      [pbr::OriginalName("MS")] Ms = 149,
      [pbr::OriginalName("MA")] Ma = 150,
      [pbr::OriginalName("MZ")] Mz = 151,
      [pbr::OriginalName("MM")] Mm = 152,
      [pbr::OriginalName("NA")] Na = 153,
      [pbr::OriginalName("NR")] Nr = 154,
      [pbr::OriginalName("NP")] Np = 155,
      [pbr::OriginalName("NL")] Nl = 156,
      /// <summary>
      /// Equal numbers are the only link between the two enums in this file, so converting between
      /// them is a cast on the integer: (Name)(int)Code.An is NetherlandsAntilles, both 157.
      /// </summary>
      [pbr::OriginalName("AN")] An = 157,
      [pbr::OriginalName("NC")] Nc = 158,
      [pbr::OriginalName("NZ")] Nz = 159,
      [pbr::OriginalName("NI")] Ni = 160,
      [pbr::OriginalName("NE")] Ne = 161,
      [pbr::OriginalName("NG")] Ng = 162,
      [pbr::OriginalName("NU")] Nu = 163,
      [pbr::OriginalName("NF")] Nf = 164,
      [pbr::OriginalName("MP")] Mp = 165,
      [pbr::OriginalName("NO")] No = 166,
      [pbr::OriginalName("OM")] Om = 167,
      [pbr::OriginalName("PK")] Pk = 168,
      [pbr::OriginalName("PW")] Pw = 169,
      [pbr::OriginalName("PS")] Ps = 170,
      [pbr::OriginalName("PA")] Pa = 171,
      [pbr::OriginalName("PG")] Pg = 172,
      [pbr::OriginalName("PY")] Py = 173,
      [pbr::OriginalName("PE")] Pe = 174,
      [pbr::OriginalName("PH")] Ph = 175,
      [pbr::OriginalName("PN")] Pn = 176,
      [pbr::OriginalName("PL")] Pl = 177,
      [pbr::OriginalName("PT")] Pt = 178,
      [pbr::OriginalName("PR")] Pr = 179,
      [pbr::OriginalName("QA")] Qa = 180,
      [pbr::OriginalName("RE")] Re = 181,
      [pbr::OriginalName("RO")] Ro = 182,
      [pbr::OriginalName("RU")] Ru = 183,
      [pbr::OriginalName("RW")] Rw = 184,
      [pbr::OriginalName("BL")] Bl = 185,
      [pbr::OriginalName("SH")] Sh = 186,
      [pbr::OriginalName("KN")] Kn = 187,
      [pbr::OriginalName("LC")] Lc = 188,
      [pbr::OriginalName("MF")] Mf = 189,
      [pbr::OriginalName("PM")] Pm = 190,
      [pbr::OriginalName("VC")] Vc = 191,
      [pbr::OriginalName("WS")] Ws = 192,
      [pbr::OriginalName("SM")] Sm = 193,
      [pbr::OriginalName("ST")] St = 194,
      [pbr::OriginalName("SA")] Sa = 195,
      [pbr::OriginalName("SN")] Sn = 196,
      [pbr::OriginalName("RS")] Rs = 197,
      [pbr::OriginalName("SC")] Sc = 198,
      [pbr::OriginalName("SL")] Sl = 199,
      [pbr::OriginalName("SG")] Sg = 200,
      [pbr::OriginalName("SI")] Si = 201,
      [pbr::OriginalName("SB")] Sb = 202,
      [pbr::OriginalName("SO")] So = 203,
      [pbr::OriginalName("ZA")] Za = 204,
      [pbr::OriginalName("GS")] Gs = 205,
      [pbr::OriginalName("ES")] Es = 206,
      [pbr::OriginalName("LK")] Lk = 207,
      [pbr::OriginalName("SD")] Sd = 208,
      [pbr::OriginalName("SR")] Sr = 209,
      [pbr::OriginalName("SJ")] Sj = 210,
      [pbr::OriginalName("SZ")] Sz = 211,
      [pbr::OriginalName("SE")] Se = 212,
      [pbr::OriginalName("CH")] Ch = 213,
      [pbr::OriginalName("SY")] Sy = 214,
      [pbr::OriginalName("TW")] Tw = 215,
      [pbr::OriginalName("TJ")] Tj = 216,
      [pbr::OriginalName("TZ")] Tz = 217,
      [pbr::OriginalName("TH")] Th = 218,
      [pbr::OriginalName("TL")] Tl = 219,
      [pbr::OriginalName("TG")] Tg = 220,
      [pbr::OriginalName("TK")] Tk = 221,
      [pbr::OriginalName("TO")] To = 222,
      [pbr::OriginalName("TT")] Tt = 223,
      [pbr::OriginalName("TN")] Tn = 224,
      [pbr::OriginalName("TR")] Tr = 225,
      [pbr::OriginalName("TM")] Tm = 226,
      [pbr::OriginalName("TC")] Tc = 227,
      [pbr::OriginalName("TV")] Tv = 228,
      [pbr::OriginalName("UG")] Ug = 229,
      [pbr::OriginalName("UA")] Ua = 230,
      [pbr::OriginalName("AE")] Ae = 231,
      [pbr::OriginalName("GB")] Gb = 232,
      /// <summary>
      /// Us at 233 pairs with UnitedStates at 233, and Gb at 232 pairs with UnitedKingdom.
      /// </summary>
      [pbr::OriginalName("US")] Us = 233,
      [pbr::OriginalName("UM")] Um = 234,
      [pbr::OriginalName("UY")] Uy = 235,
      [pbr::OriginalName("UZ")] Uz = 236,
      [pbr::OriginalName("VU")] Vu = 237,
      [pbr::OriginalName("VE")] Ve = 238,
      [pbr::OriginalName("VN")] Vn = 239,
      [pbr::OriginalName("VG")] Vg = 240,
      [pbr::OriginalName("VI")] Vi = 241,
      [pbr::OriginalName("WF")] Wf = 242,
      [pbr::OriginalName("EH")] Eh = 243,
      [pbr::OriginalName("YE")] Ye = 244,
      [pbr::OriginalName("ZM")] Zm = 245,
      /// <summary>
      /// Zw, at 246, is the highest member. A Code variable can still hold a larger number, such as
      /// 247 cast to Code, which has no named member and formats as its plain number.
      /// </summary>
      [pbr::OriginalName("ZW")] Zw = 246,
    }

    /// <summary>
    /// Country names under the same numbers as Code. Each OriginalName keeps underscores where the
    /// C# name joins words, so JSON text uses forms like "United_Kingdom" while code uses
    /// UnitedKingdom.
    /// </summary>
    public enum Name {
      /// <summary>
      /// Empty, the zero value, is the default for a Name variable or an unset field and is
      /// separate from every real entry.
      /// </summary>
      [pbr::OriginalName("EMPTY")] Empty = 0,
      /// <summary>
      /// Slovakia takes 1, ahead of the alphabetical run that begins with Afghanistan at 2, and
      /// matches Sk at 1 in Code.
      /// </summary>
      [pbr::OriginalName("Slovakia")] Slovakia = 1,
      [pbr::OriginalName("Afghanistan")] Afghanistan = 2,
      [pbr::OriginalName("Aland_Islands")] AlandIslands = 3,
      [pbr::OriginalName("Albania")] Albania = 4,
      [pbr::OriginalName("Algeria")] Algeria = 5,
      [pbr::OriginalName("American_Samoa")] AmericanSamoa = 6,
      [pbr::OriginalName("Andorra")] Andorra = 7,
      [pbr::OriginalName("Angola")] Angola = 8,
      [pbr::OriginalName("Anguilla")] Anguilla = 9,
      [pbr::OriginalName("Antarctica")] Antarctica = 10,
      [pbr::OriginalName("Antigua_and_Barbuda")] AntiguaAndBarbuda = 11,
      [pbr::OriginalName("Argentina")] Argentina = 12,
      [pbr::OriginalName("Armenia")] Armenia = 13,
      [pbr::OriginalName("Aruba")] Aruba = 14,
      [pbr::OriginalName("Australia")] Australia = 15,
      [pbr::OriginalName("Austria")] Austria = 16,
      [pbr::OriginalName("Azerbaijan")] Azerbaijan = 17,
      [pbr::OriginalName("Bahamas")] Bahamas = 18,
      [pbr::OriginalName("Bahrain")] Bahrain = 19,
      [pbr::OriginalName("Bangladesh")] Bangladesh = 20,
      [pbr::OriginalName("Barbados")] Barbados = 21,
      [pbr::OriginalName("Belarus")] Belarus = 22,
      [pbr::OriginalName("Belgium")] Belgium = 23,
      [pbr::OriginalName("Belize")] Belize = 24,
      [pbr::OriginalName("Benin")] Benin = 25,
      [pbr::OriginalName("Bermuda")] Bermuda = 26,
      [pbr::OriginalName("Bhutan")] Bhutan = 27,
      [pbr::OriginalName("Bolivia")] Bolivia = 28,
      [pbr::OriginalName("Bosnia_and_Herzegovina")] BosniaAndHerzegovina = 29,
      [pbr::OriginalName("Botswana")] Botswana = 30,
      [pbr::OriginalName("Bouvet_Island")] BouvetIsland = 31,
      [pbr::OriginalName("Brazil")] Brazil = 32,
      [pbr::OriginalName("British_Indian_Ocean_Territory")] BritishIndianOceanTerritory = 33,
      [pbr::OriginalName("Brunei_Darussalam")] BruneiDarussalam = 34,
      [pbr::OriginalName("Bulgaria")] Bulgaria = 35,
      [pbr::OriginalName("Burkina_Faso")] BurkinaFaso = 36,
      [pbr::OriginalName("Burundi")] Burundi = 37,
      [pbr::OriginalName("Cambodia")] Cambodia = 38,
      [pbr::OriginalName("Cameroon")] Cameroon = 39,
      [pbr::OriginalName("Canada")] Canada = 40,
      [pbr::OriginalName("Cape_Verde")] CapeVerde = 41,
      [pbr::OriginalName("Cayman_Islands")] CaymanIslands = 42,
      [pbr::OriginalName("Central_African_Republic")] CentralAfricanRepublic = 43,
      [pbr::OriginalName("Chad")] Chad = 44,
      [pbr::OriginalName("Chile")] Chile = 45,
      [pbr::OriginalName("China")] China = 46,
      [pbr::OriginalName("Christmas_Island")] ChristmasIsland = 47,
      [pbr::OriginalName("Cocos_Keeling_Islands")] CocosKeelingIslands = 48,
      [pbr::OriginalName("Colombia")] Colombia = 49,
      [pbr::OriginalName("Comoros")] Comoros = 50,
      [pbr::OriginalName("Congo")] Congo = 51,
      [pbr::OriginalName("Congo_the_Democratic_Republic_of_the")] CongoTheDemocraticRepublicOfThe = 52,
      [pbr::OriginalName("Cook_Islands")] CookIslands = 53,
      [pbr::OriginalName("Costa_Rica")] CostaRica = 54,
      /// <summary>
      /// Punctuation becomes an underscore in the text name and disappears from the C# name, so
      /// "Cote_d_Ivoire" maps to CoteDIvoire.
      /// </summary>
      [pbr::OriginalName("Cote_d_Ivoire")] CoteDIvoire = 55,
      [pbr::OriginalName("Croatia")] Croatia = 56,
      [pbr::OriginalName("Cuba")] Cuba = 57,
      [pbr::OriginalName("Cyprus")] Cyprus = 58,
      [pbr::OriginalName("Czech_Republic")] CzechRepublic = 59,
      [pbr::OriginalName("Denmark")] Denmark = 60,
      [pbr::OriginalName("Djibouti")] Djibouti = 61,
      [pbr::OriginalName("Dominica")] Dominica = 62,
      [pbr::OriginalName("Dominican_Republic")] DominicanRepublic = 63,
      [pbr::OriginalName("Ecuador")] Ecuador = 64,
      [pbr::OriginalName("Egypt")] Egypt = 65,
      [pbr::OriginalName("El_Salvador")] ElSalvador = 66,
      [pbr::OriginalName("Equatorial_Guinea")] EquatorialGuinea = 67,
      [pbr::OriginalName("Eritrea")] Eritrea = 68,
      [pbr::OriginalName("Estonia")] Estonia = 69,
      [pbr::OriginalName("Ethiopia")] Ethiopia = 70,
      /// <summary>
      /// A trailing underscore in the text name is dropped from the C# name, so
      /// "Falkland_Islands_Malvinas_" becomes FalklandIslandsMalvinas, while JSON keeps the
      /// underscore form.
      /// </summary>
      [pbr::OriginalName("Falkland_Islands_Malvinas_")] FalklandIslandsMalvinas = 71,
      [pbr::OriginalName("Faroe_Islands")] FaroeIslands = 72,
      [pbr::OriginalName("Fiji")] Fiji = 73,
      [pbr::OriginalName("Finland")] Finland = 74,
      [pbr::OriginalName("France")] France = 75,
      [pbr::OriginalName("French_Guiana")] FrenchGuiana = 76,
      [pbr::OriginalName("French_Polynesia")] FrenchPolynesia = 77,
      [pbr::OriginalName("French_Southern_Territories")] FrenchSouthernTerritories = 78,
      [pbr::OriginalName("Gabon")] Gabon = 79,
      [pbr::OriginalName("Gambia")] Gambia = 80,
      [pbr::OriginalName("Georgia")] Georgia = 81,
      [pbr::OriginalName("Germany")] Germany = 82,
      [pbr::OriginalName("Ghana")] Ghana = 83,
      [pbr::OriginalName("Gibraltar")] Gibraltar = 84,
      [pbr::OriginalName("Greece")] Greece = 85,
      [pbr::OriginalName("Greenland")] Greenland = 86,
      [pbr::OriginalName("Grenada")] Grenada = 87,
      [pbr::OriginalName("Guadeloupe")] Guadeloupe = 88,
      [pbr::OriginalName("Guam")] Guam = 89,
      [pbr::OriginalName("Guatemala")] Guatemala = 90,
      [pbr::OriginalName("Guernsey")] Guernsey = 91,
      [pbr::OriginalName("Guinea")] Guinea = 92,
      [pbr::OriginalName("Guinea_Bissau")] GuineaBissau = 93,
      [pbr::OriginalName("Guyana")] Guyana = 94,
      [pbr::OriginalName("Haiti")] Haiti = 95,
      [pbr::OriginalName("Heard_Island_and_McDonald_Islands")] HeardIslandAndMcDonaldIslands = 96,
      [pbr::OriginalName("Holy_See_Vatican_City_State_")] HolySeeVaticanCityState = 97,
      [pbr::OriginalName("Honduras")] Honduras = 98,
      [pbr::OriginalName("Hong_Kong")] HongKong = 99,
      [pbr::OriginalName("Hungary")] Hungary = 100,
      [pbr::OriginalName("Iceland")] Iceland = 101,
      [pbr::OriginalName("India")] India = 102,
      [pbr::OriginalName("Indonesia")] Indonesia = 103,
      [pbr::OriginalName("Iran_Islamic_Republic_of")] IranIslamicRepublicOf = 104,
      [pbr::OriginalName("Iraq")] Iraq = 105,
      [pbr::OriginalName("Ireland")] Ireland = 106,
      [pbr::OriginalName("Isle_of_Man")] IsleOfMan = 107,
      [pbr::OriginalName("Israel")] Israel = 108,
      [pbr::OriginalName("Italy")] Italy = 109,
      [pbr::OriginalName("Jamaica")] Jamaica = 110,
      [pbr::OriginalName("Japan")] Japan = 111,
      [pbr::OriginalName("Jersey")] Jersey = 112,
      [pbr::OriginalName("Jordan")] Jordan = 113,
      [pbr::OriginalName("Kazakhstan")] Kazakhstan = 114,
      [pbr::OriginalName("Kenya")] Kenya = 115,
      [pbr::OriginalName("Kiribati")] Kiribati = 116,
      /// <summary>
      /// The underscore before the s in "Korea_Democratic_People_s_Republic_of" leaves a capital S
      /// inside KoreaDemocraticPeopleSRepublicOf. Renaming the C# member alone would not change the
      /// text name held in the attribute.
      /// </summary>
      [pbr::OriginalName("Korea_Democratic_People_s_Republic_of")] KoreaDemocraticPeopleSRepublicOf = 117,
      [pbr::OriginalName("Korea_Republic_of")] KoreaRepublicOf = 118,
      [pbr::OriginalName("Kuwait")] Kuwait = 119,
      [pbr::OriginalName("Kyrgyzstan")] Kyrgyzstan = 120,
      [pbr::OriginalName("Lao_People_s_Democratic_Republic")] LaoPeopleSDemocraticRepublic = 121,
      [pbr::OriginalName("Latvia")] Latvia = 122,
      [pbr::OriginalName("Lebanon")] Lebanon = 123,
      [pbr::OriginalName("Lesotho")] Lesotho = 124,
      [pbr::OriginalName("Liberia")] Liberia = 125,
      [pbr::OriginalName("Libyan_Arab_Jamahiriya")] LibyanArabJamahiriya = 126,
      [pbr::OriginalName("Liechtenstein")] Liechtenstein = 127,
      [pbr::OriginalName("Lithuania")] Lithuania = 128,
      [pbr::OriginalName("Luxembourg")] Luxembourg = 129,
      [pbr::OriginalName("Macao")] Macao = 130,
      [pbr::OriginalName("Macedonia_the_Former_Yugoslav_Republic_of")] MacedoniaTheFormerYugoslavRepublicOf = 131,
      [pbr::OriginalName("Madagascar")] Madagascar = 132,
      [pbr::OriginalName("Malawi")] Malawi = 133,
      [pbr::OriginalName("Malaysia")] Malaysia = 134,
      [pbr::OriginalName("Maldives")] Maldives = 135,
      [pbr::OriginalName("Mali")] Mali = 136,
      [pbr::OriginalName("Malta")] Malta = 137,
      [pbr::OriginalName("Marshall_Islands")] MarshallIslands = 138,
      [pbr::OriginalName("Martinique")] Martinique = 139,
      [pbr::OriginalName("Mauritania")] Mauritania = 140,
      [pbr::OriginalName("Mauritius")] Mauritius = 141,
      [pbr::OriginalName("Mayotte")] Mayotte = 142,
      [pbr::OriginalName("Mexico")] Mexico = 143,
      [pbr::OriginalName("Micronesia_Federated_States_of")] MicronesiaFederatedStatesOf = 144,
      [pbr::OriginalName("Moldova_Republic_of")] MoldovaRepublicOf = 145,
      [pbr::OriginalName("Monaco")] Monaco = 146,
      [pbr::OriginalName("Mongolia")] Mongolia = 147,
      [pbr::OriginalName("Montenegro")] Montenegro = 148,
      [pbr::OriginalName("Montserrat")] Montserrat = 149,
      [pbr::OriginalName("Morocco")] Morocco = 150,
      [pbr::OriginalName("Mozambique")] Mozambique = 151,
      [pbr::OriginalName("Myanmar")] Myanmar = 152,
      [pbr::OriginalName("Namibia")] Namibia = 153,
      [pbr::OriginalName("Nauru")] Nauru = 154,
      [pbr::OriginalName("Nepal")] Nepal = 155,
      [pbr::OriginalName("Netherlands")] Netherlands = 156,
      [pbr::OriginalName("Netherlands_Antilles")] NetherlandsAntilles = 157,
      [pbr::OriginalName("New_Caledonia")] NewCaledonia = 158,
      [pbr::OriginalName("New_Zealand")] NewZealand = 159,
      [pbr::OriginalName("Nicaragua")] Nicaragua = 160,
      [pbr::OriginalName("Niger")] Niger = 161,
      [pbr::OriginalName("Nigeria")] Nigeria = 162,
      [pbr::OriginalName("Niue")] Niue = 163,
      [pbr::OriginalName("Norfolk_Island")] NorfolkIsland = 164,
      [pbr::OriginalName("Northern_Mariana_Islands")] NorthernMarianaIslands = 165,
      [pbr::OriginalName("Norway")] Norway = 166,
      [pbr::OriginalName("Oman")] Oman = 167,
      [pbr::OriginalName("Pakistan")] Pakistan = 168,
      [pbr::OriginalName("Palau")] Palau = 169,
      [pbr::OriginalName("Palestinian_Territory_Occupied")] PalestinianTerritoryOccupied = 170,
      [pbr::OriginalName("Panama")] Panama = 171,
      [pbr::OriginalName("Papua_New_Guinea")] PapuaNewGuinea = 172,
      [pbr::OriginalName("Paraguay")] Paraguay = 173,
      [pbr::OriginalName("Peru")] Peru = 174,
      [pbr::OriginalName("Philippines")] Philippines = 175,
      [pbr::OriginalName("Pitcairn")] Pitcairn = 176,
      [pbr::OriginalName("Poland")] Poland = 177,
      [pbr::OriginalName("Portugal")] Portugal = 178,
      [pbr::OriginalName("Puerto_Rico")] PuertoRico = 179,
      [pbr::OriginalName("Qatar")] Qatar = 180,
      [pbr::OriginalName("Reunion")] Reunion = 181,
      [pbr::OriginalName("Romania")] Romania = 182,
      [pbr::OriginalName("Russia_Russian_Federation_")] RussiaRussianFederation = 183,
      [pbr::OriginalName("Rwanda")] Rwanda = 184,
      [pbr::OriginalName("Saint_Barthelemy")] SaintBarthelemy = 185,
      [pbr::OriginalName("Saint_Helena")] SaintHelena = 186,
      [pbr::OriginalName("Saint_Kitts_and_Nevis")] SaintKittsAndNevis = 187,
      [pbr::OriginalName("Saint_Lucia")] SaintLucia = 188,
      [pbr::OriginalName("Saint_Martin_French_part_")] SaintMartinFrenchPart = 189,
      [pbr::OriginalName("Saint_Pierre_and_Miquelon")] SaintPierreAndMiquelon = 190,
      [pbr::OriginalName("Saint_Vincent_and_the_Grenadines")] SaintVincentAndTheGrenadines = 191,
      [pbr::OriginalName("Samoa")] Samoa = 192,
      [pbr::OriginalName("San_Marino")] SanMarino = 193,
      [pbr::OriginalName("Sao_Tome_and_Principe")] SaoTomeAndPrincipe = 194,
      [pbr::OriginalName("Saudi_Arabia")] SaudiArabia = 195,
      [pbr::OriginalName("Senegal")] Senegal = 196,
      [pbr::OriginalName("Serbia")] Serbia = 197,
      [pbr::OriginalName("Seychelles")] Seychelles = 198,
      [pbr::OriginalName("Sierra_Leone")] SierraLeone = 199,
      [pbr::OriginalName("Singapore")] Singapore = 200,
      [pbr::OriginalName("Slovenia")] Slovenia = 201,
      [pbr::OriginalName("Solomon_Islands")] SolomonIslands = 202,
      [pbr::OriginalName("Somalia")] Somalia = 203,
      [pbr::OriginalName("South_Africa")] SouthAfrica = 204,
      [pbr::OriginalName("South_Georgia_and_the_South_Sandwich_Islands")] SouthGeorgiaAndTheSouthSandwichIslands = 205,
      [pbr::OriginalName("Spain")] Spain = 206,
      [pbr::OriginalName("Sri_Lanka")] SriLanka = 207,
      [pbr::OriginalName("Sudan")] Sudan = 208,
      [pbr::OriginalName("Suriname")] Suriname = 209,
      [pbr::OriginalName("Svalbard_and_Jan_Mayen")] SvalbardAndJanMayen = 210,
      [pbr::OriginalName("Swaziland")] Swaziland = 211,
      [pbr::OriginalName("Sweden")] Sweden = 212,
      [pbr::OriginalName("Switzerland")] Switzerland = 213,
      [pbr::OriginalName("Syrian_Arab_Republic")] SyrianArabRepublic = 214,
      [pbr::OriginalName("Taiwan_Province_of_China")] TaiwanProvinceOfChina = 215,
      [pbr::OriginalName("Tajikistan")] Tajikistan = 216,
      [pbr::OriginalName("Tanzania_United_Republic_of")] TanzaniaUnitedRepublicOf = 217,
      [pbr::OriginalName("Thailand")] Thailand = 218,
      [pbr::OriginalName("Timor_Leste")] TimorLeste = 219,
      [pbr::OriginalName("Togo")] Togo = 220,
      [pbr::OriginalName("Tokelau")] Tokelau = 221,
      [pbr::OriginalName("Tonga")] Tonga = 222,
      [pbr::OriginalName("Trinidad_and_Tobago")] TrinidadAndTobago = 223,
      [pbr::OriginalName("Tunisia")] Tunisia = 224,
      [pbr::OriginalName("Turkey")] Turkey = 225,
      [pbr::OriginalName("Turkmenistan")] Turkmenistan = 226,
      [pbr::OriginalName("Turks_and_Caicos_Islands")] TurksAndCaicosIslands = 227,
      [pbr::OriginalName("Tuvalu")] Tuvalu = 228,
      [pbr::OriginalName("Uganda")] Uganda = 229,
      [pbr::OriginalName("Ukraine")] Ukraine = 230,
      [pbr::OriginalName("United_Arab_Emirates")] UnitedArabEmirates = 231,
      [pbr::OriginalName("United_Kingdom")] UnitedKingdom = 232,
      [pbr::OriginalName("United_States")] UnitedStates = 233,
      [pbr::OriginalName("United_States_Minor_Outlying_Islands")] UnitedStatesMinorOutlyingIslands = 234,
      [pbr::OriginalName("Uruguay")] Uruguay = 235,
      [pbr::OriginalName("Uzbekistan")] Uzbekistan = 236,
      [pbr::OriginalName("Vanuatu")] Vanuatu = 237,
      [pbr::OriginalName("Venezuela")] Venezuela = 238,
      [pbr::OriginalName("Viet_Nam")] VietNam = 239,
      [pbr::OriginalName("Virgin_Islands_British")] VirginIslandsBritish = 240,
      /// <summary>
      /// Single letters separated by underscores join into one capitalized run, so
      /// "Virgin_Islands_U_S_" becomes VirginIslandsUS, paired with Vi at 241.
      /// </summary>
      [pbr::OriginalName("Virgin_Islands_U_S_")] VirginIslandsUS = 241,
      [pbr::OriginalName("Wallis_and_Futuna")] WallisAndFutuna = 242,
      [pbr::OriginalName("Western_Sahara")] WesternSahara = 243,
      [pbr::OriginalName("Yemen")] Yemen = 244,
      [pbr::OriginalName("Zambia")] Zambia = 245,
      /// <summary>
      /// Zimbabwe, at 246, closes the list at the same highest number as Zw in Code, so both enums
      /// span 0 to 246.
      /// </summary>
      [pbr::OriginalName("Zimbabwe")] Zimbabwe = 246,
    }

  }
  #endregion

}

#endregion

}

#endregion Designer generated code
