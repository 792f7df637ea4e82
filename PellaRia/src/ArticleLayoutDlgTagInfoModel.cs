/*
 * Holds a layout dialog's tag data: template id, template type, and layout data keyed by integer.
 */
using CyroTra.DocLayouts;

using System.Collections.Generic;

namespace PellaRia
{
    internal class ArticleLayoutDlgTagInfoModel
    {
        public string TemplateId { get; set; }
        public string TemplateType { get; set; }
        public Dictionary<int, DocumentLayoutDataInfo> LayoutData { get; set; }

    }
}
