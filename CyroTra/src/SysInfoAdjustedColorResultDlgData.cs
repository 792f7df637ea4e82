/*
 * Plain data for a result dialog that pairs its content text with a WPF brush; none of its
 * properties raise change notifications.
 */
using System.Windows.Media;

namespace CyroTra
{
    public class SysInfoAdjustedColorResultDlgData
    {
        public object ParenetListViewModel { get;  set; }

        public string DlgId { get;  set; }

        public string Content { get;  set; }

        public SolidColorBrush LLMColor { get;  set; }

        public object DlgTagInfo { get;  set; }

        public string AdjustBtnContent { get;  set; }
    }
}
