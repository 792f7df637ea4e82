/*
 * Each test starts the add-in against its own Excel application (xUnit builds a new instance of
 * the class for each test) and drives a ribbon button or a dialog through the TestHost helpers. It
 * then checks the cell text, number formats and the values the dialog wrote back into its context
 * object. A dialog must be shown before its range controls are set or its buttons clicked. The
 * using block disposes the form once it has been confirmed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CyroTra;
using GarroZa.WinFormUI;
using Xunit;
using Excel = Microsoft.Office.Interop.Excel;
using static GarroZa.Tests.TestHost;

namespace GarroZa.Tests
{
    /// <summary>
    /// Each dialog is shown, filled through its controls and confirmed; the tests read the cells
    /// and the dialog context afterwards.
    /// </summary>
    public class DialogTests
    {
        private readonly Excel.Application _App = new Excel.Application();
        private readonly ThisAddIn _AddIn;
        private readonly AppBaseCtx _Ctx;
        private readonly RangeHelper _RangeHelper;
        private readonly Excel.Worksheet _Sheet;

        public DialogTests()
        {
            // The add-in must be started before its application context and range helper can be
            // read from it.
            _AddIn = StartAddIn(_App);
            _Ctx = _AddIn.AppServiceProvider.AppCtx;
            _RangeHelper = _AddIn.MyRangeHelper;
            _Sheet = _App.ActiveSheet;
        }

        [Fact]
        public void AddInStartsAndARibbonClickChangesTheSelectedCells()
        {
            _Sheet.Range["A1"].Value = "张三";
            _Sheet.Range["A1"].Select();
            Assert.NotNull(RibbonControl(_AddIn, "ExtractRemoveTxtBtn"));
            RibbonControl(_AddIn, "UserNameAlignBtn").PerformClick();
            // The expected text has four spaces between the two characters of the name.
            Assert.Equal("张    三", (string)_Sheet.Range["A1"].Text);
        }

        [Fact]
        public void FastTypeNumberFormatShowsEachCodeAsItsValue()
        {
            var dlgCtx = new FastTypeParamsDlgContext
            {
                Args = new Dictionary<string, string> { { "1", "男" }, { "2", "女" } },
                DataType = EnumFastTypeDataType.NumberFormatLocal,
                TypeName = "TypeGender"
            };
            using (var frm = new FormFastType(_App, _Ctx, _RangeHelper, dlgCtx))
            {
                frm.Show();
                SetRange(frm, "SelectRangeCtl", "A1:A2");
                Click(frm, "ConfirmBtn");
            }
            // A2 is checked so the format is shown to cover the whole selection, not only its
            // first cell; each code becomes a conditional section showing its quoted value.
            Assert.Equal("[=1]\"男\";[=2]\"女\"", (string)_Sheet.Range["A2"].NumberFormatLocal);
        }

        [Fact]
        public void IDCardGenderIsWrittenForValidNumbersOnly()
        {
            _Sheet.Range["A1"].Value = "11010519491231002X";
            _Sheet.Range["A2"].Value = "110105194912310021";
            var dlgCtx = new IDCardOperationsDlgContext { OperationType = EnumIDCardOperationType.GetGender };
            using (var frm = new FrmIDCardOperations(_App, _Ctx, _RangeHelper, dlgCtx))
            {
                frm.Show();
                SetRange(frm, "SrcSelectRangeCtl", "A1:A2");
                SetRange(frm, "DstSelectRangeCtl", "B1");
                Click(frm, "ConfirmBtn");
            }
            Assert.Equal("Female", (string)_Sheet.Range["B1"].Text);
            // Only the first number yields a gender, so B2 stays empty.
            Assert.Equal("", (string)_Sheet.Range["B2"].Text);
            // DestRange keeps the single cell typed into the destination control, not the range
            // that was filled.
            Assert.Equal("B1", dlgCtx.DestRange);
        }

        [Fact]
        public void ExtractNamesFillsTheColumnsRightOfTheSource()
        {
            _Sheet.Range["A1"].Value = "张三丰、李小龙";
            // SourceRange is preset in the context, so no source control is set and the dialog
            // takes its source from here.
            var dlgCtx = new ExtractUserNameDlgContext { SplitStr = "、", SourceRange = "A1" };
            using (var frm = new FrmExtractNames(_App, _Ctx, _RangeHelper, dlgCtx))
            {
                frm.Show();
                Click(frm, "ConfirmBtn");
            }
            Assert.Equal("张三丰", (string)_Sheet.Range["B1"].Text);
            Assert.Equal("李小龙", (string)_Sheet.Range["C1"].Text);
            Assert.Equal("B1", dlgCtx.DestRange);
        }

        [Fact]
        public void ExtractRemoverWorksOnTheSelectionAndReportsItsRanges()
        {
            _Sheet.Range["A1"].Value = "abc123";
            _Sheet.Range["A1"].Select();
            var excelFuncs = _AddIn.MyExcelFuncs;
            var dlgCtx = new ExtractRemoverDlgContext();
            using (var frm = new FrmExtractRemover(_App, _Ctx, _RangeHelper, excelFuncs, dlgCtx))
            {
                frm.Show();
                // Default options and operation: English letters, extract.
                SetRange(frm, "DstSelectRangeCtl", "B1");
                Click(frm, "button1");
            }
            Assert.Equal("abc", (string)_Sheet.Range["B1"].Text);
            // SourceRange was never set, so it comes from the selection made before the form was
            // created.
            Assert.Equal("A1", dlgCtx.SourceRange);
            Assert.Equal("B1", dlgCtx.DestRange);
        }

        [Fact]
        public void RemovingEveryCharacterInPlaceEmptiesTheCell()
        {
            _Sheet.Range["A1"].Value = "abc";
            _Sheet.Range["A1"].Select();
            using (var frm = new FrmExtractRemover(_App, _Ctx, _RangeHelper, _AddIn.MyExcelFuncs, new ExtractRemoverDlgContext()))
            {
                frm.Show();
                // Index 1 replaces the default extract operation; with the default English-letter
                // option and A1 as its own destination, every character of "abc" is removed.
                Find<ComboBox>(frm, "OperationCbx").SelectedIndex = 1;
                SetRange(frm, "DstSelectRangeCtl", "A1");
                Click(frm, "button1");
            }
            Assert.Equal("", (string)_Sheet.Range["A1"].Text);
        }

        [Fact]
        public void APictureInsertThatFailsSaysSo()
        {
            // A fresh folder per run means a.png is the only file the insert sees.
            string dir = Path.Combine(Path.GetTempPath(), "GarroZaTests_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "a.png"), "");
            // The annotation would go left of column A, outside the sheet.
            var dlgCtx = new BatchInsertPictureDlgContext { PicturesDirectory = dir, ShowAnnotation = true, InsertPosition = EnumInsertPicturePosition.LeftCell, DestRange = "A1" };
            var shown = new List<string>();
            var timer = new Timer { Interval = 100 };
            // A modal message box would keep Click from returning, so this timer closes each modal
            // form on every tick and records its title.
            timer.Tick += (s, e) => Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList().ForEach(f => { shown.Add(f.Text); f.Close(); });
            _AddIn.MyExcelFuncs.FuncBatchInsertPictures(dlgCtx);
            // Single fails unless exactly one batch-insert dialog is open after the call.
            using (var frm = Application.OpenForms.OfType<FrmBatchInsertPictures>().Single())
            {
                timer.Start();
                Click(frm, "btnInsertPictures");
                timer.Stop();
            }
            // Exactly one modal window, the failure message, must have appeared.
            Assert.Single(shown);
        }

        [Fact]
        public void AJobsBackupIsRestoredThroughTheBackupManager()
        {
            // The add-in backs up only a workbook saved on a drive (a path with ':') or a share.
            string dir = Path.Combine(Path.GetTempPath(), "GarroZaTests_" + Guid.NewGuid().ToString("N"), "C:");
            Directory.CreateDirectory(dir);
            string workbookPath = Path.Combine(dir, "book.tsv");
            // The workbook holds one phone number, opened from tab-separated text.
            File.WriteAllText(workbookPath, "13812345678\n");
            Excel.Workbook workbook = _App.Workbooks.Open(workbookPath);
            ((Excel.Worksheet)_App.ActiveSheet).Range["A1"].Select();
            // Masking the selected cell is the job whose backup the manager must list.
            RibbonControl(_AddIn, "MaskPhoneBtn").PerformClick();

            // The handler is called directly, with a null sender.
            _AddIn.Chatpanel_BackupManagerBtnClicked(null, EventArgs.Empty);
            using (var frm = Application.OpenForms.OfType<FrmBackupManager>().Single())
            {
                // Only one job ran, so the first list item is its backup.
                Find<ListView>(frm, "BackupLvw").Items[0].Selected = true;
                Click(frm, "RestoreBtn");
            }
            Assert.Equal("138****5678", (string)((Excel.Worksheet)workbook.Worksheets[1]).Range["A1"].Text);
            // Restoring opens the backup as a new workbook and leaves the masked one open and
            // unchanged, as the previous line checks.
            Assert.NotSame(workbook, _App.ActiveWorkbook);
            Assert.Equal("13812345678", (string)((Excel.Worksheet)_App.ActiveSheet).Range["A1"].Text);
        }
    }
}
