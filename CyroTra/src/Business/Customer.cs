/*
 * Reads and writes server-list and last-login settings kept in a SQLite config database under the
 * given data directory. The constructor creates one helper bound to that file, and each method
 * forwards to it, returning its result unchanged. Only GetActiveServerInfo adds behavior, logging
 * an error when no active server is found.
 */
using Serilog;
using System.Collections.Generic;
using System.IO;

namespace CyroTra.Business
{
    public class Customer
    {
        private readonly ILogger _Logger;
        private readonly ConfigSqliteHelper _ConfigSqliteHelper;

        public Customer(string dataDir, ILogger logger)
        {
            _Logger = logger;
            // The file name is fixed, so instances created with the same dataDir share one
            // database.
            string dbFile = Path.Combine(dataDir, "OfficeAI2B.config");
            string password = "<config-db-password>";
            // The helper is created once here and reused by every method; the same logger is
            // handed to it.
            _ConfigSqliteHelper = new ConfigSqliteHelper(dbFile, password, logger);
        }

        public TBServerInfo GetActiveServerInfo()
        {
            TBServerInfo serverInfo = _ConfigSqliteHelper.GetActiveServerInfo();
            // A null result means no active server; the caller still gets null, after the error is
            // logged, rather than an exception.
            if (serverInfo == null)
            {
                _Logger.Error("no active server info");
                return null;
            }
            return serverInfo;
        }

        public List<TBServerInfo> GetServerList()
        {
            return _ConfigSqliteHelper.GetServerList();
        }

        public void SetActiveServerInfo(TBServerInfo serverInfo)
        {
            _ConfigSqliteHelper.SetActiveServerInfo(serverInfo);
        }

        public bool AddServer(TBServerInfo serverInfo)
        {
            return _ConfigSqliteHelper.AddServer(serverInfo);
        }

        public bool DeleteServer(int serverId)
        {
            return _ConfigSqliteHelper.DeleteServer(serverId);
        }

        public bool UpdateServer(TBServerInfo serverInfo)
        {
            return _ConfigSqliteHelper.UpdateServer(serverInfo);
        }

        /// <summary>
        /// This deletes by address instead of by id, mirroring GetServerInfoByAddress.
        /// </summary>
        public bool DeleteServerByAddress(string serverAddress)
        {
            return _ConfigSqliteHelper.DeleteServerByAddress(serverAddress);
        }

       public bool IsServerNameExist(string serverName)
        {
            return _ConfigSqliteHelper.IsServerNameExist(serverName);
        }

        public TBServerInfo GetServerInfoByAddress(string serverAddress)
        {
            return _ConfigSqliteHelper.GetServerInfoByAddress(serverAddress);
        }

        public string GetLastLoginUserName()
        {
            return _ConfigSqliteHelper.GetLastLoginUserName();
        }

        /// <summary>
        /// GetLastLoginUserName reads back the value stored here.
        /// </summary>
        public void SetLastLoginUserName(string userName)
        {
            _ConfigSqliteHelper.SetLastLoginUserName(userName);
        }
    }
}
