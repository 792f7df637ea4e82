namespace CyroTra.WinFormUI
{
    partial class FormLoading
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
            this.LoadingLbl = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // LoadingLbl
            // 
            this.LoadingLbl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.LoadingLbl.Location = new System.Drawing.Point(0, 0);
            this.LoadingLbl.Name = "LoadingLbl";
            this.LoadingLbl.Size = new System.Drawing.Size(300, 60);
            this.LoadingLbl.TabIndex = 0;
            this.LoadingLbl.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // FormLoading
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(300, 60);
            this.ControlBox = false;
            this.Controls.Add(this.LoadingLbl);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Name = "FormLoading";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.TopMost = true;
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Label LoadingLbl;
    }
}
