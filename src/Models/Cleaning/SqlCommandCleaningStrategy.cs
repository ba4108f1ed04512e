/*
 * Cleans browser data with SQL command pairs: one command cleans, the other finds leftovers. A
 * delegate fills the command list once in the constructor and receives the browser. The same loop
 * runs either command type over all commands.
 */
using System.Collections.Generic;
using System.IO;
using TorroVia.Core.Enums;
using TorroVia.Core.Helper;
using TorroVia.Core.Interfaces;
using CytaLin.Commons.Interfaces;

namespace TorroVia.Core.Models.Cleaning
{
  public class SqlCommandCleaningStrategy : CleaningStrategyBase
  {
    public delegate void InitCleaningCommands(List<CleaningCommand> cleaningCommands, IBrowser browser);

    private readonly List<CleaningCommand> _cleaningCommands = new List<CleaningCommand>();

    public SqlCommandCleaningStrategy(IBrowser browser, CleaningDataType cleaningDataType, InitCleaningCommands initCleaningCommands, ICytaLin log) : base(browser, cleaningDataType, log)
    {
      // Runs during construction; later changes to the browser's profiles do not change this list.
      initCleaningCommands(_cleaningCommands, browser);
    }

    protected override bool DoCleanUp()
    {
      return DoCleaningCommands(true);
    }

    protected override bool IsAllCleaned()
    {
      return DoCleaningCommands(false);
    }

    private bool DoCleaningCommands(bool isCleaning)
    {
      bool returnValue = true;
      // Every command runs even after a failure. The result is false if any failed.
      foreach (CleaningCommand cmd in _cleaningCommands)
      {
        if (!(isCleaning ? ExecuteDoCleaningCommand(cmd) : ExecuteIsCleanedCommand(cmd)))
        {
          returnValue = false;
        }
      }
      return returnValue;
    }

    private bool ExecuteDoCleaningCommand(CleaningCommand cmd)
    {
      if (!File.Exists(cmd.Database))
      {
        // A missing database file counts as cleaned.
        return true;
      }
      // A result of zero or more counts as success.
      return SqlHelper.ExecuteNoQuerySqlCommand(cmd.Database, cmd.DoCleaningCommand, _log, false) >= 0L;
    }

    private bool ExecuteIsCleanedCommand(CleaningCommand cmd)
    {
      // Clean when the query returns no rows.
      return !SqlHelper.QueryHasRecords(cmd.Database, cmd.IsCleanedCommand, _log);
    }
  }
}
