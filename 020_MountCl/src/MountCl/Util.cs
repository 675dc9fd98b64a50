using System.Collections.Generic;
using System.Text;

namespace MountCl
{
    class Util
    {
        /// <summary>
        /// Splits str at delim, except inside double quotes: "a,\"b,c\"" gives a and b,c. The
        /// quotes are kept only when bKeepQuotes is true.
        /// </summary>
        public static string[] SplitQuotedStr(string str, char delim, bool bKeepQuotes)
        {
            List<string> parts = new List<string>();
            StringBuilder part = new StringBuilder();
            bool inQuotes = false;
            foreach (char c in str)
            {
                if (c == '"')
                {
                    inQuotes = !inQuotes;
                    if (!bKeepQuotes)
                    {
                        continue;
                    }
                }
                else if (c == delim && !inQuotes)
                {
                    parts.Add(part.ToString());
                    part.Clear();
                    continue;
                }
                part.Append(c);
            }
            parts.Add(part.ToString());
            return parts.ToArray();
        }
    }
}
