/*
 * Builds and drives an Excel ribbon tab whose buttons and menus hand work to the add-in object and
 * its helper services. InitializeComponent creates every control through the ribbon factory and
 * wires its click handler. The Load event only captures the add-in. InitRibbon must run afterwards
 * to cache the Excel application, the app context and the logger, and then swap the designer's
 * built-in labels for resource strings. Most handlers forward a fixed enum and arguments to the
 * add-in's Excel functions, while a few open a form, the side panel or a temp copy of an example
 * workbook.
 */
namespace GarroZa
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Drawing;
    using System.IO;
    using System.Reflection;
    using GarroZa.Properties;
    using GarroZa.WinFormUI;
    using Microsoft.Office.Interop.Excel;
    using Microsoft.Office.Tools.Ribbon;
    using CyroTra;
    using CyroTra.Controls;
    using CyroTra.Services;
    using CyroTra.WinFormUI;
    using Serilog;
    using Common = CyroTra.Common;

    public partial class RibbonGarroZaV2 : RibbonBase
    {
        /// <summary>
        /// The base constructor takes the factory from Globals, and InitializeComponent uses
        /// this.Factory to create each control, so it can only run after the base call has supplied
        /// the factory.
        /// </summary>
        public RibbonGarroZaV2()
            : base(Globals.Factory.GetRibbonFactory())
        {
            InitializeComponent();
        }

        /// <summary>
        /// Assigned on Load and again by InitRibbon if still null. Every click handler dereferences
        /// it without a check.
        /// </summary>
        private ThisAddIn MyThisAddin;
        /// <summary>
        /// This field and the next two are filled only by InitRibbon. Handlers that open forms or
        /// files read them directly, so InitRibbon has to have run before those buttons are
        /// clicked.
        /// </summary>
        private AppBaseCtx _AppCtx { get; set; }
        private ILogger _AppLogger;
        private Application _ExcelApp;

        /// <summary>
        /// Holds designer-owned components. Dispose releases it only when it is non-null.
        /// </summary>
        private IContainer components;
        internal RibbonTab tabHyOfficeAI;
        internal RibbonGroup mainGroup;
        internal RibbonGroup settingsGroup;
        internal RibbonGroup robotGroup;
        internal RibbonGallery YesNoFastTypeGallery;
        internal RibbonGroup LoadingGroup;
        internal RibbonGroup OtherGroup;

        /// <summary>
        /// Captures the add-in only. Services are fetched later in InitRibbon, because the add-in's
        /// service provider is read from there rather than here.
        /// </summary>
        private void RibbonGarroZaV2_Load(object sender, RibbonUIEventArgs e)
        {
            MyThisAddin = Globals.ThisAddIn;
        }

        /// <summary>
        /// The order matters: the add-in reference comes first, then the application, context and
        /// logger taken from it, and only then the labels. LoadRibbonLang logs through _AppLogger
        /// without a null check, so the logger must already be assigned. If an exception is thrown
        /// before the logger is set, the null-conditional calls log nothing. The debug line is
        /// written whether or not setup succeeded.
        /// </summary>
        public void InitRibbon()
        {
            try
            {
                if (MyThisAddin == null)
                {
                    MyThisAddin = Globals.ThisAddIn;
                }
                _ExcelApp = MyThisAddin.Application;
                _AppCtx = MyThisAddin.AppServiceProvider.AppCtx;
                _AppLogger = MyThisAddin.AppServiceProvider.AppCtx.AppLogger;

                LoadRibbonLang();
                InitRibbonGroupControls();
            }

            catch (Exception ex)
            {
                _AppLogger?.Error(ex, "InitRibbon error");
            }

            _AppLogger?.Debug("Ribbon1 is loaded");
        }

        /// <summary>
        /// Enabled is set by reflection because the loop sees items only as the RibbonControl base
        /// type. An item with no Enabled property is skipped by the null-conditional. Only the
        /// direct items of each group are touched, so buttons nested inside menus such as
        /// ToolsetBtn keep their own state. Any exception goes to the console, not to the logger.
        /// </summary>
        private void SetRibbonSubControlState(bool state)
        {
            try
            {
                // Walk every group/item in every tab and toggle their "Enabled" property.
                foreach (RibbonTab tab in this.Tabs)
                {
                    foreach (RibbonGroup group in tab.Groups)
                    {
                        foreach (RibbonControl item in group.Items)
                        {
                            item.GetType().GetProperty("Enabled")?.SetValue(item, state);
                        }
                    }
                }

                // Loading indicator is the opposite state: visible while disabled.
                this.LoadingGroup.Visible = !state;
                this.RibbonLoadingBtn.Enabled = !state;
            }

            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }


        /// <summary>
        /// Hides the test button again at runtime, in addition to the Visible = false already set
        /// in InitializeComponent.
        /// </summary>
        private void InitRibbonGroupControls()
        {
            ExcelTestBtn.Visible = false;
        }

        /// <summary>
        /// Replaces the Chinese text that InitializeComponent assigned with strings from Resources,
        /// so the resource culture decides what the user sees. EnableHighLightCellBtn is not
        /// relabelled here. Its label is set by the highlight toggle handler instead. Any failure
        /// is logged and the remaining labels keep their designer text.
        /// </summary>
        private void LoadRibbonLang()
        {
            try
            {
                PanelShowBtn.Label = Resources.ShowPanelBtnLabel;
                ToolsetBtn.Label = Resources.RibbonToolbox;
                FastTypeGroup.Label = Resources.FastTypeGroup;
                GenderFastTypeBtn.Label = Resources.GenderFastTypeBtn;
                TickCrossFastTypeBtn.Label = Resources.TickCrossFastTypeBtn;
                YesNoFastTypeBtn.Label = Resources.YesNoFastTypeGallery;
                PayModeFastTypeBtn.Label = Resources.RibbonFastTypePayment;
                SizeFastTypeBtn.Label = Resources.RibbonFastTypeSize;
                LevelRatingFastTypeBtn.Label = Resources.RibbonFastTypeLevelRating;
                ExtractRemoveTxtBtn.Label = Resources.RibbonExtractFilter;
                BatchCalculation.Label = Resources.RibbonBatchCalc;
                NumberAddBtn.Label = Resources.OperationAdd;
                NumberSubBtn.Label = Resources.OperationSubtract;
                NumberMulBtn.Label = Resources.OperationMultiply;
                NumberDivideBtn.Label = Resources.OperationDivide;
                RoundSplitBtn.Label = Resources.RibbonRoundingBox;
                RoundUpBtn.Label = Resources.RibbonRoundUp;
                RoundDownBtn.Label = Resources.RibbonRoundDown;
                RoundBankersBtn.Label = Resources.RibbonBankersRounding;
                RoundIntBtn.Label = Resources.RibbonRoundInt;
                RoundStripIntBtn.Label = Resources.RibbonRoundDecimal;
                NormalNumberFormatSplitBtn.Label = Resources.RibbonNumFmtBox;
                PrefixNumberFmtBtn.Label = Resources.RibbonNumFmtPrefix;
                SufixNumberFmtBtn.Label = Resources.RibbonNumFmtSuffix;
                DenominatorsNumberFmtBtn.Label = Resources.RibbonNumFmtDenominators;
                ChineseNumber1NumberFmtBtn.Label = Resources.RibbonNumFmtCNNum1;
                ChineseNumber2NumberFmtBtn.Label = Resources.RibbonNumFmtCNNum2;
                ArrowNumberFmtBtn.Label = Resources.RibbonNumFmtArrow;
                LatitudeNumberFmtBtn.Label = Resources.RibbonNumFmtLatitude;
                FormulaResult2NormalBtn.Label = Resources.RibbonNumFmt2Normal;
                FormulaResult2TextBtn.Label = Resources.RibbonNumFmt2Text;
                NumberFormatBox.Label = Resources.RibbonCurrencyFmtBox;
                WanNumberFmtBtn.Label = Resources.RibbonCurrencyFmtCNWan;
                M2NumberFmtBtn.Label = Resources.RibbonCurrencyFmtArea;
                QianFenNumberFmtBtn.Label = Resources.RibbonCurrencyFmtDecimal;
                YuanNumberFmtBtn.Label = Resources.RibbonCurrencyFmtCNYuan;
                ConvertToChineseMoneyBtn.Label = Resources.RibbonCurrencyFmtCNUpper;
                UserNameMenu.Label = Resources.RibbonCNNameFmtBox;
                MaskUserNameBtn.Label = Resources.RibbonCNNameFmtMaskPart;
                UserNameAlignBtn.Label = Resources.RibbonCNNameFmtAlign;
                UserNameExtractBtn.Label = Resources.RibbonCNNameFmtExtract;
                IDCardMenu.Label = Resources.RibbonCNIDCardFmtBox;
                IDCardMaskPartBtn.Label = Resources.RibbonCNIDCardFmtMaskPart;
                IDCardValidationBtn.Label = Resources.RibbonCNIDCardFmtCheck;
                IDCardGetBirthDayBtn.Label = Resources.RibbonCNIDCardFmtGetBirthdate;
                IDCardGetGenderBtn.Label = Resources.RibbonCNIDCardFmtGetGender;
                IDCardGetAgeBtn.Label = Resources.RibbonCNIDCardFmtGetAge;
                PhoneMenu.Label = Resources.RibbonCNPhoneFmtBox;
                MaskPhoneBtn.Label = Resources.RibbonCNPhoneFmtMaskPart;
                FormatPhoneBtn.Label = Resources.RibbonCNPhoneFmtSegmentDisplay;
                RandomPhoneNumBtn.Label = Resources.RibbonCNPhoneFmtRandom;
                HighLightCellToggleBtn.Label = Resources.RibbonHighLightCellBox;
                EnableHighLightCellBtn.Label = Resources.RibbonHighLightCellSwitch;
                HighLightCellSettingBtn.Label = Resources.RibbonHighLightCellSetting;
                SettingsBtn.Label = Resources.RibbonSettings;
                About.Label = Resources.RibbonAbout;
                ExampleBtn.Label = Resources.RibbonExample;
            }

            catch (Exception ex)
            {
                _AppLogger.Error(ex, "load ribbon language failed");
            }
        }

        /// <summary>
        /// The lock on this instance makes concurrent clicks take turns. IsOnlyActiveOnce is set
        /// before the pane call so the add-in sees the flag when it initialises and shows the pane.
        /// </summary>
        private void PanelShowBtn_Click(object sender, RibbonControlEventArgs e)
        {
            lock (this)
            {
                this.MyThisAddin.IsOnlyActiveOnce = true;
                this.MyThisAddin.InitAndShowHideItemCustomPane(true);
            }
        }

        private void HighlightCellToggleBtn_Click(object sender, RibbonControlEventArgs e)
        {
            // Clicking the toggle button flips the Checked state first
            // then call the function
            this.MyThisAddin.SetHighlightStatus(this.HighLightCellToggleBtn.Checked);

            // The sub-button label names the action a click would take next. When highlighting is
            // on (Checked), it offers Disable, and when off it offers Enable.
            if (this.HighLightCellToggleBtn.Checked)
            {
                this.EnableHighLightCellBtn.Label = Resources.Disable;
            }
            else
            {
                this.EnableHighLightCellBtn.Label = Resources.Enable;
            }
        }



        /// <summary>
        /// Key "1" maps to the first label and "2" to the second. The dialog receives this map with
        /// the NumberFormatLocal data type.
        /// </summary>
        private void GenderFastTypeBtn_Click(object sender, RibbonControlEventArgs e)
        {
            Dictionary<string, string> fastTypeKeyValues = new Dictionary<string, string>
            {
                { "1", "男" },
                { "2", "女" }
            };
            ShowFastTypeDlg("TypeGender", EnumFastTypeDataType.NumberFormatLocal, fastTypeKeyValues);
        }

        /// <summary>
        /// Same two-key shape as the gender entry, with tick and cross as the values, also using
        /// NumberFormatLocal.
        /// </summary>
        private void TickCrossFastTypeBtn_Click(object sender, RibbonControlEventArgs e)
        {
            Dictionary<string, string> fastTypeKeyValues = new Dictionary<string, string>
            {
                { "1", "√" },
                { "2", "×" }
            };
            ShowFastTypeDlg("TypeTickCross", EnumFastTypeDataType.NumberFormatLocal, fastTypeKeyValues);
        }

        /// <summary>
        /// Every call builds a new FormFastType that shares the Excel application, the app context
        /// and the add-in's range helper. Show keeps the form modeless, so Excel and the ribbon
        /// stay usable while it is open, and each click can open another instance.
        /// </summary>
        private void ShowFastTypeDlg(string typeName, EnumFastTypeDataType dataType, Dictionary<string, string> fastTypeDict)
        {
            FormFastType dlg = new FormFastType(this._ExcelApp, this._AppCtx, this.MyThisAddin.MyRangeHelper, new FastTypeParamsDlgContext
            {
                Args = fastTypeDict,
                DataType = dataType,
                TypeName = typeName
            });
            dlg.Show();
        }

        /// <summary>
        /// Shared by four buttons that are told apart by the string Tag set in InitializeComponent.
        /// For example, PayModeFastTypeBtn has Tag "2", which fills keys "1" to "6" and sends
        /// "TypePayMode" with FieldValidation. Tag "1" alone uses NumberFormatLocal.
        /// </summary>
        private void YesNoFastTypeGallery_ButtonClick(object sender, RibbonControlEventArgs e)
        {
            Dictionary<string, string> fastTypeKeyValues = new Dictionary<string, string>();

            string typeName = "";
            RibbonButton galleryBtn = sender as RibbonButton;
            // A sender that is not a RibbonButton, or a button without a Tag, ends the handler
            // with no dialog.
            if (galleryBtn == null)
            {
                return;
            }
            if (galleryBtn.Tag == null)
            {
                return;
            }

            string bntTag = galleryBtn.Tag.ToString();

            EnumFastTypeDataType fastTtpeDataType = EnumFastTypeDataType.None;

            switch (bntTag)
            {
                case "1":
                    fastTypeKeyValues.Add("1", "是");
                    fastTypeKeyValues.Add("2", "否");
                    typeName = "TypeYesNo";
                    fastTtpeDataType = EnumFastTypeDataType.NumberFormatLocal;
                    break;

                case "2":
                    fastTypeKeyValues.Add("1", "现金");
                    fastTypeKeyValues.Add("2", "信用卡");
                    fastTypeKeyValues.Add("3", "借记卡");
                    fastTypeKeyValues.Add("4", "支付宝");
                    fastTypeKeyValues.Add("5", "微信支付");
                    fastTypeKeyValues.Add("6", "其它");
                    typeName = "TypePayMode";
                    fastTtpeDataType = EnumFastTypeDataType.FieldValidation;
                    break;

                case "3":
                    fastTypeKeyValues.Add("1", "S");
                    fastTypeKeyValues.Add("2", "M");
                    fastTypeKeyValues.Add("3", "L");
                    fastTypeKeyValues.Add("4", "XL");
                    typeName = "TypeSize";
                    fastTtpeDataType = EnumFastTypeDataType.FieldValidation;
                    break;

                case "4":
                    fastTypeKeyValues.Add("1", "初级");
                    fastTypeKeyValues.Add("2", "中级");
                    fastTypeKeyValues.Add("3", "高级");
                    typeName = "TypeLevelRating";
                    fastTtpeDataType = EnumFastTypeDataType.FieldValidation;
                    break;

                // Any unrecognised tag leaves typeName empty, and the check below then skips the
                // dialog.
                default:
                    typeName = string.Empty;
                    break;
            }

            if (typeName != string.Empty)
            {
                ShowFastTypeDlg(typeName, fastTtpeDataType, fastTypeKeyValues);
            }
        }

        /// <summary>
        /// Works like ShowFastTypeDlg but also passes the add-in's Excel function set and a fresh,
        /// empty context. Show keeps it modeless.
        /// </summary>
        private void ShowExtractRemoverDlg()
        {
            FrmExtractRemover dlg = new FrmExtractRemover(this._ExcelApp, this._AppCtx, this.MyThisAddin.MyRangeHelper, this.MyThisAddin.MyExcelFuncs, new ExtractRemoverDlgContext());
            dlg.Show();
        }

        private void ExtractRemoveTxtGallery_ButtonClick(object sender, RibbonControlEventArgs e)
        {
            this.ShowExtractRemoverDlg();
        }

        /// <summary>
        /// The split button's main face rounds half-up to 0 decimal places, as its label says.
        /// Half-even rounding is offered separately by the Bankers entry.
        /// </summary>
        private void RoundSplitBtn_Click(object sender, RibbonControlEventArgs e)
        {
            this.MyThisAddin.MyExcelFuncs.Rounding(EnumRoundingMode.RoundHalfUp, 0);
        }

        private void RoundUpBtn_Click(object sender, RibbonControlEventArgs e)
        {
            this.MyThisAddin.MyExcelFuncs.Rounding(EnumRoundingMode.RoundUp, 0);
        }

        private void RoundDownBtn_Click(object sender, RibbonControlEventArgs e)
        {
            this.MyThisAddin.MyExcelFuncs.Rounding(EnumRoundingMode.RoundDown, 0);
        }

        private void RoundBankersBtn_Click(object sender, RibbonControlEventArgs e)
        {
            this.MyThisAddin.MyExcelFuncs.Rounding(EnumRoundingMode.RoundBankers, 0);
        }

        /// <summary>
        /// This handler and the next pass -1 as the second argument, where the other rounding
        /// buttons pass 0.
        /// </summary>
        private void RoundIntBtn_Click(object sender, RibbonControlEventArgs e)
        {
            this.MyThisAddin.MyExcelFuncs.Rounding(EnumRoundingMode.RoundInt, -1);
        }

        private void RoundStripIntBtn_Click(object sender, RibbonControlEventArgs e)
        {
            this.MyThisAddin.MyExcelFuncs.Rounding(EnumRoundingMode.RoundStripInt, -1);
        }


        /// <summary>
        /// The handler has an empty body. Its button is hidden both by the designer and by
        /// InitRibbonGroupControls.
        /// </summary>
        private void ExcelTestBtn_Click(object sender, RibbonControlEventArgs e)
        {
        }


        /// <summary>
        /// All four batch-arithmetic buttons pass 0 as the second argument and differ only in the
        /// operation enum.
        /// </summary>
        private void NumberAddBtn_Click(object sender, RibbonControlEventArgs e)
        {
            this.MyThisAddin.MyExcelFuncs.CellsOperation(EnumCellsOperationType.Add, 0);
        }

        private void NumberSubBtn_Click(object sender, RibbonControlEventArgs e)
        {
            this.MyThisAddin.MyExcelFuncs.CellsOperation(EnumCellsOperationType.Subtract, 0);
        }

        private void NumberMulBtn_Click(object sender, RibbonControlEventArgs e)
        {
            this.MyThisAddin.MyExcelFuncs.CellsOperation(EnumCellsOperationType.Multiply, 0);
        }

        private void NumberDivideBtn_Click(object sender, RibbonControlEventArgs e)
        {
            this.MyThisAddin.MyExcelFuncs.CellsOperation(EnumCellsOperationType.Divide, 0);
        }

        /// <summary>
        /// The mode is chosen by comparing the control's Name with the strings assigned in
        /// InitializeComponent. Renaming either button without changing these literals leaves mode
        /// at None, and the handler then returns without doing anything.
        /// </summary>
        private void Formula2ResultGallery_ButtonClick(object sender, RibbonControlEventArgs e)
        {
            RibbonButton btn = sender as RibbonButton;
            EnumFormulaResultFormat mode = EnumFormulaResultFormat.None;
            if (btn.Name == "FormulaResult2TextBtn")
            {
                mode = EnumFormulaResultFormat.Text;
            }
            else if (btn.Name == "FormulaResult2NormalBtn")
            {
                mode = EnumFormulaResultFormat.Normal;
            }
            if (mode == EnumFormulaResultFormat.None)
            {
                return;
            }
            this.MyThisAddin.MyExcelFuncs.FormulaResultConvertFormat(mode);
        }

        private void MaskUserNameBtn_Click(object sender, RibbonControlEventArgs e)
        {
            // The AskUserSelect value hands the choice of masking style to the Excel function.
            this.MyThisAddin.MyExcelFuncs.UserNameMasking(EnumMaskUserNameType.AskUserSelect);
        }

        private void UserNameAlignBtn_Click(object sender, RibbonControlEventArgs e)
        {
            this.MyThisAddin.MyExcelFuncs.UserNameAlign();
        }

        private void UserNameExtractBtn_Click(object sender, RibbonControlEventArgs e)
        {
            // Called with an empty string and null as its two arguments.
            this.MyThisAddin.MyExcelFuncs.ExtractUserNames(string.Empty, null);
        }

        private void IDCardMaskPartBtn_Click(object sender, RibbonControlEventArgs e)
        {
            this.MyThisAddin.MyExcelFuncs.IDCardMasking(EnumMaskIDCardType.None);
        }

        private void IDCardGetBirthDayBtn_Click(object sender, RibbonControlEventArgs e)
        {
            this.MyThisAddin.MyExcelFuncs.FuncIDCardExtractInfo(EnumIDCardOperationType.GetBirthday);
        }

        private void IDCardGetGenderBtn_Click(object sender, RibbonControlEventArgs e)
        {
            this.MyThisAddin.MyExcelFuncs.FuncIDCardExtractInfo(EnumIDCardOperationType.GetGender);
        }

        private void IDCardGetAgeBtn_Click(object sender, RibbonControlEventArgs e)
        {
            MyThisAddin.MyExcelFuncs.FuncIDCardExtractInfo(EnumIDCardOperationType.GetAge);
        }

        private void IDCardValidationBtn_Click(object sender, RibbonControlEventArgs e)
        {
            MyThisAddin.MyExcelFuncs.IDCardValidation();
        }

        private void FormatPhoneBtn_Click(object sender, RibbonControlEventArgs e)
        {
            // "-" is passed as the separator argument.
            MyThisAddin.MyExcelFuncs.FormatPhoneNum("-");
        }

        private void MaskPhoneBtn_Click(object sender, RibbonControlEventArgs e)
        {
            MyThisAddin.MyExcelFuncs.PhoneNumMasking();
        }

        private void RandomPhoneNumBtn_Click(object sender, RibbonControlEventArgs e)
        {
            MyThisAddin.MyExcelFuncs.GenerateRandomPhoneNumber(0);
        }

        /// <summary>
        /// ShowDialog keeps the About form modal, so the ribbon waits until it closes. The form
        /// receives the context, the logger and the context's current language.
        /// </summary>
        private void ContactUsBtn_Click(object sender, RibbonControlEventArgs e)
        {
            FormAbout frmAbout = new FormAbout(this._AppCtx, this._AppLogger, this._AppCtx.AppLanguage);
            frmAbout.ShowDialog();
        }


        /// <summary>
        /// Opens the AI panel on the Settings navigation page and queues one panel function,
        /// SettingsPage_SelectPage, whose "page_index" argument selects the AiChat settings page.
        /// The text fields are empty and HasContent is false, so no chat content is sent along.
        /// </summary>
        private void MnuSettingBtn_Click(object sender, RibbonControlEventArgs e)
        {
            MyThisAddin.ActiveWorkbookFuncIdChatSendtoAIPanel(new FuncIdChatSendToAIPanelArgs()
            {
                NavPageIdx = EnumNavPageIdx.Settings,
                ChatFuncId = FUNCTION_ID.OpenSettings,
                SystemTipText = "",
                HasContent = false,
                Content = "",
                ChatInputText = "",
                InvokeAIPanelFunctions = new List<AiPanelFunctionDefine>()
                {
                    new AiPanelFunctionDefine()
                    {
                        FuncId = AIPanel_FUNCTION_ID.SettingsPage_SelectPage,
                        Args = new Dictionary<string, FuncArgFields>()
                        {
                            {
                                "page_index", new FuncArgFields()
                                {
                                    ArgValue = EnumSettingPageIdx.AiChat
                                }
                            }
                        }
                    }
                }
            });
        }

        private void WhatCanIDoBtn_Click(object sender, RibbonControlEventArgs e)
        {
            try
            {
                // Random.Next has an exclusive upper bound, so rndNum is 1 to 4. For example, 3
                // looks up the resource key "FuncWhatCanIDoTip3". Only the stack trace is logged
                // on failure.
                int rndNum = new Random().Next(1, 5);
                string tipCnt = Resources.ResourceManager.GetString($"FuncWhatCanIDoTip{rndNum}");
                System.Windows.Forms.MessageBox.Show(tipCnt);
            }

            catch (Exception ex)
            {
                _AppLogger.Error(ex.StackTrace);
            }
        }

        private void FormulasChatQABtn_Click(object sender, RibbonControlEventArgs e)
        {
            this.MyThisAddin.ShowFormulasChatQAWindow();
        }

        private void WanNumberFmtBtn_Click(object sender, RibbonControlEventArgs e)
        {
            // Passes EnumNumberFormatType.None, null, and then 2, 2 and 1 as the remaining
            // arguments.
            this.MyThisAddin.MyExcelFuncs.BigWanNumberFormatLocal(EnumNumberFormatType.None, null, 2, 2, 1);
        }

        private void QianFenNumberFmtBtn_Click(object sender, RibbonControlEventArgs e)
        {
            this.MyThisAddin.MyExcelFuncs.DecimalNumberFormatLocal(EnumNumberFormatType.QianFen);
        }

        private void YuanNumberFmtBtn_Click(object sender, RibbonControlEventArgs e)
        {
            this.MyThisAddin.MyExcelFuncs.DecimalNumberFormatLocal(EnumNumberFormatType.Yuan);
        }

        private void M2NumberFmtBtn_Click(object sender, RibbonControlEventArgs e)
        {
            this.MyThisAddin.MyExcelFuncs.DecimalNumberFormatLocal(EnumNumberFormatType.M2);
        }

        private void NormalNumberFormatSplitBtn_Click(object sender, RibbonControlEventArgs e)
        {
            // NormalNumber is passed with null and three zero arguments. The other
            // DecimalNumberFormatLocal callers pass only the enum.
            this.MyThisAddin.MyExcelFuncs.DecimalNumberFormatLocal(EnumNumberFormatType.NormalNumber, null, 0, 0, 0);
        }


        private void PrefixNumberFmtBtn_Click(object sender, RibbonControlEventArgs e)
        {
            this.MyThisAddin.MyExcelFuncs.PresuffixNumberFormatLocal(EnumNumberFormatType.Prefix);
        }

        private void SufixNumberFmtBtn_Click(object sender, RibbonControlEventArgs e)
        {
            this.MyThisAddin.MyExcelFuncs.PresuffixNumberFormatLocal(EnumNumberFormatType.Suffix);
        }

        private void DenominatorsNumberFmtBtn_Click(object sender, RibbonControlEventArgs e)
        {
            this.MyThisAddin.MyExcelFuncs.DenominatorsNumberFormat();
        }

        private void ChineseNumber1NumberFmtBtn_Click(object sender, RibbonControlEventArgs e)
        {
            this.MyThisAddin.MyExcelFuncs.FixedNumberFormat(EnumNumberFormatType.Chinese1);
        }

        private void ChineseNumber2NumberFmtBtn_Click(object sender, RibbonControlEventArgs e)
        {
            this.MyThisAddin.MyExcelFuncs.FixedNumberFormat(EnumNumberFormatType.Chinese2);
        }

        private void ArrowNumberFmtBtn_Click(object sender, RibbonControlEventArgs e)
        {
            this.MyThisAddin.MyExcelFuncs.DecimalNumberFormatLocal(EnumNumberFormatType.Arrows);
        }

        private void LatitudeNumberFmtBtn_Click(object sender, RibbonControlEventArgs e)
        {
            this.MyThisAddin.MyExcelFuncs.FixedNumberFormat(EnumNumberFormatType.Latitude);
        }

        #region Ribbon callback functions

        private void HighLightCellSettingBtn_Click(object sender, RibbonControlEventArgs e)
        {
            // The highlight configuration itself is delegated entirely to the add-in.
            this.MyThisAddin.HighlightCellSetting();
        }

        private void EnableHighLightCellBtn_Click(object sender, RibbonControlEventArgs e)
        {
            // Intercept the sub-button click and forward it to HighlightCellToggleBtn_Click
            // Before calling this function, toggling the button state
            this.HighLightCellToggleBtn.Checked = !this.HighLightCellToggleBtn.Checked;
            // Because Checked was flipped just above, the shared handler sees the new state. It
            // then updates the add-in and the label exactly as a direct click on the toggle would.
            this.HighlightCellToggleBtn_Click(sender, e);
        }

        private void ConvertToChineseMoneyBtn_Click(object sender, RibbonControlEventArgs e)
        {
            // Null is passed as the only argument.
            this.MyThisAddin.MyExcelFuncs.FuncConvertToChineseMoney(null);
        }

        private void ExampleBtn_Click(object sender, RibbonControlEventArgs e)
        {
            try
            {
                // Re-copy the bundled readme every time so each example launch
                // opens a pristine workbook.
                string randomStr = Path.GetRandomFileName();
                // GetRandomFileName gives a new name on each click, so every click writes a
                // separate file under the temp directory.
                string exampleFilePath = Path.Combine(Path.GetTempPath(), $"GarroZa_{randomStr}.xlsx");
                // The exists check deletes any leftover file with the same name before copying.
                // The second check then copies only if that path is now free.
                if (File.Exists(exampleFilePath))
                {
                    Common.TryDeleteFile(exampleFilePath);
                }
                if (!File.Exists(exampleFilePath))
                {
                    // The source workbook is read from the context's UserProgramDataDir. A missing
                    // source makes File.Copy throw, and the catch logs only the stack trace.
                    File.Copy(Path.Combine(_AppCtx.UserProgramDataDir, "OfficeAI_Readme.xlsx"), exampleFilePath);
                }

                // The copy, not the bundled file, is opened, so edits made in Excel never reach
                // the source workbook.
                _ExcelApp.Workbooks.Open(exampleFilePath);
            }

            catch (Exception ex)
            {
                _AppLogger.Error(ex.StackTrace);
            }
        }

        #endregion

        /// <summary>
        /// Releases the designer container when disposing explicitly and always passes the call on
        /// to the ribbon base.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates every control through the factory first, then suspends layout while it builds
        /// the tree. The tab holds robotGroup, mainGroup, settingsGroup and OtherGroup, and
        /// ToolsetBtn nests the feature menus and split buttons. Each control gets its designer
        /// label and Name, and the fast-type buttons also get string Tags. Click handlers are
        /// attached here, RibbonType ties the ribbon to Excel workbooks, and the Load handler is
        /// attached before layout resumes. The Name strings and Tags set here are the ones the
        /// gallery handlers compare against.
        /// </summary>
        private void InitializeComponent()
        {
            this.tabHyOfficeAI = this.Factory.CreateRibbonTab();
            this.robotGroup = this.Factory.CreateRibbonGroup();
            this.PanelShowBtn = this.Factory.CreateRibbonButton();
            this.mainGroup = this.Factory.CreateRibbonGroup();
            this.ToolsetBtn = this.Factory.CreateRibbonMenu();
            this.FastTypeGroup = this.Factory.CreateRibbonMenu();
            this.GenderFastTypeBtn = this.Factory.CreateRibbonButton();
            this.TickCrossFastTypeBtn = this.Factory.CreateRibbonButton();
            this.YesNoFastTypeBtn = this.Factory.CreateRibbonButton();
            this.PayModeFastTypeBtn = this.Factory.CreateRibbonButton();
            this.SizeFastTypeBtn = this.Factory.CreateRibbonButton();
            this.LevelRatingFastTypeBtn = this.Factory.CreateRibbonButton();
            this.ExtractRemoveTxtBtn = this.Factory.CreateRibbonButton();
            this.BatchCalculation = this.Factory.CreateRibbonMenu();
            this.NumberAddBtn = this.Factory.CreateRibbonButton();
            this.NumberSubBtn = this.Factory.CreateRibbonButton();
            this.NumberMulBtn = this.Factory.CreateRibbonButton();
            this.NumberDivideBtn = this.Factory.CreateRibbonButton();
            this.RoundSplitBtn = this.Factory.CreateRibbonSplitButton();
            this.RoundUpBtn = this.Factory.CreateRibbonButton();
            this.RoundDownBtn = this.Factory.CreateRibbonButton();
            this.RoundBankersBtn = this.Factory.CreateRibbonButton();
            this.RoundIntBtn = this.Factory.CreateRibbonButton();
            this.RoundStripIntBtn = this.Factory.CreateRibbonButton();
            this.NormalNumberFormatSplitBtn = this.Factory.CreateRibbonMenu();
            this.PrefixNumberFmtBtn = this.Factory.CreateRibbonButton();
            this.SufixNumberFmtBtn = this.Factory.CreateRibbonButton();
            this.DenominatorsNumberFmtBtn = this.Factory.CreateRibbonButton();
            this.ChineseNumber1NumberFmtBtn = this.Factory.CreateRibbonButton();
            this.ChineseNumber2NumberFmtBtn = this.Factory.CreateRibbonButton();
            this.ArrowNumberFmtBtn = this.Factory.CreateRibbonButton();
            this.LatitudeNumberFmtBtn = this.Factory.CreateRibbonButton();
            this.FormulaResult2NormalBtn = this.Factory.CreateRibbonButton();
            this.FormulaResult2TextBtn = this.Factory.CreateRibbonButton();
            this.NumberFormatBox = this.Factory.CreateRibbonMenu();
            this.WanNumberFmtBtn = this.Factory.CreateRibbonButton();
            this.M2NumberFmtBtn = this.Factory.CreateRibbonButton();
            this.QianFenNumberFmtBtn = this.Factory.CreateRibbonButton();
            this.YuanNumberFmtBtn = this.Factory.CreateRibbonButton();
            this.ConvertToChineseMoneyBtn = this.Factory.CreateRibbonButton();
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
            this.MaskPhoneBtn = this.Factory.CreateRibbonButton();
            this.FormatPhoneBtn = this.Factory.CreateRibbonButton();
            this.RandomPhoneNumBtn = this.Factory.CreateRibbonButton();
            this.HighLightCellToggleBtn = this.Factory.CreateRibbonSplitButton();
            this.EnableHighLightCellBtn = this.Factory.CreateRibbonButton();
            this.HighLightCellSettingBtn = this.Factory.CreateRibbonButton();
            this.settingsGroup = this.Factory.CreateRibbonGroup();
            this.SettingsBtn = this.Factory.CreateRibbonButton();
            this.About = this.Factory.CreateRibbonButton();
            this.ExampleBtn = this.Factory.CreateRibbonButton();
            this.OtherGroup = this.Factory.CreateRibbonGroup();
            this.ExcelTestBtn = this.Factory.CreateRibbonButton();
            this.LoadingGroup = this.Factory.CreateRibbonGroup();
            this.YesNoFastTypeGallery = this.Factory.CreateRibbonGallery();
            this.RibbonCollection = this.Factory.CreateRibbonButton();
            this.RibbonLoadingBtn = this.Factory.CreateRibbonButton();
            this.tabHyOfficeAI.SuspendLayout();
            this.robotGroup.SuspendLayout();
            this.mainGroup.SuspendLayout();
            this.settingsGroup.SuspendLayout();
            this.OtherGroup.SuspendLayout();
            this.SuspendLayout();
            //
            // tabHyOfficeAI
            //
            this.tabHyOfficeAI.Groups.Add(this.robotGroup);
            this.tabHyOfficeAI.Groups.Add(this.mainGroup);
            this.tabHyOfficeAI.Groups.Add(this.settingsGroup);
            this.tabHyOfficeAI.Groups.Add(this.OtherGroup);
            this.tabHyOfficeAI.Label = "OfficeAI";
            this.tabHyOfficeAI.Name = "tabHyOfficeAI";
            //
            // robotGroup
            //
            this.robotGroup.Items.Add(this.PanelShowBtn);
            this.robotGroup.Name = "robotGroup";
            //
            // PanelShowBtn
            //
            this.PanelShowBtn.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.PanelShowBtn.Image = CommonResources.ribbon_robot;
            this.PanelShowBtn.Label = "右侧面板";
            this.PanelShowBtn.Name = "PanelShowBtn";
            this.PanelShowBtn.ShowImage = true;
            this.PanelShowBtn.Click += new RibbonControlEventHandler(this.PanelShowBtn_Click);
            //
            // mainGroup
            //
            this.mainGroup.Items.Add(this.ToolsetBtn);
            this.mainGroup.Items.Add(this.HighLightCellToggleBtn);
            this.mainGroup.Name = "mainGroup";
            //
            // ToolsetBtn
            //
            this.ToolsetBtn.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.ToolsetBtn.Image = CommonResources.ribbon_toolbox;
            this.ToolsetBtn.Items.Add(this.FastTypeGroup);
            this.ToolsetBtn.Items.Add(this.ExtractRemoveTxtBtn);
            this.ToolsetBtn.Items.Add(this.BatchCalculation);
            this.ToolsetBtn.Items.Add(this.RoundSplitBtn);
            this.ToolsetBtn.Items.Add(this.NormalNumberFormatSplitBtn);
            this.ToolsetBtn.Items.Add(this.NumberFormatBox);
            this.ToolsetBtn.Items.Add(this.UserNameMenu);
            this.ToolsetBtn.Items.Add(this.IDCardMenu);
            this.ToolsetBtn.Items.Add(this.PhoneMenu);
            this.ToolsetBtn.Label = "工具箱";
            this.ToolsetBtn.Name = "ToolsetBtn";
            this.ToolsetBtn.ShowImage = true;
            //
            // FastTypeGroup
            //
            this.FastTypeGroup.Items.Add(this.GenderFastTypeBtn);
            this.FastTypeGroup.Items.Add(this.TickCrossFastTypeBtn);
            this.FastTypeGroup.Items.Add(this.YesNoFastTypeBtn);
            this.FastTypeGroup.Items.Add(this.PayModeFastTypeBtn);
            this.FastTypeGroup.Items.Add(this.SizeFastTypeBtn);
            this.FastTypeGroup.Items.Add(this.LevelRatingFastTypeBtn);
            this.FastTypeGroup.Label = "快捷录入";
            this.FastTypeGroup.Name = "FastTypeGroup";
            this.FastTypeGroup.ShowImage = true;
            //
            // GenderFastTypeBtn
            //
            this.GenderFastTypeBtn.Label = "性别";
            this.GenderFastTypeBtn.Name = "GenderFastTypeBtn";
            this.GenderFastTypeBtn.ShowImage = true;
            this.GenderFastTypeBtn.Click += new RibbonControlEventHandler(this.GenderFastTypeBtn_Click);
            //
            // TickCrossFastTypeBtn
            //
            this.TickCrossFastTypeBtn.Label = "打勾X";
            this.TickCrossFastTypeBtn.Name = "TickCrossFastTypeBtn";
            this.TickCrossFastTypeBtn.ShowImage = true;
            this.TickCrossFastTypeBtn.Click += new RibbonControlEventHandler(this.TickCrossFastTypeBtn_Click);
            //
            // YesNoFastTypeBtn
            //
            this.YesNoFastTypeBtn.Label = "是否";
            this.YesNoFastTypeBtn.Name = "YesNoFastTypeBtn";
            this.YesNoFastTypeBtn.ShowImage = true;
            this.YesNoFastTypeBtn.Tag = "1";
            this.YesNoFastTypeBtn.Click += new RibbonControlEventHandler(this.YesNoFastTypeGallery_ButtonClick);
            //
            // PayModeFastTypeBtn
            //
            this.PayModeFastTypeBtn.Label = "支付方式";
            this.PayModeFastTypeBtn.Name = "PayModeFastTypeBtn";
            this.PayModeFastTypeBtn.ShowImage = true;
            this.PayModeFastTypeBtn.Tag = "2";
            this.PayModeFastTypeBtn.Click += new RibbonControlEventHandler(this.YesNoFastTypeGallery_ButtonClick);
            //
            // SizeFastTypeBtn
            //
            this.SizeFastTypeBtn.Label = "尺寸";
            this.SizeFastTypeBtn.Name = "SizeFastTypeBtn";
            this.SizeFastTypeBtn.ShowImage = true;
            this.SizeFastTypeBtn.Tag = "3";
            this.SizeFastTypeBtn.Click += new RibbonControlEventHandler(this.YesNoFastTypeGallery_ButtonClick);
            //
            // LevelRatingFastTypeBtn
            //
            this.LevelRatingFastTypeBtn.Label = "评级";
            this.LevelRatingFastTypeBtn.Name = "LevelRatingFastTypeBtn";
            this.LevelRatingFastTypeBtn.ShowImage = true;
            this.LevelRatingFastTypeBtn.Tag = "4";
            this.LevelRatingFastTypeBtn.Click += new RibbonControlEventHandler(this.YesNoFastTypeGallery_ButtonClick);
            //
            // ExtractRemoveTxtBtn
            //
            this.ExtractRemoveTxtBtn.Label = "提取/过滤";
            this.ExtractRemoveTxtBtn.Name = "ExtractRemoveTxtBtn";
            this.ExtractRemoveTxtBtn.ShowImage = true;
            this.ExtractRemoveTxtBtn.Click += new RibbonControlEventHandler(this.ExtractRemoveTxtGallery_ButtonClick);
            //
            // BatchCalculation
            //
            this.BatchCalculation.Items.Add(this.NumberAddBtn);
            this.BatchCalculation.Items.Add(this.NumberSubBtn);
            this.BatchCalculation.Items.Add(this.NumberMulBtn);
            this.BatchCalculation.Items.Add(this.NumberDivideBtn);
            this.BatchCalculation.Label = "数值批量计算";
            this.BatchCalculation.Name = "BatchCalculation";
            this.BatchCalculation.ShowImage = true;
            //
            // NumberAddBtn
            //
            this.NumberAddBtn.Label = "+";
            this.NumberAddBtn.Name = "NumberAddBtn";
            this.NumberAddBtn.ShowImage = true;
            this.NumberAddBtn.Click += new RibbonControlEventHandler(this.NumberAddBtn_Click);
            //
            // NumberSubBtn
            //
            this.NumberSubBtn.Label = "-";
            this.NumberSubBtn.Name = "NumberSubBtn";
            this.NumberSubBtn.ShowImage = true;
            this.NumberSubBtn.Click += new RibbonControlEventHandler(this.NumberSubBtn_Click);
            //
            // NumberMulBtn
            //
            this.NumberMulBtn.Label = "x";
            this.NumberMulBtn.Name = "NumberMulBtn";
            this.NumberMulBtn.ShowImage = true;
            this.NumberMulBtn.Click += new RibbonControlEventHandler(this.NumberMulBtn_Click);
            //
            // NumberDivideBtn
            //
            this.NumberDivideBtn.Label = "/";
            this.NumberDivideBtn.Name = "NumberDivideBtn";
            this.NumberDivideBtn.ShowImage = true;
            this.NumberDivideBtn.Click += new RibbonControlEventHandler(this.NumberDivideBtn_Click);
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
            this.RoundSplitBtn.Click += new RibbonControlEventHandler(this.RoundSplitBtn_Click);
            //
            // RoundUpBtn
            //
            this.RoundUpBtn.Label = "向上舍入";
            this.RoundUpBtn.Name = "RoundUpBtn";
            this.RoundUpBtn.ShowImage = true;
            this.RoundUpBtn.Click += new RibbonControlEventHandler(this.RoundUpBtn_Click);
            //
            // RoundDownBtn
            //
            this.RoundDownBtn.Label = "向下舍入";
            this.RoundDownBtn.Name = "RoundDownBtn";
            this.RoundDownBtn.ShowImage = true;
            this.RoundDownBtn.Click += new RibbonControlEventHandler(this.RoundDownBtn_Click);
            //
            // RoundBankersBtn
            //
            this.RoundBankersBtn.Label = "四舍六入五成双";
            this.RoundBankersBtn.Name = "RoundBankersBtn";
            this.RoundBankersBtn.ShowImage = true;
            this.RoundBankersBtn.Click += new RibbonControlEventHandler(this.RoundBankersBtn_Click);
            //
            // RoundIntBtn
            //
            this.RoundIntBtn.Label = "四舍五入取整数";
            this.RoundIntBtn.Name = "RoundIntBtn";
            this.RoundIntBtn.ShowImage = true;
            this.RoundIntBtn.Click += new RibbonControlEventHandler(this.RoundIntBtn_Click);
            //
            // RoundStripIntBtn
            //
            this.RoundStripIntBtn.Label = "取小数";
            this.RoundStripIntBtn.Name = "RoundStripIntBtn";
            this.RoundStripIntBtn.ShowImage = true;
            this.RoundStripIntBtn.Click += new RibbonControlEventHandler(this.RoundStripIntBtn_Click);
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
            this.NormalNumberFormatSplitBtn.Items.Add(this.FormulaResult2NormalBtn);
            this.NormalNumberFormatSplitBtn.Items.Add(this.FormulaResult2TextBtn);
            this.NormalNumberFormatSplitBtn.Label = "数字格式刷";
            this.NormalNumberFormatSplitBtn.Name = "NormalNumberFormatSplitBtn";
            this.NormalNumberFormatSplitBtn.ShowImage = true;
            //
            // PrefixNumberFmtBtn
            //
            this.PrefixNumberFmtBtn.Label = "加前缀";
            this.PrefixNumberFmtBtn.Name = "PrefixNumberFmtBtn";
            this.PrefixNumberFmtBtn.ShowImage = true;
            this.PrefixNumberFmtBtn.Click += new RibbonControlEventHandler(this.PrefixNumberFmtBtn_Click);
            //
            // SufixNumberFmtBtn
            //
            this.SufixNumberFmtBtn.Label = "加后缀";
            this.SufixNumberFmtBtn.Name = "SufixNumberFmtBtn";
            this.SufixNumberFmtBtn.ShowImage = true;
            this.SufixNumberFmtBtn.Click += new RibbonControlEventHandler(this.SufixNumberFmtBtn_Click);
            //
            // DenominatorsNumberFmtBtn
            //
            this.DenominatorsNumberFmtBtn.Label = "统一分母";
            this.DenominatorsNumberFmtBtn.Name = "DenominatorsNumberFmtBtn";
            this.DenominatorsNumberFmtBtn.ShowImage = true;
            this.DenominatorsNumberFmtBtn.Click += new RibbonControlEventHandler(this.DenominatorsNumberFmtBtn_Click);
            //
            // ChineseNumber1NumberFmtBtn
            //
            this.ChineseNumber1NumberFmtBtn.Label = "中文数字(一二三)";
            this.ChineseNumber1NumberFmtBtn.Name = "ChineseNumber1NumberFmtBtn";
            this.ChineseNumber1NumberFmtBtn.ShowImage = true;
            this.ChineseNumber1NumberFmtBtn.Click += new RibbonControlEventHandler(this.ChineseNumber1NumberFmtBtn_Click);
            //
            // ChineseNumber2NumberFmtBtn
            //
            this.ChineseNumber2NumberFmtBtn.Label = "中文数字(壹、贰、叁)";
            this.ChineseNumber2NumberFmtBtn.Name = "ChineseNumber2NumberFmtBtn";
            this.ChineseNumber2NumberFmtBtn.ShowImage = true;
            this.ChineseNumber2NumberFmtBtn.Click += new RibbonControlEventHandler(this.ChineseNumber2NumberFmtBtn_Click);
            //
            // ArrowNumberFmtBtn
            //
            this.ArrowNumberFmtBtn.Label = "涨跌箭头";
            this.ArrowNumberFmtBtn.Name = "ArrowNumberFmtBtn";
            this.ArrowNumberFmtBtn.ShowImage = true;
            this.ArrowNumberFmtBtn.Click += new RibbonControlEventHandler(this.ArrowNumberFmtBtn_Click);
            //
            // LatitudeNumberFmtBtn
            //
            this.LatitudeNumberFmtBtn.Label = "经纬度";
            this.LatitudeNumberFmtBtn.Name = "LatitudeNumberFmtBtn";
            this.LatitudeNumberFmtBtn.ShowImage = true;
            this.LatitudeNumberFmtBtn.Click += new RibbonControlEventHandler(this.LatitudeNumberFmtBtn_Click);
            //
            // FormulaResult2NormalBtn
            //
            this.FormulaResult2NormalBtn.Label = "数值格式";
            this.FormulaResult2NormalBtn.Name = "FormulaResult2NormalBtn";
            this.FormulaResult2NormalBtn.ShowImage = true;
            this.FormulaResult2NormalBtn.Click += new RibbonControlEventHandler(this.Formula2ResultGallery_ButtonClick);
            //
            // FormulaResult2TextBtn
            //
            this.FormulaResult2TextBtn.Label = "文本格式";
            this.FormulaResult2TextBtn.Name = "FormulaResult2TextBtn";
            this.FormulaResult2TextBtn.ShowImage = true;
            this.FormulaResult2TextBtn.Click += new RibbonControlEventHandler(this.Formula2ResultGallery_ButtonClick);
            //
            // NumberFormatBox
            //
            this.NumberFormatBox.Items.Add(this.WanNumberFmtBtn);
            this.NumberFormatBox.Items.Add(this.M2NumberFmtBtn);
            this.NumberFormatBox.Items.Add(this.QianFenNumberFmtBtn);
            this.NumberFormatBox.Items.Add(this.YuanNumberFmtBtn);
            this.NumberFormatBox.Items.Add(this.ConvertToChineseMoneyBtn);
            this.NumberFormatBox.Label = "金额格式刷";
            this.NumberFormatBox.Name = "NumberFormatBox";
            this.NumberFormatBox.ShowImage = true;
            //
            // WanNumberFmtBtn
            //
            this.WanNumberFmtBtn.Label = "统一单位“万”";
            this.WanNumberFmtBtn.Name = "WanNumberFmtBtn";
            this.WanNumberFmtBtn.ShowImage = true;
            this.WanNumberFmtBtn.ShowLabel = false;
            this.WanNumberFmtBtn.Click += new RibbonControlEventHandler(this.WanNumberFmtBtn_Click);
            //
            // M2NumberFmtBtn
            //
            this.M2NumberFmtBtn.Label = "统一单位“m2”";
            this.M2NumberFmtBtn.Name = "M2NumberFmtBtn";
            this.M2NumberFmtBtn.ShowImage = true;
            this.M2NumberFmtBtn.Click += new RibbonControlEventHandler(this.M2NumberFmtBtn_Click);
            //
            // QianFenNumberFmtBtn
            //
            this.QianFenNumberFmtBtn.Label = "显示小数";
            this.QianFenNumberFmtBtn.Name = "QianFenNumberFmtBtn";
            this.QianFenNumberFmtBtn.ShowImage = true;
            this.QianFenNumberFmtBtn.Click += new RibbonControlEventHandler(this.QianFenNumberFmtBtn_Click);
            //
            // YuanNumberFmtBtn
            //
            this.YuanNumberFmtBtn.Label = "统一单位“元”";
            this.YuanNumberFmtBtn.Name = "YuanNumberFmtBtn";
            this.YuanNumberFmtBtn.ShowImage = true;
            this.YuanNumberFmtBtn.Click += new RibbonControlEventHandler(this.YuanNumberFmtBtn_Click);
            //
            // ConvertToChineseMoneyBtn
            //
            this.ConvertToChineseMoneyBtn.Label = "金额转大写";
            this.ConvertToChineseMoneyBtn.Name = "ConvertToChineseMoneyBtn";
            this.ConvertToChineseMoneyBtn.ShowImage = true;
            this.ConvertToChineseMoneyBtn.Click += new RibbonControlEventHandler(this.ConvertToChineseMoneyBtn_Click);
            //
            // UserNameMenu
            //
            this.UserNameMenu.Items.Add(this.MaskUserNameBtn);
            this.UserNameMenu.Items.Add(this.UserNameAlignBtn);
            this.UserNameMenu.Items.Add(this.UserNameExtractBtn);
            this.UserNameMenu.Label = "姓名";
            this.UserNameMenu.Name = "UserNameMenu";
            this.UserNameMenu.ShowImage = true;
            //
            // MaskUserNameBtn
            //
            this.MaskUserNameBtn.Label = "部分变星(*)";
            this.MaskUserNameBtn.Name = "MaskUserNameBtn";
            this.MaskUserNameBtn.ShowImage = true;
            this.MaskUserNameBtn.Click += new RibbonControlEventHandler(this.MaskUserNameBtn_Click);
            //
            // UserNameAlignBtn
            //
            this.UserNameAlignBtn.Label = "姓名对齐";
            this.UserNameAlignBtn.Name = "UserNameAlignBtn";
            this.UserNameAlignBtn.ShowImage = true;
            this.UserNameAlignBtn.Click += new RibbonControlEventHandler(this.UserNameAlignBtn_Click);
            //
            // UserNameExtractBtn
            //
            this.UserNameExtractBtn.Label = "姓名提取";
            this.UserNameExtractBtn.Name = "UserNameExtractBtn";
            this.UserNameExtractBtn.ShowImage = true;
            this.UserNameExtractBtn.Click += new RibbonControlEventHandler(this.UserNameExtractBtn_Click);
            //
            // IDCardMenu
            //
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
            this.IDCardMaskPartBtn.Click += new RibbonControlEventHandler(this.IDCardMaskPartBtn_Click);
            //
            // IDCardValidationBtn
            //
            this.IDCardValidationBtn.Label = "校验号码";
            this.IDCardValidationBtn.Name = "IDCardValidationBtn";
            this.IDCardValidationBtn.ShowImage = true;
            this.IDCardValidationBtn.Click += new RibbonControlEventHandler(this.IDCardValidationBtn_Click);
            //
            // IDCardGetBirthDayBtn
            //
            this.IDCardGetBirthDayBtn.Label = "取出生日期";
            this.IDCardGetBirthDayBtn.Name = "IDCardGetBirthDayBtn";
            this.IDCardGetBirthDayBtn.ShowImage = true;
            this.IDCardGetBirthDayBtn.Click += new RibbonControlEventHandler(this.IDCardGetBirthDayBtn_Click);
            //
            // IDCardGetGenderBtn
            //
            this.IDCardGetGenderBtn.Label = "取性别";
            this.IDCardGetGenderBtn.Name = "IDCardGetGenderBtn";
            this.IDCardGetGenderBtn.ShowImage = true;
            this.IDCardGetGenderBtn.Click += new RibbonControlEventHandler(this.IDCardGetGenderBtn_Click);
            //
            // IDCardGetAgeBtn
            //
            this.IDCardGetAgeBtn.Label = "获取年龄";
            this.IDCardGetAgeBtn.Name = "IDCardGetAgeBtn";
            this.IDCardGetAgeBtn.ShowImage = true;
            this.IDCardGetAgeBtn.Click += new RibbonControlEventHandler(this.IDCardGetAgeBtn_Click);
            //
            // PhoneMenu
            //
            this.PhoneMenu.Items.Add(this.MaskPhoneBtn);
            this.PhoneMenu.Items.Add(this.FormatPhoneBtn);
            this.PhoneMenu.Items.Add(this.RandomPhoneNumBtn);
            this.PhoneMenu.Label = "手机号";
            this.PhoneMenu.Name = "PhoneMenu";
            this.PhoneMenu.ShowImage = true;
            //
            // MaskPhoneBtn
            //
            this.MaskPhoneBtn.Label = "部分变星(*)";
            this.MaskPhoneBtn.Name = "MaskPhoneBtn";
            this.MaskPhoneBtn.ShowImage = true;
            this.MaskPhoneBtn.Click += new RibbonControlEventHandler(this.MaskPhoneBtn_Click);
            //
            // FormatPhoneBtn
            //
            this.FormatPhoneBtn.Label = "分段显示";
            this.FormatPhoneBtn.Name = "FormatPhoneBtn";
            this.FormatPhoneBtn.ShowImage = true;
            this.FormatPhoneBtn.Click += new RibbonControlEventHandler(this.FormatPhoneBtn_Click);
            //
            // RandomPhoneNumBtn
            //
            this.RandomPhoneNumBtn.Label = "随机生成";
            this.RandomPhoneNumBtn.Name = "RandomPhoneNumBtn";
            this.RandomPhoneNumBtn.ShowImage = true;
            this.RandomPhoneNumBtn.Click += new RibbonControlEventHandler(this.RandomPhoneNumBtn_Click);
            //
            // HighLightCellToggleBtn
            //
            this.HighLightCellToggleBtn.ButtonType = RibbonButtonType.ToggleButton;
            this.HighLightCellToggleBtn.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.HighLightCellToggleBtn.Image = CommonResources.ribbon_hightlight;
            this.HighLightCellToggleBtn.Items.Add(this.EnableHighLightCellBtn);
            this.HighLightCellToggleBtn.Items.Add(this.HighLightCellSettingBtn);
            this.HighLightCellToggleBtn.Label = "聚光灯";
            this.HighLightCellToggleBtn.Name = "HighLightCellToggleBtn";
            this.HighLightCellToggleBtn.Click += new RibbonControlEventHandler(this.HighlightCellToggleBtn_Click);
            //
            // EnableHighLightCellBtn
            //
            this.EnableHighLightCellBtn.Label = "开启";
            this.EnableHighLightCellBtn.Name = "EnableHighLightCellBtn";
            this.EnableHighLightCellBtn.ShowImage = true;
            this.EnableHighLightCellBtn.Click += new RibbonControlEventHandler(this.EnableHighLightCellBtn_Click);
            //
            // HighLightCellSettingBtn
            //
            this.HighLightCellSettingBtn.Label = "设置";
            this.HighLightCellSettingBtn.Name = "HighLightCellSettingBtn";
            this.HighLightCellSettingBtn.ShowImage = true;
            this.HighLightCellSettingBtn.Click += new RibbonControlEventHandler(this.HighLightCellSettingBtn_Click);
            //
            // settingsGroup
            //
            this.settingsGroup.Items.Add(this.SettingsBtn);
            this.settingsGroup.Items.Add(this.About);
            this.settingsGroup.Items.Add(this.ExampleBtn);
            this.settingsGroup.Name = "settingsGroup";
            //
            // SettingsBtn
            //
            this.SettingsBtn.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.SettingsBtn.Image = CommonResources.ribbon_settings;
            this.SettingsBtn.Label = "设置";
            this.SettingsBtn.Name = "SettingsBtn";
            this.SettingsBtn.ShowImage = true;
            this.SettingsBtn.Click += new RibbonControlEventHandler(this.MnuSettingBtn_Click);
            //
            // About
            //
            this.About.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.About.Image = CommonResources.ribbon_contact;
            this.About.Label = "关于";
            this.About.Name = "About";
            this.About.ShowImage = true;
            this.About.Click += new RibbonControlEventHandler(this.ContactUsBtn_Click);
            //
            // ExampleBtn
            //
            this.ExampleBtn.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.ExampleBtn.Image = CommonResources.ribbon_example;
            this.ExampleBtn.Label = "示例文档";
            this.ExampleBtn.Name = "ExampleBtn";
            this.ExampleBtn.ShowImage = true;
            this.ExampleBtn.Click += new RibbonControlEventHandler(this.ExampleBtn_Click);
            //
            // OtherGroup
            //
            this.OtherGroup.Items.Add(this.ExcelTestBtn);
            this.OtherGroup.Name = "OtherGroup";
            //
            // ExcelTestBtn
            //
            this.ExcelTestBtn.Label = "ExcelTestBtn";
            this.ExcelTestBtn.Name = "ExcelTestBtn";
            this.ExcelTestBtn.Visible = false;
            this.ExcelTestBtn.Click += new RibbonControlEventHandler(this.ExcelTestBtn_Click);
            //
            // LoadingGroup
            //
            this.LoadingGroup.Name = "LoadingGroup";
            //
            // YesNoFastTypeGallery
            //
            this.YesNoFastTypeGallery.Label = "";
            this.YesNoFastTypeGallery.Name = "YesNoFastTypeGallery";
            //
            // RibbonCollection
            //
            this.RibbonCollection.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.RibbonCollection.Image = CommonResources.ribbon_contact;
            this.RibbonCollection.Label = "我的收藏";
            this.RibbonCollection.Name = "RibbonCollection";
            this.RibbonCollection.ShowImage = true;
            this.RibbonCollection.Visible = false;
            //
            // RibbonLoadingBtn
            //
            this.RibbonLoadingBtn.Label = "";
            this.RibbonLoadingBtn.Name = "RibbonLoadingBtn";
            //
            // RibbonGarroZaV2
            //
            this.Name = "RibbonGarroZaV2";
            this.RibbonType = "Microsoft.Excel.Workbook";
            this.Tabs.Add(this.tabHyOfficeAI);
            this.Load += new RibbonUIEventHandler(this.RibbonGarroZaV2_Load);
            this.tabHyOfficeAI.ResumeLayout(false);
            this.tabHyOfficeAI.PerformLayout();
            this.robotGroup.ResumeLayout(false);
            this.robotGroup.PerformLayout();
            this.mainGroup.ResumeLayout(false);
            this.mainGroup.PerformLayout();
            this.settingsGroup.ResumeLayout(false);
            this.settingsGroup.PerformLayout();
            this.OtherGroup.ResumeLayout(false);
            this.OtherGroup.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
