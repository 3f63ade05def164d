/*
 * Stateless helpers for lists, strings, file encoding and file copying, each marked NoInlining.
 * The most involved is Copy, which walks a directory tree recursively and filters entries by path
 * suffix and file extension before overwriting targets.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using ICSharpCode.SharpZipLib.GZip;
using ICSharpCode.SharpZipLib.Zip;

namespace InstInterface
{
	public static class Utils
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static List<T> Clones<T>(List<T> source) where T : ICloneable 
		{
			// Each item is cloned through ICloneable, one by one and in order.
			var result = new List<T>();
			foreach (var item in source)
			{
				result.Add((T)item.Clone());
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool Compare<T>(List<T> source, List<T> target) where T : IComparable
		{
			// Two null lists are equal, and a null list never equals a non-null one.
			if (source == null)
			{
				return target == null;
			}
			if (target == null) return false;
			bool result = true;
			if (source.Count != target.Count) return false;
			for (int i = 0; i < source.Count; i++)
			{
				// Each index must have CompareTo return 0, and the loop runs to the end rather
				// than stopping at the first mismatch.
				result &= source[i].CompareTo(target[i]) == 0;
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string JoinToString<T>(List<T> source, string separator)
		{
			return String.Join(separator, source.ConvertAll(t => t.ToString()).ToArray());
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static List<string> SplitToList(string source, string separator)
		{
			// Empty pieces are dropped, so "a;;b" split on ";" yields two items.
			return new List<string>(source.Split(new[] { separator }, StringSplitOptions.RemoveEmptyEntries));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string ProgramFilesx86()
		{
			// On 64-bit Windows the 32-bit folder is ProgramFiles(x86); on 32-bit Windows it is
			// plain ProgramFiles.
			return (OSVersionInfo.OSBits == OSVersionInfo.SoftwareArchitecture.Bit64 ? Environment.GetEnvironmentVariable("ProgramFiles(x86)") : Environment.GetEnvironmentVariable("ProgramFiles"));
		}



		[MethodImpl(MethodImplOptions.NoInlining)]
		public static Encoding DetectEncodingUtf8OrAnsi(string fileName)
		{
			Encoding returnValue;
			byte[] bytes = new byte[3];
			using (FileStream f = new FileStream(fileName, FileMode.Open,FileAccess.Read))
			{
				f.Read(bytes, 0, 3);
			}
			if (bytes.Length > 2)
			{
				// UTF8 is returned only when the first three bytes are the UTF-8 byte order mark;
				// otherwise the system default code page is used.
				if (bytes[0] == 0xEF)
					if (bytes[1] == 0xBB)
						if (bytes[2] == 0xBF)
							return Encoding.UTF8;
			}
			returnValue = Encoding.Default;
			return returnValue;
		}

		#region copy directories recursivly

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void Copy(
			string pathSource, 
			string pathTarget, 
			string hasExtensions, 
			string notEndWith)
		{

			try
			{
				List<string> extensions = new List<string>();
				if (!string.IsNullOrEmpty(hasExtensions))
				{
					extensions.AddRange(hasExtensions.Split(new[] { ";" }, StringSplitOptions.RemoveEmptyEntries));
				}
				List<string> untilendwiths = new List<string>();
				if (!string.IsNullOrEmpty(notEndWith))
				{
					untilendwiths.AddRange(notEndWith.Split(new[] { ";" }, StringSplitOptions.RemoveEmptyEntries));
				}
				// A path ending with any listed suffix is skipped, and for a directory that skips
				// its whole subtree.
				if (DotNet4Replacement.Linq.Any(untilendwiths, pathSource.EndsWith))
				{
					return;
				}
				else if ((File.GetAttributes(pathSource) & FileAttributes.Directory) ==
						 FileAttributes.Directory)
				{
					if (!Directory.Exists(pathTarget))
						Directory.CreateDirectory(pathTarget);

					var entries = Directory.GetFileSystemEntries(pathSource);
					for (int i = 0; i < entries.Length; i++)
					{
						string item = entries[i];
						// Each child keeps its name under the target, and the same filters are
						// passed down.
						string pathEntry = pathTarget + @"\" + Path.GetFileName(item);
						Utils.Copy(item, pathEntry, hasExtensions, notEndWith);
					}
				}
				else if (extensions.Count > 0)
				{
					// The extension must equal a listed one exactly, dot and case included, e.g.
					// ".dll".
					if (DotNet4Replacement.Linq.Aggregate(extensions, false, (current, ext) => current | Path.GetExtension(pathSource) == ext))
					{
						File.Copy(pathSource, pathTarget, true);
					}
				}
				else
				{
					// With no extension filter, every file is copied, overwriting any existing
					// target.
					File.Copy(pathSource, pathTarget, true);
				}
			}
			catch (Exception e)
			{
				throw e;
			}
		}
		#endregion
	}
}
