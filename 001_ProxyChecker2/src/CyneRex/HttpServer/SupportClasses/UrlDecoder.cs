using System;
using System.Collections.Generic;
using System.Text;

namespace CyneRex.HttpServer.SupportClasses
{
    /// <summary>
    /// Decodes text escaped for a URI: '+' is a space, %XX a byte; the bytes are read as UTF-8.
    /// A '%' not followed by two hex digits stays as it is.
    /// </summary>
    public class UrlDecoder
    {
        public string Decode(string value)
        {
            var bytes = new List<byte>(value.Length);
            var result = new StringBuilder(value.Length);
            for (var i = 0; i < value.Length; i++)
            {
                var c = value[i];
                if (c == '%' && i + 2 < value.Length && IsHex(value[i + 1]) && IsHex(value[i + 2]))
                {
                    bytes.Add(Convert.ToByte(value.Substring(i + 1, 2), 16));
                    i += 2;
                    continue;
                }

                Flush(bytes, result);
                result.Append(c == '+' ? ' ' : c);
            }

            Flush(bytes, result);
            return result.ToString();
        }

        private static void Flush(List<byte> bytes, StringBuilder result)
        {
            if (bytes.Count == 0)
                return;
            result.Append(Encoding.UTF8.GetString(bytes.ToArray()));
            bytes.Clear();
        }

        private static bool IsHex(char c)
        {
            return c >= '0' && c <= '9' || c >= 'a' && c <= 'f' || c >= 'A' && c <= 'F';
        }
    }
}
