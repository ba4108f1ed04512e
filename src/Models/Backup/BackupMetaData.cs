/*
 * Describes one backup archive: its entries, time stamp, path, flags and browser versions. Only
 * BackupEntries is set by the constructor, so BrowserVersions stays null unless assigned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorroVia.Core.Enums;
using TorroVia.Core.Interfaces;

namespace TorroVia.Core.Models.Backup
{
  public class BackupMetaData
  {
    public List<BackupEntry> BackupEntries { get; set; }
    public DateTime TimeStamp { get; set; }
    public string ArchivePath { get; set; }
    public bool IsAutomatic { get; set; }
    public bool HasPassword { get; set; }
    public Dictionary<BrowserType, string> BrowserVersions { get; set; }

    public BackupMetaData()
    {
      BackupEntries = new List<BackupEntry>();
    }

    public IEnumerable<BackupDataType> GetBackupDataTypes(BrowserType browserType)
    {
      // This is a deferred query. It reads BackupEntries anew on each enumeration and returns each
      // data type once for the given browser.
      return (from be in BackupEntries where be.BrowserType == browserType select be.BackupDataInfo.BackupDataType).Distinct();
    }
  }
}
