/*
 * Merges media files into one output by running the FFmpeg executable on a background thread, in
 * one of two modes: several inputs mapped into one mp4 by stream copy, or a list of segments
 * joined with the concat demuxer. A constructor fixes the inputs, the target path and a total size
 * in KB. Start launches FFmpeg writing to a temporary file, while ReceiveProgress reads the same
 * Process's stderr on a second thread to update progress. CompleteMerge can be reached from either
 * thread but does its work only once: it moves the temporary file onto the target and deletes the
 * sources. Callers poll isComplete, isError, isExit and progress.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;

namespace Common.ffmpeg
{
    /// <summary>
    /// 视频合并
    /// </summary>
    public class MergeVideo
    {
        /// <summary>
        /// Source files to merge and later delete; it stays empty with the list-file constructor,
        /// so CompleteMerge deletes nothing in that mode.
        /// </summary>
        private readonly List<string> files = new List<string>();

        private readonly string fileInfoPath = "";
        private readonly string saveFilePath;
        private readonly string tempFile;
        private readonly bool videoAndAudio;

        //调用FFmpeg程序
        private readonly Process process = new Process();
        /// <summary>
        /// Set by CompleteMerge or by a failure in Start; it ends the ReceiveProgress loop and
        /// makes later CompleteMerge calls return at once.
        /// </summary>
        public bool isComplete;

        /// <summary>
        /// True only when the temporary file was moved onto saveFilePath without an exception.
        /// </summary>
        public bool isExit;

        //是否出错 退出码
        public bool isError;

        public string errStr;

        public string progressStr; //进展

        /// <summary>
        /// Percent of totalSize written so far, clamped to 100.
        /// </summary>
        public float progress;

        private readonly string exe = PublicConfig.FFMPEGFilePath;

        //当前合并视频的大小
        private readonly long totalSize;


        /// <summary>
        /// 多个mp4合并 针对序列桢下载
        /// </summary>
        /// <param name="_fromFilePath"></param>
        /// <param name="_saveFilePath"></param>
        /// <param name="_length"></param>
        public MergeVideo(string _fromFilePath, string _saveFilePath, long _length)
        {
            progressStr = "";
            errStr = "";

            //初始化文件链接
            fileInfoPath = _fromFilePath;

            saveFilePath = _saveFilePath;

            // Must be in KB, since ReceiveProgress divides FFmpeg's reported size by it.
            totalSize = _length;

            // The temporary output sits in the target's directory, named from PublicConfig.Random
            // and the target's extension; FFmpeg writes here and CompleteMerge later moves it onto
            // saveFilePath.
            tempFile = Path.GetDirectoryName(saveFilePath) + @"\" +  PublicConfig.Random + "." +Path.GetExtension(saveFilePath);
        }



        /// <summary>
        /// 多个文件链接
        /// </summary>
        /// <param name="_files">截断M3U8</param>
        /// <param name="_saveFilePath"></param>
        /// <param name="_videoAndAudio"></param>
        public MergeVideo(List<string> _files, string _saveFilePath, bool _videoAndAudio = false)
        {
            progressStr = "";
            errStr = "";
            //初始化文件链接
            videoAndAudio = _videoAndAudio;

            saveFilePath = _saveFilePath;

            files = _files; //合成媒体文件路径

            tempFile = Path.GetDirectoryName(saveFilePath) + @"\" +  PublicConfig.Random + "." +Path.GetExtension(saveFilePath);

            if (!_videoAndAudio)
            {
                // The concat list file is written only in segment mode; with videoAndAudio the
                // inputs go directly on the command line.
                var tempDir = PublicConfig.TempDir +@"\"+ PublicConfig.Random + "listFileInfo.txt";

                fileInfoPath = tempDir;

                NewC.CheckDownloadDir(tempDir); //检测目录是否存在

                File.WriteAllText(tempDir, GetFFmpegfileInfo(_files)); //合并文件所需文件Txt模板
            }

            // Byte lengths are summed, then converted to KB; e.g. files of 1,048,576 and 524,288
            // bytes give 1,572,864 bytes, which becomes 1536. A missing file makes FileInfo.Length
            // throw here.
            foreach (var file in _files) totalSize += new FileInfo(file).Length;

            totalSize /= 1024; //换算单位为KB
        }

        private string GetFFmpegfileInfo(List<string> files)
        {
            var sb = new StringBuilder();
            // Each entry is written as "file '<path>'", quoted so that the concat list format reads
            // a "\" or a space in the path as it is.
            foreach (var item in files) sb.Append("file '" + item + "'" + Environment.NewLine);

            return sb.ToString();
        }

        /// <summary>
        /// 开始异步合并文件
        /// </summary>
        public void Start()
        {
            if (videoAndAudio)
            {
                //合并音视频
                var th = new Thread(() =>
                {
                    var retry = 0;

                    while (true)
                    {
                        NewC.CheckDownloadDir(saveFilePath); //保存之前创建目录

                        //拼接参数
                        var arguments = "";
                        // Each input gets its own -i; e.g. a.mp4 and a.m4a give -i "a.mp4" -i
                        // "a.m4a", then -codec copy joins the streams without re-encoding and -y
                        // overwrites any existing temporary file.
                        foreach (var file in files) arguments = arguments + " -i \"" + file + "\"";
                        arguments = arguments + " -codec copy -f mp4 -y \"" + tempFile + "\"";

                        try
                        {
                            process.StartInfo.FileName = exe;

                            process.StartInfo.Arguments = arguments;

                            process.StartInfo.UseShellExecute = false;

                            process.StartInfo.CreateNoWindow = true; //不显示黑窗

                            // FFmpeg prints its progress on stderr. That stream can only be read
                            // after process.Start, which is why the reader thread starts
                            // afterwards.
                            process.StartInfo.RedirectStandardError = true;

                            //开始合并
                            process.Start();

                            var progressThread = new Thread(ReceiveProgress) {IsBackground = true};
                            progressThread.Start();

                            process.WaitForExit();

                            // A nonzero exit code sets the flag that makes CompleteMerge skip the
                            // move.
                            isError = process.ExitCode != 0;

                            process.Close();

                            //合并后的文件为空时重新合并，最多5次
                            if (new FileInfo(tempFile).Length == 0 && retry < 5)
                            {
                                retry++;
                                continue;
                            }

                            CompleteMerge();
                        }
                        catch (Exception ex)
                        {
                            // Marking complete also stops the ReceiveProgress loop.
                            isComplete = isError = true;

                            errStr = ex.Message;
                        }

                        break;
                    }
                });
                th.IsBackground = true;
                th.Start();
            }
            else
            {
                //合并序列文件
                var th = new Thread(() =>
                {
                    NewC.CheckDownloadDir(saveFilePath); //保存之前创建目录

                    try
                    {
                        process.StartInfo.FileName = exe;

                        //拼接参数
                        process.StartInfo.Arguments = $" -f concat -safe 0 -i \"{fileInfoPath}\" -c copy -y \"{tempFile}\"";

                        process.StartInfo.UseShellExecute = false;

                        process.StartInfo.CreateNoWindow = true; //不显示黑窗

                        process.StartInfo.RedirectStandardError = true;

                        //开始合并
                        process.Start();

                        var progressThread = new Thread(ReceiveProgress) {IsBackground = true};
                        progressThread.Start();

                        process.WaitForExit();

                        isError = process.ExitCode != 0;

                        process.Close();

                        // Reached after exit even when ReceiveProgress has already called
                        // CompleteMerge; the isComplete guard then makes this call return at once.
                        CompleteMerge();
                    }
                    catch (Exception ex)
                    {
                        isComplete = isError = true;

                        errStr = ex.Message;
                    }
                });
                th.IsBackground = true;
                th.Start();
            }
        }

        /// <summary>
        /// 合并完成，移动临时文件并删除源文件
        /// </summary>
        private void CompleteMerge()
        {
            // Called from the Start thread and from ReceiveProgress; whichever arrives first does
            // the work.
            if (isComplete) return;

            isComplete = true;

            // A converter that failed leaves the target and the sources as they were.
            if (isError) return;

            try
            {
                if (File.Exists(saveFilePath)) File.Delete(saveFilePath);

                File.Move(tempFile, saveFilePath);

                // The filter tests only the Debug flag. Either every source is deleted, or, in
                // debug mode, none is.
                foreach (var file in files.Where(f => !PublicConfig.Debug)) File.Delete(file);

                isExit = true;
            }
            catch (Exception ex)
            {
                // On failure isExit stays false and the temporary file may remain.
                if (PublicConfig.Debug) MessageBox.Show(ex.ToString());

                Thread.Sleep(1000);
            }
        }

        /// <summary>
        /// 获取合并进度
        /// </summary>
        private void ReceiveProgress()
        {
            while (!isComplete)
            {
                try
                {
                    //接受输出信息
                    var cmdMsg = process.StandardError.ReadLine();

                    //匹配合并大小
                    var matches = Regex.Matches(cmdMsg.ToLower(),
                        @"((?<=^size=|\ssize=))\s*(\d+)");

                    if (matches.Count == 0)
                    {
                        //编码结束
                        matches = Regex.Matches(cmdMsg.ToLower(), @"(encoding: )");
                        // A line containing "encoding: " is taken as the end of the merge.
                        if (matches.Count > 0) CompleteMerge();
                    }

                    if (matches.Count > 0)
                    {
                        //合并大小
                        var mergeSize = Convert.ToInt64(matches[0].Groups[2].Value);

                        //100%
                        progress = (float) mergeSize / totalSize * 100;

                        if (progress > 100) progress = 100;

                        progressStr = string.Format("[合并文件]当前合并大小:{0}KB 总计:{1}KB 进度:{2}%", mergeSize, totalSize,
                            progress);
                        Debug.WriteLine(progressStr);

                        if (matches[0].ToString().Contains("lsize")) CompleteMerge();
                    }
                }
                catch
                {
                }

                Thread.Sleep(10);
            }
        }
    }
}
