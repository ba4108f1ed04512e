namespace TorroVia.Core.Helper
{
    public static class StringHelper
    {
        /// <summary>
        /// The last <paramref name="length"/> characters, or the whole string when it is shorter.
        /// </summary>
        public static string Right(string value, int length)
        {
            return value.Length <= length ? value : value.Substring(value.Length - length);
        }

        /// <summary>
        /// Index of the n-th occurrence of <paramref name="character"/> counted from the end, -1 when there are fewer.
        /// </summary>
        public static int LastIndexOfNth(string value, char character, int n)
        {
            var index = value.Length;
            for (var i = 0; i < n && index >= 0; i++)
            {
                index = index == 0 ? -1 : value.LastIndexOf(character, index - 1);
            }

            return index;
        }
    }
}
