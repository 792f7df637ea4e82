using GarroZa.Properties;
using CyroTra;
using Serilog;
using System;
using System.Windows.Forms;
using Excel = Microsoft.Office.Interop.Excel;

namespace GarroZa.WinFormUI
{
    /// <summary>
    /// Validates the ID card numbers of the source range, or reads gender, birth date or age
    /// from them, and writes one result per source cell into the destination range.
    /// </summary>
    public partial class FrmIDCardOperations : Form
    {
        private AppBaseCtx _AppCtx { get; set; }
        private Excel.Application _ExcelApp;
        private ILogger _AppLogger;
        private RangeHelper _RangeHelper { get; set; }
        private IDCardOperationsDlgContext _DlgCtx { get; set; }

        /// <summary>
        /// Order of the operation combo box items.
        /// </summary>
        private static readonly EnumIDCardOperationType[] _Operations =
        {
            EnumIDCardOperationType.Verify,
            EnumIDCardOperationType.GetGender,
            EnumIDCardOperationType.GetBirthday,
            EnumIDCardOperationType.GetAge
        };

        public FrmIDCardOperations(Excel.Application excelApp, AppBaseCtx appCtx, RangeHelper rangeHelper, IDCardOperationsDlgContext dlgCtx)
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
                this.Text = Resources.RibbonCNIDCardFmtBox;
                this.OperationLbl.Text = Resources.Operation;
                // Same order as _Operations.
                this.OperationCbx.Items.Add(Resources.RibbonCNIDCardFmtCheck);
                this.OperationCbx.Items.Add(Resources.RibbonCNIDCardFmtGetGender);
                this.OperationCbx.Items.Add(Resources.RibbonCNIDCardFmtGetBirthdate);
                this.OperationCbx.Items.Add(Resources.RibbonCNIDCardFmtGetAge);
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
                // An operation outside the list starts on Verify.
                this.OperationCbx.SelectedIndex = Math.Max(0, Array.IndexOf(_Operations, _DlgCtx.OperationType));
                // Without a source the selection is used; without a destination the results go
                // to the column right of the source.
                Excel.Range srcRange = _RangeHelper.GetValidSourceRange(_ExcelApp, _DlgCtx.SourceRange);
                string srcText = srcRange?.Address[false, false, Excel.XlReferenceStyle.xlA1];
                string dstText = _DlgCtx.DestRange;
                if (string.IsNullOrEmpty(dstText) && srcRange != null)
                    dstText = srcRange.Offset[0, srcRange.Columns.Count].Address[false, false, Excel.XlReferenceStyle.xlA1];
                this.SrcSelectRangeCtl.InitControl(_ExcelApp, _RangeHelper, srcText, Resources.SelectRangePrompt, Resources.SrcRange);
                this.DstSelectRangeCtl.InitControl(_ExcelApp, _RangeHelper, dstText, Resources.SelectRangePrompt, Resources.DestRange);
            }
            catch (Exception ex)
            {
                this._AppLogger.Error(ex, "init ui failed.");
            }
        }

        /// <summary>
        /// Verify gives Valid or Invalid for every number. The other operations give nothing for
        /// an invalid number, so its result cell keeps its content.
        /// </summary>
        private object GetResult(UserIDCardProcessMethods idm, EnumIDCardOperationType operation, string idCard)
        {
            bool isValid = idm.ValidateIDCard(idCard);
            if (operation == EnumIDCardOperationType.Verify)
                return isValid ? Resources.IDCardValid : Resources.IDCardInvalid;
            if (!isValid)
                return null;
            switch (operation)
            {
                case EnumIDCardOperationType.GetGender:
                    EnumGenderType gender = idm.ExtractGenderFromIDCard(idCard);
                    return gender == EnumGenderType.Male ? Resources.GenderMale : Resources.GenderFemale;
                case EnumIDCardOperationType.GetBirthday:
                    // A number with an impossible date gives the default DateTime.
                    DateTime birthday = idm.ExtractBirthdayFromIDCard(idCard);
                    return birthday == default(DateTime) ? null : birthday.ToString("yyyy-MM-dd");
                case EnumIDCardOperationType.GetAge:
                    return idm.CalculateAgeFromIDCard(idCard);
            }
            return null;
        }

        private void ConfirmBtn_Click(object sender, EventArgs e)
        {
            try
            {
                string srcAddr = SrcSelectRangeCtl.GetSelectedRange(true);
                Excel.Range srcRange = _RangeHelper.GetActiveSheetRangeByAddress(_ExcelApp, srcAddr);
                if (srcRange == null)
                {
                    MessageBox.Show(Resources.IvalidSourceRange);
                    return;
                }
                string dstAddr = DstSelectRangeCtl.GetSelectedRange(true);
                Excel.Range dstRange = _RangeHelper.GetActiveSheetRangeByAddress(_ExcelApp, dstAddr);
                if (dstRange == null)
                {
                    MessageBox.Show(Resources.IvalidDestionRange);
                    return;
                }
                _DlgCtx.SourceRange = srcAddr;
                _DlgCtx.DestRange = dstAddr;
                _DlgCtx.OperationType = _Operations[this.OperationCbx.SelectedIndex];

                _DlgCtx.OnPreProcessEvent(this, new DlgPreProcessEventArgs() { DataRangeObject = dstRange });

                UserIDCardProcessMethods idm = new UserIDCardProcessMethods();
                // Source cell (i, j) goes to the cell (i, j) counted from the destination's
                // top-left cell, so only that cell of the destination matters.
                Excel.Worksheet ws = dstRange.Worksheet;
                int rows = srcRange.Rows.Count;
                int columns = srcRange.Columns.Count;
                for (int i = 1; i <= rows; i++)
                {
                    for (int j = 1; j <= columns; j++)
                    {
                        string idCard = ((Excel.Range)srcRange.Cells[i, j]).Text?.Trim();
                        if (string.IsNullOrEmpty(idCard))
                            continue;
                        object res = GetResult(idm, _DlgCtx.OperationType, idCard);
                        if (res != null)
                            ((Excel.Range)ws.Cells[dstRange.Row + i - 1, dstRange.Column + j - 1]).Value = res;
                    }
                }
                _DlgCtx.OnPostProcessEvent(this, null);

                this.Close();
            }
            catch (Exception ex)
            {
                this._AppLogger.Error(ex, "ID card operation failed.");
            }
        }

        private void FrmIDCardOperations_Load(object sender, EventArgs e)
        {
            // init_language fills the combo box that init_ui selects in.
            this.init_language();
            this.init_ui();
        }
    }
}
