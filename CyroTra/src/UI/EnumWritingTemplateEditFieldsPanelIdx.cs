namespace CyroTra.UI
{
    /// <summary>
    /// Subpanel shown inside the field editor; the default is None.
    /// </summary>
    public enum EnumWritingTemplateEditFieldsPanelIdx
    {
        /// <summary>
        /// “空”窗体
        /// </summary>
        None = 0,
        /// <summary>
        /// “主”窗体
        /// </summary>
        MainPanel = 1,
        /// <summary>
        /// “添加/编辑字段”窗体
        /// </summary>
        AddEditFieldPanel = 2,
    }
}
