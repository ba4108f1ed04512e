using System;
using System.IO;
using System.Text;
using TorroVia.Core.Models;
using CytaLin.Commons.Interfaces;

namespace TorroVia.Core.Helper
{
    public static class FileHelper
    {
        /// <summary>
        /// Reads a text file with the encoding its byte-order mark names; without one it is UTF-8 without a byte-order mark.
        /// Returns null when the file is missing or can't be read.
        /// </summary>
        public static FileContent LoadFileContent(string path, ICytaLin log)
        {
            try
            {
                using (var reader = new StreamReader(path, new UTF8Encoding(false), true))
                {
                    var content = reader.ReadToEnd();
                    return new FileContent(content, reader.CurrentEncoding);
                }
            }
            catch (Exception ex)
            {
                log?.Warn($"Can't read file {path}: {ex.Message}");
                return null;
            }
        }
    }
}
