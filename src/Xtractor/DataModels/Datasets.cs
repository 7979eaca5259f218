using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Serialization;

namespace Xtractor.DataModels
{
    internal class Datasets
    {
        [JsonPropertyName("public_id")]
        public string PublicId { get; set; }

        [JsonPropertyName("name")]
        public string Name { get; set; }

        [JsonPropertyName("fields")]
        public List<string> Fields { get; set; }

        // The employee's values for this dataset's fields, in their order: the content that is signed.
        internal string Format(Dictionary<string, string> employee)
        {
            return string.Join("|", Fields.Select(field => employee[field]));
        }
    }
}
