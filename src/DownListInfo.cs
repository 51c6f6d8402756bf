using Mode;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;

namespace Common
{
    public static class DownListInfo
    {
        /// <summary>
        /// 开始标志
        /// </summary>
        public static bool Start = false;

        /// <summary>
        /// List对象的锁对象
        /// </summary>
        private static readonly object _lockList;

        /// <summary>
        /// 下载信息List
        /// </summary>
        private static List<JJDownInfo> _DownListInfoList;

        /// <summary>
        /// 下载信息List
        /// </summary>
        public static List<JJDownInfo> DownListInfoList
        {
            get
            {
                // The file is read whenever the list is empty, not only once, so an emptied list
                // is reloaded from disk on the next read. A missing file leaves it empty, and read
                // or parse errors are swallowed. The reload takes the list's lock, as Set and Del do.
                lock (_lockList)
                if (_DownListInfoList.Count == 0)
                {
                    try
                    {
                        bool FileExist = File.Exists(PublicConfig.DownInfoPath);
                        if (FileExist)
                        {
                            _DownListInfoList = JsonToDictionary.JsonToObject<List<JJDownInfo>>(File.ReadAllText(PublicConfig.DownInfoPath, Encoding.UTF8));
                            // A JSON file holding "null" deserializes to null, so an empty list
                            // replaces it.
                            if (_DownListInfoList == null)
                            {
                                _DownListInfoList = new List<JJDownInfo>();
                            }
                        }
                    }
                    catch
                    {
                    }
                }
                return _DownListInfoList;
            }
        }

        /// <summary>
        /// 设置List
        /// </summary>
        /// <param name="Info"></param>
        public static void Set(JJDownInfo Info)
        {
            // While Start is false, calls are ignored and the file is not touched.
            if (Start == false)
                return;
            try
            {
                Monitor.Enter(_lockList);
                // Records count as the same task when their Pinfo serializes to identical JSON.
                // Only the first match is used.
                var index = _DownListInfoList.FindIndex((o =>
                    JsonToDictionary.ObjectToJson(o.Pinfo) == JsonToDictionary.ObjectToJson(Info.Pinfo)));
                if (index < 0)
                {
                    _DownListInfoList.Add(Info);
                }
                else
                {
                    _DownListInfoList[index] = Info;
                }
            }
            finally
            {
                Monitor.Exit(_lockList);
            }
            // The whole list is written out after the lock has been released; the save takes it again.
            SaveTaskInfoList();
        }

        /// <summary>
        /// 删除List
        /// </summary>
        /// <param name="Info"></param>
        public static void Del(JJDownInfo Info)
        {
            if (Start == false)
            {
                return;
            }
            try
            {
                Monitor.Enter(_lockList);
                var index = _DownListInfoList.FindIndex((o =>
                    JsonToDictionary.ObjectToJson(o.Pinfo) == JsonToDictionary.ObjectToJson(Info.Pinfo)));
                // With no match, nothing is written, and finally still releases the lock.
                if (index < 0)
                {
                    return;
                }

                _DownListInfoList.RemoveAt(index);
                SaveTaskInfoList();
            }
            catch
            {

            }
            finally
            {
                Monitor.Exit(_lockList);
            }
        }

        /// <summary>
        /// 保存设置的任务信息列表
        /// </summary>
        private static void SaveTaskInfoList()
        {
            try
            {
                // Each save rewrites the full list under the lock, so that no Set or Del changes it
                // meanwhile. Write failures are ignored, so the file can lag behind memory.
                lock (_lockList)
                {
                    string json = JsonToDictionary.ObjectToJson(_DownListInfoList);
                    NewC.CheckDownloadDir(PublicConfig.DownInfoPath);
                    File.WriteAllText(PublicConfig.DownInfoPath, json, Encoding.UTF8);
                }
            }
            catch
            { }
        }

        /// <summary>
        /// The list starts empty and Start starts false, so Set and Del do nothing until the
        /// feature is switched on.
        /// </summary>
        static DownListInfo()
        {
            _DownListInfoList = new List<JJDownInfo>();
            Start = false;
            _lockList = new object();
        }
    }
}
