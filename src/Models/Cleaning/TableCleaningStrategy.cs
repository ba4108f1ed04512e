/*
 * Empties SQLite tables in every browser profile and checks whether they are empty. Each
 * CleaningTable names a database file inside the profile, a table, and an optional filter
 * provider. The same WHERE clause feeds both the DELETE and the SELECT used for the check.
 */
using System;
using System.IO;
using TorroVia.Core.Enums;
using TorroVia.Core.Helper;
using TorroVia.Core.Interfaces;
using CytaLin.Commons.Interfaces;

namespace TorroVia.Core.Models.Cleaning
{
  public class TableCleaningStrategy : CleaningStrategyBase
  {
    protected readonly CleaningTable[] _tables;

    public TableCleaningStrategy(IBrowser browser, CleaningDataType cleaningDataType, CleaningTable[] cleaningTables, ICytaLin log) : base(browser, cleaningDataType, log)
    {
      _tables = cleaningTables;
    }

    protected override bool IsAllCleaned()
    {
      return AreTablesCleaned();
    }

    protected override bool DoCleanUp()
    {
      return CleanUpTables();
    }

    protected virtual bool CleanUpTables()
    {
      bool returnValue = true;
      if (_tables == null || _tables.Length == 0)
      {
        return returnValue;
      }
      foreach (IProfile profile in _browser.GetProfiles())
      {
        foreach (CleaningTable table in _tables)
        {
          // Later tables and profiles are still cleared after one fails.
          if (!ClearTable(table, profile.FullPath))
          {
            returnValue = false;
          }
        }
      }
      return returnValue;
    }

    protected virtual bool AreTablesCleaned()
    {
      bool returnValue = true;
      if (_tables == null || _tables.Length == 0)
      {
        return returnValue;
      }
      foreach (IProfile profile in _browser.GetProfiles())
      {
        foreach (CleaningTable table in _tables)
        {
          // Stops at the first table that still has matching rows.
          if (!IsTableEmpty(table, profile.FullPath))
          {
            return false;
          }
        }
      }
      return returnValue;
    }

    protected bool IsTableEmpty(CleaningTable table, string profileDirectory)
    {
      string commandString = "SELECT * FROM " + table.TableName + GetWhereClause(table);
      // Empty when the SELECT with the same filter as ClearTable returns no rows.
      return !SqlHelper.QueryHasRecords(Path.Combine(profileDirectory, table.DatabaseName), commandString, _log);
    }

    protected bool ClearTable(CleaningTable table, string profileDirectory)
    {
      string fullDatabaseName = Path.Combine(profileDirectory, table.DatabaseName);
      if (!File.Exists(fullDatabaseName))
      {
        // A missing database file counts as cleaned.
        return true;
      }
      // Runs VACUUM after the delete in the same command string. A result of zero or more counts
      // as success.
      string commandString = "DELETE FROM " + table.TableName + GetWhereClause(table) + "; VACUUM;";
      return SqlHelper.ExecuteNoQuerySqlCommand(fullDatabaseName, commandString, _log, startWithVacuum: false) >= 0L;
    }

    private string GetWhereClause(CleaningTable table)
    {
      // A missing provider, or one returning null or whitespace, gives no clause, so the whole
      // table is affected.
      string returnValue = table.WhereClauseProvider?.Invoke() ?? string.Empty;
      if (!string.IsNullOrWhiteSpace(returnValue))
      {
        string trimmedString = returnValue.TrimStart();
        // The check ignores case and leading spaces. Example: host = 'x' becomes " WHERE host =
        // 'x'", and "  where a=1" becomes " where a=1".
        if (!trimmedString.ToUpper().StartsWith("WHERE "))
        {
          returnValue = " WHERE " + returnValue;
        }
        else
        {
          returnValue = " " + trimmedString;
        }
      }
      return returnValue;
    }
  }
}
