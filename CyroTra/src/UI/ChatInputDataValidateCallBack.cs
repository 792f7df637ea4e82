/*
 * Validates chat input, returning success and, through out parameters, the request model and a
 * result.
 */
namespace CyroTra
{
    public delegate bool ChatInputDataValidateCallBack(ChatInputDataValidateInArgs ChatInputArgs, out ReqConversationModel reqUserChatText, out ChatInputDataValidateCallBackResult outCallBackData);
}
