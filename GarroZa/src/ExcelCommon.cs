/*
 * Static helpers for Excel-style text work: one turns a column number into its letter label, the
 * other keeps or deletes chosen kinds of characters in a string. The second joins the regex for
 * each selected option into a single alternation and runs it once over the input.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace GarroZa
{
    public static class ExcelCommon
    {

        /// <summary>
        /// 将列的数字转换为 Excel 列标（如 1 -> A，27 -> AA）。
        /// </summary>
        /// <param name="columnNumber">列的数字</param>
        /// <returns>返回对应的 Excel 列标</returns>
        public static string ColumnNumberToLetter(int columnNumber)
        {
            const int NUM = 26; // 26个字母

            // Zero or a negative number skips the loop and returns an empty string.
            string columnLetter = "";
            while (columnNumber > 0)
            {
                // Column letters count in base 26 with no zero digit, so one is subtracted before
                // taking the remainder; e.g. 28 gives remainder 1 (B), then (28-1-1)/26 = 1 gives
                // A, so the result is AB.
                int remainder = (columnNumber - 1) % NUM;
                // 65 is 'A'; each letter is put in front because the lowest digit is found first.
                columnLetter = Convert.ToChar(65 + remainder) + columnLetter;
                columnNumber = (columnNumber - remainder - 1) / NUM;
            }
            return columnLetter;
        }

        /// <summary>
        /// A null input or null options throws inside the try, and the catch turns that into an
        /// empty result.
        /// </summary>
        public static string ExtractRemoveText(string input , EnumExtractRemoveStringOperation operation , List<EnumExtractionOptions> options)
        {
            string result = "";
            try
            {

                string pattern = "";

                List<string> patterns = new List<string>();
                if (options.Contains(EnumExtractionOptions.Spaces))
                {
                    patterns.Add(@"\s+"); // 空格及空白符
                }

                if (options.Contains(EnumExtractionOptions.EnglishCharacters))
                {
                    patterns.Add(@"[a-zA-Z]+"); // 英文字符
                }

                if (options.Contains(EnumExtractionOptions.Punctuation))
                {
                    patterns.Add(@"[!""#$%&'()*+,\-./:;<=>?@[\]^_`{|}~]+");
                }

                if (options.Contains(EnumExtractionOptions.ChineseCharacters))
                {
                    // Covers only the basic CJK Unified Ideographs block.
                    patterns.Add(@"[\u4e00-\u9fa5]+");
                }

                if (options.Contains(EnumExtractionOptions.Numbers))
                {
                    patterns.Add(@"\d+");
                }

                // With nothing selected, both operations return an empty string, not the unchanged
                // input.
                if (patterns.Count < 1)
                {
                    return string.Empty;
                }

                // For example, Extract with English and Numbers on "a1-b2" joins the matches a, 1,
                // b, 2 into "a1b2".
                pattern = string.Join("|", patterns);

                if (operation == EnumExtractRemoveStringOperation.Extract)
                {
                    MatchCollection matches = Regex.Matches(input, pattern);
                    result = string.Join("", matches.Cast<Match>().Select(m => m.Value));
                }
                else if (operation == EnumExtractRemoveStringOperation.Remove)
                {
                    result = Regex.Replace(input, pattern, "");
                }
            }
            catch (Exception)
            {
            }

            return result;
        }
    }
}
