/*
 * Data for a dialog that offers a left card and a right card, each defined by its own
 * SysInfoSelectCardDefine.
 */
using System.Windows;

namespace CyroTra
{
    public class SysInfoSelectCardsDlgData
    {
        public object ParenetListViewModel { get; set; }

        public string DlgId { get; set; }
        public SysInfoSelectCardDefine LeftCardData { get; set; }

        public SysInfoSelectCardDefine RightCardData { get; set; }
    }
}
