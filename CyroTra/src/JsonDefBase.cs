/*
 * Provides a Newtonsoft-based ToJson and a constrained FromJson for the request and response
 * models; ToJson serializes the object's runtime type, so subclass properties are included.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace CyroTra
{
    public class RespLLMModelNameListModel
    {
        [JsonProperty("models")]
        public List<string> Models { get; set; }
    }

    public class JsonOperationModelBase<T>
    {
        public string ToJson()
        {
            return JsonConvert.SerializeObject(this);
        }

        public static TModel FromJson<TModel>(string json)   where TModel : JsonOperationModelBase<T>
        {
            return JsonConvert.DeserializeObject<TModel>(json);
        }
    }
}
