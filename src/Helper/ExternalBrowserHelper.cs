/*
 * Reports whether the legacy Edge executable is present. It returns true only on Windows 10 or
 * later and when that file exists at a fixed path under the Windows folder. Logging happens only
 * when enableLogging is set and a log is given. The #1 and #2 messages show which check failed.
 */
using System;
using System.IO;
using AlbeLix;
using AlbeLix.Helper;
using CytaLin.Commons.Interfaces;

namespace TorroVia.Core.Helper
{
  public static class ExternalBrowserHelper
  {
    public static bool IsOldMicrosoftEdgeInstalled(ICytaLin log, bool enableLogging)
    {
      if (enableLogging && log != null)
      {
        log.Info("Checking MS Edge Legacy installation");
      }
      if (WindowsVersionHelper.Version < WindowsVersion.Windows10)
      {
        if (enableLogging && log != null)
        {
          log.Info("No MS Edge Legacy installation found. #1");
        }
        return false;
      }
      string edgeFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), "SystemApps\\Microsoft.MicrosoftEdge_8wekyb3d8bbwe\\MicrosoftEdge.exe");
      if (!File.Exists(edgeFile))
      {
        if (enableLogging && log != null)
        {
          log.Info("No MS Edge Legacy installation found. #2");
        }
        return false;
      }
      return true;
    }
  }
}
