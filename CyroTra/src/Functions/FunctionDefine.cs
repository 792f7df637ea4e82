using System.Collections.Generic;
using Newtonsoft.Json;

namespace CyroTra
{
    /// <summary>
    /// A function the model asks the client to run (or the client expects it to ask for).
    /// </summary>
    public class FunctionDefine
    {
        public FUNCTION_ID FuncId { get; set; }
        public string FunctionName { get; set; }
        public FunctionType FuncType { get; set; }
        public string FuncContent { get; set; }
        public string FuncDescClient { get; set; }
        public List<string> Keywords { get; set; }
        public Dictionary<string, FuncArgFields> Args { get; set; }
        public List<string> Required { get; set; }
        public bool AutoRun { get; set; }

        /// <summary>
        /// Client-side payload, a RespMacroCodesModel for macro functions.
        /// </summary>
        public object FuncTag { get; set; }

        public string ToJson()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    public class FuncArgFields
    {
        public string ArgName { get; set; }
        public string ArgType { get; set; }
        public object ArgValue { get; set; }
        public string ArgDesc { get; set; }
    }

    public class FuncCallResultModel
    {
        public RespErrorCode Code { get; set; }
        public string Message { get; set; }
        public EnumFuncCallResultDataType DataType { get; set; }

        /// <summary>
        /// A dialog view model the panel shows instead of a plain message.
        /// </summary>
        public object InteractionWindow { get; set; }
        public bool ReportToServer { get; set; }
    }

    public class FuncCallPreInitResult
    {
        public RespErrorCode Code { get; set; }
        public string Message { get; set; }
        public object Data { get; set; }
    }

    public class BackupRecord
    {
        public int Id { get; set; }
        public string Command { get; set; }
        public System.DateTime ExecuteTime { get; set; }
        public string FromPath { get; set; }
        public string ToPath { get; set; }
    }

    public class SSEReceivedMessageEventArgs : System.EventArgs
    {
        public RespSSEStreamModel Response { get; set; }
    }
}
