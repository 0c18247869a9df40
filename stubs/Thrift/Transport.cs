// Stand-in for the old synchronous Apache Thrift C# library (not served): the transport base and
// the HTTP client transport (requests buffered and POSTed as application/x-thrift on Flush).
using System;
using System.IO;
using System.Net;

namespace Thrift.Transport
{
    /// <summary>A byte channel the protocols read from and write to.</summary>
    public abstract class TTransport : IDisposable
    {
        public abstract bool IsOpen { get; }

        public abstract void Open();

        public abstract void Close();

        public abstract int Read(byte[] buf, int off, int len);

        public abstract void Write(byte[] buf, int off, int len);

        public virtual void Flush()
        {
        }

        /// <summary>
        /// Reads exactly len bytes. Running out of data first throws EndOfStreamException.
        /// </summary>
        public int ReadAll(byte[] buf, int off, int len)
        {
            int got = 0;
            while (got < len)
            {
                int ret = Read(buf, off + got, len - got);
                if (ret <= 0)
                {
                    throw new EndOfStreamException(string.Format("Cannot read {0} bytes, only {1} were available", len, got));
                }
                got += ret;
            }
            return got;
        }

        public void Dispose()
        {
            Close();
        }
    }

    /// <summary>
    /// Thrift over HTTP. Writes collect in a buffer; Flush POSTs the buffer to the URI with
    /// content type application/x-thrift and keeps the response body for the following reads.
    /// </summary>
    public class THttpClient : TTransport
    {
        private const string ThriftContentType = "application/x-thrift";

        private readonly Uri _uri;
        private MemoryStream _outputStream = new MemoryStream();
        private Stream _inputStream;
        private bool _isOpen;

        public THttpClient(Uri uri)
        {
            _uri = uri;
        }

        /// <summary>
        /// Milliseconds allowed for sending the request and getting the response; 0 keeps the
        /// HttpWebRequest default.
        /// </summary>
        public int ConnectTimeout { get; set; }

        public override bool IsOpen
        {
            get { return _isOpen; }
        }

        public override void Open()
        {
            _isOpen = true;
        }

        public override void Close()
        {
            if (_inputStream != null)
            {
                _inputStream.Dispose();
                _inputStream = null;
            }
            _outputStream = new MemoryStream();
            _isOpen = false;
        }

        public override int Read(byte[] buf, int off, int len)
        {
            if (_inputStream == null)
            {
                throw new IOException("No response to read: nothing has been flushed");
            }
            return _inputStream.Read(buf, off, len);
        }

        public override void Write(byte[] buf, int off, int len)
        {
            _outputStream.Write(buf, off, len);
        }

        public override void Flush()
        {
            // The buffer is taken before sending, so a failed request does not leave its bytes in
            // front of the next one.
            byte[] data = _outputStream.ToArray();
            _outputStream = new MemoryStream();
            if (_inputStream != null)
            {
                _inputStream.Dispose();
                _inputStream = null;
            }

            var request = (HttpWebRequest)WebRequest.Create(_uri);
            request.Method = "POST";
            request.ContentType = ThriftContentType;
            request.Accept = ThriftContentType;
            request.ContentLength = data.Length;
            if (ConnectTimeout > 0)
            {
                request.Timeout = ConnectTimeout;
            }

            using (var requestStream = request.GetRequestStream())
            {
                requestStream.Write(data, 0, data.Length);
            }

            // The whole body is read at once so the HTTP connection goes back to the pool before
            // the protocol starts decoding.
            using (var response = (HttpWebResponse)request.GetResponse())
            using (var responseStream = response.GetResponseStream())
            {
                var body = new MemoryStream();
                responseStream.CopyTo(body);
                body.Position = 0;
                _inputStream = body;
            }
        }
    }
}
