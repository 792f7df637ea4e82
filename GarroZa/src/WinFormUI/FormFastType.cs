using GarroZa.Properties;
using CyroTra;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Excel = Microsoft.Office.Interop.Excel;

namespace GarroZa.WinFormUI
{
    /// <summary>
    /// Fast type for the chosen cells: with NumberFormatLocal the cells get a number format that
    /// shows each code as its value (type 1, see 男); with FieldValidation they get a drop-down
    /// list of the values.
    /// </summary>
    public partial class FormFastType : Form
    {
        private AppBaseCtx _AppCtx { get; set; }
        private Excel.Application _ExcelApp;
        private ILogger _AppLogger;
        private RangeHelper _RangeHelper { get; set; }
        private FastTypeParamsDlgContext _DlgCtx { get; set; }

        public FormFastType(Excel.Application excelApp, AppBaseCtx appCtx, RangeHelper rangeHelper, FastTypeParamsDlgContext dlgCtx)
        {
            this._AppCtx = appCtx;
            this._ExcelApp = excelApp;
            this._AppLogger = this._AppCtx.AppLogger;
            this._RangeHelper = rangeHelper;
            this._DlgCtx = dlgCtx;

            InitializeComponent();
        }

        private void init_language()
        {
            try
            {
                this.Text = Resources.FastTypeGroup;
                this.TipLbl.Text = this._DlgCtx.DataType == EnumFastTypeDataType.FieldValidation
                    ? Resources.FastTypeValidationTip : Resources.FastTypeNumberFormatTip;
                this.ConfirmBtn.Text = Resources.Confirm;
            }
            catch (Exception ex)
            {
                this._AppLogger.Error(ex, "init language failed.");
            }
        }

        private void init_ui()
        {
            try
            {
                foreach (KeyValuePair<string, string> kv in this._DlgCtx.Args)
                {
                    this.ValuesLbx.Items.Add($"{kv.Key} = {kv.Value}");
                }
                // The cells selected when the dialog opens are the default target.
                string rangeText = string.Empty;
                var selRang = ((dynamic)_ExcelApp).Selection as Excel.Range;
                if (selRang != null)
                    rangeText = selRang.Address[false, false, Excel.XlReferenceStyle.xlA1];
                this.SelectRangeCtl.InitControl(_ExcelApp, _RangeHelper, rangeText, Resources.SelectRangePrompt, Resources.ApplyRange);
            }
            catch (Exception ex)
            {
                this._AppLogger.Error(ex, "init ui failed.");
            }
        }

        private void ConfirmBtn_Click(object sender, EventArgs e)
        {
            try
            {
                string strRangeAddr = SelectRangeCtl.GetSelectedRange(true);
                Excel.Range dstRange = _RangeHelper.GetActiveSheetRangeByAddress(_ExcelApp, strRangeAddr);
                // With an invalid range the dialog stays open and nothing is changed.
                if (dstRange == null)
                {
                    MessageBox.Show(Resources.IvalidDestionRange);
                    return;
                }
                if (_DlgCtx.DataType == EnumFastTypeDataType.NumberFormatLocal)
                {
                    // One condition per code, e.g. [=1]"男";[=2]"女". Excel allows two
                    // conditions, which is what the two-value lists pass.
                    dstRange.NumberFormatLocal = string.Join(";", _DlgCtx.Args.Select(kv => $"[={kv.Key}]\"{kv.Value}\""));
                }
                else if (_DlgCtx.DataType == EnumFastTypeDataType.FieldValidation)
                {
                    // Late-bound like the other Selection/Validation uses: 3 = xlValidateList,
                    // 1 = xlValidAlertStop, 1 = xlBetween; the list is the values joined by commas.
                    dynamic validation = ((dynamic)dstRange).Validation;
                    validation.Delete();
                    validation.Add(3, 1, 1, string.Join(",", _DlgCtx.Args.Values));
                }
                this.Close();
            }
            catch (Exception ex)
            {
                this._AppLogger.Error(ex, "fast type failed.");
            }
        }

        private void FormFastType_Load(object sender, EventArgs e)
        {
            this.init_language();
            this.init_ui();
        }
    }
}
