using System.Collections.Generic;
using CyroTra;
using Word = Microsoft.Office.Interop.Word;

namespace PellaRia.WinFormUI
{
    /// <summary>
    /// The shared backup manager, restoring a copy by opening it in Word.
    /// </summary>
    public class FrmBackupManager : CyroTra.WinFormUI.FrmBackupManager
    {
        public FrmBackupManager(Word.Application wordApp, AppBaseCtx appCtx, WordFunctions wordFuncs, List<BackupRecord> backupRecords)
            : base(appCtx, backupRecords, path => wordApp.Documents.Open(path))
        {
        }
    }
}
