// Stands in for the enums of Microsoft.Office.Interop.Excel (the Excel primary interop
// assembly) that the Excel add-in names, with the host's values.
namespace Microsoft.Office.Interop.Excel
{
    public enum XlCalculation
    {
        xlCalculationAutomatic = -4105,
        xlCalculationManual = -4135,
        xlCalculationSemiautomatic = 2
    }

    public enum XlReferenceStyle
    {
        xlA1 = 1,
        xlR1C1 = -4150
    }

    public enum Constants
    {
        xlNone = -4142
    }

    public enum XlColorIndex
    {
        xlColorIndexAutomatic = -4105,
        xlColorIndexNone = -4142
    }

    public enum XlFormatConditionType
    {
        xlCellValue = 1,
        xlExpression = 2
    }

    public enum XlFormatConditionOperator
    {
        xlBetween = 1,
        xlNotBetween = 2,
        xlEqual = 3,
        xlNotEqual = 4,
        xlGreater = 5,
        xlLess = 6,
        xlGreaterEqual = 7,
        xlLessEqual = 8
    }

    public enum XlRgbColor
    {
        rgbLightGray = 13882323,
        rgbWhite = 16777215
    }

    public enum XlDirection
    {
        xlDown = -4121,
        xlToLeft = -4159,
        xlToRight = -4161,
        xlUp = -4162
    }

    /// <summary>
    /// Only the constants and formulas cell types are listed here, while Excel's XlCellType also
    /// has others, such as blanks and visible cells.
    /// </summary>
    public enum XlCellType
    {
        xlCellTypeConstants = 2,
        xlCellTypeFormulas = -4123
    }

    public enum XlPlacement
    {
        xlMoveAndSize = 1,
        xlMove = 2,
        xlFreeFloating = 3
    }
}
