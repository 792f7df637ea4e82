/*
 * Plain data for a text result dialog, like the color variant but without a brush, and with no
 * change notifications.
 */
namespace CyroTra
{
    public class SysInfoAdjustedTextResultDlgData
    {
        public object ParenetListViewModel { get;   set; }

        public string DlgId { get;  set; }

        public string Content { get;  set; }

        public object DlgTagInfo { get;  set; }

        public string AdjustBtnContent { get;  set; }
    }
}
