/*
 * Holds arguments for sending a chat into the AI panel. FuncIdChatSendToAIPanelArgs bundles the
 * target pane id, page index, chat function id, texts and a list of AiPanelFunctionDefine calls.
 * Each call holds named arguments that are read and updated through GetArgValue and SetArgValue.
 * UsedLLMModelSetting stores the chosen model data for each use.
 */
using System.Collections.Generic;
using CyroTra.Services;

namespace CyroTra
{/// <summary>
 /// 操作请求的函数定义
 /// </summary>
    public class AiPanelFunctionDefine
    {
        public AIPanel_FUNCTION_ID FuncId { get; set; }
        public string FunctionName { get; set; } = null;
        /// <summary>
        /// 参数名：参数类型：值
        /// </summary>
        public Dictionary<string, FuncArgFields> Args { get; set; } = null;

        /// <summary>
        /// Returns null both when Args is null and when the name is missing, so a stored null value
        /// looks the same as an absent argument.
        /// </summary>
        public object GetArgValue(string argName)
        {
            object value = null;
            if (Args == null)
            {
                return value;
            }
            if (Args.ContainsKey(argName))
            {
                value = Args[argName].ArgValue;
            }
            return value;
        }

        /// <summary>
        /// Only updates names already in Args; an unknown name is ignored. Example: with Args null,
        /// SetArgValue("x", 1) leaves Args as an empty dictionary and GetArgValue("x") still
        /// returns null.
        /// </summary>
        public void SetArgValue(string argName, object argValue)
        {
            if (Args == null)
            {
                Args = new Dictionary<string, FuncArgFields>();
            }
            if (Args.ContainsKey(argName))
            {
                // Writes into the existing FuncArgFields object, so every holder of that entry
                // sees the new value.
                Args[argName].ArgValue = argValue;
            }
        }
    }

    public class FuncIdChatSendToAIPanelArgs
    {
        public string TaskPaneID{ get; set; }
        public EnumNavPageIdx NavPageIdx { get; set; }
        public FUNCTION_ID ChatFuncId { get; set; }

        /// <summary>
        /// 系统提示
        /// </summary>
        public string SystemTipText { get; set; }
        public bool HasContent { get; set; } = false;
        public string Content { get; set; }

        public string ChatInputText { get; set; }
        public List<AiPanelFunctionDefine> InvokeAIPanelFunctions { get; set; }
        public bool AutoSendChat { get; set; } = false;
        public FuncIdChatSendtoAIPanelMetaData MetaData { get; set; }


        /// <summary>
        /// 动态附加的参数用这里
        /// </summary>
        public Dictionary<string, object> ExtendArgs { get; set; }
    }

    public class FuncIdChatSendtoAIPanelMetaData
    {
        public FunctionDefine ClientExpectFunction { get; set; }
    }


    public class UsedLLMModelSetting
    {
        /// <summary>
        /// 自建的主机：记住这个主机的模型 用户的偏好
        /// </summary>
        public string PrivateServerHost { get; set; }

        /// <summary>
        /// 普通聊天关联的模型
        /// </summary>
        public ReqLLMModelData NormalChatModelData { get; set; }

        public ReqLLMModelData WritingModelData { get; set; }

        public ReqLLMModelData LayoutModelData { get; set; }

        /// <summary>
        /// 默认模型
        /// </summary>
        public Dictionary<int, string> ModelDefaults { get; set; }
    }
}
