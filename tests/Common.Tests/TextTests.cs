using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using Mode;
using Xunit;

namespace Common.Tests
{
    /// <summary>Jobs 4 to 8, 16 and 27: text, time, size and name helpers.</summary>
    public class TextTests
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so every test runs with the invariant
        /// culture, which gives the "." in "1.5 KB".
        /// </summary>
        public TextTests()
        {
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
        }

        [Fact]
        public void GetStringCutsBetweenTheFirstMarkers()
        {
            const string text = "x<b>one</b> y <b>two</b>";
            // True keeps the markers and false strips them, and only the first pair counts. With
            // -1 the kept "<b>on" loses its last character. A missing head marker gives "".
            Assert.Equal("<b>one</b>", NewC.GetString(text, "<b>", "</b>", true));
            Assert.Equal("one", NewC.GetString(text, "<b>", "</b>", false));
            Assert.Equal("<b>o", NewC.GetString(text, "<b>", "n", true, -1));
            Assert.Equal("", NewC.GetString(text, "<i>", "</b>", true));
        }

        [Fact]
        public void GetLastStringCutsFromTheLastMarker()
        {
            const string text = "x<b>one</b> y <b>two</b>";
            // The cut starts at the last head marker. In "[two]]" the one-character head and the
            // two-character tail are both removed, leaving "two".
            Assert.Equal("<b>two</b>", NewC.GetLastString(text, "<b>", "</b>", true, 0));
            Assert.Equal("two", NewC.GetLastString(text, "<b>", "</b>", false, 0));
            // A head marker shorter than the tail one is removed after it.
            Assert.Equal("two", NewC.GetLastString("[two]]", "[", "]]", false, 0));
            Assert.Equal("", NewC.GetLastString(text, "<i>", "</b>", true, 0));
        }

        [Fact]
        public void UnixTimeRoundTripsAndSecondsFormat()
        {
            // GetTime reads seconds since 1970 UTC as local time: 86400 is 2 January 1970 UTC,
            // shifted to the local zone. ConvertDateTimeInt turns it back.
            Assert.Equal(1600000000, NewC.ConvertDateTimeInt(NewC.GetTime("1600000000")));
            Assert.Equal(TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 2)), NewC.GetTime("86400"));
            // Leading zero units are dropped: 3725 is 1 h 2 min 5 s, 125 is 2 min 5 s.
            Assert.Equal("01:02:05", NewC.FormatSecondToHHmmss(3725));
            Assert.Equal("02:05", NewC.FormatSecondToHHmmss(125));
            Assert.Equal("05", NewC.FormatSecondToHHmmss(5));
        }

        [Fact]
        public void SizesAreHumanReadable()
        {
            // FormatSize puts a space before the unit, shows one decimal at most and stops at GB,
            // so 1024^4 bytes gives "1024 GB". FormatFileSize always shows two decimals with no
            // space, and a negative size throws.
            Assert.Equal("512 B", NewC.FormatSize(512));
            Assert.Equal("1.5 KB", NewC.FormatSize(1536));
            Assert.Equal("1024 GB", NewC.FormatSize(1024.0 * 1024 * 1024 * 1024));
            Assert.Equal("512.00B", NewC.FormatFileSize(512));
            Assert.Equal("1.50KB", NewC.FormatFileSize(1536));
            Assert.Equal("2.00MB", NewC.FormatFileSize(2 * 1048576));
            Assert.Equal("3.00GB", NewC.FormatFileSize(3L * 1073741824));
            Assert.Throws<ArgumentOutOfRangeException>(() => NewC.FormatFileSize(-1));
        }

        [Fact]
        public void FileNamesAndPaths()
        {
            // Characters not allowed in Windows file names are removed and "&amp;" becomes "&".
            Assert.Equal("abcd&e", NewC.FormatFileName("a/b\\:c*?\"<>|d&amp;e"));

            // For these cases: part 1 gives title, "P", part name. A title equal to the part name
            // gives the number, "P", name. A title that begins "2P" is kept as it is. An empty
            // title gives the part name.
            Assert.Equal("TitlePPart", NewC.GetFileName(1, "Title", "Part"));
            Assert.Equal("2PIntro", NewC.GetFileName(2, "Intro", "Intro"));
            Assert.Equal("2P Intro", NewC.GetFileName(2, "2P Intro", "Intro"));
            Assert.Equal("Part", NewC.GetFileName(1, "", "Part"));

            // The BiliPInfo overload takes Name, PName and P and gives the same results.
            Assert.Equal("TitlePPart", NewC.GetFileName(new BiliPInfo { Name = "Title", PName = "Part", P = 1 }));
            Assert.Equal("3PIntro", NewC.GetFileName(new BiliPInfo { Name = "Intro", PName = "Intro", P = 3 }));

            // The fourth argument goes in the second pair of parentheses. When no folder is
            // passed, DownloadDir is used and the 60-character title is cut to 50, behind "1P".
            Assert.Equal(@"/d\(TitlePPart)(100).mp4", NewC.GetFilePath(1, "Title", "Part", 100, "mp4", "/d"));
            Assert.Equal(PublicConfig.DownloadDir + @"\(1P" + new string('x', 50) + ")(7).flv", NewC.GetFilePath(1, new string('x', 60), "1.bat", 7, "flv"));

            var pinfo = new BiliPInfo { Av = 100, P = 2, Cid = 300, Type = "FLV" };
            // The temp path is TempDir\av\p.cid with the lower-cased type as extension.
            Assert.Equal(PublicConfig.TempDir + @"\100\2.300.flv", NewC.GetTempFilePath(pinfo));
        }

        [Fact]
        public void ToGB2312TurnsEscapesIntoCharacters()
        {
            Assert.Equal("他们", NewC.ToGB2312(@"\u4ed6\u4EEC"));
            Assert.Equal("a他b", NewC.ToGB2312(@"a\u4ED6b"));
            Assert.Equal("他们 plain", NewC.ToGB2312("他们 plain"));
            Assert.Equal("x123;", NewC.ToGB2312("x&#123;"));
        }

        [Fact]
        public void SmallHelpers()
        {
            // The upper bound is exclusive: (5, 6) can only give 5, and (-3, 3) gives -3 to 2.
            Assert.Equal(5, NewC.Get_Rand_Int(5, 6));
            for (int i = 0; i < 50; i++)
            {
                Assert.InRange(NewC.Get_Rand_Int(-3, 3), -3, 2);
            }
            var dic = new Dictionary<string, object> { { "k", 1 } };
            // A missing key gives an empty string, not null.
            Assert.Equal(1, NewC.GetDicValue(dic, "k"));
            Assert.Equal("", NewC.GetDicValue(dic, "missing"));
            Assert.True(NewC.IsWinXPSystem());
        }

        [Fact]
        public void CalendarExceptionSurvivesSerialization()
        {
            // The round trip needs the exception's serialization support. The message and the
            // inner exception's type and message come back intact.
            var formatter = new BinaryFormatter();
            var stream = new MemoryStream();
            formatter.Serialize(stream, new ChineseCalendarException("bad date", new FormatException("inner")));
            stream.Position = 0;

            var copy = (ChineseCalendarException)formatter.Deserialize(stream);
            Assert.Equal("bad date", copy.Message);
            Assert.IsType<FormatException>(copy.InnerException);
            Assert.Equal("inner", copy.InnerException.Message);
        }
    }
}
