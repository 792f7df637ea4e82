/*
 * Reads and writes settings in an ini text file by rescanning or rewriting the whole file on every
 * call, with no in-memory cache. FindValue underlies every read: it loads all lines and returns
 * the trimmed value of the first matching key in a section of the requested name. WriteString
 * replaces a key in place or inserts it into its section, and appends the section when it is
 * absent. The typed and Base64 helpers convert values to and from the strings these two methods
 * handle.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace CyroTra
{
    /// <summary>
    /// 配置文件（ini格式：[section] 与 key=value 行）读写。
    /// 每次读写都直接访问文件，多个宿主共用同一个配置文件；section和key不区分大小写，以';'或'#'开头的行是注释。
    /// </summary>
    public class IniOperations
    {
        /// <summary>
        /// Static, so every instance in the process shares one lock and their file reads and
        /// rewrites do not interleave.
        /// </summary>
        private static readonly object _FileLock = new object();

        private readonly string _IniFilePath;

        public IniOperations(string iniFilePath)
        {
            _IniFilePath = iniFilePath;
        }

        /// <summary>
        /// 读取值；文件、section或key不存在时返回defaultValue
        /// </summary>
        public string ReadString(string section, string key, string defaultValue)
        {
            string value = FindValue(section, key);
            return value ?? defaultValue;
        }

        public void WriteString(string section, string key, string value)
        {
            lock (_FileLock)
            {
                List<string> lines = File.Exists(_IniFilePath) ? new List<string>(File.ReadAllLines(_IniFilePath)) : new List<string>();
                string newLine = $"{key}={value}";
                int sectionLine = -1;
                int insertAt = -1;
                for (int i = 0; i < lines.Count; i++)
                {
                    if (TryParseSection(lines[i], out string name))
                    {
                        // Reaching the next section header after the target ends the search, so
                        // only the first section with a matching name is updated.
                        if (sectionLine >= 0)
                        {
                            break;
                        }
                        if (string.Equals(name, section, StringComparison.OrdinalIgnoreCase))
                        {
                            sectionLine = i;
                            insertAt = i + 1;
                        }
                        continue;
                    }
                    if (sectionLine < 0)
                    {
                        continue;
                    }
                    // The key is replaced in place, keeping its position among the other lines,
                    // and the file is written before returning.
                    if (TryParseKeyValue(lines[i], out string k, out _) && string.Equals(k, key, StringComparison.OrdinalIgnoreCase))
                    {
                        lines[i] = newLine;
                        File.WriteAllLines(_IniFilePath, lines);
                        return;
                    }
                    // insertAt follows the last non-blank line of the section, comment lines
                    // included, so a new key goes before the blank lines that separate sections:
                    // writing y=2 into [A] of "[A]", "x=1", "", "[B]" gives "[A]", "x=1", "y=2",
                    // "", "[B]".
                    if (lines[i].Trim().Length > 0)
                    {
                        insertAt = i + 1;
                    }
                }
                // When the section is missing, it is appended with the key at the end of the file,
                // with no blank line before it.
                if (sectionLine < 0)
                {
                    lines.Add($"[{section}]");
                    lines.Add(newLine);
                }
                else
                {
                    lines.Insert(insertAt, newLine);
                }
                File.WriteAllLines(_IniFilePath, lines);
            }
        }

        /// <summary>
        /// 读取整数；不存在或不是整数时返回defaultValue
        /// </summary>
        public int ReadInt(string section, string key, int defaultValue)
        {
            return int.TryParse(FindValue(section, key), out int value) ? value : defaultValue;
        }

        public void WriteInt(string section, string key, int value)
        {
            WriteString(section, key, value.ToString());
        }

        /// <summary>
        /// 读取布尔值：true/false（不区分大小写）或整数（非0为true）；其他或不存在时返回defaultValue
        /// </summary>
        public bool ReadBool(string section, string key, bool defaultValue)
        {
            string value = FindValue(section, key);
            // bool.TryParse accepts only true or false in any letter case, so "1" falls through to
            // the integer check and "yes" returns defaultValue.
            if (bool.TryParse(value, out bool b))
            {
                return b;
            }
            if (int.TryParse(value, out int i))
            {
                return i != 0;
            }
            return defaultValue;
        }

        public void WriteBool(string section, string key, bool value)
        {
            WriteString(section, key, value ? "true" : "false");
        }

        public bool IsSettingKeyExist(string section, string key)
        {
            return FindValue(section, key) != null;
        }

        /// <summary>
        /// Writes a text in the form ReadEncodedString reads: Base64 of its UTF-8 bytes, so a
        /// multi-line text fits one ini line.
        /// </summary>
        public void WriteEncodedString(string section, string key, string value)
        {
            // A null value is stored as an empty string, which ReadEncodedString returns as empty
            // with no error.
            WriteString(section, key, Convert.ToBase64String(Encoding.UTF8.GetBytes(value ?? "")));
        }

        /// <summary>
        /// 读取编码保存的文本（UTF-8文本的Base64，使多行文本能存成一行）；
        /// 不存在时返回空串；无法解码时返回空串，errStr为错误信息
        /// </summary>
        public string ReadEncodedString(string section, string key, out string errStr)
        {
            errStr = "";
            string value = FindValue(section, key);
            // Empty and missing values both return "" with errStr left empty; only a value that is
            // not valid Base64 sets errStr.
            if (string.IsNullOrEmpty(value))
            {
                return "";
            }
            try
            {
                return Encoding.UTF8.GetString(Convert.FromBase64String(value));
            }
            catch (FormatException ex)
            {
                errStr = ex.Message;
                return "";
            }
        }

        /// <summary>
        /// 返回section中key的值（去掉首尾空白），找不到为null
        /// </summary>
        private string FindValue(string section, string key)
        {
            string[] lines;
            lock (_FileLock)
            {
                if (!File.Exists(_IniFilePath))
                {
                    return null;
                }
                lines = File.ReadAllLines(_IniFilePath);
            }
            bool inSection = false;
            foreach (string line in lines)
            {
                if (TryParseSection(line, out string name))
                {
                    // Every section header resets inSection, so a section name that appears twice
                    // is searched in both places and the first match wins.
                    inSection = string.Equals(name, section, StringComparison.OrdinalIgnoreCase);
                    continue;
                }
                if (inSection && TryParseKeyValue(line, out string k, out string v) && string.Equals(k, key, StringComparison.OrdinalIgnoreCase))
                {
                    return v;
                }
            }
            return null;
        }

        private static bool TryParseSection(string line, out string name)
        {
            string text = line.Trim();
            if (text.Length >= 2 && text[0] == '[' && text[text.Length - 1] == ']')
            {
                name = text.Substring(1, text.Length - 2).Trim();
                return true;
            }
            name = null;
            return false;
        }

        private static bool TryParseKeyValue(string line, out string key, out string value)
        {
            string text = line.Trim();
            int eq = text.IndexOf('=');
            // The split is at the first '=', so a value may contain '=' (a=b=c gives key a and
            // value b=c); a line that starts with '=' has no key and is skipped.
            if (text.Length == 0 || text[0] == ';' || text[0] == '#' || eq <= 0)
            {
                key = value = null;
                return false;
            }
            key = text.Substring(0, eq).Trim();
            value = text.Substring(eq + 1).Trim();
            return true;
        }
    }
}
