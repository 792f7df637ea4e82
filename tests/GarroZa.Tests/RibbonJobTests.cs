/*
 * Each test gets a new Excel.Application with the add-in started through TestHost.StartAddIn,
 * because xUnit builds a new instance of the class per test. It writes values into the active
 * sheet, then drives ribbon controls by name through Click. Click replaces Console.In with the
 * answers for the input boxes, selects the range and performs the click. Assertions then read each
 * cell's Text, NumberFormatLocal, Value2, interior color or validation. Dispose puts back the
 * Console.In captured at construction.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using GarroZa.WinFormUI;
using Xunit;
using Excel = Microsoft.Office.Interop.Excel;
using static GarroZa.Tests.TestHost;

namespace GarroZa.Tests
{
    /// <summary>
    /// The ribbon's jobs on the selected cells: the add-in is started in the stand-in Excel, a
    /// control is clicked and its input boxes are answered on standard input, as the stand-in's
    /// InputBox reads them; the tests read the cells afterwards.
    /// </summary>
    public class RibbonJobTests : IDisposable
    {
        /// <summary>
        /// Field initializers run before the constructor, so the application exists when StartAddIn
        /// is called.
        /// </summary>
        private readonly Excel.Application _App = new Excel.Application();
        private readonly ThisAddIn _AddIn;
        private readonly Excel.Worksheet _Sheet;
        private readonly TextReader _StdIn = Console.In;

        public RibbonJobTests()
        {
            _AddIn = StartAddIn(_App);
            _Sheet = _App.ActiveSheet;
        }

        public void Dispose()
        {
            Console.SetIn(_StdIn);
        }

        /// <summary>
        /// Selects the range and clicks the control; each answer is typed into the next input box
        /// (no answer left is Cancel).
        /// </summary>
        private void Click(string range, string control, params string[] answers)
        {
            // Each answer gets its own newline, so ("4") becomes "4\n"; with no answers the reader
            // is empty and the first input box reads Cancel.
            Console.SetIn(new StringReader(string.Concat(answers.Select(a => a + "\n"))));
            _Sheet.Range[range].Select();
            RibbonControl(_AddIn, control).PerformClick();
        }

        private string Text(string cell) => _Sheet.Range[cell].Text;
        private string Format(string cell) => _Sheet.Range[cell].NumberFormatLocal;

        [Fact]
        public void BatchCalculationChangesNonzeroNumbersOnlyAndCancelChangesNothing()
        {
            _Sheet.Range["A1:A4"].Value = new object[,] { { 1.5 }, { "abc" }, { -2 }, { 0 } };
            // Trace: 1.5-1=0.5, then /4=0.125; -2-1=-3, then /4=-0.75. "abc" and 0 are left alone,
            // and the add with no answer is cancelled and changes nothing.
            Click("A1:A4", "NumberSubBtn", "1");
            Click("A1:A4", "NumberDivideBtn", "4");
            Click("A1:A4", "NumberAddBtn");
            Assert.Equal(new[] { "0.125", "abc", "-0.75", "0" }, new[] { Text("A1"), Text("A2"), Text("A3"), Text("A4") });
        }

        [Fact]
        public void AWholeColumnSelectionReachesDataBelowTheTop()
        {
            _Sheet.Range["A3:A4"].Value = new object[,] { { 1 }, { 2 } };
            // A whole-column selection must still reach A3:A4, giving 1*3=3 and 2*3=6.
            Click("A:A", "NumberMulBtn", "3");
            Assert.Equal(new[] { "3", "6" }, new[] { Text("A3"), Text("A4") });
        }

        [Fact]
        public void RoundingWritesChangedNumbersWithTheTypedDecimalsAndKeepsOthers()
        {
            _Sheet.Range["A1:A3"].Value = new object[,] { { 2.341 }, { 1.5 }, { "x" } };
            // Rounding up to 2 decimals turns 2.341 into 2.35 and gives it the format 0.00. 1.5 is
            // unchanged, so it keeps General. Rounding to an integer then shows 2 as "2.00" under
            // the kept format, while 1.5 becomes 2.
            Click("A1:A3", "RoundUpBtn", "2");
            Assert.Equal("2.35", Text("A1"));
            Assert.Equal("0.00", Format("A1"));
            Assert.Equal("1.5", Text("A2"));
            Assert.Equal("General", Format("A2"));
            Click("A1:A3", "RoundIntBtn");
            Assert.Equal(new[] { "2.00", "2", "x" }, new[] { Text("A1"), Text("A2"), Text("A3") });
        }

        [Fact]
        public void RoundSplitButtonRoundsHalfUp()
        {
            _Sheet.Range["A1:A2"].Value = new object[,] { { 2.5 }, { -0.5 } };
            // Halves round away from zero: 2.5 becomes 3 and -0.5 becomes -1, compared as the
            // doubles in Value2.
            Click("A1:A2", "RoundSplitBtn", "0");
            Assert.Equal(new object[] { 3.0, -1.0 }, new[] { _Sheet.Range["A1"].Value2, _Sheet.Range["A2"].Value2 });
        }

        [Fact]
        public void NumberFormatsTakeTheTypedPartOrTheFixedFormat()
        {
            // The typed prefix is joined with "@", and 16 becomes the denominator in "#??/16". The
            // arrow format uses 1 decimal, while a blank suffix answer leaves the cell at General.
            Click("A1", "PrefixNumberFmtBtn", "No.");
            Click("A2", "DenominatorsNumberFmtBtn", "16");
            Click("A3", "ChineseNumber1NumberFmtBtn");
            Click("A4", "ArrowNumberFmtBtn", "1");
            Click("A5", "SufixNumberFmtBtn", " ");
            Assert.Equal(new[] { "No.@", "#??/16", "[DBNum1][$-zh-CN]G/通用格式", "[绿色][>0]↑+0.0;[红色][<0]↓-0.0;;", "General" },
                new[] { Format("A1"), Format("A2"), Format("A3"), Format("A4"), Format("A5") });
        }

        [Fact]
        public void MoneyAndUnitFormatsShowTheUnit()
        {
            _Sheet.Range["A1:A3"].Value = new object[,] { { 12345.678 }, { 12345.678 }, { 12345.678 } };
            // 12345.678 is shown as " 1.2万" with 1 decimal, "12346元" with 0 decimals and
            // "12345.7m²" with 1 decimal.
            Click("A1", "WanNumberFmtBtn", "1");
            Click("A2", "YuanNumberFmtBtn", "0");
            Click("A3", "M2NumberFmtBtn", "1");
            Assert.Equal(new[] { " 1.2万", "12346元", "12345.7m²" }, new[] { Text("A1"), Text("A2"), Text("A3") });
        }

        [Fact]
        public void ChineseMoneyOfTwoColumnsFillsOneResultColumn()
        {
            _Sheet.Range["A1:B1"].Value = new object[,] { { 1, 2 } };
            // The answer C1 is where results start: the results of both source columns go down
            // column C, A1's into C1 and B1's into C2, so D1 stays empty.
            Click("A1:B1", "ConvertToChineseMoneyBtn", "C1");
            Assert.Equal(new[] { "壹元整", "贰元整", "" }, new[] { Text("C1"), Text("C2"), Text("D1") });
        }

        [Fact]
        public void PhoneNumbersAreSplitOrMaskedAndOtherTextIsKept()
        {
            _Sheet.Range["A1:A3"].Value = new object[,] { { "13812345678" }, { "13912345678" }, { "abc" } };
            // The 11 digits are split 3-4-4 or have their middle four masked; text that is not a
            // phone number is kept.
            Click("A1", "FormatPhoneBtn");
            Click("A2:A3", "MaskPhoneBtn");
            Assert.Equal(new[] { "138-1234-5678", "139****5678", "abc" }, new[] { Text("A1"), Text("A2"), Text("A3") });
        }

        [Fact]
        public void StripIntegerKeepsTheSignOfTheFraction()
        {
            _Sheet.Range["A1"].Value = -12.75;
            Click("A1", "RoundStripIntBtn");
            Assert.Equal("-0.75", Text("A1"));
        }

        [Fact]
        public void MaskNamesAsksWhichPartToHideAndAnOtherAnswerChangesNothing()
        {
            _Sheet.Range["A1:A2"].Value = new object[,] { { "张三" }, { "欧阳娜娜" } };
            // "7" is not one of the choices, so nothing changes. "2" then gives "张*" for a
            // two-character name and "欧阳**" for a four-character one.
            Click("A1:A2", "MaskUserNameBtn", "7");
            Assert.Equal("张三", Text("A1"));
            Click("A1:A2", "MaskUserNameBtn", "2");
            Assert.Equal(new[] { "张*", "欧阳**" }, new[] { Text("A1"), Text("A2") });
        }

        [Fact]
        public void HighlightFillsTheSelectionsRowAndColumnAndFollowsIt()
        {
            // C3 starts with an OLE color of 255. Highlighting from B2 fills row 2 and column B
            // gray and leaves B2 itself unfilled. Moving to C3 clears that fill and fills around
            // C3 instead, and toggling off restores C3's own 255.
            _Sheet.Range["C3"].Interior.Color = 255;
            Click("B2", "HighLightCellToggleBtn");
            int gray = ColorTranslator.ToOle(Color.LightGray);
            Assert.Equal(gray, (int)_Sheet.Range["A2"].Interior.Color);
            Assert.Equal(gray, (int)_Sheet.Range["B9"].Interior.Color);
            Assert.Equal((int)Excel.Constants.xlNone, (int)_Sheet.Range["B2"].Interior.ColorIndex);
            _Sheet.Range["C3"].Select();
            Assert.Equal((int)Excel.Constants.xlNone, (int)_Sheet.Range["A2"].Interior.ColorIndex);
            Assert.Equal(gray, (int)_Sheet.Range["C1"].Interior.Color);
            Click("C3", "HighLightCellToggleBtn");
            Assert.Equal((int)Excel.Constants.xlNone, (int)_Sheet.Range["C1"].Interior.ColorIndex);
            Assert.Equal(255, (int)_Sheet.Range["C3"].Interior.Color);
        }

        [Fact]
        public void FastTypeListGivesTheRangeAValidationListAndCloses()
        {
            // The form opens from the click, and its confirm button both closes it and puts the
            // list only on the selected A1:A3.
            Click("A1:A3", "SizeFastTypeBtn");
            FormFastType frm = Application.OpenForms.OfType<FormFastType>().Single();
            TestHost.Click(frm, "ConfirmBtn");
            Assert.True(frm.IsDisposed);
            Assert.Equal("S,M,L,XL", _Sheet.Range["A3"].Validation.Formula1);
            Assert.Null(_Sheet.Range["A4"].Validation.Formula1);
        }
    }
}
