using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Text;

namespace WELVALIA.CredentialProvider.NamedPipeProxyService.Pipes {
    /// <summary>
    /// One end of a named pipe conversation. A message is a dictionary of string keys: an Int32
    /// count, then per entry the key, a type byte and the value. Bools and enums travel as bytes,
    /// so a reader gets a byte back for them.
    /// </summary>
    public abstract class Pipe {
        private const byte TypeNull = 0;
        private const byte TypeByte = 1;
        private const byte TypeString = 2;

        protected Pipe(string name, Func<BinaryReader, BinaryWriter, bool> action) {
            Name = name;
            StreamAction = action;
        }

        protected Pipe(string name, Func<IDictionary<string, object>, IDictionary<string, object>> action)
            : this(name, (r, w) => DefaultMessageHandler(r, w, action)) { }

        protected Pipe(string name) : this(name, (Func<BinaryReader, BinaryWriter, bool>)null) { }

        public string Name { get; private set; }

        /// <summary>
        /// Called for each turn of the conversation until it returns false.
        /// </summary>
        protected Func<BinaryReader, BinaryWriter, bool> StreamAction { get; set; }

        /// <summary>
        /// Sends the initial message (if any), then runs StreamAction until it ends the
        /// conversation or the other end closes the pipe.
        /// </summary>
        protected void HandlePipeConnection(PipeStream stream, IDictionary<string, object> initialMessage) {
            var reader = new BinaryReader(stream, Encoding.UTF8);
            var writer = new BinaryWriter(stream, Encoding.UTF8);
            if (initialMessage != null) {
                WriteMessage(writer, initialMessage);
            }
            while (stream.IsConnected && StreamAction(reader, writer)) { }
        }

        /// <summary>
        /// Reads one message and answers it with what the action returns; a null answer, or the
        /// other end closing the pipe, ends the conversation.
        /// </summary>
        protected static bool DefaultMessageHandler(BinaryReader reader, BinaryWriter writer, Func<IDictionary<string, object>, IDictionary<string, object>> action) {
            IDictionary<string, object> message;
            try {
                message = ReadMessage(reader);
            }
            catch (IOException) {
                return false;
            }
            var response = action(message);
            if (response == null) {
                return false;
            }
            WriteMessage(writer, response);
            return true;
        }

        private static IDictionary<string, object> ReadMessage(BinaryReader reader) {
            int count = reader.ReadInt32();
            var message = new Dictionary<string, object>(count);
            for (int i = 0; i < count; i++) {
                string key = reader.ReadString();
                byte type = reader.ReadByte();
                switch (type) {
                    case TypeNull: message[key] = null; break;
                    case TypeByte: message[key] = reader.ReadByte(); break;
                    case TypeString: message[key] = reader.ReadString(); break;
                    default: throw new InvalidDataException("Unknown value type " + type + " of " + key);
                }
            }
            return message;
        }

        private static void WriteMessage(BinaryWriter writer, IDictionary<string, object> message) {
            writer.Write(message.Count);
            foreach (var pair in message) {
                writer.Write(pair.Key);
                object value = pair.Value;
                if (value == null) {
                    writer.Write(TypeNull);
                }
                else if (value is string) {
                    writer.Write(TypeString);
                    writer.Write((string)value);
                }
                else if (value is bool || value is byte || value is Enum) {
                    writer.Write(TypeByte);
                    writer.Write(Convert.ToByte(value));
                }
                else {
                    throw new ArgumentException("Unsupported value type " + value.GetType() + " of " + pair.Key);
                }
            }
            writer.Flush();
        }
    }
}
