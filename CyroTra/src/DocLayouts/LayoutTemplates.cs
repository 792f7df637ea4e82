/*
 * Stores, lists and edits the user's layout templates as indented Json.NET files named by template
 * id, and opens the WPF dialogs that work on them. GetDefaultLayoutTemplate builds the built-in
 * template in code, and ResetDefaultLayoutTemplates writes it through SaveLayoutTemplate like any
 * other. The editor dialogs get this manager and a template id; AdjustLayoutTemplateDialog
 * compares the caller's template with the copy reread from disk when it closes and copies the
 * saved version into the caller's object if they differ.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;

using Newtonsoft.Json;

using CyroTra.Controls;

namespace CyroTra.DocLayouts
{
    public class DocLayoutTemplateBaseInfo
    {
        public string TemplateId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
    }

    /// <summary>
    /// The user's layout templates, one JSON file "{id}.json" per template under
    /// UserProgramDataDir\doc_layout_templates. The last used template id is kept in the ini file
    /// (AppSetting/DocLayoutLastTemplateId), beside DocLayoutDefaultTemplateId that the ribbon reads.
    /// </summary>
    public class LayoutTemplates
    {
        /// <summary>
        /// Id of the built-in template, so its file is default.json; also the fallback when the ini
        /// has no last template id.
        /// </summary>
        public const string DefaultTemplateId = "default";

        private readonly AppBaseCtx _AppCtx;
        private readonly string _TemplatesDir;

        public LayoutTemplates(AppBaseCtx appCtx)
        {
            _AppCtx = appCtx;
            _TemplatesDir = Path.Combine(appCtx.UserProgramDataDir, "doc_layout_templates");
        }

        private string GetTemplateFile(string templateId)
        {
            // The id is used as the file name as is: "default" gives
            // doc_layout_templates\default.json.
            return Path.Combine(_TemplatesDir, templateId + ".json");
        }

        private string[] GetTemplateFiles()
        {
            // Before the first save the directory does not exist, so the count is 0 and the list
            // is empty.
            if (!Directory.Exists(_TemplatesDir))
            {
                return new string[0];
            }
            string[] files = Directory.GetFiles(_TemplatesDir, "*.json");
            // An ordinal sort gives a culture-independent order by file name, not template name:
            // "B.json" sorts before "a.json".
            Array.Sort(files, StringComparer.Ordinal);
            return files;
        }

        public int CountDocLayoutTemplates()
        {
            return GetTemplateFiles().Length;
        }

        public List<DocLayoutTemplateBaseInfo> GetDocLayoutTemplates()
        {
            // Every file is read and deserialized in full, and no read or JSON error is caught
            // here; TemplateId comes from the Id inside the file, not from its name.
            return GetTemplateFiles()
                .Select(f => JsonConvert.DeserializeObject<LayoutTemplateDef>(File.ReadAllText(f)))
                .Select(t => new DocLayoutTemplateBaseInfo { TemplateId = t.Id, Name = t.Name, Description = t.Description })
                .ToList();
        }

        /// <summary>
        /// Null when no template has this id.
        /// </summary>
        public LayoutTemplateDef GetLayoutTemplate(string templateId)
        {
            if (string.IsNullOrEmpty(templateId) || !File.Exists(GetTemplateFile(templateId)))
            {
                return null;
            }
            return JsonConvert.DeserializeObject<LayoutTemplateDef>(File.ReadAllText(GetTemplateFile(templateId)));
        }

        public bool SaveLayoutTemplate(LayoutTemplateDef layoutTemplate)
        {
            Directory.CreateDirectory(_TemplatesDir);
            // The file name comes from Id, so a template with a new Id becomes a new file and one
            // with an existing Id overwrites it; true is returned whenever no exception is thrown.
            File.WriteAllText(GetTemplateFile(layoutTemplate.Id), JsonConvert.SerializeObject(layoutTemplate, Formatting.Indented));
            return true;
        }

        public bool DeleteLayoutTemplate(string templateId)
        {
            if (string.IsNullOrEmpty(templateId) || !File.Exists(GetTemplateFile(templateId)))
            {
                return false;
            }
            File.Delete(GetTemplateFile(templateId));
            return true;
        }

        public string GetDefaultLayoutTemplateId()
        {
            // Always the constant; the last used id read below is a separate setting.
            return DefaultTemplateId;
        }

        public string GetLastLayoutTemplateId()
        {
            // The stored id is not checked against the files here; GetLayoutTemplate returns null
            // when it has no file.
            return _AppCtx.IniOp.ReadString("AppSetting", "DocLayoutLastTemplateId", DefaultTemplateId);
        }

        public void SetLastLayoutTemplateId(string templateId)
        {
            _AppCtx.IniOp.WriteString("AppSetting", "DocLayoutLastTemplateId", templateId);
        }

        /// <summary>
        /// Writes the default template back, replacing a changed copy of it.
        /// </summary>
        public void ResetDefaultLayoutTemplates()
        {
            // DefaultTemplateId is also passed as the template type, so the written template has
            // Type "default" as well as Id "default".
            SaveLayoutTemplate(GetDefaultLayoutTemplate(DefaultTemplateId));
        }

        /// <summary>
        /// A new copy of the built-in template, of the given type: title, subtitle, headings, body
        /// text, date line and inline images, each one rule.
        /// </summary>
        public LayoutTemplateDef GetDefaultLayoutTemplate(string templateType)
        {
            return new LayoutTemplateDef
            {
                Id = DefaultTemplateId,
                Type = templateType,
                Name = "默认模板",
                Description = "标题、副标题、小标题、正文、日期、图片",
                Margin = new TemplateMargin { AllowConfig = true, Top = 25.4f, Bottom = 25.4f, Left = 31.8f, Right = 31.8f },
                PageNumber = new TemplatePageNumber { AllowConfig = true, Position = PageNumberPosition.BottomCenter, Format = "", FontFamily = "宋体", FontSize = 10.5f },
                PageRowCol2228 = new Template2228Setting { AllowConfig = true },
                Signature = new SignatureInfo { AllowConfig = true },
                StyleRules = new List<LayoutStyleRule>
                {
                    NewDefaultRule("title", "标题", 22, true, "center", 0, ""),
                    NewDefaultRule("subtitle", "副标题", 16, false, "center", 0, ""),
                    NewDefaultRule("heading_default", "小标题", 16, true, "left", 0, ""),
                    NewDefaultRule("body_text", "正文", 12, false, "justify", 2, ""),
                    NewDefaultRule("date_field", "日期", 12, false, "right", 0, @"^\d{4}年\d{1,2}月\d{1,2}日\r?$"),
                    NewDefaultRule("inline_image_field", "图片", 12, false, "center", 0, ""),
                }
            };
        }

        /// <summary>
        /// Each default rule is an enabled, non-deletable paragraph rule with OutlineLevel [-1] and
        /// a Fixed line height of 28.95 points. RuleId is "rule_" plus the type, so "date_field"
        /// gives "rule_date_field", one of the ids ConvertCloudRuleToLocalStyleRule returns;
        /// headings map there to "rule_heading_{level}" instead of "rule_heading_default". The
        /// match rule is stored Base64-encoded, and an empty one as "".
        /// </summary>
        private static LayoutStyleRule NewDefaultRule(string type, string name, float fontSize, bool bold, string alignment, float firstLineIndent, string matchRule)
        {
            return new LayoutStyleRule
            {
                RuleId = "rule_" + type,
                Name = name,
                Type = type,
                StyleScope = "paragraph",
                OutlineLevel = new List<int> { -1 },
                MatchRule = LayoutStyleRule.EncodeMatchRule(matchRule),
                Prompt = "",
                Format = new LayoutFormatStyle
                {
                    Font = new LayoutFontStyle { FontFamilyCN = "宋体", FontFamilyEN = "Times New Roman", FontSize = fontSize, FontColor = "#000000", Bold = bold },
                    Paragraph = new LayoutParagraphSytle { ParagraphAlignment = alignment, FirstLineIndent = firstLineIndent, RowHeightType = EnumRowHeightType.Fixed, RowHeightValue = 28.95f }
                },
                Enabled = true,
                Binding = true,
                CanDelete = false
            };
        }

        /// <summary>
        /// Opens the template editor on the last used template (a new one from the default when
        /// there is none) and returns when it is closed.
        /// </summary>
        public void ShowLayoutTemplatesManagerDialog(string title, AppServiceProvider appService)
        {
            // The editor gets the last used id with the default id as fallback; ShowDialog blocks
            // until the window closes, and no result is read back.
            var editor = new LayoutTemplateEditor(_AppCtx, this, GetLastLayoutTemplateId(), DefaultTemplateId);
            var dlg = new CustomDialogWindow(editor, IntPtr.Zero)
            {
                Title = title,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                WindowStyle = WindowStyle.ToolWindow,
                Width = 900,
                Height = 600
            };
            dlg.ShowDialog();
        }

        /// <summary>
        /// The id of the template the user picks; empty when the dialog is closed without one.
        /// </summary>
        public string ShowSelectLayoutTemplatesDialog(string title, AppServiceProvider appService)
        {
            var selector = new SelectLayoutTemplate(_AppCtx, this, appService);
            var dlg = new CustomDialogWindow(selector, IntPtr.Zero)
            {
                Title = title,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                WindowStyle = WindowStyle.ToolWindow,
                Width = 420,
                Height = 480
            };
            dlg.ShowDialog();
            // A null selection becomes an empty string, so callers test for empty rather than
            // null.
            return selector.SelectedTemplateId ?? "";
        }

        /// <summary>
        /// Opens the template editor on the template the document was laid out with, beside the
        /// document; the caller lays the recognized rows out again when it closes after a change.
        /// </summary>
        public AdjustLayoutTemplateDialog ShowAdjustLayoutTemplateDialog(string title, LayoutTemplateDef template, Dictionary<int, DocumentLayoutDataInfo> layoutData)
        {
            var dlg = new AdjustLayoutTemplateDialog(new LayoutTemplateEditor(_AppCtx, this, template.Id, DefaultTemplateId), this, template)
            {
                Title = title,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                WindowStyle = WindowStyle.ToolWindow,
                Width = 900,
                Height = 600
            };
            // Show is modeless and returns at once; IsLayoutDataChanged and the caller's template
            // are only updated once Closed is raised.
            dlg.Show();
            return dlg;
        }
    }

    /// <summary>
    /// The template editor's window. When it closes after a save that changed the template, the
    /// saved template is copied into the caller's template object before Closed is raised.
    /// </summary>
    public class AdjustLayoutTemplateDialog : CustomDialogWindow
    {
        private readonly LayoutTemplateEditor _Editor;
        private readonly LayoutTemplates _LayoutTemplatesMgr;
        private readonly LayoutTemplateDef _Template;
        /// <summary>
        /// JSON of the caller's template at open time, the baseline for the change test.
        /// </summary>
        private readonly string _OpenedTemplateJson;
        private bool _Changed;

        public AdjustLayoutTemplateDialog(LayoutTemplateEditor editor, LayoutTemplates layoutTemplatesMgr, LayoutTemplateDef template)
            : base(editor, IntPtr.Zero)
        {
            _Editor = editor;
            _LayoutTemplatesMgr = layoutTemplatesMgr;
            _Template = template;
            _OpenedTemplateJson = JsonConvert.SerializeObject(template);
        }

        public bool IsSaved() => _Editor.IsSaved;

        public bool IsLayoutDataChanged() => _Changed;

        protected override void OnClosed(EventArgs e)
        {
            // Reread from disk by id so the comparison sees what the editor saved, not the
            // caller's in-memory object.
            string savedJson = JsonConvert.SerializeObject(_LayoutTemplatesMgr.GetLayoutTemplate(_Template.Id));
            // Both parts are needed: edits that were never saved are ignored, and saving an
            // unchanged template gives equal JSON and so no change.
            _Changed = IsSaved() && savedJson != _OpenedTemplateJson;
            if (_Changed)
            {
                // Replace makes Json.NET create new lists and sub-objects; reusing the existing
                // ones would add the saved rules onto the old StyleRules list.
                JsonConvert.PopulateObject(savedJson, _Template, new JsonSerializerSettings { ObjectCreationHandling = ObjectCreationHandling.Replace });
            }
            // Runs after the update, so Closed handlers already see the new template and the
            // result of IsLayoutDataChanged.
            base.OnClosed(e);
        }
    }
}
