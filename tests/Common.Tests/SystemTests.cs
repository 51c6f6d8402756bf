/*
 * These tests run NewC's system helpers against the real machine. They use fresh folders under
 * Work named by GUID, copies of sleep started as child processes, HKEY_CLASSES_ROOT keys and a log
 * file under Record. Each test creates the files and processes it needs, and the process test ends
 * its processes in a finally block.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace Common.Tests
{
    /// <summary>Jobs 11 to 14: folders, processes, the registry and the error log.</summary>
    public class SystemTests
    {
        /// <summary>
        /// A GUID folder per call keeps tests and repeated runs apart.
        /// </summary>
        private static string NewDir()
        {
            return Path.Combine(Application.StartupPath, "Work", Guid.NewGuid().ToString("N"));
        }

        [Fact]
        public void FoldersAreMadeAndMeasured()
        {
            var dir = NewDir();
            // Given a file path, only the parent folders are created.
            NewC.CheckDownloadDir(Path.Combine(dir, "sub", "a.txt"));
            Assert.True(Directory.Exists(Path.Combine(dir, "sub")));

            File.WriteAllBytes(Path.Combine(dir, "a.bin"), new byte[10]);
            File.WriteAllBytes(Path.Combine(dir, "sub", "b.bin"), new byte[32]);
            // Sizes are summed through subfolders: 10 + 32 = 42.
            Assert.Equal(42, NewC.GetDirLength(dir));
        }

        [Fact]
        public void GetVerReadsAnAssemblysVersion()
        {
            var common = typeof(NewC).Assembly.GetName().Version;
            // Major and minor are joined as digits (version 1.24 gives 124). A missing file gives
            // int.MaxValue.
            Assert.Equal(int.Parse(common.Major + "" + common.Minor), NewC.GetVer(Path.Combine(Application.StartupPath, "Common.dll")));
            Assert.Equal(int.MaxValue, NewC.GetVer(Path.Combine(Application.StartupPath, "missing.dll")));
        }

        [Fact]
        public void KillProcessEndsOnlyTheNamedProcess()
        {
            var dir = NewDir();
            Directory.CreateDirectory(dir);
            // The short random tag makes the process names unique, so no other process on the
            // machine can match.
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8);
            var target = Start(dir, "kill" + tag);
            var bystander = Start(dir, "keep" + tag);
            try
            {
                // The upper-case name still stops the lower-case process, so matching ignores
                // case. The bystander shares the tag but survives, so the whole name must match.
                NewC.KillProcess("KILL" + tag);
                Assert.True(target.WaitForExit(5000));
                Assert.False(bystander.HasExited);
            }
            finally
            {
                if (!target.HasExited) target.Kill();
                bystander.Kill();
            }
        }

        private static Process Start(string dir, string name)
        {
            var path = Path.Combine(dir, name);
            // A renamed copy of sleep runs under the new name for 30 seconds. UseShellExecute is
            // off so the file is started directly.
            File.Copy("/bin/sleep", path);
            Process.Start("chmod", "+x " + path).WaitForExit();
            return Process.Start(new ProcessStartInfo(path, "30") { UseShellExecute = false });
        }

        [Fact]
        public void RegProtocolWritesTheEd2kHandler()
        {
            Assert.True(NewC.RegProtocol());
            using (var command = Registry.ClassesRoot.OpenSubKey(@"ed2k\shell\open\command"))
            {
                // The command key's default value holds the quoted program path followed by "%1".
                Assert.Equal("\"" + Application.ExecutablePath + "\" \"%1\"", command.GetValue(""));
            }
            // Called only to check that it does not throw.
            NewC.SetIEVer();
        }

        [Fact]
        public void SetLogAppendsToTheRecordFile()
        {
            // SetLog(77, 2, 3) writes to AV77_Type3_P2.log, so the second argument is the part and
            // the third is the type.
            var path = Path.Combine(Application.StartupPath, "Record", "AV77_Type3_P2.log");
            if (File.Exists(path)) File.Delete(path);

            NewC.SetLog(77, 2, 3, "first");
            NewC.SetLog(77, 2, 3, "second");

            var lines = File.ReadAllLines(path);
            // Each call appends one line that ends in " ERROR:" and the message.
            Assert.Equal(2, lines.Length);
            Assert.EndsWith(" ERROR:first", lines[0]);
            Assert.EndsWith(" ERROR:second", lines[1]);
        }
    }
}
