/*
 * Models the JSON for personal knowledge bases: KnowledgeDBList is a list response with status
 * fields around KnowledgeDBDataList entries, and the request types carry dataset ids plus the
 * source, API URL and key used to reach them.
 */
using System.Collections.Generic;
using Newtonsoft.Json;



namespace CyroTra
{
    public class KnowledgeDBList : JsonOperationModelBase<KnowledgeDBList>
    {
        [JsonProperty("base")] public List<KnowledgeDBDataList> KnowledgeBaseList { get; set; } = new List<KnowledgeDBDataList>();

        /// <summary>
        /// Mapped to the key Status with a capital S, unlike the lowercase code and msg keys beside
        /// it.
        /// </summary>
        [JsonProperty("Status")]
        public int statuscode;

        [JsonProperty("code")]
        public int code;

        [JsonProperty("msg")]
        public string msg;

        /// <summary>
        /// The null-conditional call does nothing when JSON set the list to null, and clearing in
        /// place empties the list for any other holder of the same reference.
        /// </summary>
        public void ClearBaseList()
        {
            KnowledgeBaseList?.Clear();
        }
    }

    public class KnowledgeDBDataList : JsonOperationModelBase<KnowledgeDBDataList>
    {
        [JsonProperty("id")] public int ID { get; set; }

        [JsonProperty("dataset_id")] public string DatasetID { get; set; }

        [JsonProperty("name")] public string Name { get; set; }

        [JsonProperty("description")] public string Description { get; set; }

        [JsonProperty("source")] public string Source { get; set; }

        [JsonProperty("document_count")] public int DocumentCount { get; set; }

        [JsonProperty("word_count")] public int WordCount { get; set; }

        [JsonProperty("create_time")] public ulong CreateTime { get; set; }
        [JsonProperty("update_time")] public ulong UpdateTime { get; set; }
        [JsonProperty("indexing_technique")] public string IndexingTechnique { get; set; }

        /// <summary>
        /// Typed as string, so the backend must send this as a JSON string; a nested object under
        /// this key fails deserialization.
        /// </summary>
        [JsonProperty("retrieval_model_dict")] public string RetrievalModelDict { get; set; }
    }

    public class ReqConversationDataSetID
    {
        [JsonProperty("dataset_ids")] public List<string> DataSetIDs { get; set; }

    }

    public class ReqConvPersonalKnowledge
    {
        [JsonProperty("dataset_ids")] public List<string> DataSetIDs { get; set; }

        [JsonProperty("dataset_map")] public Dictionary<string,ReqConvPersonalKnowledgeDataSetMap> DataSetMap { get; set; }

        [JsonProperty("source")] public string Source { get; set; } = "";

        [JsonProperty("api_url")] public string ApiUrl { get; set; } = "";

        [JsonProperty("api_key")] public string ApiKey { get; set; } = "";

        /// <summary>
        /// A request that never sets it sends 3.
        /// </summary>
        [JsonProperty("top_k")] public int TopK { get; set; } = 3;
    }

    public class ReqConvPersonalKnowledgeDataSetMap
    {
        [JsonProperty("dataset_id")] public string DataSetID { get; set; }
        [JsonProperty("name")] public string Name { get; set; }
        [JsonProperty("indexing_technique")] public string IndexingTechnique { get; set; }

        [JsonProperty("retrieval_model_dict")] public string RetrievalModelDict { get; set; }
    }


    public class ReqDatasetsPersonal
    {
        [JsonProperty("source")] public string Source { get; set; } = "";
        [JsonProperty("api_url")] public string ApiUrl { get; set; } = "";
        /// <summary>
        /// Same source, api_url and api_key keys and empty defaults as ReqConvPersonalKnowledge.
        /// </summary>
        [JsonProperty("api_key")] public string ApiKey { get; set; } = "";

    }
}
