using System;

namespace GarroZa
{
    /// <summary>
    /// None is zero so an unset value means no arithmetic is chosen.
    /// </summary>
    public enum EnumCellsOperationType
    {
        None = 0,
        Add,
        Subtract,
        Multiply,
        Divide
    }

    public enum EnumExtractRemoveStringOperation
    {
        None = 0,
        Extract,
        Remove
    }

    /// <summary>
    /// No explicit values, so reordering members changes their integer values.
    /// </summary>
    public enum EnumExtractionOptions
    {
        Spaces,
        EnglishCharacters,
        Punctuation,
        ChineseCharacters,
        Numbers
    }

    public enum EnumFastTypeDataType
    {
        None,
        NumberFormatLocal,
        FieldValidation
    }

    /// <summary>
    /// 公式结果显示格式
    /// </summary>
    /// <remarks>
    /// None - 无
    /// Normal - 常规
    /// Text - 文本
    /// Decimal - 数值
    /// </remarks>
    public enum EnumFormulaResultFormat
    {
        None,
        Normal,
        Text,
        Decimal
    }

    /// <summary>
    /// Explicit values let genders be stored or compared as integers without depending on member
    /// order.
    /// </summary>
    public enum EnumGenderType
    {
        Male = 0,
        Female = 1,
        Other = 2
    }

    public enum EnumHighlightCellShowStyle
    {
        RowAndColumn, RowOnly, ColumnOnly
    }

    /// <summary>
    /// Values are fixed explicitly so stored or passed integers keep their meaning if members are
    /// reordered.
    /// </summary>
    public enum EnumIDCardOperationType
    {
        None = 0,
        Verify = 1,
        GetGender = 2,
        GetBirthday = 3,
        GetAge = 4,
        GetProvince = 5,
        GetCity = 6,
        GetAddress = 7
    }

    public enum EnumInsertPicturePosition
    {
        None = 0,
        RightCell = 1,
        LeftCell = 2,
        BelowPicture = 3,
        UpPicture = 4
    }

    public enum EnumInsertPictureSizeMode
    {
        None = 0,
        CellSize = 1,
        CustomSize = 2
    }

    /// <summary>
    /// 范围数据类型
    /// </summary>
    /// <remarks>
    /// None - 无
    /// Array - 范围数组
    /// SignleObject - 单个范围
    /// </remarks>
    public enum EnumLastRangeDataType
    {
        /// <summary>
        /// SignleObject keeps its spelling because renaming it breaks any code that refers to it by
        /// name.
        /// </summary>
        None,
        Array,
        SignleObject
    }

    public enum EnumMaskIDCardType
    {
        None,
        Birthday,
        IDCardNo,
        Last6Digits
    }

    public enum EnumMaskUserNameType
    {
        None = 0,
        FirstName,
        LastName,
        FirstLetter,
        AskUserSelect
    }

    /// <summary>
    /// 数字格式类型
    /// </summary>
    /// <remarks>
    /// Chinese1 - 中文大写
    /// Chinese2 - 中文小写
    /// Denominators - 分母
    /// Prefix - 添加前缀
    /// Suffix - 添加后缀
    /// Latitude - 经纬度自动格式化
    /// </remarks>
    public enum EnumNumberFormatType
    {
        /// <summary>
        /// Members without explicit values are numbered by position, so new formats belong at the
        /// end.
        /// </summary>
        None,
        General,
        BigWan1,
        BigWan2,
        QianFen,
        Yuan,
        M2,
        NormalNumber,
        Arrows,
        Chinese1,
        Chinese2,
        Denominators,
        Prefix,
        Suffix,
        Latitude,
        BigYi,
        BigWan = BigWan1
    }

    public enum EnumRoundingMode
    {
        /// <summary>
        /// None is zero so a default-initialized value selects no rounding.
        /// </summary>
        None = 0,
        /// <summary>
        /// 四舍六入五留双舍入方式
        /// </summary>
        RoundHalfEven,
        /// <summary>
        /// 向上舍入方式
        /// </summary>
        RoundUp,
        /// <summary>
        /// 向下舍入方式
        /// </summary>
        RoundDown,
        /// <summary>
        /// 银行家舍入原则
        /// </summary>
        RoundBankers,
        /// <summary>
        /// 取整数舍入方式
        /// </summary>
        RoundInt,
        /// <summary>
        /// 截取整数舍入方式
        /// </summary>
        RoundStripInt,
        /// <summary>
        /// 四舍五入舍入方式
        /// </summary>
        RoundHalfUp
    }
}
