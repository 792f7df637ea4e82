namespace CyroTra.WinFormUI
{
    partial class FrmBackupManager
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
            this.BackupLvw = new System.Windows.Forms.ListView();
            this.TimeColumn = new System.Windows.Forms.ColumnHeader();
            this.CommandColumn = new System.Windows.Forms.ColumnHeader();
            this.FileColumn = new System.Windows.Forms.ColumnHeader();
            this.ButtonsPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.DeleteBtn = new System.Windows.Forms.Button();
            this.RestoreBtn = new System.Windows.Forms.Button();
            this.ButtonsPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // BackupLvw
            // 
            this.BackupLvw.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.TimeColumn,
            this.CommandColumn,
            this.FileColumn});
            this.BackupLvw.Dock = System.Windows.Forms.DockStyle.Fill;
            this.BackupLvw.FullRowSelect = true;
            this.BackupLvw.HideSelection = false;
            this.BackupLvw.Location = new System.Drawing.Point(0, 0);
            this.BackupLvw.MultiSelect = false;
            this.BackupLvw.Name = "BackupLvw";
            this.BackupLvw.Size = new System.Drawing.Size(600, 300);
            this.BackupLvw.TabIndex = 0;
            this.BackupLvw.UseCompatibleStateImageBehavior = false;
            this.BackupLvw.View = System.Windows.Forms.View.Details;
            // 
            // TimeColumn
            // 
            this.TimeColumn.Text = "时间";
            this.TimeColumn.Width = 140;
            // 
            // CommandColumn
            // 
            this.CommandColumn.Text = "操作";
            this.CommandColumn.Width = 140;
            // 
            // FileColumn
            // 
            this.FileColumn.Text = "备份文件";
            this.FileColumn.Width = 300;
            // 
            // ButtonsPanel
            // 
            this.ButtonsPanel.Controls.Add(this.DeleteBtn);
            this.ButtonsPanel.Controls.Add(this.RestoreBtn);
            this.ButtonsPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.ButtonsPanel.FlowDirection = System.Windows.Forms.FlowDirection.RightToLeft;
            this.ButtonsPanel.Location = new System.Drawing.Point(0, 300);
            this.ButtonsPanel.Name = "ButtonsPanel";
            this.ButtonsPanel.Size = new System.Drawing.Size(600, 40);
            this.ButtonsPanel.TabIndex = 1;
            // 
            // DeleteBtn
            // 
            this.DeleteBtn.Name = "DeleteBtn";
            this.DeleteBtn.Size = new System.Drawing.Size(100, 30);
            this.DeleteBtn.TabIndex = 1;
            this.DeleteBtn.Text = "删除";
            this.DeleteBtn.UseVisualStyleBackColor = true;
            this.DeleteBtn.Click += new System.EventHandler(this.DeleteBtn_Click);
            // 
            // RestoreBtn
            // 
            this.RestoreBtn.Name = "RestoreBtn";
            this.RestoreBtn.Size = new System.Drawing.Size(100, 30);
            this.RestoreBtn.TabIndex = 0;
            this.RestoreBtn.Text = "恢复";
            this.RestoreBtn.UseVisualStyleBackColor = true;
            this.RestoreBtn.Click += new System.EventHandler(this.RestoreBtn_Click);
            // 
            // FrmBackupManager
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(600, 340);
            this.Controls.Add(this.BackupLvw);
            this.Controls.Add(this.ButtonsPanel);
            this.MinimizeBox = false;
            this.Name = "FrmBackupManager";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "恢复备份";
            this.TopMost = true;
            this.Load += new System.EventHandler(this.FrmBackupManager_Load);
            this.ButtonsPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.ListView BackupLvw;
        private System.Windows.Forms.ColumnHeader TimeColumn;
        private System.Windows.Forms.ColumnHeader CommandColumn;
        private System.Windows.Forms.ColumnHeader FileColumn;
        private System.Windows.Forms.FlowLayoutPanel ButtonsPanel;
        private System.Windows.Forms.Button DeleteBtn;
        private System.Windows.Forms.Button RestoreBtn;
    }
}
