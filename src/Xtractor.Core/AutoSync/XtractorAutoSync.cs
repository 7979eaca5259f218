/*
 * Manages a line in the current user's crontab that runs this assembly under mono with update -f
 * on the configuration file, every Interval hours, from the current directory. The constructor
 * builds the command and the entry. AutoSyncInstaller drops every matching line and, when
 * installing, appends the entry commented out. AutoSyncService rewrites the matching lines with or
 * without the leading #. Each change reads the whole crontab with crontab -l and writes it back
 * through crontab -, so other lines are kept.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xtractor.Configuration;
using Xtractor.DataModels.SourceAttributesModel;

namespace Xtractor.AutoSync
{
    // Keeps the auto-sync entry in the user's crontab: `update -f <configuration>` every `interval` hours,
    // run from the folder the command was given in. A stopped entry stays in the crontab, commented out.
    internal class XtractorAutoSync
    {
        private const string StoppedPrefix = "#";
        private readonly string _cronCommand;
        private readonly string _cronEntry;

        internal XtractorAutoSync(string configFilePath)
        {
            AutoSyncAttributes autoSyncAttributes =
                new ParseConfiguration<ActiveDirectorySourceAttributes>(configFilePath).SourceAttributes.AutoSyncAttributes;
            string xtractorLocation = typeof(XtractorAutoSync).Assembly.Location;
            // Lines are matched by this command suffix, so the same configuration run from another
            // folder or another assembly location counts as a different entry.
            _cronCommand = $"cd \"{Directory.GetCurrentDirectory()}\" && mono \"{xtractorLocation}\" " +
                           $"update -f \"{Path.GetFullPath(configFilePath)}\"";
            _cronEntry = $"0 */{autoSyncAttributes.Interval} * * * {_cronCommand}";
        }

        internal void AutoSyncInstaller(bool install)
        {
            // IsAutoSyncEntry matches on the line's end, ignoring a leading #. Removing matches
            // first therefore keeps repeated installs to one entry, and uninstall removes both
            // started and stopped entries.
            List<string> crontabLines = ReadCrontab().Where(line => !IsAutoSyncEntry(line)).ToList();
            if (install)
                crontabLines.Add(StoppedPrefix + _cronEntry);
            WriteCrontab(crontabLines);
            Console.WriteLine(install
                ? $"Auto-Sync installed (stopped): {_cronEntry}"
                : $"Auto-Sync unloaded: {_cronCommand}");
        }

        internal void AutoSyncService(bool start)
        {
            List<string> crontabLines = ReadCrontab();
            if (!crontabLines.Any(IsAutoSyncEntry))
            {
                Console.WriteLine("Auto-Sync is not installed. Install it first: auto-sync -f <configuration> install");
                return;
            }
            // Every matching line is replaced with the current _cronEntry, so a changed Interval
            // in the configuration takes effect on the next start or stop.
            WriteCrontab(crontabLines
                .Select(line => IsAutoSyncEntry(line) ? (start ? "" : StoppedPrefix) + _cronEntry : line).ToList());
            Console.WriteLine(start ? $"Auto-Sync started: {_cronEntry}" : $"Auto-Sync stopped: {_cronEntry}");
        }

        private bool IsAutoSyncEntry(string crontabLine)
        {
            return crontabLine.EndsWith(_cronCommand);
        }

        private static List<string> ReadCrontab()
        {
            string crontab = RunCrontab("-l", null, out int exitCode);
            // `crontab -l` fails when the user has no crontab yet: that is an empty one.
            return exitCode == 0
                ? crontab.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries).ToList()
                : new List<string>();
        }

        private static void WriteCrontab(List<string> crontabLines)
        {
            // Each line gets its own newline, the last one included. An empty list writes an empty
            // crontab.
            RunCrontab("-", string.Concat(crontabLines.Select(line => line + "\n")), out int exitCode);
            if (exitCode != 0)
                throw new UnauthorizedAccessException("The crontab could not be written.");
        }

        private static string RunCrontab(string arguments, string standardInput, out int exitCode)
        {
            var startInfo = new ProcessStartInfo("crontab", arguments)
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            using (Process crontabProcess = Process.Start(startInfo))
            {
                // Stdin is closed right after writing, even for -l, so crontab sees end of input.
                // Stderr is read and discarded.
                crontabProcess.StandardInput.Write(standardInput ?? "");
                crontabProcess.StandardInput.Close();
                string output = crontabProcess.StandardOutput.ReadToEnd();
                crontabProcess.StandardError.ReadToEnd();
                crontabProcess.WaitForExit();
                exitCode = crontabProcess.ExitCode;
                return output;
            }
        }
    }
}
