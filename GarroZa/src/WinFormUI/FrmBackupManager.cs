using System.Collections.Generic;
using CyroTra;
using Excel = Microsoft.Office.Interop.Excel;

namespace GarroZa.WinFormUI
{
    /// <summary>
    /// The shared backup manager, restoring a copy by opening it in Excel.
    /// </summary>
    public class FrmBackupManager : CyroTra.WinFormUI.FrmBackupManager
    {
        public FrmBackupManager(Excel.Application excelApp, AppBaseCtx appCtx, RangeHelper rangeHelper, ExcelFunctions excelFuncs, List<BackupRecord> backupRecords)
            : base(appCtx, backupRecords, path => excelApp.Workbooks.Open(path))
        {
        }
    }
}
