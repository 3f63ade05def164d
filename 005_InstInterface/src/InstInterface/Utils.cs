using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;

namespace InstInterface
{
    /// <summary>
    /// Contains utility methods.
    /// </summary>
    public static class Utils
    {
        /// <summary>
        /// Returns string joined by specific separator.
        /// </summary>
        /// <typeparam name="T">Type of elements in List.</typeparam>
        /// <param name="source">List must be joined</param>
        /// <param name="separator">Separator of joining.</param>
        /// <returns>Joined string.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string JoinToString<T>(List<T> source, string separator)
        {
            // Each element is turned into text by its own ToString, so a null element throws here;
            // an empty list gives an empty string.
            return String.Join(separator, source.ConvertAll<string>(t => t.ToString()).ToArray());
        }

        /// <summary>
        /// Splitts string and returns List
        /// </summary>
        /// <param name="source">String which will be spitted.</param>
        /// <param name="separator">Separator which will be used to split</param>
        /// <returns>List of splitted elements.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<string> SplitToList(string source, string separator)
        {
            // Empty pieces are dropped, so "a;;b" split on ";" gives two items, and a source
            // holding only separators gives an empty list.
            return new List<string>(source.Split(new[] { separator }, StringSplitOptions.RemoveEmptyEntries));
        }

        /// <summary>
        /// Returns Program Files folder(SoftwareArchitecture.Bit64 => Program Files (x86), SoftwareArchitecture.Bit32  => Program Files)
        /// </summary>
        /// <returns>Path to Program Files.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ProgramFilesx86()
        {
            // On a 64-bit system this reads ProgramFiles(x86), otherwise ProgramFiles; the result
            // is null if the variable is not set.
            return OSVersionInfo.OSBits == OSVersionInfo.SoftwareArchitecture.Bit64
                ? (string) Environment.GetEnvironmentVariable("ProgramFiles(x86)")
                : (string) Environment.GetEnvironmentVariable("ProgramFiles");
        }

        /// <summary>
        /// The detect encoding utf 8 or ansi.
        /// </summary>
        /// <param name="fileName">
        /// The file name.
        /// </param>
        /// <returns>
        /// The encoding read language.
        /// </returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Encoding DetectEncodingUtf8OrAnsi(string fileName)
        {
            FileStream file = null;
            var buffer = new byte[3];
            var enc = Encoding.Default;
            try
            {
                file = new FileStream(fileName, FileMode.Open, FileAccess.Read);

                // The return value of Read is ignored, so a file shorter than three bytes leaves
                // the unread slots zero and falls back to the default encoding.
                file.Read(buffer, 0, 3);

                if (buffer.Length > 2)
                {
                    // Only the UTF-8 byte order mark EF BB BF selects UTF8; a UTF-8 file without
                    // that mark is reported as the system ANSI code page.
                    if (buffer[0] == 0xEF)
                    {
                        if (buffer[1] == 0xBB)
                        {
                            if (buffer[2] == 0xBF)
                            {
                                enc = Encoding.UTF8;
                            }
                        }
                    }
                }
            }
            finally
            {
                if (file != null)
                {
                    file.Dispose();
                }
            }

            return enc;
        }


        /// <summary>
        /// Copy directory with files and subfolders from one folder to another
        /// </summary>
        /// <param name="pathSource">
        /// The path source.
        /// </param>
        /// <param name="pathTarget">
        /// The path target.
        /// </param>
        /// <param name="hasExtensions">An extensions would be include ; separated.</param>
        ///<param name="notEndWith">Do not copy files with names that end with this ; separated</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Copy(string pathSource, string pathTarget, string hasExtensions,string notEndWith)
        {
            try
            {
                var extensions = new List<string>();
                if (!string.IsNullOrEmpty(hasExtensions))
                {
                    extensions.AddRange(hasExtensions.Split(new[] { ";" }, StringSplitOptions.RemoveEmptyEntries));
                }

                var endWith = new List<string>();
                if (!string.IsNullOrEmpty(notEndWith))
                {
                    endWith.AddRange(notEndWith.Split(new[] { ";" }, StringSplitOptions.RemoveEmptyEntries));
                }

                // Exclusions are checked against the whole path, so a folder whose path ends with
                // a listed suffix is skipped with everything inside it.
                if (endWith.Count > 0 && DotNet4Replacement.Linq.Any<string>(endWith, new DotNet4Replacement.Func<string, bool>(pathSource.EndsWith)))
                {
                    return;
                }
                
                // Directories recurse into each entry, passing the same filters down; the target
                // folder is created first so the file copies below have somewhere to land.
                if ((File.GetAttributes(pathSource) & FileAttributes.Directory) == FileAttributes.Directory)
                {
                    if (!Directory.Exists(pathTarget))
                    {
                        Directory.CreateDirectory(pathTarget);
                    }

                    string[] entries = Directory.GetFileSystemEntries(pathSource);
                    foreach (string entry in entries)
                    {
                        // The target name is built from the entry's own name, so the tree layout
                        // under the source is kept under the target.
                        Copy(entry, pathTarget + @"\" + Path.GetFileName(entry), hasExtensions,notEndWith);
                    }

                    return;
                }

                // The extension filter applies only to files, never to folders; a listed extension
                // must include its dot, as in ".txt", and match case exactly.
                if (extensions.Count > 0 &&
                    !DotNet4Replacement.Linq.Aggregate<string, bool>(extensions, false, (current, ext) => current | (Path.GetExtension(pathSource) == ext)))
                {
                    return;
                }

                // Existing files in the target are overwritten.
                File.Copy(pathSource, pathTarget, true);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
