/*
 * Keeps the app's local SQLite data: backup records per source file, custom prompts per function,
 * LLM platform definitions and their API keys. Each public method opens its own connection from
 * the string built in the constructor, runs one parameterized statement and disposes the
 * connection, so no connection or transaction spans two calls. Writes go through ExecuteNonQuery,
 * which throws; the public methods catch, log and turn a failure into false, 0, a partial or empty
 * list, or an error text. Platforms and API keys are stored as Json.NET text in one column each
 * and deserialized on read.
 */
using Newtonsoft.Json;
using Serilog;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;

namespace CyroTra
{
    /// <summary>
    /// 应用数据库（AppCtx.AppDataDBHelper）：文档备份记录、用户自定义提示词、用户添加的大模型平台及其API Key。
    /// 构造时创建所需的表；每次调用使用自己的连接，异常记录日志后返回false、空结果或null。
    /// </summary>
    public class SqliteHelper
    {
        /// <summary>
        /// Built once from dbPath; every method, including ExecuteNonQuery, opens a fresh
        /// connection with it.
        /// </summary>
        private readonly string _connectionString;
        private readonly ILogger _Logger;

        public SqliteHelper(string dbPath, ILogger logger)
        {
            _connectionString = $"Data Source={dbPath};Version=3;";
            _Logger = logger;
            // Tables are created on construction so later calls can assume they exist; if creation
            // fails it is only logged, and each later call then fails and logs on its own.
            CreateTables();
        }

        private void CreateTables()
        {
            try
            {
                // All four statements run as one command. IF NOT EXISTS makes this a no-op on an
                // existing database, so an existing table keeps its old columns. llm_api_keys has
                // a composite key, so one platform holds at most one key per access method.
                ExecuteNonQuery(@"CREATE TABLE IF NOT EXISTS backup_records (
                                    id INTEGER PRIMARY KEY AUTOINCREMENT,
                                    command TEXT,
                                    execute_time DATETIME,
                                    from_path TEXT,
                                    to_path TEXT);
                                CREATE TABLE IF NOT EXISTS custom_prompts (
                                    prompt_id TEXT PRIMARY KEY,
                                    function_id INTEGER,
                                    custom_prompt TEXT,
                                    extra_info TEXT,
                                    version TEXT);
                                CREATE TABLE IF NOT EXISTS llm_platforms (
                                    platform_id INTEGER PRIMARY KEY,
                                    platform_info TEXT,
                                    extra_info TEXT);
                                CREATE TABLE IF NOT EXISTS llm_api_keys (
                                    platform_id INTEGER,
                                    access_method TEXT,
                                    api_key_info TEXT,
                                    extra_info TEXT,
                                    PRIMARY KEY (platform_id, access_method));", null);
            }
            catch (Exception ex)
            {
                _Logger.Error(ex, "create app data tables failed");
            }
        }

        #region 备份记录

        public bool SetBackupRecord(BackupRecord record)
        {
            try
            {
                // The id is assigned by AUTOINCREMENT; true means no exception occurred, the
                // affected row count is not checked.
                ExecuteNonQuery("INSERT INTO backup_records (command, execute_time, from_path, to_path) VALUES (@command, @execute_time, @from_path, @to_path)",
                    new Dictionary<string, object>
                    {
                        { "@command", record.Command },
                        { "@execute_time", record.ExecuteTime },
                        { "@from_path", record.FromPath },
                        { "@to_path", record.ToPath }
                    });
                return true;
            }
            catch (Exception ex)
            {
                _Logger.Error(ex, "set backup record failed");
            }
            return false;
        }

        /// <summary>
        /// 文件fromPath的备份记录，最新的在前；excludeIds不为空时只返回id不在其中的其他记录
        /// </summary>
        public List<BackupRecord> GetBackupHistories(string fromPath, int[] excludeIds)
        {
            var records = new List<BackupRecord>();
            try
            {
                using (var connection = new SQLiteConnection(_connectionString))
                {
                    connection.Open();
                    using (var command = connection.CreateCommand())
                    {
                        // Newest first; id DESC breaks ties between equal execute_time values so
                        // the later insert comes first, e.g. ids 4 and 7 with the same time give
                        // 7, then 4.
                        command.CommandText = "SELECT id, command, execute_time, from_path, to_path FROM backup_records WHERE from_path = @from_path ORDER BY execute_time DESC, id DESC";
                        command.Parameters.AddWithValue("@from_path", fromPath);
                        using (var reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                int id = reader.GetInt32(0);
                                // excludeIds is applied in memory, not in SQL: rows 9, 7, 4 with
                                // excludeIds {7} give 9, 4; a null or empty array keeps every row.
                                if (excludeIds != null && excludeIds.Contains(id))
                                {
                                    continue;
                                }
                                // Null text columns become empty strings, while execute_time is
                                // read directly and has to hold a value the reader can return as a
                                // DateTime.
                                records.Add(new BackupRecord
                                {
                                    Id = id,
                                    Command = reader.IsDBNull(1) ? "" : reader.GetString(1),
                                    ExecuteTime = reader.GetDateTime(2),
                                    FromPath = reader.IsDBNull(3) ? "" : reader.GetString(3),
                                    ToPath = reader.IsDBNull(4) ? "" : reader.GetString(4)
                                });
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _Logger.Error(ex, "get backup histories failed");
            }
            // Rows added before an exception stay in the list, so a failure part way can return a
            // partial result rather than an empty one.
            return records;
        }

        public bool DelBackupRecord(int id)
        {
            // True only when a row with that id was removed; an unknown id affects 0 rows and
            // gives false.
            return Delete("DELETE FROM backup_records WHERE id = @id", "@id", id, "delete backup record failed");
        }

        #endregion

        #region 自定义提示词

        /// <summary>
        /// 功能funcId的自定义提示词，按添加顺序，最多limit条
        /// </summary>
        public List<CustomPromptInfo> GetCustomPromptInfosByFuncId(FUNCTION_ID funcId, int limit)
        {
            var prompts = new List<CustomPromptInfo>();
            try
            {
                using (var connection = new SQLiteConnection(_connectionString))
                {
                    connection.Open();
                    using (var command = connection.CreateCommand())
                    {
                        // Sorted by SQLite's internal rowid; SQLite treats a negative LIMIT as no
                        // bound, and a limit of 0 returns no rows.
                        command.CommandText = "SELECT prompt_id, function_id, custom_prompt, extra_info, version FROM custom_prompts WHERE function_id = @function_id ORDER BY rowid LIMIT @limit";
                        // The enum is stored and compared as its int value and cast back when
                        // read.
                        command.Parameters.AddWithValue("@function_id", (int)funcId);
                        command.Parameters.AddWithValue("@limit", limit);
                        using (var reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                prompts.Add(new CustomPromptInfo
                                {
                                    PromptId = reader.GetString(0),
                                    EnumFunctionId = (FUNCTION_ID)reader.GetInt32(1),
                                    CustomPrompt = reader.IsDBNull(2) ? "" : reader.GetString(2),
                                    ExtraInfo = reader.IsDBNull(3) ? "" : reader.GetString(3),
                                    Version = reader.IsDBNull(4) ? "" : reader.GetString(4)
                                });
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _Logger.Error(ex, "get custom prompts failed");
            }
            return prompts;
        }

        /// <summary>
        /// 新增；PromptId已存在时返回false
        /// </summary>
        public bool AddCustomPrompt(CustomPromptInfo prompt)
        {
            // A duplicate prompt_id violates the primary key, ExecuteNonQuery throws, and
            // ExecutePrompt logs it and returns 0, which becomes false here.
            return ExecutePrompt("INSERT INTO custom_prompts (prompt_id, function_id, custom_prompt, extra_info, version) VALUES (@prompt_id, @function_id, @custom_prompt, @extra_info, @version)", prompt) > 0;
        }

        /// <summary>
        /// 按PromptId更新；不存在时返回false
        /// </summary>
        public bool UpdateCustomPrompt(CustomPromptInfo prompt)
        {
            // 0 affected rows comes both from an unknown prompt_id and from a logged failure, so
            // false does not tell the two apart.
            return ExecutePrompt("UPDATE custom_prompts SET function_id = @function_id, custom_prompt = @custom_prompt, extra_info = @extra_info, version = @version WHERE prompt_id = @prompt_id", prompt) > 0;
        }

        public bool DeleteCustomPrompt(string promptId)
        {
            return Delete("DELETE FROM custom_prompts WHERE prompt_id = @prompt_id", "@prompt_id", promptId, "delete custom prompt failed");
        }

        private int ExecutePrompt(string sql, CustomPromptInfo prompt)
        {
            try
            {
                // The INSERT and the UPDATE both use all five parameter names, so one dictionary
                // serves both statements.
                return ExecuteNonQuery(sql, new Dictionary<string, object>
                {
                    { "@prompt_id", prompt.PromptId },
                    { "@function_id", (int)prompt.EnumFunctionId },
                    { "@custom_prompt", prompt.CustomPrompt },
                    { "@extra_info", prompt.ExtraInfo },
                    { "@version", prompt.Version }
                });
            }
            catch (Exception ex)
            {
                _Logger.Error(ex, "save custom prompt failed");
            }
            return 0;
        }

        #endregion

        #region 大模型平台与API Key

        /// <summary>
        /// 平台platformId在接入方式accessMethod下保存的API Key；成功时错误信息为空串，否则API Key为null
        /// </summary>
        public (string, APIKeyModel) GetApiKey(int platformId, string accessMethod)
        {
            try
            {
                using (var connection = new SQLiteConnection(_connectionString))
                {
                    connection.Open();
                    using (var command = connection.CreateCommand())
                    {
                        command.CommandText = "SELECT api_key_info FROM llm_api_keys WHERE platform_id = @platform_id AND access_method = @access_method";
                        command.Parameters.AddWithValue("@platform_id", platformId);
                        command.Parameters.AddWithValue("@access_method", accessMethod);
                        // ExecuteScalar gives null for no row and DBNull for a NULL column;
                        // neither matches the string pattern, so both reach the not-found message.
                        // The text "null", which UpInsertApiKey stores for a null apiKey,
                        // deserializes to a null key with an empty error string.
                        if (command.ExecuteScalar() is string json)
                        {
                            return ("", JsonConvert.DeserializeObject<APIKeyModel>(json));
                        }
                    }
                }
                return ($"api key not found, platform: {platformId}, access method: {accessMethod}", null);
            }
            catch (Exception ex)
            {
                _Logger.Error(ex, "get api key failed");
                // The exception message becomes the error text, so a non-empty first item marks
                // both not-found and failure.
                return (ex.Message, null);
            }
        }

        /// <summary>
        /// 已保存平台的最大ID，没有时为0
        /// </summary>
        public int GetLastLLMPlatformId()
        {
            try
            {
                using (var connection = new SQLiteConnection(_connectionString))
                {
                    connection.Open();
                    using (var command = connection.CreateCommand())
                    {
                        // IFNULL turns MAX over an empty table into 0 and Convert.ToInt32 narrows
                        // SQLite's 64-bit integer; ids 1, 2 and 5 give 5. An error also yields 0,
                        // the same as an empty table.
                        command.CommandText = "SELECT IFNULL(MAX(platform_id), 0) FROM llm_platforms";
                        return Convert.ToInt32(command.ExecuteScalar());
                    }
                }
            }
            catch (Exception ex)
            {
                _Logger.Error(ex, "get last llm platform id failed");
            }
            return 0;
        }

        public bool UpInsertApiKey(int platformId, string accessMethod, APIKeyModel apiKey, string extraInfo)
        {
            try
            {
                // INSERT OR REPLACE on the (platform_id, access_method) key replaces the whole
                // row, so extra_info is overwritten too; saving platform 3 with the same method
                // twice leaves one row.
                ExecuteNonQuery("INSERT OR REPLACE INTO llm_api_keys (platform_id, access_method, api_key_info, extra_info) VALUES (@platform_id, @access_method, @api_key_info, @extra_info)",
                    new Dictionary<string, object>
                    {
                        { "@platform_id", platformId },
                        { "@access_method", accessMethod },
                        { "@api_key_info", JsonConvert.SerializeObject(apiKey) },
                        { "@extra_info", extraInfo }
                    });
                return true;
            }
            catch (Exception ex)
            {
                _Logger.Error(ex, "save api key failed");
            }
            return false;
        }

        public bool UpInsertLLMPlatform(PlatformDefine platform, string extraInfo)
        {
            try
            {
                // Keyed by platform.Id, so a platform with an existing id replaces the stored one;
                // the whole PlatformDefine, Id included, is kept as JSON in platform_info.
                ExecuteNonQuery("INSERT OR REPLACE INTO llm_platforms (platform_id, platform_info, extra_info) VALUES (@platform_id, @platform_info, @extra_info)",
                    new Dictionary<string, object>
                    {
                        { "@platform_id", platform.Id },
                        { "@platform_info", JsonConvert.SerializeObject(platform) },
                        { "@extra_info", extraInfo }
                    });
                return true;
            }
            catch (Exception ex)
            {
                _Logger.Error(ex, "save llm platform failed");
            }
            return false;
        }

        #endregion

        private bool Delete(string sql, string paramName, object value, string errMsg)
        {
            try
            {
                // Shared by the delete methods: true only when at least one row was removed, with
                // failures logged under the caller's message.
                return ExecuteNonQuery(sql, new Dictionary<string, object> { { paramName, value } }) > 0;
            }
            catch (Exception ex)
            {
                _Logger.Error(ex, errMsg);
            }
            return false;
        }

        /// <summary>
        /// Returns the affected row count and lets any exception reach the caller, which owns
        /// logging and the return value; parameters may be null, as for the table creation batch.
        /// </summary>
        private int ExecuteNonQuery(string sql, Dictionary<string, object> parameters)
        {
            using (var connection = new SQLiteConnection(_connectionString))
            {
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = sql;
                    if (parameters != null)
                    {
                        foreach (var p in parameters)
                        {
                            command.Parameters.AddWithValue(p.Key, p.Value);
                        }
                    }
                    return command.ExecuteNonQuery();
                }
            }
        }
    }
}
