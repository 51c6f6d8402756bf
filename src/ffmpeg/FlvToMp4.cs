using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace Common.ffmpeg
{
	public class FlvToMp4
	{
		private bool isFinished; //转换是否完成

		public bool isExit;

		public bool isErrorExit; //是否是错误的退出

		public string progressStr = ""; //转换进度

		private float progress; //转换的进度
		private readonly string sourceFilePath = "";
		private readonly string targetFilePath = "";
		private readonly string ffmpegPath;
		private long totalDuration;
		private readonly Process process;

		public FlvToMp4(string fromFilePath)
		{
			ffmpegPath = PublicConfig.FFMPEGFilePath;      //ffmpeg程序
			process = new Process();
			sourceFilePath = fromFilePath;
			// Only the extension is dropped, so "a.flv" becomes "a.mp4" in the same folder.
			targetFilePath = Path.ChangeExtension(fromFilePath, ".mp4");
		}

		private string BuildFileList(IEnumerable<string> files)
		{
			var stringBuilder = new StringBuilder();
			foreach (string current in files) { 
				stringBuilder.Append("file '" + current + "'" + Environment.NewLine);
			}
			return stringBuilder.ToString();
		}

		public void Start()
		{
			var thread = new Thread(this.RunConversion) {
				IsBackground = true
			};
			thread.Start();
		}

		private void RunConversion()
		{
			NewC.CheckDownloadDir(targetFilePath);  //确保下载文件夹存在（因为用户下载路径可能修改为其他文件夹）
			try
			{
				process.StartInfo.FileName = ffmpegPath;
				process.StartInfo.Arguments = "" + "-i \"" + sourceFilePath + "\" \"" + targetFilePath + "\"";
				process.StartInfo.UseShellExecute = false;
				process.StartInfo.CreateNoWindow = true; //后台运行 不显示CMD的DOS窗口
				process.StartInfo.RedirectStandardError = true; //开启重定向
				process.Start();
				var thread = new Thread(this.ReadProgress) {
					IsBackground = true
				};
				thread.Start();
				// Waits for the converter to end before Finish deletes the source file it reads
				// from; a converter that failed leaves it in place.
				process.WaitForExit();
				isErrorExit = process.ExitCode != 0;
				process.Close();
				Finish();
			}
			catch (Exception)
			{
				// On any failure the reader loop is stopped and the source file is kept; isExit
				// and isErrorExit tell the caller.
				isExit = isFinished = (isErrorExit = true);
			}
		}

		private void ReadProgress()
		{
			while (!this.isFinished)
			{
				try
				{
					string line = this.process.StandardError.ReadLine();
					if (line != null)
					{
						MatchCollection matchCollection = Regex.Matches(line.ToLower(), "duration(.{0,15}),");
						if (matchCollection.Count > 0)
						{
							// The first match inside "duration...," sets the total used as the
							// divisor for every later "time=" line.
							totalDuration = ToTimestamp(matchCollection[0].Groups[1].Value);
						}
						matchCollection = Regex.Matches(line.ToLower(), "time=(.{0,15})");
						if (matchCollection.Count > 0)
						{
							long current = ToTimestamp(matchCollection[0].Groups[1].Value);
							// If no duration line has been read yet, totalDuration is zero and the
							// division yields infinity or NaN rather than throwing.
							progress = (float)current / (float)totalDuration * 100f;
							progressStr = string.Format(GetString(91926), current, totalDuration, progress);
							if (matchCollection[0].ToString().Contains(GetString(91962)))
							{
								this.Finish();
							}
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
			// Both the conversion thread and the progress reader can call this, so the flag keeps
			// the delete from running twice.
			if (this.isFinished)
			{
				return;
			}
			this.isFinished = true;
			// Retries the delete until it succeeds, since the converter may still hold the file;
			// the loop stops early only when the application is exiting. After a failed
			// conversion the source is not deleted.
			while (!PublicVar.IsExit && !isErrorExit)
			{
				try
				{
					File.Delete(sourceFilePath);
					break;
				}
				catch
				{
				}
			}
			this.isExit = true;
		}

		private static long ToTimestamp(string value)
		{
			// The "hh:mm:ss.xx" inside the captured text, in whole seconds.
			return (long)TimeSpan.Parse(Regex.Match(value, @"\d+:\d{2}:\d{2}(\.\d+)?").Value, CultureInfo.InvariantCulture).TotalSeconds;
		}

		private static string GetString(int id)
		{
			return Obfuscation.StringTable.Get(id);
		}
	}
}
