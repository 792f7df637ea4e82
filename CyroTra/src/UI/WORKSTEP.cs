namespace CyroTra.UI
{
    /// <summary>
    /// Values are explicit and skip 4, so casts from stored integers keep their meaning; a new step
    /// should take an unused number.
    /// </summary>
    public enum WORKSTEP
    {
        /// <summary>
        /// 启动加载中
        /// </summary>
        Loading = 0,
        /// <summary>
        /// 欢迎
        /// </summary>
        Welcome = 1,
        /// <summary>
        /// WaitForLogin
        /// </summary>
        WaitForLogin = 2,
        /// <summary>
        /// Chating
        /// </summary>
        Chating = 3,
        /// <summary>
        /// 图片编辑中
        /// </summary>
        EditImage = 5,
        /// <summary>
        /// 关于
        /// </summary>
        About = 6,
        /// <summary>
        /// 写作
        /// </summary>
        WritingPanel = 7,
        /// <summary>
        /// 公式
        /// </summary>
        FormulasPanel = 8,
        /// <summary>
        /// 个人中心
        /// </summary>
        PersonalPanel = 9,
    }
}
