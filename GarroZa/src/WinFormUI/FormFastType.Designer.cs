namespace GarroZa.WinFormUI
{
    partial class FormFastType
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
            this.SelectRangeCtl = new SelectRangeUsrControl();
            this.TipLbl = new System.Windows.Forms.Label();
            this.ValuesLbx = new System.Windows.Forms.ListBox();
            this.ConfirmBtn = new System.Windows.Forms.Button();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.SelectRangeCtl, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.TipLbl, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.ValuesLbx, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.ConfirmBtn, 0, 3);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 4;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 36F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 44F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(460, 300);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // SelectRangeCtl
            // 
            this.SelectRangeCtl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.SelectRangeCtl.Location = new System.Drawing.Point(3, 3);
            this.SelectRangeCtl.Name = "SelectRangeCtl";
            this.SelectRangeCtl.PromptText = null;
            this.SelectRangeCtl.Size = new System.Drawing.Size(454, 30);
            this.SelectRangeCtl.TabIndex = 0;
            this.SelectRangeCtl.TitleText = null;
            // 
            // TipLbl
            // 
            this.TipLbl.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.TipLbl.AutoSize = true;
            this.TipLbl.Location = new System.Drawing.Point(3, 44);
            this.TipLbl.Name = "TipLbl";
            this.TipLbl.Size = new System.Drawing.Size(0, 13);
            this.TipLbl.TabIndex = 1;
            // 
            // ValuesLbx
            // 
            this.ValuesLbx.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ValuesLbx.Location = new System.Drawing.Point(3, 69);
            this.ValuesLbx.Name = "ValuesLbx";
            this.ValuesLbx.SelectionMode = System.Windows.Forms.SelectionMode.None;
            this.ValuesLbx.Size = new System.Drawing.Size(454, 184);
            this.ValuesLbx.TabIndex = 2;
            // 
            // ConfirmBtn
            // 
            this.ConfirmBtn.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.ConfirmBtn.Location = new System.Drawing.Point(180, 262);
            this.ConfirmBtn.Name = "ConfirmBtn";
            this.ConfirmBtn.Size = new System.Drawing.Size(100, 32);
            this.ConfirmBtn.TabIndex = 3;
            this.ConfirmBtn.Text = "确定";
            this.ConfirmBtn.UseVisualStyleBackColor = true;
            this.ConfirmBtn.Click += new System.EventHandler(this.ConfirmBtn_Click);
            // 
            // FormFastType
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(460, 300);
            this.Controls.Add(this.tableLayoutPanel1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormFastType";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "快速录入";
            this.TopMost = true;
            this.Load += new System.EventHandler(this.FormFastType_Load);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private SelectRangeUsrControl SelectRangeCtl;
        private System.Windows.Forms.Label TipLbl;
        private System.Windows.Forms.ListBox ValuesLbx;
        private System.Windows.Forms.Button ConfirmBtn;
    }
}
