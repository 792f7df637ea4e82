/*
 * Creates the OEM configuration reader once from the app context and exposes it as OEMConfigMgr.
 */
namespace CyroTra
{
    /// <summary>
    /// 扩展功能管理
    /// </summary>
    public class ExtendManager
    {
        /// <summary>
        /// 定制版（OEM）信息
        /// </summary>
        public OEMConfigManager OEMConfigMgr { get; }

        public ExtendManager(AppBaseCtx appCtx)
        {
            OEMConfigMgr = new OEMConfigManager(appCtx);
        }
    }
}
