/*
 * Keeps a history map of key to value, shared through PublicVar, next to a key list ordered newest
 * first, and writes both to disk as JSON after every change. AddHistory builds a key from a format
 * string, the type and av, stores the value, moves the key to the front of the list and drops the
 * oldest key once the list passes 100. The delete methods remove entries. Every mutator ends with
 * Save, which calls SaveHistory to write the two files in UTF-8. AddHistory and SaveHistory
 * swallow any exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Web.Script.Serialization;
using Newtonsoft.Json.Linq;
using System.IO;
using System.Runtime.CompilerServices;
namespace Common
{
    
    /// <summary>提供历史数据添加、保存、删除方法
    /// </summary>
    public static class History
    {
        /// <summary>添加历史数据
        /// <para>value:文本内容</para>
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void AddHistory(int av, string type, string value)
        {
            try
            {
                // The key is the format string from id 252 filled with type and av in that order,
                // so the same pair always gives the same key and a repeated add replaces the
                // earlier entry.
                string key = FormatText(GetText(252), type, av);
                if (!PublicVar.Histroy.ContainsKey(key))
                {
                    PublicVar.Histroy.Add(key, value);
                }
                else
                {
                    PublicVar.Histroy[key] = value;
                }
                // Remove returns true while a copy is still found, so this loop removes every
                // occurrence of the key before it is put back at index 0. This keeps one list
                // entry per key.
                while (PublicVar.HistoryList.Remove(key))
                {
                }
                PublicVar.HistoryList.Insert(0, key);
                // Removes the first list entry whose text equals the stored value. The map is left
                // unchanged.
                if (PublicVar.HistoryList.Contains(value))
                {
                    PublicVar.HistoryList.Remove(value);
                }
                // At most one key is dropped per call. For example, with 101 keys, the key at
                // index 100 leaves both the map and the list, which brings the list back to 100.
                if (GetCount(PublicVar.HistoryList) > 100)
                {
                    string oldest = PublicVar.HistoryList[GetCount(PublicVar.HistoryList) - 1];
                    PublicVar.Histroy.Remove(oldest);
                    PublicVar.HistoryList.Remove(oldest);
                }
                Save();
            }
            catch
            {
            }
        }

        /// <summary>删除全部历史数据
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void DeleteAllHistory()
        {
            // Both collections are emptied before Save, so the files are rewritten with empty
            // JSON.
            ClearList(PublicVar.HistoryList);
            ClearDictionary(PublicVar.Histroy);
            Save();
        }

        /// <summary>删除指定键名的历史数据
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void DeleteHistory(string Key)
        {
            // A missing key is a no-op for both Remove calls, but Save still runs. List.Remove
            // drops only the first occurrence.
            PublicVar.Histroy.Remove(Key);
            PublicVar.HistoryList.Remove(Key);
            Save();
        }

        /// <summary>保存历史数据
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void SaveHistory()
        {
            try
            {
                string text;
                // The map goes to HistoryPath and the list to HistoryListPath. If the first write
                // throws, the second is skipped, and the two files can then disagree.
                text = ToJson(PublicVar.Histroy);
                NewC.CheckDownloadDir(PublicConfig.HistoryPath);
                WriteText(PublicConfig.HistoryPath, text, GetEncoding());
                text = ToJson(PublicVar.HistoryList);
                WriteText(PublicConfig.HistoryListPath, text, GetEncoding());
            }
            catch
            {
            }
        }


        /// <summary>
        /// Returns the string stored under the numeric id in a shared table. Both files use this
        /// helper for format strings, keys and replacement text.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string GetText(int id)
        {
            return Obfuscation.StringTable.Get(id);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string FormatText(string format, object arg0, object arg1)
        {
            return string.Format(format, arg0, arg1);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetCount(List<string> list)
        {
            return list.Count;
        }

        /// <summary>
        /// The single persist step that every mutator calls.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void Save()
        {
            SaveHistory();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ClearDictionary(Dictionary<string, string> dictionary)
        {
            dictionary.Clear();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ClearList(List<string> list)
        {
            list.Clear();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string ToJson(object value)
        {
            return JsonToDictionary.ObjectToJson(value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static System.Text.Encoding GetEncoding()
        {
            return System.Text.Encoding.UTF8;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void WriteText(string path, string text, System.Text.Encoding encoding)
        {
            // Replaces any existing file or creates a new one, and throws if the folder does not
            // exist.
            File.WriteAllText(path, text, encoding);
        }

    }    
}
