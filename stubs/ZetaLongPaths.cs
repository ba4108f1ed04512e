// Stand-in for the outside library ZetaLongPaths, which can't be had: the called path and file
// helpers, over System.IO.
using System.IO;

namespace ZetaLongPaths
{
    public class ZlpSplittedPath
    {
        public ZlpSplittedPath(string path)
        {
            Directory = Path.GetDirectoryName(path) ?? string.Empty;
            NameWithExtension = Path.GetFileName(path);
        }

        public string Directory { get; }
        public string NameWithExtension { get; }
    }

    public static class ZlpPathHelper
    {
        public static string Combine(string path1, string path2) => Path.Combine(path1, path2);

        public static ZlpSplittedPath SplitPath(string path) => new ZlpSplittedPath(path);
    }

    /// <summary>
    /// These helpers call System.IO directly, so paths longer than the classic Windows path limit
    /// may fail here, unlike ZetaLongPaths, which is built to handle such long paths.
    /// </summary>
    public static class ZlpIOHelper
    {
        public static bool FileExists(string path) => File.Exists(path);

        public static bool DirectoryExists(string path) => Directory.Exists(path);

        public static void CreateDirectory(string path) => Directory.CreateDirectory(path);

        public static void DeleteFile(string path) => File.Delete(path);

        public static string[] GetFiles(string path, string pattern, SearchOption searchOption) =>
            Directory.GetFiles(path, pattern, searchOption);

        /// <summary>
        /// Empties the folder and keeps it; subfolders are removed only when recursive.
        /// </summary>
        public static void DeleteDirectoryContents(string path, bool recursive)
        {
            foreach (var file in Directory.GetFiles(path))
            {
                File.Delete(file);
            }

            if (recursive)
            {
                foreach (var directory in Directory.GetDirectories(path))
                {
                    Directory.Delete(directory, true);
                }
            }
        }
    }
}
