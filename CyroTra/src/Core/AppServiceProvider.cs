/*
 * Bundles the context and managers the panel uses, and relays messages to the panel through an
 * event.
 */
using System;

namespace CyroTra
{
    /// <summary>
    /// 插件提供给面板的服务：运行上下文、用户管理、扩展管理和宿主文档操作（由插件实现的IOfficeService）。
    /// 插件通过SendToAIPanel把消息发给面板（AIPanelMessageReceived）。
    /// </summary>
    public class AppServiceProvider
    {
        public AppBaseCtx AppCtx { get; }
        public UserManager UserManager { get; }
        public ExtendManager ExtendManager { get; }
        public IOfficeService OfficeService { get; }

        public event Action<FuncIdChatSendToAIPanelArgs> AIPanelMessageReceived;

        public AppServiceProvider(AppBaseCtx appCtx, IOfficeService officeService, UserManager userManager = null)
        {
            AppCtx = appCtx;
            OfficeService = officeService;
            // A UserManager passed in is shared with its other holders; otherwise one is built
            // from the context.
            UserManager = userManager ?? new UserManager(appCtx);
            ExtendManager = new ExtendManager(appCtx);
        }

        public void SendToAIPanel(FuncIdChatSendToAIPanelArgs args)
        {
            // Subscribers run on the caller's thread; with no subscriber, the message is dropped.
            AIPanelMessageReceived?.Invoke(args);
        }
    }
}
