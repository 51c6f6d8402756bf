/*
 * Listens on a loopback port chosen by the system and serves from a background thread until
 * Dispose stops the listener. Each request is parsed by hand from the raw stream, recorded in
 * Requests under a lock, and only then passed to the handler. So a client that has its answer can
 * rely on its request being recorded. The tunnelled request after a CONNECT is recorded as a
 * second entry. The certificate is made once per process by running openssl twice.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;

namespace Common.Tests
{
    /// <summary>
    /// A small HTTP server on 127.0.0.1 for the tests: one request a connection, answered by the
    /// handler. It also serves as a proxy, since it takes any request target as it comes, and
    /// answers a CONNECT by speaking TLS with <see cref="Certificate"/> in the tunnel.
    /// </summary>
    public sealed class LocalServer : IDisposable
    {
        public class Request
        {
            /// <summary>
            /// Body holds the Content-Length bytes decoded as UTF-8, and an empty string when there
            /// is no such header.
            /// </summary>
            public string Method, Target, Body;
            /// <summary>
            /// Header names match without regard to case, so tests can look up "Cookie" however the
            /// client spelled it; a repeated header keeps its last value.
            /// </summary>
            public Dictionary<string, string> Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        }

        public class Response
        {
            public int Status = 200;
            public byte[] Body = new byte[0];
            public Dictionary<string, string> Headers = new Dictionary<string, string>();

            /// <summary>
            /// The object-initialiser form new Response { Body = ... } runs this with the defaults
            /// first, then replaces Body with raw bytes.
            /// </summary>
            public Response(string body = "", int status = 200)
            {
                Body = Encoding.UTF8.GetBytes(body);
                Status = status;
            }
        }

        /// <summary>
        /// Port 0 lets the system pick a free port; Url reads the actual port back from
        /// LocalEndpoint after Start.
        /// </summary>
        private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        private readonly Func<Request, Response> handler;
        /// <summary>
        /// Written on the serving thread and read by the tests, hence the lock when adding.
        /// </summary>
        public readonly List<Request> Requests = new List<Request>();

        public LocalServer(Func<Request, Response> handler)
        {
            this.handler = handler;
            listener.Start();
            // As a background thread it does not keep the process alive if a test never disposes
            // the server.
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public string Url
        {
            get { return "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/"; }
        }

        private void Serve()
        {
            while (true)
            {
                TcpClient client;
                // Once Dispose stops the listener, AcceptTcpClient throws and the serving loop
                // ends.
                try { client = listener.AcceptTcpClient(); }
                catch { return; }
                using (client)
                using (var stream = client.GetStream())
                {
                    // A client that closes mid-request shows up as an IOException from ReadLine,
                    // which drops only that connection.
                    try { Answer(stream); }
                    catch (IOException) { }
                }
            }
        }

        private void Answer(Stream stream)
        {
            var request = new Request();
            string line = ReadLine(stream);
            // The request line is "METHOD TARGET VERSION". The target is kept as sent, so a client
            // using this as a proxy leaves an absolute URL or a host:port there.
            var parts = line.Split(' ');
            request.Method = parts[0];
            request.Target = parts[1];
            // Header lines are read until the blank line that ends the head.
            while ((line = ReadLine(stream)) != "")
            {
                int colon = line.IndexOf(':');
                request.Headers[line.Substring(0, colon)] = line.Substring(colon + 1).Trim();
            }
            string length;
            var body = new byte[request.Headers.TryGetValue("Content-Length", out length) ? int.Parse(length) : 0];
            // Read may return fewer bytes than asked, so it loops until the declared length is in.
            for (int read = 0; read < body.Length;)
            {
                read += stream.Read(body, read, body.Length - read);
            }
            request.Body = Encoding.UTF8.GetString(body);
            // The request is stored before the answer is written.
            lock (Requests)
            {
                Requests.Add(request);
            }

            // A CONNECT gets 200 and then a TLS handshake on the same connection. The recursive
            // call reads and answers the request inside the tunnel, and records it as well.
            if (request.Method == "CONNECT")
            {
                var established = Encoding.ASCII.GetBytes("HTTP/1.1 200 Connection established\r\n\r\n");
                stream.Write(established, 0, established.Length);
                using (var tls = new SslStream(stream))
                {
                    tls.AuthenticateAsServer(Certificate);
                    Answer(tls);
                }
                return;
            }

            var response = handler(request);
            // The reason phrase is always "X"; clients go by the status code. Connection: close
            // matches the one request per connection.
            var head = new StringBuilder("HTTP/1.1 " + response.Status + " X\r\nConnection: close\r\n");
            // A chunked body is sent as the handler wrote it, cut short or not.
            if (!response.Headers.ContainsKey("Transfer-Encoding")) head.Append("Content-Length: " + response.Body.Length + "\r\n");
            // Headers from the handler follow the fixed ones, in the dictionary's order.
            foreach (var header in response.Headers)
            {
                head.Append(header.Key + ": " + header.Value + "\r\n");
            }
            // The head is ASCII and ends with a blank line; the raw body bytes follow it
            // unchanged.
            var bytes = Encoding.ASCII.GetBytes(head + "\r\n");
            stream.Write(bytes, 0, bytes.Length);
            stream.Write(response.Body, 0, response.Body.Length);
        }

        /// <summary>
        /// Reads one byte at a time, so nothing past the line end is consumed and the body stays in
        /// the stream for the Content-Length read. '\r' is dropped, and each byte becomes one char.
        /// </summary>
        private static string ReadLine(Stream stream)
        {
            var line = new StringBuilder();
            int b;
            while ((b = stream.ReadByte()) != '\n')
            {
                // End of stream before '\n' throws an IOException, which Serve swallows.
                if (b < 0) throw new IOException("closed");
                if (b != '\r') line.Append((char)b);
            }
            return line.ToString();
        }

        private static X509Certificate2 certificate;

        /// <summary>
        /// A self-signed certificate for files.example, made with openssl on first use (in the form
        /// Mono reads); the tests that go through the tunnel trust it alone.
        /// </summary>
        public static X509Certificate2 Certificate
        {
            get
            {
                // Made only on the first call and reused for the rest of the process; a new temp
                // folder keeps each run's key files apart.
                if (certificate == null)
                {
                    var dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
                    Directory.CreateDirectory(dir);
                    // Creates an unencrypted 2048-bit RSA key and a self-signed certificate for
                    // CN=files.example that is valid for one day.
                    OpenSsl(dir, "req -x509 -newkey rsa:2048 -nodes -days 1 -subj /CN=files.example -keyout key.pem -out cert.pem");
                    // Packs certificate and key into cert.pfx with an empty password and SHA1-3DES
                    // protection, which the next line loads.
                    OpenSsl(dir, "pkcs12 -export -in cert.pem -inkey key.pem -out cert.pfx -passout pass: -certpbe PBE-SHA1-3DES -keypbe PBE-SHA1-3DES -macalg sha1");
                    certificate = new X509Certificate2(Path.Combine(dir, "cert.pfx"), "");
                }
                return certificate;
            }
        }

        private static void OpenSsl(string dir, string arguments)
        {
            // Standard error is redirected and read to its end before waiting, so a full pipe
            // cannot stall openssl.
            var process = Process.Start(new ProcessStartInfo("openssl", arguments) { WorkingDirectory = dir, UseShellExecute = false, RedirectStandardError = true });
            // The exit code is not looked at; a failed run shows up only when cert.pfx cannot be
            // loaded.
            process.StandardError.ReadToEnd();
            process.WaitForExit();
        }

        public void Dispose()
        {
            // Stopping the listener also ends the Serve loop, through the exception from
            // AcceptTcpClient.
            listener.Stop();
        }
    }
}
