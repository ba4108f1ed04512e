/*
 * Immutable pair of file text and the encoding it was read with, so a later write can use the same
 * encoding.
 */
using System.Text;

namespace TorroVia.Core.Models
{
    public class FileContent
    {
        public FileContent(string content, Encoding encoding)
        {
            Content = content;
            Encoding = encoding;
        }

        public string Content { get; }
        public Encoding Encoding { get; }
    }
}
