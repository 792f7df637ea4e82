namespace GarroZa.WinFormUI
{
    partial class SelectRangeUsrControl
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
            this.RangeTxt = new System.Windows.Forms.TextBox();
            this.SelectRangeBtn = new System.Windows.Forms.Button();
            this.TitleLbl = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // RangeTxt
            // 
            this.RangeTxt.Dock = System.Windows.Forms.DockStyle.Fill;
            this.RangeTxt.Location = new System.Drawing.Point(120, 0);
            this.RangeTxt.Name = "RangeTxt";
            this.RangeTxt.Size = new System.Drawing.Size(290, 20);
            this.RangeTxt.TabIndex = 1;
            // 
            // SelectRangeBtn
            // 
            this.SelectRangeBtn.Dock = System.Windows.Forms.DockStyle.Right;
            this.SelectRangeBtn.Location = new System.Drawing.Point(410, 0);
            this.SelectRangeBtn.Name = "SelectRangeBtn";
            this.SelectRangeBtn.Size = new System.Drawing.Size(40, 30);
            this.SelectRangeBtn.TabIndex = 2;
            this.SelectRangeBtn.Text = "...";
            this.SelectRangeBtn.UseVisualStyleBackColor = true;
            this.SelectRangeBtn.Click += new System.EventHandler(this.SelectRangeBtn_Click);
            // 
            // TitleLbl
            // 
            this.TitleLbl.Dock = System.Windows.Forms.DockStyle.Left;
            this.TitleLbl.Location = new System.Drawing.Point(0, 0);
            this.TitleLbl.Name = "TitleLbl";
            this.TitleLbl.Size = new System.Drawing.Size(120, 30);
            this.TitleLbl.TabIndex = 0;
            this.TitleLbl.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // SelectRangeUsrControl
            // 
            this.Controls.Add(this.RangeTxt);
            this.Controls.Add(this.SelectRangeBtn);
            this.Controls.Add(this.TitleLbl);
            this.Name = "SelectRangeUsrControl";
            this.Size = new System.Drawing.Size(450, 30);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.TextBox RangeTxt;
        private System.Windows.Forms.Button SelectRangeBtn;
        private System.Windows.Forms.Label TitleLbl;
    }
}
