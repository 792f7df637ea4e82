using System;
using CyroTra;
using CyroTra.Services;
using Xunit;

namespace CyroTra.Tests
{
    public class EnumNameTests
    {
        [Fact]
        public void WordRibbonTagsParseToTheIdsTheFunctionHandlerSwitchesOn()
        {
            // Tag (or the N of its FuncTip_N key) of the PellaRia ribbon button, the id the ribbon expects from it,
            // and the id WordFunctions.ParseAndFunctionCalling runs for it.
            var tags = new (string tag, FUNCTION_ID ribbon, FUNCTION_ID handler)[]
            {
                ("3", FUNCTION_ID.FUNC_AutoCheckSpellingGrammer, FUNCTION_ID.IDS_TIP_FUNC_CHECKGRAMMERANDSPELLING),
                ("4", FUNCTION_ID.FUNC_InsertColumnBreakBeforeTable, FUNCTION_ID.IDS_TIP_FUNC_INSERTCOLUMNBREAK),
                ("5", FUNCTION_ID.FUNC_DisableHyperlinks, FUNCTION_ID.IDS_TIP_FUNC_REMOVERAUTOFORMAT),
                ("6", FUNCTION_ID.FUNC_RemoveBlankLines, FUNCTION_ID.IDS_TIP_FUNC_REMOVEEXTRALINEBREAK),
                ("7", FUNCTION_ID.FUNC_RemoveFormattingSelection, FUNCTION_ID.IDS_TIP_FUNC_REMOVESELECTIONFORMAT),
                ("8", FUNCTION_ID.FUNC_Remove_Header_Footer_Line, FUNCTION_ID.IDS_TIP_FUNC_REMOVEHEADERFOOTERLINE),
                ("9", FUNCTION_ID.FUNC_RepeatTableHeader, FUNCTION_ID.IDS_TIP_FUNC_REPEATHEADERROW),
                ("10", FUNCTION_ID.FUNC_Background_Set_Word_Background_Color, FUNCTION_ID.IDS_TIP_FUNC_SETBACKGROUNDCOLOR),
                ("11", FUNCTION_ID.FUNC_Background_Set_Word_Background_Picture, FUNCTION_ID.IDS_TIP_FUNC_SETBACKGROUNDPICTURE),
                ("12", FUNCTION_ID.FUNC_SelectAllTables, FUNCTION_ID.IDS_TIP_FUNC_SELECTALLTABLES),
                ("13", FUNCTION_ID.FUNC_RemoveTableLastBlankPage, FUNCTION_ID.IDS_TIP_FUNC_REMOVELASTBLANKPAGE),
                ("14", FUNCTION_ID.FUNC_CellInsertPicture, FUNCTION_ID.IDS_TIP_FUNC_CELLINSETRTPICTURE),
            };
            foreach (var t in tags)
            {
                Assert.True(Enum.TryParse(t.tag, out FUNCTION_ID id));
                Assert.Equal(t.ribbon, id);
                Assert.Equal(t.handler, id);
            }
        }

        [Fact]
        public void NumbersAndNamesTheAddinsSendReachThePanelPagesAndReadersThatHandleThem()
        {
            // PellaRia casts 7 to open the template editor, the page that reads ExtendArgs["id"].
            Assert.Equal(EnumNavPageIdx.FastLayoutIdxV2, (EnumNavPageIdx)7);
            Assert.Equal(EnumNavPageIdx.PAGE_DocLayoutTemplateEdit, (EnumNavPageIdx)7);
            // CyroTra's layout page asks for the document with list numbering, PellaRia reads it under AllWithNumbering.
            Assert.Equal(EnumSelectionType.AllWithNumbering, EnumSelectionType.FullDocumentWithListFormat);
            // The layout command prefix the ribbon types maps to the id the layout page sends.
            Assert.Equal(FUNCTION_ID.article_layout_v2, FunctionsHelper.GetFuncIdFromStringPrefix("/ai_layout_v2: text"));
            Assert.Equal(FUNCTION_ID.DefFuncNull, FunctionsHelper.GetFuncIdFromStringPrefix("plain text"));
        }
    }
}
