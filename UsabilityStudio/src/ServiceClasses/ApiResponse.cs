/*
 * Maps the JSON keys success, data and error onto a flag, an untyped payload and an error text.
 */
using Newtonsoft.Json;

namespace UsabilityStudio.ServiceClasses
{
    public class ApiResponse
    {
        [JsonProperty("success")]
        public bool IsSuccess { get; set; }
        [JsonProperty("data")]
        public object dataObject { get; set; }
        [JsonProperty("error")]
        public string errorString { get; set; }
    }
}
