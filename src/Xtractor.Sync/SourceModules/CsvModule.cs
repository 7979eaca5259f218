/*
 * Reads employees from a CSV file whose columns are named by the mapping keyed Primary.
 * ReadEmployeeRows parses the whole file and finds the four mapped header columns. It returns each
 * non-blank data row as four values in the fixed order name, corporate email, personal email,
 * phone. GetEmployeeCorporateEmailList keeps only the emails. GetEmployeesDataList builds
 * dictionaries through ToEmployeesDataList, which ManualSourceModule shares. Each public read
 * reopens and reparses the file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Xtractor.DataModels.SourceAttributesModel;
using Xtractor.Logging;
using Xtractor.Utils;

namespace Xtractor.Sync.SourceModules
{
    class CsvModule : ISourceModule
    {
        private readonly string _csvFilePath;
        private readonly MappingAttributes _mappingAttributes;
        private readonly XtractorLogMessage _xtractorLogMessage;
        private readonly GenerateConsoleMessage _generateConsoleMessage;

        public CsvModule(CsvSourceAttributes sourceAttributes,
            XtractorLogMessage xtractorLogMessage, GenerateConsoleMessage generateConsoleMessage)
        {
            _csvFilePath = sourceAttributes.SourceSettings.CSVFilePath;
            // A configuration without a Primary mapping throws KeyNotFoundException here, at
            // construction.
            _mappingAttributes = sourceAttributes.MappingAttributes["Primary"];
            _xtractorLogMessage = xtractorLogMessage;
            _generateConsoleMessage = generateConsoleMessage;
        }

        public List<string> GetEmployeeCorporateEmailList()
        {
            _xtractorLogMessage.DebugLog(DebugMessage.GettingCorporateEmailList);
            _generateConsoleMessage.DebugOutputMessage(DebugMessage.GettingCorporateEmailList);
            List<string> corporateEmailList = new List<string>();
            foreach (string[] employeeValues in ReadEmployeeRows())
            {
                // Rows come trimmed and padded to four values, so an empty email means a blank
                // cell or a short row. Only the email is checked here, unlike in
                // ToEmployeesDataList.
                if (employeeValues[1].Length != 0)
                {
                    corporateEmailList.Add(employeeValues[1].ToLower());
                }
                else
                {
                    ReportMissingAttributes(employeeValues[0], _xtractorLogMessage, _generateConsoleMessage);
                }
            }
            return corporateEmailList;
        }

        public List<Dictionary<string, string>> GetEmployeesDataList()
        {
            _xtractorLogMessage.DebugLog(DebugMessage.GettingEmployeeData);
            _generateConsoleMessage.DebugOutputMessage(DebugMessage.GettingEmployeeData);
            return ToEmployeesDataList(ReadEmployeeRows(), _xtractorLogMessage, _generateConsoleMessage);
        }

        public void ShowEmployeeData(List<Dictionary<string, string>> employeeDatalist)
        {
            Console.WriteLine("Found Users Data:");
            foreach (Dictionary<string, string> employeeDetails in employeeDatalist)
            {
                // The keys are the ones ToEmployeesDataList writes; a dictionary lacking one
                // throws KeyNotFoundException.
                Console.WriteLine($"|-->Corporate Email: {employeeDetails["Corporate Email"]}" +
                                  $"\n\t\t|--> Full Name: {employeeDetails["Full Name"]}" +
                                  $"\n\t\t|--> Personal Email: {employeeDetails["Personal Email"]}" +
                                  $"\n\t\t|--> Phone Number: {employeeDetails["Phone Number"]}");
            }
        }

        // Each row holds Full Name, Corporate Email, Personal Email and Phone Number, in that order;
        // a row lacking one of them is reported and skipped.
        internal static List<Dictionary<string, string>> ToEmployeesDataList(IEnumerable<string[]> employeeRows,
            XtractorLogMessage xtractorLogMessage, GenerateConsoleMessage generateConsoleMessage)
        {
            List<Dictionary<string, string>> employeeList = new List<Dictionary<string, string>>();
            foreach (string[] employeeValues in employeeRows)
            {
                if (employeeValues.Any(string.IsNullOrWhiteSpace))
                {
                    ReportMissingAttributes(employeeValues[0], xtractorLogMessage, generateConsoleMessage);
                    continue;
                }
                // Every value is trimmed; all except the phone number are also lowercased.
                employeeList.Add(new Dictionary<string, string>()
                {
                    { "Full Name", employeeValues[0].Trim().ToLower() },
                    { "Corporate Email", employeeValues[1].Trim().ToLower() },
                    { "Personal Email", employeeValues[2].Trim().ToLower() },
                    { "Phone Number", employeeValues[3].Trim() }
                });
            }
            return employeeList;
        }

        private static void ReportMissingAttributes(string userName,
            XtractorLogMessage xtractorLogMessage, GenerateConsoleMessage generateConsoleMessage)
        {
            xtractorLogMessage.FailureLog(FailureMessage.EmployeeAttributesNotFound, $"User Name: {userName}");
            generateConsoleMessage.FailureOutputMessage(FailureMessage.EmployeeAttributesNotFound, $"User Name: {userName}");
        }

        private List<string[]> ReadEmployeeRows()
        {
            if (!File.Exists(_csvFilePath))
                throw new FileNotFoundException($"CSV File Location: {_csvFilePath}", _csvFilePath);

            List<List<string>> records = ParseCsv(File.ReadAllText(_csvFilePath));
            // The first record is the header. Its names are trimmed, then matched exactly and
            // case-sensitively by IndexOf. An empty file yields an empty header, which fails the
            // check below.
            List<string> header = records.FirstOrDefault()?.Select(column => column.Trim()).ToList() ?? new List<string>();
            // The indexes follow the fixed field order, whatever the file's column order. Example:
            // header Phone,Mail,Name,Personal mapped Name, Mail, Personal, Phone gives [2,1,3,0].
            int[] columnIndexes = new[]
            {
                _mappingAttributes.Name, _mappingAttributes.CorporateEmail,
                _mappingAttributes.PersonalEmail, _mappingAttributes.PhoneNumber
            }.Select(column => header.IndexOf(column)).ToArray();
            // Any mapped column missing from the header rejects the whole file.
            if (columnIndexes.Contains(-1))
                throw new InvalidCsvFile($"CSV File Location: {_csvFilePath}");

            _xtractorLogMessage.SuccessLog(SuccessMessage.FileFound, $"CSV File Location: {_csvFilePath}");
            _generateConsoleMessage.SuccessOutputMessage(SuccessMessage.FileFound, $"CSV File Location: {_csvFilePath}");
            // Skips the header and any row whose fields are all blank, such as a trailing empty
            // line. A short row gets empty strings for the missing columns, and the callers then
            // report it.
            return records.Skip(1)
                .Where(record => record.Any(value => !string.IsNullOrWhiteSpace(value)))
                .Select(record => columnIndexes
                    .Select(index => index < record.Count ? record[index].Trim() : "").ToArray())
                .ToList();
        }

        /// <summary>
        /// Splits text into records of fields. A quote starts a quoted section, even in the middle
        /// of a field, and a doubled quote inside one stands for a single quote. Commas and
        /// newlines inside quotes stay in the field. Outside quotes, \r is dropped, so CRLF and LF
        /// endings both work. Example: the lines a,"b,c" and x give the records (a | b,c) and (x).
        /// </summary>
        private static List<List<string>> ParseCsv(string csvText)
        {
            List<List<string>> records = new List<List<string>>();
            List<string> record = new List<string>();
            StringBuilder field = new StringBuilder();
            bool quoted = false;
            for (int position = 0; position < csvText.Length; position++)
            {
                char character = csvText[position];
                if (quoted)
                {
                    if (character != '"')
                        field.Append(character);
                    else if (position + 1 < csvText.Length && csvText[position + 1] == '"')
                        field.Append(csvText[++position]);
                    else
                        quoted = false;
                }
                else if (character == '"')
                    quoted = true;
                else if (character == ',' || character == '\n')
                {
                    record.Add(field.ToString());
                    field.Clear();
                    if (character == '\n')
                    {
                        records.Add(record);
                        record = new List<string>();
                    }
                }
                else if (character != '\r')
                    field.Append(character);
            }
            // Keeps a last record that lacks a closing newline. Text ending in a newline adds
            // nothing here, and empty text gives no records.
            if (field.Length != 0 || record.Count != 0)
            {
                record.Add(field.ToString());
                records.Add(record);
            }
            return records;
        }
    }
}
