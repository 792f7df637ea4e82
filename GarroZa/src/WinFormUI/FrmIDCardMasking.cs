/*
 * Masks ID card numbers in place within an Excel range the user chooses. The range selector starts
 * from the dialog context's SourceRange. On Confirm, the typed address is resolved on the active
 * sheet and the checked radio button is stored as the context's MaskType. The pre-process event is
 * raised with the range before any cell is written; each non-empty cell is then masked and written
 * back, the post-process event fires, and the form closes. The radio buttons otherwise only change
 * the example text.
 */
using GarroZa.Properties;
using CyroTra;
using Serilog;
using System;
using System.Windows.Forms;
using Excel = Microsoft.Office.Interop.Excel;

namespace GarroZa.WinFormUI
{
    public partial class FrmIDCardMasking : Form
    {
        private AppBaseCtx _AppCtx { get; set; }
        private Excel.Application _ExcelApp;
        private ILogger _AppLogger;
        private RangeHelper _RangeHelper { get; set; }
        private IDCardMaskingDlgContext _DlgCtx { get; set; }


        public FrmIDCardMasking(Excel.Application excelApp, AppBaseCtx appCtx, RangeHelper rangeHelper, IDCardMaskingDlgContext dlgCtx)
        {
            this._AppCtx = appCtx;
            this._ExcelApp = excelApp;
            this._AppLogger = this._AppCtx.AppLogger;
            this._RangeHelper = rangeHelper;
            this._DlgCtx = dlgCtx;

            InitializeComponent();

            // This must follow InitializeComponent, which creates SelectRangeCtl.
            this.SelectRangeCtl.InitControl(excelApp, this._RangeHelper, this._DlgCtx.SourceRange, Resources.SelectRangePrompt, Resources.SrcRange);
        }

        private void ConfirmBtn_Click(object sender, EventArgs e)
        {
            try
            {
                string strRangeAddr = SelectRangeCtl.GetSelectedRange(true);
                //检查有效性
                //检查源数据有效性
                Excel.Range rg_SrcRange = _RangeHelper.GetActiveSheetRangeByAddress(_ExcelApp, strRangeAddr);
                // If the address does not resolve, the form stays open so the user can try again.
                if (rg_SrcRange == null)
                {
                    MessageBox.Show(Resources.IvalidSourceRange);
                    return;
                }
                // If no button is checked, MaskType keeps its previous value from the context.
                if (this.MaskBirthdayRadioBtn.Checked)
                    _DlgCtx.MaskType = EnumMaskIDCardType.Birthday;
                else if (this.MaskIDCardNORadioBtn.Checked)
                    _DlgCtx.MaskType = EnumMaskIDCardType.IDCardNo;
                else if (this.MaskLast6DigitsRadioBtn.Checked)
                    _DlgCtx.MaskType = EnumMaskIDCardType.Last6Digits;
                DlgPreProcessEventArgs dpreEArgs = new DlgPreProcessEventArgs();
                dpreEArgs.DataRangeObject = rg_SrcRange;
                _DlgCtx.OnPreProcessEvent(this, dpreEArgs);

                UserIDCardProcessMethods idm = new UserIDCardProcessMethods();
                // Excel's text format is applied to the whole range before writing, so the masked
                // strings are stored as text.
                rg_SrcRange.NumberFormat = "@";
                int rows = rg_SrcRange.Rows.Count;
                int columns = rg_SrcRange.Columns.Count;
                // Excel cell indexes start at 1, so the loops run from 1 to rows and from 1 to
                // columns, relative to the range's top-left cell.
                for (int i = 1; i <= rows; i++)
                {
                    for (int j = 1; j <= columns; j++)
                    {
                        // The cell's displayed text is read and trimmed; blank cells are skipped,
                        // and a null or empty result from MaskIDCard leaves the cell unchanged.
                        string str = ((Excel.Range)rg_SrcRange.Cells[i, j]).Text?.Trim();
                        if(!string.IsNullOrEmpty(str))
                        {
                            string res = idm.MaskIDCard(str, _DlgCtx.MaskType);
                            if(!string.IsNullOrEmpty(res))
                                ((Excel.Range)rg_SrcRange.Cells[i, j]).Value = res;
                        }
                       
                    }
                }
                // This event is raised with null args, unlike the pre-process event.
                _DlgCtx.OnPostProcessEvent(this, null);

                this.Close();

            }
            catch(Exception ex)
            {
                // Cells written before the failure keep their masked values, and the form stays
                // open.
                Console.WriteLine(ex.Message);
                _AppLogger?.Error(ex, "ID card masking failed");
                MessageBox.Show(this, ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// {0} is filled with the masked form of the fixed example number, as each handler below
        /// shows.
        /// </summary>
        private static string _ExampleFormat = "例：312618199907091127，屏蔽后为{0}";
        private void MaskBirthdayRadioBtn_CheckedChanged(object sender, EventArgs e)
        {
            this.DescriptionLbl.Text = string.Format(_ExampleFormat, "312618********1127");
        }

        private void MaskIDCardNORadioBtn_CheckedChanged(object sender, EventArgs e)
        {
            this.DescriptionLbl.Text = string.Format(_ExampleFormat, "3126**************");
        }

        private void MaskLast6DigitsRadioBtn_CheckedChanged(object sender, EventArgs e)
        {
            this.DescriptionLbl.Text = string.Format(_ExampleFormat, "312618199907******");
        }

        private void FrmIDCardMasking_Load(object sender, EventArgs e)
        {
            switch (this._DlgCtx.MaskType)
            {
                case EnumMaskIDCardType.Birthday:
                    // The designer already checks this button, so setting Checked here raises no
                    // CheckedChanged, and the label must be set directly. If MaskType matches no
                    // case, the designer's default stays checked and the label keeps its designer
                    // text.
                    this.MaskBirthdayRadioBtn.Checked = true;
                    this.DescriptionLbl.Text = string.Format(_ExampleFormat, "312618********1127");
                    break;
                case EnumMaskIDCardType.IDCardNo:
                    this.MaskIDCardNORadioBtn.Checked = true;
                    this.DescriptionLbl.Text = string.Format(_ExampleFormat, "3126**************");
                    break;
                case EnumMaskIDCardType.Last6Digits:
                    this.MaskLast6DigitsRadioBtn.Checked = true;
                    this.DescriptionLbl.Text = string.Format(_ExampleFormat, "312618199907******");
                    break;

            }
        }
    }
}
