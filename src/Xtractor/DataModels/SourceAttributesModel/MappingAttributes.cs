/*
 * The source's column names for the four employee fields that CsvModule extracts.
 */
namespace Xtractor.DataModels.SourceAttributesModel
{
    internal class MappingAttributes
    {
        public string Name { get; set; }
        public string CorporateEmail { get; set; }
        public string PersonalEmail { get; set; }
        public string PhoneNumber { get; set; }
    }
}
