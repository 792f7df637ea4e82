namespace GarroZa.WinFormUI
{
    partial class FrmHighLightCellSetting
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
            this.ColorLbl = new System.Windows.Forms.Label();
            this.ShowStyleLbl = new System.Windows.Forms.Label();
            this.ChangeColorBtn = new System.Windows.Forms.Button();
            this.ConfirmBtn = new System.Windows.Forms.Button();
            this.ShowRowColCbx = new System.Windows.Forms.ComboBox();
            this.SuspendLayout();
            // 
            // ColorLbl
            // 
            this.ColorLbl.AutoSize = true;
            this.ColorLbl.Location = new System.Drawing.Point(85, 51);
            this.ColorLbl.Name = "ColorLbl";
            this.ColorLbl.Size = new System.Drawing.Size(87, 36);
            this.ColorLbl.TabIndex = 0;
            this.ColorLbl.Text = "颜色";
            // 
            // ShowStyleLbl
            // 
            this.ShowStyleLbl.AutoSize = true;
            this.ShowStyleLbl.Location = new System.Drawing.Point(85, 143);
            this.ShowStyleLbl.Name = "ShowStyleLbl";
            this.ShowStyleLbl.Size = new System.Drawing.Size(123, 36);
            this.ShowStyleLbl.TabIndex = 1;
            this.ShowStyleLbl.Text = "显示项";
            // 
            // ChangeColorBtn
            // 
            this.ChangeColorBtn.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.ChangeColorBtn.Cursor = System.Windows.Forms.Cursors.Hand;
            this.ChangeColorBtn.Location = new System.Drawing.Point(243, 42);
            this.ChangeColorBtn.Name = "ChangeColorBtn";
            this.ChangeColorBtn.Size = new System.Drawing.Size(382, 54);
            this.ChangeColorBtn.TabIndex = 2;
            this.ChangeColorBtn.UseVisualStyleBackColor = false;
            this.ChangeColorBtn.Click += new System.EventHandler(this.ChangeColorBtn_Click);
            // 
            // ConfirmBtn
            // 
            this.ConfirmBtn.Location = new System.Drawing.Point(222, 262);
            this.ConfirmBtn.Name = "ConfirmBtn";
            this.ConfirmBtn.Size = new System.Drawing.Size(209, 58);
            this.ConfirmBtn.TabIndex = 4;
            this.ConfirmBtn.Text = "确定";
            this.ConfirmBtn.UseVisualStyleBackColor = true;
            this.ConfirmBtn.Click += new System.EventHandler(this.ConfirmBtn_Click);
            // 
            // ShowRowColCbx
            // 
            this.ShowRowColCbx.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ShowRowColCbx.DropDownWidth = 200;
            this.ShowRowColCbx.FormattingEnabled = true;
            this.ShowRowColCbx.Location = new System.Drawing.Point(243, 135);
            this.ShowRowColCbx.Name = "ShowRowColCbx";
            this.ShowRowColCbx.Size = new System.Drawing.Size(382, 44);
            this.ShowRowColCbx.TabIndex = 5;
            // 
            // FrmHighLightCellSetting
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(18F, 36F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(670, 339);
            this.Controls.Add(this.ShowRowColCbx);
            this.Controls.Add(this.ConfirmBtn);
            this.Controls.Add(this.ChangeColorBtn);
            this.Controls.Add(this.ShowStyleLbl);
            this.Controls.Add(this.ColorLbl);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmHighLightCellSetting";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "聚光灯设置";
            this.TopMost = true;
            this.Load += new System.EventHandler(this.FrmHighLightCellSetting_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label ColorLbl;
        private System.Windows.Forms.Label ShowStyleLbl;
        private System.Windows.Forms.Button ChangeColorBtn;
        private System.Windows.Forms.Button ConfirmBtn;
        private System.Windows.Forms.ComboBox ShowRowColCbx;
    }
}
