/*
 * Base class for a setting file, held as its full text plus the encoding it was read with.
 * Subclasses call LoadContent to refresh the cached text from disk and
 * WriteNewContentToSettingFile to replace the whole file using the cached encoding. Writing opens
 * the file exclusively, and it retries briefly when opening fails with one particular IO error.
 */
using System.IO;
using System.Text;
using System.Threading;
using TorroVia.Core.Helper;
using TorroVia.Core.Interfaces;
using CytaLin.Commons.Interfaces;
using ZetaLongPaths;

namespace TorroVia.Core.Models
{
    public abstract class SettingFile : ISettingFile
    {
        protected readonly ICytaLin _log;
        public abstract bool WriteBoolSetting(string settingName, bool value);
        public abstract bool ReadBoolSetting(string settingName, bool fallbackValue);
        public abstract int ReadIntSetting(string settingName, int fallbackValue);
        public abstract bool WriteIntSetting(string settingName, int value);
        public abstract string ReadStringSetting(string settingName, string fallbackValue);
        public abstract bool WriteStringSetting(string settingName, string value);
        public abstract bool RemoveSetting(string settingName);
        public string FullPath { get; set; }
        public string Content { get; set; }
        public Encoding Encoding { get; set; }

        public SettingFile(string fullPath, ICytaLin log, FileContent fileContent)
        {
            FullPath = fullPath;
            _log = log;
            // A null FileContent leaves both Content and Encoding null.
            Content = fileContent?.Content;
            Encoding = fileContent?.Encoding;
        }

        protected string LoadContent()
        {
            // If the file is missing, the last cached Content is returned unchanged.
            if (ZlpIOHelper.FileExists(FullPath))
            {
                var contentResult = FileHelper.LoadFileContent(FullPath, _log);
                Content = contentResult?.Content;
                Encoding = contentResult?.Encoding;
            }

            return Content;
        }

        protected bool WriteNewContentToSettingFile(string newContent)
        {
            using (var stream = GetWriteStream(FullPath))
            {
                if (stream == null)
                {
                    return false;
                }

                // Written with the encoding from the last load, so the file keeps that encoding.
                // The cache is updated only after Write has been called.
                using (var writer = new StreamWriter(stream, Encoding))
                {
                    writer.Write(newContent);
                    Content = newContent;
                }
            }

            return true;
        }

        private FileStream GetWriteStream(string path)
        {
            // Makes up to 11 attempts (i from 10 down to 0), sleeping 100 ms after each failed
            // one, so the sleeps add up to roughly 1.1 seconds at most.
            for (var i = 10; i >= 0; i--)
            {
                try
                {
                    // FileMode.Create truncates an existing file, and FileShare.None keeps other
                    // handles out while writing.
                    return new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None);
                }
                catch (IOException e)
                {
                    // Only this one HResult is retried. Any other IOException is logged and ends
                    // the attempts with null.
                    if (e.HResult != -2147024864)
                    {
                        _log?.Error(e);
                        return null;
                    }

                    Thread.Sleep(100);
                }
            }

            _log?.Error($"Failed to get a write handle to {path}.");

            return null;
        }

        /// <summary>
        /// True only when the cached text has non-whitespace content, so an empty or
        /// whitespace-only file counts as not loaded.
        /// </summary>
        public bool ContentLoaded => !string.IsNullOrWhiteSpace(Content);
    }
}
