/*
 * Connects the Excel ribbon tab to the add-in. The Load event stores the add-in reference.
 * InitRibbon then reads the Excel application, context, language manager and logger from it,
 * localizes some labels and shows the groups the designer hides. Most click handlers forward to
 * MyThisAddin.MyExcelFuncs with a mode enum and fixed arguments. The fast-entry handlers instead
 * build a code-to-text dictionary and open a FormFastType window. Handlers need MyThisAddin set
 * before they run, and those that read labels or log need InitRibbon to have filled _AddinLangMgr
 * and _AppLogger.
 */
using System;
using System.Collections.Generic;
using Microsoft.Office.Tools.Ribbon;
using Microsoft.Office.Interop.Excel;
using System.Windows.Forms;
using CyroTra.Utils;
using CyroTra;
using Serilog;
using GarroZa.WinFormUI;
using GarroZa.Utils.HelperClasses;

namespace GarroZa
{
    public partial class RibbonGarroZa
    {
        /// <summary>
        /// 指向ThisAddin
        /// </summary>
        private ThisAddIn MyThisAddin = null;

        /// <summary>
        /// Stays null until InitRibbon copies AppCtx.AppLogger, so logging before that point goes
        /// nowhere in InitRibbon, where every call uses the null-conditional operator.
        /// </summary>
        private ILogger _AppLogger = null;
        /// <summary>
        /// The running Excel Application, taken from the add-in in InitRibbon and handed to each
        /// FormFastType window.
        /// </summary>
        private Microsoft.Office.Interop.Excel.Application _ExcelApp = null;

        /// <summary>
        /// 指向ThisAddinCtx类，不需要主动按需释放
        /// </summary>
        private AppBaseCtx _AppCtx { get; set; }

        /// <summary>
        /// 不需要主动释放，是对 ThisAddinCtx._AddinLangMgr 的引用
        /// </summary>
        private ResourcesXManager _AddinLangMgr { get; set; }
        #region refactoring
        /// <summary>
        /// Wired to the ribbon's Load event in the designer; it only captures the add-in reference
        /// and does none of the setup done in InitRibbon.
        /// </summary>
        private void RibbonGarroZa_Load(object sender, RibbonUIEventArgs e)
        {
            MyThisAddin = Globals.ThisAddIn;
        }

        /// <summary>
        /// 通过表格打开的文件此处可以捕获到全局的app和当前的running wbook
        /// </summary>
        public void InitRibbon()
        {
            // Any exception during setup is logged and swallowed, so a partial failure leaves the
            // designer defaults in place, where FastTypeGroup, NumberFormatGroup, group3, group2
            // and group4 are all Visible = false.
            try
            {
                // InitRibbon can run before RibbonGarroZa_Load has set MyThisAddin, so the add-in
                // reference is taken from Globals here as well.
                if (MyThisAddin == null)
                {
                    MyThisAddin = Globals.ThisAddIn;
                }
                // The add-in's Application, AppCtx and AddinLangMgr are cached in fields so the
                // click handlers and dialogs can reach them without going through Globals.
                _ExcelApp = MyThisAddin.Application;
                _AppCtx = MyThisAddin.AppCtx;
                _AddinLangMgr = MyThisAddin.AddinLangMgr;

                // The logger is assigned after the other references; if an earlier line throws,
                // _AppLogger is still null and the catch below records nothing.
                _AppLogger = MyThisAddin.AppCtx.AppLogger;

                // Labels are localized before the hidden groups are made visible, so the groups
                // appear with their localized text.
                LoadRibbonLang();
                InitRibbonGroupControls();

            }
            catch (Exception e)
            {
                _AppLogger?.Error(e, "InitRibbon error");
            }
            // Logged after the try block, so it is written whether or not setup succeeded.
            _AppLogger?.Debug("Ribbon1 is loaded");
        }

        /// <summary>
        /// 设置Ribbon里全部为RibbonComponent的item状态
        /// </summary>
        /// <param name="state"></param>
        private void SetRibbonSubControlState(bool state)
        {
            // Setting state to false disables every top-level group item, including
            // RibbonLoadingBtn. Lines after the loop then show LoadingGroup and re-enable that
            // button, so only the loading indicator stays active. Setting state to true enables
            // everything, hides LoadingGroup and disables its button.
            try
            {
                // 设置Ribbon的所有控件状态
                foreach (RibbonTab RT in this.Tabs)
                {
                    foreach (RibbonGroup RG in RT.Groups)
                    {

                        foreach (RibbonControl RCTRL in RG.Items)
                        {
                            // Enabled is set through reflection so any control type can be
                            // handled; types without an Enabled property give a null PropertyInfo
                            // and are skipped. Only items directly in a group are reached, not the
                            // buttons inside split buttons, menus or galleries.
                            var propInfo = RCTRL.GetType().GetProperty("Enabled");
                            propInfo?.SetValue(RCTRL, state);
                        }
                    }
                }
                // 现实loading..状态
                this.LoadingGroup.Visible = !state;
                this.RibbonLoadingBtn.Enabled = !state;

            }
            catch (Exception e)
            {
                // Failures here go to the console, not to _AppLogger.
                Console.WriteLine(e);
            }
        }

        /// <summary>
        /// 设置Ribbon上的分组的初始显示状态
        /// </summary>
        private void InitRibbonGroupControls()
        {
            // 设置各个组是否可见状态,因为部分状态不显示了

            this.FastTypeGroup.Visible = true;
            // These groups are hidden in the designer and become visible only when InitRibbon
            // reaches this method.
            this.NumberFormatGroup.Visible = true;
            this.group3.Visible = true;
            this.group2.Visible = true;
            this.group4.Visible = true;
        }

        /// <summary>
        /// Only the controls listed here get text from the language manager by key. Every other
        /// control keeps its designer label. OthersGroup is also made visible here, even though the
        /// designer never hides it.
        /// </summary>
        private void LoadRibbonLang()
        {
            try
            {
                // 面板相关
                this.PanelShowBtn.Label = _AddinLangMgr.GetStr("ShowPanelBtnLabel");
                this.EnableHighLightCellBtn.Label= _AddinLangMgr.GetStr("EnableHighLightCellBtn");
                this.HighLightCellToggleBtn.Label = _AddinLangMgr.GetStr("HighLightCellToggleBtn");
                this.HighLightCellSettingBtn.Label = _AddinLangMgr.GetStr("HighLightCellSettingBtn");
                // 杂项
                this.miscGroup.Label = _AddinLangMgr.GetStr("miscGroup");
                this.ContactUsBtn.Label = _AddinLangMgr.GetStr("ContactUsBtn");
                // 其他
                this.OthersGroup.Label = _AddinLangMgr.GetStr("OthersGroup");
                this.OthersGroup.Visible = true;

              
            }
            catch (Exception e)
            {
                // Uses _AppLogger directly, relying on InitRibbon having assigned it before
                // calling this method.
                _AppLogger.Error(e,"load ribbon language failed");
            }
          
            
        }
        #endregion
        private void PanelShowBtn_Click(object sender, RibbonControlEventArgs e)
        {
            // The lock on the ribbon instance serializes clicks, so the IsOnlyActiveOnce flag and
            // the pane show call below run as one step.
            lock (this)
            {
                // The flag is set before the pane call so InitAndShowHideItemCustomPane sees it
                // when it runs.
                this.MyThisAddin.IsOnlyActiveOnce = true;
                this.MyThisAddin.InitAndShowHideItemCustomPane(true);
            }
        }




        private void HighlightCellToggleBtn_Click(object sender, RibbonControlEventArgs e)
        {
            // For a toggle-type split button, Checked already holds the new state when Click
            // fires, and it is passed straight to the add-in.
            this.MyThisAddin.SetHighlightStatus(this.HighLightCellToggleBtn.Checked);
            if (this.HighLightCellToggleBtn.Checked)
            {
               // The menu item is relabelled to offer the opposite action. Checked true gives the
               // "Disable" text, and unchecked gives "Enable".
               this.EnableHighLightCellBtn.Label=_AddinLangMgr.GetStr("Disable");
               
            }
            else
            {
                this.EnableHighLightCellBtn.Label = _AddinLangMgr.GetStr("Enable");
            }
        }

        private void GenderFastTypeBtn_Click(object sender, RibbonControlEventArgs e)
        {
            // Keys are the codes the user types and values the text shown for them, e.g. 1 shows 男
            // and 2 shows 女. The data type is NumberFormatLocal.
            var ParamDict = new Dictionary<string, string>
            {
                ["1"] = "男",
                ["2"] = "女",
            };
            ShowFastTypeDlg("TypeGender", EnumFastTypeDataType.NumberFormatLocal, ParamDict);
        }

        private void TickCrossFastTypeBtn_Click(object sender, RibbonControlEventArgs e)
        {
            var ParamDict = new Dictionary<string, string>
            {
                ["1"] = "√",
                ["2"] = "×",
            };
            ShowFastTypeDlg("TypeTickCross", EnumFastTypeDataType.NumberFormatLocal, ParamDict);
        }
        /// <summary>
        /// Packs the list, data type and type name into a FastTypeParamsDlgContext. Each click
        /// creates a new FormFastType and opens it modelessly with Show, so Excel stays usable
        /// while it is open.
        /// </summary>
        private void ShowFastTypeDlg(string typeName, EnumFastTypeDataType dataType, Dictionary<string, string> fastTypeDict)
        {
            var CurDlgCtx = new FastTypeParamsDlgContext
            {
                Args = fastTypeDict,
                DataType = dataType,
                TypeName = typeName,
            };
            var fastTypeDlg = new FormFastType(this._ExcelApp, this._AppCtx, this._AddinLangMgr, this.MyThisAddin.MyRangeHelper, CurDlgCtx);
            fastTypeDlg.Show();

        }
        /// <summary>
        /// One handler serves all four gallery buttons and picks the list from the Tag strings "1"
        /// to "4" set in the designer.
        /// </summary>
        private void YesNoFastTypeGallery_ButtonClick(object sender, RibbonControlEventArgs e)
        {
            var FastTypeDict = new Dictionary<string, string>();
            string typeName = "";
            var btn = sender as RibbonButton;
            // A sender that is not a RibbonButton, or one without a Tag, is ignored without any
            // message.
            if (btn == null)
            {
                return;
            }

            if (btn.Tag == null)
            {
                return;
            }
            string strTag = btn.Tag.ToString();
            var DataType = EnumFastTypeDataType.None;

            switch (strTag)
            {
                // Yes/No uses NumberFormatLocal like the gender and tick/cross lists, while the
                // other three gallery lists use FieldValidation.
                case "1":
                    FastTypeDict.Add("1", "是");
                    FastTypeDict.Add("2", "否");
                    typeName = "TypeYesNo";
                    DataType = EnumFastTypeDataType.NumberFormatLocal;
                    break;
                case "2":
                    FastTypeDict.Add("1", "现金");
                    FastTypeDict.Add("2", "信用卡");
                    FastTypeDict.Add("3", "借记卡");
                    FastTypeDict.Add("4", "支付宝");
                    FastTypeDict.Add("5", "微信支付");
                    FastTypeDict.Add("6", "其它");
                    typeName = "TypePayMode";
                    DataType = EnumFastTypeDataType.FieldValidation;
                    break;
                // Example: the size button has Tag "3", which gives codes 1 to 4 for S, M, L and
                // XL, type name TypeSize and FieldValidation.
                case "3":
                    FastTypeDict.Add("1", "S");
                    FastTypeDict.Add("2", "M");
                    FastTypeDict.Add("3", "L");
                    FastTypeDict.Add("4", "XL");
                    typeName = "TypeSize";
                    DataType = EnumFastTypeDataType.FieldValidation;
                    break;
                case "4":
                    FastTypeDict.Add("1", "初级");
                    FastTypeDict.Add("2", "中级");
                    FastTypeDict.Add("3", "高级");
                    typeName = "TypeLevelRating";
                    DataType = EnumFastTypeDataType.FieldValidation;
                    break;
                // An unrecognised tag leaves typeName empty, and the check below then opens no
                // dialog.
                default:
                    typeName = string.Empty;
                    break;

            }

            if (typeName != string.Empty)
            {
                ShowFastTypeDlg(typeName, DataType, FastTypeDict);
            }

        }

        private void ExtractRemoveTxtGallery_ButtonClick(object sender, RibbonControlEventArgs e)
        {
            // sender is ## extract ## / ## remove ##
            try
            {
                // Character classes are collected in a fixed order (Spaces, Punctuation, Numbers,
                // English, Chinese), whatever order the boxes were ticked in.
                var selectedRg = new List<EnumExtractionOptions>();
                if (this.IncludeSpaceChkBox.Checked)
                {
                    selectedRg.Add(EnumExtractionOptions.Spaces);
                }
                if (this.IncludeSymbolChkBox.Checked)
                {
                    selectedRg.Add(EnumExtractionOptions.Punctuation);
                }
                if (this.IncludeNumberChkBox.Checked)
                {

                    selectedRg.Add(EnumExtractionOptions.Numbers);
                }
                if (this.IncludeEnCharsChkBox.Checked)
                {
                    selectedRg.Add(EnumExtractionOptions.EnglishCharacters);
                }
                if (this.IncludeCNCharsChkBox.Checked)
                {
                    selectedRg.Add(EnumExtractionOptions.ChineseCharacters);
                }

                // With no box ticked, the user gets a localized notice and nothing is run.
                if (selectedRg.Count == 0)
                {
                    MessageBox.Show(_AddinLangMgr.GetStr("MissSelectOptions"), _AddinLangMgr.GetStr("AppTitle"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    return;
                }

                // The operation is chosen by matching the clicked button's Id against the designer
                // control names. Any other Id leaves it at None, which is still passed on.
                var btn = sender as RibbonButton;
                var operation = EnumExtractRemoveStringOperation.None;
                if (btn.Id == "ExtractStringBtn")
                {
                    operation = EnumExtractRemoveStringOperation.Extract;

                }
                else if (btn.Id == "RemoveStringBtn")
                {
                    operation = EnumExtractRemoveStringOperation.Remove;
                }

                // The options list and operation are handed to the add-in's Excel helper, which
                // does the actual extraction or removal.
                this.MyThisAddin.MyExcelFuncs.ExtractRemoveString(operation, selectedRg);


            }
            catch (Exception ex)
            {
                _AppLogger.Error(ex, "extract string failed.");
            }


        }

        /// <summary>
        /// Clicking the split button itself rounds half up, as its label "四舍五入" says. The
        /// "四舍六入五成双" item is a separate mode, RoundBankers.
        /// </summary>
        private void RoundSplitBtn_Click(object sender, RibbonControlEventArgs e)
        {
            // The second argument is 0 for the half-up, up, down and banker's modes. The
            // whole-number and fractional-part buttons below pass -1 instead.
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
        /// RoundInt and RoundStripInt pass -1 as the second argument, unlike the other rounding
        /// modes.
        /// </summary>
        private void RoundIntBtn_Click(object sender, RibbonControlEventArgs e)
        {
            this.MyThisAddin.MyExcelFuncs.Rounding(EnumRoundingMode.RoundInt, -1);
        }

        private void RoundStripIntBtn_Click(object sender, RibbonControlEventArgs e)
        {
            this.MyThisAddin.MyExcelFuncs.Rounding(EnumRoundingMode.RoundStripInt, -1);
        }

        private void ExcelTestBtn_Click(object sender, RibbonControlEventArgs e)
        {
        }

        /// <summary>
        /// Clicking the split button's face runs Add, while its dropdown items run Subtract,
        /// Multiply and Divide.
        /// </summary>
        private void NumberAddSubSplitBtn_Click(object sender, RibbonControlEventArgs e)
        {
            this.MyThisAddin.MyExcelFuncs.CellsOperation(EnumCellsOperationType.Add);
        }

        private void NumberSubBtn_Click(object sender, RibbonControlEventArgs e)
        {
            this.MyThisAddin.MyExcelFuncs.CellsOperation(EnumCellsOperationType.Subtract);
        }

        private void NumberMulBtn_Click(object sender, RibbonControlEventArgs e)
        {
            this.MyThisAddin.MyExcelFuncs.CellsOperation(EnumCellsOperationType.Multiply);
        }

        private void NumberDivideBtn_Click(object sender, RibbonControlEventArgs e)
        {
            this.MyThisAddin.MyExcelFuncs.CellsOperation(EnumCellsOperationType.Divide);
        }


        private void Formula2ResultGallery_ButtonClick(object sender, RibbonControlEventArgs e)
        {
            // Like the extract/remove gallery, the clicked item is identified by its Id. An Id
            // that matches neither button leaves None and returns without calling the helper.
            var btn = sender as RibbonButton;
            var resultFormat = EnumFormulaResultFormat.None;

            if (btn.Id == "FormulaResult2TextBtn")
            {
                resultFormat = EnumFormulaResultFormat.Text;
            }
            else if (btn.Id == "FormulaResult2NormalBtn")
            {
                resultFormat = EnumFormulaResultFormat.Normal;
            }

            if (resultFormat == EnumFormulaResultFormat.None)
            {
                return;
            }

            this.MyThisAddin.MyExcelFuncs.FormulaResultConvertFormat(resultFormat);

        }

        private void MaskUserNameBtn_Click(object sender, RibbonControlEventArgs e)
        {
            // Name and ID-card masking both pass their enum's None value, so the helper's own
            // default masking applies.
            this.MyThisAddin.MyExcelFuncs.UserNameMasking(EnumMaskUserNameType.None);
        }

        private void UserNameAlignBtn_Click(object sender, RibbonControlEventArgs e)
        {
            this.MyThisAddin.MyExcelFuncs.UserNameAlign();
        }

        private void UserNameExtractBtn_Click(object sender, RibbonControlEventArgs e)
        {
            this.MyThisAddin.MyExcelFuncs.ExtractUserNames(string.Empty);
        }

        private void IDCardMaskPartBtn_Click(object sender, RibbonControlEventArgs e)
        {
            this.MyThisAddin.MyExcelFuncs.IDCardMasking(EnumMaskIDCardType.None);
        }

        private void IDCardGetBirthDayBtn_Click(object sender, RibbonControlEventArgs e)
        {
            // The birthday, gender and age buttons share FuncIDCardExtractInfo and differ only in
            // the operation enum.
            this.MyThisAddin.MyExcelFuncs.FuncIDCardExtractInfo(EnumIDCardOperationType.GetBirthday);
        }

        private void IDCardGetGenderBtn_Click(object sender, RibbonControlEventArgs e)
        {
            this.MyThisAddin.MyExcelFuncs.FuncIDCardExtractInfo(EnumIDCardOperationType.GetGender);
        }

        private void IDCardGetAgeBtn_Click(object sender, RibbonControlEventArgs e)
        {
            this.MyThisAddin.MyExcelFuncs.FuncIDCardExtractInfo(EnumIDCardOperationType.GetAge);
        }

        private void IDCardValidationBtn_Click(object sender, RibbonControlEventArgs e)
        {
            this.MyThisAddin.MyExcelFuncs.IDCardValidation();
        }

        private void FormatPhoneBtn_Click(object sender, RibbonControlEventArgs e)
        {
            // "-" is the separator passed to the helper for splitting the phone number into
            // segments.
            this.MyThisAddin.MyExcelFuncs.FormatPhoneNum("-");
        }

        private void MaskPhoneBtn_Click(object sender, RibbonControlEventArgs e)
        {
            this.MyThisAddin.MyExcelFuncs.PhoneNumMasking();
        }

        private void RandomPhoneNumBtn_Click(object sender, RibbonControlEventArgs e)
        {
            this.MyThisAddin.MyExcelFuncs.GenerateRandomPhoneNumber();
        }

        private void ContactUsBtn_Click(object sender, RibbonControlEventArgs e)
        {
            // Opens the About dialog modally, passing the add-in context, this ribbon's logger and
            // the context's current language.
            var dlg = new CyroTra.WinFormUI.FormAbout(this.MyThisAddin.AppCtx, this._AppLogger, this.MyThisAddin.AppCtx.AppLanguage);
            dlg.ShowDialog();
        }

        private void MnuSettingBtn_Click(object sender, RibbonControlEventArgs e)
        {
            
        }

        private void WhatCanIDoBtn_Click(object sender, RibbonControlEventArgs e)
        {
            try
            {
                var rd = new Random();
                var number = rd.Next(1, 5);
                var tip = _AddinLangMgr.GetStr($"FuncWhatCanIDoTip{number}");
                MessageBox.Show(tip, _AddinLangMgr.GetStr("AppTitle"), MessageBoxButtons.OK, MessageBoxIcon.Information);

            }
            catch (Exception ex)
            {

                this._AppLogger.Error(ex.StackTrace);
            }
        }


        private void FormulasChatQABtn_Click(object sender, RibbonControlEventArgs e)
        {
            this.MyThisAddin.ShowFormulasChatQAWindow();

        }

        private void WanNumberFmtBtn_Click(object sender, RibbonControlEventArgs e)
        {
            // The 万 button is the only one using BigWanNumberFormatLocal, with arguments 2, 2, 1.
            // The thousands-separator, 元, m² and arrow buttons use DecimalNumberFormatLocal with
            // -1, 2, 0, and the plain-number face uses 0, 0, 0.
            this.MyThisAddin.MyExcelFuncs.BigWanNumberFormatLocal(EnumNumberFormatType.None, null, 2, 2, 1);
        }

        private void QianFenNumberFmtBtn_Click(object sender, RibbonControlEventArgs e)
        {
            this.MyThisAddin.MyExcelFuncs.DecimalNumberFormatLocal(EnumNumberFormatType.QianFen, null, -1, 2, 0);
        }

        private void YuanNumberFmtBtn_Click(object sender, RibbonControlEventArgs e)
        {
            this.MyThisAddin.MyExcelFuncs.DecimalNumberFormatLocal(EnumNumberFormatType.Yuan, null, -1, 2, 0);
        }


        private void M2NumberFmtBtn_Click(object sender, RibbonControlEventArgs e)
        {
            this.MyThisAddin.MyExcelFuncs.DecimalNumberFormatLocal(EnumNumberFormatType.M2, null, -1, 2, 0);
        }


        private void NormalNumberFormatSplitBtn_Click(object sender, RibbonControlEventArgs e)
        {
            // The split button's face applies the NormalNumber format, while its dropdown items
            // apply the prefix, suffix, denominator, Chinese numeral, arrow and latitude formats.
            this.MyThisAddin.MyExcelFuncs.DecimalNumberFormatLocal(EnumNumberFormatType.NormalNumber, null, 0, 0, 0);
        }

        private void PrefixNumberFmtBtn_Click(object sender, RibbonControlEventArgs e)
        {
            // Prefix and suffix share PresuffixNumberFormatLocal and differ only in the enum
            // value.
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
            // The two Chinese numeral styles and latitude use FixedNumberFormat, which takes only
            // the format type.
            this.MyThisAddin.MyExcelFuncs.FixedNumberFormat(EnumNumberFormatType.Chinese1);
        }

        private void ChineseNumber2NumberFmtBtn_Click(object sender, RibbonControlEventArgs e)
        {
            this.MyThisAddin.MyExcelFuncs.FixedNumberFormat(EnumNumberFormatType.Chinese2);
        }



        private void ArrowNumberFmtBtn_Click(object sender, RibbonControlEventArgs e)
        {
            this.MyThisAddin.MyExcelFuncs.DecimalNumberFormatLocal(EnumNumberFormatType.Arrows, null, -1, 2, 0);
        }

        private void LatitudeNumberFmtBtn_Click(object sender, RibbonControlEventArgs e)
        {
            this.MyThisAddin.MyExcelFuncs.FixedNumberFormat(EnumNumberFormatType.Latitude);
        }

        private void HighLightCellSettingBtn_Click(object sender, RibbonControlEventArgs e)
        {
            this.MyThisAddin.HighlightCellSetting();
        }

        private void EnableHighLightCellBtn_Click(object sender, RibbonControlEventArgs e)
        {
            // The menu item flips the toggle's Checked value first and then reuses the toggle
            // handler. Both paths therefore update the add-in and the label the same way:
            // unchecked becomes checked, the add-in gets true and the item reads "Disable".
            this.HighLightCellToggleBtn.Checked = !this.HighLightCellToggleBtn.Checked;
            this.HighlightCellToggleBtn_Click(sender, e);
        }

        private void ConvertToChineseMoneyBtn_Click(object sender, RibbonControlEventArgs e)
        {

            // Forwards straight to the helper that converts values to Chinese currency wording,
            // without any settings from the ribbon.
            this.MyThisAddin.MyExcelFuncs.FuncConvertToChineseMoney();
        }
    }
}
