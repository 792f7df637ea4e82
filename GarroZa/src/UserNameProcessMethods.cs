/*
 * Splits personal names into a surname part and a given part and builds masked or aligned forms
 * from them. ParseName does the split: text with a space splits at the first space; otherwise a
 * two-character surname from the list built in the constructor is taken whole, else only the first
 * character. MaskUserName and AlignUserName both start from ParseName and return the input
 * unchanged when either part is empty, while ExtractName splits a list on a separator and aligns
 * each non-blank piece. Exceptions are caught and written to the console, leaving the default or
 * partly built result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace GarroZa
{
    public class UserNameProcessMethods
    {
        public UserNameProcessMethods()
        {
            string surNameRegex = "欧阳、司马、上官、东方、独孤、南宫、万俟、闻人、夏侯、诸葛、" +
                "尉迟、公羊、赫连、皇甫、濮阳、公冶、太叔、申屠、公孙、慕容";
            // Splitting on '、' yields the two-character compound surnames that ParseName checks
            // the first two characters against.
            _SurNameList = surNameRegex.Split('、').ToList();
        }


        /// <summary>
        /// The field initializer runs before the constructor body, so the constructor's assignment
        /// replaces this empty list.
        /// </summary>
        private List<string> _SurNameList = new List<string>();

        /// <summary>
        /// 将姓名拆分，若无法识别则只拆分姓（1个字）
        /// </summary>
        /// <param name="userName"></param>
        /// <returns></returns>
        private ( string, string) ParseName(string userName)
        {
            string userFirstName = "";
            string userLastName = "";

            try
            {
                userName = userName.Trim();
                // A space takes precedence over the surname list: the text before the first space
                // becomes the first part and everything after it the second, so "John Smith" gives
                // ("John", "Smith").
                if (userName.Contains(" "))
                {
                    // 空格分开的名字
                    int spaceIndex = userName.IndexOf(" ");
                    userFirstName = userName.Substring(0, spaceIndex);
                    userLastName = userName.Substring(spaceIndex + 1);
                    return (userFirstName, userLastName);
                }

                // For a one-character name Substring(0, 2) throws; the catch then returns two
                // empty strings, so callers pass such names through unchanged, and a null name
                // ends the same way.
                if (_SurNameList.Contains(userName.Substring(0, 2)))
                {
                    // 复姓
                    userFirstName = userName.Substring(0, 2);
                    userLastName = userName.Substring(2);
                }
                else
                {
                    userFirstName = userName.Substring(0, 1);
                    userLastName = userName.Substring(1);
                }
                userFirstName = userFirstName?.Trim();
                userLastName = userLastName?.Trim();
            }
            catch (Exception ex) { Console.WriteLine(ex); }
            return (userFirstName, userLastName);
        }


        public string MaskUserName(EnumMaskUserNameType maskType, string userName)
        {
            string output = "";

            try
            {
                ( string, string) namesTuple = ParseName(userName);
                string userFirstName = namesTuple.Item1;
                string userLastName = namesTuple.Item2;
                if(string.IsNullOrEmpty(userFirstName) || string.IsNullOrEmpty(userLastName))
                {
                    return userName;
                }
                // For a three-character name with a one-character surname, FirstName gives one
                // star plus the last two characters, and LastName keeps the surname followed by
                // two stars.
                if (maskType == EnumMaskUserNameType.FirstName)
                {
                    output = new string('*', userFirstName.Length) + userLastName;
                }
                else if (maskType == EnumMaskUserNameType.LastName)
                {
                    output = userFirstName + new string('*', userLastName.Length);
                }
                else if (maskType == EnumMaskUserNameType.FirstLetter)
                {
                    // The star count comes from the original input's length, not from the parsed
                    // parts, so a space or surrounding whitespace in the input adds stars.
                    output = userFirstName.Substring(0, 1) + new string('*', userName.Length - 1);
                }
            }
            catch (Exception ex) { Console.WriteLine(ex); }
            return output;
        }



        /// <summary>
        /// 对齐姓名，name是已经拆分好的分词
        /// </summary>
        /// <param name="userName"></param>
        /// <returns></returns>
        public string AlignUserName(string userName)
        {
            string output = "";
            try
            {
                ( string, string) namesTuple = ParseName(userName);
                string userFirstName = namesTuple.Item1;
                string userLastName = namesTuple.Item2;
                if(string.IsNullOrEmpty(userFirstName) || string.IsNullOrEmpty(userLastName))
                {
                    return userName;
                }
                // 匹配英文名，名字之间用一个空格分开
                if (Regex.IsMatch(userFirstName, @"^[a-zA-Z]+$"))
                {
                    output = userFirstName + " " + userLastName;
                }
                else if (userName.Length == 2)
                {
                    // 两个字的中文名，姓后面加4个空格
                    output = userFirstName + "    " + userLastName;
                }
                else
                {
                    // Names of three or more characters, with or without a compound surname, come
                    // back exactly as passed in.
                    output = userName;
                }
            }
            catch (Exception ex) { Console.WriteLine(ex); }
            return output;
        }


        public List<string> ExtractName(string input, char splitChar)
        {
            List<string> output = new List<string>();
            try
            {
                // Without the separator the whole input is returned as a single item, neither
                // trimmed nor aligned.
                if (input.Contains(splitChar) == false)
                {
                    output.Add(input);
                    return output;
                }

                var words = input.Split(new char[] { splitChar });

                foreach (var word in words)
                {
                    var alignedName = word.Trim();
                    // Blank pieces from doubled, leading or trailing separators are dropped, so
                    // "A,,B," split on ',' yields two items.
                    if (alignedName.Length > 0)
                    {
                        string item = AlignUserName(alignedName);
                        output.Add(item);
                    }
                }
            }
            catch (Exception ex) { Console.WriteLine(ex); }
            // A null input makes Contains throw, and the catch leaves the list empty.
            return output;
        }
    }
}
