/*
 * Lists the caller's backup records, one row each, and lets the user restore or delete the
 * selected one. The constructor takes the context, the record list and a callback that opens a
 * path in the host; the logger comes from the context. On Load, the resource texts replace the
 * designer's labels first, and then the rows are filled. Each row's Tag carries its record, which
 * is how both buttons find what to act on. Every handler logs exceptions instead of letting them
 * escape.
 */
using CyroTra.Properties;
using Serilog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace CyroTra.WinFormUI
{
    /// <summary>
    /// Lists the backup copies of the active workbook or document. Restore opens the chosen copy
    /// in the host; Delete removes its file and its record.
    /// </summary>
    public partial class FrmBackupManager : Form
    {
        private AppBaseCtx _AppCtx { get; set; }
        private Action<string> _OpenInHost;
        private ILogger _AppLogger;
        /// <summary>
        /// This is the caller's own list object, so a delete removes the record from the caller's
        /// list as well.
        /// </summary>
        private List<BackupRecord> _BackupRecords;

        public FrmBackupManager(AppBaseCtx appCtx, List<BackupRecord> backupRecords, Action<string> openInHost)
        {
            this._AppCtx = appCtx;
            this._OpenInHost = openInHost;
            // A null context throws here, before any control exists.
            this._AppLogger = this._AppCtx.AppLogger;
            this._BackupRecords = backupRecords;

            InitializeComponent();
        }

        private void init_language()
        {
            try
            {
                // These resource strings overwrite the designer's fixed Chinese texts. If one
                // lookup throws, the later controls keep the designer's texts.
                this.Text = Resources.RestoreBackupHistory;
                this.TimeColumn.Text = Resources.BackupTime;
                this.CommandColumn.Text = Resources.Operation;
                this.FileColumn.Text = Resources.BackupFile;
                this.RestoreBtn.Text = Resources.BackupRestore;
                this.DeleteBtn.Text = Resources.BackupDelete;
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
                // Rows follow list order, and an empty list leaves the view empty. An exception
                // stops filling at that record, and rows already added stay.
                foreach (BackupRecord record in _BackupRecords)
                {
                    // "HH" is a 24-hour clock, so a backup made at 2:05:09 PM shows as 14:05:09.
                    ListViewItem item = new ListViewItem(record.ExecuteTime.ToString("yyyy-MM-dd HH:mm:ss"));
                    item.SubItems.Add(record.Command);
                    item.SubItems.Add(record.ToPath);
                    // GetSelectedRecord casts this Tag back to the record, so every row must carry
                    // one.
                    item.Tag = record;
                    this.BackupLvw.Items.Add(item);
                }
            }
            catch (Exception ex)
            {
                this._AppLogger.Error(ex, "init ui failed.");
            }
        }

        /// <summary>
        /// The record of the selected row, or null after telling the user to select one.
        /// </summary>
        private BackupRecord GetSelectedRecord()
        {
            // MultiSelect is off, so at most one row is selected and index 0 is that row.
            if (this.BackupLvw.SelectedItems.Count < 1)
            {
                MessageBox.Show(Resources.NoBackupSelected);
                return null;
            }
            return (BackupRecord)this.BackupLvw.SelectedItems[0].Tag;
        }

        private void RestoreBtn_Click(object sender, EventArgs e)
        {
            try
            {
                BackupRecord record = GetSelectedRecord();
                if (record == null)
                    return;
                // A record whose file has vanished shows a message and leaves the form open.
                if (!File.Exists(record.ToPath))
                {
                    MessageBox.Show(Resources.BackupFileNotExist);
                    return;
                }
                // The form closes only after the callback returns. If the callback throws, the
                // catch logs the error and the form stays open.
                _OpenInHost(record.ToPath);
                this.Close();
            }
            catch (Exception ex)
            {
                this._AppLogger.Error(ex, "restore backup failed.");
            }
        }

        private void DeleteBtn_Click(object sender, EventArgs e)
        {
            try
            {
                BackupRecord record = GetSelectedRecord();
                if (record == null)
                    return;
                // The file goes before its record, as in the add-ins' clean-up, so no record is
                // left without its file.
                if (File.Exists(record.ToPath))
                {
                    File.Delete(record.ToPath);
                }
                // The database record is removed even when the file was already missing.
                _AppCtx.AppDataDBHelper.DelBackupRecord(record.Id);
                _BackupRecords.Remove(record);
                // Nothing between the lookup and this line changes the selection, so this is the
                // row whose record was deleted.
                this.BackupLvw.Items.Remove(this.BackupLvw.SelectedItems[0]);
            }
            catch (Exception ex)
            {
                this._AppLogger.Error(ex, "delete backup failed.");
            }
        }

        private void FrmBackupManager_Load(object sender, EventArgs e)
        {
            this.init_language();
            this.init_ui();
        }
    }
}
