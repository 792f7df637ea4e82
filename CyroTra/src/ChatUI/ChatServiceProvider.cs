/*
 * Holds the services for one conversation. The constructor takes the app context, logger, INI
 * access, user manager and extension manager from the given AppServiceProvider. It also creates a
 * ConversationHistoryManager for the named local conversation. ItemSelectedLLMShowInfo and
 * SelectedLLMShowInfo are plain data holders describing the chosen model for the normal, writing
 * and layout chat kinds.
 */
using CyroTra.ChatUI;
using CyroTra.Controls;
using Serilog;

namespace CyroTra.ChatUI
{
    public class ItemSelectedLLMShowInfo
    {
        public string AccessMethod;
        public string PlatformTitle;
        public string ModelTitle;
        public int RequestTokenLimit;
    }

    public class SelectedLLMShowInfo
    {
        public ItemSelectedLLMShowInfo NormalChattingInfo;
        public ItemSelectedLLMShowInfo WritingChattingInfo;
        public ItemSelectedLLMShowInfo LayoutChattingInfo;
    }


    public class ChatServiceProvider
    {
        public readonly AppServiceProvider AppServicePv;        
        public readonly ConversationHistoryManager ConversationHistoryMgr;
        public readonly System.IntPtr ParentHWnd;
        private readonly AppBaseCtx _AppCtx;
        private readonly ILogger _AppLogger;
        private readonly IniOperations _IniOp;
        private readonly UserManager _UserMgr;
        private readonly ExtendManager _ExtMgr;

        public MainWindowUI MainPage { get; set; }

        /// <summary>
        /// appServicePv must be non-null and have AppCtx set, because their members are read
        /// immediately. parentHWnd is stored as given, without any check.
        /// </summary>
        public ChatServiceProvider(AppServiceProvider appServicePv, string localConversationName, System.IntPtr parentHWnd)
        {
            AppServicePv = appServicePv;
            ConversationHistoryMgr = new ConversationHistoryManager(appServicePv.AppCtx, localConversationName);
            ParentHWnd = parentHWnd;
            this._AppCtx = appServicePv.AppCtx;
            this._AppLogger = _AppCtx.AppLogger;
            this._IniOp = _AppCtx.IniOp;
            this._UserMgr = appServicePv.UserManager;
            this._ExtMgr = appServicePv.ExtendManager;
        }

        /// <summary>
        /// 是否是发布前的测试版本
        /// </summary>
        /// <returns></returns>
        public bool IsReleaseBeta()
        {
            // Only an INI value of exactly 1 under [general] ReleaseBeta counts. A missing key
            // defaults to 0, and values such as 2 or -1 also return false.
            return _IniOp.ReadInt("general", "ReleaseBeta", 0) == 1;
        }
    }
}
