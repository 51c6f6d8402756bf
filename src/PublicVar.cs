/*
 * Holds process-wide state as public static fields of a struct: download queues, progress and
 * records, history, user info, ads and lookup dictionaries. Instances carry no data. After type
 * initialization every reference field is non-null. Only RuntimeDownloadingTask is readonly, so
 * any code can replace the other fields.
 */
using System;
using System.Collections.Generic;

namespace Common
{
    public struct PublicVar
    {
        /// <summary>
        /// 正在下载的dlg
        /// </summary>
        public static readonly object RuntimeDownloadingTask;

        /// <summary>
        /// 正在下载的任务
        /// </summary>
        public static List<string> DownloadingTask;

        public static Dictionary<string, int> DownloadingTaskProgress;

        /// <summary>
        /// 等待下载的任务
        /// </summary>
        public static List<string> DownloadWaitTask;

        /// <summary>
        /// 下载线程锁。这是为了避免两个Invoke同时调用该变量。
        /// </summary>
        public static object DownloadWaitTaskLock;

        /// <summary>
        /// 下载记录
        /// </summary>
        public static List<Mode.JJDownInfo> TaskList;

        public static Dictionary<string, string> Histroy;

        public static List<string> HistoryList;

        public static Random Random;

        public static long DownLength = 0;

        public static string User_Language = "";

        public static bool IsExit = false;

        public static Mode.BiliUserInfo UserInfo;

        public static List<Mode.Ad> ADList;

        /// <summary>
        /// Created by its initializer, which runs before the static constructor body, unlike the
        /// other dictionaries.
        /// </summary>
        public static Dictionary<int, string> ParseType = new Dictionary<int, string>();
        public static Dictionary<int, string> AV2UA;

        /// <summary>
        /// Runs once, before the first use of any static member. Assigning the readonly
        /// RuntimeDownloadingTask is only allowed here or in its initializer.
        /// </summary>
        static PublicVar()
        {

            ADList = new List<Mode.Ad>();

            UserInfo = new Mode.BiliUserInfo();
            Histroy = new Dictionary<string, string>();

            RuntimeDownloadingTask = new object();
            DownloadingTask = new List<string>();
            DownloadingTaskProgress = new Dictionary<string, int>();
            TaskList = new List<Mode.JJDownInfo>();

            DownloadWaitTask = new List<string>();
            DownloadWaitTaskLock = new object();
            HistoryList = new List<string>();
            Random = new Random();

            AV2UA = new Dictionary<int, string>();
        }
    }
}
