/*
 * Makes timestamped backup copies of the active Excel workbook, logging each one in the app's data
 * store, and snapshots the active sheet's used-range values into instance fields.
 * SaveLastRangeData runs SaveAs first when it is given a non-empty message, then replaces the
 * snapshot fields. Both methods catch their exceptions, log them and return false instead of
 * throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Office.Interop.Excel;
using System.Data.OleDb;
using System.IO;
using System.Windows.Forms;
using Serilog;
using System.ComponentModel;
using System.Linq.Expressions;


namespace GarroZa
{
    public partial class ExcelFunctions
    {
        private List<CellChange> _currentChanges;
        /// <summary>
        /// Holds the used-range values captured by the last SaveLastRangeData call; it is null
        /// while a capture is in progress or after one fails.
        /// </summary>
        private object[,] _originalValues { get; set; }
        /// <summary>
        /// Row and column counts of the used range at the last capture; they are left unchanged
        /// when there is no used range to read.
        /// </summary>
        private int _originalRows;
        private int _originalCols;

        private ThisAddIn MyThisAddin;
        private Microsoft.Office.Interop.Excel.Application _thisExcelApp;
        private readonly CyroTra.AppBaseCtx _AppCtx;
        private readonly CyroTra.IniOperations _IniOp;
        private readonly Serilog.ILogger _AppLogger = null;
        private readonly CyroTra.FunctionCalling MyFunctionCalling;
        private readonly CyroTra.MacrosCalling _MacrosCallingMgr;

        private readonly UserNameProcessMethods _UserNameProcessMethods;
        private readonly UserIDCardProcessMethods _UserIDCardProcessMethods;

        private LastModiRangeArgs _LastModiRangeArgs;

        #region 基础数据操作

        /// <summary>
        /// SaveAsCopySheetData
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public bool SaveAs(string message)
        {
            var flag = false;
            try
            {
                // The null-conditional makes a missing Excel application behave like a missing
                // workbook, which takes the error-logging branch.
                var activeWorkbook = _thisExcelApp ?.ActiveWorkbook;

                if (activeWorkbook != null)
                {

                    // Read-only workbooks get no backup, so the method returns false.
                    if (activeWorkbook.ReadOnly)
                    {
                        _AppLogger.Warning("ReadOnly, SaveAs failed: " + message);

                    }
                    else
                    {
                        // The same timestamp goes into the backup file name and into the stored
                        // record, so the two always match.
                        DateTime currentDate = DateTime.Now;
                        currentDate.ToString("yyyy-MM-dd HH:mm:ss");


                        var fullPath = _thisExcelApp.ActiveWorkbook.FullName;

                        // A path with a drive colon or a leading UNC double backslash has been
                        // saved to disk. A never-saved workbook has a bare name such as Book1,
                        // which matches neither test and is rejected.
                        if (fullPath.Contains(":") || fullPath.StartsWith("\\\\"))
                        {
                            var workbookName = Path.GetFileNameWithoutExtension(fullPath);
                            var extension = Path.GetExtension(fullPath);

                            if (string.IsNullOrEmpty(extension))
                                extension = ".xlsx";

                            // 创建备份目录路径
                            var backupDirectory = Path.Combine(_AppCtx.UserProgramDataDir, "backups");
                            // 检查备份目录是否存在
                            if (!Directory.Exists(backupDirectory))
                            {
                                // 如果不存在，则创建备份目录
                                Directory.CreateDirectory(backupDirectory);
                            }

                            // For Sales.xlsx this yields "excel_Sales_" plus a 14-digit
                            // yyyyMMddHHmmss stamp plus ".xlsx". Names only collide if two backups
                            // of the same workbook fall in the same second.
                            var tmpWorkbookName = "excel_" + workbookName + "_" + currentDate.ToString("yyyyMMddHHmmss") + extension;
                            var exportBackupFile = Path.Combine(backupDirectory, tmpWorkbookName);

                            if (activeWorkbook.Saved)
                            {
                                //保存但不更新对象保存文件名和对象状态
                                activeWorkbook.SaveCopyAs(exportBackupFile);
                            }
                            else
                            {
                                activeWorkbook.SaveCopyAs(exportBackupFile);
                            }

                            // 检查源文件是否有密码保护或者是否包含 VBA 代码
                            if (activeWorkbook.HasPassword || activeWorkbook.HasVBProject)
                            {
                                activeWorkbook.EnableAutoRecover = true;
                            }

                            CyroTra.BackupRecord _BackupRecord = new CyroTra.BackupRecord
                            {
                                Command = message,
                                ExecuteTime = currentDate,
                                FromPath = fullPath,
                                ToPath = exportBackupFile
                            };


                            // The flag becomes true only after both the file copy and the record
                            // write succeed; an exception in either one lands in the catch.
                            _AppCtx.AppDataDBHelper.SetBackupRecord(_BackupRecord);
                            flag = true;
                        }
                        else
                        {
                            _AppLogger.Error("Temp Excel, SaveAs failed: " + message);
                        }

                    }

                }
                else
                {
                    _AppLogger.Error("No ActiveWorkbook, SaveAs failed: " + message);
                }
            }
            catch (Exception e)
            {
                _AppLogger.Error(e, "SaveAs failed.");
            }


            return flag;
        }

        /// <summary>
        /// 保存最后操作的区域数据
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public bool SaveLastRangeData(string message = "")
        {
            var flag = false;
            try
            {
                // The result of SaveAs is ignored, so the snapshot still proceeds when the backup
                // fails.
                if (!string.IsNullOrEmpty(message)) SaveAs(message);

                // Cleared first so that a failure part-way through leaves null rather than a stale
                // snapshot.
                _originalValues = null;


                dynamic activeSheet = _thisExcelApp ?.ActiveWorkbook ?.ActiveSheet;

                var usedRange = activeSheet ?.UsedRange;

                // With no workbook or sheet, the method stores a 1x1 array holding null and
                // reports success.
                if (usedRange == null)
                {
                    _originalValues = new object[1, 1];
                    return true;
                }
                _originalRows = usedRange.Rows.Count;
                _originalCols = usedRange.Columns.Count;

                // A multi-cell range returns a 1-based object[,] from Value2, while a single cell
                // returns a scalar. That scalar is wrapped below into a 0-based 1x1 array, so the
                // array bounds differ between the two cases.
                if (usedRange.Value2 is object[,])
                {
                    _originalValues = usedRange.Value2;
                }
                else
                {
                    _originalValues = new object[1, 1];
                    _originalValues[0, 0] = usedRange.Value2;
                }


                flag = true;
            }
            catch (Exception)
            {
                // The exception details are not logged here, and _originalValues may stay null.
                _AppLogger.Error("SaveLastRangeData failed.");
                flag = false;
            }

            return flag;
        }
        #endregion
    }

}
