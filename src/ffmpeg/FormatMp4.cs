/*
 * Converts a video file in place by running the external converter (path from PublicConfig) with a
 * temporarily renamed copy as input and the original path as output. The constructor renames the
 * input at once, Start launches Run on a background thread, and Run starts the process and a
 * second thread, ReadProgress, that parses the converter's error stream for total duration and
 * current position. Finish runs from either thread and either restores the original file or
 * deletes the temporary copy, then sets isComplete and isExit. Callers poll the public flags and
 * progress fields to follow the work.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace Common.ffmpeg
{
    public partial class FormatMp4
    {
        /// <summary>
        /// Set by Finish or by a failed launch in Run; it also ends the polling loop in
        /// ReadProgress.
        /// </summary>
        public bool isComplete;
        public bool isExit;
        public bool isError;
        public string errStr;
        public string progressStr;
        /// <summary>
        /// Percentage of the current position over the total duration, written only by the reader
        /// thread.
        /// </summary>
        public float progress;
        private readonly string backupFilePath;    //创建输入的视频文件
        private readonly string sourceFilePath;    //创建输出的视频文件
        private readonly string ffmpegPath;    //ffmpeg程序路径
        private long totalDuration;    //创建视频总时长
        private Process process;

        public FormatMp4(string _fromFilePath)
        {
            this.errStr = "";
            this.progressStr = "";
            this.ffmpegPath = PublicConfig.FFMPEGFilePath;
            this.totalDuration = 0L;
            this.process = new Process();
            InitializeRuntime(this);

            // The temporary name is the original path plus a suffix from the string table, so the
            // file is absent under its original path until Finish runs.
            var newFilePath = _fromFilePath + GetString(91710);
            //添加判断，是为了在目的文件已存在时，要先把已存在的目的文件删除掉
            if (File.Exists(newFilePath))
            {
                File.Delete(newFilePath);
            }

            File.Move(_fromFilePath, newFilePath);
            this.backupFilePath = newFilePath;
            this.sourceFilePath = _fromFilePath;
        }

        private string JoinArguments(List<string> arguments)
        {
            var builder = new StringBuilder();
            foreach (var item in arguments)
            {
                // Wraps each argument in a prefix and suffix from the string table and joins them
                // with no separator.
                builder.Append(GetString(91730) + item + GetString(91746));
            }

            return builder.ToString();
        }

        public void Start()
        {
            var worker = new Thread(Run);
            // A background thread, so Start returns at once and the thread does not keep the
            // application alive.
            worker.IsBackground = true;
            worker.Start();
        }

        private void Run()
        {
            NewC.CheckDownloadDir(this.sourceFilePath);
            try
            {
                this.process.StartInfo.FileName = this.ffmpegPath;
                this.process.StartInfo.Arguments = string.Concat(new string[]
                {
                    GetString(91756), this.backupFilePath, GetString(25034), this.sourceFilePath, GetString(25060)
                });
                this.process.StartInfo.UseShellExecute = false;
                this.process.StartInfo.CreateNoWindow = true;
                // Required because ReadProgress reads StandardError, which cannot be read unless
                // it is redirected.
                this.process.StartInfo.RedirectStandardError = true;
                this.process.Start();

                var reader = new Thread(ReadProgress);
                reader.IsBackground = true;
                reader.Start();

                // Blocks until the converter exits; a nonzero exit code marks an error before
                // Finish decides whether to restore the original.
                this.process.WaitForExit();
                this.isError = this.process.ExitCode != 0;
                this.process.Close();
                this.Finish();
            }
            catch (Exception ex)
            {
                // Any exception marks the run both complete and failed and stores its message;
                // Finish is not called on this path.
                this.isComplete = this.isError = true;
                this.errStr = ex.Message;
            }
        }

        private void ReadProgress()
        {
            // Polls every 10 ms; an exception in one pass, including from a null line at the end
            // of the stream, is swallowed and the loop continues.
            while (!this.isComplete)
            {
                try
                {
                    //开口单行读
                    var line = this.process.StandardError.ReadLine();
                    var matches = Regex.Matches(line.ToLower(), GetString(91800));
                    if (matches.Count > 0)
                    {
                        this.totalDuration = this.ToTimestamp(matches[0].Groups[1].Value);
                    }

                    matches = Regex.Matches(line.ToLower(), GetString(91860));
                    if (matches.Count > 0)
                    {
                        // Group 2 is the current position, and it goes through the same conversion
                        // as the total; for example, 30 out of 120 gives 25.
                        var current = this.ToTimestamp(matches[0].Groups[2].Value);
                        this.progress = (float)current / (float)this.totalDuration * 100f;
                        this.progressStr = string.Format(GetString(91926), current, this.totalDuration, this.progress);
                        // Finish may run here, before Run's own call, which then returns early.
                        if (matches[0].ToString().Contains(GetString(91962)))
                        {
                            this.Finish();
                        }
                    }
                }
                catch
                {
                }

                Thread.Sleep(10);
            }
        }

        private void Finish()
        {
            // Makes Finish run its file moves at most once even when both threads call it.
            if (this.isComplete)
            {
                return;
            }

            // If the converter failed or produced no file at the original path, what it left there
            // is deleted and the original is moved back from its temporary name; otherwise the
            // temporary copy is deleted.
            if (this.isError || !File.Exists(this.sourceFilePath))
            {
                File.Delete(this.sourceFilePath);
                File.Move(this.backupFilePath, this.sourceFilePath);
            }

            // After a restore the temporary file no longer exists, so this deletes it only when
            // the conversion succeeded.
            if (File.Exists(this.backupFilePath))
            {
                File.Delete(this.backupFilePath);
            }

            this.isComplete = true;
            this.isExit = true;
        }

        private long ToTimestamp(string value)
        {
            // The prefix from the table lets the time text parse as a full DateTime, which is
            // shifted by eight hours before NewC.ConvertDateTimeInt turns it into a number.
            value = GetString(91996) + value;
            var time = Convert.ToDateTime(value);
            return NewC.ConvertDateTimeInt(time.AddHours(8));
        }

        private static string GetString(int id)
        {
            // Returns the string stored under the given numeric id in the shared table.
            return Obfuscation.StringTable.Get(id);
        }
    }
}
