/*
 * Formats, masks and generates 11-character mobile numbers as plain strings. The two transforms
 * cut the input at fixed positions 3 and 7 and return inputs shorter than 11 characters unchanged;
 * nothing checks that the characters are digits.
 */
using System;

namespace GarroZa
{
    public static class PhoneNumberProcessMethods
    {
        /// <summary>
        /// 批量格式化手机号
        /// </summary>
        public static string FormatPhoneNumber(string splitText, string input)
        {
            string output = input;
            if (input.Length >= 11)
            {
                // Example: "13812345678" with "-" gives "138-1234-5678"; characters past the
                // eleventh stay attached to the last group.
                output = input.Substring(0, 3) + splitText + input.Substring(3, 4) + splitText + input.Substring(7);
            }
            return output;
        }

        /// <summary>
        /// 批量格式化手机号 处理隐私文件
        /// </summary>
        public static string MaskPhoneNumber(string input)
        {
            string output = input;
            if (input.Length >= 11)
            {
                // Characters at indexes 3 to 6 become four stars, so "13812345678" gives
                // "138****5678".
                output = input.Substring(0, 3) + "****" + input.Substring(7);
            }
            return output;
        }

        /// <summary>
        /// 随机生成手机号
        /// </summary>
        public static string GenerateRandomPhoneNumber()
        {
            // 定义手机号码的前缀数组
            string[] prefixes = new string[] { "13", "14", "15", "16", "17", "18", "19" };

            // 初始化随机数生成器
            Random rand = new Random(DateTime.Now.Millisecond ^ Guid.NewGuid().GetHashCode());

            // 随机选择一个前缀
            string prefix = prefixes[rand.Next(prefixes.Length)];

            // 生成剩下的9位数字
            string suffix = "";
            // Always appends exactly 9 digits, so with the two-character prefix the result is 11
            // characters long.
            for (int i = 0; i < 9; i++)
            {
                suffix += rand.Next(10).ToString();
            }

            // 将前缀和后缀连接成完整的手机号
            return prefix + suffix;
        }

    }
}
