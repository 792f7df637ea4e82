/*
 * Runs VBA code supplied in a function-call model inside the active workbook, supports an undo
 * hook, and turns named function-call arguments into worksheet operations. ExecuteVbaMacroCode
 * checks the workbook and its VBA project, then edits the ThisWorkbook module: it clears earlier
 * inserted code, comments out the user's code and inserts the new code. It then runs the entry
 * routine while a background task watches for a VBA compile error, and restores the module in its
 * finally block. Undo support opens an xlam add-in from the user's resource folder, registers that
 * folder as a trusted location in the registry, and re-hooks Excel's OnUndo after each dialog
 * post-process. Each Invoke* helper presets callResult to VbaCompileError, reads string arguments
 * by key, calls a Func* worker and copies the worker's return code; exceptions are logged and the
 * helper returns false.
 */
using Microsoft.Office.Interop.Excel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using CyroTra;
using CyroTra.ChatUI;
using CyroTra.Controls;
using Serilog;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using Microsoft.Win32;
using Excel = Microsoft.Office.Interop.Excel;
using Visibility = System.Windows.Visibility;

// 部分函数调用实现代码



namespace GarroZa
{
    public partial class ExcelFunctions
    {
        /// <summary>
        /// Only the first entry of MacroCodes is inserted, and MainFunctionName is run as
        /// ThisWorkbook.&lt;name&gt;. The guards run in order: a workbook must be open, writable
        /// and without window protection, and it needs a VBA project that is not locked and at
        /// least one code string. Each failed guard returns its own code and resource message.
        /// </summary>
        public FuncCallResultModel ExecuteVbaMacroCode(RespMacroCodesModel vbaCodeModel)
        {
            // UndefinedErrorCode is what the caller receives when insertion fails or an exception
            // reaches the catch block, because no later step sets Code on those paths.
            FuncCallResultModel funcResult = new FuncCallResultModel()
            {
                Code = RespErrorCode.UndefinedErrorCode
            };
            // Records whether the user's code was really commented out, so the finally block
            // uncomments only in that case.
            bool isCommented = false;
            // Declared outside the try so the finally block can restore the module even after an
            // early return or an exception.
            Microsoft.Vbe.Interop.VBComponent thisWorkbook = null;
            try
            {
                Excel.Workbook activeWorkbook = _thisExcelApp.ActiveWorkbook;
                if (activeWorkbook == null)
                {
                    _AppLogger.Information("no opened Workbook, can not execute function call");
                    funcResult.Code = RespErrorCode.DocumentNotOpened;
                    funcResult.Message = GarroZa.Properties.Resources.NoDocumentOpenedTip;
                    return funcResult;
                }
                if (activeWorkbook.ReadOnly)
                {
                    _AppLogger.Information("workbook is readonly, can not execute function call.");
                    funcResult.Code = RespErrorCode.DocumentReadOnly;
                    funcResult.Message = GarroZa.Properties.Resources.DocumentReadonlyTip;
                    return funcResult;
                }
                // ProtectWindows is true when the workbook's window structure is protected; such
                // workbooks are rejected before any VBA is touched.
                if (activeWorkbook.ProtectWindows)
                {
                    _AppLogger.Information("workbook is protected, can not execute function call");
                    funcResult.Code = RespErrorCode.DocumentProtected;
                    funcResult.Message = GarroZa.Properties.Resources.DocumentProtectedTip;
                    return funcResult;
                }


                // Reading VBProject can throw a COMException when programmatic access to the VBA
                // project is not allowed; that case ends in the catch block with
                // UndefinedErrorCode.
                var vbaProj = activeWorkbook.VBProject;
                if (vbaProj == null)
                {
                    _AppLogger.Information("no vba project, can not execute function call.");
                    funcResult.Code = RespErrorCode.NoVbaProject;
                    funcResult.Message = GarroZa.Properties.Resources.NoVbaProjectTip;
                    return funcResult;
                }
                if (vbaProj.Protection == Microsoft.Vbe.Interop.vbext_ProjectProtection.vbext_pp_locked)
                {
                    _AppLogger.Information("vba project is locked, can not execute function call.");
                    funcResult.Code = RespErrorCode.InVbaProjectLocked;
                    funcResult.Message = GarroZa.Properties.Resources.VbaProjectLockedTip;
                    return funcResult;
                }

                #region 执行vbaCode代码
                // A null model, a null MacroCodes list (made 0 by ?. and ??) or an empty list all
                // give NoVbaCode.
                if (vbaCodeModel == null || (vbaCodeModel.MacroCodes?.Count ?? 0) < 1)
                {
                    funcResult.Code = RespErrorCode.NoVbaCode;
                    funcResult.Message = GarroZa.Properties.Resources.VbaCodeIsEmpty;
                    return funcResult;
                }
                // Any further entries in MacroCodes are ignored.
                var vbaCode = vbaCodeModel.MacroCodes[0];

                thisWorkbook = vbaProj.VBComponents.Item("ThisWorkbook");
                if (thisWorkbook == null)
                {
                    //找不到thisWorkbook这个对象
                    _AppLogger.Information("no thisWorkBook object, can not execute function call.");
                    funcResult.Code = RespErrorCode.NoThisDocumentObject;
                    funcResult.Message = GarroZa.Properties.Resources.NoThisDocumentObjectTip;
                    return funcResult;
                }
               
                // The order matters: earlier inserted code is removed first so it does not pile
                // up, user code is commented second so none of it runs alongside, and only then is
                // the new code inserted.
                _MacrosCallingMgr.CleanPreviousOfficeAIMacroCode(thisWorkbook); //清理上一次OfficeAI插入的代码
                isCommented = _MacrosCallingMgr.CommentUserMacroCode(thisWorkbook); //先把用户的代码都注释掉，避免用户的代码被执行到.
                if (_MacrosCallingMgr.InsertOfficeAIMacroCode(thisWorkbook, vbaCode))
                {
                    // This token tells the background watcher that Application.Run has returned,
                    // so it can stop waiting for a compile-error window.
                    CancellationTokenSource wakeupCts = new CancellationTokenSource();
                    // The VBE title is worked out once and cached: the caption text before the
                    // first '-' is kept and trimmed. For example, "Microsoft Visual Basic for
                    // Applications - Book1.xlsx" becomes "Microsoft Visual Basic for
                    // Applications". The editor window is shrunk only on this first pass.
                    if (string.IsNullOrEmpty(_VbeWindowTitle))
                    {
                        _VbeWindowTitle = _thisExcelApp.VBE.MainWindow.Caption.Split('-')[0].Trim();
                        _thisExcelApp.VBE.MainWindow.Width = 200;
                        _thisExcelApp.VBE.MainWindow.Height = 100;
                    }
                    // A local copy gives the lambda a fixed title value instead of reading the
                    // field later from another thread.
                    string WindowTitle = _VbeWindowTitle;
                    // The watcher runs on the thread pool because Application.Run blocks this
                    // thread until the macro ends. A compile-error prompt would stall Run, so the
                    // watcher is what deals with it.
                    Task<bool> handleVbaCompileErrTask = Task.Run(() =>
                    {
                        return _MacrosCallingMgr.HandleVbaCompileException(_thisExcelApp.VBE, wakeupCts.Token, WindowTitle);
                    });
                    // Application.Run takes the module-qualified routine name. If MainFunctionName
                    // does not exist in the inserted code, Run throws and the catch block handles
                    // it.
                    _thisExcelApp.Application.Run($@"ThisWorkbook.{vbaCodeModel.MainFunctionName}");
                    // Cancel only after Run returns, so the watcher watches for the whole run.
                    wakeupCts.Cancel();

                    // The task is awaited before Result is read. True means a compile error
                    // occurred and the watcher handled it. The result then asks the caller to
                    // re-execute and to report to the server, and the success dialog below is
                    // skipped. The finally block still restores the module.
                    handleVbaCompileErrTask.Wait();
                    if (handleVbaCompileErrTask.Result)
                    {
                        _AppLogger.Information($"invoke vba function call has error, but handle it successfully.");
                        funcResult.Code = RespErrorCode.VbaCompileError;
                        funcResult.DataType = EnumFuncCallResultDataType.AutoHandledCompileExcpAndReExecute;
                        funcResult.ReportToServer = true;
                        return funcResult;
                    }
                    else
                    {
                        // With no compile error, an async-callback model is flagged so the caller
                        // expects a later report from the macro; the success result below is still
                        // built.
                        if (vbaCodeModel.HasAsyncCallback)
                        {
                            funcResult.DataType = EnumFuncCallResultDataType.IsAsyncCallback;
                        }
                    }
                }
                else
                {
                    // This path returns with Code still UndefinedErrorCode; the finally block
                    // still cleans the module.
                    _AppLogger.Information("insert vba code failed, can not execute function call.");
                    return funcResult;
                }


                // The success dialog stays on screen and shows one button. The right button opens
                // the backup history and the left one is collapsed.
                SysInfoExDlgData sysInfoData = new SysInfoExDlgData()
                {
                    AlwaysDisplay = true,
                    HasButtonsBar = true,
                    ChatText = GarroZa.Properties.Resources.CallFuncSuccessTip_VBAMacroCode,
                    ChatForeground = new SolidColorBrush(Colors.Black),
                    RightBtnVM = new SysInfoDlgButtonViewModel()
                    {
                        Content = GarroZa.Properties.Resources.RestoreBackupHistory,
                    },
                    LeftBtnVM = new SysInfoDlgButtonViewModel()
                    {
                        Visibility = Visibility.Collapsed,
                    },
                    DlgTagInfo = null
                };
                // The right button's click goes to the chat panel's backup manager handler on
                // MyThisAddin.
                sysInfoData.RightBtnVM.Click += MyThisAddin.Chatpanel_BackupManagerBtnClicked;

                funcResult.InteractionWindow = sysInfoData;
                funcResult.Code = RespErrorCode.Success;
                funcResult.Message = GarroZa.Properties.Resources.CallFuncSuccessTip_VBAMacroCode;

                #endregion
            }
            catch (Exception ex)
            {
                // The exception is only logged; funcResult keeps its default code because no
                // assignment to Code happens between the guards and the success block.
                _AppLogger.Error(ex, "execute vba function code failed.");
            }
            finally
            {
                // This runs on every exit after thisWorkbook has been assigned, including the
                // early returns. The inserted code is removed in every case, and user code is
                // uncommented only if it was commented before.
                if (thisWorkbook != null)
                {
                    _MacrosCallingMgr.CleanPreviousOfficeAIMacroCode(thisWorkbook);
                    if (isCommented)
                    {
                        _MacrosCallingMgr.UnCommentUserMacroCode(thisWorkbook);
                    }
                }
            }
            return funcResult;
        }

        #region 撤销机制
        /// <summary>
        /// Excel's OnUndo sets the Undo menu text and the macro it runs, but only for the action
        /// just completed. That is why this is called again after every dialog post-process instead
        /// of once. If the xlam cannot be loaded, no hook is set, and exceptions are only logged.
        /// </summary>
        private void RegisterAppUndoEvent()
        {
            try
            {
                // 设置ExcelApp的Undo栈钩子
                if (EnsureXlamLoaded())
                {
                    _thisExcelApp.OnUndo(GarroZa.Properties.Resources.AppUndo, "CalnoMexUndo.xlam!CalnoMex_Undo");
                }
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "Add new VBA module failed.");
            }
        }
        /// <summary>
        /// Returns true when the add-in is already flagged as loaded, is found among open
        /// workbooks, or was opened now. It returns false when the file is missing or an exception
        /// occurs. The flag is set only when this method opens the file itself, so an add-in opened
        /// elsewhere is found by the workbook scan on each call.
        /// </summary>
        internal bool EnsureXlamLoaded()
        {
            bool ret = false;
            try
            {
                if (_IsUndoMgrAddinLoaded)
                    return true;

                // The workbook name is matched without regard to case, so an already open copy is
                // not opened a second time.
                bool isXlamLoaded = _thisExcelApp.Workbooks.Cast<Excel.Workbook>().Any(wb =>
                    wb.Name.Equals("CalnoMexUndo.xlam", StringComparison.OrdinalIgnoreCase));
                if (isXlamLoaded == false)
                {
                    // The add-in is expected under UserProgramDataDir\Resources; nothing is copied
                    // or created when it is absent.
                    string resDir = System.IO.Path.Combine(_AppCtx.UserProgramDataDir, "Resources");
                    string xlamFile = System.IO.Path.Combine(resDir, "CalnoMexUndo.xlam");
                    if (System.IO.File.Exists(xlamFile) == false)
                    {
                        _AppLogger.Error("xlam file not found");
                        return ret;
                    }

                    // The folder is registered as trusted before the file is opened, so that Excel
                    // lets the add-in's macros run.
                    EnsureTrustedLocation(resDir);
                    _AppLogger.Information("load xlam file");
                    // The add-in is opened read-only; Missing.Value leaves UpdateLinks at its
                    // default.
                    _thisExcelApp.Workbooks.Open(xlamFile, Missing.Value, ReadOnly: true);
                    _IsUndoMgrAddinLoaded = true;
                }
                ret = true;
            }
            catch (Exception ex)
            {
                // Only the stack trace is logged, and ret stays false, so RegisterAppUndoEvent
                // skips setting OnUndo.
                _AppLogger.Error(ex.StackTrace);
            }
            return ret;
        }


        /// <summary>
        /// 确保指定目录已登记为受信任位置
        /// </summary>
        private void EnsureTrustedLocation(string folderPath)
        {
            // The registry key lives under HKCU. For Microsoft Office it is built from the host
            // version; for the other host it uses a fixed 6.0 path. Both paths end in the same
            // Location_CalnoMex entry.
            string keyPath = "";
            if (_AppCtx.HostInfo.IsMicrosoftOffice)
            {
                // HostVersion is inserted into the path as it is, so it must match the version
                // folder name that Excel uses under Software\Microsoft\Office.
                keyPath = @"Software\Microsoft\Office\" + _AppCtx.HostInfo.HostVersion + @"\Excel\Security\Trusted Locations\Location_CalnoMex";
            }
            else
            {
                keyPath = @"Software\Kingsoft\Office\6.0\et\Security\Trusted Locations\Location_CalnoMex";
            }
            try
            {
                // A trailing backslash is added so the stored value is always in folder form, and
                // so a later comparison with an existing Path value matches. For example,
                // ...\Resources becomes ...\Resources\.
                if (folderPath.EndsWith(@"\") == false)
                {
                    folderPath += @"\";
                }
                // 注册表项不存在则创建
                if (Registry.CurrentUser.OpenSubKey(keyPath) == null)
                {
                    // A read-only OpenSubKey returns null when the key is missing, so the key is
                    // created first and then reopened below with write access.
                    Registry.CurrentUser.CreateSubKey(keyPath);
                }
                // The key is reopened writable and disposed by the using block; the null check
                // covers the case where creating it did not work.
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(keyPath, true))
                {
                    if (key != null)
                    {
                        object currentPath = key.GetValue("Path");
                        // When Path already equals the folder, the method returns at once, so
                        // AllowSubfolders and Description are not rewritten on later calls.
                        if (currentPath != null && currentPath.ToString() == folderPath)
                        {
                            // 已经正确设置
                            return;
                        }
                        // 设置或更新Path
                        key.SetValue("Path", folderPath);
                        // AllowSubfolders is written as DWORD 1 so files in subfolders of the
                        // resource folder are trusted as well.
                        key.SetValue("AllowSubfolders", 1, RegistryValueKind.DWord);
                        key.SetValue("Description", "OfficeAI Undo Bridge Support");
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures go to the console, not the app logger, and do not stop EnsureXlamLoaded
                // from opening the file anyway.
                Console.WriteLine(ex.StackTrace);
            }
        }

        #endregion


        #region 命令管理

        /// <summary>
        /// A snapshot is saved before the dialog changes anything, but only when the event carries
        /// a range with at least one cell. A null range or null Cells makes the comparison false,
        /// so nothing is saved.
        /// </summary>
        private void OnDlgPreProcessEvent(object sender, DlgPreProcessEventArgs e)
        {
            try
            {
                if (e.DataRangeObject?.Cells?.Count > 0)
                {
                    SaveLastRangeData("");
                }
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "OnDlgPreProcessEvent failed.");
            }
        }

        /// <summary>
        /// Changes are recorded first, so the undo data exists before the OnUndo hook that will use
        /// it is registered.
        /// </summary>
        private void OnDlgPostProcessEvent(object sender, DlgPostProcessEventArgs e)
        {
            // 更新实际变更的记录
            UpdateActualChangeRecord();

            RegisterAppUndoEvent(); // 执行操作后，再注册用户的Undo事件
        }

        /// <summary>
        /// 需要使用AppUndo机制
        /// 定义一个Undo函数
        /// </summary>
        public void ApplicationUndo()
        {
            // Undo is done by a bulk restore of the saved data.
            BulkRestore();
        }

        #endregion




        #region 公共函数调用

        // 单区域表达式公式
        private bool InvokeOneRangeExpressionFormula(OneRangeForlumasFuncDelegate myFunc, Dictionary<string, CyroTra.FuncArgFields> args, out FuncCallResultModel callResult)
        {
            // callResult starts as VbaCompileError, so an exception or a throwing delegate leaves
            // that code. The delegate receives the source and result range strings and returns a
            // success flag and a code.
            bool result = false;
            RespErrorCode retCode = RespErrorCode.VbaCompileError;
            var tmpresult = new FuncCallResultModel();
            tmpresult.Code = retCode;
            callResult = tmpresult;

            try
            {
                string srcRange = "";
                string resultRange = "";
                // A null or empty dictionary, or a missing key, leaves that range as "". A present
                // key with a null ArgValue gives null, not "".
                if (args?.Count > 0)
                {
                    if (args.TryGetValue("src_range", out var src))
                    {
                        srcRange = src?.ArgValue?.ToString();
                    }

                    if (args.TryGetValue("result_range", out var res))
                    {
                        resultRange = res?.ArgValue?.ToString();
                    }
                }
                (result, retCode) = myFunc(srcRange, resultRange);
                callResult.Code = retCode;
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "invoke sum failed");
            }
            return result;
        }

        // 提取唯一值
        private bool InvokeExtractUnique(Dictionary<string, CyroTra.FuncArgFields> args, out FuncCallResultModel callResult)
        {
            // Same flow as the single-range formula helper, with the worker fixed to
            // FuncExtractUnique.
            bool result = false;
            RespErrorCode retCode = RespErrorCode.VbaCompileError;
            var tmpresult = new FuncCallResultModel();
            tmpresult.Code = retCode;
            callResult = tmpresult;

            try
            {
                string srcRange = "";
                string resultRange = "";
                if (args?.Count > 0)
                {
                    if (args.TryGetValue("src_range", out var src))
                    {
                        srcRange = src?.ArgValue?.ToString();
                    }

                    if (args.TryGetValue("result_range", out var res))
                    {
                        resultRange = res?.ArgValue?.ToString();
                    }
                }
                (result, retCode) = FuncExtractUnique(srcRange, resultRange);
                callResult.Code = retCode;
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "invoke sum failed");
            }
            return result;

        }

        // 设置指定区域的列宽和行高
        private bool InvokeSetRangeWidthHeight(Dictionary<string, CyroTra.FuncArgFields> args, out FuncCallResultModel callResult)
        {
            bool result = false;
            RespErrorCode retCode = RespErrorCode.VbaCompileError;
            var tmpresult = new FuncCallResultModel();
            tmpresult.Code = retCode;
            callResult = tmpresult;

            try
            {
                string srcRange = "";
                // Column width is parsed as an integer, so "12.5" fails and stays 0. Row height is
                // parsed as a float in the current culture and accepts decimals.
                int colWidth = 0;
                float rowHeight = 0;
                if (args?.Count > 0)
                {
                    if (args.TryGetValue("src_range", out CyroTra.FuncArgFields srcField))
                    {
                        srcRange = srcField?.ArgValue?.ToString();
                    }

                    if (args.TryGetValue("column_width", out CyroTra.FuncArgFields widthField))
                    {
                        if (int.TryParse(widthField?.ArgValue?.ToString(), out var width))
                        {
                            colWidth = width;
                        }
                    }

                    if (args.TryGetValue("row_height", out CyroTra.FuncArgFields heightField))
                    {
                        if (float.TryParse(heightField?.ArgValue?.ToString(), out float heigt))
                        {
                            rowHeight = heigt;
                        }
                    }
                }
                (result, retCode) = FuncSetRangeWidthHeight(srcRange, colWidth, rowHeight);
                callResult.Code = retCode;
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "invoke SetRangeWidthHeight failed");
            }
            return result;
        }

        // 批量插入图片
        private bool InvokeBatchInsertPictures(Dictionary<string, CyroTra.FuncArgFields> args, out FuncCallResultModel callResult)
        {
            bool result = false;
            RespErrorCode retCode = RespErrorCode.VbaCompileError;
            var tmpresult = new FuncCallResultModel();
            tmpresult.Code = retCode;
            callResult = tmpresult;

            try
            {
                // Every setting not present in args keeps the default from the context's
                // constructor.
                BatchInsertPictureDlgContext context = new BatchInsertPictureDlgContext();
                if (args?.Count > 0)
                {
                    if (args.TryGetValue("pictures_directory", out CyroTra.FuncArgFields pictures_directory_Field))
                    {
                        string pictures_directory = pictures_directory_Field?.ArgValue?.ToString();
                        if (!string.IsNullOrEmpty(pictures_directory))
                        {
                            // The folder is used only if it exists now; otherwise the context's
                            // default folder stays.
                            if (Directory.Exists(pictures_directory))
                            {
                                context.PicturesDirectory = pictures_directory;
                            }
                        }
                    }
                    if (args.TryGetValue("picture_size_mode", out CyroTra.FuncArgFields picture_size_mode_Field))
                    {
                        string picture_size_mode = picture_size_mode_Field?.ArgValue?.ToString();
                        if (int.TryParse(picture_size_mode, out int mode))
                        {
                            // Any parsed mode other than 2 selects CellSize, while 2 keeps the
                            // context default. For example, "1" gives CellSize, and "2" or "abc"
                            // leave the mode unchanged.
                            if (mode != 2)
                                context.PictureSizeMode = EnumInsertPictureSizeMode.CellSize;
                        }
                    }
                    // A custom size is applied only when both width and height parse to values
                    // above zero. It then overrides the mode set above. For example, width 120
                    // with height 0 is ignored.
                    float width = 0;
                    float height = 0;
                    if (args.TryGetValue("width", out CyroTra.FuncArgFields width_Field))
                    {
                        string strWidth = width_Field?.ArgValue?.ToString();
                        float.TryParse(strWidth, out width);
                    }
                    if (args.TryGetValue("height", out CyroTra.FuncArgFields height_Field))
                    {
                        string strHeight = height_Field?.ArgValue?.ToString();
                        float.TryParse(strHeight, out height);
                    }
                    if (width > 0 && height > 0)
                    {
                        context.PictureWidth = width;
                        context.PictureHeight = height;
                        context.PictureSizeMode = EnumInsertPictureSizeMode.CustomSize;
                    }
                    if (args.TryGetValue("auto_fit_cell_size", out CyroTra.FuncArgFields auto_fit_cell_size_Field))
                    {
                        string auto_fit_cell_size = auto_fit_cell_size_Field?.ArgValue?.ToString();
                        // TryParse sets false on failure, so a present but unreadable value turns
                        // the option off.
                        bool.TryParse(auto_fit_cell_size, out bool tmpVal);
                        context.AutoFitCellSize = tmpVal;
                    }
                    if (args.TryGetValue("show_annotation", out CyroTra.FuncArgFields show_annotation_Field))
                    {
                        string show_annotation = show_annotation_Field?.ArgValue?.ToString();
                        bool.TryParse(show_annotation, out bool tmpVal);
                        context.ShowAnnotation = tmpVal;
                        // annotation_position is read only when annotations are on. 2 places the
                        // text below the picture; any other integer places it above.
                        if (tmpVal)
                        {
                            if (args.TryGetValue("annotation_position", out CyroTra.FuncArgFields annotation_position_Field))
                            {
                                string annotation_position = annotation_position_Field?.ArgValue?.ToString();
                                if (int.TryParse(annotation_position, out int position))
                                {
                                    context.InsertPosition = position == 2 ? EnumInsertPicturePosition.BelowPicture : EnumInsertPicturePosition.UpPicture;
                                }
                            }
                        }
                    }
                    if (args.TryGetValue("result_range", out CyroTra.FuncArgFields result_range_Field))
                    {
                        string result_range = result_range_Field?.ArgValue?.ToString();
                        if (!string.IsNullOrEmpty(result_range))
                        {
                            // An empty result_range leaves DestRange at its default.
                            context.DestRange = result_range;
                        }
                    }
                }
                (result, retCode) = FuncBatchInsertPictures(context);
                callResult.Code = retCode;
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "invoke InvokeBatchInsertPictures failed");
            }
            return result;
        }

        private bool InvokeNow(Dictionary<string, CyroTra.FuncArgFields> args, out FuncCallResultModel callResult)
        {
            bool result = false;
            RespErrorCode retCode = RespErrorCode.VbaCompileError;
            var tmpresult = new FuncCallResultModel();
            tmpresult.Code = retCode;
            callResult = tmpresult;

            try
            {
                // With no usable result_range the worker receives "".
                string resultRange = "";
                if (args?.Count > 0 && args.TryGetValue("result_range", out CyroTra.FuncArgFields result_range_Field))
                {
                    string result_range = result_range_Field?.ArgValue?.ToString();
                    if (!string.IsNullOrEmpty(result_range))
                    {
                        resultRange = result_range;
                    }
                }
                (result, retCode) = FuncNow(resultRange);
                callResult.Code = retCode;
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "invoke now time function  failed");
            }
            return result;
        }

        /// <summary>
        /// Decodes the tables from the arguments and shows a modal preview. It saves any changed
        /// options to the ini file, then inserts only the tables the user selected. Closing the
        /// dialog without applying, or selecting nothing, returns CancelOperation.
        /// </summary>
        private bool InvokeGenerateTable(Dictionary<string, CyroTra.FuncArgFields> args, out FuncCallResultModel callResult)
        {
            bool result = false;
            RespErrorCode retCode = RespErrorCode.VbaCompileError;
            var tmpresult = new FuncCallResultModel();
            tmpresult.Code = retCode;
            callResult = tmpresult;

            List<TableDataModel> tableDataList = new List<TableDataModel>();
            InsertTablesDlgContext dlgContext;
            InsertTablesDlgContext getTableResultCtx = null;
            string resultRange = "";
            try
            {
                if (args?.Count > 0)
                {
                    if (args.TryGetValue("table_data_list", out CyroTra.FuncArgFields table_data_field))
                    {
                        string tableDataListStr = table_data_field?.ArgValue?.ToString();
                        if (!string.IsNullOrEmpty(tableDataListStr))
                        {
                            // table_data_list is a JSON array of strings. Each string is base64 of
                            // UTF-8 JSON for a list of rows, where each row is a list of cell
                            // strings.
                            var rawTableDatas = JsonConvert.DeserializeObject<List<string>>(tableDataListStr);
                            if (rawTableDatas != null)
                            {
                                // One entry that fails to decode ends the loop silently; tables
                                // decoded before it are kept.
                                try
                                {
                                    foreach (string base64DataStr in rawTableDatas)
                                    {
                                        var tableData = JsonConvert.DeserializeObject<List<List<string>>>(Encoding.UTF8.GetString(Convert.FromBase64String(base64DataStr)));
                                        TableDataModel tmpData = new TableDataModel()
                                        {
                                            TableData = tableData
                                        };
                                        // Tables with no rows are dropped, so preview and
                                        // selection indexes refer only to non-empty tables.
                                        if (tmpData != null && tmpData.TableData?.Count > 0)
                                            tableDataList.Add(tmpData);
                                    }
                                }
                                catch (Exception) { }
                            }
                        }
                    }
                    if (args.TryGetValue("result_range", out CyroTra.FuncArgFields result_range_Field))
                    {
                        string result_range = result_range_Field?.ArgValue?.ToString();
                        if (!string.IsNullOrEmpty(result_range))
                        {
                            resultRange = result_range;
                        }
                    }
                }

                // With no decodable table, the helper returns false and keeps VbaCompileError as
                // the code.
                if (tableDataList == null || tableDataList.Count < 1)
                {
                    _AppLogger.Error("InsertTable function failed, tableData is null or empty.");
                    callResult.Code = retCode;
                    return false;
                }

                #region 调用表格预览

                // These ini values, with their defaults, preset the dialog's options; they are
                // compared below to decide which settings to write back.
                bool applyTableStyle = _IniOp.ReadBool("AppSetting", "ApplyTableStyle", false);
                bool alignTableCell = _IniOp.ReadBool("AppSetting", "AlignTableCell", false);
                bool insert_as_multi_table = _IniOp.ReadBool("AppSetting", "InsertAsMultiTable", true);
                dlgContext = new InsertTablesDlgContext()
                {
                    IsApplyTableStyle = applyTableStyle,
                    IsAlignTableCell = alignTableCell,
                    IsInsertAsMultiTable = insert_as_multi_table,
                    ShowInsertAsMultiTableOpt = true,
                };
                // If the previews are null or empty, dlgContext.Tables is left unset.
                var shortMarkList = InsertTables.GenTableShortMarkdownList(tableDataList);
                if (shortMarkList != null)
                {
                    if (shortMarkList.Count > 0)
                    {
                        dlgContext.Tables = shortMarkList;
                    }
                }

                getTableResultCtx = null;
                // Excel's window handle becomes the owner of the dialog, so it stays above Excel.
                var hwnd = Globals.ThisAddIn.Application.Hwnd;
                var ctrl = new InsertTables(_AppCtx, dlgContext);
                var dlg = new CustomDialogWindow(ctrl, new IntPtr(hwnd));
                dlg.Title = GarroZa.Properties.Resources.BatchInsertTables;
                dlg.Width = 500;
                dlg.Height = 400;
                dlg.WindowStyle = WindowStyle.ToolWindow;
                dlg.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                dlg.Loaded += ctrl.Window_Loaded;
                // Raised when the user applies. The handler copies the three options and keeps
                // only selected indexes below ctx.Tables.Count. If it never fires,
                // getTableResultCtx stays null, which is read as cancel.
                ctrl.OnApplyComplated += (obj, ctx) =>
                {
                    // 保存结果
                    getTableResultCtx = new InsertTablesDlgContext();
                    getTableResultCtx.IsApplyTableStyle = ctx.IsApplyTableStyle;
                    getTableResultCtx.IsAlignTableCell = ctx.IsAlignTableCell;
                    getTableResultCtx.IsInsertAsMultiTable = ctx.IsInsertAsMultiTable;
                    getTableResultCtx.SelectedTableIndexes = new List<int>();

                    if (ctx?.Tables != null)
                    {
                        for (int i = 0; i < ctx.Tables.Count; i++)
                        {
                            if (ctx.SelectedTableIndexes.Contains(i))
                            {
                                getTableResultCtx.SelectedTableIndexes.Add(i);
                            }
                        }
                    }
                };
                // ShowDialog blocks until the window closes, so getTableResultCtx is final when it
                // is checked below.
                dlg.ShowDialog();
                #endregion

                if (getTableResultCtx == null)
                {
                    _AppLogger.Error("InsertTable function failed, user cancel.");
                    retCode = RespErrorCode.CancelOperation;
                    callResult.Code = retCode;
                    callResult.Message = GarroZa.Properties.Resources.UserCanceledOperation;
                    return false;
                }

                else
                {
                    // Only options the user changed are written back to the ini file.
                    if (getTableResultCtx.IsApplyTableStyle != applyTableStyle)
                    {
                        _IniOp.WriteBool("AppSetting", "ApplyTableStyle", getTableResultCtx.IsApplyTableStyle);
                    }

                    if (getTableResultCtx.IsAlignTableCell != alignTableCell)
                    {
                        _IniOp.WriteBool("AppSetting", "AlignTableCell", getTableResultCtx.IsAlignTableCell);
                    }

                    if (getTableResultCtx.IsInsertAsMultiTable != insert_as_multi_table)
                    {
                        _IniOp.WriteBool("AppSetting", "InsertAsMultiTable", getTableResultCtx.IsInsertAsMultiTable);
                    }
                }

                // 挑出选中的表格
                var selectedTableList = getTableResultCtx.SelectedTableIndexes.Select(tb_idx =>
                {
                    return tableDataList[tb_idx];
                }).ToList();

                // Applying with no table selected is treated as a cancel.
                if (selectedTableList == null || selectedTableList.Count < 1)
                {
                    _AppLogger.Error("InsertTable function failed, selectedTableList is null or empty.");
                    retCode = RespErrorCode.CancelOperation;
                    callResult.Code = retCode;
                    callResult.Message = GarroZa.Properties.Resources.UserCanceledOperation;
                    return false;
                }

                (result, retCode) = FuncBatchGenerateTable(selectedTableList, resultRange, getTableResultCtx);
                callResult.Code = retCode;
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "invoke now time function  failed");
            }
            return result;
        }

        // 提取身份证信息
        private bool InvokeIDCardExtractInfo(Dictionary<string, CyroTra.FuncArgFields> args, out FuncCallResultModel callResult)
        {
            bool result = false;
            RespErrorCode retCode = RespErrorCode.VbaCompileError;
            var tmpresult = new FuncCallResultModel();
            tmpresult.Code = retCode;
            callResult = tmpresult;

            try
            {
                // GetAge stays in place when operation_type is missing or not an integer, or when
                // Enum.IsDefined rejects the number. For example, 99 is rejected unless the enum
                // defines it.
                EnumIDCardOperationType operation_type = EnumIDCardOperationType.GetAge; // 默认值
                string resultRange = "";
                string srcRange = "";
                if (args?.Count > 0)
                {
                    // 操作类型
                    if (args.TryGetValue("operation_type", out var operType))
                    {
                        string operTypeStr = operType?.ArgValue?.ToString();
                        if (int.TryParse(operTypeStr, out int value))
                        {
                            if (Enum.IsDefined(typeof(EnumIDCardOperationType), value))
                            {
                                operation_type = (EnumIDCardOperationType)value;
                            }
                        }
                    }
                    // 源范围
                    if (args.TryGetValue("src_range", out var src_range_Field))
                    {
                        srcRange = src_range_Field?.ArgValue?.ToString();
                    }
                    // 结果范围
                    if (args.TryGetValue("result_range", out var result_range_Field))
                    {
                        string result_range = result_range_Field?.ArgValue?.ToString();
                        if (!string.IsNullOrEmpty(result_range))
                        {
                            resultRange = result_range;
                        }
                    }
                }

                (result, retCode) = FuncIDCardExtractInfo(operation_type, srcRange, resultRange);
                callResult.Code = retCode;
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "invoke id card extract info function  failed");
            }
            return result;
        }
        #endregion

    }
}
