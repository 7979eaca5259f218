/*
 * Checks that the auto-sync commands keep exactly one crontab entry for a configuration. Install
 * and stop leave it commented out, start uncomments it and unload removes it, while other crontab
 * lines stay in place. The constructor saves the user's crontab and replaces it with one known
 * line, and Dispose writes the saved text back.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace Xtractor.Tests
{
    public class AutoSyncTests : TestFolder
    {
        private const string OtherLine = "30 2 * * * echo kept-by-xtractor-tests";
        private readonly string _savedCrontab;

        public AutoSyncTests()
        {
            // Only standard output is returned, so a user who has no crontab is saved as an empty
            // string.
            _savedCrontab = Crontab("-l", null);
            File.WriteAllText("ad.config",
                "serverName: http://127.0.0.1:5000\nsourceType: ActiveDirectory\nsourceAttributes:\n" +
                "  sourceSettings:\n    domain: example.com\n    distinguishedName: ''\n" +
                "  autoSyncAttributes:\n    autoSyncType: interval\n    autoSyncOption: false\n    interval: 3\n");
            Crontab("-", OtherLine + "\n");
        }

        public override void Dispose()
        {
            Crontab("-", _savedCrontab);
            base.Dispose();
        }

        private static string Crontab(string arguments, string standardInput)
        {
            var startInfo = new ProcessStartInfo("crontab", arguments)
            {
                UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            using (var process = Process.Start(startInfo))
            {
                // Closing standard input marks its end, which crontab - needs before it installs
                // the table.
                process.StandardInput.Write(standardInput ?? "");
                process.StandardInput.Close();
                // Output is read before waiting for exit, so the child never blocks on a full
                // pipe.
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }

        /// <summary>
        /// Empty lines, including the one after the final newline, are dropped before comparing.
        /// </summary>
        private static string[] CrontabLines() => Crontab("-l", null).Split('\n').Where(line => line != "").ToArray();

        [Fact]
        public void InstallStartStopUnloadKeepOneEntryAndTheOtherLines()
        {
            string entry = $"0 */3 * * * cd \"{Folder}\" && mono \"{Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Xtractor.exe")}\" " +
                           $"update -f \"{Path.Combine(Folder, "ad.config")}\"";

            PlatformFixture.RunXtractor(Folder, "auto-sync -f ad.config install");
            Assert.Equal(new[] { OtherLine, "#" + entry }, CrontabLines());

            PlatformFixture.RunXtractor(Folder, "auto-sync -f ad.config start");
            Assert.Equal(new[] { OtherLine, entry }, CrontabLines());

            PlatformFixture.RunXtractor(Folder, "auto-sync -f ad.config stop");
            Assert.Equal(new[] { OtherLine, "#" + entry }, CrontabLines());

            // Installing a second time leaves the single commented entry in place rather than
            // adding another.
            PlatformFixture.RunXtractor(Folder, "auto-sync -f ad.config install");
            Assert.Equal(new[] { OtherLine, "#" + entry }, CrontabLines());

            PlatformFixture.RunXtractor(Folder, "auto-sync -f ad.config unload");
            Assert.Equal(new[] { OtherLine }, CrontabLines());
        }
    }
}
