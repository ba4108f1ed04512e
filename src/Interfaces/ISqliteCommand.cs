using System;
using System.Data;
using System.Data.SQLite;

namespace TorroVia.Core.Interfaces {
    public interface ISqliteCommand : IDisposable {
        /// <summary>
        /// Executes the SQLite command
        /// </summary>
        /// <param name="errorResult">If the command fails, the result of the ExecuteReader will be this value - default: null</param>
        /// <returns>The result of the SQLiteCommand.ExecuteReader() command</returns>
        SQLiteDataReader ExecuteReader(SQLiteDataReader errorResult = null);

        /// <summary>
        /// Executes the SQLite command
        /// </summary>
        /// <param name="behavior">Behavior passed to the reader</param>
        /// <param name="errorResult">If the command fails, the result of the ExecuteReader will be this value - default: null</param>
        /// <returns>The result of the SQLiteCommand.ExecuteReader() command</returns>
        SQLiteDataReader ExecuteReader(CommandBehavior behavior, SQLiteDataReader errorResult = null);

        /// <summary>
        /// Executes the SQLite command
        /// </summary>
        /// <param name="errorResult">If the command fails, the result of the ExecuteScalar will be this value - default: null</param>
        /// <returns>The result of the SQLiteCommand.ExecuteScalar() command</returns>
        object ExecuteScalar(object errorResult = null);

        /// <summary>
        /// Executes the SQLite command
        /// </summary>
        /// <param name="errorResult">If the command fails, the result of the ExecuteNonQuery will be this value - default: 0</param>
        /// <returns>The result of the SQLiteCommand.ExecuteNonQuery() command</returns>
        int ExecuteNonQuery(int errorResult = 0);
    }
}
