/*
 * Keeps the application's server list and a section/key settings store in one SQLite file, and
 * converts a server record to and from JSON. The constructor creates both tables in one
 * transaction and records success in _tableExists. Every data method checks that flag, either
 * directly or through GetSetting, SetSetting or DeleteSetting, and returns an empty default
 * (false, null, empty list or dictionary) when the flag is unset. Each call opens and disposes its
 * own connection and runs parameterized SQL inside try/catch, so a failure is logged and comes
 * back as that same default. The active server and the last user name are stored as settings rows
 * under section "General", with the server kept as a JSON copy.
 */
using Newtonsoft.Json;
using Serilog;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Runtime.ConstrainedExecution;
using System.Text;
using System.Windows;

namespace CyroTra.Business
{
    /// <summary>
    /// Holds no open connection between calls. The only state it keeps is the connection string,
    /// the logger and the table flag.
    /// </summary>
    public class ConfigSqliteHelper
    {
        private readonly string _connectionString;
        private readonly Serilog.ILogger _Logger;
        /// <summary>
        /// Becomes true only after both CREATE TABLE statements commit. CreateTable is the only
        /// writer and runs once from the constructor, so after a failed start every method returns
        /// its default for the whole life of the instance.
        /// </summary>
        private bool _tableExists { get; set; } = false;
        public ConfigSqliteHelper(string dbPath, string encryptionKey, ILogger logger)
        {
            // Every method uses this connection string. Pooling with Max Pool Size=100 lets the
            // many short open/dispose cycles below reuse connections.
            _connectionString = $"Data Source={dbPath};Version=3;Mode=WriteAheadLogging;Pooling=True;Max Pool Size=100;Timeout=100";
           
            _Logger = logger;
            // This call must come after the logger is assigned, because CreateTable's catch block
            // writes to _Logger.
            CreateTable();
        }

        private void CreateTable()
        {
            try
            {
                using (var connection = new SQLiteConnection(_connectionString))
                {
                    connection.Open();
                    // Both CREATE statements share one transaction. On failure neither table is
                    // committed and _tableExists stays false.
                    using (var transaction = connection.BeginTransaction())
                    {
                        // 创建服务器表
                        using (var command = connection.CreateCommand())
                        {
                            // IF NOT EXISTS makes this a no-op on an existing file, so rows
                            // survive restarts. Column order matters because the SELECT * readers
                            // use ordinals 0 (id) through 8 (update_time). The UNIQUE constraint
                            // on server_address makes a second row with the same address fail.
                            command.CommandText = @"CREATE TABLE IF NOT EXISTS server_list (
                                id INTEGER PRIMARY KEY AUTOINCREMENT,
                                server_name TEXT NOT NULL,
                                server_address TEXT NOT NULL UNIQUE,
                                server_type TEXT DEFAULT 'system',
                                server_status TEXT DEFAULT 'Normal',
                                server_desc TEXT,
                                creator TEXT,
                                create_time TEXT DEFAULT CURRENT_TIMESTAMP,
                                update_time TEXT DEFAULT CURRENT_TIMESTAMP);
                            ";
                            command.ExecuteNonQuery();
                        }

                        // 创建设置表
                        using (var command = connection.CreateCommand())
                        {
                            // No constraint keeps section/key pairs unique; SetSetting's
                            // check-then-insert does that. Each row fills only one of the four
                            // value_* columns, chosen by the stored value's type, and GetSetting
                            // reads the column that matches its T.
                            command.CommandText = @"CREATE TABLE IF NOT EXISTS settings (
                                id INTEGER PRIMARY KEY AUTOINCREMENT,
                                section_name TEXT NOT NULL,
                                key_name TEXT NOT NULL,
                                value_text TEXT,
                                value_int INTEGER,
                                value_float REAL,
                                value_bool INTEGER,
                                creator TEXT,
                                create_time TEXT DEFAULT CURRENT_TIMESTAMP,
                                update_time TEXT DEFAULT CURRENT_TIMESTAMP);
                            ";
                            command.ExecuteNonQuery();
                        }

                        transaction.Commit();
                        // Reached only when both statements and the commit have succeeded.
                        _tableExists = true;
                    }
                }
            }
            catch (Exception ex)
            {
                // The failure is only logged and the constructor still returns. From then on every
                // method logs a "table not exists" warning instead of querying.
                _Logger.Error(ex, "create config table failed");
            }
        }

        /// <summary>
        /// Reads every server_list row into a TBServerInfo. The list is returned from the catch
        /// path too, so an error partway through still yields the rows already added.
        /// </summary>
        public List<TBServerInfo> GetServerList()
        {
            List<TBServerInfo> serverList = new List<TBServerInfo>();
            try
            {
                if (!_tableExists)
                {
                    _Logger.Warning("server_list table not exists.");
                    return serverList;
                }
                using (var connection = new SQLiteConnection(_connectionString))
                {
                    connection.Open();
                    using (var command = connection.CreateCommand())
                    {
                        // SELECT * ties the ordinals below to the column order of the CREATE TABLE
                        // statement. Adding or reordering columns there shifts every index.
                        command.CommandText = "SELECT * FROM server_list";
                        using (var reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                // Name and address are NOT NULL, and type and status have column
                                // defaults. A NULL description or creator becomes "", and a NULL
                                // timestamp becomes DateTime.MinValue.
                                TBServerInfo server = new TBServerInfo
                                {
                                    Id = reader.GetInt32(0),
                                    ServerName = reader.GetString(1),
                                    ServerAddress = reader.GetString(2),
                                    ServerType = reader.GetString(3),
                                    ServerStatus = reader.GetString(4),
                                    ServerDescription = reader.IsDBNull(5) ? "" : reader.GetString(5),
                                    Creator = reader.IsDBNull(6) ? "" : reader.GetString(6),
                                    CreateTime = reader.IsDBNull(7) ? DateTime.MinValue : reader.GetDateTime(7),
                                    UpdateTime = reader.IsDBNull(8) ? DateTime.MinValue : reader.GetDateTime(8)
                                };
                                serverList.Add(server);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _Logger.Error(ex, "get server list failed");
            }
            return serverList;
        }

        /// <summary>
        /// Inserts one server and returns true once the insert is committed. id, create_time and
        /// update_time come from the table defaults, and the passed object's Id is neither used nor
        /// updated. A duplicate server_address breaks the UNIQUE constraint, throws, is logged, and
        /// gives false.
        /// </summary>
        public bool AddServer(TBServerInfo server)
        {
            bool result = false;
            try
            {
                if (!_tableExists)
                {
                    _Logger.Warning("server_list table not exists.");
                    return result;
                }
                using (var connection = new SQLiteConnection(_connectionString))
                {
                    connection.Open();
                    using (var transaction = connection.BeginTransaction())
                    {
                        using (var command = connection.CreateCommand())
                        {
                            command.CommandText = "INSERT INTO server_list (server_name, server_address, server_type, server_status, server_desc, creator) VALUES (@server_name, @server_address, @server_type, @server_status, @server_desc, @creator)";
                            command.Parameters.AddWithValue("@server_name", server.ServerName);
                            command.Parameters.AddWithValue("@server_address", server.ServerAddress);
                            command.Parameters.AddWithValue("@server_type", server.ServerType);
                            command.Parameters.AddWithValue("@server_status", server.ServerStatus);
                            command.Parameters.AddWithValue("@server_desc", server.ServerDescription);
                            command.Parameters.AddWithValue("@creator", server.Creator);
                            command.ExecuteNonQuery();
                        }
                        transaction.Commit();
                        result = true;
                    }
                }
            }
            catch (Exception ex)
            {
                _Logger.Error(ex, "add server failed");
            }
            return result;
        }

        /// <summary>
        /// Overwrites name, address, type, status and description of the row whose id equals
        /// server.Id. It sets update_time to local time through SQLite's
        /// datetime('now','localtime'), and leaves creator and create_time as they were.
        /// </summary>
        public bool UpdateServer(TBServerInfo server)
        {
            bool result = false;
            try
            {
                if (!_tableExists)
                {
                    _Logger.Warning("server_list table not exists.");
                    return result;
                }
                using (var connection = new SQLiteConnection(_connectionString))
                {
                    connection.Open();
                    using (var transaction = connection.BeginTransaction())
                    {
                        using (var command = connection.CreateCommand())
                        {
                            command.CommandText = "UPDATE server_list SET server_name = @server_name, server_address = @server_address, server_type = @server_type, server_status = @server_status, server_desc = @server_desc, update_time = datetime('now','localtime') WHERE id = @id";
                            command.Parameters.AddWithValue("@id", server.Id);
                            command.Parameters.AddWithValue("@server_name", server.ServerName);
                            command.Parameters.AddWithValue("@server_address", server.ServerAddress);
                            command.Parameters.AddWithValue("@server_type", server.ServerType);
                            command.Parameters.AddWithValue("@server_status", server.ServerStatus);
                            command.Parameters.AddWithValue("@server_desc", server.ServerDescription);
                            command.Parameters.AddWithValue("@update_time", DateTime.UtcNow);
                            // The affected-row count is discarded, so an unknown Id still returns
                            // true. Changing the address to one another row already uses fails on
                            // UNIQUE and returns false.
                            command.ExecuteNonQuery();
                        }
                        transaction.Commit();
                        result = true;
                    }
                }
            }
            catch (Exception ex)
            {
                _Logger.Error(ex, "update server failed");
            }
            return result;
        }

        /// <summary>
        /// Deletes by primary key. True means the statement committed, not that a row existed, so
        /// an unknown id also returns true.
        /// </summary>
        public bool DeleteServer(int id)
        {
            bool result = false;
            try
            {
                if (!_tableExists)
                {
                    _Logger.Warning("server_list table not exists.");
                    return result;
                }
                using (var connection = new SQLiteConnection(_connectionString))
                {
                    connection.Open();
                    using (var transaction = connection.BeginTransaction())
                    {
                        using (var command = connection.CreateCommand())
                        {
                            command.CommandText = "DELETE FROM server_list WHERE id = @id";
                            command.Parameters.AddWithValue("@id", id);
                            command.ExecuteNonQuery();
                        }
                        transaction.Commit();
                        result = true;
                    }
                }
            }
            catch (Exception ex)
            {
                _Logger.Error(ex, "delete server failed");
            }
            return result;
        }

        /// <summary>
        /// Works like DeleteServer but matches server_address instead. Because that column is
        /// UNIQUE, at most one row is removed.
        /// </summary>
        public bool DeleteServerByAddress(string serverAddress)
        {
            bool result = false;
            try
            {
                if (!_tableExists)
                {
                    _Logger.Warning("server_list table not exists.");
                    return result;
                }
                using (var connection = new SQLiteConnection(_connectionString))
                {
                    connection.Open();
                    using (var transaction = connection.BeginTransaction())
                    {
                        using (var command = connection.CreateCommand())
                        {
                            command.CommandText = "DELETE FROM server_list WHERE server_address = @server_address";
                            command.Parameters.AddWithValue("@server_address", serverAddress);
                            command.ExecuteNonQuery();
                        }
                        transaction.Commit();
                        result = true;
                    }
                }
            }
            catch (Exception ex)
            {
                _Logger.Error(ex, "delete server by address failed");
            }
            return result;
        }
        /// <summary>
        /// 服务器名称是否存在
        /// </summary>
        /// <param name="serverName"></param>
        /// <returns></returns>
        public bool IsServerNameExist(string serverName)
        {
            // server_name has no UNIQUE constraint, so several rows may match; the first row read
            // is enough for true. The match uses SQLite's default = comparison, which is
            // case-sensitive for TEXT.
            bool result = false;
            try
            {
                if (!_tableExists)
                {
                    _Logger.Warning("server_list table not exists.");
                    return result;
                }
                using (var connection = new SQLiteConnection(_connectionString))
                {
                    connection.Open();
                    using (var command = connection.CreateCommand())
                    {
                        command.CommandText = "SELECT * FROM server_list WHERE server_name = @server_name";
                        command.Parameters.AddWithValue("@server_name", serverName);
                        using (var reader = command.ExecuteReader())
                        {
                            if (reader.Read())
                            {
                                result = true;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _Logger.Error(ex, "IsServerNameExist failed");
            }
            return result;
        }

        // 添加泛型方法支持多种类型值
        public bool GetSetting<T>(string sectionName, string keyName, T defaultValue, out T value)
        {
            // Returns false when no row matches or on error, with value left at defaultValue. It
            // returns true with defaultValue when the row exists but its matching column is NULL.
            // For example, a key saved as a string and read with T=int finds value_int (column 1)
            // NULL, so it returns true and defaultValue.
            bool result = false;
            value = defaultValue;

            try
            {
                if (!_tableExists)
                {
                    _Logger.Warning("configs table not exists.");
                    return result;
                }
                using (var connection = new SQLiteConnection(_connectionString))
                {
                    connection.Open();
                    using (var command = connection.CreateCommand())
                    {
                        command.CommandText = "SELECT value_text, value_int, value_float, value_bool FROM settings WHERE section_name = @section_name AND key_name = @key_name";
                        command.Parameters.AddWithValue("@section_name", sectionName);
                        command.Parameters.AddWithValue("@key_name", keyName);

                        using (var reader = command.ExecuteReader())
                        {
                            if (reader.Read())
                            {
                                // 根据泛型类型选择对应字段并转换
                                int column = typeof(T) == typeof(int) ? 1 : typeof(T) == typeof(float) ? 2 : typeof(T) == typeof(bool) ? 3 : 0;
                                // The column is chosen from T: int→1, float→2, bool→3, and string
                                // or any other type→0 (value_text). This NULL check therefore also
                                // covers types that SetSetting stored as text.
                                if (reader.IsDBNull(column))
                                {
                                    value = defaultValue;
                                    result = true;
                                    return result;
                                }
                                // Types without their own column are parsed from the text with
                                // Convert.ChangeType. A double 2.5 saved as "2.5" and read with
                                // T=double comes back as 2.5. Text that cannot be converted
                                // throws; the catch logs it and returns false, and value still
                                // holds defaultValue.
                                if (typeof(T) == typeof(string))
                                {
                                    value = (T)(object)reader.GetString(0);
                                }
                                else if (typeof(T) == typeof(int))
                                {
                                    value = (T)(object)reader.GetInt32(1);
                                }
                                else if (typeof(T) == typeof(float))
                                {
                                    value = (T)(object)reader.GetFloat(2);
                                }
                                else if (typeof(T) == typeof(bool))
                                {
                                    value = (T)(object)reader.GetBoolean(3);
                                }
                                else
                                {
                                    // 其他类型默认从文本字段转换
                                    value = (T)Convert.ChangeType(reader.GetString(0), typeof(T));
                                }
                                result = true;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _Logger.Error(ex, "get setting failed");
            }

            return result;
        }

        /// <summary>
        /// Upserts one section/key row. A SELECT decides between INSERT and UPDATE, and both
        /// commands run on the same connection inside one transaction that commits once. The value
        /// goes into a single value_* column and the other three are set to NULL, so saving a key
        /// again with another type clears the old typed value.
        /// </summary>
        public bool SetSetting<T>(string sectionName, string keyName, T value)
        {
            bool result = false;

            try
            {
                if (!_tableExists)
                {
                    _Logger.Warning("configs table not exists.");
                    return result;
                }
                using (var connection = new SQLiteConnection(_connectionString))
                {
                    connection.Open();
                    using (var transaction = connection.BeginTransaction())
                    {
                        // 检查是否已存在
                        bool exists = false;
                        using (var command = connection.CreateCommand())
                        {
                            command.CommandText = "SELECT 1 FROM settings WHERE section_name = @section_name AND key_name = @key_name";
                            command.Parameters.AddWithValue("@section_name", sectionName);
                            command.Parameters.AddWithValue("@key_name", keyName);
                            // ExecuteScalar returns null when no row matches, so exists tells
                            // whether the pair is already stored.
                            exists = command.ExecuteScalar() != null;
                        }

                        using (var command = connection.CreateCommand())
                        {
                            // Only an INSERT gets create_time from the column default. An UPDATE
                            // keeps the old create_time and refreshes update_time.
                            if (!exists)
                            {
                                command.CommandText = @"INSERT INTO settings 
                                          (section_name, key_name, value_text, value_int, value_float, value_bool, update_time) 
                                          VALUES 
                                          (@section_name, @key_name, @value_text, @value_int, @value_float, @value_bool, datetime('now','localtime'))";
                            }
                            else
                            {
                                command.CommandText = @"UPDATE settings SET 
                                          value_text = @value_text, 
                                          value_int = @value_int,
                                          value_float = @value_float,
                                          value_bool = @value_bool,
                                          update_time = datetime('now','localtime')
                                          WHERE section_name = @section_name AND key_name = @key_name";
                            }

                            command.Parameters.AddWithValue("@section_name", sectionName);
                            command.Parameters.AddWithValue("@key_name", keyName);

                            // 根据值类型设置对应字段
                            if (value is string)
                            {
                                // The type tests run in the order string, int, float, bool, and
                                // each needs an exact match. A double or a long is therefore
                                // stored as text by the last branch.
                                command.Parameters.AddWithValue("@value_text", value);
                                command.Parameters.AddWithValue("@value_int", DBNull.Value);
                                command.Parameters.AddWithValue("@value_float", DBNull.Value);
                                command.Parameters.AddWithValue("@value_bool", DBNull.Value);
                            }
                            else if (value is int)
                            {
                                command.Parameters.AddWithValue("@value_text", DBNull.Value);
                                command.Parameters.AddWithValue("@value_int", value);
                                command.Parameters.AddWithValue("@value_float", DBNull.Value);
                                command.Parameters.AddWithValue("@value_bool", DBNull.Value);
                            }
                            else if (value is float)
                            {
                                command.Parameters.AddWithValue("@value_text", DBNull.Value);
                                command.Parameters.AddWithValue("@value_int", DBNull.Value);
                                command.Parameters.AddWithValue("@value_float", value);
                                command.Parameters.AddWithValue("@value_bool", DBNull.Value);
                            }
                            else if (value is bool)
                            {
                                command.Parameters.AddWithValue("@value_text", DBNull.Value);
                                command.Parameters.AddWithValue("@value_int", DBNull.Value);
                                command.Parameters.AddWithValue("@value_float", DBNull.Value);
                                command.Parameters.AddWithValue("@value_bool", value);
                            }
                            else
                            {
                                // 其他类型默认转为字符串存储
                                command.Parameters.AddWithValue("@value_text", value.ToString());
                                // A null value fails every is test and reaches value.ToString(),
                                // which throws. The catch logs it, nothing is committed, and the
                                // method returns false.
                                command.Parameters.AddWithValue("@value_int", DBNull.Value);
                                command.Parameters.AddWithValue("@value_float", DBNull.Value);
                                command.Parameters.AddWithValue("@value_bool", DBNull.Value);
                            }

                            command.ExecuteNonQuery();
                        }

                        transaction.Commit();
                        result = true;
                    }
                }
            }
            catch (Exception ex)
            {
                _Logger.Error(ex, "set setting failed");
            }

            return result;
        }

        /// <summary>
        /// Removes the rows matching both section and key. It returns true after the commit whether
        /// or not any row existed.
        /// </summary>
        public bool DeleteSetting(string sectionName, string keyName)
        {
            bool result = false;
            try
            {
                if (!_tableExists)
                {
                    _Logger.Warning("configs table not exists.");
                    return result;
                }
                using (var connection = new SQLiteConnection(_connectionString))
                {
                    connection.Open();
                    using (var transaction = connection.BeginTransaction())
                    {
                        using (var command = connection.CreateCommand())
                        {
                            command.CommandText = "DELETE FROM settings WHERE section_name = @section_name AND key_name = @key_name";
                            command.Parameters.AddWithValue("@section_name", sectionName);
                            command.Parameters.AddWithValue("@key_name", keyName);
                            command.ExecuteNonQuery();
                        }
                        transaction.Commit();
                        result = true;
                    }
                }
            }
            catch (Exception ex)
            {
                _Logger.Error(ex, "delete setting failed");
            }
            return result;
        }

        /// <summary>
        ///  删除某个section下的所有设置
        /// </summary>
        /// <param name="sectionName"></param>
        /// <returns></returns>
        public bool DeleteSettingBySection(string sectionName)
        {
            // Deletes every key of one section in a single statement. True does not mean any row
            // was removed.
            bool result = false;
            try
            {
                if (!_tableExists)
                {
                    _Logger.Warning("configs table not exists.");
                    return result;
                }
                using (var connection = new SQLiteConnection(_connectionString))
                {
                    connection.Open();
                    using (var transaction = connection.BeginTransaction())
                    {
                        using (var command = connection.CreateCommand())
                        {
                            command.CommandText = "DELETE FROM settings WHERE section_name = @section_name";
                            command.Parameters.AddWithValue("@section_name", sectionName);
                            command.ExecuteNonQuery();
                        }
                        transaction.Commit();
                        result = true;
                    }
                }
            }
            catch (Exception ex)
            {
                _Logger.Error(ex, "delete setting by section failed");
            }
            return result;
        }

        /// <summary>
        /// Maps key_name to value_text for one section. Only the text column is read, so keys
        /// stored as int, float or bool show up as "". A repeated key_name makes Dictionary.Add
        /// throw; the catch logs it and the entries read so far are returned.
        /// </summary>
        public Dictionary<string, string> GetSection(string sectionName)
        {
            Dictionary<string, string> result = new Dictionary<string, string>();
            try
            {
                if (!_tableExists)
                {
                    _Logger.Warning("configs table not exists.");
                    return result;
                }
                using (var connection = new SQLiteConnection(_connectionString))
                {
                    connection.Open();
                    using (var command = connection.CreateCommand())
                    {
                        command.CommandText = "SELECT key_name, value_text FROM settings WHERE section_name = @section_name";
                        command.Parameters.AddWithValue("@section_name", sectionName);

                        using (var reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                string keyName = reader.GetString(0);
                                string valueText = reader.IsDBNull(1) ? string.Empty : reader.GetString(1);
                                result.Add(keyName, valueText);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _Logger.Error(ex, "get section failed");
            }
            return result;
        }

        /// <summary>
        /// Returns the server saved as JSON under General/ActiveServer. It returns null when
        /// nothing is saved, the saved text is empty, or parsing fails. The result is a copy taken
        /// when SetActiveServerInfo ran, so later UpdateServer or DeleteServer calls on server_list
        /// do not change it.
        /// </summary>
        internal TBServerInfo GetActiveServerInfo()
        {
            TBServerInfo activeServerInfo = null;
            try
            {
                if (!_tableExists)
                {
                    _Logger.Warning("server_list table not exists.");
                    return activeServerInfo;
                }
                string json;
                // GetSetting<string> reads value_text. False means no row, for example after
                // SetActiveServerInfo(null) deleted the entry.
                if(GetSetting("General", "ActiveServer", "", out json))
                {
                    if (string.IsNullOrEmpty(json))
                    {
                        //空说明用户没有设置服务器，仍然为空，表示使用默认服务器
                        return activeServerInfo;
                    }
                    activeServerInfo = TBServerInfo.FromJson(json);
                }
            }
            catch (Exception ex)
            {
                _Logger.Error(ex, "get active server info failed");
            }
            return activeServerInfo;
        }

        /// <summary>
        /// A null server deletes the entry instead of saving an empty string, and
        /// GetActiveServerInfo then returns null. Neither branch passes back the bool result, so a
        /// failed write shows only in the log.
        /// </summary>
        internal void SetActiveServerInfo(TBServerInfo serverInfo)
        {
            if (serverInfo == null)
            {
                //用户选择使用默认服务器
                DeleteSetting("General", "ActiveServer");
                return;
            }
            SetSetting("General", "ActiveServer", serverInfo.ToJson());
        }

        /// <summary>
        /// Finds one server by its UNIQUE address, using the same ordinals as GetServerList. It
        /// returns null when no row matches or on error.
        /// </summary>
        internal TBServerInfo GetServerInfoByAddress(string serverAddress)
        {
            TBServerInfo serverInfo = null;
            try
            {
                if (!_tableExists)
                {
                    _Logger.Warning("server_list table not exists.");
                    return serverInfo;
                }
                using (var connection = new SQLiteConnection(_connectionString))
                {
                    connection.Open();
                    using (var command = connection.CreateCommand())
                    {
                        command.CommandText = "SELECT * FROM server_list WHERE server_address = @server_address";
                        command.Parameters.AddWithValue("@server_address", serverAddress);
                        using (var reader = command.ExecuteReader())
                        {
                            if (reader.Read())
                            {
                                serverInfo = new TBServerInfo
                                {
                                    Id = reader.GetInt32(0),
                                    ServerName = reader.GetString(1),
                                    ServerAddress = reader.GetString(2),
                                    ServerType = reader.GetString(3),
                                    ServerStatus = reader.GetString(4),
                                    ServerDescription = reader.IsDBNull(5) ? "" : reader.GetString(5),
                                    Creator = reader.IsDBNull(6) ? "" : reader.GetString(6),
                                    CreateTime = reader.IsDBNull(7) ? DateTime.MinValue : reader.GetDateTime(7),
                                    UpdateTime = reader.IsDBNull(8) ? DateTime.MinValue : reader.GetDateTime(8)
                                };
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _Logger.Error(ex, "get server info by address failed");
            }
            return serverInfo;
        }

        /// <summary>
        /// Returns the name saved under General/LastUsername. It returns string.Empty when nothing
        /// is stored, the stored name is empty, or the read fails.
        /// </summary>
        internal string GetLastLoginUserName()
        {
            string lastLoginUserName = string.Empty;
            try
            {
                if (!_tableExists)
                {
                    _Logger.Warning("settings table not exists.");
                    return lastLoginUserName;
                }
                string userName;
                if (GetSetting("General", "LastUsername", "", out userName))
                {
                    if (!string.IsNullOrEmpty(userName))
                    {
                        lastLoginUserName = userName;
                    }
                }
            }
            catch (Exception ex)
            {
                _Logger.Error(ex, "get last user name failed");
            }
            return lastLoginUserName;
        }

        /// <summary>
        /// Null or empty names are ignored, so this method can replace the stored name but never
        /// clear it.
        /// </summary>
        internal void SetLastLoginUserName(string userName)
        {
            if (!string.IsNullOrEmpty(userName))
            {
                SetSetting("General", "LastUsername", userName);
            }
        }
    }

    /// <summary>
    /// Defines the JSON shape stored in the ActiveServer setting. The defaults for type, status and
    /// description apply to new instances and to JSON that lacks those properties. Creator has no
    /// default and stays null.
    /// </summary>
    public class TBServerInfo
    {
        [JsonProperty("id")]
        public int Id { get; set; }
        [JsonProperty("server_name")]
        public string ServerName { get; set; }
        [JsonProperty("server_address")]
        public string ServerAddress { get; set; }

        [JsonProperty("server_type")]
        public string ServerType { get; set; } = "system";

        [JsonProperty("server_status")]
        public string ServerStatus { get; set; } = "normal";

        [JsonProperty("server_description")]
        public string ServerDescription { get; set; } = "";
        
        [JsonProperty("creator")]
        public string Creator { get; set; }
        
        [JsonProperty("create_time")]
        public DateTime CreateTime { get; set; }

        [JsonProperty("update_time")]
        public DateTime UpdateTime { get; set; }

        public string ToJson()
        {
            return JsonConvert.SerializeObject(this);
        }
        /// <summary>
        /// Malformed text throws here; GetActiveServerInfo catches it and returns null.
        /// </summary>
        public static TBServerInfo FromJson(string json)
        {
            return JsonConvert.DeserializeObject<TBServerInfo>(json);
        }
    }
}
