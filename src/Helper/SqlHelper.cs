/*
 * Runs SQLite statements and queries against database files that must already exist, each call
 * opening its own connection through Open, which refuses to create a missing file and registers
 * REGEXP so that statements can use X REGEXP Y. ExecuteNoQuerySqlCommand and QueryHasRecords catch
 * every exception, log it and return -1 or false. EnumerateQueryResults has no catch, so a missing
 * file or a bad query throws to the caller.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Text.RegularExpressions;
using CytaLin.Commons.Interfaces;

namespace TorroVia.Core.Helper
{
    public static class SqlHelper
    {
        /// <summary>
        /// Runs the statements of <paramref name="command"/> without a transaction around them.
        /// Returns the number of rows changed, or -1 on failure.
        /// </summary>
        public static long ExecuteNoQuerySqlCommand(string database, string command, ICytaLin log, bool startWithVacuum)
        {
            try
            {
                using (var connection = Open(database))
                {
                    if (startWithVacuum)
                    {
                        // VACUUM runs as its own command before the statements, because SQLite
                        // refuses VACUUM inside a transaction.
                        using (var vacuum = new SQLiteCommand("VACUUM;", connection))
                        {
                            vacuum.ExecuteNonQuery();
                        }
                    }

                    using (var sqlCommand = new SQLiteCommand(command, connection))
                    {
                        // ExecuteNonQuery can report a negative count, and Max turns it into 0, so
                        // -1 from this method only ever means an exception. Counts of several
                        // statements add up, so two INSERTs give 2.
                        return Math.Max(sqlCommand.ExecuteNonQuery(), 0);
                    }
                }
            }
            catch (Exception ex)
            {
                log?.Error($"Error executing '{command}' on {database}", ex);
                return -1;
            }
        }

        public static bool QueryHasRecords(string database, string command, ICytaLin log)
        {
            try
            {
                // A missing file gives false here without an error being logged, instead of
                // reaching the exception that FailIfMissing would raise in Open.
                if (!File.Exists(database))
                {
                    return false;
                }

                using (var connection = Open(database))
                using (var sqlCommand = new SQLiteCommand(command, connection))
                using (var reader = sqlCommand.ExecuteReader())
                {
                    // True as soon as one row exists; no further rows are read.
                    return reader.Read();
                }
            }
            catch (Exception ex)
            {
                log?.Error($"Error querying '{command}' on {database}", ex);
                return false;
            }
        }

        /// <summary>
        /// The first column of every row, read completely before it returns.
        /// </summary>
        public static IEnumerable<T> EnumerateQueryResults<T>(string database, string command, ICytaLin log)
        {
            // Rows are buffered so that the connection and reader are closed before the caller
            // iterates.
            var results = new List<T>();
            using (var connection = Open(database))
            using (var sqlCommand = new SQLiteCommand(command, connection))
            using (var reader = sqlCommand.ExecuteReader())
            {
                while (reader.Read())
                {
                    // NULL gives default(T), such as null for string. Other values go through
                    // Convert.ChangeType, so a SQLite Int64 read as int is narrowed and throws if
                    // it does not fit.
                    results.Add(reader.IsDBNull(0) ? default(T) : (T)Convert.ChangeType(reader.GetValue(0), typeof(T)));
                }
            }

            return results;
        }

        /// <summary>
        /// Opens an existing database, never creating one, with the function REGEXP.
        /// </summary>
        private static SQLiteConnection Open(string database)
        {
            // FailIfMissing makes Open throw for a missing file instead of creating an empty
            // database.
            var connection = new SQLiteConnection(new SQLiteConnectionStringBuilder { DataSource = database, FailIfMissing = true }.ToString());
            connection.Open();
            // Bound to this connection only, so REGEXP exists only on connections made here.
            connection.BindFunction(new SQLiteFunctionAttribute("REGEXP", 2, FunctionType.Scalar), new RegexpFunction());
            return connection;
        }

        /// <summary>
        /// X REGEXP Y calls REGEXP(Y, X): the pattern comes first.
        /// </summary>
        private class RegexpFunction : SQLiteFunction
        {
            public override object Invoke(object[] args)
            {
                // In host_key REGEXP 'google', args[0] is 'google' and args[1] the host, and
                // IsMatch finds the pattern anywhere, so mail.google.com matches. A non-string
                // argument such as NULL gives false instead of throwing.
                return args[0] is string pattern && args[1] is string value && Regex.IsMatch(value, pattern);
            }
        }
    }
}
