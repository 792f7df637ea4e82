namespace GarroZa
{
    using Microsoft.Office.Tools.Ribbon;

    // The ribbon's control fields that RibbonGarroZaV2.InitializeComponent creates and the
    // designer part did not declare.
    public partial class RibbonGarroZaV2
    {
        internal RibbonButton PanelShowBtn;
        internal RibbonMenu ToolsetBtn;
        internal RibbonMenu FastTypeGroup;
        internal RibbonButton GenderFastTypeBtn;
        internal RibbonButton TickCrossFastTypeBtn;
        internal RibbonButton YesNoFastTypeBtn;
        internal RibbonButton PayModeFastTypeBtn;
        internal RibbonButton SizeFastTypeBtn;
        internal RibbonButton LevelRatingFastTypeBtn;
        internal RibbonButton ExtractRemoveTxtBtn;
        internal RibbonMenu BatchCalculation;
        internal RibbonButton NumberAddBtn;
        internal RibbonButton NumberSubBtn;
        internal RibbonButton NumberMulBtn;
        internal RibbonButton NumberDivideBtn;
        internal RibbonSplitButton RoundSplitBtn;
        internal RibbonButton RoundUpBtn;
        internal RibbonButton RoundDownBtn;
        internal RibbonButton RoundBankersBtn;
        internal RibbonButton RoundIntBtn;
        internal RibbonButton RoundStripIntBtn;
        internal RibbonMenu NormalNumberFormatSplitBtn;
        internal RibbonButton PrefixNumberFmtBtn;
        internal RibbonButton SufixNumberFmtBtn;
        internal RibbonButton DenominatorsNumberFmtBtn;
        internal RibbonButton ChineseNumber1NumberFmtBtn;
        internal RibbonButton ChineseNumber2NumberFmtBtn;
        internal RibbonButton ArrowNumberFmtBtn;
        internal RibbonButton LatitudeNumberFmtBtn;
        internal RibbonButton FormulaResult2NormalBtn;
        internal RibbonButton FormulaResult2TextBtn;
        internal RibbonMenu NumberFormatBox;
        internal RibbonButton WanNumberFmtBtn;
        internal RibbonButton M2NumberFmtBtn;
        internal RibbonButton QianFenNumberFmtBtn;
        internal RibbonButton YuanNumberFmtBtn;
        internal RibbonButton ConvertToChineseMoneyBtn;
        internal RibbonMenu UserNameMenu;
        internal RibbonButton MaskUserNameBtn;
        internal RibbonButton UserNameAlignBtn;
        internal RibbonButton UserNameExtractBtn;
        internal RibbonMenu IDCardMenu;
        internal RibbonButton IDCardMaskPartBtn;
        internal RibbonButton IDCardValidationBtn;
        internal RibbonButton IDCardGetBirthDayBtn;
        internal RibbonButton IDCardGetGenderBtn;
        internal RibbonButton IDCardGetAgeBtn;
        internal RibbonMenu PhoneMenu;
        internal RibbonButton MaskPhoneBtn;
        internal RibbonButton FormatPhoneBtn;
        internal RibbonButton RandomPhoneNumBtn;
        internal RibbonSplitButton HighLightCellToggleBtn;
        internal RibbonButton EnableHighLightCellBtn;
        internal RibbonButton HighLightCellSettingBtn;
        internal RibbonButton SettingsBtn;
        internal RibbonButton About;
        internal RibbonButton ExampleBtn;
        internal RibbonButton ExcelTestBtn;
        internal RibbonButton RibbonCollection;
        internal RibbonButton RibbonLoadingBtn;
    }
}
