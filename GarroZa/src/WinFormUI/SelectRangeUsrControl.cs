using System;
using System.Windows.Forms;
using Excel = Microsoft.Office.Interop.Excel;

namespace GarroZa.WinFormUI
{
    /// <summary>
    /// A range address box with a button that asks Excel for a range. The dialogs read the
    /// address back with GetSelectedRange.
    /// </summary>
    public partial class SelectRangeUsrControl : UserControl
    {
        private Excel.Application _ExcelApp;
        private RangeHelper _RangeHelper { get; set; }

        /// <summary>
        /// Prompt of the Excel range input box.
        /// </summary>
        public string PromptText { get; set; }

        /// <summary>
        /// Shown before the address box and used as the title of the Excel range input box.
        /// </summary>
        public string TitleText
        {
            get { return this.TitleLbl.Text; }
            set { this.TitleLbl.Text = value; }
        }

        public SelectRangeUsrControl()
        {
            InitializeComponent();
        }

        public void InitControl(Excel.Application excelApp, RangeHelper rangeHelper, string range, string prompt, string title)
        {
            this._ExcelApp = excelApp;
            this._RangeHelper = rangeHelper;
            this.PromptText = prompt;
            this.TitleText = title;
            SetSelectRangeText(range);
        }

        /// <summary>
        /// Returns the typed address. With fixRange, an address that resolves on the active sheet
        /// is passed through RangeHelper.FixSingleRangeAddress (whole rows or columns become the
        /// used cells, a sheet name and extra areas are dropped); an address that does not
        /// resolve is returned as typed, so the dialog reports it as an invalid range.
        /// </summary>
        public string GetSelectedRange(bool fixRange)
        {
            string rangeAddress = this.RangeTxt.Text.Trim();
            if (fixRange && !string.IsNullOrEmpty(rangeAddress))
            {
                Excel.Range rangeObj = _RangeHelper.GetActiveSheetRangeByAddress(_ExcelApp, rangeAddress);
                if (rangeObj != null)
                {
                    string fixedAddress = _RangeHelper.FixSingleRangeAddress(rangeObj, rangeAddress);
                    if (!string.IsNullOrEmpty(fixedAddress))
                        rangeAddress = fixedAddress;
                }
            }
            return rangeAddress;
        }

        public void SetSelectRangeText(string rangeText)
        {
            this.RangeTxt.Text = rangeText ?? string.Empty;
        }

        public void FocusInputRange()
        {
            this.RangeTxt.Focus();
            this.RangeTxt.SelectAll();
        }

        /// <summary>
        /// Opens Excel's range input box with the typed address as default. Cancel keeps the
        /// typed address.
        /// </summary>
        private void SelectRangeBtn_Click(object sender, EventArgs e)
        {
            Excel.Range userRange = _RangeHelper.GetUserInputRange(_ExcelApp, this.TitleText, this.PromptText, this.RangeTxt.Text.Trim());
            if (userRange != null)
            {
                this.RangeTxt.Text = userRange.Address[false, false, Excel.XlReferenceStyle.xlA1];
            }
        }
    }
}
