/*
 * Edits a VBA module through its CodeModule: it prefixes user lines to comment them out, appends
 * and later deletes a block of generated code between marker lines, and watches for a
 * compile-error dialog while a macro runs. Every operation catches and logs its own exceptions, so
 * callers see failures only through return values. The clean method finds blocks by exact match on
 * the marker lines that the insert method writes.
 */
using Microsoft.Vbe.Interop;
using Serilog;
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace CyroTra
{
    /// <summary>
    /// 在文档的VBA模块（ThisWorkbook、ThisDocument）中运行AI生成的宏：
    /// 先注释掉用户自己的代码，再在模块末尾插入夹在起止标记行之间的OfficeAI代码；运行后删除OfficeAI代码并恢复用户代码。
    /// </summary>
    public class MacrosCalling
    {
        private const string OfficeAICodeBegin = "'==== OfficeAI macro code begin ====";
        private const string OfficeAICodeEnd = "'==== OfficeAI macro code end ====";
        /// <summary>
        /// 被注释掉的用户代码行的前缀
        /// </summary>
        private const string UserCodeCommentPrefix = "'OfficeAI#";
        /// <summary>
        /// VBA编辑器"运行-重新设置"命令的控件ID
        /// </summary>
        private const int VbeResetControlId = 228;
        private const uint WM_CLOSE = 0x0010;

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        [DllImport("user32.dll")]
        private static extern bool PostMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);

        private readonly ILogger _AppLogger;

        public MacrosCalling(AppBaseCtx appCtx)
        {
            _AppLogger = appCtx.AppLogger;
        }

        /// <summary>
        /// 删除模块中所有起止标记之间的OfficeAI代码（含标记行）
        /// </summary>
        public void CleanPreviousOfficeAIMacroCode(VBComponent component)
        {
            try
            {
                CodeModule code = component.CodeModule;
                int line = 1;
                while (line <= code.CountOfLines)
                {
                    if (code.get_Lines(line, 1) != OfficeAICodeBegin)
                    {
                        line++;
                        continue;
                    }
                    // Scans forward to the end marker; if there is none, end stops at the last
                    // line and everything from the begin marker down is deleted.
                    int end = line;
                    while (end < code.CountOfLines && code.get_Lines(end, 1) != OfficeAICodeEnd)
                    {
                        end++;
                    }
                    code.DeleteLines(line, end - line + 1);
                }
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "clean OfficeAI macro code failed.");
            }
        }

        /// <summary>
        /// 给模块中每个非空行加上注释前缀；有行被注释时返回true
        /// </summary>
        public bool CommentUserMacroCode(VBComponent component)
        {
            bool commented = false;
            try
            {
                CodeModule code = component.CodeModule;
                for (int line = 1; line <= code.CountOfLines; line++)
                {
                    string text = code.get_Lines(line, 1);
                    if (text.Trim().Length == 0)
                    {
                        continue;
                    }
                    // A line that already has the prefix gets it again, and UnCommentUserMacroCode
                    // strips only one prefix per line.
                    code.ReplaceLine(line, UserCodeCommentPrefix + text);
                    commented = true;
                }
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "comment user macro code failed.");
            }
            return commented;
        }

        /// <summary>
        /// 去掉CommentUserMacroCode加的注释前缀
        /// </summary>
        public void UnCommentUserMacroCode(VBComponent component)
        {
            try
            {
                CodeModule code = component.CodeModule;
                for (int line = 1; line <= code.CountOfLines; line++)
                {
                    string text = code.get_Lines(line, 1);
                    if (text.StartsWith(UserCodeCommentPrefix))
                    {
                        code.ReplaceLine(line, text.Substring(UserCodeCommentPrefix.Length));
                    }
                }
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "uncomment user macro code failed.");
            }
        }

        /// <summary>
        /// 在模块末尾插入夹在起止标记之间的代码
        /// </summary>
        public bool InsertOfficeAIMacroCode(VBComponent component, string vbaCode)
        {
            try
            {
                CodeModule code = component.CodeModule;
                // CountOfLines + 1 appends after the last line; the CRLF joins put the markers on
                // their own lines, and vbaCode may itself span several lines.
                code.InsertLines(code.CountOfLines + 1, OfficeAICodeBegin + "\r\n" + vbaCode + "\r\n" + OfficeAICodeEnd);
                return true;
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "insert OfficeAI macro code failed.");
            }
            return false;
        }

        /// <summary>
        /// 宏运行期间（直到token取消）等待VBA编译错误的提示框（标题为windowTitle）：
        /// 出现时关闭提示框，重新设置VBA工程，隐藏VBA编辑器，返回true；没有出现返回false
        /// </summary>
        public bool HandleVbaCompileException(VBE vbe, CancellationToken token, string windowTitle)
        {
            try
            {
                while (!token.IsCancellationRequested)
                {
                    // With a null class name, FindWindow matches any top-level window whose title
                    // equals windowTitle exactly.
                    IntPtr errorDlg = FindWindow(null, windowTitle);
                    if (errorDlg != IntPtr.Zero)
                    {
                        _AppLogger.Information("vba compile error, reset vba project.");
                        // PostMessage only queues WM_CLOSE, so the reset below runs without
                        // waiting for the dialog to close.
                        PostMessage(errorDlg, WM_CLOSE, IntPtr.Zero, IntPtr.Zero);
                        // If the reset control is not found, the null-conditional call skips the
                        // reset, but the editor is still hidden and true is returned.
                        vbe.CommandBars.FindControl(Id: VbeResetControlId)?.Execute();
                        vbe.MainWindow.Visible = false;
                        return true;
                    }
                    // Waiting on the token's handle polls every 100 ms, yet returns at once when
                    // the token is cancelled.
                    token.WaitHandle.WaitOne(100);
                }
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "handle vba compile exception failed.");
            }
            return false;
        }
    }
}
