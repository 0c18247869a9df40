using System.Collections.Generic;
using System.Text;

namespace WELVALIA.Utilities
{
    /// <summary>
    /// Joins parts with a separator so that they can be split back: a separator or escape
    /// character inside a part is preceded by the escape character.
    /// </summary>
    public class StringJoin
    {
        private readonly char separator;
        private readonly char escape;

        public StringJoin(char separator, char escape)
        {
            this.separator = separator;
            this.escape = escape;
        }

        /// <summary>
        /// A null part is joined as an empty one.
        /// </summary>
        public string Join(params string[] parts)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < parts.Length; ++i)
            {
                if (i > 0)
                    sb.Append(separator);
                foreach (var ch in parts[i] ?? "")
                {
                    if (ch == separator || ch == escape)
                        sb.Append(escape);
                    sb.Append(ch);
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Reverse of Join. An escape character at the very end is dropped.
        /// </summary>
        public List<string> Split(string text)
        {
            var result = new List<string>();
            var current = new StringBuilder();
            for (int i = 0; i < text.Length; ++i)
            {
                var ch = text[i];
                if (ch == escape)
                {
                    if (i + 1 < text.Length)
                        current.Append(text[++i]);
                }
                else if (ch == separator)
                {
                    result.Add(current.ToString());
                    current.Clear();
                }
                else
                {
                    current.Append(ch);
                }
            }
            result.Add(current.ToString());
            return result;
        }
    }
}
