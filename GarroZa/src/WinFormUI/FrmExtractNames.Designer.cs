namespace GarroZa.WinFormUI
{
    partial class FrmExtractNames
    {
        private System.ComponentModel.IContainer components = null;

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
            this.SrcSelectRangeCtl = new SelectRangeUsrControl();
            this.DstSelectRangeCtl = new SelectRangeUsrControl();
            this.SplitPanel = new System.Windows.Forms.Panel();
            this.SplitTxt = new System.Windows.Forms.TextBox();
            this.SplitLbl = new System.Windows.Forms.Label();
            this.ConfirmBtn = new System.Windows.Forms.Button();
            this.tableLayoutPanel1.SuspendLayout();
            this.SplitPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.SrcSelectRangeCtl, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.DstSelectRangeCtl, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.SplitPanel, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.ConfirmBtn, 0, 3);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 4;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 36F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 36F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 36F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(460, 170);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // SrcSelectRangeCtl
            // 
            this.SrcSelectRangeCtl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.SrcSelectRangeCtl.Location = new System.Drawing.Point(3, 3);
            this.SrcSelectRangeCtl.Name = "SrcSelectRangeCtl";
            this.SrcSelectRangeCtl.PromptText = null;
            this.SrcSelectRangeCtl.Size = new System.Drawing.Size(454, 30);
            this.SrcSelectRangeCtl.TabIndex = 0;
            this.SrcSelectRangeCtl.TitleText = null;
            // 
            // DstSelectRangeCtl
            // 
            this.DstSelectRangeCtl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.DstSelectRangeCtl.Location = new System.Drawing.Point(3, 39);
            this.DstSelectRangeCtl.Name = "DstSelectRangeCtl";
            this.DstSelectRangeCtl.PromptText = null;
            this.DstSelectRangeCtl.Size = new System.Drawing.Size(454, 30);
            this.DstSelectRangeCtl.TabIndex = 1;
            this.DstSelectRangeCtl.TitleText = null;
            // 
            // SplitPanel
            // 
            this.SplitPanel.Controls.Add(this.SplitTxt);
            this.SplitPanel.Controls.Add(this.SplitLbl);
            this.SplitPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.SplitPanel.Location = new System.Drawing.Point(3, 75);
            this.SplitPanel.Name = "SplitPanel";
            this.SplitPanel.Size = new System.Drawing.Size(454, 30);
            this.SplitPanel.TabIndex = 2;
            // 
            // SplitTxt
            // 
            this.SplitTxt.Location = new System.Drawing.Point(150, 4);
            this.SplitTxt.Name = "SplitTxt";
            this.SplitTxt.Size = new System.Drawing.Size(60, 20);
            this.SplitTxt.TabIndex = 1;
            // 
            // SplitLbl
            // 
            this.SplitLbl.AutoSize = true;
            this.SplitLbl.Location = new System.Drawing.Point(0, 7);
            this.SplitLbl.Name = "SplitLbl";
            this.SplitLbl.Size = new System.Drawing.Size(55, 13);
            this.SplitLbl.TabIndex = 0;
            this.SplitLbl.Text = "分隔符";
            // 
            // ConfirmBtn
            // 
            this.ConfirmBtn.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.ConfirmBtn.Location = new System.Drawing.Point(180, 124);
            this.ConfirmBtn.Name = "ConfirmBtn";
            this.ConfirmBtn.Size = new System.Drawing.Size(100, 32);
            this.ConfirmBtn.TabIndex = 3;
            this.ConfirmBtn.Text = "确定";
            this.ConfirmBtn.UseVisualStyleBackColor = true;
            this.ConfirmBtn.Click += new System.EventHandler(this.ConfirmBtn_Click);
            // 
            // FrmExtractNames
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(460, 170);
            this.Controls.Add(this.tableLayoutPanel1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmExtractNames";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "提取姓名";
            this.TopMost = true;
            this.Load += new System.EventHandler(this.FrmExtractNames_Load);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.SplitPanel.ResumeLayout(false);
            this.SplitPanel.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private SelectRangeUsrControl SrcSelectRangeCtl;
        private SelectRangeUsrControl DstSelectRangeCtl;
        private System.Windows.Forms.Panel SplitPanel;
        private System.Windows.Forms.TextBox SplitTxt;
        private System.Windows.Forms.Label SplitLbl;
        private System.Windows.Forms.Button ConfirmBtn;
    }
}
