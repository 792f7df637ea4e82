/*
 * Validates 15- and 18-character ID card numbers and derives values from them: an 18-digit
 * upgrade, masked strings, birth date, gender and age. Each method other than ValidateIDCard calls
 * it first and returns its default (empty string, default DateTime, EnumGenderType.Other or 0)
 * when validation fails, and it swallows exceptions the same way. CalculateAgeFromIDCard builds on
 * ExtractBirthdayFromIDCard, and 18-digit validation and upgrading share the same weighted mod-11
 * check-character rule.
 */
using System;
using System.Text.RegularExpressions;


namespace GarroZa
{
    public class UserIDCardProcessMethods
    {
        // 正则表达式用于验证18位和15位的身份证号码格式
        private static Regex _IDCardRegex = new Regex(@"(^\d{15}$)|(^\d{18}$)|(^\d{17}(\d|X|x)$)");

        // 用于18位身份证校验的校验位计算
        private static readonly char[] CheckCodes = new char[] { '1', '0', 'X', '9', '8', '7', '6', '5', '4', '3', '2' };

        // 验证身份证号是否有效
        public bool ValidateIDCard(string idCard)
        {
            bool isValid = false;
            try
            {
                // The regex accepts exactly 15 digits, or 17 digits followed by a digit, X or x.
                if (_IDCardRegex.IsMatch(idCard))
                {
                    if (idCard.Length == 15)
                    {
                        // 15-character numbers pass on format alone; no check character is
                        // computed for them.
                        return true;
                    }
                    // 18位身份证校验位的加权因子
                    int[] weights = { 7, 9, 10, 5, 8, 4, 2, 1, 6, 3, 7, 9, 10, 5, 8, 4, 2 };
                    char[] verifyCode = { '1', '0', 'X', '9', '8', '7', '6', '5', '4', '3', '2' };
                    int sum = 0;
                    for (int i = 0; i < 17; i++)
                    {
                        // Only the first 17 positions are parsed, and the regex has already
                        // guaranteed they are digits, so int.Parse cannot fail here.
                        int val = int.Parse(idCard[i].ToString());
                        sum += (val * weights[i]);
                    }
                    // Each digit times its weight is summed, and the sum mod 11 indexes the check
                    // table; for example a remainder of 2 selects 'X'.
                    char c = verifyCode[sum % 11];
                    // Also comparing against the lower-case form accepts a trailing 'x', which the
                    // regex allows.
                    if (idCard[17] == c || idCard[17] == char.ToLower(c))
                    {
                        isValid = true;
                    }
                }
            }
            catch (Exception err)
            {
            }
            // A null input makes Regex.IsMatch throw ArgumentNullException, and the catch turns
            // that into false.
            return isValid;
        }



        //将一代身份证号改为二代身份证号
        public string UpgradeIDCardNumber(string idCard)
        {
            var output = "";
            try
            {
                // 检查是否为有效的15位身份证号
                if (ValidateIDCard(idCard))
                {
                    if (idCard.Length == 15)
                    {
                        // 将15位身份证号码转换为18位
                        output = idCard.Insert(6, "19"); // 添加年份前缀
                        // Inserting "19" at index 6 widens the two-digit year to four digits,
                        // giving 17 digits; the check character is then computed from those 17
                        // with the same weights and table as validation and appended.
                        int[] weights = { 7, 9, 10, 5, 8, 4, 2, 1, 6, 3, 7, 9, 10, 5, 8, 4, 2 };
                        int sum = 0;
                        for (int i = 0; i < 17; i++)
                        {
                            // Subtracting '0' turns a digit character into its numeric value
                            // without parsing.
                            sum += (output[i] - '0') * weights[i];
                        }
                        output += CheckCodes[sum % 11];
                    }
                    else if (idCard.Length == 18)
                    {
                        // A validated 18-character number is already in the target form and is
                        // returned as is.
                        output = idCard;
                    }
                }
            }
            catch (Exception err) { }
            return output;
        }

        /// <summary>
        /// 根据遮蓋类型获取身份证遮蓋后的字符串
        /// </summary>
        public string MaskIDCard(string idCard, EnumMaskIDCardType maskType)
        {
            string output = "";
            try
            {
                if (ValidateIDCard(idCard))
                {
                    var lenIdCard = idCard.Length;
                    switch (maskType)
                    {
                        case EnumMaskIDCardType.Birthday:
                            int frontDigits = 6;
                            // Birthday mode keeps the 6-character prefix plus the last 3 (15
                            // characters) or 4 (18 characters) characters: 18 characters give 6 +
                            // 8 stars + 4, 15 give 6 + 6 stars + 3.
                            int backDigits = (lenIdCard == 15) ? 3 : 4;
                            int middleDigits = lenIdCard - frontDigits - backDigits;
                            string frontStr = idCard.Substring(0, frontDigits);
                            string backStr = idCard.Substring(lenIdCard - backDigits, backDigits);
                            output = frontStr + new string('*', middleDigits) + backStr;
                            break;
                        case EnumMaskIDCardType.IDCardNo:
                            // Keeps the first 4 characters and stars every other one, so an
                            // 18-character number gives 4 + 14 stars.
                            output = idCard.Substring(0, 4) + new string('*', idCard.Length - 4);
                            break;
                        case EnumMaskIDCardType.Last6Digits:
                            // Replaces the last 6 characters with stars and keeps the rest.
                            output = idCard.Substring(0, idCard.Length - 6) + "******";
                            break;
                        // An unhandled mask type leaves output empty.
                        default:
                            break;
                    }
                }
            }
            catch (Exception err) { }
            return output;
        }

        /// <summary>
        /// 获得址身份证的出生日期
        /// </summary>
        public DateTime ExtractBirthdayFromIDCard(string idCard)
        {
            DateTime output = new DateTime();
            try
            {
                if (ValidateIDCard(idCard))
                {
                    if (idCard.Length == 15)
                    {
                        // 15-character numbers hold a two-digit year at index 6, to which 1900 is
                        // added; month and day follow at indexes 8 and 10.
                        output = new DateTime(1900 + int.Parse(idCard.Substring(6, 2)),
                                        int.Parse(idCard.Substring(8, 2)),
                                        int.Parse(idCard.Substring(10, 2)));
                    }
                    else if (idCard.Length == 18)
                    {
                        // 18-character numbers hold a four-digit year at index 6, the month at 10
                        // and the day at 12.
                        output = new DateTime(
                                    int.Parse(idCard.Substring(6, 4)),  // 出生年份
                                    int.Parse(idCard.Substring(10, 2)), // 出生月份
                                    int.Parse(idCard.Substring(12, 2))  // 出生日期
                                    );
                    }
                }
            }
            catch (Exception err) { }
            // Digits that pass validation but form an impossible date make the DateTime
            // constructor throw; the catch then leaves the default DateTime.
            return output;
        }

        /// <summary>
        /// 获得身份证性别
        /// </summary>
        public EnumGenderType ExtractGenderFromIDCard(string idCard)
        {
            EnumGenderType output = EnumGenderType.Other;
            try
            {
                if (ValidateIDCard(idCard))
                {
                    // Reads index 14 for 15-character numbers or index 16 for 18-character ones;
                    // an even digit means Female and an odd digit means Male.
                    var digit = (idCard.Length == 15) ? 14 : 16;
                    if (int.Parse(idCard.Substring(digit, 1)) % 2 == 0)
                    {
                        output = EnumGenderType.Female;
                    }
                    else
                    {
                        output = EnumGenderType.Male;
                    }
                }
            }
            catch (Exception err) { }
            return output;
        }

        /// <summary>
        /// 获得身份证年龄
        /// </summary>
        public int CalculateAgeFromIDCard(string idCard)
        {
            int output = 0;
            try
            {
                if (ValidateIDCard(idCard))
                {
                    DateTime birthDate = ExtractBirthdayFromIDCard(idCard);
                    // Takes the difference in years, then subtracts one if this year's birthday
                    // has not come yet; born in month 8 and checked in month 3 of a year 34 later
                    // gives 34 - 1 = 33.
                    output = DateTime.Now.Year - birthDate.Year;
                    if (DateTime.Now.Month < birthDate.Month || (DateTime.Now.Month == birthDate.Month && DateTime.Now.Day < birthDate.Day))
                    {
                        output--;
                    }
                }
            }
            catch (Exception err) { }
            return output;
        }
    }
}
