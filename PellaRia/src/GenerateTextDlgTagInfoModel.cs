/*
 * Declares plain data shapes for the add-in and its text services. These cover original-text info
 * and diff results for proofreading, optimization and continuation, plus position records for
 * paragraphs and tables, and small carriers for macro events, table metrics and object ranges. The
 * API-facing classes use Newtonsoft JsonProperty attributes, which map their snake_case JSON keys
 * onto PascalCase properties. The remaining classes have no attributes, so they keep their
 * property names when serialized. The diff results nest two dictionaries, one raw and one merged,
 * each mapping an integer key to a list of DiffBoxItemContext.
 */
using Newtonsoft.Json;

using CyroTra;

using Serilog;

using System;
using System.Collections.Generic;
using System.Windows.Forms;

using WF = System.Windows.Forms;


namespace PellaRia
{
    #region API返回信息结构
    public class TextGenerationOriginalTextInfo
    {
        [JsonProperty("text")]
        public string Text { get; set; } //原文
        [JsonProperty("start_text")]
        public string StartText { get; set; } //开头文本
        [JsonProperty("tail_text")]
        public string TailText { get; set; } //结尾文本
        /// <summary>
        /// TextLen is its own JSON field, and nothing here ties it to Text.Length.
        /// </summary>
        [JsonProperty("text_len")]
        public int TextLen { get; set; } //原文长度
    }

    #region 关于文档的变更检测相关
    internal class ParagraphElement
    {
        public string Type { get; set; }  // "paragraph"
        public int Start { get; set; }    // 开始位置（插入符位置）
        public int End { get; set; }      // 结束位置（插入符位置）
        public string Text { get; set; }
    }

    internal class TableElement
    {
        public string Type { get; set; }  // "table"
        public int Start { get; set; }    // 表格起始位置
        public int End { get; set; }      // 表格结束位置
        public int Length { get; set; }   // 表格长度（字符数）
    }

    internal class ParagraphPosition
    {
        public int Start { get; set; }  // 段落起始位置
        public int End { get; set; }    // 段落结束位置
        public string Text { get; set; } // 仅用于调试，可选
    }
    #endregion
    #endregion
    #region 文字处理前端共享数据结构
    /// <summary>
    /// Describes one change reported by the proofreading or optimization service. Position is read
    /// according to DiffType. OriginLen and DiffLen travel next to the two texts rather than being
    /// computed from them.
    /// </summary>
    public class DiffBoxItemContext
    {
        [JsonProperty("position")]
        public int Position { get; set; } //在原文中的位置，如果是delete格式的则表示被删除，如果是change格式的则表示被替换， 如果是insert格式的则表示插入位置

        [JsonProperty("diff_type")]
        public string DiffType { get; set; } // (delete/change/insert)

        [JsonProperty("origin_text")]
        public string OriginText { get; set; } //原文

        [JsonProperty("diff_text")]
        public string DiffText { get; set; } //修改后的文本

        [JsonProperty("origin_len")]
        public int OriginLen { get; set; } //原文长度

        [JsonProperty("diff_len")]
        public int DiffLen { get; set; } //修改后的文本长度
    }
    public class ProofreadingClientFunctionsDiffData
    {
        [JsonProperty("original_text_info")]
        public TextGenerationOriginalTextInfo OriginalTextInfo { get; set; }
        /// <summary>
        /// Newtonsoft writes the integer keys of these dictionaries as JSON property names, i.e.
        /// strings such as "0", and parses them back to int on reading. A non-numeric key in
        /// incoming JSON makes deserialization fail.
        /// </summary>
        [JsonProperty("diff_boxes")]
        public Dictionary<int, List<DiffBoxItemContext>> DiffBoxes { get; set; }

        [JsonProperty("merged_diff_boxes")]
        public Dictionary<int, List<DiffBoxItemContext>> MergedDiffBoxes { get; set; }

    }
    public class ArticleOptimizationClientFunctionsResult
    {
        [JsonProperty("optimized_text")]
        public string OptimizedText { get; set; }

        [JsonProperty("optimized_diff_markdown")]
        public string OptimizedDiffMarkdown { get; set; }

        [JsonProperty("report")]
        public string Report { get; set; }

        [JsonProperty("diff_boxes")]
        public Dictionary<int, List<DiffBoxItemContext>> DiffBoxes { get; set; }

        [JsonProperty("merged_diff_boxes")]
        public Dictionary<int, List<DiffBoxItemContext>> MergedDiffBoxes { get; set; }
    }

    public class ArticleContinuationClientFunctionsResult
    {
        [JsonProperty("continuation_text")]
        public string ContinuationText { get; set; }
    }

    /// <summary>
    /// Holds the same two diff dictionaries but without JsonProperty names. Any Newtonsoft
    /// serialization of this class therefore uses DiffBoxes and MergedDiffBoxes instead of the
    /// snake_case keys of the API classes.
    /// </summary>
    public class ArticleProofreadingLocalData
    {
        public Dictionary<int, List<DiffBoxItemContext>> DiffBoxes { get; set; }

        public Dictionary<int, List<DiffBoxItemContext>> MergedDiffBoxes { get; set; }
    }

    /// <summary>
    /// 段落修订前的原始参数
    /// </summary>
    public class ParagraphsOriginalXmlInfo
    {
        public string BackupMode { get; set; }
        public List<string> ParagraphsTextList { get; set; }
    }

    /// <summary>
    /// 宏执行事件参数
    /// </summary>
    public class MacrosExecutedEventArgs : EventArgs
    {
        public EnumMacroCallbackDataType DataType { get; set; }
        /// <summary>
        /// Data is typed as object, so handlers must cast it, and DataType is the only field passed
        /// alongside it.
        /// </summary>
        public object Data { get; set; }
    }

    /// <summary>
    /// 表格信息结构体
    /// </summary>
    public class DocumentTableInfo
    {
        public int TableIndex { get; set; }
        public int RowCount { get; set; }
        public int ColumnCount { get; set; }
        public int RangeStart { get; set; }
        public int RangeEnd { get; set; }
        public int ParagraphStart { get; set; }
        public int ParagraphEnd { get; set; }
    }

    /// <summary>
    /// 文档对象范围信息结构体
    /// </summary>
    public struct ObjectRangeInfo
    {
        /// <summary>
        /// ObjectRangeInfo is a struct, so assigning it or reading it out of a list yields a copy.
        /// Changing Start or End on that copy leaves the stored value untouched.
        /// </summary>
        public int Start { get; set; }
        public int End { get; set; }
        public bool IsDocRange { get; set; }
        public string ObjectType { get; set; }
        public object ExtraData { get; set; }
    }
    #endregion
}
