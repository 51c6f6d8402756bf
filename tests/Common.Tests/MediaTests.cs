/*
 * Exercises the ffmpeg wrappers FlvToMp4, FormatMp4, GenMp3File and MergeVideo, the FfmpegIsReady
 * check and the danmaku download. The media are one-second clips that the real ffmpeg generates in
 * a folder of their own. Each job is started and polled until its exit or completion flag is set,
 * for at most 60 seconds. WithConverter forces failures and fixed progress output, and always
 * restores the converter afterwards. Results are checked through ffprobe, the files left behind
 * and the jobs' progress and error fields.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using Common.ffmpeg;
using Xunit;

namespace Common.Tests
{
    /// <summary>
    /// Jobs 15, 18 and 23 to 26: the ffmpeg wrappers and the danmaku download, on small media made
    /// with ffmpeg's lavfi sources. The wrappers start the stand-in OrderExe/ffmpeg.exe.
    /// GenMp3File's error text comes from Language, whose first call reads the language choice:
    /// the fixture writes that choice before it.
    /// </summary>
    public class MediaTests : IClassFixture<LanguageFixture>
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so every test gets its own GUID-named folder
        /// under the startup path.
        /// </summary>
        private readonly string dir = Path.Combine(Application.StartupPath, "Media", Guid.NewGuid().ToString("N"));

        public MediaTests()
        {
            Directory.CreateDirectory(dir);
        }

        private string Make(string name, string source)
        {
            var path = Path.Combine(dir, name);
            // -y lets ffmpeg overwrite and -v error limits its output to errors; the output path
            // is quoted, so names with spaces pass as one argument.
            Run("ffmpeg", "-v error -y " + source + " \"" + path + "\"");
            return path;
        }

        private string Video(string name)
        {
            // A one-second 64x48 test pattern at 10 frames a second; yuv420p fixes the pixel
            // format of the output.
            return Make(name, "-f lavfi -i testsrc=duration=1:size=64x48:rate=10 -pix_fmt yuv420p");
        }

        private string Audio(string name)
        {
            // A one-second sine tone; the extension of name decides the container ffmpeg writes.
            return Make(name, "-f lavfi -i sine=duration=1");
        }

        private static string Run(string program, string arguments)
        {
            // Only standard output is redirected, and it is read to its end before waiting, so the
            // ffprobe result can be returned trimmed.
            var process = Process.Start(new ProcessStartInfo(program, arguments) { UseShellExecute = false, RedirectStandardOutput = true });
            var output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            return output.Trim();
        }

        /// <summary>
        /// Runs the action with OrderExe/ffmpeg.exe swapped for a bash script, or for nothing.
        /// </summary>
        private static void WithConverter(string script, Action action)
        {
            // The converter is moved aside rather than deleted. The finally block removes whatever
            // took its place and moves it back, so later tests find it even if the action throws.
            var moved = PublicConfig.FFMPEGFilePath + ".away";
            File.Move(PublicConfig.FFMPEGFilePath, moved);
            try
            {
                if (script != null)
                {
                    // The script goes under the converter's own file name; with null nothing is
                    // written, so any attempt to start the converter fails.
                    File.WriteAllText(PublicConfig.FFMPEGFilePath, "#!/bin/bash\n" + script + "\n");
                    // Backslashes become slashes so chmod, run on the Unix side, gets a path it
                    // can use.
                    Run("chmod", "+x \"" + PublicConfig.FFMPEGFilePath.Replace('\\', '/') + "\"");
                }
                action();
            }
            finally
            {
                // File.Delete does nothing for a missing file, so this also holds when no script
                // was written.
                File.Delete(PublicConfig.FFMPEGFilePath);
                File.Move(moved, PublicConfig.FFMPEGFilePath);
            }
        }

        private static double Duration(string path)
        {
            // ffprobe prints only the duration in seconds. The invariant culture makes the decimal
            // point read the same under any locale.
            return double.Parse(Run("ffprobe", "-v error -show_entries format=duration -of csv=p=0 \"" + path + "\""), CultureInfo.InvariantCulture);
        }

        private static void WaitFor(Func<bool> done)
        {
            // Polls every 50 ms for up to 60 seconds; the final check turns a timeout into a
            // failed assertion instead of a hang.
            var until = DateTime.Now.AddSeconds(60);
            while (!done() && DateTime.Now < until) Thread.Sleep(50);
            Assert.True(done(), "timed out");
        }

        [Fact]
        public void FlvToMp4LeavesAnMp4AndRemovesTheFlv()
        {
            var flv = Video("clip.flv");
            var job = new FlvToMp4(flv);
            job.Start();
            WaitFor(() => job.isExit);

            // On success the flv is removed, and an mp4 with the same base name, about one second
            // long, is left beside it.
            Assert.False(File.Exists(flv));
            Assert.InRange(Duration(Path.Combine(dir, "clip.mp4")), 0.9, 1.1);
        }

        [Fact]
        public void FlvToMp4KeepsTheFlvWhenFfmpegFails()
        {
            var flv = Path.Combine(dir, "broken.flv");
            // Text that is no video makes ffmpeg fail, so the job must end with isErrorExit set
            // and the input still present.
            File.WriteAllText(flv, "not a video");
            var job = new FlvToMp4(flv);
            job.Start();
            WaitFor(() => job.isExit);
            Assert.True(job.isErrorExit);
            Assert.True(File.Exists(flv));

            // No converter at all: the job still ends, as failed.
            WithConverter(null, () =>
            {
                // With no converter file to start, the job must still reach isExit rather than
                // wait forever.
                job = new FlvToMp4(flv);
                job.Start();
                WaitFor(() => job.isExit);
            });
            Assert.True(job.isErrorExit);
            Assert.True(File.Exists(flv));
        }

        [Fact]
        public void FormatMp4PutsTheOriginalBackWhenFfmpegFails()
        {
            // Its ffmpeg arguments are hidden texts, which ffmpeg refuses.
            var mp4 = Video("clip.mp4");
            // The original bytes are kept to prove afterwards that the file is restored exactly.
            var bytes = File.ReadAllBytes(mp4);
            var job = new FormatMp4(mp4);
            job.Start();
            WaitFor(() => job.isExit);

            Assert.Equal(bytes, File.ReadAllBytes(mp4));
            // A single file in the folder shows that no temporary or output file stayed behind.
            Assert.Single(Directory.GetFiles(dir));

            // A converter that fails after writing part of its output.
            WithConverter("echo partial > '" + mp4 + "'; exit 1", () =>
            {
                // The script writes "partial" to the mp4's own path and exits with 1. The job must
                // still report isError, put the original bytes back and leave nothing else.
                job = new FormatMp4(mp4);
                job.Start();
                WaitFor(() => job.isExit);
            });
            Assert.True(job.isError);
            Assert.Equal(bytes, File.ReadAllBytes(mp4));
            Assert.Single(Directory.GetFiles(dir));
        }

        /// <summary>
        /// The wrappers read ffmpeg's duration, time and size lines. This converter prints them and
        /// writes nothing; asked only for an output's length ("-i" and a path), it first prints more
        /// than a pipe holds, then a length of 2 of the 10 seconds.
        /// </summary>
        [Fact]
        public void ProgressAndOutputLengthAreReadFromFfmpeg()
        {
            // Exactly two arguments match the "-i path" call that reads an output's length. That
            // call floods standard error with 100000 spaces before its 2-second Duration line, so
            // a reader that waits for exit before draining standard error would stall. Every other
            // call prints a 10-second duration and a progress line at 5 seconds and 2 kB, then
            // sleeps half a second.
            const string converter = "if [ $# -eq 2 ]; then head -c 100000 /dev/zero | tr '\\0' ' ' >&2; echo '  Duration: 00:00:02.00, start: 0.000000' >&2; exit 1; fi\n"
                + "echo '  Duration: 00:00:10.00, start: 0.000000, bitrate: 1 kb/s' >&2\n"
                + "echo 'frame=    1 fps=0.0 q=0.0 size=       2kB time=00:00:05.00 bitrate=   1.0kbits/s speed=1x' >&2\n"
                + "sleep 0.5\n";
            var input = Path.Combine(dir, "in.flv");
            // An empty input is enough, as the script never reads it.
            File.WriteAllText(input, "");
            WithConverter(converter, () =>
            {
                var flv = new FlvToMp4(input);
                flv.Start();
                WaitFor(() => flv.isExit);
                // Its progress format is a hidden text, which the stand-in gives as its id.
                Assert.Equal("91926", flv.progressStr);

                var mp3 = new GenMp3File(input, Path.Combine(dir, "short.mp3"));
                mp3.Start();
                WaitFor(() => mp3.isComplete);
                // From time=00:00:05.00 against Duration 00:00:10.00 the progress is 5 of 10
                // seconds, 5 * 100 / 10 = 50%.
                Assert.Equal("5/10 50%", mp3.progressStr);
                // The output length read back is 2 seconds against an input of 10, which the job
                // must treat as an error.
                Assert.True(mp3.isError, "2 of 10 seconds counts as cut short");

                // The third argument, 10240, must appear as the total in the progress text, next
                // to the 2KB taken from ffmpeg's size= field.
                var merge = new MergeVideo(input, Path.Combine(dir, "merged.mp4"), 10240);
                merge.Start();
                WaitFor(() => merge.isComplete);
                Assert.StartsWith("[合并文件]当前合并大小:2KB 总计:10240KB", merge.progressStr);
            });
        }

        [Fact]
        public void GenMp3FileWritesAnMp3()
        {
            var mp3 = Path.Combine(dir, "out", "sound.mp3");
            // The "out" subfolder is not created beforehand, so the job itself must create it
            // before ffmpeg writes there.
            var job = new GenMp3File(Audio("sound.wav"), mp3);
            job.Start();
            WaitFor(() => job.isComplete);

            // errStr is the assertion message, so a failure shows the job's error text.
            Assert.False(job.isError, job.errStr);
            Assert.Contains("mp3", Run("ffprobe", "-v error -show_entries format=format_name -of csv=p=0 \"" + mp3 + "\""));
        }

        [Fact]
        public void MergeVideoJoinsAVideoAndAnAudioTrack()
        {
            var video = Video("video.mp4");
            var audio = Make("audio.m4a", "-f lavfi -i sine=duration=1 -c:a aac");
            var saved = Path.Combine(dir, "merged.mp4");
            // With true the job removes its input tracks after merging, as the checks on video and
            // audio below require.
            var job = new MergeVideo(new List<string> { video, audio }, saved, true);
            job.Start();
            WaitFor(() => job.isComplete);

            Assert.True(job.isExit, job.errStr);
            // One audio and one video stream, compared in sorted order because ffprobe lists
            // streams in file order.
            Assert.Equal("audio\nvideo", string.Join("\n", SortedStreams(saved)));
            Assert.False(File.Exists(video));
            Assert.False(File.Exists(audio));

            // A converter that fails after writing part of its output keeps the tracks.
            video = Video("video.mp4");
            audio = Make("audio.m4a", "-f lavfi -i sine=duration=1 -c:a aac");
            // The script takes its last argument as the output path and turns backslashes into
            // slashes. It writes "partial" there and exits with 1, so the job must delete that
            // output and keep both tracks.
            WithConverter("out=\"${@: -1}\"; echo partial > \"${out//\\\\//}\"; exit 1", () =>
            {
                job = new MergeVideo(new List<string> { video, audio }, Path.Combine(dir, "failed.mp4"), true);
                job.Start();
                WaitFor(() => job.isComplete);
            });
            Assert.True(job.isError);
            Assert.False(File.Exists(Path.Combine(dir, "failed.mp4")));
            Assert.True(File.Exists(video) && File.Exists(audio));
        }

        private static string[] SortedStreams(string path)
        {
            // ffprobe prints one codec type per line; sorting makes the result independent of
            // stream order.
            var types = Run("ffprobe", "-v error -show_entries stream=codec_type -of csv=p=0 \"" + path + "\"").Split('\n');
            Array.Sort(types);
            return types;
        }

        [Fact]
        public void MergeVideoConcatenatesPartsInAFolderWithASpace()
        {
            // A folder name with a space checks that part paths reach ffmpeg intact.
            var spaced = Path.Combine(dir, "two parts");
            Directory.CreateDirectory(spaced);
            var parts = new List<string> { Video("two parts/1.mp4"), Video("two parts/2.mp4") };
            var saved = Path.Combine(dir, "joined.mp4");
            var job = new MergeVideo(parts, saved);
            job.Start();
            WaitFor(() => job.isComplete);

            Assert.True(job.isExit, job.errStr);
            // Two one-second parts joined give about two seconds.
            Assert.InRange(Duration(saved), 1.9, 2.1);
            // The folder is empty afterwards, so the parts are removed once joined.
            Assert.Empty(Directory.GetFiles(spaced));
        }

        [Fact]
        public void MergeVideoConcatenatesFromAListFile()
        {
            var first = Video("1.mp4");
            var second = Video("2.mp4");
            var list = Path.Combine(dir, "list.txt");
            // The list follows ffmpeg's concat format, one "file 'path'" line per part.
            File.WriteAllText(list, "file '" + first + "'\nfile '" + second + "'\n");
            var saved = Path.Combine(dir, "joined.mp4");
            // The combined size in bytes of both parts is passed as the third argument.
            var job = new MergeVideo(list, saved, new FileInfo(first).Length + new FileInfo(second).Length);
            job.Start();
            WaitFor(() => job.isComplete);

            Assert.True(job.isExit, job.errStr);
            Assert.InRange(Duration(saved), 1.9, 2.1);
        }

        [Fact]
        public void FfmpegIsReadyComparesWithThePublishedMd5()
        {
            // The expected value is the converter's own hash, so serving it must make
            // FfmpegIsReady true.
            var md5 = NewC.GetMD5HashFromFile(PublicConfig.FFMPEGFilePath);
            using (var server = new LocalServer(r => new LocalServer.Response(md5)))
            {
                var proxy = WebRequest.DefaultWebProxy;
                // Every WebRequest now goes through the local server as a proxy. The HTTPS fetch
                // of the published MD5 arrives as a CONNECT and then as a request inside the TLS
                // tunnel.
                WebRequest.DefaultWebProxy = new WebProxy(server.Url);
                // The published MD5 comes over TLS, through a tunnel to files.example.
                ServicePointManager.ServerCertificateValidationCallback = (s, c, ch, e) => c.GetCertHashString() == LocalServer.Certificate.GetCertHashString();
                try
                {
                    // Empty, the published MD5 is asked for at its URL.
                    PublicConfig.FFMPEGFileMD5 = string.Empty;
                    // With the stored MD5 empty, FfmpegIsReady fetches the published value and
                    // compares it with the file's hash.
                    Assert.True(NewC.FfmpegIsReady());
                    // Requests[0] sets up the tunnel to port 443; Requests[1] came through it, and
                    // its path ends in a ts= query.
                    Assert.Equal("CONNECT files.example:443", server.Requests[0].Method + " " + server.Requests[0].Target);
                    Assert.StartsWith("/dl/client/1.245.0.0/ff/ffmpeg.md5?ts=", server.Requests[1].Target);
                }
                finally
                {
                    // Restoring the proxy and dropping the callback keeps later tests from going
                    // through this server and this certificate check.
                    WebRequest.DefaultWebProxy = proxy;
                    ServicePointManager.ServerCertificateValidationCallback = null;
                }
            }

            PublicConfig.FFMPEGFileMD5 = "00000000000000000000000000000000";
            // A stored value that differs from the file's hash gives false.
            Assert.False(NewC.FfmpegIsReady());

            PublicConfig.FFMPEGFileMD5 = md5;
            // With the converter gone the check is false, and once it is moved back the same
            // stored MD5 gives true again.
            WithConverter(null, () => Assert.False(NewC.FfmpegIsReady()));
            Assert.True(NewC.FfmpegIsReady());
        }

        [Fact]
        public void DanmakuIsDownloadedAndConvertedToAss()
        {
            // Two comments, at 1.5 and 62 seconds; the first contains an escaped ampersand.
            const string xml = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><i><d p=\"1.5,1,25,16777215\">first &amp; one</d><d p=\"62,1,25,16777215\">second</d></i>";
            using (var server = new LocalServer(r => new LocalServer.Response(xml)))
            {
                var proxy = WebRequest.DefaultWebProxy;
                WebRequest.DefaultWebProxy = new WebProxy(server.Url);
                var path = Path.Combine(dir, "123.xml");
                try
                {
                    // The XML is saved under the given path, and a .ass file with the same base
                    // name is written beside it.
                    Assert.True(Helper.DownloadXmlFile(path, 123));
                }
                finally
                {
                    WebRequest.DefaultWebProxy = proxy;
                }

                // Through a proxy the request target is the absolute URL, with the id 123 as the
                // file name.
                Assert.Equal("http://comment.bilibili.com/123.xml", server.Requests[0].Target);
                Assert.Equal(xml, File.ReadAllText(path));
                var dialogue = Array.FindAll(File.ReadAllLines(Path.Combine(dir, "123.ass")), l => l.StartsWith("Dialogue:"));
                // Each comment lasts 5 seconds: 1.5 s gives 0:00:01.50 to 0:00:06.50 and 62 s
                // gives 0:01:02.00 to 0:01:07.00, with &amp; decoded to &.
                Assert.Equal(new[] { "Dialogue: 0,0:00:01.50,0:00:06.50,Default,,0,0,0,,first & one", "Dialogue: 0,0:01:02.00,0:01:07.00,Default,,0,0,0,,second" }, dialogue);
            }
        }
    }
}
