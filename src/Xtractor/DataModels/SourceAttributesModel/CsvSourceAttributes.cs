/*
 * The CSV source section: the file path and name-keyed mappings, of which CsvModule uses the one
 * keyed Primary.
 */
using System.Collections.Generic;

namespace Xtractor.DataModels.SourceAttributesModel
{
    internal class CsvSourceAttributes
    {
        public CsvSourceSettings SourceSettings { get; set; }
        public Dictionary<string, MappingAttributes> MappingAttributes { get; set; }
    }

    internal class CsvSourceSettings
    {
        public string CSVFilePath { get; set; }
    }
}
