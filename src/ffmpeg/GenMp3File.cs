/*
 * Converts one media file to another with an external ffmpeg executable on a background thread,
 * and reports the outcome through public fields that a caller polls. Start spawns run, which
 * launches the tool with just the input and output paths. While run waits for the tool to exit, a
 * monitor thread reads the tool's error stream to find the source duration and the current
 * position. After exit, run starts the tool again on the output alone and accepts the result if
 * its duration reaches at least 70% of the source's.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Threading;

namespace Common.ffmpeg
{
    public class GenMp3File
    {
        /// <summary>
        /// Set by run on every path once the conversion has ended, and monitor keeps looping until
        /// it is true.
        /// </summary>
        public bool isComplete;

        public bool isError;

        public string errStr;

        public string progressStr;

        public float progress;

        private readonly string fromFile;

        private readonly string saveFile;

        private readonly string tool;

        /// <summary>
        /// Source duration in whole seconds, written by monitor from the first "duration:" line,
        /// and read by run and isOutputComplete after exit; it stays 0 if no such line was seen.
        /// </summary>
        private long totalSeconds;

        private readonly Process process;

        public GenMp3File(string fromFilePath, string saveFilePath)
        {
            process = new Process();
            errStr = "";
            progressStr = "";
            tool = PublicConfig.FFMPEGFilePath;
            fromFile = fromFilePath;
            saveFile = saveFilePath;
        }

        public void Start()
        {
            Thread thread = new Thread(run);
            thread.IsBackground = true;
            thread.Start();
        }

        private void run()
        {
            NewC.CheckDownloadDir(saveFile);
            try
            {
                process.StartInfo.FileName = tool;
                process.StartInfo.Arguments = "-i \"" + fromFile + "\" \"" + saveFile + "\"";
                process.StartInfo.UseShellExecute = false;
                process.StartInfo.CreateNoWindow = true;
                process.StartInfo.RedirectStandardError = true;
                process.Start();
                Thread thread = new Thread(monitor);
                thread.IsBackground = true;
                thread.Start();
                // Blocks until the tool exits, while monitor keeps reading the redirected error
                // stream on its own thread.
                process.WaitForExit();
                process.Close();
                long outputSeconds = 0L;
                // isOutputComplete starts a second run of the tool to measure the output file.
                if (isOutputComplete(out outputSeconds))
                {
                    progress = 100f;
                    isComplete = true;
                }
                else
                {
                    // Message 50138 has its {0} placeholder filled with the source seconds and its
                    // {1} with the output seconds.
                    errStr = Language.GetMsg("50138").Replace("{0}", totalSeconds.ToString()).Replace("{1}", outputSeconds.ToString());
                    isError = true;
                    isComplete = true;
                }
            }
            catch (Exception ex)
            {
                isError = true;
                isComplete = true;
                errStr = ex.Message;
            }
        }

        private void monitor()
        {
            long seconds = 0L;
            while (!isComplete)
            {
                try
                {
                    // Once the stream ends, ReadLine yields null and ToLower throws. The empty
                    // catch swallows that, and the loop keeps polling every 10 ms until run sets
                    // isComplete.
                    string line = process.StandardError.ReadLine();
                    // The line "duration: 00:03:20.15" captures "00:03:20", stopping at the dot,
                    // so totalSeconds becomes 200.
                    MatchCollection matchCollection = Regex.Matches(line.ToLower(), "duration\\:\\s*((\\d{2}\\:?)+)");
                    if (matchCollection.Count > 0)
                    {
                        totalSeconds = toSeconds(matchCollection[0].Groups[1].Value);
                    }
                    // This pattern also takes the fraction: "time=00:01:23.45" captures
                    // "00:01:23.45", which toSeconds truncates to 83, or 41.5% of 200.
                    MatchCollection timeMatches = Regex.Matches(line.ToLower(), "time\\=\\s*((\\d{2}[\\:\\.]?)+)");
                    if (timeMatches.Count > 0)
                    {
                        seconds = toSeconds(timeMatches[0].Groups[1].Value);
                        // Before any duration line has been read, totalSeconds is 0, and this
                        // float division yields infinity (or NaN at 0/0) rather than throwing.
                        progress = (float)seconds / (float)totalSeconds * 100f;
                        progressStr = string.Format("{0}/{1} {2}%", seconds, totalSeconds, progress);
                    }
                }
                catch
                {
                }
                Thread.Sleep(10);
            }
        }

        private bool isOutputComplete(out long outputSeconds)
        {
            outputSeconds = getOutputDuration();
            // When either duration is unknown, no comparison can be made, and the conversion
            // counts as complete.
            if (outputSeconds <= 0 || totalSeconds <= 0)
            {
                return true;
            }
            // With a 200 s source, an output of 140 s (70%) passes and one of 130 s (65%) fails.
            return !((float)outputSeconds / (float)totalSeconds * 100f < 70f);
        }

        private long getOutputDuration()
        {
            string text;
            // A Process of its own, so that the monitor thread, still reading the first one's
            // error stream, takes none of its lines. Any failure returns 0, which
            // isOutputComplete treats as complete.
            Process process = new Process();
            try
            {
                process.StartInfo.FileName = tool;
                process.StartInfo.Arguments = "-i \"" + saveFile + "\"";
                process.StartInfo.UseShellExecute = false;
                process.StartInfo.CreateNoWindow = true;
                process.StartInfo.RedirectStandardError = true;
                process.Start();
                // Read before waiting, so that a full pipe cannot hold the tool up.
                text = process.StandardError.ReadToEnd();
                process.WaitForExit();
                MatchCollection matchCollection = Regex.Matches(text.ToLower(), "duration\\:\\s*((\\d{2}\\:?)+)");
                if (matchCollection.Count <= 0)
                {
                    return 0L;
                }
                return toSeconds(matchCollection[0].Groups[1].Value);
            }
            catch
            {
                return 0L;
            }
        }

        private long toSeconds(string str)
        {
            // The captured "hh:mm:ss" (or "hh:mm:ss.xx") in whole seconds.
            return (long)TimeSpan.Parse(str, CultureInfo.InvariantCulture).TotalSeconds;
        }
    }
}
