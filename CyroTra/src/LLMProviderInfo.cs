/*
 * Describes one LLM provider for JSON exchange: a numeric platform id, a base URL, and the paths
 * used to list models and to request chat completions.
 */
using Newtonsoft.Json;

namespace CyroTra
{
    public class LLMProviderInfo : JsonOperationModelBase<LLMProviderInfo>
    {
        [JsonProperty("platform_id")] public int PlatformId { get; set; }

        [JsonProperty("base_url")] public string BaseUrl { get; set; }

        [JsonProperty("endpoint_list_models")] public string EndpointListModels { get; set; }

        [JsonProperty("endpoint_chat_completion")] public string EndpointChatCompletion { get; set; }
    }
}
