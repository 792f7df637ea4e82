/*
 * Holds bindable view-model state for document layout settings: line styles, a redline header and
 * footer, templated style rules, and page numbering. Every class derives from
 * MyNotifyPropertyChanged. Nearly every public property wraps a private auto-property and calls
 * OnPropertyChanged with its own name only when the assigned value differs from the stored one.
 * RedlineViewModel composes two LineStyleViewModel instances. Instances share no state, and
 * callers can set properties in any order.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;

namespace CyroTra.DocLayouts
{
    /// <summary>
    /// Style for a single line: whether it is drawn, a dash-style name, a brush and a thickness.
    /// Until set, Enabled is false, Color is null and Thickness is 0.
    /// </summary>
    public class LineStyleViewModel : MyNotifyPropertyChanged
    {
        /// <summary>
        /// The backing store is a private auto-property, not a field, and the public property is
        /// its only writer, so the change check and the notification always run together.
        /// </summary>
        private bool _Enabled { get; set; }
        public bool Enabled
        {
            get
            {
                return this._Enabled;
            }
            set
            {
                // Because of this guard, assigning the value already held raises no
                // PropertyChanged, so a two-way binding that writes back what it just read does
                // not trigger another notification.
                if (this._Enabled != value)
                {
                    this._Enabled = value;
                    this.OnPropertyChanged("Enabled");
                }
            }
        }

        /// <summary>
        /// Defaults to "solid". The check below compares strings by value, so assigning another
        /// string instance with the same text raises nothing.
        /// </summary>
        private string _LineStyle { get; set; } = "solid";
        public string LineStyle
        {
            get
            {
                return this._LineStyle;
            }
            set
            {
                if (this._LineStyle != value)
                {
                    this._LineStyle = value;
                    this.OnPropertyChanged("LineStyle");
                }
            }
        }
        /// <summary>
        /// Starts null. Brush does not overload !=, so the check below compares references.
        /// </summary>
        private Brush _Color { get; set; }
        public Brush Color
        {
            get
            {
                return this._Color;
            }
            set
            {
                // A new brush with the same colour counts as a change and raises the event.
                // Changing a property inside the current brush raises nothing here.
                if (this._Color != value)
                {
                    this._Color = value;
                    this.OnPropertyChanged("Color");
                }
            }
        }
        /// <summary>
        /// Starts at 0. The float comparison is exact, so 1.0f followed by 1.0000001f raises a
        /// second notification.
        /// </summary>
        private float _Thickness { get; set; }
        public float Thickness
        {
            get
            {
                return this._Thickness;
            }
            set
            {
                if (this._Thickness != value)
                {
                    this._Thickness = value;
                    this.OnPropertyChanged("Thickness");
                }
            }
        }
    }
    /// <summary>
    /// Redline settings: an AllowConfig flag plus independent header and footer line styles.
    /// </summary>
    public class RedlineViewModel : MyNotifyPropertyChanged
    {
        private bool _AllowConfig { get; set; }
        public bool AllowConfig
        {
            get
            {
                return this._AllowConfig;
            }
            set
            {
                if (this._AllowConfig != value)
                {
                    this._AllowConfig = value;
                    this.OnPropertyChanged("AllowConfig");
                }
            }
        }

        /// <summary>
        /// Header and Footer are plain auto-properties with no change notification, so a binding
        /// path through Header is not told when the instance is replaced. Changes inside an
        /// instance are reported by that instance. Each RedlineViewModel creates its own two
        /// instances, so header and footer share nothing unless one is assigned to both.
        /// </summary>
        public LineStyleViewModel Header { get; set; } = new LineStyleViewModel();
        public LineStyleViewModel Footer { get; set; } = new LineStyleViewModel();
    }
    /// <summary>
    /// One style rule: identity, rule type, the outline levels it covers, match text, prompt text,
    /// Chinese and English fonts, colour and size, paragraph spacing and indent, row height,
    /// emphasis flags, alignment, and whether it may be deleted.
    /// </summary>
    public class TemplatedStyleRuleViewModel : MyNotifyPropertyChanged
    {
        /// <summary>
        /// RuleId and Name start null and are compared by string value, so re-assigning equal text
        /// raises nothing.
        /// </summary>
        private string _RuleId { get; set; }
        public string RuleId
        {
            get
            {
                return this._RuleId;
            }
            set
            {
                if (this._RuleId != value)
                {
                    this._RuleId = value;
                    this.OnPropertyChanged("RuleId");
                }
            }
        }
        private string _Name { get; set; }
        public string Name
        {
            get
            {
                return this._Name;
            }
            set
            {
                if (this._Name != value)
                {
                    this._Name = value;
                    this.OnPropertyChanged("Name");
                }
            }
        }
        /// <summary>
        /// Type defaults to "built_in". Any string is accepted.
        /// </summary>
        private string _Type { get; set; } = "built_in";
        public string Type
        {
            get
            {
                return this._Type;
            }
            set
            {
                if (this._Type != value)
                {
                    this._Type = value;
                    this.OnPropertyChanged("Type");
                }
            }
        }
        /// <summary>
        /// OutlineLevel starts null and is compared by reference. Calling Add or Remove on the
        /// current list raises nothing, so a change is only reported when a different list object
        /// is assigned. For example, replacing a list holding 1 and 2 with a new list holding 1 and
        /// 2 still raises OutlineLevel.
        /// </summary>
        private List<int> _OutlineLevel { get; set; }
        public List<int> OutlineLevel
        {
            get
            {
                return this._OutlineLevel;
            }
            set
            {
                if (this._OutlineLevel != value)
                {
                    this._OutlineLevel = value;
                    this.OnPropertyChanged("OutlineLevel");
                }
            }
        }
        /// <summary>
        /// MatchRule and PromptPlaceholder start as an empty string, while Prompt, RuleId, Name and
        /// FontFamilyEN start null. Readers of these strings must handle both.
        /// </summary>
        private string _MatchRule { get; set; } = "";
        public string MatchRule
        {
            get
            {
                return this._MatchRule;
            }
            set
            {
                if (this._MatchRule != value)
                {
                    this._MatchRule = value;
                    this.OnPropertyChanged("MatchRule");
                }
            }
        }

        private string _Prompt { get; set; }
        public string Prompt
        {
            get
            {
                return this._Prompt;
            }
            set
            {
                if (this._Prompt != value)
                {
                    this._Prompt = value;
                    this.OnPropertyChanged("Prompt");
                }
            }
        }

        private string _PromptPlaceholder { get; set; } = "";
        public string PromptPlaceholder
        {
            get
            {
                return this._PromptPlaceholder;
            }
            set
            {
                if (this._PromptPlaceholder != value)
                {
                    this._PromptPlaceholder = value;
                    this.OnPropertyChanged("PromptPlaceholder");
                }
            }
        }
        /// <summary>
        /// The Chinese font family defaults to the name 宋体. FontFamilyEN below has no default and
        /// starts null.
        /// </summary>
        private string _FontFamilyCN { get; set; } = "宋体";
        public string FontFamilyCN
        {
            get
            {
                return this._FontFamilyCN;
            }
            set
            {
                if (this._FontFamilyCN != value)
                {
                    this._FontFamilyCN = value;
                    this.OnPropertyChanged("FontFamilyCN");
                }
            }
        }
        private string _FontFamilyEN { get; set; }
        public string FontFamilyEN
        {
            get
            {
                return this._FontFamilyEN;
            }
            set
            {
                if (this._FontFamilyEN != value)
                {
                    this._FontFamilyEN = value;
                    this.OnPropertyChanged("FontFamilyEN");
                }
            }
        }
        /// <summary>
        /// Defaults to Brushes.Black, a frozen shared brush, so it cannot be modified in place. The
        /// comparison is by reference, like the other brushes here.
        /// </summary>
        private Brush _FontColor { get; set; } = Brushes.Black;
        public Brush FontColor
        {
            get
            {
                return this._FontColor;
            }
            set
            {
                if (this._FontColor != value)
                {
                    this._FontColor = value;
                    this.OnPropertyChanged("FontColor");
                }
            }
        }
        /// <summary>
        /// FontSize starts at 0 and is not range-checked. Zero or negative sizes are stored and
        /// reported like any other value.
        /// </summary>
        private float _FontSize { get; set; }
        public float FontSize
        {
            get
            {
                return this._FontSize;
            }
            set
            {
                if (this._FontSize != value)
                {
                    this._FontSize = value;
                    this.OnPropertyChanged("FontSize");
                }
            }
        }
        /// <summary>
        /// FirstLineIndent starts at 0. Its unit is not fixed here; whatever code applies the rule
        /// decides how to interpret it.
        /// </summary>
        private float _FirstLineIndent { get; set; }
        public float FirstLineIndent
        {
            get
            {
                return this._FirstLineIndent;
            }
            set
            {
                if (this._FirstLineIndent != value)
                {
                    this._FirstLineIndent = value;
                    this.OnPropertyChanged("FirstLineIndent");
                }
            }
        }
        /// <summary>
        /// RowHeightType starts at the enum's zero value.
        /// </summary>
        private EnumRowHeightType _RowHeightType { get; set; }
        public EnumRowHeightType RowHeightType
        {
            get
            {
                return this._RowHeightType;
            }
            set
            {
                if (this._RowHeightType != value)
                {
                    this._RowHeightType = value;
                    this.OnPropertyChanged("RowHeightType");
                }
            }
        }

        /// <summary>
        /// IsRowHeightValueEnabled starts true. Nothing in this class links it to RowHeightType:
        /// setting either one leaves the other, and its notification, untouched.
        /// </summary>
        private bool _IsRowHeightValueEnabled { get; set; } = true;
        public bool IsRowHeightValueEnabled
        {
            get
            {
                return this._IsRowHeightValueEnabled;
            }
            set
            {
                if (this._IsRowHeightValueEnabled != value)
                {
                    this._IsRowHeightValueEnabled = value;
                    this.OnPropertyChanged("IsRowHeightValueEnabled");
                }
            }
        }
        /// <summary>
        /// RowHeightValue starts at 0 and is stored even when IsRowHeightValueEnabled is false.
        /// </summary>
        private float _RowHeightValue { get; set; }
        public float RowHeightValue
        {
            get
            {
                return this._RowHeightValue;
            }
            set
            {
                if (this._RowHeightValue != value)
                {
                    this._RowHeightValue = value;
                    this.OnPropertyChanged("RowHeightValue");
                }
            }
        }
        /// <summary>
        /// ParagraphSpaceBefore and ParagraphSpaceAfter start at 0, with exact float comparison,
        /// and accept any value.
        /// </summary>
        private float _ParagraphSpaceBefore { get; set; }
        public float ParagraphSpaceBefore
        {
            get
            {
                return this._ParagraphSpaceBefore;
            }
            set
            {
                if (this._ParagraphSpaceBefore != value)
                {
                    this._ParagraphSpaceBefore = value;
                    this.OnPropertyChanged("ParagraphSpaceBefore");
                }
            }
        }
        private float _ParagraphSpaceAfter { get; set; }
        public float ParagraphSpaceAfter
        {
            get
            {
                return this._ParagraphSpaceAfter;
            }
            set
            {
                if (this._ParagraphSpaceAfter != value)
                {
                    this._ParagraphSpaceAfter = value;
                    this.OnPropertyChanged("ParagraphSpaceAfter");
                }
            }
        }
        /// <summary>
        /// Bold, Italic and Underline start false. Each one notifies independently, so setting all
        /// three raises three separate events.
        /// </summary>
        private bool _Bold { get; set; }
        public bool Bold
        {
            get
            {
                return this._Bold;
            }
            set
            {
                if (this._Bold != value)
                {
                    this._Bold = value;
                    this.OnPropertyChanged("Bold");
                }
            }
        }
        private bool _Italic { get; set; }
        public bool Italic
        {
            get
            {
                return this._Italic;
            }
            set
            {
                if (this._Italic != value)
                {
                    this._Italic = value;
                    this.OnPropertyChanged("Italic");
                }
            }
        }
        private bool _Underline { get; set; }
        public bool Underline
        {
            get
            {
                return this._Underline;
            }
            set
            {
                if (this._Underline != value)
                {
                    this._Underline = value;
                    this.OnPropertyChanged("Underline");
                }
            }
        }
        /// <summary>
        /// ParagraphAlignment is a free-form string that starts null. No set of values is enforced
        /// here.
        /// </summary>
        private string _ParagraphAlignment { get; set; }
        public string ParagraphAlignment
        {
            get
            {
                return this._ParagraphAlignment;
            }
            set
            {
                if (this._ParagraphAlignment != value)
                {
                    this._ParagraphAlignment = value;
                    this.OnPropertyChanged("ParagraphAlignment");
                }
            }
        }
        /// <summary>
        /// CanDelete starts false, so a newly constructed rule reports that it cannot be deleted
        /// until this is set true.
        /// </summary>
        private bool _CanDelete { get; set; }
        public bool CanDelete
        {
            get
            {
                return this._CanDelete;
            }
            set
            {
                if (this._CanDelete != value)
                {
                    this._CanDelete = value;
                    this.OnPropertyChanged("CanDelete");
                }
            }
        }
    }
    /// <summary>
    /// Page-number settings: a config flag, visibility, an odd/even flag, a position string and a
    /// font size. They start as false, false, false, null and 0.
    /// </summary>
    public class TemplatedPageNumberViewModel : MyNotifyPropertyChanged
    {
        private bool _AllowConfig { get; set; }
        public bool AllowConfig
        {
            get
            {
                return this._AllowConfig;
            }
            set
            {
                if (this._AllowConfig != value)
                {
                    this._AllowConfig = value;
                    this.OnPropertyChanged("AllowConfig");
                }
            }
        }
        private bool _Show { get; set; }
        public bool Show
        {
            get
            {
                return this._Show;
            }
            set
            {
                if (this._Show != value)
                {
                    this._Show = value;
                    this.OnPropertyChanged("Show");
                }
            }
        }
        /// <summary>
        /// OddEven is a single bool. This class gives the two states no further meaning.
        /// </summary>
        private bool _OddEven { get; set; }
        public bool OddEven
        {
            get
            {
                return this._OddEven;
            }
            set
            {
                if (this._OddEven != value)
                {
                    this._OddEven = value;
                    this.OnPropertyChanged("OddEven");
                }
            }
        }
        /// <summary>
        /// Position is a free-form string that starts null and is compared by value.
        /// </summary>
        private string _Position { get; set; }
        public string Position
        {
            get
            {
                return this._Position;
            }
            set
            {
                if (this._Position != value)
                {
                    this._Position = value;
                    this.OnPropertyChanged("Position");
                }
            }
        }
        /// <summary>
        /// This FontSize belongs to the page-number settings only and is independent of
        /// TemplatedStyleRuleViewModel.FontSize. It starts at 0.
        /// </summary>
        private float _FontSize { get; set; }
        public float FontSize
        {
            get
            {
                return this._FontSize;
            }
            set
            {
                if (this._FontSize != value)
                {
                    this._FontSize = value;
                    this.OnPropertyChanged("FontSize");
                }
            }
        }
    }
}
