/*
 * Edits one layout template in a WPF user control. The constructor either loads an existing
 * template by id, or takes the default template for a type and gives it a fresh GUID and a
 * timestamped name. LoadLayoutTemplateView then copies the template's margin, page number,
 * PageRowCol2228, signature and style rule settings into a LayoutTemplateEditorViewModel and sets
 * it as the DataContext. The click and selection handlers change only that view model: they add or
 * remove rule rows, pick a font color or signature image, and toggle row height input.
 * btnSave_Click is the only path back: it validates, copies the view model into the same
 * LayoutTemplateDef held in _TemplateData, hands it to the LayoutTemplates manager and records the
 * result in IsSaved.
 */
using Microsoft.Win32;
using Serilog;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
namespace CyroTra.DocLayouts
{
    /// <summary>
    /// LayoutTemplateEditor.xaml 的交互逻辑
    /// </summary>
    public partial class LayoutTemplateEditor : UserControl
    {
        /// <summary>
        /// Shared application context; the logger and the SQLite helper below are both taken from
        /// it in the constructor.
        /// </summary>
        private readonly AppBaseCtx _AppCtx;
        private readonly ILogger _AppLogger;
        private readonly LayoutTemplates _LayoutTemplatesMgr;        
        /// <summary>
        /// Built per editor instance from this control and the application language; every message
        /// box and option label in this file is looked up through it.
        /// </summary>
        private readonly LocalizationManager _LangMgr;
        private readonly SqliteHelper _SqliteHelper;


        // 编辑 - 布局模板ID, 为空表示新增
        private string _TemplateId { get; set; }
        // 编辑 - 布局模板数据
        private LayoutTemplateDef _TemplateData { get; set; }
        // 编辑 - 布局模板视图模型
        private LayoutTemplateEditorViewModel _ViewModel { get; set; }

        /// <summary>
        /// Holds the return value of the most recent SaveLayoutTemplate call. It stays false until
        /// a save gets past validation, and it is public so the code hosting the editor can read
        /// it.
        /// </summary>
        public bool IsSaved { get; private set; }

        public LayoutTemplateEditor(
            AppBaseCtx appCtx,
            LayoutTemplates layoutTemplatesMgr,
            string templateId,
            string TemplateType)
        {
            // Must run first, because the constructor sets btnShowBaseInfo, a named element that
            // exists only after the XAML is loaded.
            InitializeComponent();
            _AppCtx = appCtx;
            _AppLogger = _AppCtx.AppLogger;
            _SqliteHelper = appCtx.AppDataDBHelper;            
            _LayoutTemplatesMgr = layoutTemplatesMgr;
            // Localization needs this control, so it is created after InitializeComponent.
            _LangMgr = new LocalizationManager(this, appCtx.AppLanguage);

            // 如果是编辑，则加载编辑数据，否则加载默认模板
            LayoutTemplateDef template = null;
            _TemplateId = templateId;
            // A null or empty id means a new template. The GUID is kept in _TemplateId and stamped
            // onto the default template so the save writes a new entry.
            if (string.IsNullOrEmpty(templateId))
            {
                _TemplateId = Guid.NewGuid().ToString();
                // The default template is fetched per TemplateType; a null result falls through to
                // the not-exist message below.
                template = _LayoutTemplatesMgr.GetDefaultLayoutTemplate(TemplateType);
                if (template != null)
                {
                    template.Id = _TemplateId;
                    // The name is the localized prefix, an underscore and a 12-digit yyMMddHHmmss
                    // stamp, which gives names that differ per second, e.g. prefix_ followed by
                    // two digits each of year, month, day, hour, minute and second.
                    template.Name = _LangMgr.GetStr("NewLayoutTemplateName") + "_" + DateTime.Now.ToString("yyMMddHHmmss");
                }
                // New templates open with the base info toggle checked; edited templates open with
                // it unchecked.
                btnShowBaseInfo.IsChecked = true;
            }
            else
            {
                template = _LayoutTemplatesMgr.GetLayoutTemplate(templateId);
                btnShowBaseInfo.IsChecked = false;
            }
            // When no template is found, the constructor stops here. In that case _TemplateData
            // and _ViewModel stay null and no DataContext is set.
            if (template == null)
            {
                MessageBox.Show(_LangMgr.GetStr("LayoutTemplateNotExist"));
                return;
            }
            _TemplateData = template;
            // Builds the view model from the same object stored in _TemplateData; saving later
            // writes back into that object.
            LoadLayoutTemplateView(template);
        }

        // 加载视图
        private void LoadLayoutTemplateView(LayoutTemplateDef template)
        {
            // The option maps built here are placed in the view model so bindings can reach them
            // through the DataContext. Font sizes map the Chinese size names to points, e.g. 小四号
            // to 12.0, the size a new rule gets by default.
            try
            {
                // 页码位置的本地化  { "bottom-left", "页码位置：底部左侧"},{ "bottom-center", "页码位置：底部居中"},{ "bottom-right", "页码位置：底部右侧"}
                // 预定义多个
                Dictionary<string, string> Postions = new Dictionary<string, string>()
                {
                    { "bottom-left", _LangMgr.GetStr("LayoutTemplatePageNumberBottomLeft") },
                    { "bottom-center", _LangMgr.GetStr("LayoutTemplatePageNumberBottomCenter") },
                    { "bottom-right", _LangMgr.GetStr("LayoutTemplatePageNumberBottomRight") }
                };
                // 系统字体 - 从系统字体中获取
                Dictionary<string, string> FontFamilies = Common.GetSystemFontsMap();
                // 预定义常用字号：{ "初号",42.0f }, { "小初",36.0f }, { "一号",26.0f }, { "小一号",24.0f }, { "二号",22.0f }, { "小二号",18.0f }, { "三号",16.0f }, { "小三号",15.0f }, { "四号",14.0f }, { "小四号",12.0f }, { "五号",10.5f }, { "小五号",9.0f }, { "六号",7.5f }, { "小六号",6.5f }, { "七号",5.5f }, { "八号",5.0f }
                Dictionary<string, float> FontSizesMap = new Dictionary<string, float>()
                {
                    { "初号",42.0f }, { "小初",36.0f }, { "一号",26.0f }, { "小一号",24.0f }, { "二号",22.0f }, { "小二号",18.0f }, { "三号",16.0f }, { "小三号",15.0f }, { "四号",14.0f }, { "小四号",12.0f }, { "五号",10.5f }, { "小五号",9.0f }, { "六号",7.5f }, { "小六号",6.5f }, { "七号",5.5f }, { "八号",5.0f }
                };
                // 行高类型的本地化
                Dictionary<EnumRowHeightType, string> RowHeightTypes = new Dictionary<EnumRowHeightType, string>()
                {
                    { EnumRowHeightType.Fixed, _LangMgr.GetStr("LayoutTemplateRowHeightFixed") },
                    { EnumRowHeightType.Single, _LangMgr.GetStr("LayoutTemplateRowHeightSingle") },
                    { EnumRowHeightType.Space1pt5, _LangMgr.GetStr("LayoutTemplateRowHeightSpace1pt5") },                    
                    { EnumRowHeightType.SpaceDouble, _LangMgr.GetStr("LayoutTemplateRowHeightSpaceDouble") },
                    {EnumRowHeightType.SpaceMultiple, _LangMgr.GetStr("LayoutTemplateRowHeightSpaceMultiple") }
                };
                // 对齐方式的本地化
                Dictionary<string, string> AlignmentOptions = new Dictionary<string, string>()
                {
                    { "left", _LangMgr.GetStr("LayoutTemplateRuleAlignmentLeft") },
                    { "center", _LangMgr.GetStr("LayoutTemplateRuleAlignmentCenter") },
                    { "right", _LangMgr.GetStr("LayoutTemplateRuleAlignmentRight") },
                    { "justify", _LangMgr.GetStr("LayoutTemplateRuleAlignmentJustify") }
                };

                // 构建样式规则视图模型
                ObservableCollection<TemplatedStyleRuleViewModel> styleRules = new ObservableCollection<TemplatedStyleRuleViewModel>();
                // Each rule's Format.Font and Format.Paragraph are read directly, so every loaded
                // rule needs both parts present. An exception here is caught below and leaves the
                // DataContext unset.
                foreach (LayoutStyleRule rule in template.StyleRules)
                {
                    // The stored HTML hex color is turned into a brush for display, and the match
                    // rule is shown as GetMatchRule returns it. btnSave_Click reverses both steps
                    // with BrushColor2HtmlHexColor and EncodeMatchRule. IsRowHeightValueEnabled is
                    // not set here; only RowHeightTypeCombo_SelectionChanged sets it.
                    TemplatedStyleRuleViewModel ruleViewModel = new TemplatedStyleRuleViewModel()
                    {
                        RuleId = rule.RuleId,
                        Name = rule.Name,
                        Type = rule.Type,
                        OutlineLevel = rule.OutlineLevel,
                        MatchRule = rule.GetMatchRule(),
                        Prompt = rule.Prompt,
                        FontFamilyCN = rule.Format.Font.FontFamilyCN,
                        FontFamilyEN = rule.Format.Font.FontFamilyEN,
                        FontColor = Common.HtmlHexColor2BrushColor(rule.Format.Font.FontColor),
                        FontSize = rule.Format.Font.FontSize,
                        FirstLineIndent = rule.Format.Paragraph.FirstLineIndent,
                        RowHeightType = rule.Format.Paragraph.RowHeightType,
                        RowHeightValue = rule.Format.Paragraph.RowHeightValue,
                        ParagraphSpaceBefore = rule.Format.Paragraph.ParagraphSpaceBefore,
                        ParagraphSpaceAfter = rule.Format.Paragraph.ParagraphSpaceAfter,
                        Bold = rule.Format.Font.Bold,
                        Italic = rule.Format.Font.Italic,
                        Underline = rule.Format.Font.Underline,
                        ParagraphAlignment = rule.Format.Paragraph.ParagraphAlignment,
                        CanDelete = rule.CanDelete
                    };
                    styleRules.Add(ruleViewModel);
                }

                // 构建编辑器视图模型
                _ViewModel = new LayoutTemplateEditorViewModel()
                {
                    Postions = Postions,
                    FontFamilies = FontFamilies,
                    FontSizesMap = FontSizesMap,
                    RowHeightTypes = RowHeightTypes,                    
                    AlignmentOptions = AlignmentOptions,
                    Id = template.Id,
                    Name= template.Name,
                    Description= template.Description,
                    Margin = new TemplatedPageMarginViewModel()
                    {
                        AllowConfig = template.Margin.AllowConfig,
                        Enabled = template.Margin.Enabled,
                        Left = template.Margin.Left,
                        Top = template.Margin.Top,
                        Right = template.Margin.Right,
                        Bottom = template.Margin.Bottom
                    },
                    PageNumber = new TemplatedPageNumberViewModel()
                    {
                        AllowConfig= template.PageNumber.AllowConfig,
                        Show = template.PageNumber.Show,
                        OddEven = template.PageNumber.OddEven,
                        Position = template.PageNumber.Position,
                        FontSize = template.PageNumber.FontSize
                    },
                    PageRowCol2228Limit = new PageRowCol2228LimitViewModel()
                    {
                        AllowConfig = template.PageRowCol2228.AllowConfig,
                        Enabled = template.PageRowCol2228.Enabled
                    },
                    Signature = new SignatureInfoViewModel()
                    {
                        AllowConfig = template.Signature.AllowConfig,
                        Enabled = template.Signature.Enabled,
                        ImagePath = template.Signature.ImagePath,
                        Width = template.Signature.Width,
                        Height = template.Signature.Height
                    },
                    StyleRules = styleRules
                };                                

                // Set only after the whole view model, including all rule rows, is built, so the
                // bindings see complete data in one step.
                this.DataContext = _ViewModel;
            }
            catch (Exception ex)
            {
                // Logged under the tag InitLayoutTemplateData. No message is shown to the user.
                _AppLogger.Error(ex, "InitLayoutTemplateData");
            }
        }

        // 新增规则
        private void btnAddRule_Click(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                // A new row starts as a deletable custom rule with fixed defaults. It reaches the
                // template only when btnSave_Click copies the rows back.
                TemplatedStyleRuleViewModel addnewRule = new TemplatedStyleRuleViewModel();
                // The id is "Rule_" plus a 12-digit yyMMddHHmmss stamp plus 3-digit milliseconds,
                // 20 characters in all. For example, milliseconds 7 become "007". Ids differ only
                // when additions fall in different milliseconds.
                addnewRule.RuleId = "Rule_" + DateTime.Now.ToString("yyMMddHHmmss") + DateTime.Now.Millisecond.ToString("D3");
                addnewRule.Name = "";
                addnewRule.Type = "custom"; // 默认新增自定义规则
                // OutlineLevel is a list; a new rule holds the single value -1.
                addnewRule.OutlineLevel = new List<int> { -1 }; //默认-1
                addnewRule.MatchRule = "";
                addnewRule.Prompt = "";
                addnewRule.FontFamilyCN = "宋体";
                addnewRule.FontFamilyEN = "Times New Roman";
                addnewRule.FontColor = new SolidColorBrush(Colors.Black);
                addnewRule.FontSize = 12.0f;
                addnewRule.FirstLineIndent = 0.0f;
                addnewRule.RowHeightType = EnumRowHeightType.Fixed;
                // The default row height of 28.95 goes with the Fixed type set just above, which
                // is one of the two types whose value the combo handler makes editable.
                addnewRule.RowHeightValue = 28.95f;
                addnewRule.ParagraphSpaceBefore = 0.0f;
                addnewRule.ParagraphSpaceAfter = 0.0f;
                addnewRule.Bold = false;
                addnewRule.Italic = false;
                addnewRule.Underline = false;
                addnewRule.ParagraphAlignment = "left";
                addnewRule.CanDelete = true;
                // Adding to the ObservableCollection is what makes the new row appear in the bound
                // list.
                _ViewModel.StyleRules.Add(addnewRule);
            }
            catch (Exception ex) 
            {
                _AppLogger.Error(ex, "btnAddRule_Click");
            }
        }
        // 删除样式规则
        private void btnDeleteRule_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Button btn = sender as Button;
                if (btn != null)
                {
                    // The button sits inside a rule row, so its inherited DataContext is that
                    // row's view model. Remove matches by reference, and a null or non-matching
                    // context does nothing.
                    TemplatedStyleRuleViewModel vm = btn.DataContext as TemplatedStyleRuleViewModel;
                    if (vm != null)
                    {
                        _ViewModel.StyleRules.Remove(vm);
                    }
                }
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "btnDeleteRule_Click");
            }            
        }

        // 保存数据
        private void btnSave_Click(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                // Trim is called on Name directly, so a null name throws here. The catch below
                // then logs it and shows the save-failed message.
                _ViewModel.Name = _ViewModel.Name.Trim();
                if (string.IsNullOrEmpty(_ViewModel.Name)) 
                {
                    MessageBox.Show(_LangMgr.GetStr("LayoutTemplateNameCannotBeEmpty"));
                    return;
                }
                // A template needs at least one style rule. This check and the signature check run
                // before anything is written into _TemplateData.
                if (_ViewModel.StyleRules.Count == 0)
                {
                    MessageBox.Show(_LangMgr.GetStr("LayoutTemplateRuleCannotBeEmpty"));
                    return;
                }
                // With the signature enabled, the image path must be non-empty and the file must
                // exist at save time. With it disabled, the path is not checked and is still
                // copied.
                if (_ViewModel.Signature.Enabled) 
                {
                    if (String.IsNullOrEmpty(_ViewModel.Signature.ImagePath) || 
                        !System.IO.File.Exists(_ViewModel.Signature.ImagePath))
                    {
                        MessageBox.Show(_LangMgr.GetStr("LayoutTemplateSignatureImageNotExist"));
                        return;
                    }
                }


                // 保存数据到 _TemplateData
                _TemplateData.Name = _ViewModel.Name;
                // Page settings are copied field by field into the original template object. The
                // AllowConfig flags are loaded into the view model but not copied back, so the
                // template keeps its own values.
                _TemplateData.Description = _ViewModel.Description;
                _TemplateData.Margin.Enabled = _ViewModel.Margin.Enabled;
                _TemplateData.Margin.Left = _ViewModel.Margin.Left;
                _TemplateData.Margin.Top = _ViewModel.Margin.Top;
                _TemplateData.Margin.Right = _ViewModel.Margin.Right;
                _TemplateData.Margin.Bottom = _ViewModel.Margin.Bottom;
                _TemplateData.PageNumber.Show = _ViewModel.PageNumber.Show;
                _TemplateData.PageNumber.OddEven = _ViewModel.PageNumber.OddEven;
                _TemplateData.PageNumber.Position = _ViewModel.PageNumber.Position;
                _TemplateData.PageNumber.FontSize = _ViewModel.PageNumber.FontSize;
                _TemplateData.PageRowCol2228.Enabled = _ViewModel.PageRowCol2228Limit.Enabled;
                _TemplateData.Signature.Enabled = _ViewModel.Signature.Enabled;
                _TemplateData.Signature.ImagePath = _ViewModel.Signature.ImagePath;
                _TemplateData.Signature.Width = _ViewModel.Signature.Width;
                _TemplateData.Signature.Height = _ViewModel.Signature.Height;
                // The rule list is rebuilt from scratch in the order of the view model rows, so
                // removed rows disappear and reordered rows keep the new order.
                _TemplateData.StyleRules.Clear();
                foreach (TemplatedStyleRuleViewModel ruleVM in _ViewModel.StyleRules)
                {
                    // Rule checks run inside the copy loop. On an early return here, _TemplateData
                    // keeps the fields and the rules copied so far, and SaveLayoutTemplate is not
                    // called.
                    if (string.IsNullOrEmpty(ruleVM.Name))
                    {
                        MessageBox.Show(_LangMgr.GetStr("LayoutTemplateRuleNameCannotBeEmpty"));
                        return;
                    }
                    // 如果Type =custom, MatchRule与Prompt不能同时为空，否则提示
                    if ((ruleVM.Type == "custom") && 
                           (string.IsNullOrEmpty(ruleVM.MatchRule) && string.IsNullOrEmpty(ruleVM.Prompt)))
                    {
                        // Only custom rules need a match rule or a prompt, and one of the two is
                        // enough. For example, MatchRule "" with Prompt "x" passes, while both
                        // empty stops the save. Other types pass with both empty.
                        MessageBox.Show(_LangMgr.GetStr("LayoutTemplateRuleMatchRuleCannotBeEmpty"));
                        return;
                    }
                    // Every saved rule gets Enabled set to true. The brush is converted back to an
                    // HTML hex color, and the edited match rule text goes through EncodeMatchRule
                    // before it is stored.
                    LayoutStyleRule rule = new LayoutStyleRule()
                    {
                        RuleId = ruleVM.RuleId,
                        Name = ruleVM.Name,
                        Type = ruleVM.Type,
                        OutlineLevel = ruleVM.OutlineLevel,
                        MatchRule = LayoutStyleRule.EncodeMatchRule(ruleVM.MatchRule),
                        Prompt = ruleVM.Prompt,
                        Format = new LayoutFormatStyle()
                        {
                            Font = new LayoutFontStyle()
                            {
                                FontFamilyCN = ruleVM.FontFamilyCN,
                                FontFamilyEN = ruleVM.FontFamilyEN,
                                FontColor = Common.BrushColor2HtmlHexColor(ruleVM.FontColor),
                                FontSize = ruleVM.FontSize,
                                Bold = ruleVM.Bold,
                                Italic = ruleVM.Italic,
                                Underline = ruleVM.Underline
                            },
                            Paragraph = new LayoutParagraphSytle()
                            {
                                FirstLineIndent = ruleVM.FirstLineIndent,
                                RowHeightType = ruleVM.RowHeightType,
                                RowHeightValue = ruleVM.RowHeightValue,
                                ParagraphSpaceBefore = ruleVM.ParagraphSpaceBefore,
                                ParagraphSpaceAfter = ruleVM.ParagraphSpaceAfter,
                                ParagraphAlignment = ruleVM.ParagraphAlignment
                            }
                        },
                        Enabled= true, 
                        CanDelete = ruleVM.CanDelete
                    };
                    _TemplateData.StyleRules.Add(rule);
                }

                // The manager receives the whole updated template object. Its boolean result
                // becomes IsSaved.
                IsSaved = _LayoutTemplatesMgr.SaveLayoutTemplate(_TemplateData);
                // The success message is shown after the call whatever value it returned; IsSaved
                // carries the actual result.
                MessageBox.Show(_LangMgr.GetStr("LayoutTemplateSaveSuccess"));
            }
            catch (Exception ex) 
            {
                // Any exception during validation, copying or saving ends here, logged under
                // btnSave_Click, and the user sees the save-failed message.
                _AppLogger.Error(ex, "btnSave_Click");
                MessageBox.Show(_LangMgr.GetStr("LayoutTemplateSaveFailed"));
            }            
        }          

        // 更改规则的字体颜色
        private void ChangeRuleFontColorBtn_Click(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                Button btn = sender as Button;
                if (btn != null)
                {
                    // The button belongs to a rule row, so its DataContext is that row's view
                    // model. A cancelled dialog leaves the color unchanged.
                    TemplatedStyleRuleViewModel vm = btn.DataContext as TemplatedStyleRuleViewModel;
                    if (vm != null)
                    {
                        // A Windows Forms color dialog is used, so the result is a
                        // System.Drawing.Color.
                        System.Windows.Forms.ColorDialog colorDialog = new System.Windows.Forms.ColorDialog();
                        if (colorDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        {
                            System.Drawing.Color selectedColor = colorDialog.Color;
                            // The alpha, red, green and blue bytes are copied one by one into a
                            // WPF color, because the two Color types are different structs.
                            vm.FontColor = new System.Windows.Media.SolidColorBrush(
                                System.Windows.Media.Color.FromArgb(selectedColor.A, selectedColor.R, selectedColor.G, selectedColor.B));
                        }
                    }
                }
            }
            catch (Exception ex) 
            {
                _AppLogger.Error(ex, "ChangeRuleFontColorBtn_Click");
            }
            
        }
        // 行高选择改变时处理
        private void RowHeightTypeCombo_SelectionChanged(System.Object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            try
            {
                ComboBox cb = sender as ComboBox;
                if (cb != null)
                {
                    // SelectedValue can be null or of another type while the combo is being set
                    // up, so the handler acts only on an EnumRowHeightType.
                    object selectedValue = cb.SelectedValue;
                    // 选中固定值或多倍行距时，允许输入行高值
                    if (selectedValue is EnumRowHeightType)
                    {
                        var selectedType = (EnumRowHeightType)selectedValue;

                        TemplatedStyleRuleViewModel vm = cb.DataContext as TemplatedStyleRuleViewModel;
                        if (vm != null)
                        {
                            // Only Fixed and SpaceMultiple take a typed value. Single, Space1pt5
                            // and SpaceDouble disable the input, and their stored RowHeightValue
                            // is kept and saved as it is.
                            vm.IsRowHeightValueEnabled = (selectedType == EnumRowHeightType.Fixed || selectedType == EnumRowHeightType.SpaceMultiple);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "RowHeightTypeCombo_SelectionChanged");
            }
            
        }

        // 设置签名图片
        private void SelectSignatureBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The filter allows only jpg, jpeg, png and gif files in a single group.
                OpenFileDialog fileDialog = new OpenFileDialog
                {
                    Filter = "all image files (*.jpg;*.jpeg;*.png;*.gif)|*.jpg;*.jpeg;*.png;*.gif"
                };

                // A cancelled dialog returns false, and the signature path is left unchanged.
                if (fileDialog.ShowDialog() == true)
                {
                    Button btn = sender as Button;
                    if (btn != null)
                    {
                        // Unlike the rule row buttons, this button's DataContext is the editor
                        // view model itself, inherited from the control.
                        LayoutTemplateEditorViewModel vm = btn.DataContext as LayoutTemplateEditorViewModel;
                        if (vm != null)
                        {
                            // Only the path is stored here. btnSave_Click checks again that the
                            // file exists when the signature is enabled.
                            vm.Signature.ImagePath = fileDialog.FileName;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Logged under SelectSignatureBtn_Click; the user sees no message.
                _AppLogger.Error(ex, "SelectSignatureBtn_Click");
            }
            
        }
    }

    // 布局模板列表卡片集合
    class LayoutTemplateCardItems: System.Collections.Generic.List<LayoutTemplateCardItem>
    {
    }
    /// <summary>
    /// 布局模板列表卡片
    /// </summary>
    public class LayoutTemplateCardItem
    {
        // 是否为默认数据，默认数据不允许修改和删除
        public bool IsDefault { get; set; }
        // 模板名称
        public string Title { get; set; }
        // 模板描述
        public string Description { get; set; }
        // 最后修改时间
        public string LastModified { get; set; }
        // 模板预览数据
        public DocLayoutTemplateBaseInfo TemplatePreviewInfo { get; set; }

        // 附加数据，例如需要传入的模板文件实体等，也可以直接访问上下文类中的数据
        public object Tag { get; set; }
    }
}
