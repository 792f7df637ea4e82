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
        public Dictionary<string, string> Postions { get; set; }
        public Dictionary<string, string> FontFamilies { get; set; }
        public Dictionary<string, float> FontSizesMap { get; set; }
        public Dictionary<EnumRowHeightType, string> RowHeightTypes { get; set; }
        public Dictionary<string, string> AlignmentOptions { get; set; }

        public TemplatedPageMarginViewModel Margin { get; set; }
        public TemplatedPageNumberViewModel PageNumber { get; set; }
        public PageRowCol2228LimitViewModel PageRowCol2228Limit { get; set; }
        public SignatureInfoViewModel Signature { get; set; }
        public ObservableCollection<TemplatedStyleRuleViewModel> StyleRules { get; set; }

        private string _Id { get; set; }
        public string Id
        {
            get
            {
                return this._Id;
            }
            set
            {
                if (this._Id != value)
                {
                    this._Id = value;
                    this.OnPropertyChanged("Id");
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
        private string _Description { get; set; }
        public string Description
        {
            get
            {
                return this._Description;
            }
            set
            {
                if (this._Description != value)
                {
                    this._Description = value;
                    this.OnPropertyChanged("Description");
                }
            }
        }
    }

    /// <summary>
    /// Page margins in millimetres.
    /// </summary>
    public class TemplatedPageMarginViewModel : MyNotifyPropertyChanged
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
        private bool _Enabled { get; set; }
        public bool Enabled
        {
            get
            {
                return this._Enabled;
            }
            set
            {
                if (this._Enabled != value)
                {
                    this._Enabled = value;
                    this.OnPropertyChanged("Enabled");
                }
            }
        }
        private float _Left { get; set; }
        public float Left
        {
            get
            {
                return this._Left;
            }
            set
            {
                if (this._Left != value)
                {
                    this._Left = value;
                    this.OnPropertyChanged("Left");
                }
            }
        }
        private float _Top { get; set; }
        public float Top
        {
            get
            {
                return this._Top;
            }
            set
            {
                if (this._Top != value)
                {
                    this._Top = value;
                    this.OnPropertyChanged("Top");
                }
            }
        }
        private float _Right { get; set; }
        public float Right
        {
            get
            {
                return this._Right;
            }
            set
            {
                if (this._Right != value)
                {
                    this._Right = value;
                    this.OnPropertyChanged("Right");
                }
            }
        }
        private float _Bottom { get; set; }
        public float Bottom
        {
            get
            {
                return this._Bottom;
            }
            set
            {
                if (this._Bottom != value)
                {
                    this._Bottom = value;
                    this.OnPropertyChanged("Bottom");
                }
            }
        }
    }

    /// <summary>
    /// The 22 lines x 28 characters page grid switch.
    /// </summary>
    public class PageRowCol2228LimitViewModel : MyNotifyPropertyChanged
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
        private bool _Enabled { get; set; }
        public bool Enabled
        {
            get
            {
                return this._Enabled;
            }
            set
            {
                if (this._Enabled != value)
                {
                    this._Enabled = value;
                    this.OnPropertyChanged("Enabled");
                }
            }
        }
    }

    /// <summary>
    /// Signature image settings.
    /// </summary>
    public class SignatureInfoViewModel : MyNotifyPropertyChanged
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
        private bool _Enabled { get; set; }
        public bool Enabled
        {
            get
            {
                return this._Enabled;
            }
            set
            {
                if (this._Enabled != value)
                {
                    this._Enabled = value;
                    this.OnPropertyChanged("Enabled");
                }
            }
        }
        private string _ImagePath { get; set; }
        public string ImagePath
        {
            get
            {
                return this._ImagePath;
            }
            set
            {
                if (this._ImagePath != value)
                {
                    this._ImagePath = value;
                    this.OnPropertyChanged("ImagePath");
                }
            }
        }
        private float _Width { get; set; }
        public float Width
        {
            get
            {
                return this._Width;
            }
            set
            {
                if (this._Width != value)
                {
                    this._Width = value;
                    this.OnPropertyChanged("Width");
                }
            }
        }
        private float _Height { get; set; }
        public float Height
        {
            get
            {
                return this._Height;
            }
            set
            {
                if (this._Height != value)
                {
                    this._Height = value;
                    this.OnPropertyChanged("Height");
                }
            }
        }
    }
}
