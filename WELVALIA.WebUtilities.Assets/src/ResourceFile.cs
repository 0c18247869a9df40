/*
 * Bundles an opened resource stream with its name, last-modified time and MIME type, exposing each
 * read-only. Disposing the object disposes the wrapped stream, so whoever receives it owns that
 * stream.
 */
using System;
using System.IO;

namespace WELVALIA.WebUtilities.Assets
{
    public class ResourceFile : IDisposable
    {
        private readonly string _name;
        private readonly Stream _stream;
        private readonly DateTime _lastModified;
        private readonly string _mimeType;

        public ResourceFile(string name, Stream stream, DateTime lastModified, string mimeType)
        {
            _name = name;
            _stream = stream;
            _lastModified = lastModified;
            _mimeType = mimeType;
        }

        public string Name
        {
            get { return _name; }
        }

        public Stream Stream
        {
            get { return _stream; }
        }

        public DateTime LastModified
        {
            get { return _lastModified; }
        }

        public string MimeType
        {
            get { return _mimeType; }
        }

        public void Dispose()
        {
            // A null stream is accepted by the constructor, so Dispose then does nothing.
            if (_stream != null)
            {
                _stream.Dispose();
            }
        }
    }
}
