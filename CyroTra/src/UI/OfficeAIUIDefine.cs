/*
 * Plain data types for chat-input validation and for the callbacks a chat page uses: the
 * validator's input arguments, its result, and a holder for three delegate-typed callbacks.
 * ErrorMsg defaults to an empty string and every callback defaults to null, so callers must check
 * for null before invoking one.
 */
using Newtonsoft.Json;

namespace CyroTra
{
    public class ChatInputDataValidateInArgs
    {
        public EnumChatingPageIdx PageIndex { get; set; }
        public string ChatInputText { get; set; }
        public int RequestTokenSizeLimit { get; set; }
        public FUNCTION_ID UserRequestFunctionId { get; set; }
        public bool IsDeepConnect { get; set; }
        public int DeepConnectReservedTokenSize { get; set; }
    }

    public class ChatInputDataValidateCallBackResult
    {
        public bool ReplaceChatText { get; set; }
        public string ErrorMsg { get; set; } = "";
    }

    public class ChatCallBacks
    {
        public ChatInputDataValidateCallBack ChatInputDataValidateCallBackFunc { get; set; } = null;
        public ResponseChatOutputExecFuncsPreInit ResponseChatOutputExecFuncsPreInitFunc { get; set; } = null;

        public ResponseChatOutputExecFuncsCallBack RespChatOutputExecFuncsCallBackFunc { get; set; } = null;
    }
}
