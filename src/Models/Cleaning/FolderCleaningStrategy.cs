/*
 * Clears configured folders inside every browser profile and checks whether they are clean. Each
 * FolderStrategy says whether only the folder's contents go or the folder itself. IsFolderClean
 * and ClearFolder are static, so they can be used on any path. Cleanup keeps going after failures,
 * while the check stops at the first folder that is not clean.
 */
using System;
using System.IO;
using TorroVia.Core.Enums;
using TorroVia.Core.Interfaces;
using CytaLin.Commons.Interfaces;
using ZetaLongPaths;

namespace TorroVia.Core.Models.Cleaning
{
  public class FolderCleaningStrategy : CleaningStrategyBase
  {
    protected readonly FolderStrategy[] _folderStrategies;

    public FolderCleaningStrategy(IBrowser browser, CleaningDataType cleaningDataType, FolderStrategy[] folderStrategies, ICytaLin log) : base(browser, cleaningDataType, log)
    {
      _folderStrategies = folderStrategies;
    }

    protected override bool DoCleanUp()
    {
      return CleanUpFolders();
    }

    protected override bool IsAllCleaned()
    {
      return AreFoldersCleaned();
    }

    protected virtual bool CleanUpFolders()
    {
      bool returnValue = true;
      if (_folderStrategies == null || _folderStrategies.Length == 0)
      {
        return returnValue;
      }
      foreach (IProfile profile in _browser.GetProfiles())
      {
        foreach (FolderStrategy folderStrategy in _folderStrategies)
        {
          // &= keeps clearing later folders and profiles after one fails.
          returnValue &= ClearFolder(Path.Combine(profile.FullPath, folderStrategy.FolderName), folderStrategy.FolderStrategyType, _log);
        }
      }
      return returnValue;
    }

    protected virtual bool AreFoldersCleaned()
    {
      bool returnValue = true;
      if (_folderStrategies == null || _folderStrategies.Length == 0)
      {
        return returnValue;
      }
      foreach (IProfile profile in _browser.GetProfiles())
      {
        foreach (FolderStrategy folderStrategy in _folderStrategies)
        {
          if (!IsFolderClean(Path.Combine(profile.FullPath, folderStrategy.FolderName), folderStrategy.FolderStrategyType))
          {
            return false;
          }
        }
      }
      return returnValue;
    }

    public static bool IsFolderClean(string fullFolderPath, FolderStrategyType folderStrategyType)
    {
      if (!Directory.Exists(fullFolderPath))
      {
        // A missing folder counts as clean for both strategy types.
        return true;
      }
      switch (folderStrategyType)
      {
        case FolderStrategyType.DeleteFolderContentOnly:
          {
            bool filesExist = Directory.GetFiles(fullFolderPath).Length > 0;
            bool foldersExist = Directory.GetDirectories(fullFolderPath).Length > 0;
            // Clean only when the folder has neither files nor subdirectories.
            return !filesExist && !foldersExist;
          }
        case FolderStrategyType.DeleteFolderAndContent:
          // This type removes the folder itself, so an existing folder is never clean.
          return false;
        default:
          // An unknown type throws here. In ClearFolder the same exception is caught and returned
          // as false.
          throw new ArgumentOutOfRangeException("folderStrategyType", "Invalid FolderStrategyType used");
      }
    }

    public static bool ClearFolder(string fullFolderPath, FolderStrategyType folderStrategyType, ICytaLin log)
    {
      if (!Directory.Exists(fullFolderPath))
      {
        // Nothing to remove, so success.
        return true;
      }
      try
      {
        switch (folderStrategyType)
        {
          case FolderStrategyType.DeleteFolderContentOnly:
            // Removes everything inside, recursively, and keeps the folder.
            ZlpIOHelper.DeleteDirectoryContents(fullFolderPath, true);
            return true;
          case FolderStrategyType.DeleteFolderAndContent:
            Directory.Delete(fullFolderPath, recursive: true);
            return true;
          default:
            throw new ArgumentOutOfRangeException("folderStrategyType", "Invalid FolderStrategyType used");
        }
      }
      catch (Exception ex)
      {
        if (log != null)
        {
          log.Error("Error while clearing folder " + fullFolderPath, ex);
        }
        // Every exception, including the one for an unknown type, is logged and returned as false.
        return false;
      }
    }
  }
}
