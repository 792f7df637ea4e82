/*
 * Adapts tool calls to the Word-editing methods of this class: each Invoke method takes an
 * argument dictionary keyed by name, reads any optional values with fallbacks, calls one worker
 * method, and turns its boolean into a FuncCallResultModel. The result code starts as OtherErr and
 * becomes Success only when the worker returns true; exceptions are logged and leave the method
 * returning false. Some paths attach a dialog view model as InteractionWindow so the user can
 * follow up: the selection prompt, the color adjust button and the layout template edit button.
 * Small color helpers convert between 0xRRGGBB integers and Word's 0xBBGGRR layout.
 * InvokeArticleLayout parses a JSON layout result, matches it to the active template, and stores
 * it in _ActiveRecognizedLayoutData before it calls FuncArticleLayout.
 */
using Microsoft.Office.Tools.Word;
using System;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Word;
using Newtonsoft.Json;
using System.Collections.Generic;
using Microsoft.Office.Tools;
using System.Windows.Forms;
using System.Windows;
using CyroTra;
using CyroTra.ChatUI;
using CyroTra.DocLayouts;
using Newtonsoft.Json.Linq;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json.Serialization;
using WinDraw = System.Drawing;
using Serilog;
using System.Windows.Interop;
using System.Windows.Media;

namespace PellaRia
{
    public partial class WordFunctions
    {
        /// <summary>
        /// The value of "enable" goes into the local named hideErrors, and "globalset" goes into
        /// wordEffective. A missing key, a null or empty dictionary, or a value that cannot be
        /// converted all leave the flag false.
        /// </summary>
        private bool InvokeCheckGrammarAndSpelling(Dictionary<string, FuncArgFields> args, out FuncCallResultModel callResult)
        {
            bool result = false;
            // callResult is assigned before the try, so the out value is defined on every exit,
            // including one caused by an exception.
            callResult = new FuncCallResultModel() { Code = RespErrorCode.OtherErr };
            try
            {
                bool hideErrors = false;
                bool wordEffective = false;
                if (args != null && args.Count > 0)
                {
                    if (args.TryGetValue("enable", out FuncArgFields hideErrorsField))
                    {
                        // Convert.ToBoolean accepts a bool, a nonzero number, or the text
                        // "true"/"false" in any case. Text such as "1" or "yes" throws, and the
                        // catch turns that into false.
                        try { hideErrors = Convert.ToBoolean(hideErrorsField.ArgValue); } catch(Exception) { hideErrors = false; }
                    }
                    if (args.TryGetValue("globalset", out FuncArgFields wordEffectiveField))
                    {
                        // A bad "globalset" value is written to the console, not to _AppLogger,
                        // and the flag falls back to false.
                        try { wordEffective = Convert.ToBoolean(wordEffectiveField.ArgValue); } catch (Exception ex) { Console.WriteLine(ex); wordEffective = false; }
                    }
                }
                // The worker's result is returned as is. When it is false, callResult keeps
                // OtherErr.
                result = CheckGrammarAndSpelling(hideErrors, wordEffective);
                if (result)
                {
                    callResult.Code = RespErrorCode.Success;
                }
            }
            catch (Exception e)
            {
                _AppLogger.Error(e, "invoke CheckGrammarAndSpelling failed");
            }
            return result;
        }

        /// <summary>
        /// The "position" value is kept only in the range 0 to 2; out-of-range input resets to 0
        /// rather than to the nearest bound, so 5 or -1 both become 0. When "tableIndex" is missing
        /// it stays -1 and is passed to the worker that way.
        /// </summary>
        private bool InvokeInsertColumnBreakBeforeTable(Dictionary<string, FuncArgFields> args, out FuncCallResultModel callResult)
        {
            bool result = false;
            callResult = new FuncCallResultModel() { Code = RespErrorCode.OtherErr };
            try
            {
                int position = 0;
                int tableIndex = -1;
                if (args != null && args.Count > 0)
                {
                    if (args.TryGetValue("position", out FuncArgFields positionField))
                    {
                        // The conversions are not wrapped locally, so a non-numeric value such as
                        // "abc" throws into the outer catch. The worker is then never called and
                        // the code stays OtherErr.
                        position = Convert.ToInt32(positionField.ArgValue);
                        if (position < 0 || position > 2)
                        {
                            position = 0;
                        }
                    }
                    if (args.TryGetValue("tableIndex", out FuncArgFields tableIndexField))
                    {
                        tableIndex = Convert.ToInt32(tableIndexField.ArgValue);
                    }
                }
                result = InsertColumnBreakBeforeTable(position, tableIndex);
                if (result)
                {
                    callResult.Code = RespErrorCode.Success;
                }
            }
            catch (Exception e)
            {
                _AppLogger.Error(e, "invoke failed.");
            }
            return result;
        }
        /// <summary>
        /// The dictionary is ignored here, and the same holds for the other argument-free wrappers
        /// below; only the worker's boolean decides between Success and OtherErr.
        /// </summary>
        private bool InvokeRemoveAutoFormatHyperlinks(Dictionary<string, FuncArgFields> args, out FuncCallResultModel callResult)
        {
            bool result = false;
            callResult = new FuncCallResultModel() { Code = RespErrorCode.OtherErr };
            try
            {
                result = RemoveAutoFormatHyperLinks();
                if (result)
                {
                    callResult.Code = RespErrorCode.Success;
                }
            }
            catch (Exception e)
            {
                _AppLogger.Error(e, "invoke failed.");
            }
            return result;
        }

        private bool InvokeRemoveExtraLineBreaks(Dictionary<string, FuncArgFields> args, out FuncCallResultModel callResult)
        {
            bool result = false;
            callResult = new FuncCallResultModel() { Code = RespErrorCode.OtherErr };
            try
            {
                result = RemoveExtraBlankLines();
                if (result)
                {
                    callResult.Code = RespErrorCode.Success;
                }
            }
            catch (Exception e)
            {
                _AppLogger.Error(e, "invoke failed.");
            }
            return result;
        }

        /// <summary>
        /// Formatting is removed only when the current selection holds more than two characters, so
        /// a selection of "ab" is rejected. A null ActiveDocument, Selection or Text makes the
        /// comparison false through the ?. chain.
        /// </summary>
        private bool InvokeRemoveSelectionFormat(Dictionary<string, FuncArgFields> args, out FuncCallResultModel callResult)
        {
            bool result = false;
            callResult = new FuncCallResultModel() { Code = RespErrorCode.OtherErr };
            try
            {
                var selection = Globals.ThisAddIn.Application.ActiveDocument?.Application.Selection;
                if (selection?.Text?.Length > 2)
                {
                    result = RemoveSelectionFormat();
                }
                // The else branch covers both a selection that is too short and a worker that
                // returned false.
                if (result)
                {
                    callResult.Code = RespErrorCode.Success;
                }
                else
                {
                    // Instead of OtherErr, the result reports UserOperating and carries a dialog
                    // built from resources, which asks the user to select content and offers
                    // Continue and Cancel buttons, tagged with
                    // DlgClickOperationType.SelectionOperation.
                    callResult.Code = RespErrorCode.UserOperating;
                    var tipDlg = new SysConfirmDlgDataViewModel()
                    {
                        Title = "",
                        Content = Properties.Resources.SelectContentTip,
                        DlgClickOperationType = DlgClickOperationType.SelectionOperation,
                        RightBtnVM = new SysInfoDlgButtonViewModel()
                        {
                            Content = Properties.Resources.Continue
                        },
                        LeftBtnVM = new SysInfoDlgButtonViewModel()
                        {
                            Content = Properties.Resources.Cancel
                        },
                        DlgTagInfo = null
                    };
                    callResult.InteractionWindow = tipDlg;
                }
            }
            catch (Exception e)
            {
                _AppLogger.Error(e, "invoke failed.");
            }
            return result;
        }

        private bool InvokeRemoveHeaderFooterLine(Dictionary<string, FuncArgFields> args, out FuncCallResultModel callResult)
        {
            bool result = false;
            callResult = new FuncCallResultModel() { Code = RespErrorCode.OtherErr };
            try
            {
                result = RemoveHeaderFooterLine();
                if (result)
                {
                    callResult.Code = RespErrorCode.Success;
                }
            }
            catch (Exception e)
            {
                _AppLogger.Error(e, "invoke failed.");
            }
            return result;
        }

        private bool InvokeRepeatTableHeader(Dictionary<string, FuncArgFields> args, out FuncCallResultModel callResult)
        {
            bool result = false;
            callResult = new FuncCallResultModel() { Code = RespErrorCode.OtherErr };
            try
            {
                result = RepeatTableHeader();
                if (result)
                {
                    callResult.Code = RespErrorCode.Success;
                }
            }
            catch (Exception e)
            {
                _AppLogger.Error(e, "invoke failed.");
            }
            return result;
        }
        /// <summary>
        /// Swaps the low and high bytes of the value and keeps the middle byte. For 0x112233: 0x33
        /// moves to 0x330000, 0x2200 stays, and 0x11 moves to the low byte, giving 0x332211. Bits
        /// above the low 24 are dropped by the masks.
        /// </summary>
        public int ConvertRGBtoBGR(int rgbColor)
        {
            int red = (rgbColor & 0x0000FF) << 16;
            int green = rgbColor & 0x00FF00;
            int blue = (rgbColor & 0xFF0000) >> 16;
            return blue | green | red;
        }

        /// <summary>
        /// Packs the color as B&lt;&lt;16 | G&lt;&lt;8 | R and discards alpha. For R=255, G=128,
        /// B=0 the result is 0x0080FF, which is 33023.
        /// </summary>
        public int ConvertColorToWordRGB(WinDraw.Color color)
        {
            byte R = color.R;
            byte G = color.G;
            byte B = color.B;
            int wordColor = B << 16 | G << 8 | R;
            return wordColor;
        }

        /// <summary>  
        /// 将 RGB 颜色转换为 Word 的整数表示  
        /// </summary>  
        /// <param name="red">红色分量（0-255）</param>  
        /// <param name="green">绿色分量（0-255）</param>  
        /// <param name="blue">蓝色分量（0-255）</param>  
        /// <returns>Word 颜色的整数表示</returns>  
        public static int RGBToWdColor(byte red, byte green, byte blue)
        {
            // 将 RGB 分量值合并为一个整数  
            return (blue << 16) | (green << 8) | red;
        }

        /// <summary>  
        /// 将 HTML 颜色码转换为 Word 颜色  
        /// </summary>  
        /// <param name="hexColor">#RRGGBB 格式的颜色码</param>  
        /// <returns>对应的 Word 颜色</returns>  
        public Microsoft.Office.Interop.Word.WdColor HexToWdColor(string hexColor)
        {
            // Black is returned unless the input is "#" followed by six characters, so "#FFF" or
            // "FF0000" yield black. Hex digits that FromHtml cannot parse throw, and a null string
            // throws at StartsWith; both are caught and logged, and black is kept. For "#FF0000",
            // R=255 packs to 0x0000FF, which is 255.
            Microsoft.Office.Interop.Word.WdColor color = Microsoft.Office.Interop.Word.WdColor.wdColorBlack;
            try
            {
                if (hexColor.StartsWith("#") && hexColor.Length == 7)
                {
                    var cgColor = WinDraw.ColorTranslator.FromHtml(hexColor);
                    color = (WdColor)RGBToWdColor(cgColor.R, cgColor.G, cgColor.B);
                }
            }
            catch (Exception e)
            {
                _AppLogger.Error(e, $"{hexColor} HexToWdColor failed.");
            }
            return color;
        }

        /// <summary>
        /// The "color" argument is read as a 0xRRGGBB integer. -1, whether absent or unparseable,
        /// means the user picks a color instead. Both branches produce intColor in Word's BGR order
        /// for SetWordBackgroundColor, plus a WPF brush in normal RGB order for the result dialog.
        /// </summary>
        private bool InvokeSetBackgroundColor(Dictionary<string, FuncArgFields> args, out FuncCallResultModel callResult)
        {
            bool result = false;
            callResult = new FuncCallResultModel() { Code = RespErrorCode.OtherErr };
            try
            {
                int intColor = -1;
                System.Windows.Media.SolidColorBrush brush;
                if (args != null && args.TryGetValue("color", out FuncArgFields colorField))
                {
                    try { intColor = Convert.ToInt32(colorField.ArgValue); } catch (Exception) { intColor = -1; }
                }
                // The dialog starts on white. If the user cancels, the method returns at once with
                // UserCanceled, and nothing is applied.
                if (intColor == -1)
                {
                    ColorDialog colorDlg = new ColorDialog();
                    colorDlg.AllowFullOpen = true;
                    colorDlg.AnyColor = true;
                    colorDlg.Color = WinDraw.Color.White;
                    if (colorDlg.ShowDialog() == DialogResult.OK)
                    {
                        intColor = ConvertColorToWordRGB(colorDlg.Color);
                        brush = new SolidColorBrush(
                            System.Windows.Media.Color.FromArgb(
                                colorDlg.Color.A,
                                colorDlg.Color.R,
                                colorDlg.Color.G,
                                colorDlg.Color.B));
                    }
                    else
                    {
                        callResult.Code = RespErrorCode.UserCanceled;
                        return false;
                    }
                }
                else
                {
                    // Each shift followed by a byte cast keeps one channel: >>16 gives RR, >>8
                    // gives GG, and the plain cast gives BB. For an argument of 0xFF0000 the brush
                    // is (255,0,0), and the conversion on the next line passes 0x0000FF to Word.
                    brush = new SolidColorBrush(System.Windows.Media.Color.FromArgb(
                        255,
                        (byte)(intColor >> 16),
                        (byte)(intColor >> 8),
                        (byte)intColor));
                    intColor = ConvertRGBtoBGR(intColor);
                }      
                if(intColor == -1)
                {
                    callResult.Code = RespErrorCode.UserCanceled;
                    return false;
                }
                // On success the tip text is looked up under the resource key
                // "CallFuncSuccessTip_SetBackgroundColor", formatted from the enum name. The brush
                // shows the applied color, and the Click subscription lets the user pick another
                // color from the result dialog.
                result = SetWordBackgroundColor(intColor);
                if (result)
                {
                    callResult.Code = RespErrorCode.Success;
                    string content = Properties.Resources.ResourceManager.GetString(string.Format("CallFuncSuccessTip_{0}", FunctionType.SetBackgroundColor));
                    SysInfoAdjustedColorResultDlgData resultInfo = new SysInfoAdjustedColorResultDlgData()
                    {
                        Content = content,
                        LLMColor = brush,
                        AdjustBtnContent = Properties.Resources.AdjustBtnContent,
                    };
                    resultInfo.Click += SetWordBackgroundColorBtn_Click;
                    callResult.InteractionWindow = resultInfo;
                }
            }
            catch (Exception e)
            {
                _AppLogger.Error(e, "invoke failed.");
            }
            return result;
        }

        /// <summary>
        /// Runs when the result dialog's adjust button fires. It reopens the color dialog starting
        /// on white, returns quietly if the user cancels, and otherwise applies the chosen color
        /// through the same RGB to BGR packing. Exceptions are only logged.
        /// </summary>
        private void SetWordBackgroundColorBtn_Click(object sender, EventArgs e)
        {
            try
            {
                ColorDialog colorDlg = new ColorDialog();
                colorDlg.AllowFullOpen = true;
                colorDlg.AnyColor = true;
                colorDlg.Color = WinDraw.Color.White;
                if (colorDlg.ShowDialog() != DialogResult.OK)
                {
                    return;
                }
                int intColor = ConvertColorToWordRGB(colorDlg.Color);
                var brush = new SolidColorBrush(
                    System.Windows.Media.Color.FromArgb(
                        colorDlg.Color.A,
                        colorDlg.Color.R,
                        colorDlg.Color.G,
                        colorDlg.Color.B));
                SetWordBackgroundColor(intColor);
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "set background color failed.");
            }
        }

        /// <summary>
        /// The "imgPath" argument is used only when that file exists; otherwise the user is asked
        /// to pick a picture. If neither source yields a path, the result is UserCanceled. A null
        /// ArgValue throws at ToString, which is outside the inner try, so it lands in the outer
        /// catch as OtherErr.
        /// </summary>
        private bool InvokeSetBackgroundPicture(Dictionary<string, FuncArgFields> args, out FuncCallResultModel callResult)
        {
            bool result = false;
            callResult = new FuncCallResultModel() { Code = RespErrorCode.OtherErr };
            try
            {
                string filePath = "";
                if (args != null && args.TryGetValue("imgPath", out FuncArgFields imgPathField))
                {
                    filePath = imgPathField.ArgValue.ToString();
                    try
                    {
                        if (!System.IO.File.Exists(filePath))
                        {
                            filePath = "";
                        }
                    }
                    catch(Exception ex) { Console.WriteLine(ex); filePath = ""; }
                }
                // This fallback runs both when no path was given and when the given path was
                // cleared above.
                if (string.IsNullOrEmpty(filePath))
                {
                    filePath = OpenSelectPictureDlg();
                }
                if (string.IsNullOrEmpty(filePath))
                {
                    callResult.Code = RespErrorCode.UserCanceled;
                    return false;
                }
                result = SetBackgroundPicture(filePath);
                if (result)
                {
                    callResult.Code = RespErrorCode.Success;
                }
            }
            catch (Exception e)
            {
                _AppLogger.Error(e, "invoke failed.");
            }
            return result;
        }

        private bool InvokeSelectAllTables(Dictionary<string, FuncArgFields> args, out FuncCallResultModel callResult)
        {
            bool result = false;
            callResult = new FuncCallResultModel() { Code = RespErrorCode.OtherErr };
            try
            {
                result = SelectAllTables();
                if (result)
                {
                    callResult.Code = RespErrorCode.Success;
                }
            }
            catch (Exception e)
            {
                _AppLogger.Error(e, "invoke failed.");
            }
            return result;
        }

        private bool InvokeTablesAutoDocument(Dictionary<string, FuncArgFields> args, out FuncCallResultModel callResult)
        {
            bool result = false;
            callResult = new FuncCallResultModel() { Code = RespErrorCode.OtherErr };
            try
            {
                result = TablesAutoDocument();
                if (result)
                {
                    callResult.Code = RespErrorCode.Success;
                }
            }
            catch (Exception e)
            {
                _AppLogger.Error(e, "invoke failed.");
            }
            return result;
        }

        private bool InvokeRemoveLastBlankPage(Dictionary<string, FuncArgFields> args, out FuncCallResultModel callResult)
        {
            bool result = false;
            callResult = new FuncCallResultModel() { Code = RespErrorCode.OtherErr };
            try
            {
                result = RemoveLastBlankPage();
                if (result)
                {
                    callResult.Code = RespErrorCode.Success;
                }
            }
            catch (Exception e)
            {
                _AppLogger.Error(e, "invoke failed.");
            }
            return result;
        }
        private bool InvokeCellInsertPicture(Dictionary<string, FuncArgFields> args, out FuncCallResultModel callResult)
        {
            bool result = false;
            callResult = new FuncCallResultModel() { Code = RespErrorCode.OtherErr };
            try
            {
                result = CellInsertPicture();
                if (result)
                {
                    callResult.Code = RespErrorCode.Success;
                }
            }
            catch (Exception e)
            {
                _AppLogger.Error(e, "invoke failed.");
            }
            return result;
        }

        /// <summary>
        /// to_en is passed straight to ConvertPunctuationCNEN; the dictionary is not read.
        /// </summary>
        private bool InvokeConvertPunctuationCNEN(Dictionary<string, FuncArgFields> args, out FuncCallResultModel callResult, bool to_en)
        {
            bool result = false;
            callResult = new FuncCallResultModel() { Code = RespErrorCode.OtherErr };
            try
            {
                result = ConvertPunctuationCNEN(to_en);
                if (result)
                {
                    callResult.Code = RespErrorCode.Success;
                }
            }
            catch (Exception e)
            {
                _AppLogger.Error(e, "invoke failed.");
            }
            return result;
        }

        private bool InvokeReplaceInvisibleCharacters(Dictionary<string, FuncArgFields> args, out FuncCallResultModel callResult)
        {
            bool result = false;
            callResult = new FuncCallResultModel() { Code = RespErrorCode.OtherErr };
            try
            {
                result = ReplaceInvisibleCharacters();
                if (result)
                {
                    callResult.Code = RespErrorCode.Success;
                }
            }
            catch (Exception e)
            {
                _AppLogger.Error(e, "invoke failed.");
            }
            return result;
        }

        /// <summary>
        /// A missing or empty "find" is reported as Success with result true, and the document is
        /// left unchanged. "replace" defaults to an empty string, so find "abc" with no replace
        /// passes an empty replacement to the worker.
        /// </summary>
        private bool InvokeWordBatchFindAndReplace(Dictionary<string, FuncArgFields> args, out FuncCallResultModel callResult)
        {
            bool result = false;
            callResult = new FuncCallResultModel() { Code = RespErrorCode.OtherErr };
            try
            {
                string find = "";
                string replace = "";
                if (args != null && args.Count > 0)
                {
                    if (args.TryGetValue("find", out FuncArgFields findField))
                    {
                        // A null ArgValue throws at ToString here and is reported through the
                        // outer catch as OtherErr.
                        find = findField.ArgValue.ToString();
                    }
                    if (args.TryGetValue("replace", out FuncArgFields replaceField))
                    {
                        replace = replaceField.ArgValue.ToString();
                    }
                }
                if (string.IsNullOrEmpty(find))
                {
                    callResult.Code = RespErrorCode.Success;
                    result = true;
                    return result;
                }
                result = WordBatchFindAndReplace(find, replace);
                if (result)
                {
                    callResult.Code = RespErrorCode.Success;
                }
            }
            catch (Exception e)
            {
                _AppLogger.Error(e, $"invoke insert symbol failed");
            }
            return result;
        }

        /// <summary>
        /// Deletes every match of ZeroWidthRegex. Regex.Replace throws ArgumentNullException when
        /// the text is null.
        /// </summary>
        public static string RemoveZeroWidthCharacters(string paragraphText)
        {
            return ZeroWidthRegex.Replace(paragraphText, string.Empty);
        }

        /// <summary>
        /// 从排版样式字段文本解析出各个样式值
        /// </summary>
        /// <param name="layoutResultText"></param>
        /// <returns></returns>
        private Dictionary<string, object> ParseLayoutStyleRuleFieldsResult(string layoutResultText)
        {
            // The text is expected to be a JSON array of objects, each with "key" and "value". Any
            // other top-level JSON, or text that fails to parse, gives an empty dictionary, with
            // the parse failure logged.
            Dictionary<string, object> resut = new Dictionary<string, object>();
            try
            {
                //把TextLayoutResult转成json对象
                dynamic data = JsonConvert.DeserializeObject(layoutResultText);
                if (data != null && data is JArray)
                {
                    foreach (var item in data)
                    {
                        try
                        {
                            JObject jItem = item as JObject;
                            JToken jKey = jItem.GetValue("key");
                            JToken jValue = jItem.GetValue("value");
                            // String values are stored as string, arrays become string[], and
                            // anything else is kept as the raw JToken. For
                            // [{"key":"font","value":"Arial"},{"key":"sizes","value":["12","14"]},{"key":"bold","value":true}]
                            // the result maps font to "Arial", sizes to {"12","14"} and bold to a
                            // JToken holding true. A repeated key overwrites the earlier entry.
                            if (jValue.Type == JTokenType.String)
                            {
                                resut[jKey.ToString()] = jValue.ToString();
                            }
                            else if (jValue.Type == JTokenType.Array)
                            {
                                resut[jKey.ToString()] = jValue.ToObject<string[]>();
                            }
                            else
                            {
                                resut[jKey.ToString()] = jValue;
                            }
                        }
                        catch (Exception ex)
                        {
                            // An item that is not an object, or that lacks "key" or "value",
                            // throws inside the item's try block. It is logged and skipped, and
                            // the other items are still parsed.
                            _AppLogger.Error(ex, string.Format("parse item {0} failed", item.ToString()));
                        }
                    }
                }
            }
            catch (Exception e)
            {
                _AppLogger.Error(e, "invoke ParseLayoutStyleRuleFieldsValue failed");
            }
            return resut;
        }

        /// <summary>
        /// "layout_result" is JSON whose property names are integers, such as
        /// {"0":{...},"3":{...}}, and Newtonsoft converts those names to int keys. Invalid JSON
        /// throws into the outer catch, and the call reports OtherErr.
        /// </summary>
        private bool InvokeArticleLayout(Dictionary<string, FuncArgFields> args, out FuncCallResultModel callResult)
        {
            bool result = false;
            callResult = new FuncCallResultModel() { Code = RespErrorCode.OtherErr };
            try
            {
                string layoutResult = string.Empty;
                if (args != null && args.Count > 0)
                {
                    if (args.TryGetValue("layout_result", out FuncArgFields docLayoutRecResultField))
                    {
                        layoutResult = docLayoutRecResultField.ArgValue.ToString();
                    }
                }
                if (string.IsNullOrEmpty(layoutResult))
                {
                    callResult.Code = RespErrorCode.Success;
                    result = true; // 辅助没有找到可排版的部分时不返回失败，避免无效重试。
                    return result;
                }
                //格式化业务结果数据
                Dictionary<int, DocumentLayoutDataInfo> docLayoutDataStructs = JsonConvert.DeserializeObject<Dictionary<int, DocumentLayoutDataInfo>>(layoutResult);
                // If deserializing gives null or an empty map, as with "null" or "{}", a single
                // placeholder entry with key -1 and a default DocumentLayoutDataInfo is used, so
                // rule matching and layout still run.
                if (!(docLayoutDataStructs?.Count > 0))
                {
                    docLayoutDataStructs = new Dictionary<int, DocumentLayoutDataInfo>() { { -1, new DocumentLayoutDataInfo() } };
                }
                // The active template is read once, so the success message names the same template
                // that was used for matching.
                LayoutTemplateDef template = _ActiveDocLayoutTemplate;
                var resultData = fillLayoutMatchRuleId(docLayoutDataStructs, template);
                bool flag = resultData.Item1;
                Dictionary<int, DocumentLayoutDataInfo> dic = resultData.Item2;
                // When matching fails, the method returns false with OtherErr, before
                // _ActiveRecognizedLayoutData is touched.
                if (!flag)
                {
                    _AppLogger.Error("fillLayoutMatchRuleId failed");
                    return false;
                }
                // FuncArticleLayout takes no parameters. The matched data is therefore written to
                // this shared field first, so the field holds this call's data when the layout
                // runs.
                _ActiveRecognizedLayoutData = dic;
                result = FuncArticleLayout();
                if (result)
                {
                    callResult.Code = RespErrorCode.Success;
                    // The success dialog is shown in OK-button style with the left button hidden.
                    // Its right button opens template editing through
                    // ArticleLayoutDlgEditTemplateBtn_Click_V2.
                    SysConfirmDlgDataViewModel template_Dlg = new SysConfirmDlgDataViewModel()
                    {
                        Content = string.Format(Properties.Resources.LayoutApplyedWithId, template.Name),
                        DlgClickOperationType = DlgClickOperationType.Others,
                        ConfirmDlgButtonStyle = EnumConfirmDlgBtnStyle.OkBtn,
                        LeftBtnVM = new SysInfoDlgButtonViewModel()
                        {
                            Visibility = Visibility.Hidden,
                        },
                        RightBtnVM = new SysInfoDlgButtonViewModel()
                        {
                            Content = Properties.Resources.EditLayoutTemplate,
                            TagInfo = null,
                        },
                        DlgTagInfo = null,
                    };
                    template_Dlg.RightBtnVM.Click += ArticleLayoutDlgEditTemplateBtn_Click_V2;
                    callResult.InteractionWindow = template_Dlg;
                }
            }
            catch (Exception e)
            {
                _AppLogger.Error(e, "invoke InvokeArticleLayout failed");
            }
            return result;
        }
    }
}
