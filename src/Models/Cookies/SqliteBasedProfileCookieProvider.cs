/*
 * Reads the distinct cookie hosts from one SQLite database file. The query is built once from the
 * table name and the configured host column. Failures never propagate: a missing file is logged as
 * a warning, an error during the query is logged as an error, and both return an empty sequence.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using TorroVia.Core.Helper;
using TorroVia.Core.Interfaces;
using CytaLin.Commons.Interfaces;

namespace TorroVia.Core.Models.Cookies
{
    public class SqliteBasedProfileCookieProvider : ICookieInformationProvider
    {
        private const string _domainQueryTemplate = "SELECT DISTINCT {0} FROM {1} ORDER BY {0} ASC";
        private readonly string _databasePath;
        private readonly string _domainQueryCommand;
        protected readonly ColumnNames _columnNames;
        protected readonly ICytaLin _log;

        public IEnumerable<ICookieInformation> Cookies => throw new NotImplementedException();

        public SqliteBasedProfileCookieProvider(string dataBasePath, string tableName, ColumnNames columnNames,
            ICytaLin log)
        {
            _databasePath = dataBasePath;
            _columnNames = columnNames;
            // The host column fills both {0} slots. For example, Host "host" and table "cookies"
            // give "SELECT DISTINCT host FROM cookies ORDER BY host ASC".
            _domainQueryCommand = string.Format(_domainQueryTemplate, _columnNames.Host, tableName);
            _log = log;
        }

        public IEnumerable<string> GetDistinctHosts()
        {
            if (File.Exists(_databasePath))
            {
                try
                {
                    return SqlHelper.EnumerateQueryResults<string>(_databasePath, _domainQueryCommand, _log);
                }
                catch (Exception ex)
                {
                    _log?.Error($"Error reading distinct cookie hosts from {_databasePath}.", ex);
                }
            }
            else
            {
                _log?.Warn($"{_databasePath} does not exist.");
            }

            return Array.Empty<string>();
        }

        /// <summary>
        /// Column names for the cookie table; this class only uses the host column.
        /// </summary>
        public struct ColumnNames
        {
            public string Host;
        }
    }
}
