/*
 * Handler signature taking a chat page index and input text, returning bool plus two out values.
 */
namespace CyroTra.UI
{
    public delegate bool SendChatInputCallBack(EnumChatingPageIdx chatingPageIdx, string inputText, out ReqConversationModel reqUserChatText, out SendChatInputCallBackOutData outCallBackData);
}
