/*
 * Reads employees from the console with McMaster's Prompt, looping until a blank corporate email
 * is entered. Detail rows are built in the order name, corporate email, personal email, phone and
 * passed through CsvModule.ToEmployeesDataList. Typed input is therefore trimmed, lowercased and
 * checked like a CSV row.
 */
using System.Collections.Generic;
using McMaster.Extensions.CommandLineUtils;
using Xtractor.Logging;
using Xtractor.Utils;

namespace Xtractor.Sync.SourceModules
{
    // The -m source: the users are typed in at the console.
    class ManualSourceModule : ISourceModule
    {
        private const string CorporateEmailPrompt = "Corporate Email (leave empty to finish):";
        private readonly XtractorLogMessage _xtractorLogMessage;
        private readonly GenerateConsoleMessage _generateConsoleMessage;

        public ManualSourceModule(XtractorLogMessage xtractorLogMessage, GenerateConsoleMessage generateConsoleMessage)
        {
            _xtractorLogMessage = xtractorLogMessage;
            _generateConsoleMessage = generateConsoleMessage;
        }

        public List<string> GetEmployeeCorporateEmailList()
        {
            _xtractorLogMessage.DebugLog(DebugMessage.GettingCorporateEmailList);
            _generateConsoleMessage.DebugOutputMessage(DebugMessage.GettingCorporateEmailList);
            List<string> corporateEmailList = new List<string>();
            string corporateEmail;
            // The assignment in the condition reads one entry per pass. An empty or whitespace
            // entry ends the loop and is not added. Emails are only trimmed and lowercased, with
            // no other check.
            while (!string.IsNullOrWhiteSpace(corporateEmail = Prompt.GetString(CorporateEmailPrompt)))
            {
                corporateEmailList.Add(corporateEmail.Trim().ToLower());
            }
            return corporateEmailList;
        }

        public List<Dictionary<string, string>> GetEmployeesDataList()
        {
            _xtractorLogMessage.DebugLog(DebugMessage.GettingEmployeeData);
            _generateConsoleMessage.DebugOutputMessage(DebugMessage.GettingEmployeeData);
            List<string[]> employeeRows = new List<string[]>();
            string corporateEmail;
            while (!string.IsNullOrWhiteSpace(corporateEmail = Prompt.GetString(CorporateEmailPrompt)))
            {
                // These prompts accept anything, blanks included. A blank answer makes
                // ToEmployeesDataList report the entry under its full name and skip it.
                string fullName = Prompt.GetString("Full Name:");
                string personalEmail = Prompt.GetString("Personal Email:");
                string phoneNumber = Prompt.GetString("Phone Number:");
                employeeRows.Add(new[] { fullName, corporateEmail, personalEmail, phoneNumber });
            }
            return CsvModule.ToEmployeesDataList(employeeRows, _xtractorLogMessage, _generateConsoleMessage);
        }

        public void ShowEmployeeData(List<Dictionary<string, string>> employeeDatalist)
        {
            // Prints only the count, not the data, unlike CsvModule.
            _generateConsoleMessage.DebugOutputMessage(DebugMessage.ShowEmployeeInfo, $"Users typed in: {employeeDatalist.Count}");
        }
    }
}
