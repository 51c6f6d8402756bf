/*
 * Fetches a video's danmaku XML by cid, saves it as UTF-8 at the given path, then runs an external
 * converter on that file and waits for it, catching failures instead of throwing them.
 */
using System;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using RestSharp;
using System.Diagnostics;
using System.Security.Cryptography;
using System.Runtime.CompilerServices;

namespace Common
{
    public static class Helper
    {
        /// <summary>
        /// 下载弹幕文件 然后转化为ass格式
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool DownloadXmlFile(string saveFilePath, int cid)
        {
            try
            {
                string url = string.Format($"{PublicConfig.HttpProt}comment.bilibili.com/{cid}.xml");

                string response = NewC.GET_HTTP(url, "", false, "");
                File.WriteAllText(saveFilePath, response, Encoding.UTF8);

                // GetAss catches its own errors, so a failed conversion still ends in a return of
                // true here.
                GetAss(saveFilePath);

                return true;
            }
            catch (Exception)
            {
                // Any download or write error ends in false.
                return false;
            }
        }

        /// <summary>
        /// 获取弹幕ass文件
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void GetAss(string xmlPath)
        {
            try
            {
                using Process process = new Process();
                process.StartInfo.FileName = PublicConfig.Danmu2AssFilePath;
                // The quotes keep a path with spaces as one argument.
                process.StartInfo.Arguments = "\"" + xmlPath + "\"";
                process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                process.Start();
                // Blocks until the converter exits, so its output exists when the download call
                // returns.
                process.WaitForExit();
            }
            catch
            { }
        }
    }
}
