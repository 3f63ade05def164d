/*
 * Splits a URL query string into name/value entries of the inherited NameValueCollection, decoding
 * each name and value with UrlEncoding.Decode unless told the input is not URL-encoded. The
 * constructor makes a single pass over the string, turning each '&'-separated segment into exactly
 * one entry.
 */
using System.Collections.Specialized;

namespace CyneRex.HttpServer.SupportClasses
{
        /// <summary>
        /// Структурирует параметры из строки запроса URL в коллекцию.
        /// </summary>
        public sealed class UriQuery : NameValueCollection
        {
                /// <summary>
                /// Создает экземпляр UriQuery из строки запроса, значения которой в кодировке URI.
                /// </summary>
                /// <remarks><seealso cref="UrlEncoding"/></remarks>
                public UriQuery(string query)
                    : this(query, true)
                {
                }

                /// <summary>
                /// Создает экземпляр UriQuery из строки запроса.
                /// </summary>
                /// <param name="urlEncoded">Содержит ли параметры значения в кодировке URI.</param>
                /// <remarks><seealso cref="UrlEncoding"/></remarks>
                public UriQuery(string query, bool urlEncoded)
                    : base()
                {
                        // The inner loop stops with i on the '&' or at the end, so the for-loop's
                        // i++ steps past the separator to start the next segment; an empty query
                        // adds nothing.
                        for (int i = 0; i < query.Length; i++)
                        {

                                int startIndex = i;
                                int equalIndex = -1;
                                while (i < query.Length)
                                {
                                        if (query[i] == '=')
                                        {

                                                // Only the first '=' splits the segment, so "a=b=c"
                                                // gives name "a" and value "b=c".
                                                if (equalIndex < 0)
                                                        equalIndex = i;
                                        }
                                        else if (query[i] == '&')
                                        {
                                                break;
                                        }
                                        i++;
                                }

                                string name = null;
                                string value = null;
                                if (equalIndex >= 0)
                                {
                                        // For "x=1&y", startIndex 0, equalIndex 1 and i 3 give
                                        // name "x" and value of length 3-1-1, which is "1".
                                        name = query.Substring(startIndex, equalIndex - startIndex);
                                        value = query.Substring(equalIndex + 1, i - equalIndex - 1);
                                }
                                else
                                {
                                        // A segment without '=' such as "y" becomes a name with an
                                        // empty value; "&&" yields an empty name.
                                        name = query.Substring(startIndex, i - startIndex);
                                        value = string.Empty;
                                }
                                if (urlEncoded)
                                        base.Add(UrlEncoding.Decode(name), UrlEncoding.Decode(value));
                                else
                                        base.Add(name, value);

                                // With a trailing '&', as in "a=1&", the loop ends without
                                // visiting an empty last segment, so it is added here as a null
                                // name with an empty value.
                                if (i == query.Length - 1 && query[i] == '&')
                                        base.Add(null, string.Empty);
                        }
                }
        }

}
