/*
 * Connects as a client to a named pipe on the local machine and runs one exchange over it. Every
 * Start overload funnels into the reader/writer one, which stores its function in StreamAction,
 * connects, and passes the stream and the initial message to the base class's
 * HandlePipeConnection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Security.Principal;

namespace WELVALIA.CredentialProvider.NamedPipeProxyService.Pipes {
    public class PipeClient : Pipe {
        public PipeClient(string name, Func<BinaryReader, BinaryWriter, bool> action) : base(name, action) { }
        public PipeClient(string name, Func<IDictionary<string, object>, IDictionary<string, object>> action) : base(name, action) { }
        public PipeClient(string name) : base(name) { }

        public void Start(IDictionary<string, object> initialMessage) {
            // A timeout of -1 makes Connect wait indefinitely for the server.
            Start(initialMessage, -1);
        }

        public void Start(IDictionary<string, object> initialMessage, int timeout) {
            // StreamAction must already hold a function, for example one stored by an earlier
            // four-argument Start.
            if (StreamAction == null)
                throw new ArgumentException(
                    string.Format(
                        "You cannot use Start() having constructed the client without an action, use Start(<action>) instead."
                        ));

            Start(StreamAction, initialMessage, timeout);
        }

        public void Start(Func<IDictionary<string, object>, IDictionary<string, object>> action, IDictionary<string, object> initialMessage, int timeout) {
            // DefaultMessageHandler adapts the dictionary function to the reader/writer form.
            Start((r, w) => DefaultMessageHandler(r, w, action), initialMessage, timeout);
        }

        public void Start(Func<BinaryReader, BinaryWriter, bool> action, IDictionary<string, object> initialMessage, int timeout) {
            StreamAction = action;

            using (NamedPipeClientStream client = new NamedPipeClientStream(".", Name, PipeDirection.InOut, PipeOptions.WriteThrough, TokenImpersonationLevel.None)) {
                try {
                    // Any connection failure, including a timeout, ends Start silently without an
                    // exchange.
                    client.Connect(timeout);
                }
                catch (Exception) {
                    return;
                }

                HandlePipeConnection(client, initialMessage);
            }
        }
    }
}
