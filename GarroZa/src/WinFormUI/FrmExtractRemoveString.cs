/*
 * Runs a per-cell "extract or remove characters" text transformation over an Excel source range
 * and writes the results into a destination range. The caller passes an
 * ExtractRemoveStringDlgContext whose Options, Operation and SourceRange may already be filled in.
 * The constructor hides the inputs the context already supplies, and Load fills the two range
 * pickers. ConfirmBtn_Click writes whatever the user chose back into the same context object,
 * checks it, converts each cell and raises the context's pre- and post-process events around the
 * writes.
 */
using CyroTra;
using Serilog;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using GarroZa.Properties;
using Microsoft.Office.Interop.Excel;

namespace GarroZa.WinFormUI
{
    public class FrmExtractRemoveString : Form
    {
        /// <summary>
        /// True when the caller gave no options (null or an empty list), so the checkbox group is
        /// shown and ConfirmBtn_Click must build the list.
        /// </summary>
        private bool _NeedFillOptions = false;
        /// <summary>
        /// True when the caller's Operation is None, so the operation combo is shown and read on
        /// confirm.
        /// </summary>
        private bool _NeedFillOperation = false;
        /// <summary>
        /// Set only after the stored source address failed to resolve in ConfirmBtn_Click; it makes
        /// the next confirm re-read the source picker even though SourceRange is non-empty.
        /// </summary>
        private bool _NeedFillSrcRange = false;
        private Microsoft.Office.Interop.Excel.Application _ExcelApp;
        private ILogger _AppLogger;
        private AppBaseCtx _AppCtx { get; set; }
        private RangeHelper _RangeHelper { get; set; }

        /// <summary>
        /// Shared with the caller: inputs are read from it, and user choices plus DestRange are
        /// written back into it.
        /// </summary>
        private ExtractRemoveStringDlgContext _DlgCtx { get; set; }

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
        private System.Windows.Forms.Panel OperationPanel;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.GroupBox OptionsGroup;
        private System.Windows.Forms.CheckBox IncludeCNCharsChkBox;
        private System.Windows.Forms.CheckBox IncludeEnCharsChkBox;
        private System.Windows.Forms.CheckBox IncludeNumberChkBox;
        private System.Windows.Forms.CheckBox IncludeSymbolChkBox;
        private System.Windows.Forms.CheckBox IncludeSpaceChkBox;
        private System.Windows.Forms.Panel DstSelectRangePanel;
        private SelectRangeUsrControl DstSelectRangeCtl;
        private System.Windows.Forms.ComboBox OperationCbx;
        private System.Windows.Forms.Panel SrcSelectRangePanel;
        private SelectRangeUsrControl SrcSelectRangeCtl;

        public FrmExtractRemoveString(Microsoft.Office.Interop.Excel.Application excelApp, AppBaseCtx appCtx,
            RangeHelper rangeHelper, ExtractRemoveStringDlgContext dlgCtx)
        {
            _AppCtx = appCtx;
            _ExcelApp = excelApp;
            _AppLogger = _AppCtx.AppLogger;
            _RangeHelper = rangeHelper;
            _DlgCtx = dlgCtx;
            // Must run before the lines below, which touch OptionsGroup, OperationPanel and
            // OperationCbx.
            InitializeComponent();
            // If Options is null, `Options?.Count > 0` is false, so the negation is true and the
            // group is shown, the same as for Count 0.
            _NeedFillOptions = !(_DlgCtx.Options?.Count > 0);
            OptionsGroup.Visible = _NeedFillOptions;
            _NeedFillOperation = _DlgCtx.Operation == EnumExtractRemoveStringOperation.None;
            OperationPanel.Visible = _NeedFillOperation;
            // The item order matters: ConfirmBtn_Click maps index 0 to Extract and index 1 to
            // Remove.
            OperationCbx.Items.Add(Resources.Extract);
            OperationCbx.Items.Add(Resources.Filter);
            OperationCbx.SelectedIndex = 0;

            // The corrected address replaces dlgCtx.SourceRange before Load hands it to the source
            // picker. If the lookup returns null, the caller's string is kept as given.
            if (!string.IsNullOrEmpty(dlgCtx.SourceRange))
            {
                // 确认单元格地址，如果选择的行，列可能会出现相互反的情况
                _AppLogger.Information($"get fixed range address");
                Microsoft.Office.Interop.Excel.Range rangeObj = _RangeHelper.GetRangeByAddress(dlgCtx.SourceRange, _ExcelApp.ActiveSheet);
                if (rangeObj != null)
                {
                    string fixedAddress = _RangeHelper.FixSingleRangeAddress(rangeObj, dlgCtx.SourceRange);
                    dlgCtx.SourceRange = fixedAddress;
                }
            }
        }

        private void ConfirmBtn_Click(object sender, EventArgs e)
        {
            try
            {
                if (_NeedFillOptions)
                {
                    // Each checked box adds one option. The list order follows the order of these
                    // checks, not the on-screen layout.
                    List<EnumExtractionOptions> optionsList = new List<EnumExtractionOptions>();
                    if (IncludeSpaceChkBox.Checked)
                    {
                        optionsList.Add(EnumExtractionOptions.Spaces);
                    }

                    if (IncludeSymbolChkBox.Checked)
                    {
                        optionsList.Add(EnumExtractionOptions.Punctuation);
                    }

                    if (IncludeNumberChkBox.Checked)
                    {
                        optionsList.Add(EnumExtractionOptions.Numbers);
                    }

                    if (IncludeEnCharsChkBox.Checked)
                    {
                        optionsList.Add(EnumExtractionOptions.EnglishCharacters);
                    }

                    if (IncludeCNCharsChkBox.Checked)
                    {
                        optionsList.Add(EnumExtractionOptions.ChineseCharacters);
                    }

                    _AppLogger.Information("check user selected options");
                    // With nothing checked, the dialog stays open and the context's Options stays
                    // unchanged.
                    if (optionsList.Count == 0)
                    {
                        MessageBox.Show(Resources.MissSelectOptions);
                        return;
                    }

                    _DlgCtx.Options = optionsList;
                }

                if (_NeedFillOperation)
                {
                    _AppLogger.Information("check user operation");
                    EnumExtractRemoveStringOperation op = EnumExtractRemoveStringOperation.None;
                    // The combo is a DropDownList preset to index 0, so op stays None only if
                    // SelectedIndex is -1.
                    if (OperationCbx.SelectedIndex == 0)
                        op = EnumExtractRemoveStringOperation.Extract;
                    else if (OperationCbx.SelectedIndex == 1)
                        op = EnumExtractRemoveStringOperation.Remove;
                    if (op == EnumExtractRemoveStringOperation.None)
                    {
                        MessageBox.Show(Resources.NoOperationSelected);
                        return;
                    }

                    _DlgCtx.Operation = op;
                }

                // The source comes from the picker when the caller gave none, or when a previous
                // confirm flagged the stored address as unusable.
                if (_NeedFillSrcRange || string.IsNullOrEmpty(_DlgCtx.SourceRange))
                {
                    _AppLogger.Information("check user select range.");
                    string txtRange = SrcSelectRangeCtl.GetSelectedRange(true);
                    if (string.IsNullOrEmpty(txtRange))
                    {
                        MessageBox.Show(Resources.NoCellsSelected);
                        return;
                    }

                    _DlgCtx.SourceRange = txtRange;
                }

                _AppLogger.Information("get user select range.");
                string txtDestRange = DstSelectRangeCtl.GetSelectedRange(true);
                if (string.IsNullOrEmpty(txtDestRange))
                {
                    MessageBox.Show(Resources.NoCellsSelected);
                    return;
                }

                _DlgCtx.DestRange = txtDestRange;
                Microsoft.Office.Interop.Excel.Range srcRangeObj = _ExcelApp.Range[_DlgCtx.SourceRange, Missing.Value];
                // On failure the source picker is revealed and enabled, and the flag is set, so
                // the user can type a new source and confirm again.
                if (srcRangeObj == null)
                {
                    SrcSelectRangePanel.Visible = true;
                    SrcSelectRangePanel.Enabled = true;
                    _NeedFillSrcRange = true;
                    SrcSelectRangeCtl.FocusInputRange();
                    MessageBox.Show(Resources.IvalidSourceRange);
                    return;
                }

                Microsoft.Office.Interop.Excel.Range destRangeObj = _ExcelApp.Range[txtDestRange, Missing.Value];
                if (destRangeObj == null)
                {
                    MessageBox.Show(Resources.IvalidDestionRange);
                    return;
                }

                _AppLogger.Information("extract/remove start");
                int processRows = srcRangeObj.Rows.Count;
                int procesCols = srcRangeObj.Columns.Count;
                // A destination that is smaller in either dimension is rebuilt at the source's
                // size, anchored at its own top-left cell. For example, a 10×2 source with
                // destination C1 becomes C1 resized to 10 rows × 2 columns. The anchor's row and
                // column are applied on the source's worksheet.
                if (processRows > destRangeObj.Rows.Count || procesCols > destRangeObj.Columns.Count)
                {
                    // 需要resize
                    int row = destRangeObj.Row;
                    int col = destRangeObj.Column;
                    Worksheet ws = (Worksheet)srcRangeObj.Parent;
                    destRangeObj = ws.Cells[row, col].Resize[processRows, procesCols];
                }

                // Listeners receive the final destination range before any cell is written.
                _DlgCtx.OnPreProcessEvent(this,
                    new DlgPreProcessEventArgs() { DataRangeObject = destRangeObj });
                int i, j;
                int rows = srcRangeObj.Rows.Count;
                int cols = srcRangeObj.Columns.Count;
                for (i = 1; i <= rows; i++)
                {
                    for (j = 1; j <= cols; j++)
                    {
                        // The indices are 1-based offsets inside each range, so source cell (i, j)
                        // maps to destination cell (i, j).
                        var cellObj = srcRangeObj.Cells[i, j];
                        string cellValue = cellObj?.Text;
                        // value2 在日期时，会变为数值，需要用text
                        if (!string.IsNullOrEmpty(cellValue))
                        {
                            string convertedValue = ExcelCommon.ExtractRemoveText(cellValue, _DlgCtx.Operation,
                                _DlgCtx.Options);
                            // A null conversion result is written as an empty string, which clears
                            // that destination cell.
                            convertedValue = convertedValue ?? string.Empty;
                            {
                                // An exception while writing one cell leaves that cell as it was,
                                // and the loop continues with the next one.
                                try
                                {
                                    destRangeObj.Cells[i, j] = convertedValue;
                                }
                                catch (Exception ex)
                                {
                                }
                            }
                        }
                    }
                }

                _AppLogger.Information("extract/remove done");
                // The dialog closes only after every cell has been processed. Any exception before
                // this point is logged, shown in a message box, and leaves the dialog open.
                _DlgCtx.OnPostProcessEvent(this, null);
                Close();
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "extract/remove failed");
                MessageBox.Show(ex.Message);
            }
        }

        private void FrmExtractRemoveString_Load(object sender, EventArgs e)
        {
            try
            {
                string rangeText = string.Empty;
                // The current Excel selection is given to the destination picker as a relative A1
                // address (no $ signs). If nothing is selected, the picker gets an empty string.
                var selRang = _ExcelApp.Selection as Microsoft.Office.Interop.Excel.Range;
                if (selRang != null)
                {
                    if (selRang.Cells?.Count > 0)
                        rangeText = selRang.get_Address(false, false, XlReferenceStyle.xlA1, Missing.Value, Missing.Value);
                }

                // 初始化范围选择控件
                SrcSelectRangePanel.Enabled = string.IsNullOrEmpty(_DlgCtx.SourceRange);
                _NeedFillSrcRange = false;
                SrcSelectRangeCtl.InitControl(_ExcelApp, _RangeHelper, _DlgCtx.SourceRange, Resources.SelectRangePrompt, Resources.SrcRange);
                DstSelectRangeCtl.InitControl(_ExcelApp, _RangeHelper, rangeText, Resources.SelectRangePrompt, Resources.DestRange);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Disposes the designer container, if one exists, before the base form releases its
        /// controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Stacks the option group, source picker, operation panel, destination picker and confirm
        /// button top to bottom in one flow panel. It wires the button to ConfirmBtn_Click and the
        /// form's Load to FrmExtractRemoveString_Load. Only the English-letters checkbox starts
        /// checked.
        /// </summary>
        private void InitializeComponent()
        {
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.OptionsGroup = new System.Windows.Forms.GroupBox();
            this.IncludeCNCharsChkBox = new System.Windows.Forms.CheckBox();
            this.IncludeEnCharsChkBox = new System.Windows.Forms.CheckBox();
            this.IncludeNumberChkBox = new System.Windows.Forms.CheckBox();
            this.IncludeSymbolChkBox = new System.Windows.Forms.CheckBox();
            this.IncludeSpaceChkBox = new System.Windows.Forms.CheckBox();
            this.SrcSelectRangePanel = new System.Windows.Forms.Panel();
            this.SrcSelectRangeCtl = new SelectRangeUsrControl();
            this.OperationPanel = new System.Windows.Forms.Panel();
            this.OperationCbx = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.DstSelectRangePanel = new System.Windows.Forms.Panel();
            this.DstSelectRangeCtl = new SelectRangeUsrControl();
            this.panel2 = new System.Windows.Forms.Panel();
            this.button1 = new System.Windows.Forms.Button();
            this.flowLayoutPanel1.SuspendLayout();
            this.OptionsGroup.SuspendLayout();
            this.SrcSelectRangePanel.SuspendLayout();
            this.OperationPanel.SuspendLayout();
            this.DstSelectRangePanel.SuspendLayout();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.Controls.Add(this.OptionsGroup);
            this.flowLayoutPanel1.Controls.Add(this.SrcSelectRangePanel);
            this.flowLayoutPanel1.Controls.Add(this.OperationPanel);
            this.flowLayoutPanel1.Controls.Add(this.DstSelectRangePanel);
            this.flowLayoutPanel1.Controls.Add(this.panel2);
            this.flowLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.flowLayoutPanel1.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.flowLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.flowLayoutPanel1.Margin = new System.Windows.Forms.Padding(8);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new System.Drawing.Size(819, 529);
            this.flowLayoutPanel1.TabIndex = 0;
            // 
            // OptionsGroup
            // 
            this.OptionsGroup.Controls.Add(this.IncludeCNCharsChkBox);
            this.OptionsGroup.Controls.Add(this.IncludeEnCharsChkBox);
            this.OptionsGroup.Controls.Add(this.IncludeNumberChkBox);
            this.OptionsGroup.Controls.Add(this.IncludeSymbolChkBox);
            this.OptionsGroup.Controls.Add(this.IncludeSpaceChkBox);
            this.OptionsGroup.Location = new System.Drawing.Point(3, 3);
            this.OptionsGroup.Name = "OptionsGroup";
            this.OptionsGroup.Size = new System.Drawing.Size(797, 193);
            this.OptionsGroup.TabIndex = 11;
            this.OptionsGroup.TabStop = false;
            this.OptionsGroup.Text = "选项";
            // 
            // IncludeCNCharsChkBox
            // 
            this.IncludeCNCharsChkBox.AutoSize = true;
            this.IncludeCNCharsChkBox.Location = new System.Drawing.Point(525, 45);
            this.IncludeCNCharsChkBox.Name = "IncludeCNCharsChkBox";
            this.IncludeCNCharsChkBox.Size = new System.Drawing.Size(133, 41);
            this.IncludeCNCharsChkBox.TabIndex = 4;
            this.IncludeCNCharsChkBox.Text = "中文";
            this.IncludeCNCharsChkBox.UseVisualStyleBackColor = true;
            // 
            // IncludeEnCharsChkBox
            // 
            this.IncludeEnCharsChkBox.AutoSize = true;
            this.IncludeEnCharsChkBox.Checked = true;
            this.IncludeEnCharsChkBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.IncludeEnCharsChkBox.Location = new System.Drawing.Point(247, 105);
            this.IncludeEnCharsChkBox.Name = "IncludeEnCharsChkBox";
            this.IncludeEnCharsChkBox.Size = new System.Drawing.Size(205, 41);
            this.IncludeEnCharsChkBox.TabIndex = 3;
            this.IncludeEnCharsChkBox.Text = "英文字母";
            this.IncludeEnCharsChkBox.UseVisualStyleBackColor = true;
            // 
            // IncludeNumberChkBox
            // 
            this.IncludeNumberChkBox.AutoSize = true;
            this.IncludeNumberChkBox.Location = new System.Drawing.Point(247, 45);
            this.IncludeNumberChkBox.Name = "IncludeNumberChkBox";
            this.IncludeNumberChkBox.Size = new System.Drawing.Size(133, 41);
            this.IncludeNumberChkBox.TabIndex = 2;
            this.IncludeNumberChkBox.Text = "数字";
            this.IncludeNumberChkBox.UseVisualStyleBackColor = true;
            // 
            // IncludeSymbolChkBox
            // 
            this.IncludeSymbolChkBox.AutoSize = true;
            this.IncludeSymbolChkBox.Location = new System.Drawing.Point(3, 105);
            this.IncludeSymbolChkBox.Name = "IncludeSymbolChkBox";
            this.IncludeSymbolChkBox.Size = new System.Drawing.Size(205, 41);
            this.IncludeSymbolChkBox.TabIndex = 1;
            this.IncludeSymbolChkBox.Text = "标点符号";
            this.IncludeSymbolChkBox.UseVisualStyleBackColor = true;
            // 
            // IncludeSpaceChkBox
            // 
            this.IncludeSpaceChkBox.AutoSize = true;
            this.IncludeSpaceChkBox.Location = new System.Drawing.Point(3, 45);
            this.IncludeSpaceChkBox.Name = "IncludeSpaceChkBox";
            this.IncludeSpaceChkBox.Size = new System.Drawing.Size(133, 41);
            this.IncludeSpaceChkBox.TabIndex = 0;
            this.IncludeSpaceChkBox.Text = "空格";
            this.IncludeSpaceChkBox.UseVisualStyleBackColor = true;
            // 
            // SrcSelectRangePanel
            // 
            this.SrcSelectRangePanel.Controls.Add(this.SrcSelectRangeCtl);
            this.SrcSelectRangePanel.Location = new System.Drawing.Point(3, 202);
            this.SrcSelectRangePanel.Margin = new System.Windows.Forms.Padding(3, 3, 3, 10);
            this.SrcSelectRangePanel.Name = "SrcSelectRangePanel";
            this.SrcSelectRangePanel.Size = new System.Drawing.Size(797, 44);
            this.SrcSelectRangePanel.TabIndex = 12;
            // 
            // SrcSelectRangeCtl
            // 
            this.SrcSelectRangeCtl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.SrcSelectRangeCtl.Location = new System.Drawing.Point(0, 0);
            this.SrcSelectRangeCtl.Name = "SrcSelectRangeCtl";
            this.SrcSelectRangeCtl.PromptText = null;
            this.SrcSelectRangeCtl.Size = new System.Drawing.Size(797, 44);
            this.SrcSelectRangeCtl.TabIndex = 0;
            this.SrcSelectRangeCtl.TitleText = null;
            // 
            // OperationPanel
            // 
            this.OperationPanel.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.OperationPanel.Controls.Add(this.OperationCbx);
            this.OperationPanel.Controls.Add(this.label1);
            this.OperationPanel.Location = new System.Drawing.Point(3, 259);
            this.OperationPanel.Margin = new System.Windows.Forms.Padding(3, 3, 3, 10);
            this.OperationPanel.Name = "OperationPanel";
            this.OperationPanel.Size = new System.Drawing.Size(797, 90);
            this.OperationPanel.TabIndex = 0;
            // 
            // OperationCbx
            // 
            this.OperationCbx.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.OperationCbx.DropDownWidth = 150;
            this.OperationCbx.FormattingEnabled = true;
            this.OperationCbx.Location = new System.Drawing.Point(205, 24);
            this.OperationCbx.Name = "OperationCbx";
            this.OperationCbx.Size = new System.Drawing.Size(190, 44);
            this.OperationCbx.TabIndex = 1;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(9, 24);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(159, 36);
            this.label1.TabIndex = 0;
            this.label1.Text = "执行动作";
            // 
            // DstSelectRangePanel
            // 
            this.DstSelectRangePanel.Controls.Add(this.DstSelectRangeCtl);
            this.DstSelectRangePanel.Location = new System.Drawing.Point(3, 362);
            this.DstSelectRangePanel.Margin = new System.Windows.Forms.Padding(3, 3, 3, 10);
            this.DstSelectRangePanel.Name = "DstSelectRangePanel";
            this.DstSelectRangePanel.Size = new System.Drawing.Size(797, 44);
            this.DstSelectRangePanel.TabIndex = 9;
            // 
            // DstSelectRangeCtl
            // 
            this.DstSelectRangeCtl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.DstSelectRangeCtl.Location = new System.Drawing.Point(0, 0);
            this.DstSelectRangeCtl.Name = "DstSelectRangeCtl";
            this.DstSelectRangeCtl.PromptText = null;
            this.DstSelectRangeCtl.Size = new System.Drawing.Size(797, 44);
            this.DstSelectRangeCtl.TabIndex = 0;
            this.DstSelectRangeCtl.TitleText = null;
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.button1);
            this.panel2.Location = new System.Drawing.Point(3, 419);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(797, 90);
            this.panel2.TabIndex = 10;
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(274, 18);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(179, 55);
            this.button1.TabIndex = 0;
            this.button1.Text = "确定";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.ConfirmBtn_Click);
            // 
            // FrmExtractRemoveString
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(18F, 36F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(819, 529);
            this.Controls.Add(this.flowLayoutPanel1);
            this.Name = "FrmExtractRemoveString";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "文本提取拆分";
            this.TopMost = true;
            this.Load += new System.EventHandler(this.FrmExtractRemoveString_Load);
            this.flowLayoutPanel1.ResumeLayout(false);
            this.OptionsGroup.ResumeLayout(false);
            this.OptionsGroup.PerformLayout();
            this.SrcSelectRangePanel.ResumeLayout(false);
            this.OperationPanel.ResumeLayout(false);
            this.OperationPanel.PerformLayout();
            this.DstSelectRangePanel.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
