/*
 * Writes the sign first, then rounds the amount to whole fen and splits it into yuan, jiao and
 * fen. Yuan digits are written from the most significant down. Each non-zero digit gets its unit
 * within its group of four, and a group unit closes each group that holds a non-zero digit. A run
 * of zeros becomes one 零, and only when a non-zero digit follows it.
 */
using System;
using System.Text;

namespace GarroZa
{
    /// <summary>
    /// Writes an amount as Chinese upper-case money text (壹仟贰佰叁拾肆元伍角陆分), rounded to the fen.
    /// </summary>
    public static class NumberToChineseMoney
    {
        private const string Digits = "零壹贰叁肆伍陆柒捌玖";
        private static readonly string[] DigitUnits = { "", "拾", "佰", "仟" };
        /// <summary>
        /// The index is pos / 4 % 4, so pos 4 gives 万, 8 gives 亿 and 12 gives 万 again.
        /// </summary>
        private static readonly string[] GroupUnits = { "", "万", "亿", "万" };

        public static string Convert(decimal money)
        {
            var text = new StringBuilder();
            if (money < 0)
            {
                text.Append("负");
                money = -money;
            }
            // Halves round away from zero: 1.005 gives 100.5, which becomes 101 fen.
            long fen = (long)Math.Round(money * 100, MidpointRounding.AwayFromZero);
            long yuan = fen / 100;
            // For example, 12345 fen gives yuan 123, jiao 4 and cent 5.
            int jiao = (int)(fen / 10 % 10), cent = (int)(fen % 10);

            if (yuan > 0)
            {
                string digits = yuan.ToString();
                bool pendingZero = false;
                for (int i = 0; i < digits.Length; i++)
                {
                    // pos is the digit's power of ten: in "1204", i = 0 gives pos 3, written as
                    // 壹仟.
                    int pos = digits.Length - 1 - i, digit = digits[i] - '0';
                    if (digit == 0)
                    {
                        pendingZero = true;
                    }
                    else
                    {
                        // For 1004, the two zeros only set the flag, so the text is 壹仟零肆元. For
                        // 100000, the trailing zeros write nothing, giving 壹拾万元.
                        if (pendingZero)
                            text.Append('零');
                        pendingZero = false;
                        text.Append(Digits[digit]).Append(DigitUnits[pos % 4]);
                    }
                    // A group unit is written when its group of four holds a non-zero digit.
                    if (pos % 4 == 0 && pos > 0 && HasDigitInGroup(digits, i))
                        text.Append(GroupUnits[pos / 4 % 4]);
                }
                text.Append('元');
            }
            if (jiao == 0 && cent == 0)
                return (yuan == 0 ? text.Append("零元") : text).Append('整').ToString();
            if (jiao > 0)
                text.Append(Digits[jiao]).Append('角');
            else if (yuan > 0)
                text.Append('零');
            if (cent > 0)
                text.Append(Digits[cent]).Append('分');
            return text.ToString();
        }

        /// <summary>
        /// Checks lastIndex and up to three digits before it, stopping at index 0. For 100000000,
        /// the 万 group (indices 1 to 4) is all zeros, so the result is 壹亿元 with no 万.
        /// </summary>
        private static bool HasDigitInGroup(string digits, int lastIndex)
        {
            for (int i = lastIndex; i >= 0 && i > lastIndex - 4; i--)
            {
                if (digits[i] != '0')
                    return true;
            }
            return false;
        }
    }
}
