using System.Text;

namespace CyneRex.HttpServer.SupportClasses
{

        /// <summary>
        /// Кодирует и декодирует строки в соответствии со спецификацией URI.
        /// </summary>
        public class UrlEncoding
        {

                /// <summary>
                /// One shared decoder instance serves every call to Decode.
                /// </summary>
                private static readonly UrlDecoder decoder = new UrlDecoder();

                static readonly string[] hexTable = InitHexTable();

                private UrlEncoding()
                {
                }

                /// <summary>
                /// Maps a character code to its escape as '%' followed by two uppercase hex
                /// digits. For example, 0x2F becomes "%2F" and 0x0A becomes "%0A".
                /// </summary>
                private static string[] InitHexTable()
                {
                        string[] t = new string[0x100];
                        for (int i = 0; i < 0xff; i++)
                                t[i] = '%' + string.Format("{0:X2}", i);
                        return t;
                }

                /// <summary>
                /// Экранирует строку value, содержащую URI.
                /// </summary>
                /// <param name="value">Строка.</param>
                /// <returns>Экранированная строка или null, если value равен null.</returns>
                public static string Encode(string value)
                {
                        if (value == null)
                                return null;

                        StringBuilder builder = new StringBuilder(value.Length);

                        int i;

                        for (i = 0; i < value.Length; i++)
                        {
                                char c = value[i];
                                // A space is written as '+', form style, rather than as a percent
                                // code.
                                if (' ' == c)
                                {
                                        builder.Append('+');
                                }
                                else if (IsSafeChar(c))
                                {
                                        builder.Append(c);
                                }
                                else
                                {
                                        // Characters above 0xFF count as safe and never reach this
                                        // line. So the index here is always within the 0x100-entry
                                        // table.
                                        builder.Append(hexTable[(int)c]);
                                }
                        }

                        return builder.ToString();
                }

                /// <summary>
                /// Декодирует строку value, экранированную для URI.
                /// </summary>
                /// <param name="value">Строка для декодирования.</param>
                /// <returns>Декодированная строка или null, если value равен null.</returns>
                public static string Decode(string value)
                {
                        // A null input gives null, matching Encode.
                        if (value == null)
                                return null;

                        return decoder.Decode(value);
                }

                // Проверяет, можно ли оставить символ без экранирования.
                private static bool IsSafeChar(char c)
                {
                        switch (c)
                        {
                                case '\'':
                                case '(':
                                case ')':
                                case '*':
                                case '-':
                                case '.':
                                case '[':
                                case ']':
                                case '_':
                                case '!':
                                        return true;
                                default:
                                        // Every character above 0xFF is emitted as is, without
                                        // escaping. Below that, only letters, digits and the
                                        // punctuation listed above pass through unchanged.
                                        return (c > 0xff || char.IsLetterOrDigit(c));
                        }
                }


        }

}
