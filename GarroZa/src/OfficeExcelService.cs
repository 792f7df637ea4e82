/*
 * Restores backups for the workbook that is open in Excel. It loads the backup records stored
 * under that workbook's full path and shows a message if there are none. Otherwise it deletes the
 * records and files returned by a second query keyed on the loaded ids. It then opens the backup
 * manager form, which gets the loaded records and this service's Excel application, context, range
 * helper and functions object.
 */
using Microsoft.Office.Interop.Excel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using CyroTra;
using Serilog;
using static GarroZa.RangeHelper;
using GarroZa.WinFormUI;
using System;
using System.Linq;
using System.IO;
using System.Windows;
using System.Security.Cryptography;

namespace GarroZa
{
    public class OfficeExcelService : IOfficeExcelService
    {
        private ThisAddIn _MyThisAddin;
        private Microsoft.Office.Interop.Excel.Application _thisExcelApp;
        private readonly AppBaseCtx _AppCtx;
        private readonly IniOperations _IniOp;
        private readonly Serilog.ILogger _AppLogger;
        private readonly ExcelFunctions _MyExcelFuncs;
        private readonly RangeHelper _MyRangeHelper;
        public OfficeExcelService(AppBaseCtx appCtx, ExcelFunctions excelFuncs, RangeHelper rangeHelper)
        {

            this._AppCtx = appCtx;
            this._IniOp = appCtx.IniOp;
            this._AppLogger = appCtx.AppLogger;


            // Globals.ThisAddIn is dereferenced here, so the service must be built after the
            // add-in object exists, and the Excel application is taken from it only once.
            this._MyThisAddin = Globals.ThisAddIn;
            this._thisExcelApp = _MyThisAddin.Application;
            this._MyExcelFuncs = excelFuncs;
            this._MyRangeHelper = rangeHelper;

        }

        public void RestoreBackupHistoryBtn_Click()
        {

            try
            {
                // The workbook's full path is the key for its backup records; with no active
                // workbook this throws, and the outer catch only writes the error to the console.
                var dbPath = _thisExcelApp.ActiveWorkbook.FullName;
                var backupRecords = this._AppCtx.AppDataDBHelper.GetBackupHistories(dbPath, (int[])null);
                // When no records are found, nothing is deleted and no form opens.
                if (backupRecords == null || backupRecords.Count < 1)
                {
                    System.Windows.Forms.MessageBox.Show("NoBackupHistories");
                    return;
                }
                else
                {
                    // Any exception during deletion is dropped by the empty catch, so the manager
                    // form still opens with the records already loaded.
                    try
                    {
                        var currentIds = backupRecords.Select((i) => i.Id).ToList();
                        // Records of this workbook other than the ids already loaded; each one's file
                        // is removed before its record so no record is left without its file.
                        var otherRecords = _AppCtx.AppDataDBHelper.GetBackupHistories(dbPath, currentIds.ToArray());
                        foreach (BackupRecord r in otherRecords)
                        {
                            if (System.IO.File.Exists(r.ToPath))
                            {
                                File.Delete(r.ToPath);
                            }
                            _AppCtx.AppDataDBHelper.DelBackupRecord(r.Id);
                        }
                    }
                    catch { }
                    
                    var frmBKManager = new FrmBackupManager(this._thisExcelApp, this._AppCtx, this._MyRangeHelper, this._MyExcelFuncs, backupRecords);
                    frmBKManager.Show();
                }
            }
            catch (Exception e1)
            {
                Console.WriteLine(e1.ToString());
            }


        }
    }
}
