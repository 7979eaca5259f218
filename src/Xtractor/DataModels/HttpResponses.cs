/*
 * JSON shapes of server responses, mapped from snake_case names by System.Text.Json.
 * HttpSuccessResponse<T> wraps a payload under data. OrganizationDataset lists datasets, and
 * EmployeeStatusData carries is_active and osm_status.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Xtractor.DataModels
{
    internal class HttpSuccessResponse<T>
    {
        [JsonPropertyName("data")]
        public T Data { get; set; }
    }

    internal class HttpFailureResponse
    {
        [JsonPropertyName("user_error")]
        public string UserError { get; set; }
    }

    internal class OrganizationDataset
    {
        [JsonPropertyName("datasets")]
        public List<Datasets> Datasets { get; set; }
    }

    internal class EmployeeStatusData
    {
        [JsonPropertyName("is_active")]
        public bool IsActive { get; set; }

        [JsonPropertyName("osm_status")]
        public string OsmStatus { get; set; }
    }
}
