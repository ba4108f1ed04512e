/*
 * Builds BackupMetaData with a version map taken from the given browsers. ArchivePath stays unset
 * and BackupEntries stays empty.
 */
using System;
using System.Collections.Generic;
using TorroVia.Core.Enums;
using TorroVia.Core.Interfaces;

namespace TorroVia.Core.Models.Backup
{
  public static class BackupMetaDataFactory
  {
    public static BackupMetaData Create(DateTime dateTime, bool hasPassword, List<IBrowser> browsers, bool isAutomatic)
    {
      Dictionary<BrowserType, string> versions = new Dictionary<BrowserType, string>();
      foreach (IBrowser browser in browsers)
      {
        // Dictionary.Add throws ArgumentException if two browsers report the same BrowserType.
        versions.Add(browser.GetBrowserType(), browser.GetVersion());
      }
      return new BackupMetaData
      {
        TimeStamp = dateTime,
        HasPassword = hasPassword,
        BrowserVersions = versions,
        IsAutomatic = isAutomatic
      };
    }
  }
}
