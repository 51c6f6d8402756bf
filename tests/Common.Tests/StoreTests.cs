/*
 * These tests check the stores the program keeps on disk and in static fields. History holds a
 * dictionary and an ordered key list in PublicVar, and rewrites both JSON files on each change.
 * DownListInfo writes its list only once Start is set. PublicConfig gives paths, a cookie kept
 * across runs, a log text that is read once and a random value. Language picks its message table
 * from the saved or current language choice. All of this state is static and shared, so most tests
 * first clear memory and delete the config folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Mode;
using Xunit;

namespace Common.Tests
{
    /// <summary>
    /// Jobs 19, 20 and 22: history, the download list and the settings kept in Config. History
    /// builds its key from a hidden format text, which the stand-in gives as "252".
    /// </summary>
    public class StoreTests
    {
        /// <summary>
        /// Deletes the config folder and everything in it, so a test starts with no saved files.
        /// The check is there because Directory.Delete throws on a missing folder.
        /// </summary>
        private static void RemoveConfigDir()
        {
            if (Directory.Exists(PublicConfig.ConfigDir)) Directory.Delete(PublicConfig.ConfigDir, true);
        }

        [Fact]
        public void HistoryIsAddedDeletedAndSaved()
        {
            // Clear memory first. DeleteAllHistory also writes an empty history file, and the
            // folder removal on the next line discards it.
            History.DeleteAllHistory();
            RemoveConfigDir();

            // Both calls give the same key, so the second value replaces the first and the key
            // appears once in the list. Each add rewrites both JSON files.
            History.AddHistory(1, "flv", "first");
            History.AddHistory(2, "mp4", "second");
            Assert.Equal("second", PublicVar.Histroy["252"]);
            Assert.Equal(new[] { "252" }, PublicVar.HistoryList);
            Assert.Equal("{\"252\":\"second\"}", File.ReadAllText(PublicConfig.HistoryPath));
            Assert.Equal("[\"252\"]", File.ReadAllText(PublicConfig.HistoryListPath));

            // Removing the only key leaves the dictionary empty and rewrites the list file as an
            // empty JSON array.
            History.DeleteHistory("252");
            Assert.Empty(PublicVar.Histroy);
            Assert.Equal("[]", File.ReadAllText(PublicConfig.HistoryListPath));
        }

        [Fact]
        public void HistoryKeepsAHundredAndDropsTheEntryEqualToTheValue()
        {
            History.DeleteAllHistory();
            // Fills list and dictionary to 100 entries directly, without AddHistory, so the next
            // add goes over the limit.
            for (int i = 0; i < 100; i++)
            {
                PublicVar.HistoryList.Add("old" + i);
                PublicVar.Histroy["old" + i] = "v";
            }

            // A new key goes to the front and the last key, old99, is dropped from both
            // collections, so the count stays at 100.
            History.AddHistory(3, "flv", "new");
            Assert.Equal(100, PublicVar.HistoryList.Count);
            Assert.Equal("252", PublicVar.HistoryList[0]);
            Assert.False(PublicVar.Histroy.ContainsKey("old99"));

            // The value "old5" equals a listed key, so that entry is removed. Key 252 is already
            // listed and is not added again, so the count falls from 100 to 99.
            History.AddHistory(3, "flv", "old5");
            Assert.DoesNotContain("old5", PublicVar.HistoryList);
            Assert.Equal(99, PublicVar.HistoryList.Count);

            // Clearing empties the list and writes an empty JSON object to the history file.
            History.DeleteAllHistory();
            Assert.Empty(PublicVar.HistoryList);
            Assert.Equal("{}", File.ReadAllText(PublicConfig.HistoryPath));
        }

        /// <summary>
        /// Cid is derived from av (av 2 gives Cid 20). Two calls with the same av give different
        /// objects with equal fields.
        /// </summary>
        private static JJDownInfo Info(int av, string name)
        {
            return new JJDownInfo { Pinfo = new BiliPInfo { Av = av, Cid = av * 10, P = 1, Name = name, PName = "p", Type = "flv" } };
        }

        [Fact]
        public void DownloadListIsKeptInConfigOnceStarted()
        {
            RemoveConfigDir();
            // While Start is false, Set keeps nothing in memory and writes no file.
            DownListInfo.Set(Info(1, "a"));
            Assert.False(File.Exists(PublicConfig.DownInfoPath));
            Assert.Empty(DownListInfo.DownListInfoList);

            DownListInfo.Start = true;
            // Once Start is true, setting an entry equal to a stored one replaces it in place, so
            // index 0 holds the newer object. A different av is appended.
            DownListInfo.Set(Info(1, "a"));
            var replacement = Info(1, "a");
            DownListInfo.Set(replacement);
            DownListInfo.Set(Info(2, "b"));
            Assert.Equal(2, DownListInfo.DownListInfoList.Count);
            Assert.Same(replacement, DownListInfo.DownListInfoList[0]);
            // The file holds the entries in insertion order.
            var saved = JsonToDictionary.JsonToObject<List<JJDownInfo>>(File.ReadAllText(PublicConfig.DownInfoPath));
            Assert.Equal(new[] { 1, 2 }, saved.Select(o => o.Pinfo.Av));

            // Av 3 was never stored. The later deletes use equal copies rather than the stored
            // objects, and the file ends as an empty array.
            DownListInfo.Del(Info(3, "c"));
            DownListInfo.Del(Info(1, "a"));
            DownListInfo.Del(Info(2, "b"));
            Assert.Equal("[]", File.ReadAllText(PublicConfig.DownInfoPath));

            // An empty list is read again from the file.
            File.WriteAllText(PublicConfig.DownInfoPath, JsonToDictionary.ObjectToJson(new[] { Info(4, "d") }));
            Assert.Equal(4, DownListInfo.DownListInfoList.Single().Pinfo.Av);
        }

        [Fact]
        public void CookieIsReadBackFromItsFileAfterARestart()
        {
            RemoveConfigDir();
            // The cookie file is written on assignment, but not as the plain text that was set.
            PublicConfig.BilibiliCookie = "SESSDATA=abc; uid=1";
            Assert.DoesNotContain("SESSDATA", File.ReadAllText(PublicConfig.BilibiliCookieFilePath));

            // A second AppDomain starts with PublicConfig unread, as a new run of the program.
            var domain = AppDomain.CreateDomain("restart", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                domain.DoCallBack(ReadCookie);
                Assert.Equal("SESSDATA=abc; uid=1", domain.GetData("cookie"));
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        /// <summary>
        /// Static and without captured state, because it runs inside the other domain. SetData is
        /// its only way to pass the result back.
        /// </summary>
        private static void ReadCookie()
        {
            AppDomain.CurrentDomain.SetData("cookie", PublicConfig.BilibiliCookie);
        }

        [Fact]
        public void SettingsPathsRandomAndLogHandOff()
        {
            // Paths are built from the startup folder with backslash separators.
            Assert.Equal(Application.StartupPath + "\\Config\\", PublicConfig.ConfigDir);
            Assert.Equal(Application.StartupPath + "\\7za.exe", PublicConfig.UnzipFilePath);
            // Programs and their MD5 come over TLS.
            Assert.StartsWith("https://files.example/dl/client/1.241.0.0/md/Microsoft.ScriptingMetadata.dll?", PublicConfig.MicrosoftScriptingMetadataUrlPath);
            Assert.StartsWith("https://files.example/dl/client/1.241.0.0/nfp/CloseFIPS.exe?", PublicConfig.CloseFIPSUrl);
            Assert.StartsWith("https://files.example/dl/client/1.245.0.0/ff/ffmpeg.7z?", PublicConfig.FFMPEGUpdateUrlPath);
            // DownloadUrlStart is a regular expression that a download URL must match.
            Assert.Matches(PublicConfig.DownloadUrlStart, "https://upos.example/v.flv");

            // Random holds only digits and gives a new value on each read.
            Assert.Matches("^[0-9]+$", PublicConfig.Random);
            Assert.NotEqual(PublicConfig.Random, PublicConfig.Random);

            // LogData is handed off once: reading it returns the stored text and clears it, so a
            // second read gives "".
            PublicConfig.LogData = "line";
            Assert.Equal("line", PublicConfig.LogData);
            Assert.Equal("", PublicConfig.LogData);

            Assert.NotNull(PublicVar.TaskList);
            Assert.NotNull(PublicVar.DownloadingTaskProgress);
            Assert.NotNull(PublicVar.AV2UA);
        }
    }

    /// <summary>
    /// xUnit creates this once for all of LanguageTests, before any test. It saves the language
    /// choice before the first GetMsg call, so that call uses the saved choice.
    /// </summary>
    public class LanguageFixture
    {
        /// <summary>
        /// Captured at the first lookup, because later tests change PublicConfig.Language.
        /// </summary>
        public readonly string FirstMessage;

        public LanguageFixture()
        {
            Directory.CreateDirectory(Path.Combine(Application.StartupPath, "Language"));
            File.WriteAllText(PublicConfig.LanguageSaveFile, "434");
            FirstMessage = Language.GetMsg("lang.ccolo");
        }
    }

    /// <summary>
    /// Job 21. Language's table names are hidden texts: the stand-in gives "298" for the default
    /// (zh-cn), "406" for zh-tw, whose keys and values read as numbers, and "434" for ja-jp.
    /// </summary>
    public class LanguageTests : IClassFixture<LanguageFixture>
    {
        private readonly LanguageFixture fixture;

        /// <summary>
        /// xUnit passes the same shared fixture instance to every test in the class.
        /// </summary>
        public LanguageTests(LanguageFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void SaveLanguageIniChoosesTheLanguage()
        {
            // The first message comes from the saved language, and that first lookup leaves this
            // file in LanguageDir.
            Assert.Equal("カート塗装の有効化", fixture.FirstMessage);
            Assert.True(File.Exists(PublicConfig.LanguageDir + "386298332"));
        }

        [Fact]
        public void ChosenLanguageGivesItsText()
        {
            // Changing PublicConfig.Language takes effect on the next GetMsg call.
            PublicConfig.Language = "406";
            Assert.Equal("89790", Language.GetMsg("50138"));
            PublicConfig.Language = "434";
            Assert.Equal("写真をインポートしない", Language.GetMsg("lang.noImport2x2Image"));
        }

        [Fact]
        public void MissingTextsFallBackToTheDefaultLanguage()
        {
            // The key is added only to the default table. This static table is shared with every
            // later lookup in the run.
            lang.Zh_cn.Default["only.default"] = "默认";
            // A chosen table without the key, and a language name with no table, both fall back to
            // the default. A key missing everywhere gives "".
            PublicConfig.Language = "406";
            Assert.Equal("默认", Language.GetMsg("only.default"));
            PublicConfig.Language = "no such language";
            Assert.Equal("默认", Language.GetMsg("only.default"));
            Assert.Equal("", Language.GetMsg("no such key"));
        }
    }
}
