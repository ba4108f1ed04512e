/*
 * Cleaning strategy that deletes a fixed list of files relative to one browser directory and
 * checks that they are gone, using the file helpers of its base class.
 */
using TorroVia.Core.Enums;
using TorroVia.Core.Interfaces;
using CytaLin.Commons.Interfaces;

namespace TorroVia.Core.Models.Cleaning
{
    public class BrowserFileCleaningStrategy : FileCleaningStrategy
    {
        private readonly string _browserFilesPath;

        public BrowserFileCleaningStrategy(IBrowser browser, CleaningDataType cleaningDataType, string[] files,
            string browserFilesPath, ICytaLin log) : base(browser, cleaningDataType, files, log)
        {
            _browserFilesPath = browserFilesPath;
        }

        protected override bool CleanUpFiles()
        {
            var success = true;
            // When no files are configured there is nothing to do, and that counts as success.
            if (_files == null || _files.Length == 0)
            {
                return success;
            }

            success &= CleanupFilesFromBasePath(_browserFilesPath, _files, _log);
            return success;
        }

        protected override bool AreFilesCleaned()
        {
            if (_files == null || _files.Length == 0)
            {
                // An empty list also counts as already cleaned, matching CleanUpFiles.
                return true;
            }

            if (!AreFilesCleanedFromBasePath(_browserFilesPath, _files))
            {
                return false;
            }

            return true;
        }
    }
}
