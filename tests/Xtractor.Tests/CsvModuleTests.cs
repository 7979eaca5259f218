/*
 * Reads users from CSV files through CsvModule, using a Primary mapping to bracketed column
 * headers. The tests check which rows become employees, how values are normalised and which
 * exceptions bad input raises.
 */
using System.Collections.Generic;
using System.IO;
using Xtractor.DataModels.SourceAttributesModel;
using Xtractor.Logging;
using Xtractor.Sync.SourceModules;
using Xtractor.Utils;
using Xunit;

namespace Xtractor.Tests
{
    public class CsvModuleTests : TestFolder
    {
        private static CsvModule CsvModuleFor(string csvFilePath)
        {
            // The headers take the form [dataset] field, the same form as the template header that
            // init writes.
            var sourceAttributes = new CsvSourceAttributes
            {
                SourceSettings = new CsvSourceSettings { CSVFilePath = csvFilePath },
                MappingAttributes = new Dictionary<string, MappingAttributes>
                {
                    {
                        "Primary", new MappingAttributes
                        {
                            Name = "[Primary] Full Name", CorporateEmail = "[Primary] Corporate Email",
                            PersonalEmail = "[Primary] Personal Email", PhoneNumber = "[Primary] Phone Number"
                        }
                    }
                }
            };
            return new CsvModule(sourceAttributes, new XtractorLogMessage(), new GenerateConsoleMessage());
        }

        [Fact]
        public void ReadsUsersAndSkipsARowLackingAValue()
        {
            // The columns come in a different order from the mapping, so they must be found by
            // header. The quoted "Doe, Jane" keeps its comma, and lines end in CR LF.
            File.WriteAllText("users.csv",
                "[Primary] Phone Number,[Primary] Full Name,[Primary] Corporate Email,[Primary] Personal Email\r\n" +
                "555-0100,\"Doe, Jane\",Jane@Acme.example,jane@mail.example\r\n" +
                "555-0101,John Roe,john@acme.example,\r\n");
            var csvModule = CsvModuleFor("users.csv");

            var employees = csvModule.GetEmployeesDataList();

            // John's row has no personal email, so it is left out here, yet his corporate email is
            // still listed below.
            var employee = Assert.Single(employees);
            Assert.Equal("doe, jane", employee["Full Name"]);
            Assert.Equal("jane@acme.example", employee["Corporate Email"]);
            Assert.Equal("jane@mail.example", employee["Personal Email"]);
            Assert.Equal("555-0100", employee["Phone Number"]);
            Assert.Equal(new[] { "jane@acme.example", "john@acme.example" }, csvModule.GetEmployeeCorporateEmailList());
        }

        [Fact]
        public void CsvWithoutTheMappedColumnsIsInvalidAndAMissingOneIsNotFound()
        {
            File.WriteAllText("other.csv", "name,email\nJane,jane@acme.example\n");

            Assert.Throws<InvalidCsvFile>(() => CsvModuleFor("other.csv").GetEmployeesDataList());
            // A missing file surfaces as FileNotFoundException rather than InvalidCsvFile.
            Assert.Throws<FileNotFoundException>(() => CsvModuleFor("missing.csv").GetEmployeeCorporateEmailList());
        }
    }
}
