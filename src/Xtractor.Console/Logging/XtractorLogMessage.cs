/*
 * Appends one line per event to xtractor.log, a path relative to the current directory. Each line
 * carries the level, the local time and the event name, plus an optional detail after a pipe.
 */
using System;
using System.IO;

namespace Xtractor.Logging
{
    internal class XtractorLogMessage
    {
        private const string LogFilePath = "xtractor.log";

        internal void SuccessLog(SuccessMessage successMessage, string message = null)
        {
            WriteLog("Success", successMessage.ToString(), message);
        }

        internal void DebugLog(DebugMessage debugMessage, string message = null)
        {
            WriteLog("Debug", debugMessage.ToString(), message);
        }

        internal void ErrorLog(ErrorMessage errorMessage, string message = null)
        {
            WriteLog("Error", errorMessage.ToString(), message);
        }

        internal void FailureLog(FailureMessage failureMessage, string message = null)
        {
            WriteLog("Failure", failureMessage.ToString(), message);
        }

        private static void WriteLog(string kind, string logMessage, string message)
        {
            string line = $"[{kind}] {DateTime.Now} --> {logMessage}";
            // AppendAllText creates the file when it is absent and reopens it on every call.
            // Example: [Error] <time> --> InvalidCsvFile | CSV File Location: x.csv.
            File.AppendAllText(LogFilePath, (message == null ? line : $"{line} | {message}") + Environment.NewLine);
        }
    }
}
