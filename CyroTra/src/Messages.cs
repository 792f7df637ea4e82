/*
 * Defines the JSON shapes of a chat exchange with the AI backend. A RoleChatMessageModel carries
 * one turn with reasoning text, reply text and any CodeBlockModel items, and
 * RespConversationHistoryModel wraps a list of such turns. ReqConversationMetaData is the context
 * sent with a request: attachments, an expected function, and Excel or Word data. Inside it,
 * ExcelMetaData nests WorkbookMetaData, which in turn nests per-sheet header, content and
 * cell-metadata models. Every property is mapped to a lowercase snake_case key through
 * JsonProperty.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace CyroTra
{

    /// <summary>
    /// AI对话消息:请求后台，返回前台
    /// </summary>
    public class RoleChatMessageModel : JsonOperationModelBase<RoleChatMessageModel>
    {
        [JsonProperty("role")] public RoleType Role { get; set; }   // 归属者

        [JsonProperty("msg_type")] public RoleMsgType MsgType { get; set; }  // 消息类型

        /// <summary>
        /// Empty-string defaults survive deserialization when the key is absent, since Json.NET
        /// only sets properties it finds; an explicit JSON null still sets null.
        /// </summary>
        [JsonProperty("reasoning_content")] public string ReasoningContent { get; set; } = "";   // 推理内容

        [JsonProperty("content")] public string Content { get; set; } = ""; // AI响应内容

        [JsonProperty("function_id")] public FUNCTION_ID FunctionId { get; set; }    // 功能ID

        /// <summary>
        /// Starts as an empty list so code can add blocks without a null check; an explicit null
        /// under code_blocks replaces it with null.
        /// </summary>
        [JsonProperty("code_blocks")] public List<CodeBlockModel> CodeBlocks { get; set; } = new List<CodeBlockModel>(); // 多段代码

        /// <summary>
        /// Json.NET throws a JsonException on malformed text, so callers parsing backend output
        /// must be ready to catch it.
        /// </summary>
        public static RoleChatMessageModel FromJson(string json) => JsonConvert.DeserializeObject<RoleChatMessageModel>(json);
    }

    public class CodeBlockModel : JsonOperationModelBase<CodeBlockModel>
    {
        [JsonProperty("code_language")] public EnumCodeLanguage CodeLanguage { get; set; } // 代码语言

        [JsonProperty("code_content")] public string CodeContent { get; set; } = ""; // 代码段内容


    }

    public class RespConversationHistoryModel
    {
        [JsonProperty("history")] public List<RoleChatMessageModel> History { get; set; }  // 历史消息

        /// <summary>
        /// Sent and read independently of History; nothing here keeps it equal to History.Count,
        /// and History stays null when its key is absent.
        /// </summary>
        [JsonProperty("size")] public int Size { get; set; }    // 历史消息大小
        public string ToJson() => JsonConvert.SerializeObject(this);
        public static RespConversationHistoryModel FromJson(string json) => JsonConvert.DeserializeObject<RespConversationHistoryModel>(json);
    }


    /// <summary>
    /// 请求分析时，附加的文件
    /// </summary>
    public class ReqAttachmentModel
    {
        [JsonProperty("file_id")] public string FileId { get; set; }   // 文件uuid

        [JsonProperty("file_name")] public string FileName { get; set; }   // 文件name

        [JsonProperty("file_type")] public string FileType { get; set; }   // 文件mime_type

        [JsonProperty("file_size")] public long FileSize { get; set; }     // 文件大小

        /// <summary>
        /// The key is file_md5 here, while ReqUploadFileModel and StorageUploadFileInfo use md5, so
        /// their JSON is not interchangeable despite the shared file_id, file_name, file_type and
        /// file_size keys.
        /// </summary>
        [JsonProperty("file_md5")] public string FileMd5 { get; set; }     // 文件md5
    }

    public class HeaderCellDefModel
    {
        [JsonProperty("cell_pos")] public string CellPos { get; set; } // cell地址

        [JsonProperty("column_type")] public string ColumnType { get; set; }   // 数据类型

        [JsonProperty("cell_value")] public string CellValue { get; set; }   // 单元值
    }

    public class SheetHeadersModel
    {
        [JsonProperty("row_index")] public int RowIndex { get; set; }  // 表头起始行

        [JsonProperty("start_column_index")] public int StartColumnIndex { get; set; } // 表头起始列

        [JsonProperty("end_column_index")] public int EndColumnIndex { get; set; } // 表头结束列

        /// <summary>
        /// The RangeAddress example spans row 1, columns A through K, eleven cells; nothing in this
        /// class checks that Count, the column indexes or Headers agree with it.
        /// </summary>
        [JsonProperty("count")] public int Count { get; set; }    // 表头个数

        [JsonProperty("range_address")] public string RangeAddress { get; set; }   // 表头范围 "$A$1:$K$1"

        [JsonProperty("headers")] public List<HeaderCellDefModel> Headers { get; set; }
    }

    public class WorkbookMetaData
    {
        [JsonProperty("file_name")] public string FileName { get; set; } // 文件名
        [JsonProperty("active_sheet_name")] public string ActiveSheetName { get; set; } // 选中的 Sheet 页

        [JsonProperty("selected_ranges")] public List<string> SelectedRanges { get; set; }  // 选中的单元格范围

        [JsonProperty("sheet_names")] public List<string> SheetNames { get; set; }   // Sheet

        /// <summary>
        /// Each sheet maps to a list, so one sheet can hold several header blocks.
        /// </summary>
        [JsonProperty("sheet_headers")] public Dictionary<string, List<SheetHeadersModel>> SheetHeaders { get; set; }  // 每个 Sheet 页 表头信息

        /// <summary>
        /// Serialized under sheet_complete, not a name matching the property, so both sides must
        /// use that key.
        /// </summary>
        [JsonProperty("sheet_complete")] public Dictionary<string, SheetItemModel> SheetItems { get; set; }    // 每个Sheet页内容
    }

    public class SheetItemModel
    {
        [JsonProperty("start_column")] public int StartColumn { get; set; }

        /// <summary>
        /// Elements typed object come back from Json.NET as JObject, JArray or primitive values, so
        /// readers must handle those types.
        /// </summary>
        [JsonProperty("data")] public List<object> Data { get; set; }

        [JsonProperty("meta")] public Dictionary<string, SheetMetaData> Meta { get; set; }
    }

    public class SheetMetaData
    {
        [JsonProperty("range_address")] public string RangeAddress { get; set; }

        [JsonProperty("value")] public object Value { get; set; }

        [JsonProperty("merged_cell")] public bool MergedCell { get; set; }
    }

    public class ExcelMetaData
    {
        [JsonProperty("workbook_meta_data")] public WorkbookMetaData WorkbookMetaData { get; set; }

    }


    /// <summary>
    /// WORD 文档（支持：provider_document_layout）
    /// </summary>
    public class WordMetaData
    {
        [JsonProperty("content")] public string Content { get; set; } // AI响应内容

        [JsonProperty("typeset_rules")] public Dictionary<string, object> TypesetRules { get; set; }  // 单词转换对象
    }


    /// <summary>
    /// AI审阅功能：分类定义的 项目列表格式
    /// </summary>
    public class DocListFormatItemDefine
    {
        [JsonProperty("title")]  public string Title { get; set; }
        [JsonProperty("level")]  public int Level { get; set; }
        /// <summary>
        /// DocFlatOutlineNode uses the same three keys, so JSON written from one type reads into
        /// the other.
        /// </summary>
        [JsonProperty("paragraph_index")]  public int ParagraphIndex { get; set; }
    }

    public class DocFlatOutlineNode
    {
        [JsonProperty("title")] public string Title { get; set; }    // 标题
        [JsonProperty("level")] public int Level { get; set; }      // 如 1=标题一, 2=标题二 （对应层级，默认：）
        [JsonProperty("paragraph_index")] public int ParagraphIndex { get; set; }  // 段落索引
    }


    public class DocumentLayoutMetaData
    {
        [JsonProperty("outline_data")] public List<DocFlatOutlineNode> OutlineData { get; set; }
    }

    /// <summary>
    /// 会话元数据
    /// </summary>
    public class ReqConversationMetaData
    {
        /// <summary>
        /// 附带上传的 附件文件列表
        /// </summary>
        [JsonProperty("attachments")] public List<ReqAttachmentModel> Attachments { get; set; }

        [JsonProperty("client_expect_function")] public FunctionDefine ClientExpectFunction { get; set; }

        [JsonProperty("excel_data")] public ExcelMetaData ExcelData { get; set; }   // Excel 分析数据

        [JsonProperty("document_layout_data")] public DocumentLayoutMetaData DocumentLayoutData { get; set; }  // O365Word 转换 word支持的排版格式


        [JsonProperty("word_data")] public Dictionary<string, object> WordData { get; set; }

    }


}
