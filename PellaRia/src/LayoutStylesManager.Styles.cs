using System.Collections.Generic;
using System.Linq;
using CyroTra;
using CyroTra.DocLayouts;
using Microsoft.Office.Interop.Word;

namespace PellaRia
{
    /// <summary>
    /// The layout rules' Word styles: each rule has one style per document (named by
    /// GetStyleNameAndType, with the character suffix when used as a character style), created
    /// from the rule's format when the document lacks it.
    /// </summary>
    internal partial class LayoutStylesManager
    {
        public LayoutStylesManager(AppBaseCtx appCtx)
        {
            _AppCtx = appCtx;
            _IniOp = appCtx.IniOp;
            _AppLogger = appCtx.AppLogger;
            _thisWordApp = Globals.ThisAddIn.Application;
        }

        private string GetStyleName(LayoutStyleRule rule, WdStyleType wdType)
        {
            string styleName = GetStyleNameAndType(rule).Item1;
            if (wdType == WdStyleType.wdStyleTypeCharacter && !styleName.EndsWith(StyleNameSuffix))
            {
                styleName += StyleNameSuffix;
            }
            return styleName;
        }

        /// <summary>
        /// The document's style for the rule under the given type, or null when it has none.
        /// </summary>
        public Style GetDocumentStyle(Document doc, LayoutStyleRule rule, WdStyleType wdType)
        {
            string styleName = GetStyleName(rule, wdType);
            return doc.Styles.Cast<Style>().FirstOrDefault(s => s.NameLocal == styleName);
        }

        /// <summary>
        /// The document's style for the rule, written from the rule's format; added to the
        /// document when missing. Kept per document in _LayoutStyles.
        /// </summary>
        public Style GetTemplateStyle(Document doc, LayoutStyleRule rule, WdStyleType wdType = WdStyleType.wdStyleTypeParagraph)
        {
            string styleName = GetStyleName(rule, wdType);
            if (!_LayoutStyles.TryGetValue(doc, out Dictionary<string, Style> styles))
            {
                styles = new Dictionary<string, Style>();
                _LayoutStyles[doc] = styles;
            }
            if (!styles.TryGetValue(styleName, out Style style) || !doc.Styles.Cast<Style>().Contains(style))
            {
                style = GetDocumentStyle(doc, rule, wdType) ?? doc.Styles.Add(styleName, wdType);
                styles[styleName] = style;
            }
            RefreshDocumentStyle(style, rule);
            return style;
        }
    }
}
