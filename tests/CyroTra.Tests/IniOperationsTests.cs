/*
 * Exercises IniOperations against a temporary .settings file that is deleted after each test. It
 * covers typed writes read back by a second instance, a hand-written file with comments, spacing
 * and mixed case, and base64-encoded text read through ReadEncodedString, including text that
 * fails to decode.
 */
using System;
using System.IO;
using System.Text;
using Xunit;

namespace CyroTra.Tests
{
    public class IniOperationsTests : IDisposable
    {
        private readonly string _IniFile = Path.Combine(Path.GetTempPath(), $"cyrotra_{Guid.NewGuid():N}.settings");

        public void Dispose()
        {
            File.Delete(_IniFile);
        }

        [Fact]
        public void ValuesWrittenAreReadBackFromTheFile()
        {
            var writer = new IniOperations(_IniFile);
            writer.WriteString("LLMSettings", "PrivateServerHost", "http://127.0.0.1:11535");
            writer.WriteInt("general", "ReleaseBeta", 1);
            writer.WriteBool("AppSetting", "EnabledDeepThink", true);
            // The second WriteBool replaces the first, which is why the read below gives false
            // even though its default is true.
            writer.WriteBool("AppSetting", "EnabledDeepThink", false);

            var reader = new IniOperations(_IniFile);
            Assert.Equal("http://127.0.0.1:11535", reader.ReadString("LLMSettings", "PrivateServerHost", ""));
            Assert.Equal(1, reader.ReadInt("general", "ReleaseBeta", 0));
            Assert.False(reader.ReadBool("AppSetting", "EnabledDeepThink", true));
            Assert.True(reader.IsSettingKeyExist("AppSetting", "EnabledDeepThink"));
            Assert.False(reader.IsSettingKeyExist("AppSetting", "EnabledBetaUpdate"));
            // A key that is not there returns the caller's default, here 7.
            Assert.Equal(7, reader.ReadInt("general", "Missing", 7));
            // An overwritten key keeps a single line in its section.
            Assert.Single(File.ReadAllLines(_IniFile), l => l.StartsWith("EnabledDeepThink="));
        }

        [Fact]
        public void HandWrittenFileIsReadCaseInsensitivelyAndSkipsComments()
        {
            // Lines starting with ; or # are comments, the key and value carry spaces around them,
            // and the section and key names differ in case from the lookups below.
            File.WriteAllLines(_IniFile, new[]
            {
                "; settings",
                "[General]",
                "  releasebeta = 1  ",
                "[AppSetting]",
                "# EnabledBetaUpdate=true",
                "LastCheckUpdateTime=2024-05-01 10:00:00"
            });
            var ini = new IniOperations(_IniFile);

            Assert.Equal(1, ini.ReadInt("general", "ReleaseBeta", 0));
            Assert.False(ini.IsSettingKeyExist("AppSetting", "EnabledBetaUpdate"));
            Assert.Equal("2024-05-01 10:00:00", ini.ReadString("AppSetting", "LastCheckUpdateTime", ""));
            // A key of another section is not found.
            Assert.Equal("", ini.ReadString("General", "LastCheckUpdateTime", ""));
        }

        [Fact]
        public void EncodedMultiLineTextFitsOneLineAndIsDecoded()
        {
            string prompt = "第一行：周报\r\n- 本周完成\n- 下周计划 = 3 项";
            var ini = new IniOperations(_IniFile);
            ini.WriteString("UserCustom", "WeeklyReportPrompt", Convert.ToBase64String(Encoding.UTF8.GetBytes(prompt)));

            // Base64 has no line breaks, so the multi-line prompt takes a single key line; with
            // the section header the file has two lines.
            Assert.Equal(2, File.ReadAllLines(_IniFile).Length);
            // ReadEncodedString undoes the base64 and UTF-8 steps, and it leaves errStr empty on
            // success.
            Assert.Equal(prompt, ini.ReadEncodedString("UserCustom", "WeeklyReportPrompt", out string errStr));
            Assert.Equal("", errStr);
        }

        [Fact]
        public void EncodedTextThatCannotBeDecodedGivesEmptyTextAndAnError()
        {
            var ini = new IniOperations(_IniFile);
            // The value is written as plain text, not base64, so the decode must fail.
            ini.WriteString("UserCustom", "MeetingSummaryPrompt", "not base64!");

            Assert.Equal("", ini.ReadEncodedString("UserCustom", "MeetingSummaryPrompt", out string errStr));
            Assert.NotEqual("", errStr);
            // A key that is absent counts as no error: the text and errStr both come back empty.
            Assert.Equal("", ini.ReadEncodedString("UserCustom", "ContentSummaryPrompt", out errStr));
            Assert.Equal("", errStr);
        }
    }
}
