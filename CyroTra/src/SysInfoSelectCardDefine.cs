/*
 * Describes one selectable card: its display text plus a SysInfoSelectCardConfirmClick callback
 * and a tag object.
 */
using System.Windows;

namespace CyroTra
{
    public class SysInfoSelectCardDefine
    {
        public string Content { get; set; }
        public string Title { get; set; }
        public string ButtonContent { get; set; }
        public object CardTagInfo { get; set; }
        public SysInfoSelectCardConfirmClick Callback { get; set; }
    }
}
