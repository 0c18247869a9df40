/*
 * Turns one received packet into at most one RADIUS reply. ProcessPacket calls Answer, which
 * checks the header and the source client, parses the attributes and checks the
 * Message-Authenticator. It then builds RadiusAuthParameters from either a PAP User-Password or an
 * MS-CHAPv2 challenge and response, and hands them to Connector.Instance.RadiusAuth. The client's
 * shared secret links these steps: it verifies the request, reveals the password, hides the MPPE
 * keys and signs the reply in Response. Every path that drops the request returns null, and any
 * exception is logged, so the sender gets no reply rather than a partly built one.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using NLog;
using WELVALIA.ExternalComponentCommon;
using WELVALIA.Services.Connector;
using WELVALIA.Services.Interfaces;
using WELVALIA.Services.Interfaces.ApiDTOs;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Utilities;
using WELVALIA.Utilities.Network;
using WELVALIA.Utilities.Realms;

namespace WELVALIA.Radius
{
    public partial class AlrilixRadiusServer
    {
        /// <summary>
        /// Answers one received packet (RFC 2865): an Access-Request from a known client gets
        /// Access-Accept, Access-Challenge or Access-Reject as the Authentication Server decides;
        /// anything else, and a request failing the Message-Authenticator check (RFC 3579), is
        /// dropped without an answer.
        /// </summary>
        public partial class RadAuthClass
        {
            /// <summary>
            /// Packet codes from RFC 2865; Access-Request is the only code answered, and the other
            /// three are reply codes.
            /// </summary>
            private const byte AccessRequest = 1, AccessAccept = 2, AccessReject = 3, AccessChallenge = 11;
            /// <summary>
            /// Standard attribute type octets; each fits the single type octet at the start of an
            /// attribute.
            /// </summary>
            private const byte UserName = 1, UserPassword = 2, ReplyMessage = 18, State = 24, VendorSpecific = 26, NasIdentifier = 32, ProxyState = 33, MessageAuthenticator = 80;
            /// <summary>
            /// Vendor-Id compared with the first four octets of a Vendor-Specific value, which
            /// FindVendorAttribute reads big-endian.
            /// </summary>
            private const int Microsoft = 311;
            /// <summary>
            /// Microsoft sub-attribute types (RFC 2548); they are looked for or written only inside
            /// Vendor-Specific attributes carrying the Microsoft id.
            /// </summary>
            private const byte MsChapChallenge = 11, MsChap2Response = 25, MsChap2Success = 26, MsMppeSendKey = 16, MsMppeRecvKey = 17;

            private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

            /// <summary>
            /// One parsed attribute. Offset is where Value starts inside the packet, so the
            /// Message-Authenticator can be zeroed in place in a copy for its HMAC check.
            /// </summary>
            private class RadiusAttribute
            {
                public byte Type;
                public int Offset;
                public byte[] Value;
            }

            /// <summary>
            /// Entry point for one packet. A null from Answer means the packet is dropped silently;
            /// an exception anywhere, including in Send, is logged and nothing is sent.
            /// </summary>
            public void ProcessPacket()
            {
                try
                {
                    byte[] reply = Answer();
                    if (reply != null)
                    {
                        Send(reply, ReceivedRadAuthPacket.Endpoint);
                    }
                }
                catch (Exception e)
                {
                    Logger.Error(e, "Processing the RADIUS packet from {0} failed", ReceivedRadAuthPacket.Endpoint);
                }
            }

            /// <summary>
            /// Builds the reply for ReceivedRadAuthPacket or returns null to drop it. The checks
            /// run in a fixed order and stop at the first failure: header, known client, attribute
            /// syntax, then Message-Authenticator.
            /// </summary>
            private byte[] Answer()
            {
                byte[] packet = ReceivedRadAuthPacket.Packet;
                IPEndPoint endpoint = ReceivedRadAuthPacket.Endpoint;
                // Length is read big-endian from octets 2 and 3. A packet shorter than the
                // 20-octet header gets 0, so it fails the check below. Example: octets 0x00, 0x50
                // give a Length of 80, so a 100-octet packet is cut to 80.
                int length = packet.Length >= 20 ? (packet[2] << 8) | packet[3] : 0;
                if (length < 20 || length > packet.Length || packet[0] != AccessRequest)
                {
                    Logger.Debug("Dropping a packet from {0}: not an Access-Request", endpoint);
                    return null;
                }
                // Octets beyond Length are padding.
                packet = packet.Take(length).ToArray();

                // The client is matched by source address only; its settings and secret govern
                // every step after this one.
                RADIUSClient? found = FindClient(endpoint.Address);
                if (found == null)
                {
                    Logger.Warn("Dropping an Access-Request from {0}: not a RADIUS client", endpoint.Address);
                    return null;
                }
                RADIUSClient client = found.Value;
                RadiusClientSettings settings = client.RadiusClientSettings;

                // Parsing runs over the trimmed packet, so padding is never read as attributes. A
                // null list means the attributes are malformed, and the request is dropped rather
                // than rejected.
                List<RadiusAttribute> attributes = ParseAttributes(packet);
                if (attributes == null || !MessageAuthenticatorIsValid(packet, attributes, client))
                {
                    return null;
                }
                // The reply carries a Message-Authenticator only when the request did.
                bool signReply = attributes.Any(a => a.Type == MessageAuthenticator);
                // The Request Authenticator is octets 4 to 19. It keys password decryption and
                // MPPE key hiding, and it is echoed into the reply before signing.
                byte[] requestAuthenticator = packet.Skip(4).Take(16).ToArray();
                // Every Proxy-State is copied unchanged and in order into the reply, whether it is
                // an accept, a challenge or a reject.
                var replyAttributes = attributes.Where(a => a.Type == ProxyState).Select(a => Attribute(ProxyState, a.Value)).ToList();

                byte[] userNameValue = FindAttribute(attributes, UserName);
                byte[] password = FindAttribute(attributes, UserPassword);
                byte[] msChapChallenge = FindVendorAttribute(attributes, Microsoft, MsChapChallenge);
                byte[] msChap2Response = FindVendorAttribute(attributes, Microsoft, MsChap2Response);
                // MS-CHAPv2 applies only when there is no User-Password, so PAP wins when both are
                // present. The 50-octet MS-CHAP2-Response is Ident, Flags, a 16-octet
                // Peer-Challenge, 8 reserved octets and the 24-octet NT-Response.
                bool msChapV2 = password == null && msChapChallenge != null && msChap2Response != null && msChap2Response.Length == 50;
                // A request lacking a user name or usable credentials is answered with
                // Access-Reject instead of being dropped.
                if (userNameValue == null || (password == null && !msChapV2))
                {
                    Logger.Warn("Rejecting an Access-Request from {0}: no User-Name, or neither PAP nor MS-CHAPv2", endpoint.Address);
                    return Response(AccessReject, packet, client.Secret, replyAttributes, signReply);
                }

                string userName = Encoding.UTF8.GetString(userNameValue);
                UserAndRealm userAndRealm = null;
                AuthResult result;
                try
                {
                    // Realm errors here and authentication errors below share one catch, so both
                    // end in Access-Reject.
                    userAndRealm = GetUserAndRealm(settings, userName);
                    // The incoming State becomes the current pairing key, which links this request
                    // to an earlier Access-Challenge. The password is left null here and filled in
                    // below for PAP.
                    var ap = new RadiusAuthParameters(userAndRealm.Realm, userAndRealm.UserName, null)
                    {
                        UserIP = GetUserIp(attributes, settings),
                        ClientIdentifier = AttributeText(attributes, NasIdentifier),
                        CurrentRadiusChallengeRequestsPairingKey = AttributeText(attributes, State)
                    };
                    if (msChapV2)
                    {
                        ap.ProtocolType = AuthProtocolType.MsChapV2;
                        // Skip(2).Take(16) is the Peer-Challenge, and the user name is cut to the
                        // part after the last backslash before hashing.
                        ap.Challenge = ChallengeHash(msChap2Response.Skip(2).Take(16).ToArray(), msChapChallenge, WithoutDomain(userName));
                        // Skip(26) passes over Ident, Flags, the Peer-Challenge and the reserved
                        // octets, leaving the 24-octet NT-Response.
                        ap.MsChapV2Response = msChap2Response.Skip(26).Take(24).ToArray();
                    }
                    else
                    {
                        ap.ProtocolType = AuthProtocolType.Plaintext;
                        // The PAP password arrives hidden with the shared secret and the Request
                        // Authenticator.
                        ap.Password = DecryptPassword(password, client.Secret, requestAuthenticator);
                    }
                    // An empty answer (the core closing the request without one) is no authentication.
                    result = Connector.Instance.RadiusAuth.AuthenticateRadius(settings, ap) ?? AuthResult.Failure;
                }
                catch (Exception e)
                {
                    Logger.Error(e, "Authentication of {0} failed (realm or Authentication Server); sending Access-Reject", userName);
                    result = AuthResult.Failure;
                }

                // Three outcomes follow: accept when authenticated, challenge when the core
                // returned a new pairing key, and reject otherwise.
                if (result.Authenticated)
                {
                    // Only MS-CHAPv2 requests get MS-CHAP2-Success, and only when the core
                    // supplied the success text.
                    if (msChapV2 && !string.IsNullOrEmpty(result.MsChapV2Success))
                    {
                        // The Ident of the MS-CHAP2-Response, then "S=<authenticator response>".
                        replyAttributes.Add(VendorAttribute(Microsoft, MsChap2Success, new[] { msChap2Response[0] }.Concat(Encoding.ASCII.GetBytes(result.MsChapV2Success)).ToArray()));
                    }
                    // MPPE keys are sent only for MS-CHAPv2 and only when exactly 32 octets came
                    // back. The first 16 become the Send-Key with salt index 0, and the last 16
                    // become the Recv-Key with index 1.
                    if (msChapV2 && result.MsChapV2Keys != null && result.MsChapV2Keys.Length == 32)
                    {
                        replyAttributes.Add(VendorAttribute(Microsoft, MsMppeSendKey, EncryptMppeKey(result.MsChapV2Keys.Take(16).ToArray(), client.Secret, requestAuthenticator, 0)));
                        replyAttributes.Add(VendorAttribute(Microsoft, MsMppeRecvKey, EncryptMppeKey(result.MsChapV2Keys.Skip(16).ToArray(), client.Secret, requestAuthenticator, 1)));
                    }
                    // Configured reply attributes are added last, using the realm-adjusted user
                    // name. Any Active Directory lookups they need run here, when the iterator is
                    // consumed.
                    replyAttributes.AddRange(SettingsAttributes(settings, userAndRealm.UserName));
                    Logger.Info("Access-Accept for {0} from {1}", userName, endpoint.Address);
                    return Response(AccessAccept, packet, client.Secret, replyAttributes, signReply);
                }

                // The user was not authenticated but the core returned a new pairing key, so the
                // user must answer a challenge. The key goes out as State, so the client echoes it
                // in its next request.
                if (!string.IsNullOrEmpty(result.NewRadiusChallengeRequestsPairingKey))
                {
                    replyAttributes.Add(Attribute(State, Encoding.UTF8.GetBytes(result.NewRadiusChallengeRequestsPairingKey)));
                    // A null message sends no Reply-Message at all, because the loop below then
                    // runs zero times.
                    byte[] message = Encoding.UTF8.GetBytes(result.RadiusChallengeMessage ?? "");
                    // A longer message goes in several Reply-Message attributes, which are joined.
                    for (int i = 0; i < message.Length; i += 253)
                    {
                        // Each chunk is at most 253 octets, the largest value an attribute's
                        // length octet allows. Example: 600 octets give chunks of 253, 253 and 94.
                        replyAttributes.Add(Attribute(ReplyMessage, message.Skip(i).Take(253).ToArray()));
                    }
                    Logger.Info("Access-Challenge for {0} from {1}", userName, endpoint.Address);
                    return Response(AccessChallenge, packet, client.Secret, replyAttributes, signReply);
                }

                // Reached when authentication failed and no challenge was returned, including
                // after an exception above.
                Logger.Info("Access-Reject for {0} from {1}", userName, endpoint.Address);
                return Response(AccessReject, packet, client.Secret, replyAttributes, signReply);
            }

            /// <summary>
            /// Walks type-length-value attributes from octet 20. One attribute that overruns the
            /// packet or has a length below 2 voids the whole list; the length check also keeps the
            /// loop from stalling on a zero length.
            /// </summary>
            private static List<RadiusAttribute> ParseAttributes(byte[] packet)
            {
                var attributes = new List<RadiusAttribute>();
                for (int i = 20; i < packet.Length; i += packet[i + 1])
                {
                    if (i + 2 > packet.Length || packet[i + 1] < 2 || i + packet[i + 1] > packet.Length)
                    {
                        Logger.Warn("Dropping an Access-Request with malformed attributes");
                        return null;
                    }
                    // Offset i + 2 skips the type and length octets. Value is a copy, so later
                    // changes to it leave the packet untouched.
                    attributes.Add(new RadiusAttribute { Type = packet[i], Offset = i + 2, Value = packet.Skip(i + 2).Take(packet[i + 1] - 2).ToArray() });
                }
                return attributes;
            }

            private static byte[] FindAttribute(List<RadiusAttribute> attributes, int type)
            {
                // Returns the value of the first attribute of that type, or null when there is
                // none; later duplicates are ignored.
                return attributes.FirstOrDefault(a => a.Type == type)?.Value;
            }

            private static string AttributeText(List<RadiusAttribute> attributes, int type)
            {
                byte[] value = FindAttribute(attributes, type);
                // Decodes the value as UTF-8; an absent attribute stays null rather than becoming
                // empty.
                return value == null ? null : Encoding.UTF8.GetString(value);
            }

            /// <summary>
            /// Searches every Vendor-Specific attribute of the vendor and returns the first
            /// matching sub-attribute value, or null.
            /// </summary>
            private static byte[] FindVendorAttribute(List<RadiusAttribute> attributes, int vendorId, int type)
            {
                // Six octets is the minimum: the four-octet Vendor-Id plus one sub-attribute
                // header.
                foreach (var a in attributes.Where(a => a.Type == VendorSpecific && a.Value.Length >= 6))
                {
                    byte[] v = a.Value;
                    if (((v[0] << 24) | (v[1] << 16) | (v[2] << 8) | v[3]) != vendorId)
                    {
                        continue;
                    }
                    // Sub-attributes are walked like top-level ones, but the loop simply stops at
                    // a truncated or undersized one instead of failing.
                    for (int i = 4; i + 2 <= v.Length && v[i + 1] >= 2 && i + v[i + 1] <= v.Length; i += v[i + 1])
                    {
                        if (v[i] == type)
                        {
                            return v.Skip(i + 2).Take(v[i + 1] - 2).ToArray();
                        }
                    }
                }
                return null;
            }

            private static byte[] Attribute(int type, byte[] value)
            {
                // Type, then length (value length + 2), then the value; the length octet only fits
                // values of up to 253 octets.
                return new[] { (byte)type, (byte)(value.Length + 2) }.Concat(value).ToArray();
            }

            private static byte[] VendorAttribute(int vendorId, int type, byte[] value)
            {
                // Vendor-Specific layout: big-endian Vendor-Id, vendor type, vendor length (value
                // length + 2) and the value, all wrapped as a type-26 attribute. Example: a
                // 34-octet MPPE value gives 40 octets inside and a 42-octet attribute.
                return Attribute(VendorSpecific, new[] { (byte)(vendorId >> 24), (byte)(vendorId >> 16), (byte)(vendorId >> 8), (byte)vendorId, (byte)type, (byte)(value.Length + 2) }.Concat(value).ToArray());
            }

            /// <summary>
            /// A request with a Message-Authenticator must carry HMAC-MD5(secret, packet with the
            /// attribute zeroed); one without it passes unless the client settings require it.
            /// </summary>
            private static bool MessageAuthenticatorIsValid(byte[] packet, List<RadiusAttribute> attributes, RADIUSClient client)
            {
                // Only the first Message-Authenticator is checked.
                RadiusAttribute attribute = attributes.FirstOrDefault(a => a.Type == MessageAuthenticator);
                if (attribute == null)
                {
                    if (client.RadiusClientSettings.RequireMessageAuthenticatorAttribute)
                    {
                        Logger.Warn("Dropping an Access-Request from {0} without the required Message-Authenticator", client.Identifier);
                        return false;
                    }
                    return true;
                }

                // The HMAC is computed over a copy with the 16 value octets zeroed, which leaves
                // the original packet intact for the steps that follow.
                var zeroed = (byte[])packet.Clone();
                Array.Clear(zeroed, attribute.Offset, attribute.Value.Length);
                // A value of any length other than 16 also fails the check.
                if (attribute.Value.Length != 16 || !FipsAwareMD5.hmac_md5(client.Secret, zeroed).SequenceEqual(attribute.Value))
                {
                    Logger.Warn("Dropping an Access-Request from {0}: wrong Message-Authenticator (is the shared secret the same?)", client.Identifier);
                    return false;
                }
                return true;
            }

            /// <summary>
            /// The response: Message-Authenticator (when the request was signed) over the packet
            /// holding the request authenticator, then the Response Authenticator
            /// MD5(Code+Identifier+Length+RequestAuth+Attributes+Secret).
            /// </summary>
            private static byte[] Response(byte code, byte[] request, byte[] secret, List<byte[]> attributes, bool sign)
            {
                // Inserted first so that its value always sits at octets 22 to 37, where the HMAC
                // is copied below. This also changes the caller's list.
                if (sign)
                {
                    attributes.Insert(0, Attribute(MessageAuthenticator, new byte[16]));
                }
                byte[] body = attributes.SelectMany(a => a).ToArray();
                var packet = new byte[20 + body.Length];
                packet[0] = code;
                // The Identifier is echoed from the request so the client can match the reply to
                // it.
                packet[1] = request[1];
                // Big-endian total length. Example: a reply carrying only the 18-octet
                // Message-Authenticator is 38 octets, giving 0x00 and 0x26.
                packet[2] = (byte)(packet.Length >> 8);
                packet[3] = (byte)packet.Length;
                // The request's authenticator fills octets 4 to 19 for now. The HMAC below must be
                // computed over it, so the Response Authenticator can only be written afterwards.
                Array.Copy(request, 4, packet, 4, 16);
                Array.Copy(body, 0, packet, 20, body.Length);
                if (sign)
                {
                    Array.Copy(FipsAwareMD5.hmac_md5(secret, packet), 0, packet, 22, 16);
                }
                // Last step: MD5 over the finished packet plus the secret replaces the Request
                // Authenticator. Doing this before the HMAC would sign the wrong octets.
                Array.Copy(FipsAwareMD5.md5(packet.Concat(secret).ToArray()), 0, packet, 4, 16);
                return packet;
            }

            /// <summary>
            /// User-Password (RFC 2865, 5.2): each 16-octet block is XORed with
            /// MD5(secret + previous block), the first with MD5(secret + request authenticator).
            /// </summary>
            private static string DecryptPassword(byte[] hidden, byte[] secret, byte[] requestAuthenticator)
            {
                // The output has the same length as the input. Each block's keystream uses the
                // previous hidden block, not the decrypted one.
                var plain = new byte[hidden.Length];
                byte[] previous = requestAuthenticator;
                for (int i = 0; i + 16 <= hidden.Length; i += 16)
                {
                    byte[] b = FipsAwareMD5.md5(secret.Concat(previous).ToArray());
                    for (int j = 0; j < 16; j++)
                    {
                        plain[i + j] = (byte)(hidden[i + j] ^ b[j]);
                    }
                    previous = hidden.Skip(i).Take(16).ToArray();
                }
                // Zero padding from the last block is trimmed after UTF-8 decoding. Example: a
                // 5-octet password arrives as one 16-octet block and comes back as 5 characters.
                return Encoding.UTF8.GetString(plain).TrimEnd('\0');
            }

            /// <summary>
            /// MS-MPPE-Send-Key / Recv-Key (RFC 2548, 2.4.2): a salt with its high bit set, unique in
            /// the packet, then key length + key + zero padding, hidden like User-Password with
            /// MD5(secret + request authenticator + salt) for the first block.
            /// </summary>
            private static byte[] EncryptMppeKey(byte[] key, byte[] secret, byte[] requestAuthenticator, int index)
            {
                var salt = new byte[2];
                using (var random = RandomNumberGenerator.Create())
                {
                    random.GetBytes(salt);
                }
                // The high bit is set as the salt requires. The low bit of the second octet
                // carries index, so the Send-Key (0) and Recv-Key (1) salts always differ.
                salt[0] |= 0x80;
                salt[1] = (byte)((salt[1] & 0xFE) | index);

                // Room for the length octet plus the key, rounded up to whole 16-octet blocks.
                // Example: a 16-octet key needs 17 octets, which rounds up to 32.
                var plain = new byte[(key.Length + 16) / 16 * 16];
                plain[0] = (byte)key.Length;
                Array.Copy(key, 0, plain, 1, key.Length);
                var hidden = new byte[plain.Length];
                // The first block is keyed with the Request Authenticator plus the salt; later
                // blocks chain on the previous hidden block.
                byte[] previous = requestAuthenticator.Concat(salt).ToArray();
                for (int i = 0; i < plain.Length; i += 16)
                {
                    byte[] b = FipsAwareMD5.md5(secret.Concat(previous).ToArray());
                    for (int j = 0; j < 16; j++)
                    {
                        hidden[i + j] = (byte)(plain[i + j] ^ b[j]);
                    }
                    previous = hidden.Skip(i).Take(16).ToArray();
                }
                // Salt first, then the hidden blocks: 2 + 32 = 34 octets for a 16-octet key.
                return salt.Concat(hidden).ToArray();
            }

            /// <summary>
            /// The 8-octet challenge the MS-CHAPv2 NT-Response is computed over (RFC 2759, 8.2):
            /// SHA1(peer challenge + authenticator challenge + user name without domain).
            /// </summary>
            private static byte[] ChallengeHash(byte[] peerChallenge, byte[] authenticatorChallenge, string userName)
            {
                using (var sha1 = SHA1.Create())
                {
                    // Only the first 8 of SHA1's 20 output octets are kept, and the user name is
                    // encoded as ASCII.
                    return sha1.ComputeHash(peerChallenge.Concat(authenticatorChallenge).Concat(Encoding.ASCII.GetBytes(userName)).ToArray()).Take(8).ToArray();
                }
            }

            private static string WithoutDomain(string userName)
            {
                // Keeps the text after the last backslash, so "DOMAIN\alice" gives "alice". With
                // no backslash LastIndexOf returns -1, so the whole name is kept.
                return userName.Substring(userName.LastIndexOf('\\') + 1);
            }

            /// <summary>
            /// Chooses the user name and realm by the client's RealmMode. SELECTED_REALM keeps the
            /// full name in the configured realm. CURRENT_DOMAIN_WITH_TRUSTED hands the full string
            /// to WinUserRealmCreator. Any other mode uses the name without its domain in the
            /// current AD domain.
            /// </summary>
            private static UserAndRealm GetUserAndRealm(RadiusClientSettings settings, string userName)
            {
                switch (settings.RealmMode)
                {
                    case RealmMode.SELECTED_REALM:
                        return new UserAndRealm { UserName = userName, Realm = new UserRealm_WithAutoRegParams { Type = "auth", Id = settings.Realm } };
                    case RealmMode.CURRENT_DOMAIN_WITH_TRUSTED:
                        return WinUserRealmCreator.CreateFromUserString(userName, false);
                    default:
                        return new UserAndRealm { UserName = WithoutDomain(userName), Realm = StandardRealms.CurrentAdDomain };
                }
            }

            /// <summary>
            /// The user's IP from the attribute the client settings name for it: four octets are an
            /// IPv4 address (e.g. Framed-IP-Address), other values text (e.g. Calling-Station-Id).
            /// </summary>
            private static string GetUserIp(List<RadiusAttribute> attributes, RadiusClientSettings settings)
            {
                // The settings name at most one attribute as the client IP. When none is named, or
                // the request lacks that attribute, the IP stays null.
                RadiusAttributeBasicSettings ipAttribute = settings.AttributesInRequest?.FirstOrDefault(a => a.AttributeType == RadiusAttributeTypes.ClientIP);
                if (ipAttribute == null)
                {
                    return null;
                }
                // A VendorId of 0 selects a standard attribute; any other value selects a
                // Vendor-Specific sub-attribute.
                byte[] value = ipAttribute.VendorId == 0 ? FindAttribute(attributes, ipAttribute.AttributeId) : FindVendorAttribute(attributes, ipAttribute.VendorId, ipAttribute.AttributeId);
                if (value == null)
                {
                    return null;
                }
                // A four-octet value is read as an IPv4 address; for example, 0A 00 00 01 gives
                // 10.0.0.1.
                return value.Length == 4 ? new IPAddress(value).ToString() : Encoding.UTF8.GetString(value);
            }

            /// <summary>
            /// The additional attributes of the client settings, with constant values or the values
            /// of the user's Active Directory attribute.
            /// </summary>
            private static IEnumerable<byte[]> SettingsAttributes(RadiusClientSettings settings, string userName)
            {
                // Lazy iterator: nothing, not even the AD read, happens until the caller
                // enumerates it. Null Attributes yields nothing.
                foreach (RadiusAttributeSettings attribute in settings.Attributes ?? new List<RadiusAttributeSettings>())
                {
                    // An AD attribute may yield several values, each sent as its own attribute; a
                    // constant yields exactly one.
                    IEnumerable<object> values = attribute.Source == RadiusAttributeSources.FromAD ? ReadAdAttribute(userName, attribute.Value) : new object[] { attribute.Value };
                    foreach (object value in values)
                    {
                        // Binary AD values go out unchanged; everything else is converted to text
                        // and encoded by ValueType.
                        byte[] encoded = value as byte[] ?? EncodeValue(attribute.ValueType, Convert.ToString(value));
                        // A VendorId makes it a Vendor-Specific sub-attribute; otherwise
                        // AttributeId is the top-level type.
                        yield return attribute.VendorId.HasValue ? VendorAttribute(attribute.VendorId.Value, attribute.AttributeId, encoded) : Attribute(attribute.AttributeId, encoded);
                    }
                }
            }

            private static IEnumerable<object> ReadAdAttribute(string userName, string attributeName)
            {
                try
                {
                    // The name is escaped before it enters the LDAP filter, and only the requested
                    // attribute is loaded. The searcher uses its default search root.
                    using (var searcher = new DirectorySearcher("(sAMAccountName=" + DomainHelper.EscapeLdapSearchFilter(userName) + ")", new[] { attributeName }))
                    {
                        SearchResult user = searcher.FindOne();
                        // An unknown user gives no values, and so does any failure caught below,
                        // so the reply is still sent.
                        return user == null ? new object[0] : user.Properties[attributeName].Cast<object>().ToList();
                    }
                }
                catch (Exception e)
                {
                    Logger.Warn(e, "Unable to read the Active Directory attribute {0} of {1}", attributeName, userName);
                    return new object[0];
                }
            }

            /// <summary>
            /// Turns a text value into attribute octets according to the configured type. A parse
            /// error throws out of Answer, and ProcessPacket then logs it and sends no reply.
            /// </summary>
            private static byte[] EncodeValue(int valueType, string value)
            {
                switch (valueType)
                {
                    case RadiusAttributeValueTypes.Integer:
                        // Big-endian unsigned 32-bit integer; for example, "3600" gives 00 00 0E
                        // 10.
                        uint number = uint.Parse(value);
                        return new[] { (byte)(number >> 24), (byte)(number >> 16), (byte)(number >> 8), (byte)number };
                    case RadiusAttributeValueTypes.Bytes:
                        return StringToByteArray(value);
                    case RadiusAttributeValueTypes.Ipv4addr:
                        return IPAddress.Parse(value).GetAddressBytes();
                    case RadiusAttributeValueTypes.Ipv6prefix:
                        // "2001:db8::/64": reserved octet, prefix length, the prefix octets.
                        string[] parts = value.Split('/');
                        // A missing prefix length means 128. Only the octets the prefix covers are
                        // kept, so /64 keeps 8 and the value is 10 octets.
                        int bits = parts.Length > 1 ? int.Parse(parts[1]) : 128;
                        return new byte[] { 0, (byte)bits }.Concat(IPAddress.Parse(parts[0]).GetAddressBytes().Take((bits + 7) / 8)).ToArray();
                    case RadiusAttributeValueTypes.Ifid:
                        // Colons are removed and "0x" is added before StringToByteArray, so
                        // "0011:2233" becomes "0x00112233".
                        return StringToByteArray("0x" + value.Replace(":", ""));
                    case RadiusAttributeValueTypes.NameFromDistinguishedName:
                        // Uses the Value of the first element that DistinguishedNameParser.Parse
                        // returns.
                        return Encoding.UTF8.GetBytes(DistinguishedNameParser.Parse(value)[0].Value);
                    default:
                        // Plain text and any unlisted type are sent as UTF-8.
                        return Encoding.UTF8.GetBytes(value);
                }
            }
        }
    }
}
