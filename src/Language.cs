/*
 * Turns message keys into text for the selected language. The static constructor registers five
 * built-in dictionaries by language name. The first GetMsg call loads the language directory once:
 * this can change PublicConfig.Language, overwrite entries of known languages, add whole new
 * languages, and write one language back to disk. GetMsg looks the key up in the current language,
 * falls back to the language named in an in-memory settings copy, and applies a fixed text
 * replacement to the result. Any failure returns an empty string.
 */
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
            try
            {
                // needLoadFile is set by the static constructor and cleared at the start of
                // LoadLanguageFile, so the directory is read at most once, even if that read
                // fails.
                if (needLoadFile)
                {
                    LoadFile();
                }
                // Each call writes the same fixed value under setting id 268. The fallback lookup
                // below therefore always resolves to id 298, the name under which the constructor
                // registered the zhCn dictionary.
                SetSetting(GetAppSettings(), GetText(268), GetText(298));
                // If the current language is unknown or lacks the key, the fallback is used. If
                // the fallback also lacks it, the KeyNotFoundException is caught and "" is
                // returned. A null PublicConfig.Language makes ContainsKey throw, which also
                // yields "".
                if (!languages.ContainsKey(PublicConfig.Language) || !languages[PublicConfig.Language].ContainsKey(Key))
                {
                    return ReplaceText(languages[GetSetting(GetAppSettings(), GetText(268))][Key], GetText(312), GetText(324));
                }
                return ReplaceText(languages[PublicConfig.Language][Key], GetText(312), GetText(324));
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
            // Must run before the GetText calls below, which read the string table.
            InitializeRuntime();
            zhCn = Common.lang.Zh_cn.Default;
            enUs = Common.lang.En_us.Default;
            zhHk = Common.lang.Zh_hk.Default;
            jaJp = Common.lang.Ja_jp.Default;
            zhTw = Common.lang.Zh_tw.Default;
            languages = new Dictionary<string, Dictionary<string, string>>
            {
                { GetText(298), zhCn },
                { GetText(392), zhHk },
                { GetText(406), zhTw },
                { GetText(420), enUs },
                { GetText(434), jaJp }
            };
            needLoadFile = true;
        }

        /// <summary>获取准确的语言翻译文件
        /// </summary>

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void LoadLanguageFile()
        {
            try
            {
                // Cleared before any work, so an exception later in the method does not cause the
                // load to run again.
                needLoadFile = false;
                if (FileExists(PublicConfig.LanguageSaveFile))
                {
                    // The saved file's whole content, untrimmed, becomes the language name. Extra
                    // whitespace would stop it from matching and send lookups to the fallback.
                    PublicConfig.Language = ReadText(PublicConfig.LanguageSaveFile, GetEncoding());
                }
                System.IO.DirectoryInfo directoryInfo = new System.IO.DirectoryInfo(PublicConfig.LanguageDir);
                // When the directory is missing, it is only created. Nothing is loaded or written
                // back on this run.
                if (!DirectoryExists(directoryInfo))
                {
                    CreateDirectory(directoryInfo);
                }
                else
                {
                    System.IO.FileInfo[] files = GetFiles(directoryInfo);
                    foreach (System.IO.FileInfo fileInfo in files)
                    {
                        // Skips files whose lowercased extension differs from id 332, and the file
                        // whose full name exactly equals id 344. That name test is case-sensitive.
                        if (NotEquals(ToLower(GetExtension(fileInfo)), GetText(332)) || StringEquals(GetName(fileInfo), GetText(344)))
                        {
                            continue;
                        }
                        try
                        {
                            // The key is the file name with every occurrence of its extension text
                            // removed, then lowercased. For example, "Xx-YY" plus the extension
                            // becomes "xx-yy".
                            string key = ToLower(ReplaceText(GetName(fileInfo), GetExtension(fileInfo), ""));
                            string json = ReadText(GetFullName(fileInfo), GetEncoding());
                            // For a known language, only keys it already has are overwritten and
                            // extra keys in the file are ignored. An unknown language is added as
                            // a whole. Two files that lowercase to the same name merge into the
                            // first. Each file has its own catch, so one bad file does not stop
                            // the rest.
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
                                languages.Add(key, JsonToDictionary.JsonToObject<Dictionary<string, string>>(json));
                            }
                        }
                        catch
                        {
                        }
                    }
                    // Only the entry whose name equals id 298 is written, so at most one file is
                    // produced. The replacement is applied to the JSON first. The path is the
                    // directory, id 386, the name and id 332 joined with no separators added.
                    foreach (string languageName in languages.Keys)
                    {
                        if (StringEquals(languageName, GetText(298)))
                        {
                            string text = ToJson(languages[languageName]);
                            text = ReplaceText(text, GetText(366), GetText(374));
                            WriteText(ConcatText(PublicConfig.LanguageDir, GetText(386), languageName, GetText(332)), text, GetEncoding());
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
        internal static System.Collections.Specialized.NameValueCollection GetAppSettings()
        {
            // A writable copy of the app settings, made once and kept for the life of the process;
            // writes to it change only the in-memory settings of the running process.
            return appSettings ?? (appSettings = new System.Collections.Specialized.NameValueCollection(System.Configuration.ConfigurationManager.AppSettings));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string GetText(int id)
        {
            return Obfuscation.StringTable.Get(id);
        }

        /// <summary>
        /// The indexer replaces all existing values under the key with this single value.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetSetting(System.Collections.Specialized.NameValueCollection settings, string key, string value)
        {
            settings[key] = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string GetSetting(System.Collections.Specialized.NameValueCollection settings, string key)
        {
            // Returns null when the key is absent. Used as a dictionary key, that null would
            // throw, and GetMsg's catch would turn it into "".
            return settings[key];
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string ReplaceText(string text, string oldValue, string newValue)
        {
            return text.Replace(oldValue, newValue);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool FileExists(string path)
        {
            return System.IO.File.Exists(path);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Encoding GetEncoding()
        {
            return System.Text.Encoding.UTF8;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string ReadText(string path, Encoding encoding)
        {
            return System.IO.File.ReadAllText(path, encoding);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool DirectoryExists(System.IO.DirectoryInfo directory)
        {
            return directory.Exists;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void CreateDirectory(System.IO.DirectoryInfo directory)
        {
            directory.Create();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static System.IO.FileInfo[] GetFiles(System.IO.DirectoryInfo directory)
        {
            return directory.GetFiles();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string GetExtension(System.IO.FileSystemInfo info)
        {
            return info.Extension;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string ToLower(string text)
        {
            // Uses the current culture's casing rules.
            return text.ToLower();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool NotEquals(string a, string b)
        {
            return a != b;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string GetName(System.IO.FileSystemInfo info)
        {
            return info.Name;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool StringEquals(string a, string b)
        {
            return a == b;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string GetFullName(System.IO.FileSystemInfo info)
        {
            return info.FullName;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string ToJson(object value)
        {
            return JsonToDictionary.ObjectToJson(value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string ConcatText(string a, string b, string c, string d)
        {
            // Plain concatenation: the parts must already contain any path separators.
            return a + b + c + d;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void WriteText(string path, string text, Encoding encoding)
        {
            // Overwrites any existing file at the path.
            System.IO.File.WriteAllText(path, text, encoding);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void InitializeRuntime()
        {
            Obfuscation.RuntimeInit.Initialize();
        }

    }
}
