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
                // The display key is built from a format text with the type as slot 0 and av as
                // slot 1, so one type/av pair always maps to one history entry.
                string text = (string)FormatText(GetText(252), type, (object)av);
                if (!PublicVar.Histroy.ContainsKey(text))
                {
                    PublicVar.Histroy.Add(text, value);
                }
                else
                {
                    PublicVar.Histroy[text] = value;
                }
                // Remove is repeated until it returns false so every copy of the key is dropped
                // before it is put back at index 0, keeping the list newest first with no
                // duplicates.
                while (PublicVar.HistoryList.Remove(text))
                {
                }
                PublicVar.HistoryList.Insert(0, text);
                // This removes an entry equal to the stored value rather than the key; only the
                // first match is removed.
                if (PublicVar.HistoryList.Contains(value))
                {
                    PublicVar.HistoryList.Remove(value);
                }
                // Only one entry is trimmed per call, so the cap of 100 holds only if the list
                // never exceeds 101 before this check; at 101 entries the last one goes from both
                // the list and the map.
                if (GetCount(PublicVar.HistoryList) > 100)
                {
                    string text2 = PublicVar.HistoryList[GetCount(PublicVar.HistoryList) - 1];
                    PublicVar.Histroy.Remove(text2);
                    PublicVar.HistoryList.Remove(text2);
                }
                // Any failure in building the key, updating the collections or saving is
                // swallowed, so a caller never learns that an entry was not kept.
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
            // Both collections are cleared before saving so the written files are empty and agree
            // with each other.
            ClearList(PublicVar.HistoryList);
            ClearDictionary(PublicVar.Histroy);
            Save();
        }

        /// <summary>删除指定键名的历史数据
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void DeleteHistory(string Key)
        {
            // The key is dropped from both the map and the order list; a missing key is a no-op in
            // both, and the save still runs.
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
                // The map and the order list go to two separate files; if the second write fails
                // the first is already written, and the error is swallowed.
                text = (string)ToJson(PublicVar.Histroy);
                NewC.CheckDownloadDir(PublicConfig.HistoryPath);
                WriteText(PublicConfig.HistoryPath, text, GetEncoding());
                text = (string)ToJson(PublicVar.HistoryList);
                WriteText(PublicConfig.HistoryListPath, text, GetEncoding());
            }
            catch
            {
            }
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetText(int o)
        {
            return Obfuscation.StringTable.Get(o);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object FormatText(object o, object p, object p2)
        {
            return string.Format((string)o, p, p2);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetCount(object o)
        {
            // Throws if given anything but a List<string>; this is caught only where the caller
            // has its own try.
            return ((List<string>)o).Count;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void Save()
        {
            SaveHistory();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ClearDictionary(object o)
        {
            ((Dictionary<string, string>)o).Clear();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ClearList(object o)
        {
            ((List<string>)o).Clear();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ToJson(object o)
        {
            return JsonToDictionary.ObjectToJson(o);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetEncoding()
        {
            return System.Text.Encoding.UTF8;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void WriteText(object o, object p, object p2)
        {
            File.WriteAllText((string)o, (string)p, (System.Text.Encoding)p2);
        }

    }    
}
