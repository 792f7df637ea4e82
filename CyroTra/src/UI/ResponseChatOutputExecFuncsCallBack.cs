/*
 * Callback signatures for running a response's function list or pre-initializing it; each returns
 * success and hands back results through out parameters.
 */
using System.Collections.Generic;

namespace CyroTra
{
    public delegate bool ResponseChatOutputExecFuncsCallBack(List<FunctionDefine> funcList, out FuncCallResultModel callResult);

    public delegate bool ResponseChatOutputExecFuncsPreInit(List<FunctionDefine> funcList, out List<FuncCallPreInitResult> PreInitResult);

}
