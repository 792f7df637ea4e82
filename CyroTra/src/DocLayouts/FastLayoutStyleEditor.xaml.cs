/*
 * Edits one layout style rule in a dialog window. The constructor stores the rule and the list of
 * rule names. InitializeControls then fills the name, scope, description and formatting toolbars
 * from the rule, and LoadPreviewParagraphTextStyle renders the current document selection in the
 * PreviewPara paragraph with that format. While the user works, toolbar handlers change only the
 * preview, through ApplySelectionProperty, ApplyParagraphProperty and the Modify helpers. Apply
 * calls ApplyStyleRuleBaseInfo and then ApplyPreviewParagraphTextStyle to read the controls back
 * into _LayoutStyleRule, publishes it through LayoutResultValue and DialogResultValue, and closes
 * the window. Font sizes travel as named sizes from _FontSizesMap or as numeric strings, and line
 * spacing travels as a combo index cast to and from EnumRowHeightType.
 */
using HandyControl.Controls;
using CyroTra.ChatUI;
using Serilog;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Drawing.Text;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Xaml;
using MessageBox = System.Windows.MessageBox;
using HorizontalAlignment = System.Windows.HorizontalAlignment;
using TextBox = System.Windows.Controls.TextBox;
using Color = System.Windows.Media.Color;
using Brushes = System.Windows.Media.Brushes;
using Brush = System.Windows.Media.Brush;
using Application = System.Windows.Application;
using CyroTra.Properties;
using Button = System.Windows.Controls.Button;

namespace CyroTra.DocLayouts
{
    /// <summary>
    /// FastLayoutStyleEditor.xaml 的交互逻辑
    /// </summary>
    public partial class FastLayoutStyleEditor : System.Windows.Window
    {
        /// <summary>
        /// All services come from the provider passed to the constructor; _AppCtx supplies the
        /// logger that the catch blocks below write to.
        /// </summary>
        private readonly ChatServiceProvider _ChatProvider;
        private readonly AppBaseCtx _AppCtx;
        private readonly ILogger _AppLogger;
        private readonly IniOperations _IniOp;
        private readonly UserManager _UserMgr;
        private readonly ExtendManager _ExtMgr;
        /// <summary>
        /// Text shown in the preview; it is replaced from the document selection each time
        /// LoadPreviewParagraphTextStyle runs.
        /// </summary>
        private string _PreviewText = "test";
        /// <summary>
        /// The rule being edited. ApplyStyleRuleBaseInfo and ApplyPreviewParagraphTextStyle write
        /// into it, and ButtonApplySelected_Click passes it by ref so the word service can fill it
        /// from the current selection.
        /// </summary>
        private LayoutStyleRule _LayoutStyleRule;
        /// <summary>
        /// Names offered as check items in the character-scope combo; when the rule's
        /// CharacterScopes is empty, every one of them starts checked.
        /// </summary>
        private List<String> _LayoutStyleRuleNames;
        /// <summary>
        /// Installed font families sorted by name; LoadSystemFonts rebuilds it each time the
        /// toolbar is loaded.
        /// </summary>
        private List<System.Drawing.FontFamily> _FontList;
        /// <summary>
        /// Number of description rows in textBoxContainer. It starts at 2, and
        /// AddStyleDescription_Click raises it to at most 5, using it as the next row index and the
        /// next label number.
        /// </summary>
        private int _StyleRulTextBoxCount = 2;
        private List<string> _SkipChars = new List<string>() { "\r", "\n", "\t", "/", " " };
        /// <summary>
        /// Named font sizes mapped to point values, e.g. "小四" to 12 and "五号" to 10.5. GetFontSize
        /// and FontSize_Changed look a combo item up here first and parse it as a number only when
        /// it is not a key, and LoadRuleStyleToolBarTray selects the name when a rule's size
        /// matches one of these values.
        /// </summary>
        private Dictionary<string, float> _FontSizesMap = new Dictionary<string, float> { { "初号", 42 }, { "小初", 36 }, { "一号", 26 }, { "小一", 24 }, { "二号", 22 }, { "小二", 18 }, { "三号", 16 }, { "小三", 15 }, { "四号", 14 }, { "小四", 12 }, { "五号", 10.5f }, { "小五", 9 }, { "六号", 7.5f }, { "小六", 6.5f }, { "七号", 5.5f }, { "八号", 5 } };

        
        /// <summary>
        /// Win32 check that a handle still names an existing window; it runs before the handle is
        /// made this window's owner.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern bool IsWindow(IntPtr hWnd);

        /// <summary>
        /// The services and the rule are stored first because InitializeControls reads
        /// _LayoutStyleRule, _LayoutStyleRuleNames and _AppCtx as soon as InitializeComponent has
        /// created the named controls.
        /// </summary>
        public FastLayoutStyleEditor(ChatServiceProvider chatProvider, LayoutStyleRule layoutStyleRule, List<String> layoutStyleRuleNames)
        {
            this._ChatProvider = chatProvider;
            this._AppCtx = chatProvider.AppServicePv.AppCtx;
            this._AppLogger = _AppCtx.AppLogger;
            this._IniOp = _AppCtx.IniOp;
            this._UserMgr = chatProvider.AppServicePv.UserManager;
            this._ExtMgr = chatProvider.AppServicePv.ExtendManager;


            this._LayoutStyleRule = layoutStyleRule;
            this._LayoutStyleRuleNames = layoutStyleRuleNames;

            InitializeComponent();
            InitializeControls();

            // When the provider carries a native parent handle that still exists,
            // WindowInteropHelper makes it the owner of this WPF window. A zero or stale handle
            // leaves the window unowned, and an exception here is only written to the console.
            IntPtr parent = chatProvider.ParentHWnd;
            if (parent != IntPtr.Zero)
            {
                try
                {
                    if (IsWindow(parent))
                    {
                        WindowInteropHelper ownHelper = new WindowInteropHelper(this);
                        ownHelper.Owner = parent;
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
            }
        }

        /// <summary>
        /// In this code it is set only by a successful Apply, to true; the caller reads it after
        /// the window closes. It stays null after Cancel, after closing the window directly, or
        /// when applying fails.
        /// </summary>
        public object DialogResultValue { get; set; }
        /// <summary>
        /// Holds _LayoutStyleRule after a successful Apply, set together with DialogResultValue =
        /// true.
        /// </summary>
        public object LayoutResultValue { get; set; }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            if (DialogResultValue == null)
            {
                DialogResultValue = null;
            }
        }

        /// <summary>
        /// Returns the native handle of the window that GetWindow reports for this element, or
        /// IntPtr.Zero when there is none. WindowInteropHelper.Handle is also zero while that
        /// window has not yet been created.
        /// </summary>
        private IntPtr GetParentWindowHandle()
        {
            System.Windows.Window parentWindow = System.Windows.Window.GetWindow(this);
            if (parentWindow != null)
            {
                WindowInteropHelper helper = new WindowInteropHelper(parentWindow);
                return helper.Handle;
            }
            return IntPtr.Zero;
        }


        /// <summary>
        /// 初始化本 StylEditor 的各控件内容
        /// </summary>
        private void InitializeControls()
        {
            // All steps share one try, so an exception stops the remaining steps and is only
            // logged; the window still opens with whatever had been filled in.
            try
            {
                LayoutFontStyle font = _LayoutStyleRule.Format.Font;
                LayoutParagraphSytle para = _LayoutStyleRule.Format.Paragraph;

                // init name
                this.styleName.Text = _LayoutStyleRule.Name;

                // init bind type
                if (_LayoutStyleRule.Binding)
                {
                    // A bound rule keeps its name: the name box is disabled and greyed.
                    this.styleName.IsEnabled = false;
                    this.styleName.Background = Brushes.LightGray;
                }

                // init rule scope
                if (_LayoutStyleRule.StyleScope == "paragraph")
                {
                    // Combo indices 0, 1 and 2 stand for paragraph, character and domain;
                    // ApplyStyleRuleBaseInfo maps the index back to the same strings, so the
                    // combo's item order has to stay in this order.
                    this.stylyComboBox.SelectedIndex = 0;
                    this.indentToolBar.Visibility = Visibility.Visible;
                    this.spacingToolBar.Visibility = Visibility.Visible;
                }
                else if (_LayoutStyleRule.StyleScope == "character")
                {
                    this.stylyComboBox.SelectedIndex = 1;
                    // Character styles have no paragraph indent or spacing, so those two toolbars
                    // are hidden.
                    this.indentToolBar.Visibility = Visibility.Collapsed;
                    this.spacingToolBar.Visibility = Visibility.Collapsed;
                }
                else if (_LayoutStyleRule.StyleScope == "domain")
                {
                    // A domain rule cannot change scope: its entry is selected and the combo is
                    // disabled. Any other scope string leaves the combo's selection as it was.
                    this.stylyComboBox.SelectedIndex = 2;
                    this.stylyComboBox.IsDropDownOpen = false;
                    this.stylyComboBox.IsEnabled = false;
                    this.stylyComboBox.IsReadOnly = false;

                }

                // init paragraph character scope
                foreach (string ruleName in _LayoutStyleRuleNames)
                {
                    // Example: with CharacterScopes empty, every name is checked; with
                    // CharacterScopes holding only "A", only the item whose text is "A" is
                    // checked.
                    bool selected = false;
                    if (_LayoutStyleRule.CharacterScopes.Count == 0)
                    {
                        selected = true;
                    }
                    else
                    {
                        selected = _LayoutStyleRule.CharacterScopes.Exists(x => x == ruleName);
                    }
                    // ApplyStyleRuleBaseInfo later collects the checked items back into
                    // CharacterScopes by their Text.
                    this.styleCharacterScopes.Items.Add(new CharacterComboBoxItem() { Text = ruleName, IsSelected = selected });
                }

                // init domain value
                this.domainDefaultValue.Text = _LayoutStyleRule.DomainDefaultValue;

                // init applying directions
                this.styleRulePrompt.Text = _LayoutStyleRule.RuleDescription.Count > 0 ? _LayoutStyleRule.RuleDescription[0] : "";
                // styleRulePrompt shows the first RuleDescription entry, or nothing when the list
                // is empty, and styleRuleDesc0 shows the rule's match rule; the next two boxes
                // start empty.
                this.styleRuleDesc0.Text = _LayoutStyleRule.GetMatchRule();
                this.styleRuleDesc1.Text = "";
                this.styleRuleDesc2.Text = "";

                // The preview is drawn only when LoadRuleStyleToolBarTray returns true, that is,
                // when it reached its end without an exception.
                if (LoadRuleStyleToolBarTray(_LayoutStyleRule))
                {
                    LoadPreviewParagraphTextStyle(_LayoutStyleRule);
                }

            }
            catch (Exception ex)
            {
                _AppCtx.AppLogger.Error(ex, "InitializeControls fail");
            }
        }

        /// <summary>
        /// 加载系统中所有可用的字体
        /// </summary>
        private void LoadSystemFonts(LayoutFontStyle font)
        {
            try
            {
                // InstalledFontCollection lists the installed families; they are copied into a
                // list and sorted by name before the collection is disposed.
                using (var fontCollection = new InstalledFontCollection())
                {
                    _FontList = fontCollection.Families.ToList();
                    _FontList = _FontList.OrderBy(f => f.Name).ToList();
                }

                // The items are the System.Drawing.FontFamily objects themselves, so later code
                // tells an installed font from the placeholder by testing SelectedItem with "as
                // System.Drawing.FontFamily".
                var myObservableCollection = new ObservableCollection<object>();
                foreach (var item in _FontList)
                {
                    myObservableCollection.Add(item);
                }
                // Created before the check so the catch below always has an object to select; it
                // is added to the items only when the rule's font is not among the installed
                // names.
                ComboBoxItem selectItem = new ComboBoxItem();
                // A font that is not installed gets a placeholder item. Its Tag carries the
                // rule's font name, so ApplyPreviewParagraphTextStyle can write that name back
                // unchanged.
                if (!_FontList.Exists(i => i.Name == font.FontFamilyCN))
                {
                    System.Windows.Controls.TextBlock tbk = new System.Windows.Controls.TextBlock();
                    tbk.Text = font.FontFamilyCN;
                    selectItem.Tag = font.FontFamilyCN;
                    selectItem.Content = tbk;
                    myObservableCollection.Add(selectItem);
                }

                fontFamilyComboBox.ItemsSource = myObservableCollection;
                try
                {
                    // Selection is attempted with a new FontFamily built from the rule's name. The
                    // constructor throws for a name that is not installed, and the catch then
                    // selects the placeholder.
                    fontFamilyComboBox.SelectedItem = new System.Drawing.FontFamily(font.FontFamilyCN);
                }
                catch
                {
                    fontFamilyComboBox.SelectedItem = selectItem;
                }

            }
            catch (Exception ex)
            {
                _AppCtx.AppLogger.Error(ex, "LoadSystemFonts fail");
            }
        }

        /// <summary>
        /// Converts the selected size item to points: a named size is looked up in _FontSizesMap
        /// and anything else is parsed as a number, e.g. "小五" gives 9 and "10.5" gives 10.5. The
        /// numeric items are written with float.ToString in LoadRuleStyleToolBarTray, so writing
        /// and parsing both use the current culture. A null selection throws, and every caller
        /// catches and logs that.
        /// </summary>
        float GetFontSize()
        {
            float fontSize;
            if (!_FontSizesMap.TryGetValue(fontSizeCombo.SelectedItem.ToString(), out fontSize))
            {
                fontSize = float.Parse(fontSizeCombo.SelectedItem.ToString());
            }
            return fontSize;
        }
        /// <summary>
        /// 载入样式的工具栏信息
        /// </summary>
        /// <param name="layoutStyleRule"></param>
        private bool LoadRuleStyleToolBarTray(LayoutStyleRule layoutStyleRule)
        {
            // Fills every toolbar control from the rule. It returns true only when all steps ran;
            // any exception is logged and false is returned.
            bool loadSucced = false;
            try
            {
                LayoutFontStyle font = layoutStyleRule.Format.Font;
                LayoutParagraphSytle para = layoutStyleRule.Format.Paragraph;

                // The font list and font selection are loaded first.
                LoadSystemFonts(font);

                // 字体大小转换
                this.fontSizeCombo.Items.Clear();
                // The size combo is rebuilt on every load, with all named sizes first and then the
                // numeric sizes, so one point value can appear twice, e.g. 12 as "小四" and again as
                // "12".
                foreach (var kvp in _FontSizesMap)
                {
                    this.fontSizeCombo.Items.Add(kvp.Key);
                }
                // Each numeric size is added as the string of a float, which matches the
                // float.Parse in GetFontSize and FontSize_Changed.
                foreach (var item in new double[] { 5, 5.5, 6.5, 7.5, 8f, 9, 10, 10.5, 11, 12, 14, 16, 18, 20, 22, 24, 26, 28, 36, 42, 48, 60, 63, 72 })
                {
                    float fontSize = (float)item;
                    this.fontSizeCombo.Items.Add(fontSize.ToString());
                }
                // A matching named size is chosen over the numeric item. When no key has this
                // value, FirstOrDefault returns a default pair whose Key is null, and the numeric
                // string is used instead. For example, 10.5 selects "五号", while 13 gives "13",
                // which matches none of the items added above.
                string chineseFontSize = _FontSizesMap.FirstOrDefault(x => x.Value == font.FontSize).Key;
                if (chineseFontSize !=null)
                {
                    fontSizeCombo.SelectedItem = chineseFontSize;
                }
                else
                {
                    fontSizeCombo.SelectedItem = font.FontSize.ToString();
                }

                //设置字体颜色
                System.Drawing.Color fontColor = System.Drawing.ColorTranslator.FromHtml(font.FontColor);
                // FontColor is an HTML colour string parsed by ColorTranslator.FromHtml; all four
                // channels, alpha included, are copied into the indicator brush.
                SolidColorBrush currentColor = new SolidColorBrush(Color.FromArgb(fontColor.A, fontColor.R, fontColor.G, fontColor.B));
                this.colorIndicator.Background = currentColor;


                // 设置加粗    
                if (font.Bold)
                {
                    // The toggle states mirror the rule's flags, and
                    // ApplyPreviewParagraphTextStyle reads them back with "?? false".
                    this.boldButton.IsChecked = true;
                }
                else
                {
                    this.boldButton.IsChecked = false;
                }
                // 设置斜体    
                if (font.Italic)
                {
                    this.italicButton.IsChecked = true;
                }
                else
                {
                    this.italicButton.IsChecked = false;
                }

                // 设置下划线    
                if (font.Underline)
                {
                    this.underlineButton.IsChecked = true;
                }
                else
                {
                    this.underlineButton.IsChecked = false;
                }

                // 段落设置
                SetAlignButton(para.ParagraphAlignment);

                // 文本缩进
                ResetParagraphTextIndent(para);

                // 行距
                this.lineSpacingRule.SelectedIndex = para.RowHeightType == EnumRowHeightType.Fixed ? (int)EnumRowHeightType.SpaceExactly : (int)para.RowHeightType;
                // The line above uses the enum's integer value as the combo index and shows a
                // Fixed rule as SpaceExactly. ApplyPreviewParagraphTextStyle casts the index back,
                // so a Fixed rule is saved as SpaceExactly. The spin box takes RowHeightValue
                // unchanged.
                this.lineSpacingValue.Value = para.RowHeightValue;

                loadSucced = true;

            }
            catch (Exception ex)
            {
                _AppCtx.AppLogger.Error(ex, "ResetRuleStyleToolBarTray fail");
            }

            return loadSucced;

        }


        /// <summary>
        /// 设置段落对齐方式
        /// </summary>
        /// <param name="alignment"></param>
        private void SetAlignButton(string alignment)
        {
            // For a known value, exactly one of the four alignment buttons ends up checked; any
            // other string, null included, leaves all four as they were.
            try
            {
                if (alignment == "left")
                {
                    this.AlignLeftButton.IsChecked = true;
                    this.AlignCenterButton.IsChecked = false;
                    this.AlignRightButton.IsChecked = false;
                    this.AlignJustifyButton.IsChecked = false;

                }
                else if (alignment == "center")
                {
                    this.AlignLeftButton.IsChecked = false;
                    this.AlignCenterButton.IsChecked = true;
                    this.AlignRightButton.IsChecked = false;
                    this.AlignJustifyButton.IsChecked = false;

                }
                else if (alignment == "right")
                {
                    this.AlignLeftButton.IsChecked = false;
                    this.AlignCenterButton.IsChecked = false;
                    this.AlignRightButton.IsChecked = true;
                    this.AlignJustifyButton.IsChecked = false;

                }
                else if (alignment == "justify")
                {
                    this.AlignLeftButton.IsChecked = false;
                    this.AlignCenterButton.IsChecked = false;
                    this.AlignRightButton.IsChecked = false;
                    this.AlignJustifyButton.IsChecked = true;

                }
            }
            catch (Exception ex)
            {
                _AppCtx.AppLogger.Error(ex, "SetAlignButton fail");
            }
        }

        /// <summary>
        /// 段落的缩进
        /// </summary>
        /// <param name="para"></param>
        private void ResetParagraphTextIndent(LayoutParagraphSytle para)
        {
            // Copies the five indent and spacing values into their spin boxes unchanged; the
            // NumericUpDown handlers below convert a spin-box value into preview pixels.
            try
            {
                this.textBeforeSpacing.Value = para.TextIndentBefore;
                this.textAfterSpacing.Value = para.TextIndentAfter;
                this.firstLineSpacing.Value = para.FirstLineIndent;
                this.paraBeforeSpacing.Value = para.ParagraphSpaceBefore;
                this.paraAfterSpacing.Value = para.ParagraphSpaceAfter;
            }
            catch (Exception ex)
            {
                _AppCtx.AppLogger.Error(ex, "ResetParagraphTextIndent fail");
            }
        }


        /// <summary>
        /// Rebuilds the preview paragraph from the rule: text from the document selection,
        /// alignment, one formatted Run, font family and size, colour and line spacing. It also
        /// sets colorIndicator and enables or disables lineSpacingValue to match the line-spacing
        /// type.
        /// </summary>
        private void LoadPreviewParagraphTextStyle(LayoutStyleRule layoutStyleRule)
        {
            try
            {
                // The text is fetched again from the word service on every call, so the preview
                // follows the current document selection.
                _PreviewText =_ChatProvider.AppServicePv.OfficeService.WordService.GetSelectedRangePreviewText();

                LayoutFontStyle font = layoutStyleRule.Format.Font;
                LayoutParagraphSytle para = layoutStyleRule.Format.Paragraph;

                // The preview uses only R, G and B; the alpha of FontColor is dropped here.
                System.Drawing.Color fcolor = System.Drawing.ColorTranslator.FromHtml(font.FontColor);
                System.Windows.Media.Color wpfColor = System.Windows.Media.Color.FromRgb(fcolor.R, fcolor.G, fcolor.B);
                SolidColorBrush currentColor = new SolidColorBrush(wpfColor);
                this.colorIndicator.Background = currentColor;

                // 设置段落对齐方式  （非法值已经在检查函数中去除）
                if (para.ParagraphAlignment == "left")
                {
                    this.PreviewPara.TextAlignment = TextAlignment.Left;
                }
                else if (para.ParagraphAlignment == "center")
                {
                    this.PreviewPara.TextAlignment = TextAlignment.Center;
                }
                else if (para.ParagraphAlignment == "right")
                {
                    this.PreviewPara.TextAlignment = TextAlignment.Right;
                }
                else if (para.ParagraphAlignment == "justify")
                {
                    this.PreviewPara.TextAlignment = TextAlignment.Justify;
                }

                // 创建一个文本运行（Run），并设置其格式
                Run run = new Run(_PreviewText);

                // 设置加粗    
                if (font.Bold)
                {
                    // Formatting is set only for flags that are true. The Run is new on every
                    // call, so a false flag leaves the inherited default.
                    run.FontWeight = FontWeights.Bold;
                }
                // 设置斜体    
                if (font.Italic)
                {
                    run.FontStyle = FontStyles.Italic;
                }
                // 设置下划线    
                if (font.Underline)
                {
                    run.TextDecorations = TextDecorations.Underline;
                }

                // 清除之前的文本
                this.PreviewPara.Inlines.Clear();
                // The old inlines were cleared just above, so after this line the preview holds
                // exactly this one Run.
                this.PreviewPara.Inlines.Add(run);

                // The CN family is used first, and the EN family only when CN is empty. Any
                // exception while building the family is ignored, so size, colour and spacing
                // still update.
                try
                {
                    if (!string.IsNullOrEmpty(font.FontFamilyCN))
                    {
                        this.PreviewPara.FontFamily = new System.Windows.Media.FontFamily(font.FontFamilyCN);
                    }
                    else if (!string.IsNullOrEmpty(font.FontFamilyEN))
                    {
                        this.PreviewPara.FontFamily = new System.Windows.Media.FontFamily(font.FontFamilyEN);
                    }
                }
                catch { }


                // FontSize has to be set before the switch, because ModifyLineSpacing multiplies
                // multiple-type spacings by PreviewPara.FontSize and would otherwise use the
                // previous size.
                this.PreviewPara.FontSize = font.FontSize;
                this.PreviewPara.Foreground = new SolidColorBrush(wpfColor);


                // Single, 1.5 and double become multiples of the font size, with the spin box
                // disabled. Fixed and SpaceExactly use RowHeightValue as an absolute height, and
                // SpaceMultiple multiplies RowHeightValue by the font size. Example: SpaceMultiple
                // with RowHeightValue 3 at FontSize 12 gives LineHeight 36.
                switch (para.RowHeightType)
                {
                    case EnumRowHeightType.Single:
                        {
                            ModifyLineSpacing(1, LineStackingStrategy.BlockLineHeight);
                            lineSpacingValue.IsEnabled = false;
                            break;
                        }
                    case EnumRowHeightType.Space1pt5:
                        {
                            ModifyLineSpacing(1.5, LineStackingStrategy.BlockLineHeight);
                            lineSpacingValue.IsEnabled = false;
                            break;
                        }
                    case EnumRowHeightType.SpaceDouble:
                        {
                            ModifyLineSpacing(2, LineStackingStrategy.BlockLineHeight);
                            lineSpacingValue.IsEnabled = false;
                            break;
                        }
                    case EnumRowHeightType.SpaceAtLeast:                        
                        {
                            // The minimum-height case does not read RowHeightValue: it uses 12 as
                            // the height and puts 12 in the spin box.
                            double value = 12;
                            ModifyLineSpacing(value, LineStackingStrategy.MaxHeight);
                            lineSpacingValue.Value = 12;
                            lineSpacingValue.IsEnabled = true;
                            break;
                        }
                    case EnumRowHeightType.Fixed:
                    case EnumRowHeightType.SpaceExactly:
                        {
                            double value = para.RowHeightValue;
                            ModifyLineSpacing(value, LineStackingStrategy.MaxHeight);
                            lineSpacingValue.IsEnabled = true;
                            break;
                        }
                    case EnumRowHeightType.SpaceMultiple:
                        {
                            double value = para.RowHeightValue;
                            ModifyLineSpacing(value, LineStackingStrategy.BlockLineHeight);
                            lineSpacingValue.IsEnabled = true;
                            break;
                        }
                }
            }
            catch (Exception ex)
            {
                _AppCtx.AppLogger.Error(ex, "UpdatePreviewParagraphText fail");
            }

        }

        /// <summary>
        /// Writes the current state of the font and paragraph controls into the rule and returns
        /// true when every step ran. A null rule returns false with nothing written. An exception
        /// partway keeps the fields already written and returns false.
        /// </summary>
        private bool ApplyPreviewParagraphTextStyle(ref LayoutStyleRule layoutStyleRule)
        {
            bool applySucced = false;
            try
            {
                if (layoutStyleRule == null)
                {
                    return false;
                }

                // An installed font is a System.Drawing.FontFamily item, and its Name is stored in
                // FontFamilyCN.
                System.Drawing.FontFamily fontFamily = this.fontFamilyComboBox.SelectedItem as System.Drawing.FontFamily;
                if (fontFamily != null)
                {
                    layoutStyleRule.Format.Font.FontFamilyCN = fontFamily.Name;
                }
                else
                {
                    // This is the placeholder path from LoadSystemFonts, where the item is a
                    // ComboBoxItem whose Tag holds the font name.
                    ComboBoxItem selectedFont = this.fontFamilyComboBox.SelectedItem as ComboBoxItem;
                    layoutStyleRule.Format.Font.FontFamilyCN = selectedFont.Tag as string;
                }

                // GetFontSize turns the selected item into points, e.g. "三号" becomes 16.
                float fontSize = GetFontSize();
                layoutStyleRule.Format.Font.FontSize = fontSize;

                // The colour is stored as lowercase #rrggbb without alpha. For example, R 255, G
                // 0, B 16 gives "#ff0010", which LoadRuleStyleToolBarTray parses back with
                // ColorTranslator.FromHtml.
                var currentColor = (this.colorIndicator.Background as SolidColorBrush);
                string hexaColor = $"#{currentColor.Color.R:x2}{currentColor.Color.G:x2}{currentColor.Color.B:x2}";
                layoutStyleRule.Format.Font.FontColor = hexaColor;

                // A toggle whose IsChecked is null counts as false.
                layoutStyleRule.Format.Font.Bold = boldButton.IsChecked ?? false;
                layoutStyleRule.Format.Font.Italic = italicButton.IsChecked ?? false;
                layoutStyleRule.Format.Font.Underline = underlineButton.IsChecked ?? false;

                // Only a checked button changes the alignment; if none is checked, the rule keeps
                // its previous value.
                if (this.AlignLeftButton.IsChecked == true)
                {
                    layoutStyleRule.Format.Paragraph.ParagraphAlignment = "left";
                }
                else if (this.AlignCenterButton.IsChecked == true)
                {
                    layoutStyleRule.Format.Paragraph.ParagraphAlignment = "center";
                }
                else if (this.AlignRightButton.IsChecked == true)
                {
                    layoutStyleRule.Format.Paragraph.ParagraphAlignment = "right";
                }
                else if (this.AlignJustifyButton.IsChecked == true)
                {
                    layoutStyleRule.Format.Paragraph.ParagraphAlignment = "justify";
                }

                // Spin-box values are stored as shown, narrowed from double to float, not as the
                // pixel sizes used in the preview.
                layoutStyleRule.Format.Paragraph.TextIndentBefore = (float)this.textBeforeSpacing.Value;
                layoutStyleRule.Format.Paragraph.TextIndentAfter = (float)this.textAfterSpacing.Value;
                layoutStyleRule.Format.Paragraph.FirstLineIndent = (float)this.firstLineSpacing.Value;

                layoutStyleRule.Format.Paragraph.ParagraphSpaceBefore = (float)this.paraBeforeSpacing.Value;
                layoutStyleRule.Format.Paragraph.ParagraphSpaceAfter = (float)this.paraAfterSpacing.Value;
                // The combo index is cast straight to EnumRowHeightType, so the index and the enum
                // value have to line up; LoadRuleStyleToolBarTray does the reverse mapping.
                layoutStyleRule.Format.Paragraph.RowHeightType = (EnumRowHeightType)(this.lineSpacingRule.SelectedIndex);
                layoutStyleRule.Format.Paragraph.RowHeightValue = (float)this.lineSpacingValue.Value;

                applySucced = true;

            }
            catch (Exception ex)
            {
                _AppCtx.AppLogger.Error(ex, "UpdatePreviewParagraphText fail");
            }

            return applySucced;

        }

        // 为字符样式和域样式，添加文本框
        private void AddStyleDescription_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // At most five description rows. Since the count starts at 2, three clicks add
                // rows 3 to 5 and any later click does nothing.
                if (_StyleRulTextBoxCount >= 5)
                {
                    return;
                }

                Grid grid = new Grid();

                // Three columns: the label sized to its content, the text box taking the remaining
                // width, and a 30-unit column with nothing placed in it.
                grid.ColumnDefinitions.Add(new System.Windows.Controls.ColumnDefinition() { Width = System.Windows.GridLength.Auto });
                grid.ColumnDefinitions.Add(new System.Windows.Controls.ColumnDefinition() { Width = new System.Windows.GridLength(1, System.Windows.GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new System.Windows.Controls.ColumnDefinition() { Width = new System.Windows.GridLength(30) });
                // The current count becomes the Grid.Row of the new grid. For example, the first
                // click sets row 2, labels it "3." and names its box styleRuleDesc3.
                Grid.SetRow(grid, _StyleRulTextBoxCount);

                Label label = new Label();
                label.Content = $"{_StyleRulTextBoxCount + 1}.";
                label.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                label.BorderBrush = System.Windows.Media.Brushes.Transparent;

                TextBox newTextBox = new TextBox();
                newTextBox.Name = $"styleRuleDesc{_StyleRulTextBoxCount + 1}";
                // FindResource throws when the RoundedTextBox style cannot be found; the catch
                // then logs, and neither the row nor the count is added.
                newTextBox.Style = (Style)FindResource("RoundedTextBox");
                newTextBox.Margin = new Thickness(3);
                newTextBox.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                newTextBox.Height = 25;

                Grid.SetColumn(label, 0);
                Grid.SetColumn(newTextBox, 1);

                grid.Children.Add(label);
                grid.Children.Add(newTextBox);

                this.textBoxContainer.Children.Add(grid);
                // The count rises only after the grid has been added, so a failed attempt leaves
                // the count unchanged and can be retried.
                _StyleRulTextBoxCount++;
            }
            catch (Exception ex)
            {
                _AppCtx.AppLogger.Error(ex, "AddStyleDescription_Click fail");
            }

        }

        private void ButtonApply_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The base info (name, scope, descriptions, match rule) is saved first and the
                // formatting second, then the preview is redrawn from the saved rule before the
                // result is published.
                ApplyStyleRuleBaseInfo();
                if (ApplyPreviewParagraphTextStyle(ref _LayoutStyleRule))
                {
                    LoadPreviewParagraphTextStyle(_LayoutStyleRule);
                    LayoutResultValue = _LayoutStyleRule;
                    DialogResultValue = true;
                }
            }
            catch (Exception ex)
            {
                _AppCtx.AppLogger.Error(ex, "Button_Click fail");
            }
            // Close runs whether or not applying succeeded; on failure, DialogResultValue is not
            // set here.
            this.Close();

        }

        private void ApplyStyleRuleBaseInfo()
        {
            try
            {
                // Copies the name, scope, character scopes or domain value, the first description
                // and the match rule from the controls into _LayoutStyleRule. An exception is
                // logged and skips the later steps.
                _LayoutStyleRule.Name = styleName.Text;

                // save range type
                if (this.stylyComboBox.SelectedIndex == 0)
                {
                    _LayoutStyleRule.StyleScope = "paragraph";
                }
                else if (this.stylyComboBox.SelectedIndex == 1)
                {
                    _LayoutStyleRule.StyleScope = "character";

                    // The character scopes are replaced by a new list of the checked names. With
                    // nothing checked the list is empty, which InitializeControls shows as all
                    // names checked the next time.
                    List<string> selectCharacterRule = new List<string>();
                    foreach (CharacterComboBoxItem item in this.styleCharacterScopes.Items)
                    {
                        if (item.IsSelected)
                        {
                            selectCharacterRule.Add(item.Text);
                        }
                    }
                    _LayoutStyleRule.CharacterScopes = selectCharacterRule;
                }
                else if (this.stylyComboBox.SelectedIndex == 2)
                {
                    _LayoutStyleRule.StyleScope = "domain";
                    // The domain default value is saved only for the domain scope; the other
                    // scopes keep the value already stored on the rule.
                    _LayoutStyleRule.DomainDefaultValue = this.domainDefaultValue.Text;
                }

                // save description
                if (_LayoutStyleRule.RuleDescription.Count == 0)
                {
                    // Only the first description entry is edited: it is added to an empty list, or
                    // overwritten otherwise, and any further entries are kept.
                    _LayoutStyleRule.RuleDescription.Add(styleRulePrompt.Text);
                }
                else if (_LayoutStyleRule.RuleDescription.Count > 0)
                {
                    _LayoutStyleRule.RuleDescription[0] = styleRulePrompt.Text;
                }

                // The match rule is taken from styleRuleDesc0 alone.
                _LayoutStyleRule.SetMatchRule(styleRuleDesc0.Text);
            }
            catch (Exception ex)
            {
                _AppCtx.AppLogger.Error(ex, "SaveBaseInfo fail");
            }

        }

        private void ButtonApplySelected_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The word service fills _LayoutStyleRule by ref from the selected document range.
                // On true, the toolbar and preview are reloaded from it; the name, scope and
                // description boxes are not reloaded.
                if (_ChatProvider.AppServicePv.OfficeService.WordService.GetSelectedRangeLayoutStyleRule(ref _LayoutStyleRule))
                {
                    LoadRuleStyleToolBarTray(_LayoutStyleRule);
                    LoadPreviewParagraphTextStyle(_LayoutStyleRule);
                }
            }
            catch (Exception ex)
            {
                _AppCtx.AppLogger.Error(ex, "ButtonApplySelected_Click fail");
            }

        }


        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            // Closes without setting DialogResultValue or LayoutResultValue.
            this.Close();
        }


        // 添加选项改变事件处理方法
        private void StylyComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // A negative index means nothing is selected, and nothing changes.
                if (stylyComboBox.SelectedIndex >= 0)
                {
                    ComboBoxItem selectedItem = (ComboBoxItem)stylyComboBox.Items[stylyComboBox.SelectedIndex];

                    // 根据选择的选项显示或隐藏相应的文本框
                    switch (this.stylyComboBox.SelectedIndex)
                    {
                        // Each case shows one of the panels myParagraph, myCharacter and myDomain;
                        // the indent and spacing toolbars are hidden only for the character scope.
                        case 0: // 段落样式
                            myParagraph.Visibility = Visibility.Visible;
                            myCharacter.Visibility = Visibility.Collapsed;
                            myDomain.Visibility = Visibility.Collapsed;
                            indentToolBar.Visibility = Visibility.Visible;
                            spacingToolBar.Visibility = Visibility.Visible;
                            break;
                        case 1: // 字符样式
                            myParagraph.Visibility = Visibility.Collapsed;
                            myCharacter.Visibility = Visibility.Visible;
                            myDomain.Visibility = Visibility.Collapsed;
                            indentToolBar.Visibility = Visibility.Collapsed;
                            spacingToolBar.Visibility = Visibility.Collapsed;
                            break;
                        case 2: // 域
                            myParagraph.Visibility = Visibility.Collapsed;
                            myCharacter.Visibility = Visibility.Collapsed;
                            myDomain.Visibility = Visibility.Visible;
                            indentToolBar.Visibility = Visibility.Visible;
                            spacingToolBar.Visibility = Visibility.Visible;
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                _AppCtx.AppLogger.Error(ex, "StylyComboBox_SelectionChanged fail");
            }


        }

        private void NumberValidationTextBox(object sender, TextCompositionEventArgs e)
        {
            try
            {
                // Setting e.Handled to true stops e.Text from being entered. It is set when e.Text
                // contains a match: one or more non-digit characters, then a dot, then one or two
                // digits.
                Regex regex = new Regex("[^0-9]+\\.[0-9]{1,2}");
                e.Handled = regex.IsMatch((e.Text));
            }
            catch (Exception ex)
            {
                _AppCtx.AppLogger.Error(ex, "NumberValidationTextBox fail");
            }

        }

        private void FontFamilyComboBox_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                System.Windows.Controls.ComboBox comboBox = sender as System.Windows.Controls.ComboBox;
                // Preview mouse events tunnel before the combo handles the click; at that point
                // the combo's Text is set to the selected font's name.
                if (comboBox != null && comboBox.SelectedItem != null)
                {
                    System.Drawing.FontFamily selectedFont = comboBox.SelectedItem as System.Drawing.FontFamily;
                    if (selectedFont != null)
                    {
                        fontFamilyComboBox.Text = selectedFont.Name;
                    }
                    else
                    {
                        ComboBoxItem item = comboBox.SelectedItem as ComboBoxItem;
                        fontFamilyComboBox.Text = item.Content as string;
                    }
                }
            }
            catch (Exception ex)
            {
                _AppCtx.AppLogger.Error(ex, "NumberValidationTextBox fail");
            }
        }

        private void FontFamilyComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                System.Drawing.FontFamily fontfamily = null;
                // 获取 selectedFontFamily 设置到区域的 Preview上
                System.Drawing.FontFamily selectedFontFamily = this.fontFamilyComboBox.SelectedItem as System.Drawing.FontFamily;
                // An installed font hides alertBadFont. The placeholder for a font that is not
                // installed shows the alert, and the preview falls back to the system default
                // font.
                if (selectedFontFamily != null)
                {
                    this.alertBadFont.Visibility = Visibility.Collapsed;
                    fontfamily = selectedFontFamily;
                }
                else
                {
                    this.alertBadFont.Visibility = Visibility.Visible;
                    fontfamily = System.Drawing.SystemFonts.DefaultFont.FontFamily;
                }
                if (fontfamily != null)
                {
                    // The WPF family is built from the System.Drawing family's name and applied to
                    // the whole preview text.
                    System.Windows.Media.FontFamily wpffont = new System.Windows.Media.FontFamily(fontfamily.Name);
                    ApplySelectionProperty(TextElement.FontFamilyProperty, wpffont);
                }

                // Marking the event handled stops it from bubbling up to parent elements.
                e.Handled = true;

            }
            catch (Exception ex)
            {
                _AppCtx.AppLogger.Error(ex, "FontFamilyComboBox_SelectionChanged fail");
            }

        }
        private void FontSize_Changed(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Uses the same conversion as GetFontSize, but a selection that is null or not a
                // string is skipped instead of throwing.
                string fontSizeChinese = this.fontSizeCombo.SelectedItem as string;
                if (fontSizeChinese != null)
                {
                    float fontSize;
                    if (!_FontSizesMap.TryGetValue(fontSizeChinese, out fontSize))
                    {
                        fontSize = float.Parse(fontSizeChinese);
                    }
                    // The point value is passed to the preview as it is, widened to double.
                    ApplySelectionProperty(TextElement.FontSizeProperty, (double)fontSize);
                }

            }
            catch (Exception ex)
            {
                _AppCtx.AppLogger.Error(ex, "FontSize_Changed fail");
            }
        }

        private void ColorPicker_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Uses the WinForms ColorDialog, starting from the current indicator colour. On
                // OK, the indicator and the preview text take the chosen colour, and
                // ApplyPreviewParagraphTextStyle later reads the colour back from the indicator.
                using (var dialog = new System.Windows.Forms.ColorDialog())
                {
                    dialog.AllowFullOpen = true;
                    dialog.ShowHelp = false;
                    var defaultColor = (this.colorIndicator.Background as SolidColorBrush);
                    if (defaultColor != null)
                    {

                        dialog.Color = System.Drawing.Color.FromArgb(defaultColor.Color.A, defaultColor.Color.R, defaultColor.Color.G, defaultColor.Color.B);
                    }

                    try
                    {
                        if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        {
                            var selectedColor = dialog.Color;
                            SolidColorBrush currentColor = new SolidColorBrush(Color.FromArgb(selectedColor.A, selectedColor.R, selectedColor.G, selectedColor.B));
                            this.colorIndicator.Background = currentColor;
                            ApplySelectionProperty(TextElement.ForegroundProperty, currentColor);
                            String hexaColor = String.Format("#{0:x2}{1:x2}{2:x2}", selectedColor.R, selectedColor.G, selectedColor.B);

                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure inside the dialog is shown to the user in a message box; other
                        // failures go to the log below.
                        MessageBox.Show("选择颜色时发生错误：" + ex.Message, "错误", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
            }
            catch (Exception ex)
            {
                _AppCtx.AppLogger.Error(ex, "ColorPicker_Click fail");
            }
        }

        private void Bold_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The toggle's new state sets the weight of the whole preview text; a null state
                // counts as unchecked.
                FontWeight weight = boldButton.IsChecked == true ? FontWeights.Bold : FontWeights.Normal;
                ApplySelectionProperty(TextElement.FontWeightProperty, weight);
            }
            catch (Exception ex)
            {
                _AppCtx.AppLogger.Error(ex, "Bold_Click fail");
            }

        }

        private void Italic_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Same pattern as Bold_Click, for italic.
                System.Windows.FontStyle style = italicButton.IsChecked == true ? FontStyles.Italic : FontStyles.Normal;
                ApplySelectionProperty(TextElement.FontStyleProperty, style);
            }
            catch (Exception ex)
            {
                _AppCtx.AppLogger.Error(ex, "Italic_Click fail");
            }
        }

        private void Underline_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // A null value removes the underline from the preview text.
                TextDecorationCollection decoration = underlineButton.IsChecked == true ? TextDecorations.Underline : null;
                ApplySelectionProperty(Inline.TextDecorationsProperty, decoration);
            }
            catch (Exception ex)
            {
                _AppCtx.AppLogger.Error(ex, "Underline_Click fail");
            }

        }

        private void AlignLeft_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // SetAlignButton keeps the four alignment buttons mutually exclusive, and the
                // alignment is set on the paragraph block rather than on a text range.
                SetAlignButton("left");
                ApplyParagraphProperty(Block.TextAlignmentProperty, System.Windows.TextAlignment.Left);
            }
            catch (Exception ex)
            {
                _AppCtx.AppLogger.Error(ex, "AlignLeft_Click fail");
            }

        }

        private void AlignCenter_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Same as AlignLeft_Click with center alignment.
                SetAlignButton("center");
                ApplyParagraphProperty(Block.TextAlignmentProperty, System.Windows.TextAlignment.Center);
            }
            catch (Exception ex)
            {
                _AppCtx.AppLogger.Error(ex, "AlignCenter_Click fail");
            }

        }

        private void AlignRight_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Same as AlignLeft_Click with right alignment.
                SetAlignButton("right");
                ApplyParagraphProperty(Block.TextAlignmentProperty, System.Windows.TextAlignment.Right);
            }
            catch (Exception ex)
            {
                _AppCtx.AppLogger.Error(ex, "AlignRight_Click fail");
            }

        }

        private void AlignJustify_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Same as AlignLeft_Click with justify alignment.
                SetAlignButton("justify");
                ApplyParagraphProperty(Block.TextAlignmentProperty, System.Windows.TextAlignment.Justify);
            }
            catch (Exception ex)
            {
                _AppCtx.AppLogger.Error(ex, "AlignJustify_Click fail");
            }

        }

        private void NumericUpDown_TextBeforeSpacingValueChanged(object sender, HandyControl.Data.FunctionEventArgs<double> e)
        {
            try
            {
                // The spin value is turned into preview pixels through the width of one character
                // of the selected font at the selected size: spacing = value × width / 2. For
                // example, value 2 with a width of 16 gives a left margin of 16. A font that is
                // not installed is measured with the system default font.
                var textBox = sender as NumericUpDown;
                if (textBox != null)
                {
                    System.Drawing.FontFamily fontfamily = null;
                    System.Drawing.FontFamily selectedFontFamily = this.fontFamilyComboBox.SelectedItem as System.Drawing.FontFamily;
                    if (selectedFontFamily != null)
                    {
                        fontfamily = selectedFontFamily;
                    }
                    else
                    {
                        fontfamily = System.Drawing.SystemFonts.DefaultFont.FontFamily;
                    }
                    float fontSize = GetFontSize();

                    double letterWidth = FontMetricsCalculator.CalculateCharacterWidth(new System.Drawing.Font(fontfamily.Name, fontSize));
                    double letterSpacing = textBox.Value * letterWidth / 2;
                    // true changes only the left margin; the other three are kept.
                    ModifyParagraphLeftRightSpacing(letterSpacing, true);

                }
            }
            catch (Exception ex)
            {
                _AppCtx.AppLogger.Error(ex, "NumericUpDown_BeforeSpacingValueChanged fail");
            }

        }

        private void NumericUpDown_TextAfterSpacingValueChanged(object sender, HandyControl.Data.FunctionEventArgs<double> e)
        {
            try
            {
                var textBox = sender as NumericUpDown;
                if (textBox != null)
                {
                    System.Drawing.FontFamily fontfamily = null;
                    System.Drawing.FontFamily selectedFontFamily = this.fontFamilyComboBox.SelectedItem as System.Drawing.FontFamily;
                    if (selectedFontFamily != null)
                    {
                        fontfamily = selectedFontFamily;
                    }
                    else
                    {
                        fontfamily = System.Drawing.SystemFonts.DefaultFont.FontFamily;
                    }
                    float fontSize = GetFontSize();

                    double letterWidth = FontMetricsCalculator.CalculateCharacterWidth(new System.Drawing.Font(fontfamily.Name, fontSize));
                    double letterSpacing = textBox.Value * letterWidth / 2;
                    // false changes only the right margin.
                    ModifyParagraphLeftRightSpacing(letterSpacing, false);
                }
            }
            catch (Exception ex)
            {
                _AppCtx.AppLogger.Error(ex, "NumericUpDown_AfterSpacingValueChanged fail");
            }

        }

        private void NumericUpDown_FirstLineSpacingValueChanged(object sender, HandyControl.Data.FunctionEventArgs<double> e)
        {
            try
            {
                var textBox = sender as NumericUpDown;
                if (textBox != null)
                {
                    // Uses the same width conversion as the left indent, but the result becomes
                    // the paragraph's first-line TextIndent.
                    System.Drawing.FontFamily fontfamily = null;
                    System.Drawing.FontFamily selectedFontFamily = this.fontFamilyComboBox.SelectedItem as System.Drawing.FontFamily;
                    if (selectedFontFamily != null)
                    {
                        fontfamily = selectedFontFamily;
                    }
                    else
                    {
                        fontfamily = System.Drawing.SystemFonts.DefaultFont.FontFamily;
                    }
                    float fontSize = GetFontSize();

                    double letterWidth = FontMetricsCalculator.CalculateCharacterWidth(new System.Drawing.Font(fontfamily.Name, fontSize));
                    double letterSpacing = textBox.Value * letterWidth / 2;

                    // --:: 修改First-line文字缩进
                    ApplyParagraphProperty(Paragraph.TextIndentProperty, letterSpacing);

                }
            }
            catch (Exception ex)
            {
                _AppCtx.AppLogger.Error(ex, "NumericUpDown_FirstLineSpacingValueChanged fail");
            }

        }

        private void NumericUpDown_ParagraphTopSpacing_Changed(object sender, HandyControl.Data.FunctionEventArgs<double> e)
        {
            try
            {
                var textBox = sender as NumericUpDown;
                if (textBox != null)
                {
                    System.Drawing.FontFamily fontfamily = null;
                    System.Drawing.FontFamily selectedFontFamily = this.fontFamilyComboBox.SelectedItem as System.Drawing.FontFamily;
                    if (selectedFontFamily != null)
                    {
                        fontfamily = selectedFontFamily;
                    }
                    else
                    {
                        fontfamily = System.Drawing.SystemFonts.DefaultFont.FontFamily;
                    }
                    float fontSize = GetFontSize();

                    // Paragraph spacing uses the character height instead of the width: spacing =
                    // value × height / 2. For example, value 1 with a height of 20 gives a top
                    // margin of 10.
                    double letterHeight = FontMetricsCalculator.CalculateCharacterHeight(new System.Drawing.Font(fontfamily.Name, fontSize));
                    double letterSpacing = textBox.Value * letterHeight / 2;
                    ModifyParagraphTopButtomSpacing(letterSpacing, true);
                }
            }
            catch (Exception ex)
            {
                _AppCtx.AppLogger.Error(ex, "NumericUpDown_ParagraphTopSpacing_Changed fail");
            }

        }

        private void NumericUpDown_ParagraphBottomSpacing_Changed(object sender, HandyControl.Data.FunctionEventArgs<double> e)
        {
            try
            {
                var textBox = sender as NumericUpDown;
                if (textBox != null)
                {
                    System.Drawing.FontFamily fontfamily = null;
                    System.Drawing.FontFamily selectedFontFamily = this.fontFamilyComboBox.SelectedItem as System.Drawing.FontFamily;
                    if (selectedFontFamily != null)
                    {
                        fontfamily = selectedFontFamily;
                    }
                    else
                    {
                        fontfamily = System.Drawing.SystemFonts.DefaultFont.FontFamily;
                    }
                    float fontSize = GetFontSize();

                    double letterHeight = FontMetricsCalculator.CalculateCharacterHeight(new System.Drawing.Font(fontfamily.Name, fontSize));
                    double letterSpacing = textBox.Value * letterHeight / 2;

                    // false changes only the bottom margin.
                    ModifyParagraphTopButtomSpacing(letterSpacing, false);
                }
            }
            catch (Exception ex)
            {
                _AppCtx.AppLogger.Error(ex, "NumericUpDown_ParagraphBottomSpacing_Changed fail");
            }

        }

        private void LineSpacingRule_Changed(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Cases 0 to 2 pass 1, 1.5 and 2 as multiples of the font size and disable the
                // spin box. Case 3 uses a minimum height of 12 and shows 12, case 4 uses the spin
                // value as an exact height, and case 5 resets the spin value to 3 and uses it as a
                // multiple.
                if (lineSpacingRule.SelectedIndex >= 0)
                {
                    ComboBoxItem selectedItem = (ComboBoxItem)lineSpacingRule.Items[lineSpacingRule.SelectedIndex];

                    // 根据选择的选项显示或隐藏相应的文本框
                    switch (this.lineSpacingRule.SelectedIndex)
                    {
                        case 0: // 标准单倍行距
                            {
                                ModifyLineSpacing(1);
                                lineSpacingValue.IsEnabled = false;
                                break;
                            }
                        case 1: // 1.5倍行距，
                            {
                                ModifyLineSpacing(1.5);
                                lineSpacingValue.IsEnabled = false;
                                break;

                            }
                        case 2: // 2倍行距，
                            {
                                ModifyLineSpacing(2); lineSpacingValue.IsEnabled = false; 
                                break;
                            }
                        case 3: // 最小值
                            {
                                double value = 12;
                                ModifyLineSpacing(value, LineStackingStrategy.MaxHeight);
                                lineSpacingValue.Value = 12;
                                lineSpacingValue.IsEnabled = true;
                                break;
                            }
                        case 4: // 固定值,
                            {
                                double value = lineSpacingValue.Value;
                                ModifyLineSpacing(value, LineStackingStrategy.MaxHeight);                                 
                                lineSpacingValue.IsEnabled = true;
                                break;
                            }
                        case 5: //, 多倍行距， 默认是3.0
                            {
                                // The value is set before it is read, so switching to multiple
                                // spacing starts at 3; for example, 3 × FontSize 12 gives
                                // LineHeight 36.
                                lineSpacingValue.Value = 3;
                                double value = lineSpacingValue.Value;
                                ModifyLineSpacing(value);
                                lineSpacingValue.IsEnabled = true;
                                break;                                
                            }
                    }
                }
            }
            catch (Exception ex)
            {
                _AppCtx.AppLogger.Error(ex, "LineSpacing_Changed fail");
            }

        }

        private void NumericUpDown_LineSpacingValueChanged(object sender, HandyControl.Data.FunctionEventArgs<double> e)
        {
            try
            {
                var textBox = sender as NumericUpDown;
                if (textBox != null)
                {

                    // Indices 0 to 2 and 5 treat the value as a multiple of the font size; 3 and 4
                    // treat it as an absolute height, so 18 gives LineHeight 18.
                    if ((lineSpacingRule.SelectedIndex >= 0 && lineSpacingRule.SelectedIndex <= 2) || (lineSpacingRule.SelectedIndex == 5))
                    {
                        ModifyLineSpacing(textBox.Value);
                    }
                    else
                    {
                        ModifyLineSpacing(textBox.Value, LineStackingStrategy.MaxHeight);
                    }
                }
            }
            catch (Exception ex)
            {
                _AppCtx.AppLogger.Error(ex, "NumericUpDown_LineSpacingValueChanged fail");
            }

        }
        #region 预览相关方法

        /// <summary>
        /// 修改预览文本框
        /// </summary>
        /// <param name="spacing"></param>
        /// <param name="isLeft"></param>
        private void ModifyParagraphLeftRightSpacing(double spacing, bool isLeft)
        {
            try
            {
                var paragraph = this.PreviewPara;
                if (paragraph != null)
                {
                    if (isLeft)
                    {
                        // Margin is a Thickness value, so a new one is assigned, with the three
                        // untouched sides copied from the current margin.
                        paragraph.Margin = new System.Windows.Thickness(spacing, paragraph.Margin.Top, paragraph.Margin.Right, paragraph.Margin.Bottom);
                    }
                    else
                    {
                        paragraph.Margin = new System.Windows.Thickness(paragraph.Margin.Left, paragraph.Margin.Top, spacing, paragraph.Margin.Bottom);
                    }
                }
            }
            catch (Exception ex)
            {
                _AppCtx.AppLogger.Error(ex, "ModifyParagraphSpacing fail");
            }

        }

        private void ModifyParagraphTopButtomSpacing(double spacing, bool isTop)
        {
            try
            {
                var paragraph = this.PreviewPara;
                if (paragraph != null)
                {
                    if (isTop)
                    {
                        // Only the top margin changes; the other three sides are copied.
                        paragraph.Margin = new System.Windows.Thickness(paragraph.Margin.Left, spacing, paragraph.Margin.Right, paragraph.Margin.Bottom);
                    }
                    else
                    {
                        paragraph.Margin = new System.Windows.Thickness(paragraph.Margin.Left, paragraph.Margin.Top, paragraph.Margin.Right, spacing);
                    }
                }
            }
            catch (Exception ex)
            {
                _AppCtx.AppLogger.Error(ex, "ModifyParagraphSpacing fail");
            }

        }

        private void ModifyLineSpacing(double spacing, LineStackingStrategy strategy = LineStackingStrategy.BlockLineHeight)
        {
            try
            {
                var paragraph = this.PreviewPara;
                if (paragraph != null)
                {
                    // MaxHeight takes spacing as an absolute LineHeight. Any other strategy,
                    // including the default BlockLineHeight, scales it by the paragraph's current
                    // FontSize; for example, 1.5 at FontSize 16 gives 24.
                    if (strategy == LineStackingStrategy.MaxHeight)
                    {
                        paragraph.LineHeight = spacing;
                    }
                    else
                    {
                        paragraph.LineHeight = spacing * paragraph.FontSize;
                    }
                    // The strategy is stored as well, so each call replaces both the height and
                    // the stacking mode left by the previous one.
                    paragraph.LineStackingStrategy = strategy;
                }
            }
            catch (Exception ex)
            {
                _AppCtx.AppLogger.Error(ex, "ModifyLineSpacing fail");
            }

        }

        #endregion

        private void ApplySelectionProperty(DependencyProperty property, object value)
        {
            try
            {
                // The range spans the whole preview paragraph, so every toolbar change formats all
                // of the preview text.
                TextRange range = new TextRange(PreviewPara.ContentStart, PreviewPara.ContentEnd);
                range.ApplyPropertyValue(property, value);
            }
            catch (Exception ex)
            {
                _AppCtx.AppLogger.Error(ex, "ApplySelectionProperty fail");
            }

        }

        private void ApplyParagraphProperty(DependencyProperty property, object value)
        {
            try
            {
                Paragraph paragraph = this.PreviewPara;
                if (paragraph != null)
                {
                    // Sets a block-level property directly on PreviewPara; the alignment and
                    // first-line indent handlers use this path.
                    paragraph.SetValue(property, value);
                }

            }
            catch (Exception ex)
            {
                _AppCtx.AppLogger.Error(ex, "ApplyParagraphProperty fail");
            }
        }

    }
}
