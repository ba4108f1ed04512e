/*
 * Backs up named profile files as BackupData and writes them back on restore. Backup stores each
 * file's location as profile name plus file name. Restore removes that name prefix by length,
 * appends the rest to the profile's full path, and refuses targets outside the profile folder.
 * Failures are logged and reported instead of thrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using TorroVia.Core.Enums;
using TorroVia.Core.Interfaces;
using CytaLin.Commons.Interfaces;

namespace TorroVia.Core.Models.Backup
{
  public abstract class FileBackupStrategyBase : IBackupStrategy
  {
    protected readonly BackupDataType _backupDataType;
    protected readonly ICytaLin _log;
    protected readonly string[] _fileNames;

    public FileBackupStrategyBase(BackupDataType backupDataType, string[] fileNames, ICytaLin log)
    {
      _fileNames = fileNames;
      _backupDataType = backupDataType;
      _log = log;
    }

    public BackupDataType GetBackupDataType()
    {
      return _backupDataType;
    }

    public virtual List<BackupData> GetBackupData(IProfile profile)
    {
      if (profile == null)
      {
        return null;
      }
      List<BackupData> returnValue = new List<BackupData>();
      returnValue.AddRange(GetBackupDataFromFiles(profile, _fileNames));
      return returnValue;
    }

    public virtual RestoreResult RestoreFromBackup(BackupData backupData, IProfile profile, BrowserType browserType)
    {
      if (profile == null)
      {
        return RestoreResult.Failed;
      }
      try
      {
        // Example: location Default\History with profile Default strips 7 characters, leaving
        // \History, which is appended to the profile's full path.
        FileInfo fileToRestoreTo = new FileInfo(profile.FullPath + backupData.BackupLocation.Substring(profile.Name.Length));
        if (!IsInsideFolder(profile.FullPath, fileToRestoreTo.FullName))
        {
          _log?.Error($"Restore location of {backupData.BackupDataType} for profile {backupData.ProfileId} for browser {browserType} is outside of the profile folder: {fileToRestoreTo.FullName}");
          return RestoreResult.Failed;
        }
        // Creates any missing parent folders, writes the bytes, and restores the saved last write
        // time. Any exception along the way is logged and gives Failed.
        fileToRestoreTo.Directory.Create();
        File.WriteAllBytes(fileToRestoreTo.FullName, backupData.Content);
        File.SetLastWriteTime(fileToRestoreTo.FullName, backupData.LastWriteTime);
        return RestoreResult.Successful;
      }
      catch (Exception ex)
      {
        _log?.Error($"Error while restoring {backupData.BackupDataType} for profile {backupData.ProfileId} for browser {browserType}", ex);
        return RestoreResult.Failed;
      }
    }

    private static bool IsInsideFolder(string folderPath, string fullFilePath)
    {
      // The root ends with exactly one separator, so C:\P\x is inside C:\P but C:\P2\x is not. The
      // comparison ignores case.
      string root = Path.GetFullPath(folderPath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
      return Path.GetFullPath(fullFilePath).StartsWith(root, StringComparison.OrdinalIgnoreCase);
    }

    protected IEnumerable<BackupData> GetBackupDataFromFiles(IProfile profile, string[] fileNames)
    {
      List<BackupData> returnValue = new List<BackupData>();
      foreach (string fileName in fileNames)
      {
        string fullFileName = Path.Combine(profile.FullPath, fileName);
        string relativeFileName = Path.Combine(profile.Name, fileName);
        try
        {
          FileInfo fileToBackup = new FileInfo(fullFileName);
          // Missing files are skipped without a log entry. A read error is logged and only skips
          // that file, so the remaining files are still backed up.
          if (fileToBackup.Exists)
          {
            // The profile name serves as ProfileId, and the profile-relative path serves as
            // BackupLocation for RestoreFromBackup.
            returnValue.Add(BackupDataFactory.CreateFromFile(_backupDataType, profile.Name, File.ReadAllBytes(fileToBackup.FullName), relativeFileName, fileToBackup.LastWriteTime));
          }
        }
        catch (Exception ex)
        {
          _log?.Error($"Can't backup Google Chrome {_backupDataType} for profile {profile.Name}: {fullFileName} " + ex);
        }
      }
      return returnValue;
    }
  }
}
