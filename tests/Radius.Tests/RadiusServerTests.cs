using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using WELVALIA.Radius;
using WELVALIA.Services.Interfaces.ApiDTOs;
using Xunit;

namespace Radius.Tests
{
    /// <summary>
    /// Starts the RADIUS server as the program does (settings from App.config: 127.0.0.1:41812, the
    /// core at a closed loopback port) and sends it real Access-Requests over loopback.
    /// </summary>
    public sealed class RadiusServerFixture : IDisposable
    {
        public readonly AlrilixRadiusServer Server = new AlrilixRadiusServer();

        public RadiusServerFixture()
        {
            // OnStart is called with an empty argument array; OnStop in Dispose stops the server
            // after the last test of the class.
            Server.OnStart(new string[0]);
        }

        public void Dispose()
        {
            Server.OnStop();
        }
    }

    public class RadiusServerTests : IClassFixture<RadiusServerFixture>
    {
        private const string Secret = "testing123";
        private static readonly IPEndPoint ServerEndPoint = new IPEndPoint(IPAddress.Loopback, 41812);

        /// <summary>
        /// The fixture parameter is not kept; asking for it only makes xUnit create and start the
        /// shared server before the tests run.
        /// </summary>
        public RadiusServerTests(RadiusServerFixture fixture)
        {
        }

        private static void LoadClient(string ip, bool requireMessageAuthenticator)
        {
            AlrilixRadiusServer.LoadClients(new List<RadiusClientSettings>
            {
                new RadiusClientSettings
                {
                    ClientName = "vpn", ClientIp = ip, SharedSecret = Secret, RealmMode = RealmMode.SELECTED_REALM, Realm = "realm",
                    RequireMessageAuthenticatorAttribute = requireMessageAuthenticator
                }
            });
        }

        [Fact]
        public void PapRequest_CoreUnreachable_GetsAccessRejectSignedWithTheSecret()
        {
            LoadClient("127.0.0.1", false);
            byte[] request = AccessRequest(Secret, true);

            // The 10-second wait leaves time for the failed core call to finish before the reject
            // is sent.
            byte[] reply = Exchange(request, 10000);

            Assert.NotNull(reply);
            // Code 3 is Access-Reject. The identifier must echo the request's, and the big-endian
            // length in bytes 2 and 3 must equal the datagram length.
            Assert.Equal(3, reply[0]);
            Assert.Equal(request[1], reply[1]);
            Assert.Equal((reply[2] << 8) | reply[3], reply.Length);
            // Message-Authenticator first, computed over the reply holding the request authenticator.
            Assert.Equal(80, reply[20]);
            byte[] signed = reply.ToArray();
            // For the HMAC check, the reply's authenticator field (bytes 4 to 19) is replaced by
            // the request authenticator and the Message-Authenticator value is zeroed. HMAC-MD5
            // keyed with the secret must then equal the value received.
            Array.Copy(request, 4, signed, 4, 16);
            byte[] messageAuthenticator = reply.Skip(22).Take(16).ToArray();
            Array.Clear(signed, 22, 16);
            Assert.Equal(new HMACMD5(Encoding.UTF8.GetBytes(Secret)).ComputeHash(signed), messageAuthenticator);
            // With the Message-Authenticator restored, MD5 of that packet followed by the secret
            // must equal the Response Authenticator the reply carries.
            Array.Copy(messageAuthenticator, 0, signed, 22, 16);
            Assert.Equal(MD5.Create().ComputeHash(signed.Concat(Encoding.UTF8.GetBytes(Secret)).ToArray()), reply.Skip(4).Take(16).ToArray());
        }

        [Theory]
        [InlineData("wrong shared secret", "127.0.0.1", false, "other-secret", true)]
        [InlineData("required Message-Authenticator missing", "127.0.0.1", true, Secret, false)]
        [InlineData("unknown client", "127.0.0.2", false, Secret, true)]
        public void Request_IsDroppedWithoutAnswer(string reason, string clientIp, bool requireMessageAuthenticator, string requestSecret, bool sign)
        {
            LoadClient(clientIp, requireMessageAuthenticator);

            // Each case waits 3 seconds and must time out; the reason string is shown if a reply
            // arrives.
            Assert.True(Exchange(AccessRequest(requestSecret, sign), 3000) == null, reason);
        }

        private static byte[] Exchange(byte[] request, int timeoutMs)
        {
            using (var client = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                client.Client.ReceiveTimeout = timeoutMs;
                client.Send(request, request.Length, ServerEndPoint);
                try
                {
                    IPEndPoint from = null;
                    return client.Receive(ref from);
                }
                catch (SocketException e) when (e.SocketErrorCode == SocketError.TimedOut)
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// An Access-Request as a RADIUS client builds it: User-Name, the hidden User-Password
        /// (RFC 2865, 5.2), NAS-Identifier and, when signed, Message-Authenticator (RFC 3579).
        /// </summary>
        private static byte[] AccessRequest(string secret, bool sign)
        {
            byte[] key = Encoding.UTF8.GetBytes(secret);
            var authenticator = new byte[16];
            new Random().NextBytes(authenticator);
            var password = new byte[16];
            Encoding.UTF8.GetBytes("password").CopyTo(password, 0);
            byte[] b = MD5.Create().ComputeHash(key.Concat(authenticator).ToArray());
            // Hides a single 16-byte block: the password, zero-padded to 16 bytes, is XORed with
            // MD5 of the secret followed by the request authenticator.
            byte[] hidden = password.Select((p, i) => (byte)(p ^ b[i])).ToArray();

            var attributes = new List<byte[]> { Attribute(1, Encoding.UTF8.GetBytes("alice")), Attribute(2, hidden), Attribute(32, Encoding.UTF8.GetBytes("vpn")) };
            if (sign)
            {
                // This zeroed 16-byte value is the last attribute; the HMAC is computed over the
                // packet while it holds zeros, then written into the packet's last 16 bytes.
                attributes.Add(Attribute(80, new byte[16]));
            }
            byte[] body = attributes.SelectMany(a => a).ToArray();
            // Header: code 1 (Access-Request), a random identifier, and a two-byte length whose
            // high byte is 0. The low byte holds 20 plus the body; for a signed request that is 20
            // + 48 = 68, well under 256.
            byte[] packet = new byte[] { 1, (byte)new Random().Next(256), 0, (byte)(20 + body.Length) }.Concat(authenticator).Concat(body).ToArray();
            if (sign)
            {
                new HMACMD5(key).ComputeHash(packet).CopyTo(packet, packet.Length - 16);
            }
            return packet;
        }

        private static byte[] Attribute(byte type, byte[] value)
        {
            // Each attribute is its type, a length that counts the two header bytes, then the
            // value; "alice" gives 1, 7 and five bytes.
            return new[] { type, (byte)(value.Length + 2) }.Concat(value).ToArray();
        }
    }
}
