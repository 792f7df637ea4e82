/*
 * Maps each EnumNumberFormatType value to an Excel number-format code string, held in one public
 * static dictionary that callers look up by enum key; looking up a value that has no entry through
 * the indexer throws KeyNotFoundException.
 */
using System.Collections.Generic;
using Microsoft.Office.Interop.Excel;

namespace GarroZa
{
    public static class NumberFormatClass
    {
        /// <summary>
        /// General maps to "@", which Excel treats as the text format rather than its General
        /// format; the field is not readonly, so a reassignment replaces the table for every later
        /// caller.
        /// </summary>
        public static Dictionary<EnumNumberFormatType, string> NumberFormatDict = new Dictionary<EnumNumberFormatType, string>()
        {
            { EnumNumberFormatType.General, "@" },
            { EnumNumberFormatType.BigWan1, " 0!.0,万"},
            { EnumNumberFormatType.BigWan2, " 0万"},
            { EnumNumberFormatType.QianFen, "#,##0[.0]_ "},
            { EnumNumberFormatType.Yuan, "0[.0]\"元\""},
            { EnumNumberFormatType.M2, "0[.0]\"m²\""},
            { EnumNumberFormatType.NormalNumber, " 0"},
            { EnumNumberFormatType.Prefix, "[fix]@"},
            { EnumNumberFormatType.Suffix, "@[fix]"},
            { EnumNumberFormatType.Denominators, "#??/[1]"},
            { EnumNumberFormatType.Chinese1, "[DBNum1][$-zh-CN]G/通用格式"},
            { EnumNumberFormatType.Chinese2, "[DBNum2][$-zh-CN]G/通用格式"},
            { EnumNumberFormatType.Arrows, "[绿色][>0]↑+0[.0];[红色][<0]↓-0[.0];;"},
            {EnumNumberFormatType.Latitude, "###° 00' 00''" },
            { EnumNumberFormatType.BigYi, " 0!.00,,亿"}
        };
    }
}
