namespace GarroZa.WinFormUI
{
    partial class FrmIDCardMasking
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
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.MaskLast6DigitsRadioBtn = new System.Windows.Forms.RadioButton();
            this.MaskIDCardNORadioBtn = new System.Windows.Forms.RadioButton();
            this.MaskBirthdayRadioBtn = new System.Windows.Forms.RadioButton();
            this.ConfirmBtn = new System.Windows.Forms.Button();
            this.DescriptionLbl = new System.Windows.Forms.Label();
            this.tableLayoutPanel1.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.SelectRangeCtl, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.groupBox1, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.ConfirmBtn, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this.DescriptionLbl, 0, 2);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 4;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 70F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(800, 450);
            this.tableLayoutPanel1.TabIndex = 3;
            // 
            // SelectRangeCtl
            // 
            this.SelectRangeCtl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.SelectRangeCtl.Location = new System.Drawing.Point(3, 3);
            this.SelectRangeCtl.Name = "SelectRangeCtl";
            this.SelectRangeCtl.PromptText = null;
            this.SelectRangeCtl.Size = new System.Drawing.Size(794, 89);
            this.SelectRangeCtl.TabIndex = 0;
            this.SelectRangeCtl.TitleText = null;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.MaskLast6DigitsRadioBtn);
            this.groupBox1.Controls.Add(this.MaskIDCardNORadioBtn);
            this.groupBox1.Controls.Add(this.MaskBirthdayRadioBtn);
            this.groupBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBox1.Location = new System.Drawing.Point(3, 98);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(794, 184);
            this.groupBox1.TabIndex = 1;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "变星选项";
            // 
            // MaskLast6DigitsRadioBtn
            // 
            this.MaskLast6DigitsRadioBtn.AutoSize = true;
            this.MaskLast6DigitsRadioBtn.Location = new System.Drawing.Point(362, 115);
            this.MaskLast6DigitsRadioBtn.Name = "MaskLast6DigitsRadioBtn";
            this.MaskLast6DigitsRadioBtn.Size = new System.Drawing.Size(221, 40);
            this.MaskLast6DigitsRadioBtn.TabIndex = 5;
            this.MaskLast6DigitsRadioBtn.Text = "隐藏后6位";
            this.MaskLast6DigitsRadioBtn.UseVisualStyleBackColor = true;
            this.MaskLast6DigitsRadioBtn.CheckedChanged += new System.EventHandler(this.MaskLast6DigitsRadioBtn_CheckedChanged);
            // 
            // MaskIDCardNORadioBtn
            // 
            this.MaskIDCardNORadioBtn.AutoSize = true;
            this.MaskIDCardNORadioBtn.Location = new System.Drawing.Point(21, 115);
            this.MaskIDCardNORadioBtn.Name = "MaskIDCardNORadioBtn";
            this.MaskIDCardNORadioBtn.Size = new System.Drawing.Size(257, 40);
            this.MaskIDCardNORadioBtn.TabIndex = 4;
            this.MaskIDCardNORadioBtn.Text = "仅保留前4位";
            this.MaskIDCardNORadioBtn.UseVisualStyleBackColor = true;
            this.MaskIDCardNORadioBtn.CheckedChanged += new System.EventHandler(this.MaskIDCardNORadioBtn_CheckedChanged);
            // 
            // MaskBirthdayRadioBtn
            // 
            this.MaskBirthdayRadioBtn.AutoSize = true;
            this.MaskBirthdayRadioBtn.Checked = true;
            this.MaskBirthdayRadioBtn.Location = new System.Drawing.Point(21, 48);
            this.MaskBirthdayRadioBtn.Name = "MaskBirthdayRadioBtn";
            this.MaskBirthdayRadioBtn.Size = new System.Drawing.Size(545, 40);
            this.MaskBirthdayRadioBtn.TabIndex = 3;
            this.MaskBirthdayRadioBtn.TabStop = true;
            this.MaskBirthdayRadioBtn.Text = "隐藏出生日期(显示前6后4位）";
            this.MaskBirthdayRadioBtn.UseVisualStyleBackColor = true;
            this.MaskBirthdayRadioBtn.CheckedChanged += new System.EventHandler(this.MaskBirthdayRadioBtn_CheckedChanged);
            // 
            // ConfirmBtn
            // 
            this.ConfirmBtn.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.ConfirmBtn.Location = new System.Drawing.Point(302, 367);
            this.ConfirmBtn.Name = "ConfirmBtn";
            this.ConfirmBtn.Size = new System.Drawing.Size(195, 70);
            this.ConfirmBtn.TabIndex = 3;
            this.ConfirmBtn.Text = "确定";
            this.ConfirmBtn.UseVisualStyleBackColor = true;
            this.ConfirmBtn.Click += new System.EventHandler(this.ConfirmBtn_Click);
            // 
            // DescriptionLbl
            // 
            this.DescriptionLbl.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.DescriptionLbl.AutoSize = true;
            this.DescriptionLbl.Font = new System.Drawing.Font("宋体", 7.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.DescriptionLbl.ForeColor = System.Drawing.SystemColors.Highlight;
            this.DescriptionLbl.Location = new System.Drawing.Point(3, 305);
            this.DescriptionLbl.Name = "DescriptionLbl";
            this.DescriptionLbl.Size = new System.Drawing.Size(373, 30);
            this.DescriptionLbl.TabIndex = 2;
            this.DescriptionLbl.Text = "例：312618199907091127，";
            // 
            // FrmIDCardMasking
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(18F, 36F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(800, 450);
            this.Controls.Add(this.tableLayoutPanel1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmIDCardMasking";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "身份证部分变星号";
            this.TopMost = true;
            this.Load += new System.EventHandler(this.FrmIDCardMasking_Load);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private SelectRangeUsrControl SelectRangeCtl;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.RadioButton MaskLast6DigitsRadioBtn;
        private System.Windows.Forms.RadioButton MaskIDCardNORadioBtn;
        private System.Windows.Forms.RadioButton MaskBirthdayRadioBtn;
        private System.Windows.Forms.Button ConfirmBtn;
        private System.Windows.Forms.Label DescriptionLbl;
    }
}
