/*
 * Runs SqliteHelper against a new database file for each test, with a Serilog logger that has no
 * sinks. The tests check three stores: backup records by source path, custom prompts by function
 * id, and API keys and LLM platforms by platform id. Dispose clears SQLite's connection pools
 * before it deletes the file.
 */
using Serilog;
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace CyroTra.Tests
{
    public class SqliteHelperTests : IDisposable
    {
        private readonly string _DbFile = Path.Combine(Path.GetTempPath(), $"cyrotra_{Guid.NewGuid():N}.db");
        private readonly SqliteHelper _Db;

        public SqliteHelperTests()
        {
            _Db = new SqliteHelper(_DbFile, new LoggerConfiguration().CreateLogger());
        }

        public void Dispose()
        {
            System.Data.SQLite.SQLiteConnection.ClearAllPools();
            File.Delete(_DbFile);
        }

        private BackupRecord Backup(string from, string to, DateTime time)
        {
            // Every record gets the same command, so the tests vary only the paths and times.
            return new BackupRecord { Command = "Rounding", ExecuteTime = time, FromPath = from, ToPath = to };
        }

        [Fact]
        public void BackupHistoriesOfAFileAreListedNewestFirst()
        {
            var t = new DateTime(2024, 5, 1, 10, 0, 0);
            // a_2 is five minutes later than a_1, and b_1 belongs to another file, so the list for
            // a.xlsx is a_2 then a_1 and leaves b_1 out.
            Assert.True(_Db.SetBackupRecord(Backup(@"C:\docs\a.xlsx", @"C:\bk\a_1.xlsx", t)));
            Assert.True(_Db.SetBackupRecord(Backup(@"C:\docs\a.xlsx", @"C:\bk\a_2.xlsx", t.AddMinutes(5))));
            Assert.True(_Db.SetBackupRecord(Backup(@"C:\docs\b.xlsx", @"C:\bk\b_1.xlsx", t.AddMinutes(1))));

            var histories = _Db.GetBackupHistories(@"C:\docs\a.xlsx", null);

            Assert.Equal(new[] { @"C:\bk\a_2.xlsx", @"C:\bk\a_1.xlsx" }, histories.Select(h => h.ToPath));
            Assert.Equal(t.AddMinutes(5), histories[0].ExecuteTime);
            Assert.Equal("Rounding", histories[0].Command);
        }

        [Fact]
        public void BackupHistoriesLeaveOutTheGivenIdsAndDeletedRecords()
        {
            var t = new DateTime(2024, 5, 1, 10, 0, 0);
            _Db.SetBackupRecord(Backup("a.docx", "a_1.docx", t));
            _Db.SetBackupRecord(Backup("a.docx", "a_2.docx", t.AddMinutes(1)));
            _Db.SetBackupRecord(Backup("a.docx", "a_3.docx", t.AddMinutes(2)));
            var all = _Db.GetBackupHistories("a.docx", null);

            // The first two ids of the newest-first list are those of a_3 and a_2, so excluding
            // them leaves only a_1.
            var others = _Db.GetBackupHistories("a.docx", all.Take(2).Select(r => r.Id).ToArray());
            Assert.Equal(new[] { "a_1.docx" }, others.Select(r => r.ToPath));

            // Deleting the same id twice returns true the first time and false the second;
            // afterwards only a_3 and a_2 remain, newest first.
            Assert.True(_Db.DelBackupRecord(others[0].Id));
            Assert.False(_Db.DelBackupRecord(others[0].Id));
            Assert.Equal(new[] { "a_3.docx", "a_2.docx" }, _Db.GetBackupHistories("a.docx", null).Select(r => r.ToPath));
        }

        private CustomPromptInfo Prompt(string id, FUNCTION_ID funcId, string text)
        {
            return new CustomPromptInfo { PromptId = id, EnumFunctionId = funcId, CustomPrompt = text, ExtraInfo = "", Version = "1.0.0" };
        }

        [Fact]
        public void CustomPromptsAreAddedUpdatedAndDeletedPerFunction()
        {
            // Two function ids by value, so the test does not depend on member names.
            var continueWrite = (FUNCTION_ID)1005;
            var polish = (FUNCTION_ID)1006;
            // Prompts of one function come back as p1 then p2, and the count argument caps the
            // list, so a count of 1 gives only p1; p3 belongs to the other function.
            Assert.True(_Db.AddCustomPrompt(Prompt("p1", continueWrite, "{\"name\":\"one\"}")));
            Assert.True(_Db.AddCustomPrompt(Prompt("p2", continueWrite, "{\"name\":\"two\"}")));
            Assert.True(_Db.AddCustomPrompt(Prompt("p3", polish, "{\"name\":\"three\"}")));

            Assert.Equal(new[] { "p1", "p2" }, _Db.GetCustomPromptInfosByFuncId(continueWrite, 5).Select(p => p.PromptId));
            Assert.Equal(new[] { "p1" }, _Db.GetCustomPromptInfosByFuncId(continueWrite, 1).Select(p => p.PromptId));

            // The update finds the row by PromptId and replaces the text, and the function id
            // stays 1005.
            Assert.True(_Db.UpdateCustomPrompt(Prompt("p2", continueWrite, "{\"name\":\"two v2\"}")));
            Assert.True(_Db.DeleteCustomPrompt("p1"));

            var left = _Db.GetCustomPromptInfosByFuncId(continueWrite, 5);
            Assert.Single(left);
            Assert.Equal("{\"name\":\"two v2\"}", left[0].CustomPrompt);
            Assert.Equal(continueWrite, left[0].EnumFunctionId);
        }

        [Fact]
        public void CustomPromptIdsAreUniqueAndUpdatingAMissingPromptFails()
        {
            var funcId = (FUNCTION_ID)1005;
            Assert.True(_Db.AddCustomPrompt(Prompt("p1", funcId, "a")));
            // A second add with the same PromptId fails and keeps the first text; an update or a
            // delete of an id that is not stored returns false.
            Assert.False(_Db.AddCustomPrompt(Prompt("p1", funcId, "b")));
            Assert.False(_Db.UpdateCustomPrompt(Prompt("p9", funcId, "c")));
            Assert.False(_Db.DeleteCustomPrompt("p9"));
            Assert.Equal("a", _Db.GetCustomPromptInfosByFuncId(funcId, 5).Single().CustomPrompt);
        }

        [Fact]
        public void ApiKeyOfAPlatformIsReplacedOnSaveAndMissingOnesReportAnError()
        {
            // Saving a second key for platform 400 under the name local-apikey replaces the first,
            // so the read gives k2.
            Assert.True(_Db.UpInsertApiKey(400, "local-apikey", new APIKeyModel { ApiKey = "k1" }, ""));
            Assert.True(_Db.UpInsertApiKey(400, "local-apikey", new APIKeyModel { ApiKey = "k2" }, ""));

            var (err, key) = _Db.GetApiKey(400, "local-apikey");
            Assert.Equal("", err);
            Assert.Equal("k2", key.ApiKey);

            (err, key) = _Db.GetApiKey(400, "cloud");
            // A name with no saved key gives a non-empty error and a null key.
            Assert.NotEqual("", err);
            Assert.Null(key);
        }

        [Fact]
        public void LastPlatformIdIsTheHighestSaved()
        {
            // With no platforms saved the result is 0; saving 401 and then 400 still gives 401, so
            // the result is the highest id, not the latest one saved.
            Assert.Equal(0, _Db.GetLastLLMPlatformId());
            Assert.True(_Db.UpInsertLLMPlatform(new PlatformDefine { Id = 401 }, ""));
            Assert.True(_Db.UpInsertLLMPlatform(new PlatformDefine { Id = 400 }, ""));
            Assert.Equal(401, _Db.GetLastLLMPlatformId());
        }
    }
}
