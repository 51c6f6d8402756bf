using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;

namespace Common
{
    /// <summary>多语言
    /// </summary>
    public static class Language
    {
        /// <summary>简体中文
        /// </summary>
        private static Dictionary<string, string> zhCn;

        /// <summary>英文
        /// </summary>
        private static Dictionary<string, string> enUs;

        /// <summary>香港繁体中文
        /// </summary>
        private static Dictionary<string, string> zhHk;

        /// <summary>日文
        /// </summary>
        private static Dictionary<string, string> jaJp;

        /// <summary>繁体中文
        /// </summary>
        private static Dictionary<string, string> zhTw;

        /// <summary>语言总库
        /// </summary>
        private static Dictionary<string, Dictionary<string, string>> languages;

        /// <summary>读取翻译文件
        /// </summary>
        private static bool needLoadFile;

        /// <summary>程序内的应用设置副本
        /// </summary>
        private static System.Collections.Specialized.NameValueCollection appSettings;

        /// <summary>获取键对应的文本值
        /// </summary>

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetMsg(string Key)
        {
            // Any failure, including a key missing from both the chosen and the default language,
            // yields an empty string instead of an exception.
            try
            {
                // Translation files are read on the first call only, since LoadLanguageFile clears
                // the flag before it does any work.
                if (needLoadFile)
                {
                    LoadFile();
                }
                // This writes the default-language setting into the in-memory app settings on
                // every call, so the fallback below always has a value to read.
                SetSetting(GetAppSettings(), GetText(268), GetText(298));
                // When the current language is unknown or lacks the key, the text is looked up in
                // the default language table instead.
                if (!languages.ContainsKey(PublicConfig.Language) || !languages[PublicConfig.Language].ContainsKey(Key))
                {
                    // If the default table also lacks the key, the indexer throws and the catch
                    // returns an empty string.
                    return (string)ReplaceText(languages[(string)GetSetting(GetAppSettings(), GetText(268))][Key], GetText(312), GetText(324));
                }
                return (string)ReplaceText(languages[PublicConfig.Language][Key], GetText(312), GetText(324));
            }
            catch
            {
                return "";
            }
        }

        /// <summary>初始化加载字典
        /// </summary>

        [MethodImpl(MethodImplOptions.NoInlining)]
        static Language()
        {
            InitializeRuntime();
            zhCn = Common.lang.Zh_cn.Default;
            enUs = Common.lang.En_us.Default;
            zhHk = Common.lang.Zh_hk.Default;
            jaJp = Common.lang.Ja_jp.Default;
            zhTw = Common.lang.Zh_tw.Default;
            languages = new Dictionary<string, Dictionary<string, string>>
            {
                { (string)GetText(298), zhCn },
                { (string)GetText(392), zhHk },
                { (string)GetText(406), zhTw },
                { (string)GetText(420), enUs },
                { (string)GetText(434), jaJp }
            };
            // Set last, so the first GetMsg call applies the files on top of the built-in tables
            // that are now in place.
            needLoadFile = true;
        }

        /// <summary>获取准确的语言翻译文件
        /// </summary>

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void LoadLanguageFile()
        {
            try
            {
                // Cleared first, so a failure part way through never causes a retry on later
                // calls.
                needLoadFile = false;
                if (FileExists(PublicConfig.LanguageSaveFile))
                {
                    // The saved language choice is read as the whole file text and replaces
                    // PublicConfig.Language as is.
                    PublicConfig.Language = (string)ReadText(PublicConfig.LanguageSaveFile, GetEncoding());
                }
                System.IO.DirectoryInfo directoryInfo = new System.IO.DirectoryInfo(PublicConfig.LanguageDir);
                if (!DirectoryExists(directoryInfo))
                {
                    // A newly created folder has no files, so when it is created no files are
                    // scanned and no default file is written in this call.
                    CreateDirectory(directoryInfo);
                }
                else
                {
                    System.IO.FileInfo[] files = (System.IO.FileInfo[])GetFiles(directoryInfo);
                    foreach (System.IO.FileInfo fileInfo in files)
                    {
                        // Only files with the expected extension are read, and one file name is
                        // skipped by exact, case-sensitive match.
                        if (NotEquals(ToLower(GetExtension(fileInfo)), GetText(332)) || StringEquals(GetName(fileInfo), GetText(344)))
                        {
                            continue;
                        }
                        try
                        {
                            // The key is the lowercased file name with its extension cut out, so a
                            // file for a language name loads into that language's table.
                            string key = (string)ToLower(ReplaceText(GetName(fileInfo), GetExtension(fileInfo), ""));
                            string json = (string)ReadText(GetFullName(fileInfo), GetEncoding());
                            // For a built-in language only keys it already has are overwritten;
                            // unknown keys in the file are ignored.
                            if (languages.ContainsKey(key))
                            {
                                Dictionary<string, string> dictionary = JsonToDictionary.JsonToObject<Dictionary<string, string>>(json);
                                foreach (string item in dictionary.Keys)
                                {
                                    if (languages[key].ContainsKey(item))
                                    {
                                        languages[key][item] = dictionary[item];
                                    }
                                }
                            }
                            else
                            {
                                // A file for a language that is not built in adds a new table
                                // holding the file's entries as they are.
                                languages.Add(key, JsonToDictionary.JsonToObject<Dictionary<string, string>>(json));
                            }
                        }
                        catch
                        {
                        }
                    }
                    foreach (string item2 in languages.Keys)
                    {
                        // Only the default language table, already merged with any file overrides,
                        // is written back to the folder.
                        if (StringEquals(item2, GetText(298)))
                        {
                            string text = (string)ToJson(languages[item2]);
                            // The JSON text is changed by a plain string replace before it is
                            // written.
                            text = (string)ReplaceText(text, GetText(366), GetText(374));
                            WriteText(ConcatText(PublicConfig.LanguageDir, GetText(386), item2, GetText(332)), text, GetEncoding());
                        }
                    }
                }
            }
            catch
            {
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void LoadFile()
        {
            LoadLanguageFile();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetAppSettings()
        {
            // A writable copy of the app settings, made once and kept for the life of the process;
            // writes to it change only the in-memory settings of the running process.
            return appSettings ?? (appSettings = new System.Collections.Specialized.NameValueCollection(System.Configuration.ConfigurationManager.AppSettings));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetText(int o)
        {
            return Obfuscation.StringTable.Get(o);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetSetting(object o, object p, object p2)
        {
            ((System.Collections.Specialized.NameValueCollection)o)[(string)p] = (string)p2;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetSetting(object o, object p)
        {
            return ((System.Collections.Specialized.NameValueCollection)o)[(string)p];
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ReplaceText(object o, object p, object p2)
        {
            // Throws on a null source string, which happens when a looked-up setting or text is
            // missing.
            return ((string)o).Replace((string)p, (string)p2);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool FileExists(object o)
        {
            return System.IO.File.Exists((string)o);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetEncoding()
        {
            return System.Text.Encoding.UTF8;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ReadText(object o, object p)
        {
            return System.IO.File.ReadAllText((string)o, (System.Text.Encoding)p);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool DirectoryExists(object o)
        {
            return ((System.IO.FileSystemInfo)o).Exists;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void CreateDirectory(object o)
        {
            ((System.IO.DirectoryInfo)o).Create();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetFiles(object o)
        {
            return ((System.IO.DirectoryInfo)o).GetFiles();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetExtension(object o)
        {
            return ((System.IO.FileSystemInfo)o).Extension;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ToLower(object o)
        {
            return ((string)o).ToLower();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool NotEquals(object o, object p)
        {
            return (string)o != (string)p;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetName(object o)
        {
            return ((System.IO.FileSystemInfo)o).Name;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool StringEquals(object o, object p)
        {
            return (string)o == (string)p;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetFullName(object o)
        {
            return ((System.IO.FileSystemInfo)o).FullName;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ToJson(object o)
        {
            return JsonToDictionary.ObjectToJson(o);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ConcatText(object o, object p, object p2, object p3)
        {
            return (string)o + (string)p + (string)p2 + (string)p3;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void WriteText(object o, object p, object p2)
        {
            System.IO.File.WriteAllText((string)o, (string)p, (System.Text.Encoding)p2);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void InitializeRuntime()
        {
            Obfuscation.RuntimeInit.Initialize();
        }

    }
}
