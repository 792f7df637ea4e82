namespace CyroTra.Pages
{
    /// <summary>
    /// A navigation page that NavigationService can pass task pane messages and setting changes
    /// to.
    /// </summary>
    public interface IAINotifiablePage
    {
        void AIPanelMessageDispatcher(FuncIdChatSendToAIPanelArgs args);

        void RefreshPageUIAsync(object message);
    }
}
