namespace CyroTra.UI
{
    /// <summary>
    /// Which writing subpanel is visible; the default value is None.
    /// </summary>
    public enum EnumWritingPanelIdx
    {
        /// <summary>
        /// “空”窗体
        /// </summary>
        None = 0,
        /// <summary>
        /// “写作”窗体
        /// </summary>
        ChatingPanel = 1,
        /// <summary>
        /// “编辑字段”窗体
        /// </summary>
        EditFieldsPanel = 2,
    }
}
