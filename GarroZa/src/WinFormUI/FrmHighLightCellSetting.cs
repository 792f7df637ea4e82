/*
 * Lets the user pick a highlight colour and whether the row, the column or both are shown, editing
 * the HighlightCellDlgContext passed in. On Load, the labels and the three dropdown items are
 * filled from resources, and then the button colour and dropdown index are copied from the
 * context. Confirm writes back only the values that changed, raises the context's post-process
 * event only if at least one did, and closes the form.
 */
using GarroZa.Properties;
using CyroTra;
using Serilog;
using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Office.Interop.Excel;

namespace GarroZa.WinFormUI
{
    public partial class FrmHighLightCellSetting : Form
    {
        private AppBaseCtx _AppCtx { get; set; }
        private ILogger _AppLogger;
        private HighlightCellDlgContext _DlgCtx { get; set; }

        /// <summary>
        /// The context is stored before InitializeComponent runs; the logger is read from ctx, so
        /// ctx must not be null.
        /// </summary>
        public FrmHighLightCellSetting(AppBaseCtx ctx, HighlightCellDlgContext dlgCtx)
        {
            this._AppCtx = ctx;
            this._AppLogger = this._AppCtx.AppLogger;
            this._DlgCtx = dlgCtx;
            InitializeComponent();
        }

        /// <summary>
        /// 初始化(多)语言包
        /// </summary>
        /// <returns></returns>
        private void init_language()
        {
            try
            {
                this.Text = GarroZa.Properties.Resources.HightlightCellSetting;
                this.ColorLbl.Text = GarroZa.Properties.Resources.Color;
                this.ShowStyleLbl.Text = GarroZa.Properties.Resources.HightlightCellShowStyle;
                // The order of these adds fixes how dropdown indexes map to
                // EnumHighlightCellShowStyle, because indexes 0, 1 and 2 are cast straight to and
                // from the enum.
                this.ShowRowColCbx.Items.Add(GarroZa.Properties.Resources.HightlightCellShowStyle_Both);
                this.ShowRowColCbx.Items.Add(GarroZa.Properties.Resources.HightlightCellShowStyle_Row);
                this.ShowRowColCbx.Items.Add(GarroZa.Properties.Resources.HightlightCellShowStyle_Column);
                this.ConfirmBtn.Text = GarroZa.Properties.Resources.HightlightCellConfirmBtn;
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
                // The button's back colour holds the colour being edited, and ConfirmBtn_Click
                // reads it back from there.
                this.ChangeColorBtn.BackColor = _DlgCtx.HighlightCellColor;
                // This needs the items that init_language adds; if the enum value is outside 0 to
                // 2 or the language load failed, this line throws and the error is only logged.
                this.ShowRowColCbx.SelectedIndex = (int)_DlgCtx.HighlightCellShowStyle;
            }
            catch(Exception ex)
            {
                this._AppLogger.Error(ex, "init ui failed.");
            }
        }

        private void ChangeColorBtn_Click(object sender, EventArgs e)
        {
            ColorDialog cd = new ColorDialog();
            if (cd.ShowDialog() == DialogResult.OK)
            {
                ChangeColorBtn.BackColor = cd.Color;
            }
        }

        private void ShowRowColCbx_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        private void ConfirmBtn_Click(object sender, EventArgs e)
        {
            try
            {
                DlgPostProcessEventArgs dpEArgs = new DlgPostProcessEventArgs();
                // Each changed value marks the args as modified, so the event fires only once even
                // when both values change.
                if (this._DlgCtx.HighlightCellColor != this.ChangeColorBtn.BackColor)
                {
                    this._DlgCtx.HighlightCellColor = this.ChangeColorBtn.BackColor;
                    dpEArgs.IsModified = true;
                }
                if (this._DlgCtx.HighlightCellShowStyle != (EnumHighlightCellShowStyle)this.ShowRowColCbx.SelectedIndex)
                {
                    this._DlgCtx.HighlightCellShowStyle = (EnumHighlightCellShowStyle)this.ShowRowColCbx.SelectedIndex;
                    dpEArgs.IsModified = true;
                }
                if (dpEArgs.IsModified)
                {
                    this._DlgCtx.OnPostProcessEvent(this, dpEArgs);
                }
                // The form closes whether or not anything changed; if an exception is thrown, it
                // stays open.
                this.Close();
            }
            catch(Exception ex)
            {
                this._AppLogger.Error(ex, "confirm failed.");
            }

        }

        private void FrmHighLightCellSetting_Load(object sender, EventArgs e)
        {
            // Order matters, because init_ui selects an index among the items that init_language
            // adds.
            this.init_language();
            this.init_ui();
        }
    }
}
