/*
 * Keeps a dictionary of Word documents used as layout files and closes them without saving, either
 * when the last user document is closing or when this object is finalized. getDotDocumentV2 takes
 * a file name or a full path and opens the file hidden in the add-in's Word instance.
 * Doc_BeforeClose has the shape of Word's document BeforeClose handler. It compares Word's
 * open-document count with the held set, and when its rule matches it closes every held document,
 * empties the dictionary and releases the Word application reference. After that, _thisWordApp is
 * null.
 */
using System;
using System.Collections.Generic;
using Microsoft.Office.Interop.Word;
using CyroTra;
using Serilog;

namespace PellaRia
{
    internal class LayoutDotsManager
    {
        private readonly AppBaseCtx _AppCtx;
        private readonly IniOperations _IniOp;
        private readonly ILogger _AppLogger;
        private Application _thisWordApp;
        /// <summary>
        /// Open documents keyed by string. In this class the values are only read in order to close
        /// them, and the dictionary is then emptied.
        /// </summary>
        private Dictionary<string, Document> _Dots;

        public LayoutDotsManager(AppBaseCtx appCtx)
        {
            _AppCtx = appCtx;
            _IniOp = appCtx.IniOp;
            _AppLogger = appCtx.AppLogger;
            _thisWordApp = Globals.ThisAddIn.Application;
            _Dots = new Dictionary<string, Document>();
        }

        /// <summary>
        /// Never sets cancel, so the user's close always goes ahead. It only acts when the document
        /// being closed is the active one. All exceptions, including COM failures, end in the log.
        /// </summary>
        private void Doc_BeforeClose(Document doc, ref bool cancel)
        {
            try
            {
                if (this._thisWordApp.ActiveDocument.Equals(doc))
                {
                    // Templates are closed when Word's open-document count minus the held count is
                    // 0 or 1. For example, 3 open and 2 held gives 1, so the closing document is
                    // taken as the last one that is not held here.
                    bool closeTemplates = false;
                    if (this._Dots.Count == 0 && this._thisWordApp.Documents.Count == 1)
                    {
                        closeTemplates = true;
                    }
                    else
                    {
                        if (this._Dots.Count == this._thisWordApp.Documents.Count)
                        {
                            closeTemplates = true;
                        }
                        else
                        {
                            if (this._thisWordApp.Documents.Count - this._Dots.Count == 1)
                            {
                                closeTemplates = true;
                            }
                        }
                    }
                    if (closeTemplates)
                    {
                        foreach (Document document in this._Dots.Values)
                        {
                            try
                            {
                                if (document != null)
                                {
                                    object saveChanges = WdSaveOptions.wdDoNotSaveChanges;
                                    object originalFormat = Type.Missing;
                                    object routeDocument = Type.Missing;
                                    // wdDoNotSaveChanges discards any edits to the held documents,
                                    // and Type.Missing leaves the other optional arguments at
                                    // Word's defaults. A failure on one document is swallowed so
                                    // the remaining ones still close.
                                    document.Close(ref saveChanges, ref originalFormat, ref routeDocument);
                                    OfficeCommon.ReleaseCOMObject(document);
                                }
                            }
                            catch
                            {
                            }
                        }
                        this._Dots.Clear();
                        if (this._thisWordApp != null)
                        {
                            bool saved = this._thisWordApp.ActiveDocument.Saved;
                            // Once this runs the field is null. A later getDotDocumentV2 call on
                            // this instance then throws inside its try, which logs the error and
                            // returns null.
                            OfficeCommon.ReleaseCOMObject(this._thisWordApp);
                            this._thisWordApp = null;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                this._AppLogger.Error(ex, "invoke Doc_BeforeClose failed");
            }
        }
        /// <summary>
        /// Runs on the garbage collector's finalizer thread. It closes the held documents without
        /// saving in the same way as Doc_BeforeClose, but leaves the Word application reference
        /// untouched.
        /// </summary>
        ~LayoutDotsManager()
        {
            foreach (Document document in this._Dots.Values)
            {
                try
                {
                    if (document != null)
                    {
                        object saveChanges = WdSaveOptions.wdDoNotSaveChanges;
                        object originalFormat = Type.Missing;
                        object routeDocument = Type.Missing;
                        document.Close(ref saveChanges, ref originalFormat, ref routeDocument);
                        OfficeCommon.ReleaseCOMObject(document);
                    }
                }
                catch
                {
                }
            }
            this._Dots.Clear();
        }
        /// <summary>
        /// A path that exists is used as given. Any other value is treated as a name under
        /// UserProgramDataDir\doc_layout_dots. If neither file exists, the result is null, and any
        /// exception from Word is logged and also gives null.
        /// </summary>
        public Document getDotDocumentV2(string path)
        {
            Document document = null;
            try
            {
                string filePath = string.Empty;
                if (System.IO.File.Exists(path))
                {
                    filePath = path;
                }
                else
                {
                    filePath = System.IO.Path.Combine(this._AppCtx.UserProgramDataDir, "doc_layout_dots", path);
                    if (!System.IO.File.Exists(filePath))
                    {
                        return null;
                    }
                }
                // Opened invisibly and kept off Word's recent-files list. The document goes back
                // to the caller and is not added to _Dots here.
                Document openedDocument = this._thisWordApp.Documents.Open(filePath, AddToRecentFiles: false, Visible: false);
                if (openedDocument != null)
                {
                    document = openedDocument;
                }
            }
            catch (Exception ex)
            {
                this._AppLogger.Error(ex, "invoke getDotDocumentV2 failed");
            }
            return document;
        }
    }
}
