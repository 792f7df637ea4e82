/*
 * Holds the string tags that tell an export button how to act after output is produced. Each tag's
 * value equals its constant's name, so tags compare as plain strings.
 */
namespace CyroTra
{
    public static class ExportToHostBtnTextType
    {
        /// <summary>
        /// “已复制”按钮类型，复制后不需要动作，应该隐藏按钮。
        /// </summary>
        public const string ExportHidden = "ExportHidden";

        /// <summary>
        /// “粘贴到左侧”按钮类型，表明要粘贴到左侧去
        /// </summary>
        public const string ExportToLeft = "ExportToLeft";

        /// <summary>
        /// “应用此公式”按钮类型
        /// </summary>
        public const string ApplyFormulaToLeft = "ApplyFormulaToLeft";
    }
}
