/*
 * Runs NewC's HTTP helpers against a LocalServer on the loopback address and checks both what they
 * send and what they return. What they send is the method, target, cookies, user agent and range.
 * The cases cover text GET and POST, and failure reporting. They also cover downloads that retry
 * after an error status or resume a part file, and lengths cached per path. The rest cover reading
 * a redirect's Location, and fetching, cutting and re-encoding an image.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace Common.Tests
{
    /// <summary>Jobs 1, 2 and 3: HTTP text, file downloads and images.</summary>
    public class HttpTests
    {
        [Fact]
        public void GetAndPostSendCookiesAndReturnTheBody()
        {
            using (var server = new LocalServer(r => new LocalServer.Response(r.Method + ":" + r.Body)))
            {
                // The handler echoes method and body, so a GET with no body gives "GET:"; the last
                // argument must arrive as the User-Agent header.
                Assert.Equal("GET:", NewC.GET_HTTP(server.Url + "page", "a=1; b=2", false, "TestAgent"));
                Assert.Equal("POST:payload", NewC.POST_HTTP(server.Url + "form", "payload", "c=3", false));

                var get = server.Requests[0];
                Assert.Equal("/page", get.Target);
                // Both pairs of the cookie string must reach the Cookie header, whatever form the
                // helper sends them in.
                Assert.Contains("a=1", get.Headers["Cookie"]);
                Assert.Contains("b=2", get.Headers["Cookie"]);
                Assert.Equal("TestAgent", get.Headers["User-Agent"]);
                Assert.Contains("c=3", server.Requests[1].Headers["Cookie"]);
            }
        }

        [Fact]
        public void FailuresGiveTheErrorTextOnlyWhenAsked()
        {
            // With true the failure's text, including the exception type name, is returned; with
            // false only an empty string.
            Assert.Contains("UriFormatException", NewC.GET_HTTP("not a url", "", true));
            Assert.Equal("", NewC.GET_HTTP("not a url", "", false));
            Assert.Contains("Exception", NewC.POST_HTTP("not a url", "data", "", true));
            Assert.Equal("", NewC.POST_HTTP("not a url", "data", "", false));
        }

        [Fact]
        public void DownFileRetriesAndLeavesNoPartFile()
        {
            int calls = 0;
            // The first request gets status 500 and every later one the body, so a download
            // allowed one retry makes exactly two calls.
            using (var server = new LocalServer(r => ++calls == 1 ? new LocalServer.Response("", 500) : new LocalServer.Response("file body")))
            {
                var path = Path.Combine(Application.StartupPath, "Download", Guid.NewGuid().ToString("N"), "a.bin");
                NewC.DownFile(server.Url + "a.bin", path, 1);

                Assert.Equal(2, calls);
                Assert.Equal("file body", File.ReadAllText(path));
                // The data is first written to the path plus ".part", and that file must be gone
                // once the download completes.
                Assert.False(File.Exists(path + ".part"));
            }
        }

        [Fact]
        public void DownFileResumesItsPartFile()
        {
            // The first answer breaks off after "file "; the retry asks for the rest by range.
            int calls = 0;
            using (var server = new LocalServer(r =>
            {
                if (++calls == 1)
                {
                    // The chunk header announces 9 bytes, but only the 5 of "file " follow before
                    // the connection closes. So 5 bytes reach the part file, and the retry's range
                    // starts at 5.
                    var cut = new LocalServer.Response("9\r\nfile ");
                    cut.Headers["Transfer-Encoding"] = "chunked";
                    return cut;
                }
                // Status 206 marks a partial answer, whose "body" is appended after the 5 bytes
                // already held.
                return new LocalServer.Response("body", 206);
            }))
            {
                var path = Path.Combine(Application.StartupPath, "Download", Guid.NewGuid().ToString("N"), "a.bin");
                NewC.DownFile(server.Url + "a.bin", path, 1);

                Assert.Equal("bytes=5-", server.Requests[1].Headers["Range"]);
                Assert.Equal("file body", File.ReadAllText(path));
            }

            // A server that sends the whole file in spite of the range replaces the part file.
            using (var server = new LocalServer(r => new LocalServer.Response("file body")))
            {
                var path = Path.Combine(Application.StartupPath, "Download", Guid.NewGuid().ToString("N"), "a.bin");
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                // A part file left from before makes even the first request ask for a range, here
                // from byte 5.
                File.WriteAllText(path + ".part", "file ");
                NewC.DownFile(server.Url + "a.bin", path);

                Assert.Equal("bytes=5-", server.Requests[0].Headers["Range"]);
                // The server ignored the range and answered 200 with the whole file, so the result
                // must not be "file " followed by "file body".
                Assert.Equal("file body", File.ReadAllText(path));
            }
        }

        [Fact]
        public void GetFileLengthAsksOncePerPath()
        {
            using (var server = new LocalServer(r => new LocalServer.Response("12345")))
            {
                // A fresh GUID path keeps any length cached earlier in this process from answering
                // the call.
                var url = server.Url + Guid.NewGuid().ToString("N");
                Assert.Equal(5, NewC.GetFileLength(url));
                // The server answers every path with 5 bytes. This URL differs only in its query,
                // and the single recorded request shows the cache is keyed by path.
                Assert.Equal(5, NewC.GetFileLength(url + "?other=query"));
                Assert.Single(server.Requests);
                // A string that is not a URL gives 0 rather than an exception.
                Assert.Equal(0, NewC.GetFileLength("not a url"));
            }
        }

        [Fact]
        public void Get302UrlGivesTheLocationOrNothing()
        {
            using (var server = new LocalServer(r =>
            {
                var response = new LocalServer.Response("", r.Target == "/moved" ? 302 : 200);
                if (r.Target == "/moved") response.Headers["Location"] = "http://example.invalid/target";
                return response;
            }))
            {
                // The Location header is returned as it stands; a plain 200 answer gives an empty
                // string.
                Assert.Equal("http://example.invalid/target", NewC.Get302Url(server.Url + "moved"));
                Assert.Equal("", NewC.Get302Url(server.Url + "plain"));
            }
        }

        [Fact]
        public void GetBytesImageReadsAndCutsTheImage()
        {
            var png = new MemoryStream();
            using (var bitmap = new Bitmap(16, 16))
            {
                using (var g = Graphics.FromImage(bitmap)) g.Clear(Color.Red);
                bitmap.Save(png, ImageFormat.Png);
            }
            // Only /img serves the PNG; any other target answers with text that does not decode as
            // an image.
            using (var server = new LocalServer(r => r.Target == "/img" ? new LocalServer.Response { Body = png.ToArray() } : new LocalServer.Response("not an image")))
            {
                var plain = NewC.GetBytesImage(server.Url + "img");
                Assert.Equal(16, plain.Width);
                // The plain fetch returns the image as decoded: 16 pixels wide and fully opaque at
                // the corner.
                Assert.Equal(255, plain.GetPixel(0, 0).A);

                // With true the image is cut so the corner at (0,0) is fully transparent, while
                // the centre at (8,8) keeps its red.
                var cut = NewC.GetBytesImage(server.Url + "img", true);
                Assert.Equal(0, cut.GetPixel(0, 0).A);
                Assert.Equal(Color.Red.ToArgb(), cut.GetPixel(8, 8).ToArgb());

                // A body that is not an image gives null rather than an exception.
                Assert.Null(NewC.GetBytesImage(server.Url + "text"));

                var jpeg = Convert.FromBase64String(NewC.GetBase64FromImage(plain));
                // FF D8 is the JPEG start-of-image marker, so the Base64 text holds a JPEG even
                // though the source was a PNG.
                Assert.Equal(new byte[] { 0xFF, 0xD8 }, new[] { jpeg[0], jpeg[1] });
            }
        }
    }
}
