namespace GarroZa
{
    partial class RibbonGarroZa : Microsoft.Office.Tools.Ribbon.RibbonBase
    {
        private System.ComponentModel.IContainer components = null;

        public RibbonGarroZa()
            : base(Globals.Factory.GetRibbonFactory())
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region 组件设计器生成的代码

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RibbonGarroZa));
            this.group1 = this.Factory.CreateRibbonGroup();
            this.PanelShowBtn = this.Factory.CreateRibbonButton();
            this.LoadingGroup = this.Factory.CreateRibbonGroup();
            this.RibbonLoadingBtn = this.Factory.CreateRibbonButton();
            this.tabCalnoMex = this.Factory.CreateRibbonTab();
            this.FastTypeGroup = this.Factory.CreateRibbonGroup();
            this.GenderFastTypeBtn = this.Factory.CreateRibbonButton();
            this.TickCrossFastTypeBtn = this.Factory.CreateRibbonButton();
            this.YesNoFastTypeGallery = this.Factory.CreateRibbonGallery();
            this.YesNoFastTypeBtn = this.Factory.CreateRibbonButton();
            this.PayModeFastTypeBtn = this.Factory.CreateRibbonButton();
            this.SizeFastTypeBtn = this.Factory.CreateRibbonButton();
            this.LevelRatingFastTypeBtn = this.Factory.CreateRibbonButton();
            this.NumberFormatGroup = this.Factory.CreateRibbonGroup();
            this.NormalNumberFormatSplitBtn = this.Factory.CreateRibbonSplitButton();
            this.PrefixNumberFmtBtn = this.Factory.CreateRibbonButton();
            this.SufixNumberFmtBtn = this.Factory.CreateRibbonButton();
            this.DenominatorsNumberFmtBtn = this.Factory.CreateRibbonButton();
            this.ChineseNumber1NumberFmtBtn = this.Factory.CreateRibbonButton();
            this.ChineseNumber2NumberFmtBtn = this.Factory.CreateRibbonButton();
            this.ArrowNumberFmtBtn = this.Factory.CreateRibbonButton();
            this.LatitudeNumberFmtBtn = this.Factory.CreateRibbonButton();
            this.NumberFormatBox = this.Factory.CreateRibbonBox();
            this.WanNumberFmtBtn = this.Factory.CreateRibbonButton();
            this.M2NumberFmtBtn = this.Factory.CreateRibbonButton();
            this.QianFenNumberFmtBtn = this.Factory.CreateRibbonButton();
            this.YuanNumberFmtBtn = this.Factory.CreateRibbonButton();
            this.ConvertToChineseMoneyBtn = this.Factory.CreateRibbonButton();
            this.group3 = this.Factory.CreateRibbonGroup();
            this.IncludeSpaceChkBox = this.Factory.CreateRibbonCheckBox();
            this.IncludeEnCharsChkBox = this.Factory.CreateRibbonCheckBox();
            this.IncludeNumberChkBox = this.Factory.CreateRibbonCheckBox();
            this.IncludeSymbolChkBox = this.Factory.CreateRibbonCheckBox();
            this.IncludeCNCharsChkBox = this.Factory.CreateRibbonCheckBox();
            this.ExtractRemoveTxtGallery = this.Factory.CreateRibbonGallery();
            this.ExtractStringBtn = this.Factory.CreateRibbonButton();
            this.RemoveStringBtn = this.Factory.CreateRibbonButton();
            this.group2 = this.Factory.CreateRibbonGroup();
            this.RoundSplitBtn = this.Factory.CreateRibbonSplitButton();
            this.RoundUpBtn = this.Factory.CreateRibbonButton();
            this.RoundDownBtn = this.Factory.CreateRibbonButton();
            this.RoundBankersBtn = this.Factory.CreateRibbonButton();
            this.RoundIntBtn = this.Factory.CreateRibbonButton();
            this.RoundStripIntBtn = this.Factory.CreateRibbonButton();
            this.Formula2ResultGallery = this.Factory.CreateRibbonGallery();
            this.FormulaResult2NormalBtn = this.Factory.CreateRibbonButton();
            this.FormulaResult2TextBtn = this.Factory.CreateRibbonButton();
            this.NumberAddSubSplitBtn = this.Factory.CreateRibbonSplitButton();
            this.NumberSubBtn = this.Factory.CreateRibbonButton();
            this.NumberMulBtn = this.Factory.CreateRibbonButton();
            this.NumberDivideBtn = this.Factory.CreateRibbonButton();
            this.group4 = this.Factory.CreateRibbonGroup();
            this.UserNameMenu = this.Factory.CreateRibbonMenu();
            this.MaskUserNameBtn = this.Factory.CreateRibbonButton();
            this.UserNameAlignBtn = this.Factory.CreateRibbonButton();
            this.UserNameExtractBtn = this.Factory.CreateRibbonButton();
            this.IDCardMenu = this.Factory.CreateRibbonMenu();
            this.IDCardMaskPartBtn = this.Factory.CreateRibbonButton();
            this.IDCardValidationBtn = this.Factory.CreateRibbonButton();
            this.IDCardGetBirthDayBtn = this.Factory.CreateRibbonButton();
            this.IDCardGetGenderBtn = this.Factory.CreateRibbonButton();
            this.IDCardGetAgeBtn = this.Factory.CreateRibbonButton();
            this.PhoneMenu = this.Factory.CreateRibbonMenu();
            this.FormatPhoneBtn = this.Factory.CreateRibbonButton();
            this.MaskPhoneBtn = this.Factory.CreateRibbonButton();
            this.RandomPhoneNumBtn = this.Factory.CreateRibbonButton();
            this.miscGroup = this.Factory.CreateRibbonGroup();
            this.HighLightCellToggleBtn = this.Factory.CreateRibbonSplitButton();
            this.EnableHighLightCellBtn = this.Factory.CreateRibbonButton();
            this.HighLightCellSettingBtn = this.Factory.CreateRibbonButton();
            this.OthersGroup = this.Factory.CreateRibbonGroup();
            this.ContactUsBtn = this.Factory.CreateRibbonButton();
            this.ExcelTestBtn = this.Factory.CreateRibbonButton();
            this.MnuSettingBtn = this.Factory.CreateRibbonButton();
            this.group1.SuspendLayout();
            this.LoadingGroup.SuspendLayout();
            this.tabCalnoMex.SuspendLayout();
            this.FastTypeGroup.SuspendLayout();
            this.NumberFormatGroup.SuspendLayout();
            this.NumberFormatBox.SuspendLayout();
            this.group3.SuspendLayout();
            this.group2.SuspendLayout();
            this.group4.SuspendLayout();
            this.miscGroup.SuspendLayout();
            this.OthersGroup.SuspendLayout();
            this.SuspendLayout();
            // 
            // group1
            // 
            this.group1.Items.Add(this.PanelShowBtn);
            this.group1.Name = "group1";
            // 
            // PanelShowBtn
            // 
            this.PanelShowBtn.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.PanelShowBtn.Image = global::GarroZa.Properties.CommonResources.robot;
            this.PanelShowBtn.Label = "聊天面板";
            this.PanelShowBtn.Name = "PanelShowBtn";
            this.PanelShowBtn.ShowImage = true;
            this.PanelShowBtn.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.PanelShowBtn_Click);
            // 
            // LoadingGroup
            // 
            this.LoadingGroup.Items.Add(this.RibbonLoadingBtn);
            this.LoadingGroup.Name = "LoadingGroup";
            this.LoadingGroup.Visible = false;
            // 
            // RibbonLoadingBtn
            // 
            this.RibbonLoadingBtn.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.RibbonLoadingBtn.Image = global::GarroZa.Properties.CommonResources.loading_sykblue;
            this.RibbonLoadingBtn.Label = "加载中...";
            this.RibbonLoadingBtn.Name = "RibbonLoadingBtn";
            this.RibbonLoadingBtn.ShowImage = true;
            // 
            // tabCalnoMex
            // 
            this.tabCalnoMex.Groups.Add(this.LoadingGroup);
            this.tabCalnoMex.Groups.Add(this.group1);
            this.tabCalnoMex.Groups.Add(this.FastTypeGroup);
            this.tabCalnoMex.Groups.Add(this.NumberFormatGroup);
            this.tabCalnoMex.Groups.Add(this.group3);
            this.tabCalnoMex.Groups.Add(this.group2);
            this.tabCalnoMex.Groups.Add(this.group4);
            this.tabCalnoMex.Groups.Add(this.miscGroup);
            this.tabCalnoMex.Groups.Add(this.OthersGroup);
            this.tabCalnoMex.Label = "OfficeAI";
            this.tabCalnoMex.Name = "tabCalnoMex";
            // 
            // FastTypeGroup
            // 
            this.FastTypeGroup.Items.Add(this.GenderFastTypeBtn);
            this.FastTypeGroup.Items.Add(this.TickCrossFastTypeBtn);
            this.FastTypeGroup.Items.Add(this.YesNoFastTypeGallery);
            this.FastTypeGroup.Label = "快速录入";
            this.FastTypeGroup.Name = "FastTypeGroup";
            this.FastTypeGroup.Visible = false;
            // 
            // GenderFastTypeBtn
            // 
            this.GenderFastTypeBtn.Image = ((System.Drawing.Image)(resources.GetObject("GenderFastTypeBtn.Image")));
            this.GenderFastTypeBtn.Label = "性别";
            this.GenderFastTypeBtn.Name = "GenderFastTypeBtn";
            this.GenderFastTypeBtn.ShowImage = true;
            this.GenderFastTypeBtn.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.GenderFastTypeBtn_Click);
            // 
            // TickCrossFastTypeBtn
            // 
            this.TickCrossFastTypeBtn.Image = ((System.Drawing.Image)(resources.GetObject("TickCrossFastTypeBtn.Image")));
            this.TickCrossFastTypeBtn.Label = "打勾X";
            this.TickCrossFastTypeBtn.Name = "TickCrossFastTypeBtn";
            this.TickCrossFastTypeBtn.ShowImage = true;
            this.TickCrossFastTypeBtn.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.TickCrossFastTypeBtn_Click);
            // 
            // YesNoFastTypeGallery
            // 
            this.YesNoFastTypeGallery.Buttons.Add(this.YesNoFastTypeBtn);
            this.YesNoFastTypeGallery.Buttons.Add(this.PayModeFastTypeBtn);
            this.YesNoFastTypeGallery.Buttons.Add(this.SizeFastTypeBtn);
            this.YesNoFastTypeGallery.Buttons.Add(this.LevelRatingFastTypeBtn);
            this.YesNoFastTypeGallery.Image = ((System.Drawing.Image)(resources.GetObject("YesNoFastTypeGallery.Image")));
            this.YesNoFastTypeGallery.Label = "更多";
            this.YesNoFastTypeGallery.Name = "YesNoFastTypeGallery";
            this.YesNoFastTypeGallery.ShowImage = true;
            this.YesNoFastTypeGallery.ButtonClick += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.YesNoFastTypeGallery_ButtonClick);
            // 
            // YesNoFastTypeBtn
            // 
            this.YesNoFastTypeBtn.Label = "是否";
            this.YesNoFastTypeBtn.Name = "YesNoFastTypeBtn";
            this.YesNoFastTypeBtn.Tag = "1";
            // 
            // PayModeFastTypeBtn
            // 
            this.PayModeFastTypeBtn.Label = "支付方式";
            this.PayModeFastTypeBtn.Name = "PayModeFastTypeBtn";
            this.PayModeFastTypeBtn.Tag = "2";
            // 
            // SizeFastTypeBtn
            // 
            this.SizeFastTypeBtn.Label = "尺寸";
            this.SizeFastTypeBtn.Name = "SizeFastTypeBtn";
            this.SizeFastTypeBtn.Tag = "3";
            // 
            // LevelRatingFastTypeBtn
            // 
            this.LevelRatingFastTypeBtn.Label = "评级";
            this.LevelRatingFastTypeBtn.Name = "LevelRatingFastTypeBtn";
            this.LevelRatingFastTypeBtn.Tag = "4";
            // 
            // NumberFormatGroup
            // 
            this.NumberFormatGroup.Items.Add(this.NormalNumberFormatSplitBtn);
            this.NumberFormatGroup.Items.Add(this.NumberFormatBox);
            this.NumberFormatGroup.Items.Add(this.ConvertToChineseMoneyBtn);
            this.NumberFormatGroup.Label = "格式化";
            this.NumberFormatGroup.Name = "NumberFormatGroup";
            this.NumberFormatGroup.Visible = false;
            // 
            // NormalNumberFormatSplitBtn
            // 
            this.NormalNumberFormatSplitBtn.Items.Add(this.PrefixNumberFmtBtn);
            this.NormalNumberFormatSplitBtn.Items.Add(this.SufixNumberFmtBtn);
            this.NormalNumberFormatSplitBtn.Items.Add(this.DenominatorsNumberFmtBtn);
            this.NormalNumberFormatSplitBtn.Items.Add(this.ChineseNumber1NumberFmtBtn);
            this.NormalNumberFormatSplitBtn.Items.Add(this.ChineseNumber2NumberFmtBtn);
            this.NormalNumberFormatSplitBtn.Items.Add(this.ArrowNumberFmtBtn);
            this.NormalNumberFormatSplitBtn.Items.Add(this.LatitudeNumberFmtBtn);
            this.NormalNumberFormatSplitBtn.Label = "普通号码";
            this.NormalNumberFormatSplitBtn.Name = "NormalNumberFormatSplitBtn";
            this.NormalNumberFormatSplitBtn.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.NormalNumberFormatSplitBtn_Click);
            // 
            // PrefixNumberFmtBtn
            // 
            this.PrefixNumberFmtBtn.Label = "加前缀";
            this.PrefixNumberFmtBtn.Name = "PrefixNumberFmtBtn";
            this.PrefixNumberFmtBtn.ShowImage = true;
            this.PrefixNumberFmtBtn.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.PrefixNumberFmtBtn_Click);
            // 
            // SufixNumberFmtBtn
            // 
            this.SufixNumberFmtBtn.Label = "加后缀";
            this.SufixNumberFmtBtn.Name = "SufixNumberFmtBtn";
            this.SufixNumberFmtBtn.ShowImage = true;
            this.SufixNumberFmtBtn.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.SufixNumberFmtBtn_Click);
            // 
            // DenominatorsNumberFmtBtn
            // 
            this.DenominatorsNumberFmtBtn.Label = "统一分母";
            this.DenominatorsNumberFmtBtn.Name = "DenominatorsNumberFmtBtn";
            this.DenominatorsNumberFmtBtn.ShowImage = true;
            this.DenominatorsNumberFmtBtn.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.DenominatorsNumberFmtBtn_Click);
            // 
            // ChineseNumber1NumberFmtBtn
            // 
            this.ChineseNumber1NumberFmtBtn.Label = "中文数字(一二三)";
            this.ChineseNumber1NumberFmtBtn.Name = "ChineseNumber1NumberFmtBtn";
            this.ChineseNumber1NumberFmtBtn.ShowImage = true;
            this.ChineseNumber1NumberFmtBtn.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.ChineseNumber1NumberFmtBtn_Click);
            // 
            // ChineseNumber2NumberFmtBtn
            // 
            this.ChineseNumber2NumberFmtBtn.Label = "中文数字(壹、贰、叁)";
            this.ChineseNumber2NumberFmtBtn.Name = "ChineseNumber2NumberFmtBtn";
            this.ChineseNumber2NumberFmtBtn.ShowImage = true;
            this.ChineseNumber2NumberFmtBtn.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.ChineseNumber2NumberFmtBtn_Click);
            // 
            // ArrowNumberFmtBtn
            // 
            this.ArrowNumberFmtBtn.Label = "涨跌箭头";
            this.ArrowNumberFmtBtn.Name = "ArrowNumberFmtBtn";
            this.ArrowNumberFmtBtn.ShowImage = true;
            this.ArrowNumberFmtBtn.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.ArrowNumberFmtBtn_Click);
            // 
            // LatitudeNumberFmtBtn
            // 
            this.LatitudeNumberFmtBtn.Label = "经纬度";
            this.LatitudeNumberFmtBtn.Name = "LatitudeNumberFmtBtn";
            this.LatitudeNumberFmtBtn.ShowImage = true;
            this.LatitudeNumberFmtBtn.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.LatitudeNumberFmtBtn_Click);
            // 
            // NumberFormatBox
            // 
            this.NumberFormatBox.Items.Add(this.WanNumberFmtBtn);
            this.NumberFormatBox.Items.Add(this.M2NumberFmtBtn);
            this.NumberFormatBox.Items.Add(this.QianFenNumberFmtBtn);
            this.NumberFormatBox.Items.Add(this.YuanNumberFmtBtn);
            this.NumberFormatBox.Name = "NumberFormatBox";
            // 
            // WanNumberFmtBtn
            // 
            this.WanNumberFmtBtn.Image = global::GarroZa.Properties.CommonResources.wan;
            this.WanNumberFmtBtn.Label = " ";
            this.WanNumberFmtBtn.Name = "WanNumberFmtBtn";
            this.WanNumberFmtBtn.ShowImage = true;
            this.WanNumberFmtBtn.ShowLabel = false;
            this.WanNumberFmtBtn.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.WanNumberFmtBtn_Click);
            // 
            // M2NumberFmtBtn
            // 
            this.M2NumberFmtBtn.Image = global::GarroZa.Properties.CommonResources.m2;
            this.M2NumberFmtBtn.Label = " ";
            this.M2NumberFmtBtn.Name = "M2NumberFmtBtn";
            this.M2NumberFmtBtn.ShowImage = true;
            this.M2NumberFmtBtn.ShowLabel = false;
            this.M2NumberFmtBtn.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.M2NumberFmtBtn_Click);
            // 
            // QianFenNumberFmtBtn
            // 
            this.QianFenNumberFmtBtn.Image = global::GarroZa.Properties.CommonResources.douhao;
            this.QianFenNumberFmtBtn.Label = " ";
            this.QianFenNumberFmtBtn.Name = "QianFenNumberFmtBtn";
            this.QianFenNumberFmtBtn.ShowImage = true;
            this.QianFenNumberFmtBtn.ShowLabel = false;
            this.QianFenNumberFmtBtn.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.QianFenNumberFmtBtn_Click);
            // 
            // YuanNumberFmtBtn
            // 
            this.YuanNumberFmtBtn.Image = global::GarroZa.Properties.CommonResources.yuan;
            this.YuanNumberFmtBtn.Label = " ";
            this.YuanNumberFmtBtn.Name = "YuanNumberFmtBtn";
            this.YuanNumberFmtBtn.ShowImage = true;
            this.YuanNumberFmtBtn.ShowLabel = false;
            this.YuanNumberFmtBtn.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.YuanNumberFmtBtn_Click);
            // 
            // ConvertToChineseMoneyBtn
            // 
            this.ConvertToChineseMoneyBtn.Image = global::GarroZa.Properties.CommonResources.cn_yi;
            this.ConvertToChineseMoneyBtn.Label = " ";
            this.ConvertToChineseMoneyBtn.Name = "ConvertToChineseMoneyBtn";
            this.ConvertToChineseMoneyBtn.ShowImage = true;
            this.ConvertToChineseMoneyBtn.ShowLabel = false;
            this.ConvertToChineseMoneyBtn.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.ConvertToChineseMoneyBtn_Click);
            // 
            // group3
            // 
            this.group3.Items.Add(this.IncludeSpaceChkBox);
            this.group3.Items.Add(this.IncludeEnCharsChkBox);
            this.group3.Items.Add(this.IncludeNumberChkBox);
            this.group3.Items.Add(this.IncludeSymbolChkBox);
            this.group3.Items.Add(this.IncludeCNCharsChkBox);
            this.group3.Items.Add(this.ExtractRemoveTxtGallery);
            this.group3.Label = "文本提取拆分";
            this.group3.Name = "group3";
            this.group3.Visible = false;
            // 
            // IncludeSpaceChkBox
            // 
            this.IncludeSpaceChkBox.Label = "空格";
            this.IncludeSpaceChkBox.Name = "IncludeSpaceChkBox";
            // 
            // IncludeEnCharsChkBox
            // 
            this.IncludeEnCharsChkBox.Label = "英文";
            this.IncludeEnCharsChkBox.Name = "IncludeEnCharsChkBox";
            // 
            // IncludeNumberChkBox
            // 
            this.IncludeNumberChkBox.Label = "数字";
            this.IncludeNumberChkBox.Name = "IncludeNumberChkBox";
            // 
            // IncludeSymbolChkBox
            // 
            this.IncludeSymbolChkBox.Label = "符号";
            this.IncludeSymbolChkBox.Name = "IncludeSymbolChkBox";
            // 
            // IncludeCNCharsChkBox
            // 
            this.IncludeCNCharsChkBox.Label = "中文";
            this.IncludeCNCharsChkBox.Name = "IncludeCNCharsChkBox";
            // 
            // ExtractRemoveTxtGallery
            // 
            this.ExtractRemoveTxtGallery.Buttons.Add(this.ExtractStringBtn);
            this.ExtractRemoveTxtGallery.Buttons.Add(this.RemoveStringBtn);
            this.ExtractRemoveTxtGallery.Label = "执行";
            this.ExtractRemoveTxtGallery.Name = "ExtractRemoveTxtGallery";
            this.ExtractRemoveTxtGallery.ButtonClick += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.ExtractRemoveTxtGallery_ButtonClick);
            // 
            // ExtractStringBtn
            // 
            this.ExtractStringBtn.Label = "提取";
            this.ExtractStringBtn.Name = "ExtractStringBtn";
            // 
            // RemoveStringBtn
            // 
            this.RemoveStringBtn.Label = "过滤";
            this.RemoveStringBtn.Name = "RemoveStringBtn";
            // 
            // group2
            // 
            this.group2.Items.Add(this.RoundSplitBtn);
            this.group2.Items.Add(this.Formula2ResultGallery);
            this.group2.Items.Add(this.NumberAddSubSplitBtn);
            this.group2.Label = "数值处理";
            this.group2.Name = "group2";
            this.group2.Visible = false;
            // 
            // RoundSplitBtn
            // 
            this.RoundSplitBtn.Items.Add(this.RoundUpBtn);
            this.RoundSplitBtn.Items.Add(this.RoundDownBtn);
            this.RoundSplitBtn.Items.Add(this.RoundBankersBtn);
            this.RoundSplitBtn.Items.Add(this.RoundIntBtn);
            this.RoundSplitBtn.Items.Add(this.RoundStripIntBtn);
            this.RoundSplitBtn.Label = "四舍五入";
            this.RoundSplitBtn.Name = "RoundSplitBtn";
            this.RoundSplitBtn.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.RoundSplitBtn_Click);
            // 
            // RoundUpBtn
            // 
            this.RoundUpBtn.Image = ((System.Drawing.Image)(resources.GetObject("RoundUpBtn.Image")));
            this.RoundUpBtn.Label = "向上舍入";
            this.RoundUpBtn.Name = "RoundUpBtn";
            this.RoundUpBtn.ShowImage = true;
            this.RoundUpBtn.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.RoundUpBtn_Click);
            // 
            // RoundDownBtn
            // 
            this.RoundDownBtn.Image = ((System.Drawing.Image)(resources.GetObject("RoundDownBtn.Image")));
            this.RoundDownBtn.Label = "向下舍入";
            this.RoundDownBtn.Name = "RoundDownBtn";
            this.RoundDownBtn.ShowImage = true;
            this.RoundDownBtn.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.RoundDownBtn_Click);
            // 
            // RoundBankersBtn
            // 
            this.RoundBankersBtn.Label = "四舍六入五成双";
            this.RoundBankersBtn.Name = "RoundBankersBtn";
            this.RoundBankersBtn.ShowImage = true;
            this.RoundBankersBtn.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.RoundBankersBtn_Click);
            // 
            // RoundIntBtn
            // 
            this.RoundIntBtn.Label = "四舍五入取整数";
            this.RoundIntBtn.Name = "RoundIntBtn";
            this.RoundIntBtn.ShowImage = true;
            this.RoundIntBtn.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.RoundIntBtn_Click);
            // 
            // RoundStripIntBtn
            // 
            this.RoundStripIntBtn.Label = "取小数";
            this.RoundStripIntBtn.Name = "RoundStripIntBtn";
            this.RoundStripIntBtn.ShowImage = true;
            this.RoundStripIntBtn.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.RoundStripIntBtn_Click);
            // 
            // Formula2ResultGallery
            // 
            this.Formula2ResultGallery.Buttons.Add(this.FormulaResult2NormalBtn);
            this.Formula2ResultGallery.Buttons.Add(this.FormulaResult2TextBtn);
            this.Formula2ResultGallery.Label = "保留数值";
            this.Formula2ResultGallery.Name = "Formula2ResultGallery";
            this.Formula2ResultGallery.ButtonClick += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.Formula2ResultGallery_ButtonClick);
            // 
            // FormulaResult2NormalBtn
            // 
            this.FormulaResult2NormalBtn.Label = "数值格式";
            this.FormulaResult2NormalBtn.Name = "FormulaResult2NormalBtn";
            // 
            // FormulaResult2TextBtn
            // 
            this.FormulaResult2TextBtn.Label = "文本格式";
            this.FormulaResult2TextBtn.Name = "FormulaResult2TextBtn";
            // 
            // NumberAddSubSplitBtn
            // 
            this.NumberAddSubSplitBtn.Image = ((System.Drawing.Image)(resources.GetObject("NumberAddSubSplitBtn.Image")));
            this.NumberAddSubSplitBtn.Items.Add(this.NumberSubBtn);
            this.NumberAddSubSplitBtn.Items.Add(this.NumberMulBtn);
            this.NumberAddSubSplitBtn.Items.Add(this.NumberDivideBtn);
            this.NumberAddSubSplitBtn.Label = " ";
            this.NumberAddSubSplitBtn.Name = "NumberAddSubSplitBtn";
            this.NumberAddSubSplitBtn.ShowLabel = false;
            this.NumberAddSubSplitBtn.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.NumberAddSubSplitBtn_Click);
            // 
            // NumberSubBtn
            // 
            this.NumberSubBtn.Image = ((System.Drawing.Image)(resources.GetObject("NumberSubBtn.Image")));
            this.NumberSubBtn.Label = " ";
            this.NumberSubBtn.Name = "NumberSubBtn";
            this.NumberSubBtn.ShowImage = true;
            this.NumberSubBtn.ShowLabel = false;
            this.NumberSubBtn.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.NumberSubBtn_Click);
            // 
            // NumberMulBtn
            // 
            this.NumberMulBtn.Image = ((System.Drawing.Image)(resources.GetObject("NumberMulBtn.Image")));
            this.NumberMulBtn.Label = " ";
            this.NumberMulBtn.Name = "NumberMulBtn";
            this.NumberMulBtn.ShowImage = true;
            this.NumberMulBtn.ShowLabel = false;
            this.NumberMulBtn.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.NumberMulBtn_Click);
            // 
            // NumberDivideBtn
            // 
            this.NumberDivideBtn.Image = global::GarroZa.Properties.CommonResources.div;
            this.NumberDivideBtn.Label = " ";
            this.NumberDivideBtn.Name = "NumberDivideBtn";
            this.NumberDivideBtn.ShowImage = true;
            this.NumberDivideBtn.ShowLabel = false;
            this.NumberDivideBtn.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.NumberDivideBtn_Click);
            // 
            // group4
            // 
            this.group4.Items.Add(this.UserNameMenu);
            this.group4.Items.Add(this.IDCardMenu);
            this.group4.Items.Add(this.PhoneMenu);
            this.group4.Label = "信息录入";
            this.group4.Name = "group4";
            this.group4.Visible = false;
            // 
            // UserNameMenu
            // 
            this.UserNameMenu.Image = ((System.Drawing.Image)(resources.GetObject("UserNameMenu.Image")));
            this.UserNameMenu.Items.Add(this.MaskUserNameBtn);
            this.UserNameMenu.Items.Add(this.UserNameAlignBtn);
            this.UserNameMenu.Items.Add(this.UserNameExtractBtn);
            this.UserNameMenu.Label = "姓名";
            this.UserNameMenu.Name = "UserNameMenu";
            this.UserNameMenu.ShowImage = true;
            // 
            // MaskUserNameBtn
            // 
            this.MaskUserNameBtn.Label = "部分变星";
            this.MaskUserNameBtn.Name = "MaskUserNameBtn";
            this.MaskUserNameBtn.ShowImage = true;
            this.MaskUserNameBtn.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.MaskUserNameBtn_Click);
            // 
            // UserNameAlignBtn
            // 
            this.UserNameAlignBtn.Label = "姓名对齐";
            this.UserNameAlignBtn.Name = "UserNameAlignBtn";
            this.UserNameAlignBtn.ShowImage = true;
            this.UserNameAlignBtn.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.UserNameAlignBtn_Click);
            // 
            // UserNameExtractBtn
            // 
            this.UserNameExtractBtn.Label = "姓名提取";
            this.UserNameExtractBtn.Name = "UserNameExtractBtn";
            this.UserNameExtractBtn.ShowImage = true;
            this.UserNameExtractBtn.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.UserNameExtractBtn_Click);
            // 
            // IDCardMenu
            // 
            this.IDCardMenu.Image = ((System.Drawing.Image)(resources.GetObject("IDCardMenu.Image")));
            this.IDCardMenu.Items.Add(this.IDCardMaskPartBtn);
            this.IDCardMenu.Items.Add(this.IDCardValidationBtn);
            this.IDCardMenu.Items.Add(this.IDCardGetBirthDayBtn);
            this.IDCardMenu.Items.Add(this.IDCardGetGenderBtn);
            this.IDCardMenu.Items.Add(this.IDCardGetAgeBtn);
            this.IDCardMenu.Label = "身份证";
            this.IDCardMenu.Name = "IDCardMenu";
            this.IDCardMenu.ShowImage = true;
            // 
            // IDCardMaskPartBtn
            // 
            this.IDCardMaskPartBtn.Label = "部分变星(*)";
            this.IDCardMaskPartBtn.Name = "IDCardMaskPartBtn";
            this.IDCardMaskPartBtn.ShowImage = true;
            this.IDCardMaskPartBtn.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.IDCardMaskPartBtn_Click);
            // 
            // IDCardValidationBtn
            // 
            this.IDCardValidationBtn.Label = "校验号码";
            this.IDCardValidationBtn.Name = "IDCardValidationBtn";
            this.IDCardValidationBtn.ShowImage = true;
            this.IDCardValidationBtn.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.IDCardValidationBtn_Click);
            // 
            // IDCardGetBirthDayBtn
            // 
            this.IDCardGetBirthDayBtn.Label = "取出生日期";
            this.IDCardGetBirthDayBtn.Name = "IDCardGetBirthDayBtn";
            this.IDCardGetBirthDayBtn.ShowImage = true;
            this.IDCardGetBirthDayBtn.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.IDCardGetBirthDayBtn_Click);
            // 
            // IDCardGetGenderBtn
            // 
            this.IDCardGetGenderBtn.Label = "取性别";
            this.IDCardGetGenderBtn.Name = "IDCardGetGenderBtn";
            this.IDCardGetGenderBtn.ShowImage = true;
            this.IDCardGetGenderBtn.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.IDCardGetGenderBtn_Click);
            // 
            // IDCardGetAgeBtn
            // 
            this.IDCardGetAgeBtn.Label = "获取年龄";
            this.IDCardGetAgeBtn.Name = "IDCardGetAgeBtn";
            this.IDCardGetAgeBtn.ShowImage = true;
            this.IDCardGetAgeBtn.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.IDCardGetAgeBtn_Click);
            // 
            // PhoneMenu
            // 
            this.PhoneMenu.Image = ((System.Drawing.Image)(resources.GetObject("PhoneMenu.Image")));
            this.PhoneMenu.Items.Add(this.FormatPhoneBtn);
            this.PhoneMenu.Items.Add(this.MaskPhoneBtn);
            this.PhoneMenu.Items.Add(this.RandomPhoneNumBtn);
            this.PhoneMenu.Label = "手机号";
            this.PhoneMenu.Name = "PhoneMenu";
            this.PhoneMenu.ShowImage = true;
            // 
            // FormatPhoneBtn
            // 
            this.FormatPhoneBtn.Label = "分段显示";
            this.FormatPhoneBtn.Name = "FormatPhoneBtn";
            this.FormatPhoneBtn.ShowImage = true;
            this.FormatPhoneBtn.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.FormatPhoneBtn_Click);
            // 
            // MaskPhoneBtn
            // 
            this.MaskPhoneBtn.Label = "部分变星(*)";
            this.MaskPhoneBtn.Name = "MaskPhoneBtn";
            this.MaskPhoneBtn.ShowImage = true;
            this.MaskPhoneBtn.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.MaskPhoneBtn_Click);
            // 
            // RandomPhoneNumBtn
            // 
            this.RandomPhoneNumBtn.Label = "随机生成";
            this.RandomPhoneNumBtn.Name = "RandomPhoneNumBtn";
            this.RandomPhoneNumBtn.ShowImage = true;
            this.RandomPhoneNumBtn.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.RandomPhoneNumBtn_Click);
            // 
            // miscGroup
            // 
            this.miscGroup.Items.Add(this.HighLightCellToggleBtn);
            this.miscGroup.Label = "视图";
            this.miscGroup.Name = "miscGroup";
            // 
            // HighLightCellToggleBtn
            // 
            this.HighLightCellToggleBtn.ButtonType = Microsoft.Office.Tools.Ribbon.RibbonButtonType.ToggleButton;
            this.HighLightCellToggleBtn.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.HighLightCellToggleBtn.Image = global::GarroZa.Properties.CommonResources.focus;
            this.HighLightCellToggleBtn.Items.Add(this.EnableHighLightCellBtn);
            this.HighLightCellToggleBtn.Items.Add(this.HighLightCellSettingBtn);
            this.HighLightCellToggleBtn.Label = "聚光灯";
            this.HighLightCellToggleBtn.Name = "HighLightCellToggleBtn";
            this.HighLightCellToggleBtn.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.HighlightCellToggleBtn_Click);
            // 
            // EnableHighLightCellBtn
            // 
            this.EnableHighLightCellBtn.Label = "开启";
            this.EnableHighLightCellBtn.Name = "EnableHighLightCellBtn";
            this.EnableHighLightCellBtn.ShowImage = true;
            this.EnableHighLightCellBtn.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.EnableHighLightCellBtn_Click);
            // 
            // HighLightCellSettingBtn
            // 
            this.HighLightCellSettingBtn.Label = "设置";
            this.HighLightCellSettingBtn.Name = "HighLightCellSettingBtn";
            this.HighLightCellSettingBtn.ShowImage = true;
            this.HighLightCellSettingBtn.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.HighLightCellSettingBtn_Click);
            // 
            // OthersGroup
            // 
            this.OthersGroup.Items.Add(this.ContactUsBtn);
            this.OthersGroup.Items.Add(this.ExcelTestBtn);
            this.OthersGroup.Items.Add(this.MnuSettingBtn);
            this.OthersGroup.Label = "杂项";
            this.OthersGroup.Name = "OthersGroup";
            // 
            // ContactUsBtn
            // 
            this.ContactUsBtn.Image = global::GarroZa.Properties.CommonResources.contact;
            this.ContactUsBtn.Label = "联系我们";
            this.ContactUsBtn.Name = "ContactUsBtn";
            this.ContactUsBtn.ShowImage = true;
            this.ContactUsBtn.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.ContactUsBtn_Click);
            // 
            // ExcelTestBtn
            // 
            this.ExcelTestBtn.Image = global::GarroZa.Properties.CommonResources.help;
            this.ExcelTestBtn.Label = "test_button";
            this.ExcelTestBtn.Name = "ExcelTestBtn";
            this.ExcelTestBtn.ShowImage = true;
            this.ExcelTestBtn.Visible = false;
            this.ExcelTestBtn.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.ExcelTestBtn_Click);
            // 
            // MnuSettingBtn
            // 
            this.MnuSettingBtn.Image = global::GarroZa.Properties.CommonResources.setting;
            this.MnuSettingBtn.Label = "Setting";
            this.MnuSettingBtn.Name = "MnuSettingBtn";
            this.MnuSettingBtn.ShowImage = true;
            this.MnuSettingBtn.Visible = false;
            this.MnuSettingBtn.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.MnuSettingBtn_Click);
            // 
            // RibbonGarroZa
            // 
            this.Name = "RibbonGarroZa";
            this.RibbonType = "Microsoft.Excel.Workbook";
            this.Tabs.Add(this.tabCalnoMex);
            this.Load += new Microsoft.Office.Tools.Ribbon.RibbonUIEventHandler(this.RibbonGarroZa_Load);
            this.group1.ResumeLayout(false);
            this.group1.PerformLayout();
            this.LoadingGroup.ResumeLayout(false);
            this.LoadingGroup.PerformLayout();
            this.tabCalnoMex.ResumeLayout(false);
            this.tabCalnoMex.PerformLayout();
            this.FastTypeGroup.ResumeLayout(false);
            this.FastTypeGroup.PerformLayout();
            this.NumberFormatGroup.ResumeLayout(false);
            this.NumberFormatGroup.PerformLayout();
            this.NumberFormatBox.ResumeLayout(false);
            this.NumberFormatBox.PerformLayout();
            this.group3.ResumeLayout(false);
            this.group3.PerformLayout();
            this.group2.ResumeLayout(false);
            this.group2.PerformLayout();
            this.group4.ResumeLayout(false);
            this.group4.PerformLayout();
            this.miscGroup.ResumeLayout(false);
            this.miscGroup.PerformLayout();
            this.OthersGroup.ResumeLayout(false);
            this.OthersGroup.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        internal Microsoft.Office.Tools.Ribbon.RibbonGroup group1;
        internal Microsoft.Office.Tools.Ribbon.RibbonGroup LoadingGroup;
        internal Microsoft.Office.Tools.Ribbon.RibbonTab tabCalnoMex;
        internal Microsoft.Office.Tools.Ribbon.RibbonGroup miscGroup;
        internal Microsoft.Office.Tools.Ribbon.RibbonGroup FastTypeGroup;
        internal Microsoft.Office.Tools.Ribbon.RibbonGallery YesNoFastTypeGallery;
        internal Microsoft.Office.Tools.Ribbon.RibbonGroup group2;
        internal Microsoft.Office.Tools.Ribbon.RibbonGroup group3;
        internal Microsoft.Office.Tools.Ribbon.RibbonCheckBox IncludeEnCharsChkBox;
        internal Microsoft.Office.Tools.Ribbon.RibbonCheckBox IncludeSpaceChkBox;
        internal Microsoft.Office.Tools.Ribbon.RibbonCheckBox IncludeNumberChkBox;
        internal Microsoft.Office.Tools.Ribbon.RibbonCheckBox IncludeSymbolChkBox;
        internal Microsoft.Office.Tools.Ribbon.RibbonGroup group4;
        internal Microsoft.Office.Tools.Ribbon.RibbonCheckBox IncludeCNCharsChkBox;
        internal Microsoft.Office.Tools.Ribbon.RibbonGallery ExtractRemoveTxtGallery;
        internal Microsoft.Office.Tools.Ribbon.RibbonGroup OthersGroup;
        internal Microsoft.Office.Tools.Ribbon.RibbonGallery Formula2ResultGallery;
        internal Microsoft.Office.Tools.Ribbon.RibbonMenu UserNameMenu;
        internal Microsoft.Office.Tools.Ribbon.RibbonMenu IDCardMenu;
        internal Microsoft.Office.Tools.Ribbon.RibbonMenu PhoneMenu;
        internal Microsoft.Office.Tools.Ribbon.RibbonGroup NumberFormatGroup;
        internal Microsoft.Office.Tools.Ribbon.RibbonBox NumberFormatBox;
    }
}
