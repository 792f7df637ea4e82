using Microsoft.Office.Interop.Excel;
using CyroTra;
using Serilog;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using GlobalRes = GarroZa.Properties.Resources;

namespace GarroZa.WinFormUI
{
    /// <summary>
    /// This dialog reads its starting values from BatchInsertPictureDlgContext and writes the
    /// accepted ones back, so the same context refills the form the next time it opens.
    /// </summary>
    public class FrmBatchInsertPictures : Form
    {
        // Excel应用程序和日志记录器
        private Microsoft.Office.Interop.Excel.Application _ExcelApp;
        private ILogger _AppLogger;

        // 应用程序上下文和范围助手，用于访问和操作Excel单元格范围
        private AppBaseCtx _AppCtx { get; set; }
        private RangeHelper _RangeHelper { get; set; }

        // 对话框上下文，包含创建和显示对话框所需的所有数据
        private BatchInsertPictureDlgContext _DlgCtx { get; set; }

        // 构造方法，用于创建新的FrmBatchInsertPictures窗口实例
        public FrmBatchInsertPictures(Microsoft.Office.Interop.Excel.Application excelApp, AppBaseCtx ctx, RangeHelper rangeHelper, BatchInsertPictureDlgContext dlgCtx)
        {
            // 初始化上下文对象
            _AppCtx = ctx;
            // 初始化Excel应用程序对象
            _ExcelApp = excelApp;
            // The logger must be set before the init methods run, because their catch blocks log
            // through it.
            _AppLogger = _AppCtx.AppLogger;
            // 设置范围助手
            _RangeHelper = rangeHelper;
            // 设置对话框数据上下文
            _DlgCtx = dlgCtx;
            // 初始化组件
            InitializeComponent();
            // 初始化目标范围选择控件
            SelectInsertPictureRangeCtl.InitControl(_ExcelApp, _RangeHelper, "", GlobalRes.SelectRangePrompt, GlobalRes.ApplyRange);

            // 初始化界面控件
            init_language();
            // This runs after InitializeComponent, since it needs the controls and the event
            // handlers wired there.
            init_ui();
        }

        // 语言资源加载
        private void init_language()
        {
            try
            {
                this.Text = GlobalRes.BatchInsertPictures;
                PicPathLbl.Text = GlobalRes.PicturesPath;
                PicSizeModeLbl.Text = GlobalRes.PicturesSize;
                WidthLbl.Text = GlobalRes.Width;
                HeightLbl.Text = GlobalRes.Height;
                chkAutoFitCellSize.Text = GlobalRes.AutoFitCellSize;
                chkShowAnnotation.Text = GlobalRes.ShowAnnotation;
                AnnotationPositionLbl.Text = GlobalRes.AnnotationPosition;
                btnInsertPictures.Text = GlobalRes.StartInsertPictures;
                ProgressInsertPicLbl.Text = GlobalRes.Status;
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "init language failed.");
            }
        }

        // 初始化UI界面
        private void init_ui()
        {
            try
            {
                // 图片文件夹
                if (!string.IsNullOrEmpty(_DlgCtx.PicturesDirectory))
                {
                    txtPicturesDirectory.Text = _DlgCtx.PicturesDirectory;
                }
                // 图片大小模式
                cbxPictureSizeMode.Items.Add(GlobalRes.CellSize);       // Cell size
                cbxPictureSizeMode.Items.Add(GlobalRes.CustomSize);     // Custom size
                // Index 1 means CustomSize and anything else means CellSize. This must match the
                // order the items are added and the mapping in the click handler.
                cbxPictureSizeMode.SelectedIndex = _DlgCtx.PictureSizeMode == EnumInsertPictureSizeMode.CustomSize ? 1 : 0;
                // 图片宽高
                if (_DlgCtx.PictureWidth > 0)
                {
                    // A stored 0 leaves the box empty instead of showing "0".
                    txtPictureWidth.Text = _DlgCtx.PictureWidth.ToString();
                }
                if (_DlgCtx.PictureHeight > 0)
                {
                    txtPictureHeight.Text = _DlgCtx.PictureHeight.ToString();
                }

                // 单元格大小自适应
                chkAutoFitCellSize.Checked = _DlgCtx.AutoFitCellSize;

                // 是否显示标注
                chkShowAnnotation.Checked = _DlgCtx.ShowAnnotation;
                // 图片标注位置
                cbxAnnotationPosition.Items.Add(GlobalRes.LeftCell);       // left cell
                cbxAnnotationPosition.Items.Add(GlobalRes.RightCell);      // right cell
                // Index 1 means RightCell and anything else means LeftCell, matching the mapping
                // in the click handler.
                cbxAnnotationPosition.SelectedIndex = _DlgCtx.InsertPosition == EnumInsertPicturePosition.RightCell ? 1 : 0;

                // 插入目标区域
                if (!string.IsNullOrEmpty(_DlgCtx.DestRange))
                {
                    SelectInsertPictureRangeCtl.SetSelectRangeText(_DlgCtx.DestRange);
                }

            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "init ui failed.");
            }
        }

        // 插入按钮事件处理
        private void btnInsertPictures_Click(object sender, EventArgs e)
        {
            // The button stays disabled while DoEvents pumps messages during the loop, so a second
            // click cannot start another run. Every early return and the finally block re-enable
            // it.
            btnInsertPictures.Enabled = false;

            try
            {
                // 图片文件夹
                var picturesDirectory = txtPicturesDirectory.Text.Trim();
                if (string.IsNullOrEmpty(picturesDirectory))
                {
                    MessageBox.Show(GlobalRes.PicturesDirectoryNotSet, GlobalRes.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    btnInsertPictures.Enabled = true;
                    return;
                }
                // 验证是否有效的目录路径
                if (!Directory.Exists(picturesDirectory))
                {
                    MessageBox.Show(GlobalRes.PicturesDirectoryNotExist, GlobalRes.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    btnInsertPictures.Enabled = true;
                    return;
                }
                // 图片大小模式
                EnumInsertPictureSizeMode pictureSizeMode = cbxPictureSizeMode.SelectedIndex == 1 ? EnumInsertPictureSizeMode.CustomSize : EnumInsertPictureSizeMode.CellSize;
                // 图片宽高
                int pictureWidth = 0;
                if (!string.IsNullOrEmpty(txtPictureWidth.Text.Trim()))
                {
                    // TryParse leaves 0 on non-numeric text, so such input is treated like an
                    // empty box.
                    int.TryParse(txtPictureWidth.Text.Trim(), out pictureWidth);
                }
                int pictureHeight = 0;
                if (!string.IsNullOrEmpty(txtPictureHeight.Text.Trim()))
                {
                    int.TryParse(txtPictureHeight.Text.Trim(), out pictureHeight);
                }
                // A zero or negative size only blocks the run in custom-size mode. In cell-size
                // mode the zeros are still stored in the context.
                if (pictureWidth <= 0 || pictureHeight <= 0)
                {
                    // 自定义大小下, 如果图片宽高无效则提示
                    if (pictureSizeMode == EnumInsertPictureSizeMode.CustomSize)
                    {
                        MessageBox.Show(GlobalRes.PictureWidthHeightNotValid, GlobalRes.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        btnInsertPictures.Enabled = true;
                        return;
                    }
                }

                // 单元格大小自适应
                bool autoFitCellSize = chkAutoFitCellSize.Checked;

                // 显示标注
                bool showAnnotation = chkShowAnnotation.Checked;
                // This is the reverse of the index mapping used when the dialog is filled.
                EnumInsertPicturePosition annotationPosition = cbxAnnotationPosition.SelectedIndex == 1 ? EnumInsertPicturePosition.RightCell : EnumInsertPicturePosition.LeftCell;

                // 插入目标区域
                string destRange = SelectInsertPictureRangeCtl.GetSelectedRange(true);
                if (string.IsNullOrEmpty(destRange))
                {
                    MessageBox.Show(GlobalRes.IvalidDestionRange, GlobalRes.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    btnInsertPictures.Enabled = true;
                    return;
                }

                // 更新对话框数据上下文
                _DlgCtx.PicturesDirectory = picturesDirectory;
                _DlgCtx.PictureSizeMode = pictureSizeMode;
                _DlgCtx.PictureWidth = pictureWidth;
                _DlgCtx.PictureHeight = pictureHeight;
                _DlgCtx.AutoFitCellSize = autoFitCellSize;
                _DlgCtx.ShowAnnotation = showAnnotation;
                _DlgCtx.InsertPosition = annotationPosition;
                _DlgCtx.DestRange = destRange;

                // 批量处理
                Cursor = System.Windows.Forms.Cursors.WaitCursor;

                // 批量插入图片
                if (!ProcessBatchInsertPictures(_DlgCtx))
                {
                    return;
                }

                // 调用后处理事件, 用于后续处理
                _DlgCtx.OnPostProcessEvent(this, null);
                // 关闭窗口
                Close();
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "insert pictures failed.");
                MessageBox.Show(GlobalRes.InsertPicturesFailed, GlobalRes.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                Cursor = System.Windows.Forms.Cursors.Default;
                btnInsertPictures.Enabled = true;
            }
        }

        // 图片大小下拉改变事件处理
        private void cbxPictureSizeMode_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Setting SelectedIndex in init_ui changes it from -1, which fires this handler and
            // sets the initial visibility of the size boxes.
            stckPictureSize.Visible = cbxPictureSizeMode.SelectedIndex == 1;
        }

        // 显示标注改变事件处理
        private void chkShowAnnotation_CheckedChanged(object sender, EventArgs e)
        {
            cbxAnnotationPosition.Enabled = chkShowAnnotation.Checked;
        }

        // 图片路径选择按钮事件处理
        private void btnSelectDirectory_Click(object sender, EventArgs e)
        {
            using (var dlg = new FolderBrowserDialog())
            {
                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    var selectedPath = dlg.SelectedPath;
                    if (!string.IsNullOrEmpty(selectedPath))
                    {
                        txtPicturesDirectory.Text = selectedPath;
                    }
                }
            }
        }

        // 批量插入图片处理
        private bool ProcessBatchInsertPictures(BatchInsertPictureDlgContext dlgCtx)
        {
            bool retVal = false;
            // Exceptions are logged and shown here and turned into a false result. They never
            // reach the click handler's catch.
            try
            {
                // 批量获取图片
                ProgressInsertPicLbl.Text = GlobalRes.InsertPictureStepScanDir;
                // DoEvents lets the status label repaint while the UI thread is busy inserting.
                System.Windows.Forms.Application.DoEvents();
                List<string> picturePathList = new List<string>();
                // Subfolders are searched too. The order is whatever the file system returns, and
                // it decides which picture lands in which row.
                string[] files = Directory.GetFiles(dlgCtx.PicturesDirectory, "*.*", SearchOption.AllDirectories);
                foreach (string file in files)
                {
                    // The extension test ignores case, so .JPG, .Jpeg and .png all qualify.
                    if (Path.GetExtension(file).ToLower() == ".jpg" ||
                        Path.GetExtension(file).ToLower() == ".jpeg" ||
                        Path.GetExtension(file).ToLower() == ".png")
                    {
                        picturePathList.Add(file);
                    }
                }

                if (picturePathList.Count == 0)
                {
                    MessageBox.Show(GlobalRes.NoPictureFound, GlobalRes.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return retVal;
                }

                // 批量插入图片
                ProgressInsertPicLbl.Text = GlobalRes.InsertPictureStepInsert;
                System.Windows.Forms.Application.DoEvents();
                // The range text is resolved against whichever sheet is active when the button is
                // clicked.
                Microsoft.Office.Interop.Excel.Worksheet currSheet = _ExcelApp.ActiveSheet;
                Microsoft.Office.Interop.Excel.Range destRange = currSheet.Range[dlgCtx.DestRange];
                // Only the top-left cell of the chosen range matters: it is stretched to one
                // column with one row per picture found. For example, B2 with 5 pictures becomes
                // B2:B6.
                destRange = destRange.Resize[picturePathList.Count, 1];
                // 计算图片标注所在的区域
                Microsoft.Office.Interop.Excel.Range annotationRange = null;
                if (dlgCtx.ShowAnnotation && dlgCtx.InsertPosition == EnumInsertPicturePosition.LeftCell)
                {
                    // This covers the same rows, shifted one column, so annotation row i + 1 lines
                    // up with picture row i + 1.
                    annotationRange = destRange.Offset[0, -1];
                }
                else if (dlgCtx.InsertPosition == EnumInsertPicturePosition.RightCell)
                {
                    annotationRange = destRange.Offset[0, 1];
                }
                // 开始插入
                int progress = 0;
                for (int i = 0; i < picturePathList.Count; i++)
                {
                    string pictureFilePath = picturePathList[i];

                    // Cells is 1-based, so picture i goes to row i + 1 of the resized range.
                    Microsoft.Office.Interop.Excel.Range cellRange = destRange.Cells[i + 1, 1];
                    cellRange.Select();
                    var oldWidth = (float)cellRange.ColumnWidth;
                    var oldHeight = (float)cellRange.RowHeight;

                    float picWidth = 0;
                    float picHeight = 0;

                    if (dlgCtx.PictureSizeMode == EnumInsertPictureSizeMode.CellSize)
                    {
                        // In cell-size mode the picture takes the cell's point size, so any width
                        // or height typed in the boxes is ignored.
                        picWidth = (float)cellRange.Width;
                        picHeight = (float)cellRange.Height;
                    }
                    else if (dlgCtx.PictureSizeMode == EnumInsertPictureSizeMode.CustomSize)
                    {
                        picWidth = dlgCtx.PictureWidth;
                        picHeight = dlgCtx.PictureHeight;
                    }

                    // The file is embedded rather than linked and saved with the workbook.
                    // Position and size are in points, the same unit as the cell's Left, Top,
                    // Width and Height.
                    Microsoft.Office.Interop.Excel.Shape shape = currSheet.Shapes.AddPicture(
                        pictureFilePath, Microsoft.Office.Core.MsoTriState.msoFalse, Microsoft.Office.Core.MsoTriState.msoCTrue,
                        cellRange.Left, cellRange.Top, picWidth, picHeight);

                    // 自定义尺寸模式下, 对高大于相应的行做特别处理
                    if (dlgCtx.PictureSizeMode == EnumInsertPictureSizeMode.CustomSize)
                    {
                        // The picture is pinned to the cell's top-left corner only when both sizes
                        // equal the values read before insertion. Otherwise it is centred.
                        if (picWidth == oldWidth && picHeight == oldHeight)
                        {
                            shape.Left = (float)cellRange.Left;
                            shape.Top = (float)cellRange.Top;
                        }
                        else
                        {
                            // 如果插入的图片尺寸与单元格尺寸不同
                            if (picHeight > oldHeight)
                            {
                                // 则调整单元格的行的高度
                                cellRange.RowHeight = picHeight;
                            }
                            // 自定义尺寸下计算偏移量使之水平和垂直居中于相应的单元格中
                            float xOffset = (float)((cellRange.Width - picWidth) / 2);
                            // Height is read after the row may have been raised, so a picture
                            // taller than the row gets a yOffset of 0. A picture wider than the
                            // cell gets a negative xOffset and overhangs both sides equally. For
                            // example, a 64x20 pt cell and a 100x50 picture give a row of 50, an
                            // xOffset of -18 and a yOffset of 0.
                            float yOffset = (float)((cellRange.Height - picHeight) / 2);
                            shape.Left = (float)cellRange.Left + xOffset;
                            shape.Top = (float)cellRange.Top + yOffset;
                        }
                    }

                    // With xlMoveAndSize the picture stretches when the row or column is resized
                    // later. With xlMove it only follows the cell's position.
                    if (dlgCtx.AutoFitCellSize)
                    {
                        // 自动调整插入图片的大小和位置来适应所在的单元格
                        shape.Placement = XlPlacement.xlMoveAndSize;
                    }
                    else
                    {
                        // 只随单元格一起移动和忽略单元格大小的调整
                        shape.Placement = XlPlacement.xlMove;
                    }

                    // The file name, without its extension, is written beside the picture in the
                    // same row.
                    if (dlgCtx.ShowAnnotation)
                    {
                        // 设置图片对应的标注内容, 使用图片文件名做为标注内容
                        annotationRange.Cells[i + 1, 1].Value = Path.GetFileNameWithoutExtension(pictureFilePath);
                    }

                    // 刷新进度
                    progress++;
                    // For example, "… 3/10" after the third of ten pictures.
                    ProgressInsertPicLbl.Text = $"{GlobalRes.InsertPictureStepInsert} {progress}/{picturePathList.Count}";
                    System.Windows.Forms.Application.DoEvents();
                }

                // 刷新状态
                retVal = true;
                ProgressInsertPicLbl.Text = GlobalRes.InsertPictureStepComplete;
                System.Windows.Forms.Application.DoEvents();
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "ProcessBatchInsertPictures failed.");
                MessageBox.Show(GlobalRes.InsertPicturesFailed, GlobalRes.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            return retVal;
        }

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button btnSelectDirectory;
        private System.Windows.Forms.TextBox txtPicturesDirectory;
        private System.Windows.Forms.Label PicPathLbl;
        private System.Windows.Forms.CheckBox chkAutoFitCellSize;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
        private System.Windows.Forms.CheckBox chkShowAnnotation;
        private System.Windows.Forms.Panel panelAnnotationPosition;
        private System.Windows.Forms.Label AnnotationPositionLbl;
        private System.Windows.Forms.ComboBox cbxAnnotationPosition;
        private SelectRangeUsrControl SelectInsertPictureRangeCtl;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Panel stckPictureSize;
        private System.Windows.Forms.TextBox txtPictureHeight;
        private System.Windows.Forms.Label HeightLbl;
        private System.Windows.Forms.TextBox txtPictureWidth;
        private System.Windows.Forms.Label WidthLbl;
        private System.Windows.Forms.ComboBox cbxPictureSizeMode;
        private System.Windows.Forms.Label PicSizeModeLbl;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.Label ProgressInsertPicLbl;
        private System.Windows.Forms.Button btnInsertPictures;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.btnSelectDirectory = new System.Windows.Forms.Button();
            this.txtPicturesDirectory = new System.Windows.Forms.TextBox();
            this.PicPathLbl = new System.Windows.Forms.Label();
            this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            this.chkShowAnnotation = new System.Windows.Forms.CheckBox();
            this.panelAnnotationPosition = new System.Windows.Forms.Panel();
            this.cbxAnnotationPosition = new System.Windows.Forms.ComboBox();
            this.AnnotationPositionLbl = new System.Windows.Forms.Label();
            this.SelectInsertPictureRangeCtl = new SelectRangeUsrControl();
            this.panel2 = new System.Windows.Forms.Panel();
            this.stckPictureSize = new System.Windows.Forms.Panel();
            this.txtPictureHeight = new System.Windows.Forms.TextBox();
            this.HeightLbl = new System.Windows.Forms.Label();
            this.txtPictureWidth = new System.Windows.Forms.TextBox();
            this.WidthLbl = new System.Windows.Forms.Label();
            this.cbxPictureSizeMode = new System.Windows.Forms.ComboBox();
            this.PicSizeModeLbl = new System.Windows.Forms.Label();
            this.panel3 = new System.Windows.Forms.Panel();
            this.ProgressInsertPicLbl = new System.Windows.Forms.Label();
            this.btnInsertPictures = new System.Windows.Forms.Button();
            this.chkAutoFitCellSize = new System.Windows.Forms.CheckBox();
            this.tableLayoutPanel1.SuspendLayout();
            this.panel1.SuspendLayout();
            this.tableLayoutPanel3.SuspendLayout();
            this.panelAnnotationPosition.SuspendLayout();
            this.panel2.SuspendLayout();
            this.stckPictureSize.SuspendLayout();
            this.panel3.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.panel1, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel3, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this.SelectInsertPictureRangeCtl, 0, 4);
            this.tableLayoutPanel1.Controls.Add(this.panel2, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.panel3, 0, 5);
            this.tableLayoutPanel1.Controls.Add(this.chkAutoFitCellSize, 0, 2);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Margin = new System.Windows.Forms.Padding(5);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 6;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.Size = new System.Drawing.Size(967, 527);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.btnSelectDirectory);
            this.panel1.Controls.Add(this.txtPicturesDirectory);
            this.panel1.Controls.Add(this.PicPathLbl);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(3, 3);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(961, 87);
            this.panel1.TabIndex = 0;
            // 
            // btnSelectDirectory
            // 
            this.btnSelectDirectory.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnSelectDirectory.Location = new System.Drawing.Point(886, 15);
            this.btnSelectDirectory.Name = "btnSelectDirectory";
            this.btnSelectDirectory.Size = new System.Drawing.Size(66, 58);
            this.btnSelectDirectory.TabIndex = 2;
            this.btnSelectDirectory.Text = "...";
            this.btnSelectDirectory.UseVisualStyleBackColor = true;
            this.btnSelectDirectory.Click += new System.EventHandler(this.btnSelectDirectory_Click);
            // 
            // txtPicturesDirectory
            // 
            this.txtPicturesDirectory.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.txtPicturesDirectory.Location = new System.Drawing.Point(190, 19);
            this.txtPicturesDirectory.Name = "txtPicturesDirectory";
            this.txtPicturesDirectory.Size = new System.Drawing.Size(762, 49);
            this.txtPicturesDirectory.TabIndex = 1;
            // 
            // PicPathLbl
            // 
            this.PicPathLbl.AutoSize = true;
            this.PicPathLbl.Location = new System.Drawing.Point(20, 22);
            this.PicPathLbl.Name = "PicPathLbl";
            this.PicPathLbl.Size = new System.Drawing.Size(159, 36);
            this.PicPathLbl.TabIndex = 0;
            this.PicPathLbl.Text = "图片路径";
            // 
            // tableLayoutPanel3
            // 
            this.tableLayoutPanel3.ColumnCount = 2;
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 35F));
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 65F));
            this.tableLayoutPanel3.Controls.Add(this.chkShowAnnotation, 0, 0);
            this.tableLayoutPanel3.Controls.Add(this.panelAnnotationPosition, 1, 0);
            this.tableLayoutPanel3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel3.Location = new System.Drawing.Point(3, 253);
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            this.tableLayoutPanel3.RowCount = 1;
            this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel3.Size = new System.Drawing.Size(961, 100);
            this.tableLayoutPanel3.TabIndex = 3;
            // 
            // chkShowAnnotation
            // 
            this.chkShowAnnotation.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.chkShowAnnotation.AutoSize = true;
            this.chkShowAnnotation.Location = new System.Drawing.Point(20, 29);
            this.chkShowAnnotation.Margin = new System.Windows.Forms.Padding(20, 5, 5, 5);
            this.chkShowAnnotation.Name = "chkShowAnnotation";
            this.chkShowAnnotation.Size = new System.Drawing.Size(205, 41);
            this.chkShowAnnotation.TabIndex = 0;
            this.chkShowAnnotation.Text = "添加标注";
            this.chkShowAnnotation.UseVisualStyleBackColor = true;
            this.chkShowAnnotation.CheckedChanged += new System.EventHandler(this.chkShowAnnotation_CheckedChanged);
            // 
            // panelAnnotationPosition
            // 
            this.panelAnnotationPosition.Controls.Add(this.cbxAnnotationPosition);
            this.panelAnnotationPosition.Controls.Add(this.AnnotationPositionLbl);
            this.panelAnnotationPosition.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelAnnotationPosition.Location = new System.Drawing.Point(339, 3);
            this.panelAnnotationPosition.Name = "panelAnnotationPosition";
            this.panelAnnotationPosition.Size = new System.Drawing.Size(619, 94);
            this.panelAnnotationPosition.TabIndex = 1;
            // 
            // cbxAnnotationPosition
            // 
            this.cbxAnnotationPosition.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbxAnnotationPosition.FormattingEnabled = true;
            this.cbxAnnotationPosition.Location = new System.Drawing.Point(191, 27);
            this.cbxAnnotationPosition.Name = "cbxAnnotationPosition";
            this.cbxAnnotationPosition.Size = new System.Drawing.Size(229, 44);
            this.cbxAnnotationPosition.TabIndex = 1;
            // 
            // AnnotationPositionLbl
            // 
            this.AnnotationPositionLbl.AutoSize = true;
            this.AnnotationPositionLbl.Location = new System.Drawing.Point(16, 27);
            this.AnnotationPositionLbl.Name = "AnnotationPositionLbl";
            this.AnnotationPositionLbl.Size = new System.Drawing.Size(159, 36);
            this.AnnotationPositionLbl.TabIndex = 0;
            this.AnnotationPositionLbl.Text = "标注位置";
            // 
            // SelectInsertPictureRangeCtl
            // 
            this.SelectInsertPictureRangeCtl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.SelectInsertPictureRangeCtl.Location = new System.Drawing.Point(5, 361);
            this.SelectInsertPictureRangeCtl.Margin = new System.Windows.Forms.Padding(5);
            this.SelectInsertPictureRangeCtl.Name = "SelectInsertPictureRangeCtl";
            this.SelectInsertPictureRangeCtl.PromptText = null;
            this.SelectInsertPictureRangeCtl.Size = new System.Drawing.Size(957, 58);
            this.SelectInsertPictureRangeCtl.TabIndex = 4;
            this.SelectInsertPictureRangeCtl.TitleText = null;
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.stckPictureSize);
            this.panel2.Controls.Add(this.cbxPictureSizeMode);
            this.panel2.Controls.Add(this.PicSizeModeLbl);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel2.Location = new System.Drawing.Point(3, 96);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(961, 100);
            this.panel2.TabIndex = 5;
            // 
            // stckPictureSize
            // 
            this.stckPictureSize.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.stckPictureSize.Controls.Add(this.txtPictureHeight);
            this.stckPictureSize.Controls.Add(this.HeightLbl);
            this.stckPictureSize.Controls.Add(this.txtPictureWidth);
            this.stckPictureSize.Controls.Add(this.WidthLbl);
            this.stckPictureSize.Location = new System.Drawing.Point(492, -1);
            this.stckPictureSize.Name = "stckPictureSize";
            this.stckPictureSize.Size = new System.Drawing.Size(460, 98);
            this.stckPictureSize.TabIndex = 2;
            // 
            // txtPictureHeight
            // 
            this.txtPictureHeight.Location = new System.Drawing.Point(341, 23);
            this.txtPictureHeight.Name = "txtPictureHeight";
            this.txtPictureHeight.Size = new System.Drawing.Size(59, 49);
            this.txtPictureHeight.TabIndex = 1;
            // 
            // HeightLbl
            // 
            this.HeightLbl.AutoSize = true;
            this.HeightLbl.Location = new System.Drawing.Point(248, 28);
            this.HeightLbl.Name = "HeightLbl";
            this.HeightLbl.Size = new System.Drawing.Size(87, 36);
            this.HeightLbl.TabIndex = 0;
            this.HeightLbl.Text = "高度";
            // 
            // txtPictureWidth
            // 
            this.txtPictureWidth.Location = new System.Drawing.Point(155, 23);
            this.txtPictureWidth.Name = "txtPictureWidth";
            this.txtPictureWidth.Size = new System.Drawing.Size(59, 49);
            this.txtPictureWidth.TabIndex = 1;
            // 
            // WidthLbl
            // 
            this.WidthLbl.AutoSize = true;
            this.WidthLbl.Location = new System.Drawing.Point(62, 28);
            this.WidthLbl.Name = "WidthLbl";
            this.WidthLbl.Size = new System.Drawing.Size(87, 36);
            this.WidthLbl.TabIndex = 0;
            this.WidthLbl.Text = "宽度";
            // 
            // cbxPictureSizeMode
            // 
            this.cbxPictureSizeMode.DropDownHeight = 200;
            this.cbxPictureSizeMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbxPictureSizeMode.DropDownWidth = 200;
            this.cbxPictureSizeMode.FormattingEnabled = true;
            this.cbxPictureSizeMode.IntegralHeight = false;
            this.cbxPictureSizeMode.Location = new System.Drawing.Point(185, 27);
            this.cbxPictureSizeMode.Name = "cbxPictureSizeMode";
            this.cbxPictureSizeMode.Size = new System.Drawing.Size(248, 44);
            this.cbxPictureSizeMode.TabIndex = 1;
            this.cbxPictureSizeMode.SelectedIndexChanged += new System.EventHandler(this.cbxPictureSizeMode_SelectedIndexChanged);
            // 
            // PicSizeModeLbl
            // 
            this.PicSizeModeLbl.AutoSize = true;
            this.PicSizeModeLbl.Location = new System.Drawing.Point(20, 27);
            this.PicSizeModeLbl.Name = "PicSizeModeLbl";
            this.PicSizeModeLbl.Size = new System.Drawing.Size(159, 36);
            this.PicSizeModeLbl.TabIndex = 0;
            this.PicSizeModeLbl.Text = "图片大小";
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this.ProgressInsertPicLbl);
            this.panel3.Controls.Add(this.btnInsertPictures);
            this.panel3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel3.Location = new System.Drawing.Point(3, 427);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(961, 100);
            this.panel3.TabIndex = 6;
            // 
            // ProgressInsertPicLbl
            // 
            this.ProgressInsertPicLbl.AutoSize = true;
            this.ProgressInsertPicLbl.ForeColor = System.Drawing.SystemColors.HotTrack;
            this.ProgressInsertPicLbl.Location = new System.Drawing.Point(9, 26);
            this.ProgressInsertPicLbl.Margin = new System.Windows.Forms.Padding(10, 5, 5, 5);
            this.ProgressInsertPicLbl.Name = "ProgressInsertPicLbl";
            this.ProgressInsertPicLbl.Size = new System.Drawing.Size(87, 36);
            this.ProgressInsertPicLbl.TabIndex = 8;
            this.ProgressInsertPicLbl.Text = "状态";
            // 
            // btnInsertPictures
            // 
            this.btnInsertPictures.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnInsertPictures.Location = new System.Drawing.Point(750, 15);
            this.btnInsertPictures.Margin = new System.Windows.Forms.Padding(3, 3, 20, 3);
            this.btnInsertPictures.Name = "btnInsertPictures";
            this.btnInsertPictures.Size = new System.Drawing.Size(191, 58);
            this.btnInsertPictures.TabIndex = 7;
            this.btnInsertPictures.Text = "开始插入";
            this.btnInsertPictures.UseVisualStyleBackColor = true;
            this.btnInsertPictures.Click += new System.EventHandler(this.btnInsertPictures_Click);
            // 
            // chkAutoFitCellSize
            // 
            this.chkAutoFitCellSize.AutoSize = true;
            this.chkAutoFitCellSize.Location = new System.Drawing.Point(20, 204);
            this.chkAutoFitCellSize.Margin = new System.Windows.Forms.Padding(20, 5, 5, 5);
            this.chkAutoFitCellSize.Name = "chkAutoFitCellSize";
            this.chkAutoFitCellSize.Size = new System.Drawing.Size(349, 41);
            this.chkAutoFitCellSize.TabIndex = 2;
            this.chkAutoFitCellSize.Text = "自适应单元格大小";
            this.chkAutoFitCellSize.UseVisualStyleBackColor = true;
            // 
            // FrmBatchInsertPictures
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(18F, 36F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(967, 527);
            this.Controls.Add(this.tableLayoutPanel1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmBatchInsertPictures";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "批量插入图片";
            this.TopMost = true;
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.tableLayoutPanel3.ResumeLayout(false);
            this.tableLayoutPanel3.PerformLayout();
            this.panelAnnotationPosition.ResumeLayout(false);
            this.panelAnnotationPosition.PerformLayout();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.stckPictureSize.ResumeLayout(false);
            this.stckPictureSize.PerformLayout();
            this.panel3.ResumeLayout(false);
            this.panel3.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
