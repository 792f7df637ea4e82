/*
 * Holds one style rule: the paragraph it targets (index and short text), a name, outline levels
 * and a prompt, plus the font, first-line indent, row height, bold, italic and alignment settings
 * to apply. Every public property wraps a private auto-property. Its setter calls
 * OnPropertyChanged with its own name only when the new value compares unequal with !=, so
 * assigning the current value again raises nothing. No setter touches another property, so
 * IsRowHeightValueEnabled does not follow RowHeightType, and CanDelete must be set by the caller.
 * Defaults differ by member: FontFamilyCN starts as a fixed font name, FontColor as Brushes.Black
 * and IsRowHeightValueEnabled as true, while the rest start at their type's default.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Windows.Media;

namespace CyroTra.DocLayouts
{
    public class AdjustTemplatedStyleRuleViewModel : MyNotifyPropertyChanged
    {
        private string? _RuleId { get; set; }
        public string? RuleId
        {
            get { return _RuleId; }
            set
            {
                // String != compares by value, so assigning an equal string from another source
                // raises no notification.
                if (_RuleId != value)
                {
                    _RuleId = value;
                    OnPropertyChanged(nameof(RuleId));
                }
            }
        }


        /// <summary>
        /// Starts at 0 because no initializer is given.
        /// </summary>
        private int _ParagraphIndex { get; set; }
        public int ParagraphIndex
        {
            get { return _ParagraphIndex; }
            set
            {
                if (_ParagraphIndex != value)
                {
                    _ParagraphIndex = value;
                    OnPropertyChanged(nameof(ParagraphIndex));
                }
            }
        }


        private string? _ParagraphShortText { get; set; }
        public string? ParagraphShortText
        {
            get { return _ParagraphShortText; }
            set
            {
                if (_ParagraphShortText != value)
                {
                    _ParagraphShortText = value;
                    OnPropertyChanged(nameof(ParagraphShortText));
                }
            }
        }


        private string? _Name { get; set; }
        public string? Name
        {
            get { return _Name; }
            set
            {
                if (_Name != value) 
                {
                    _Name = value;
                    OnPropertyChanged(nameof(Name));
                }    
            }
        }

        private List<int>? _OutlineLevel { get; set; }
        public List<int>? OutlineLevel
        {
            get { return _OutlineLevel; }
            set 
            {
                // List != compares references. Assigning a new list with the same items still
                // raises OutlineLevel. Calling Add or Remove on the current list raises nothing.
                if (_OutlineLevel != value) 
                {
                    _OutlineLevel = value;
                    OnPropertyChanged(nameof(OutlineLevel));    
                }
            }
        }

        private string? _Prompt { get; set; }
        public string? Prompt
        {
            get { return _Prompt; }
            set
            {
                if (_Prompt != value)
                {
                    _Prompt = value;
                    OnPropertyChanged(nameof(Prompt));
                }
            }
        }

        /// <summary>
        /// The backing property is declared non-nullable but the public setter takes string?, so a
        /// null assigned through FontFamilyCN is stored as is.
        /// </summary>
        private string _FontFamilyCN { get; set; } = "宋体";
        public string? FontFamilyCN
        {
            get { return _FontFamilyCN; }
            set 
            {
                if (_FontFamilyCN != value) 
                {
                    _FontFamilyCN = value;
                    OnPropertyChanged(nameof(FontFamilyCN));    
                }    
            }
        }

        private string? _FontFamilyEN { get; set; }
        public string? FontFamilyEN
        {
            get { return _FontFamilyEN; }
            set
            {
                if (_FontFamilyEN != value)
                {
                    _FontFamilyEN = value;
                    OnPropertyChanged(nameof(FontFamilyEN));
                }
            }
        }

        /// <summary>
        /// Starts as the shared Brushes.Black instance, so a new rule shows black text before any
        /// color is chosen.
        /// </summary>
        private Brush _FontColor { get; set; } = Brushes.Black;
        public Brush? FontColor
        {
            get { return _FontColor; }
            set
            {
                // Brush has no value equality here, so a new SolidColorBrush with the same color
                // as the current one still counts as a change and raises FontColor.
                if (_FontColor != value)
                {
                    _FontColor = value;
                    OnPropertyChanged(nameof(FontColor));
                }
            }
        }

        private float _FontSize { get; set; }
        public float FontSize
        {
            get { return _FontSize; }
            set
            {
                // Floats are compared exactly. Setting 12f twice raises once. Setting float.NaN
                // raises on every assignment, because NaN != NaN is always true.
                if (_FontSize != value) 
                {
                    _FontSize = value;
                    OnPropertyChanged(nameof(FontSize));    
                }
            }
        }


        private float _FirstLineIndent { get; set; }
        public float FirstLineIndent
        {
            get { return _FirstLineIndent; }
            set 
            {
                if (_FirstLineIndent != value) 
                {
                    _FirstLineIndent = value;
                    OnPropertyChanged(nameof(FirstLineIndent)); 
                }
            }
        }

        /// <summary>
        /// Starts at the enum member whose value is 0.
        /// </summary>
        private EnumRowHeightType _RowHeightType { get; set; }
        public EnumRowHeightType RowHeightType
        {
            get { return _RowHeightType; }
            set 
            {
                if (_RowHeightType != value) 
                {
                    _RowHeightType = value;
                    OnPropertyChanged(nameof(RowHeightType));   
                }
            }
        }

        /// <summary>
        /// Starts true, so the row height value is editable for a new rule until something clears
        /// this flag.
        /// </summary>
        private bool _IsRowHeightValueEnabled { get; set; } = true;
        public bool IsRowHeightValueEnabled
        {
            get { return _IsRowHeightValueEnabled; }
            set
            {
                if (_IsRowHeightValueEnabled != value)
                {
                    _IsRowHeightValueEnabled = value;
                    OnPropertyChanged(nameof(IsRowHeightValueEnabled));
                }
            }
        }

        /// <summary>
        /// The setter does not check IsRowHeightValueEnabled, so a value can be stored while the
        /// flag is false.
        /// </summary>
        private float _RowHeightValue { get; set; }
        public float RowHeightValue
        {
            get { return _RowHeightValue; }
            set 
            {
                if (_RowHeightValue != value) 
                {
                    _RowHeightValue = value;
                    OnPropertyChanged(nameof(RowHeightValue));  
                }
            }
        }

        private bool _Bold {  get; set; }
        public bool Bold
        {
            get { return _Bold; }
            set 
            {
                if (_Bold != value)
                {
                    _Bold = value;
                    OnPropertyChanged(nameof(Bold));
                }
            }
        }

        private bool _Italic { get; set; }
        public bool Italic
        {
            get { return _Italic; }
            set 
            {
                if (_Italic != value) 
                {
                    _Italic = value;
                    OnPropertyChanged(nameof(Italic));  
                }
            }
        }

        /// <summary>
        /// Has no initializer, so it reads null until first set, even though the type is
        /// non-nullable.
        /// </summary>
        private string _ParagraphAlignment { get; set; }
        public string ParagraphAlignment
        {
            get { return _ParagraphAlignment; }
            set 
            {
                // The first assignment of any non-null string differs from the initial null, so it
                // always raises ParagraphAlignment.
                if (_ParagraphAlignment != value) 
                {
                    _ParagraphAlignment = value;
                    OnPropertyChanged(nameof(ParagraphAlignment));  
                }
            }
        }

        /// <summary>
        /// Starts false, so a rule cannot be deleted unless the code that builds it sets this flag.
        /// </summary>
        private bool _CanDelete { get; set; } = false;
        public bool CanDelete
        {
            get { return _CanDelete; }
            set
            {
                if (_CanDelete != value)
                {
                    _CanDelete = value;
                    OnPropertyChanged(nameof(CanDelete));
                }
            }
        }
    }
}
