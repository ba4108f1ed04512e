/*
 * Deletes configured file entries from every profile folder of a browser and checks whether any of
 * them remain. An entry is either a plain relative path or a pattern containing * or ?. Cleanup
 * and the cleaned check use the same split: one rule for an entry of exactly *, another for other
 * patterns, another for plain files. The static helpers take a base path so they can be used
 * without a strategy instance.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using TorroVia.Core.Enums;
using TorroVia.Core.Interfaces;
using CytaLin.Commons.Interfaces;
using ZetaLongPaths;

namespace TorroVia.Core.Models.Cleaning
{
  public class FileCleaningStrategy : CleaningStrategyBase
  {
    protected string[] _files;

    public FileCleaningStrategy(IBrowser browser, CleaningDataType cleaningDataType, string[] files, ICytaLin log) : base(browser, cleaningDataType, log)
    {
      _files = files;
    }

    protected override bool IsAllCleaned()
    {
      return AreFilesCleaned();
    }

    protected override bool DoCleanUp()
    {
      return CleanUpFiles();
    }

    protected virtual bool CleanUpFiles()
    {
      bool returnValue = true;
      // Null or empty entries count as cleaned.
      if (_files == null || _files.Length == 0)
      {
        return returnValue;
      }
      foreach (IProfile profile in _browser.GetProfiles())
      {
        // &= keeps cleaning later profiles after a failure, while the overall result still turns
        // false.
        returnValue &= CleanupFilesFromBasePath(profile.FullPath, _files, _log);
      }
      return returnValue;
    }

    protected virtual bool AreFilesCleaned()
    {
      if (_files == null || _files.Length == 0)
      {
        return true;
      }
      foreach (IProfile profile in _browser.GetProfiles())
      {
        // Stops at the first profile that still has a matching file.
        if (!AreFilesCleanedFromBasePath(profile.FullPath, _files))
        {
          return false;
        }
      }
      return true;
    }

    /// <summary>
    /// clean up all files
    /// supports wildcards (question and asterisk):
    /// * f.ex. "Files*.foo" cleans up all files starting with "Files" and ending with ".foo"
    /// * f.ex. "Files?.foo" cleans up all files starting with "Files" plus one character and ending with ".foo"
    /// * f.ex. "*.Data" cleans up all files ending with ".Data"
    /// * f.ex. "Storage/File*.Data" cleans up all files in Folder Storage starting with "File" and ending with ".Data"
    /// * f.ex. "Storage/*" cleans up all files in Folder Storage
    /// </summary>
    public static bool CleanupFilesFromBasePath(string basePath, string[] fileEntries, ICytaLin log)
    {
      bool returnValue = true;
      foreach (string fileEntry in fileEntries)
      {
        // Results are combined with &= so every entry is tried. This method has no null check on
        // fileEntries; CleanUpFiles checks for null first.
        if (IsWildcardEntry(fileEntry))
        {
          returnValue &= CleanupWildcardEntry(basePath, fileEntry, log);
        }
        else
        {
          returnValue &= CleanupSimpleEntry(basePath, fileEntry, log);
        }
      }
      return returnValue;
    }

    protected static bool CleanupWildcardEntry(string basePath, string fileEntry, ICytaLin log)
    {
      bool returnValue = true;
      ZlpSplittedPath splittedPath = ZlpPathHelper.SplitPath(fileEntry);
      string searchPath = ZlpPathHelper.Combine(basePath, splittedPath.Directory);
      // A missing directory counts as success.
      if (!ZlpIOHelper.DirectoryExists(searchPath))
      {
        return returnValue;
      }
      string fileName = splittedPath.NameWithExtension;
      try
      {
        // Only an exact * clears the whole directory, subfolders included. A pattern such as *.*
        // deletes only matching files at the top level.
        if (fileName.Equals("*"))
        {
          if (log != null)
          {
            log.Debug("Deleting contents of " + searchPath + "...");
          }
          ZlpIOHelper.DeleteDirectoryContents(searchPath, recursive: true);
        }
        else
        {
          if (log != null)
          {
            log.Debug("Enumerating " + fileName + " in " + searchPath + "...");
          }
          // EnumerateFiles with TopDirectoryOnly applies the * and ? pattern only to the directory
          // named in the entry.
          foreach (string matchedFile in Directory.EnumerateFiles(searchPath, splittedPath.NameWithExtension, SearchOption.TopDirectoryOnly))
          {
            if (log != null)
            {
              log.Debug("Deleting " + matchedFile + "...");
            }
            ZlpIOHelper.DeleteFile(matchedFile);
          }
        }
      }
      catch (Exception ex)
      {
        if (log != null)
        {
          log.Error("Error while cleaning " + ZlpPathHelper.Combine(basePath, fileEntry), ex);
        }
        // Files deleted before the exception stay deleted. The entry still reports false.
        returnValue = false;
      }
      return returnValue;
    }

    protected static bool CleanupSimpleEntry(string basePath, string fileEntry, ICytaLin log)
    {
      bool returnValue = true;
      string fullPath = ZlpPathHelper.Combine(basePath, fileEntry);
      // An absent file counts as success, with no log entry.
      if (ZlpIOHelper.FileExists(fullPath))
      {
        try
        {
          if (log != null)
          {
            log.Debug("Deleting " + fullPath + "...");
          }
          ZlpIOHelper.DeleteFile(fullPath);
        }
        catch (Exception ex)
        {
          if (log != null)
          {
            log.Error("Error while cleaning " + fullPath, ex);
          }
          returnValue = false;
        }
      }
      return returnValue;
    }

    public static bool AreFilesCleanedFromBasePath(string basePath, string[] fileEntries)
    {
      // Null or empty entries count as cleaned.
      if (fileEntries == null || fileEntries.Length == 0)
      {
        return true;
      }
      foreach (string fileEntry in fileEntries)
      {
        if (IsWildcardEntry(fileEntry))
        {
          if (!IsWildcardEntryCleaned(basePath, fileEntry))
          {
            return false;
          }
        }
        else if (!IsSimpleEntryCleaned(basePath, fileEntry))
        {
          return false;
        }
      }
      return true;
    }

    protected static bool IsWildcardEntryCleaned(string basePath, string fileEntry)
    {
      ZlpSplittedPath splittedPath = ZlpPathHelper.SplitPath(fileEntry);
      string searchPath = ZlpPathHelper.Combine(basePath, splittedPath.Directory);
      if (!ZlpIOHelper.DirectoryExists(searchPath))
      {
        return true;
      }
      string fileName = splittedPath.NameWithExtension;
      if (fileName.Equals("*"))
      {
        // For *, any remaining subdirectory also counts as not cleaned, matching the recursive
        // delete in CleanupWildcardEntry.
        if (Directory.GetFileSystemEntries(searchPath).Any())
        {
          return false;
        }
      }
      else if (ZlpIOHelper.GetFiles(searchPath, fileName, SearchOption.TopDirectoryOnly).Any())
      {
        return false;
      }
      return true;
    }

    protected static bool IsSimpleEntryCleaned(string basePath, string fileEntry)
    {
      string fullPath = ZlpPathHelper.Combine(basePath, fileEntry);
      return !ZlpIOHelper.FileExists(fullPath);
    }

    protected static bool IsWildcardEntry(string fileEntry)
    {
      // True if the entry contains a * or ? anywhere.
      return Regex.IsMatch(fileEntry, "[*?]");
    }
  }
}
