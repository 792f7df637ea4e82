using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using CyroTra;
using Xunit;
using Word = Microsoft.Office.Interop.Word;

// The add-in's Globals are static, as in Word, which loads an add-in once: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PellaRia.Tests
{
    /// <summary>
    /// The Word jobs that run under Mono, each through the office-service call the pane makes
    /// (mostly an answer's function handed to PostChatOutputExecFuncsCallback), after the add-in
    /// started in the stand-in Word on a document opened from its text form.
    /// </summary>
    public class WordJobTests
    {
        private readonly string _Dir = Path.Combine(Path.GetTempPath(), "PellaRiaJobs_" + Guid.NewGuid().ToString("N"));
        private readonly Word.Application _App = new Word.Application();
        private ThisAddIn _AddIn;

        public WordJobTests()
        {
            Directory.CreateDirectory(_Dir);
            Environment.SetEnvironmentVariable("ProgramData", _Dir);
        }

        /// <summary>Opens the lines as a document (in a folder named with a drive colon, as Word's paths have) and starts the add-in.</summary>
        private Word.Document Open(params string[] lines)
        {
            string path = Path.Combine(_Dir, "c:", "doc.txt");
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllLines(path, lines);
            Word.Document doc = _App.Documents.Open(path);
            _AddIn = new ThisAddIn(new Microsoft.Office.Tools.Word.ApplicationFactory(), _App);
            _AddIn.RunStartup();
            return doc;
        }

        private void Run(FUNCTION_ID id, params (string name, string type, object value)[] args)
        {
            var func = new FunctionDefine { FuncId = id, Args = args.ToDictionary(a => a.name, a => new FuncArgFields { ArgName = a.name, ArgType = a.type, ArgValue = a.value }) };
            bool ok = _AddIn.AppServiceProvider.OfficeService.PostChatOutputExecFuncsCallback(new List<FunctionDefine> { func }, out FuncCallResultModel result);
            Assert.True(ok, id + ": " + result.Message);
        }

        private static object Internal(object o, string name) =>
            o.GetType().GetProperty(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);

        private string Picture()
        {
            string path = Path.Combine(_Dir, "pic.png");
            using (var bitmap = new Bitmap(4, 4))
            {
                bitmap.Save(path);
            }
            return path;
        }

        [Fact]
        public void CleanUpRemovesTheHeaderLineAndHidesSpellingMarks()
        {
            Word.Document doc = Open("Text");
            var border = doc.Sections[1].Headers[Word.WdHeaderFooterIndex.wdHeaderFooterPrimary].Range.ParagraphFormat.Borders[Word.WdBorderType.wdBorderBottom];
            border.LineStyle = Word.WdLineStyle.wdLineStyleSingle;

            Run(FUNCTION_ID.IDS_TIP_FUNC_REMOVEHEADERFOOTERLINE);
            // The ribbon's spelling button asks for the function with both flags false.
            Run(FUNCTION_ID.IDS_TIP_FUNC_CHECKGRAMMERANDSPELLING, ("enable", "bool", false), ("globalset", "bool", false));

            Assert.Equal(Word.WdLineStyle.wdLineStyleNone, border.LineStyle);
            Assert.False(doc.ShowSpellingErrors);
            Assert.False(doc.ShowGrammaticalErrors);
        }

        [Fact]
        public void TableToolsActOnTheTablesAndTheirCells()
        {
            Word.Document doc = Open("Before", "", "Between");
            Word.Table first = doc.Tables.Add(doc.Paragraphs[2].Range, 2, 2);
            first.Cell(1, 1).Range.InsertBefore("Name");
            first.Cell(2, 1).Range.InsertBefore("Ann");
            // A table at the end leaves an empty paragraph after it, which makes the blank last page.
            Word.Table second = doc.Tables.Add(doc.Paragraphs.Last.Range, 1, 1);

            Run(FUNCTION_ID.IDS_TIP_FUNC_REPEATHEADERROW);
            Assert.Equal(-1, first.Rows[1].HeadingFormat);
            Assert.Equal(1, first.Cell(1, 1).Range.Font.Bold);
            Assert.Equal(0, first.Cell(2, 1).Range.Font.Bold);

            Run(FUNCTION_ID.IDS_TIP_FUNC_SELECTALLTABLES);
            Assert.Equal((first.Range.Start, second.Range.End), (_App.Selection.Start, _App.Selection.End));

            Run(FUNCTION_ID.IDS_TIP_FUNC_TABLES_AUTODOCUMENTWINDOW);
            Assert.Equal(Word.WdAutoFitBehavior.wdAutoFitWindow, Internal(second, "AutoFit"));

            // Picture in a cell: the add-in asks for the picture in an open-file dialog.
            string picture = Picture();
            first.Cell(2, 2).Range.Select();
            _App.Selection.Collapse();
            AnswerFileDialog(picture);
            Run(FUNCTION_ID.IDS_TIP_FUNC_CELLINSETRTPICTURE);
            Assert.Equal(1, first.Cell(2, 2).Range.InlineShapes.Count);
            Assert.Equal(Word.WdAutoFitBehavior.wdAutoFitFixed, Internal(first, "AutoFit"));

            Run(FUNCTION_ID.IDS_TIP_FUNC_REMOVELASTBLANKPAGE);
            Assert.Equal(1f, doc.Paragraphs.Last.LineSpacing);
        }

        [Fact]
        public void ColumnBreakGoesBeforeTheTableAndKeepsIt()
        {
            Word.Document doc = Open("Before", "", "After");
            Word.Table table = doc.Tables.Add(doc.Paragraphs[2].Range, 1, 1);
            table.Cell(1, 1).Range.InsertBefore("Cell");
            table.Cell(1, 1).Range.Select();

            Run(FUNCTION_ID.IDS_TIP_FUNC_INSERTCOLUMNBREAK);

            Assert.Equal("Before\r\u000ECell\r\a\r\aAfter\r", doc.Content.Text);
        }

        [Fact]
        public void QuoteToolReplacesEachCharacterOfThePairInTheWholeDocument()
        {
            Word.Document doc = Open("他说“你好”，又说“再见”。");
            // The ribbon's double-to-single quotes button expects this function with these arguments.
            Run(FUNCTION_ID.FUNC_Inside_Replace, ("find", "string", "“”"), ("replace", "string", "‘’"));
            Assert.Equal("他说‘你好’，又说‘再见’。\r", doc.Content.Text);
        }

        [Fact]
        public void DocumentReadingFunctionsPreInitHandsThePaneTheDocumentOrSelectionText()
        {
            Word.Document doc = Open("First", "Second");
            doc.Paragraphs[2].Range.Select();
            var funcs = new List<FunctionDefine> { new FunctionDefine { FuncId = FUNCTION_ID.GetActiveDocumentAllContent }, new FunctionDefine { FuncId = FUNCTION_ID.GetActiveDocumentSelectionContent } };

            Assert.True(_AddIn.AppServiceProvider.OfficeService.PostChatOutputExecFuncsPreInit(funcs, out var results));
            Assert.Equal(new[] { "First\rSecond", "Second" }, results.Select(r => ((string)r.Data).Trim()));
        }

        [Fact]
        public void BackgroundPictureIsThePictureTheAnswerNames()
        {
            Word.Document doc = Open("Text");
            string picture = Picture();

            Run(FUNCTION_ID.IDS_TIP_FUNC_SETBACKGROUNDPICTURE, ("imgPath", "string", picture));

            Assert.Equal(picture, Internal(doc.Background.Fill, "PicturePath"));
            Assert.True(doc.ActiveWindow.View.DisplayBackgrounds);
        }

        /// <summary>
        /// The layout page makes a template active and the answer's layout function applies it;
        /// that function then builds the pane's WPF result card, which Mono cannot load, so the
        /// layout runs through the office-service member the layout page calls, as the answer's
        /// function runs it (the paragraph rules included).
        /// </summary>
        private void ApplyLayout(Action<CyroTra.DocLayouts.LayoutTemplateDef> change)
        {
            // The layout page fills an empty template store with the defaults; on a fresh install
            // the last used template is the default one.
            _AddIn.MyWordFuncs.ResetDefaultLayoutTemplates();
            var template = _AddIn.MyWordFuncs.GetLayoutTemplate(_AddIn.MyWordFuncs.GetLastLayoutTemplateId());
            change(template);
            _AddIn.AppServiceProvider.OfficeService.WordService.SetActiveDocLayoutTemplate(template);
            Assert.True(_AddIn.AppServiceProvider.OfficeService.WordService.FuncArticleLayoutV2Local(template, false));
        }

        [Fact]
        public void LayoutTemplateSetsMarginsPageNumberGridAndTheDateRule()
        {
            Word.Document doc = Open("关于会议的通知", "请准时参加。", "2024年5月6日");

            ApplyLayout(t => t.Margin.Enabled = t.PageNumber.Show = t.PageRowCol2228.Enabled = true);

            Assert.Equal(72f, doc.PageSetup.TopMargin, 1);
            Assert.Equal(1, doc.Sections[1].Footers[Word.WdHeaderFooterIndex.wdHeaderFooterPrimary].PageNumbers.Count);
            Assert.Equal((Word.WdLayoutMode.wdLayoutModeGrid, 28f, 22f), (doc.PageSetup.LayoutMode, doc.PageSetup.CharsLine, doc.PageSetup.LinesPage));
            Assert.Equal(Word.WdParagraphAlignment.wdAlignParagraphJustify, doc.Paragraphs[2].Alignment);
            Assert.Equal(Word.WdParagraphAlignment.wdAlignParagraphRight, doc.Paragraphs[3].Alignment);
        }

        [Fact]
        public void PageNumbersReplaceOldNumbersKeepOtherTextAndStayCenteredOnEvenPages()
        {
            Word.Document doc = Open("Text");
            Word.Section section = doc.Sections[1];
            Word.Range header = section.Headers[Word.WdHeaderFooterIndex.wdHeaderFooterPrimary].Range;
            header.Text = "1/1";
            header.Fields.Add(header.Characters[1], Word.WdFieldType.wdFieldPage);
            header.Fields.Add(header.Characters[3], Word.WdFieldType.wdFieldNumPages);
            section.Footers[Word.WdHeaderFooterIndex.wdHeaderFooterPrimary].Range.Text = "Draft ";

            ApplyLayout(t => t.PageNumber.Show = t.PageNumber.OddEven = true);

            Assert.Equal(0, section.Headers[Word.WdHeaderFooterIndex.wdHeaderFooterPrimary].Range.Fields.Count);
            Assert.Equal("Draft 1\r", section.Footers[Word.WdHeaderFooterIndex.wdHeaderFooterPrimary].Range.Text);
            Assert.Equal(Word.WdParagraphAlignment.wdAlignParagraphCenter, section.Footers[Word.WdHeaderFooterIndex.wdHeaderFooterEvenPages].Range.ParagraphFormat.Alignment);
        }

        [Fact]
        public void LayoutWithATemplateFileBacksUpTheDocumentAndTheManagerRestoresIt()
        {
            Word.Document doc = Open("Title", "Body");
            string dotFile = Path.Combine(_Dir, "red.dot");
            File.WriteAllText(dotFile, "Red header");

            ApplyLayout(t => t.Dotfile = dotFile);
            // The result card's restore button opens the backup manager.
            _AddIn.AppServiceProvider.OfficeService.WordService.RestoreBackupHistoryBtn_Click();
            Form manager = Application.OpenForms.OfType<CyroTra.WinFormUI.FrmBackupManager>().Single();
            var all = Controls(manager).ToList();
            all.OfType<ListView>().Single().Items[0].Selected = true;
            all.OfType<Button>().Single(b => b.Name == "RestoreBtn").PerformClick();

            Assert.NotSame(doc, _App.ActiveDocument);
            Assert.Equal("Title\rBody\r", _App.ActiveDocument.Content.Text);
        }

        [Fact]
        public void PolishRequestOnAFreshInstallCarriesTheDefaultTemplatesRules()
        {
            Open("First paragraph.", "Second paragraph.");
            var inArgs = new ChatInputDataValidateInArgs { ChatInputText = "more formal", RequestTokenSizeLimit = 4096, UserRequestFunctionId = FUNCTION_ID.ContentOptimizeFunction };

            Assert.True(_AddIn.AppServiceProvider.OfficeService.ChatInputDataValidate(inArgs, out ReqConversationModel req, out var outData), outData.ErrorMsg);
            Assert.Equal(FUNCTION_ID.ContentOptimizeFunction, req.FunctionId);
            Assert.NotEmpty((List<Dictionary<string, string>>)req.Args["rules"]);
            Assert.Equal("more formal", req.Args["requirements"]);
            Assert.Equal("First paragraph.\nSecond paragraph.", req.Content);
        }

        [Fact]
        public void ContinueMenuItemRequestCarriesItsFunctionAndTheSelection()
        {
            Word.Document doc = Open("First paragraph.", "Second paragraph.");
            doc.Paragraphs[2].Range.Select();
            // The pane sends a picked nav-menu item's prompt with the item's function id.
            var inArgs = new ChatInputDataValidateInArgs { ChatInputText = "Continue the text with one paragraph.", RequestTokenSizeLimit = 4096, UserRequestFunctionId = FUNCTION_ID.FUNCTION_ID_1005_CONTINUE_WRITE };

            Assert.True(_AddIn.AppServiceProvider.OfficeService.ChatInputDataValidate(inArgs, out ReqConversationModel req, out var outData), outData.ErrorMsg);
            Assert.Equal(FUNCTION_ID.WriteParagraphContinue, req.FunctionId);
            Assert.Equal("Second paragraph.", req.Content.Trim());
            Assert.Equal("Continue the text with one paragraph.", req.Args["requirements"]);
        }

        [Fact]
        public void InsertIntoDocumentPastesTheAnswerFromTheClipboard()
        {
            Word.Document doc = Open("Text");
            // The pane's "insert into document" copies the answer and hands it to the host.
            Clipboard.SetText("Answer\r\nTwo");
            _AddIn.AppServiceProvider.OfficeService.ExportContentToHost("Answer\r\nTwo");
            Assert.Equal("Answer\rTwoText\r", doc.Content.Text);
        }

        /// <summary>
        /// The continuation answer's function builds the pane's WPF confirm card, which Mono cannot
        /// load, so the insertion runs through the member it calls, with the answer's text as it
        /// hands it on here (its "\n" is Environment.NewLine), and the card's cancel is the one
        /// Undo its handler makes.
        /// </summary>
        [Fact]
        public void ContinuationAddsItsLinesAsParagraphsAndCancelRemovesThem()
        {
            Word.Document doc = Open("第一段。");
            var funcs = _AddIn.MyWordFuncs;
            funcs.GetType().GetMethod("FuncArticleContinuation", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(funcs, new object[] { "续写第一句。\n续写第二句。" });
            Assert.Equal("第一段。\r续写第一句。\r续写第二句。\r", doc.Content.Text);

            doc.Undo();
            Assert.Equal("第一段。\r", doc.Content.Text);
        }

        /// <summary>
        /// Opens the file in the next file dialog, as a user does: first its folder (Mono's dialog
        /// starts in the folder it last used, which may be gone), then the file, one a tick, and so on
        /// while that dialog stays open. It waits a second first: a click while the dialog still
        /// lists its first folder can block Mono's dialog for good.
        /// </summary>
        private static void AnswerFileDialog(string path)
        {
            var timer = new Timer { Interval = 200 };
            Form dialog = null;
            int step = 0;
            timer.Tick += (s, e) =>
            {
                if (dialog != null && !Application.OpenForms.Cast<Form>().Contains(dialog))
                {
                    timer.Stop();
                    return;
                }
                dialog = dialog ?? Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal);
                if (dialog == null || ++step < 5)
                {
                    return;
                }
                var all = Controls(dialog).ToList();
                ComboBox name = all.OfType<ComboBox>().First(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown);
                Button open = all.OfType<Button>().First(b => b.Text == "Open");
                name.Text = step % 2 == 1 ? Path.GetDirectoryName(path) : path;
                open.PerformClick();
            };
            timer.Start();
        }

        private static IEnumerable<Control> Controls(Control parent) =>
            parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(Controls(c)));
    }
}
