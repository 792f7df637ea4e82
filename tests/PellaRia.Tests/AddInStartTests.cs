using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using CyroTra;
using Microsoft.Office.Tools.Ribbon;
using Xunit;
using Word = Microsoft.Office.Interop.Word;

namespace PellaRia.Tests
{
    /// <summary>
    /// Word (the stand-in of stubs/OfficeHost) creates the add-in and starts it, as the host does.
    /// AppBaseCtx keeps its files under %ProgramData%, which points at a folder of the test's own.
    /// </summary>
    public class AddInStartTests
    {
        private readonly Word.Application _App = new Word.Application();
        private readonly Word.Document _Doc;
        private readonly ThisAddIn _AddIn;
        private readonly RibbonPellaRiaV2 _Ribbon;

        public AddInStartTests()
        {
            string programData = Path.Combine(Path.GetTempPath(), "PellaRiaTests_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(programData);
            Environment.SetEnvironmentVariable("ProgramData", programData);
            _Doc = _App.Documents.Add();
            _AddIn = new ThisAddIn(new Microsoft.Office.Tools.Word.ApplicationFactory(), _App);
            _AddIn.RunStartup();
            _Ribbon = _AddIn.Ribbons.OfType<RibbonPellaRiaV2>().Single();
        }

        private static IEnumerable<RibbonControl> Shown(IEnumerable<RibbonControl> controls) =>
            controls.Where(c => c.Visible).SelectMany(c => new[] { c }.Concat(c is RibbonMenu menu ? Shown(menu.Items) : Enumerable.Empty<RibbonControl>()));

        private static bool HasClickHandler(RibbonControl control) =>
            typeof(RibbonControl).GetField("Click", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(control) != null;

        [Fact]
        public void StartupBuildsTheServicesAndEveryShownButtonHasItsHandler()
        {
            Assert.IsType<WordCommonOfficeService>(_AddIn.AppServiceProvider.OfficeService);
            Assert.IsType<OfficeWordService>(_AddIn.AppServiceProvider.OfficeService.WordService);

            var buttons = Shown(_Ribbon.Tabs.SelectMany(t => t.Groups).SelectMany(g => g.Items)).OfType<RibbonButton>().ToList();
            Assert.Equal(31, buttons.Count);
            Assert.All(buttons, b => Assert.True(HasClickHandler(b), b.Name));
            // InitRibbon replaced the designer's labels with the resource texts.
            Assert.Equal("Remove blank lines", _Ribbon.FindControl("RemoveExtraBlankLinesBtn").Label);
        }

        [Fact]
        public void RemoveBlankLinesButtonsJobDeletesTheEmptyParagraphs()
        {
            _Doc.Content.Text = "First\r\r \rSecond";
            // The button asks the pane for the function its Tag names; the pane (WPF, which Mono
            // cannot load) runs it through the add-in's office service, as done here.
            var button = _Ribbon.FindControl("RemoveExtraBlankLinesBtn");
            var func = new FunctionDefine { FuncId = (FUNCTION_ID)Enum.Parse(typeof(FUNCTION_ID), (string)button.Tag) };

            bool ok = _AddIn.AppServiceProvider.OfficeService.PostChatOutputExecFuncsCallback(new List<FunctionDefine> { func }, out FuncCallResultModel result);

            Assert.True(ok, result.Message);
            Assert.Equal("First\rSecond\r", _Doc.Content.Text);
        }
    }
}
