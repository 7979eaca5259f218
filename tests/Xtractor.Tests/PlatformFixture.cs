using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Xtractor.Tests
{
    // Runs `Xtractor.exe init` once, in a terminal of its own (Prompt.GetPassword needs one under Mono), against the
    // EvtaVo stand-in that tests/run starts: it writes x.config for the CSV source, the key pair and the CSV template.
    public class PlatformFixture : IDisposable
    {
        internal const string AccessToken = "YUKZV74wFkfJ35zlg_6bEFB3UwYMPzGYrK8t_cJiicp";
        internal const string OrganizationId = "8f14e45f-ceea-4e7a-9c6b-2f1d0a7e3b51";
        internal static readonly string ServerUrl = Environment.GetEnvironmentVariable("EVTAVO_URL") ?? "http://127.0.0.1:5080";
        internal readonly string Folder = Path.Combine(Path.GetTempPath(), "xtractor-platform-" + Guid.NewGuid().ToString("N"));
        internal readonly string InitOutput;

        public PlatformFixture()
        {
            Directory.CreateDirectory(Folder);
            // Each "\r" is an Enter typed at the terminal, and the answers follow init's prompts
            // in order.
            InitOutput = RunXtractor(Folder, "init -f x.config",
                $"{ServerUrl}\r{AccessToken}\r{OrganizationId}\ry\racme\ry\r4\ry\r\r");
        }

        // Runs Xtractor.exe in `folder`, in a terminal, with `answers` typed in; returns what it printed.
        internal static string RunXtractor(string folder, string arguments, string answers = "")
        {
            string xtractor = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Xtractor.exe");
            // `script -qec ... /dev/null` runs the command under a pseudo-terminal, exits with its
            // exit code and discards the transcript file. The returned output therefore also holds
            // the terminal's echo of the answers.
            var startInfo = new ProcessStartInfo("script", $"-qec \"mono '{xtractor}' {arguments}\" /dev/null")
            {
                UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true,
                WorkingDirectory = folder
            };
            using (var process = Process.Start(startInfo))
            {
                process.StandardInput.Write(answers);
                process.StandardInput.Flush();
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }

        public void Dispose()
        {
            // This deletes the folder and everything the tests wrote into it.
            Directory.Delete(Folder, true);
        }
    }

    /// <summary>
    /// Init runs once for all tests in the Platform collection, which share its folder and platform
    /// state.
    /// </summary>
    [CollectionDefinition("Platform")]
    public class PlatformCollection : ICollectionFixture<PlatformFixture>
    {
    }
}
