/*
 * Accepts tracked revisions for the proofreading confirm button, limited to the user's selection
 * when GetSelectedRange finds one and otherwise covering the whole active document; once no
 * revisions remain anywhere, revision display and tracking are turned off.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using PellaRia.Properties;
using Microsoft.Office.Interop.Word;
using Microsoft.Win32;
using CyroTra;
using Office = Microsoft.Office.Core;
using Point = System.Drawing.Point;
using Range = Microsoft.Office.Interop.Word.Range;
using Window = Microsoft.Office.Interop.Word.Window;

namespace PellaRia
{
    public partial class WordFunctions
    {
        private void ProofreadingDlgConfirmBtn_ClickV2(object sender, System.Windows.RoutedEventArgs e)
        {
            Document curDoc = null;
            // Handled stays true unless there is no active document or no revisions are left.
            e.Handled = true;
            try
            {
                curDoc = _thisWordApp.ActiveDocument;
                if (curDoc == null)
                {
                    e.Handled = false;
                    return;
                }

                // 执行功能
                var (foundSelect, resultRange) = GetSelectedRange();
                if (!foundSelect)
                    resultRange = curDoc.Range();
                resultRange.Select();
                resultRange.Revisions.AcceptAll();

                // Counts the whole document, not just the range, so tracking is turned off only
                // when nothing is left anywhere.
                if (curDoc.Revisions.Count == 0)
                {
                    curDoc.ShowRevisions = false;
                    curDoc.TrackRevisions = false;
                    e.Handled = false;
                }
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "Error in cancel proofreading result.");
            }
            finally
            {
                // Runs in finally so the document reference is released on every exit path.
                OfficeCommon.ReleaseCOMObject(curDoc);
            }
        }

    }
}
