/*
 * Holds the editable state of a layout template for LayoutTemplateEditor: its id, name and
 * description, one sub-model each for margins, page numbers, the 22x28 grid and the signature, and
 * the list of style rules. Scalar values go through SetField with their backing field, while the
 * lookup maps and section models are plain auto-properties.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace CyroTra.DocLayouts
{
    /// <summary>
    /// LayoutTemplateEditor's DataContext: the template's base info, its sections and rules, and the
    /// lookup maps the editor's combo boxes bind to (set once, before binding).
    /// </summary>
    public class LayoutTemplateEditorViewModel : MyNotifyPropertyChanged
    {
        /// <summary>
        /// Display lookups for the combo boxes; RowHeightTypes is keyed by the enum itself, so a
        /// selected entry yields an EnumRowHeightType value without parsing.
        /// </summary>
        public Dictionary<string, string> Postions { get; set; }
        public Dictionary<string, string> FontFamilies { get; set; }
        public Dictionary<string, float> FontSizesMap { get; set; }
        public Dictionary<EnumRowHeightType, string> RowHeightTypes { get; set; }
        public Dictionary<string, string> AlignmentOptions { get; set; }

        public TemplatedPageMarginViewModel Margin { get; set; }
        public TemplatedPageNumberViewModel PageNumber { get; set; }
        public PageRowCol2228LimitViewModel PageRowCol2228Limit { get; set; }
        public SignatureInfoViewModel Signature { get; set; }
        /// <summary>
        /// ObservableCollection reports rule additions and removals to bound lists; swapping the
        /// whole collection goes through a plain setter instead.
        /// </summary>
        public ObservableCollection<TemplatedStyleRuleViewModel> StyleRules { get; set; }

        /// <summary>
        /// Each scalar property hands its backing field by ref to SetField, the pattern every model
        /// in this file follows.
        /// </summary>
        private string _Id;
        public string Id { get => _Id; set => SetField(ref _Id, value); }
        private string _Name;
        public string Name { get => _Name; set => SetField(ref _Name, value); }
        private string _Description;
        public string Description { get => _Description; set => SetField(ref _Description, value); }
    }

    /// <summary>
    /// Page margins in millimetres.
    /// </summary>
    public class TemplatedPageMarginViewModel : MyNotifyPropertyChanged
    {
        /// <summary>
        /// AllowConfig and Enabled recur in the margin, grid and signature models; the default
        /// template built in LayoutTemplates sets AllowConfig on each of its page sections.
        /// </summary>
        private bool _AllowConfig;
        public bool AllowConfig { get => _AllowConfig; set => SetField(ref _AllowConfig, value); }
        private bool _Enabled;
        public bool Enabled { get => _Enabled; set => SetField(ref _Enabled, value); }
        /// <summary>
        /// The default template gives 31.8 for left and right and 25.4 for top and bottom.
        /// </summary>
        private float _Left;
        public float Left { get => _Left; set => SetField(ref _Left, value); }
        private float _Top;
        public float Top { get => _Top; set => SetField(ref _Top, value); }
        private float _Right;
        public float Right { get => _Right; set => SetField(ref _Right, value); }
        private float _Bottom;
        public float Bottom { get => _Bottom; set => SetField(ref _Bottom, value); }
    }

    /// <summary>
    /// The 22 lines x 28 characters page grid switch.
    /// </summary>
    public class PageRowCol2228LimitViewModel : MyNotifyPropertyChanged
    {
        /// <summary>
        /// Only the two switches; the grid has no sizes to edit here.
        /// </summary>
        private bool _AllowConfig;
        public bool AllowConfig { get => _AllowConfig; set => SetField(ref _AllowConfig, value); }
        private bool _Enabled;
        public bool Enabled { get => _Enabled; set => SetField(ref _Enabled, value); }
    }

    /// <summary>
    /// Signature image settings.
    /// </summary>
    public class SignatureInfoViewModel : MyNotifyPropertyChanged
    {
        private bool _AllowConfig;
        public bool AllowConfig { get => _AllowConfig; set => SetField(ref _AllowConfig, value); }
        private bool _Enabled;
        public bool Enabled { get => _Enabled; set => SetField(ref _Enabled, value); }
        private string _ImagePath;
        public string ImagePath { get => _ImagePath; set => SetField(ref _ImagePath, value); }
        private float _Width;
        public float Width { get => _Width; set => SetField(ref _Width, value); }
        private float _Height;
        public float Height { get => _Height; set => SetField(ref _Height, value); }
    }
}
