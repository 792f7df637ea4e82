using Newtonsoft.Json;

namespace PellaRia
{
    /// <summary>
    /// Only All is supported. Selected and Auto are marked as not yet supported.
    /// </summary>
    public enum EnumProofreadingRangeMode
    {
        /// <summary>
        /// when call word content,if the draft has been checked,Just return the remaining part.
        /// </summary>
        All =0,
        /// <summary>
        /// 暂不支持
        /// </summary>
        Selected = 1,
        /// <summary>
        /// 暂不支持
        /// </summary>
        Auto,
    }

    #region
    /// <summary>
    /// One difference found by proofreading. The property names match the snake_case JSON fields.
    /// </summary>
    public class ProofreadingDiffItem
    {
        [JsonProperty(PropertyName = "position")]
        public int Position { get; set; }

        [JsonProperty(PropertyName = "diff_type")]
        public string DiffType { get; set; }

        [JsonProperty(PropertyName = "origin_text")]
        public string OriginText { get; set; }

        [JsonProperty(PropertyName = "diff_text")]
        public string DiffText { get; set; }

        [JsonProperty(PropertyName = "origin_len")]
        public int OriginLen { get; set; }

        [JsonProperty(PropertyName = "diff_len")]
        public int DiffLen { get; set; }
    }
    #endregion
}
