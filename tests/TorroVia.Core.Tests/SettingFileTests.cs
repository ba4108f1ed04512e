/*
 * Exercises JsonSettingFile against real files. Reads and writes use dotted paths into nested JSON
 * objects, and a write is expected to create any objects missing along the path. Persistence is
 * checked by reading through a new instance, so the values come from disk. Further tests check
 * that a write keeps a UTF-8 byte order mark only when the file already had one, and that a
 * missing file returns each caller's fallback.
 */
using System.IO;
using System.Linq;
using System.Text;
using TorroVia.Core.Models;
using Xunit;

namespace TorroVia.Core.Tests
{
    public class SettingFileTests
    {
        [Fact]
        public void JsonSettingFileReadsAndWritesDottedPaths()
        {
            using (var dir = new TempDir())
            {
                var path = dir.File("Preferences", "{\"a\":{\"on\":true,\"n\":3,\"s\":\"x\",\"o\":{\"k\":1}}}");
                var file = new JsonSettingFile(path, null);

                Assert.True(file.ReadBoolSetting("a.on", false));
                Assert.Equal(3, file.ReadIntSetting("a.n", 0));
                Assert.Equal("x", file.ReadStringSetting("a.s", null));
                // Reading an object node as a string is expected to give its JSON text, which is
                // parsed back here to check its content.
                Assert.Equal(1, (int)Newtonsoft.Json.Linq.JObject.Parse(file.ReadStringSetting("a.o", null))["k"]);
                Assert.Equal(7, file.ReadIntSetting("a.missing", 7));

                Assert.True(file.WriteBoolSetting("a.on", false));
                // Neither "b" nor "c" exists yet, so this needs the write to create both objects
                // on the way to "d".
                Assert.True(file.WriteIntSetting("b.c.d", 5));
                // A new instance reads from disk, and "a.s" must survive writes to other keys in
                // the same file.
                var reread = new JsonSettingFile(path, null);
                Assert.False(reread.ReadBoolSetting("a.on", true));
                Assert.Equal(5, reread.ReadIntSetting("b.c.d", 0));
                Assert.Equal("x", reread.ReadStringSetting("a.s", null));
            }
        }

        [Fact]
        public void WritingKeepsTheByteOrderMarkAsItWas()
        {
            using (var dir = new TempDir())
            {
                var plain = Path.Combine(dir.Path, "plain");
                var marked = Path.Combine(dir.Path, "marked");
                File.WriteAllText(plain, "{\"a\":1}", new UTF8Encoding(false));
                File.WriteAllText(marked, "{\"a\":1}", new UTF8Encoding(true));

                Assert.True(new JsonSettingFile(plain, null).WriteIntSetting("a", 2));
                Assert.True(new JsonSettingFile(marked, null).WriteIntSetting("a", 2));

                // A first byte of '{' shows no byte order mark was added to the file that lacked
                // one.
                Assert.Equal((byte)'{', File.ReadAllBytes(plain)[0]);
                // EF BB BF is the UTF-8 byte order mark, and it must still be there after the
                // rewrite.
                Assert.Equal(new byte[] { 0xEF, 0xBB, 0xBF }, File.ReadAllBytes(marked).Take(3).ToArray());
                Assert.Equal(2, new JsonSettingFile(marked, null).ReadIntSetting("a", 0));
            }
        }

        [Fact]
        public void MissingFileGivesFallbackValues()
        {
            using (var dir = new TempDir())
            {
                var file = new JsonSettingFile(Path.Combine(dir.Path, "none"), new TestLog());

                // When the file is absent, ContentLoaded is false and every read returns the
                // default passed in.
                Assert.False(file.ContentLoaded);
                Assert.True(file.ReadBoolSetting("a", true));
                Assert.Equal(4, file.ReadIntSetting("a", 4));
                Assert.Equal("f", file.ReadStringSetting("a", "f"));
            }
        }
    }
}
