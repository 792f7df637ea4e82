/*
 * Holds highlight options (enable flag, ARGB color, row and column toggles) and the sheet, range
 * and colors recorded from the previous selection, as plain settable properties with defaults.
 */
using Excel = Microsoft.Office.Interop.Excel;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace GarroZa
{
    public class HighLightArgs
    {
        //启用跟踪或清楚
        public bool IsShow { get; set; } = false;

        /// <summary>
        /// Stored as a packed ARGB int rather than as a Color value.
        /// </summary>
        public int Color { get; set; } = System.Drawing.Color.LightGray.ToArgb();

        public bool ShowRow { get; set; } = true;

        public bool ShowColumn { get; set; } = true;

        //记录上次选择的单元格
        public string LastWorkSheetName {  get; set; }

        public Excel.Range LastRange { get; set; }

        //记录单元格颜色 -1表示没变化
        public int LastRangeColor { get; set; } = -1;

        public Dictionary<string, int> LastEntireCellsColor { get; set; } = new Dictionary<string, int>();
    }
}
