/*
 * Points ProgramData at a fresh temporary folder for each test and checks jobs that persist there:
 * chat history and conversation ids per scene, app fonts and language, and the sensitive word
 * list. Each test writes through one object and reads through a new one built on the same folder,
 * as a restart would. Dispose clears SQLite's connection pools before it removes the folder,
 * because pooled connections can keep the database file open; an IOException from the delete is
 * ignored.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace CyroTra.Tests
{
    /// <summary>
    /// Jobs that keep their files under %ProgramData%\SymeZo\OfficeAI; the tests point ProgramData at a
    /// temporary folder (one class, so they do not run in parallel with each other).
    /// </summary>
    [Collection("ProgramData")]
    public class ProgramDataTests : IDisposable
    {
        private readonly string _ProgramData = Path.Combine(Path.GetTempPath(), $"cyrotra_pd_{Guid.NewGuid():N}");

        public ProgramDataTests()
        {
            // xUnit builds a new instance for each test, so the variable is in place before any
            // AppBaseCtx of that test is created.
            Environment.SetEnvironmentVariable("ProgramData", _ProgramData);
        }

        public void Dispose()
        {
            System.Data.SQLite.SQLiteConnection.ClearAllPools();
            try
            {
                Directory.Delete(_ProgramData, true);
            }
            catch (IOException)
            {
            }
        }

        [Fact]
        public async Task ChatHistoryAndConversationIdAreKeptPerSceneAcrossRestarts()
        {
            var appCtx = new AppBaseCtx("Word", "16.0", true, "1.0.0", _ProgramData);
            var history = new ConversationHistoryManager(appCtx, "pane1");
            // Twelve layout messages are saved, and the load below asks for 10, so messages 3 to
            // 12 are expected, the same as Enumerable.Range(3, 10).
            for (int i = 1; i <= 12; i++)
            {
                await history.SaveChattingHistoryLocalAsync(EnumConversationSceneId.WordLayout, new RoleChatMessageModel { Role = RoleType.User, Content = $"layout {i}" });
            }
            // One writing message under the same pane checks that the scenes' histories are kept
            // apart.
            await history.SaveChattingHistoryLocalAsync(EnumConversationSceneId.WordWriting, new RoleChatMessageModel { Role = RoleType.Assistant, Content = "writing 1" });
            history.SetCurrentConversationId(EnumConversationSceneId.WordLayout, "conv-42");

            var reopened = new ConversationHistoryManager(appCtx, "pane1");
            await reopened.LoadChattingHistoryLocalAsync(EnumConversationSceneId.WordLayout, 10);

            var layout = reopened.GetLocalConversationHistoryList(EnumConversationSceneId.WordLayout);
            Assert.Equal(Enumerable.Range(3, 10).Select(i => $"layout {i}"), layout.Select(m => m.Content));
            Assert.Equal("conv-42", reopened.GetValidCurrentConversationId(EnumConversationSceneId.WordLayout));
            // WordWriting was given no conversation id, so its valid id is empty; pane2 shares the
            // folder but sees none of pane1's writing history.
            Assert.Equal("", reopened.GetValidCurrentConversationId(EnumConversationSceneId.WordWriting));
            Assert.Empty(new ConversationHistoryManager(appCtx, "pane2").GetLocalConversationHistoryList(EnumConversationSceneId.WordWriting));
        }

        [Fact]
        public void SavedFontsAndLanguageAreWhatTheNextStartReads()
        {
            var appCtx = new AppBaseCtx("Word", "16.0", true, "1.0.0", _ProgramData);
            var fonts = new AppSettings { SelectedFontFamily = "SimSun", ControlFontSizeNormal = 13.5, ControlFontSizeLarge = 18, DescriptionFontSizeSmall = 11, ButtonFontSizeSmall = 9 };
            new AppSettingsManager(appCtx, appCtx.AppLogger, appCtx.IniOp).WriteAppSettings(fonts, "zh-CN");

            // The start: a new context reads the language, MainWindowUI's settings manager the fonts.
            var restarted = new AppBaseCtx("Word", "16.0", true, "1.0.0", _ProgramData);
            Assert.Equal("zh-CN", restarted.AppLanguage);
            Assert.Equal(fonts, new AppSettingsManager(restarted, restarted.AppLogger, restarted.IniOp).ReadAppSettings());
            // After the read, FontStyleManager is expected to hold the saved normal control size,
            // 13.5, with 0.0 as the fallback.
            Assert.Equal(13.5, FontStyleManager.GetFontStyle(FontStyleManager.ControlFontSizeNormal, 0.0));
        }

        [Fact]
        public void SensitiveWordsFromTheWordListBlockText()
        {
            // Without the word list file, GetPasswordFilter returns empty text.
            Assert.Equal("", Common.GetPasswordFilter("no word list yet"));

            File.WriteAllLines(Path.Combine(Common.GetMyProgramDataPath(), Common.FileName_SensitiveWords), new[] { "secret-word", "", "Forbidden" });

            // The match ignores case: the list's Forbidden is found in "forbidden", and the entry
            // is returned as written in the list, while the blank line in the list matches
            // nothing.
            Assert.Equal("Forbidden", Common.GetPasswordFilter("this text is forbidden here"));
            Assert.Equal("", Common.GetPasswordFilter("harmless text"));
        }
    }
}
