/*
 * Names a browser and the backup data types to restore for it.
 */
using System.Collections.Generic;
using TorroVia.Core.Enums;
using TorroVia.Core.Interfaces;

namespace TorroVia.Core.Models.Backup
{
  public class RestoreDataRequest
  {
    public IBrowser Browser { get; set; }
    public List<BackupDataType> BackupDataTypes { get; set; }

    public RestoreDataRequest(IBrowser browser, List<BackupDataType> backupDataTypes)
    {
      Browser = browser;
      BackupDataTypes = backupDataTypes;
    }
  }
}
