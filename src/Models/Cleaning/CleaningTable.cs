/*
 * Names a table in a database to clean, with an optional where clause.
 */
using System;

namespace TorroVia.Core.Models.Cleaning
{
    public class CleaningTable
    {
        public string DatabaseName { get; }
        public string TableName { get; }
        /// <summary>
        /// Null when no clause is given. Because it is a Func, the clause is produced each time it
        /// is requested rather than fixed at construction.
        /// </summary>
        public Func<string> WhereClauseProvider { get; }

        public CleaningTable(string databaseName, string tablename, Func<string> whereClausePovider = null)
        {
            DatabaseName = databaseName;
            TableName = tablename;
            WhereClauseProvider = whereClausePovider;
        }
    }
}
