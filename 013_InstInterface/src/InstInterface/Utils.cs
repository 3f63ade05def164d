/*
 * Holds shared helpers for joining and splitting string lists and finding the Program Files folder
 * used by 32-bit software. It also tells a file with a UTF-8 byte order mark apart from an ANSI
 * one, and copies files recursively with filters for extensions and excluded endings. Copy calls
 * itself for each directory entry and passes the same raw filter strings down to every level.
 */
namespace InstInterface
{
	using InstInterface.Requirements;
	using Microsoft.Win32;
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Runtime.CompilerServices;
	using System.Text;

	public static class Utils
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string JoinToString<T>(List<T> source, string separator) => 
			string.Join(separator, source.ConvertAll<string>(new Converter<T, string>(t => t.ToString())).ToArray());

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static List<string> SplitToList(string source, string separator) => 
			new List<string>(source.Split(new string[] { separator }, StringSplitOptions.RemoveEmptyEntries));

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string ProgramFilesx86() => 
			Environment.GetEnvironmentVariable((OSVersionInfo.OSBits == OSVersionInfo.SoftwareArchitecture.Bit64) ? ("P" + "rogramFiles(x86)") : "ProgramFiles");

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static Encoding DetectEncodingUtf8OrAnsi(string fileName)
		{
			byte[] buffer = new byte[3];
			using (FileStream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
			{
				// If a file is shorter than three bytes, the rest of the buffer stays zero and
				// can't match the mark, so the method falls back to ANSI.
				stream.Read(buffer, 0, 3);
			}
			// Only the UTF-8 byte order mark EF BB BF selects UTF8. Any other start makes the file
			// read with the system's default ANSI code page.
			return ((buffer.Length > 2) ? ((buffer[0] == 0xef) ? ((buffer[1] == 0xbb) ? ((buffer[2] == 0xbf) ? ((Encoding) Encoding.UTF8) : ((Encoding) Encoding.Default)) : ((Encoding) Encoding.Default)) : ((Encoding) Encoding.Default)) : ((Encoding) Encoding.Default));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void Copy(string pathSource, string pathTarget, string hasExtensions, string notEndWith)
		{
			try
			{
				List<string> source = new List<string>();
				if (!string.IsNullOrEmpty(hasExtensions))
				{
					source.AddRange((IEnumerable<string>) hasExtensions.Split(new string[] { "|", ",", ";", " " }, StringSplitOptions.RemoveEmptyEntries));
				}
				List<string> endings = new List<string>();
				if (!string.IsNullOrEmpty(notEndWith))
				{
					endings.AddRange((IEnumerable<string>) notEndWith.Split(new string[] { "|", ",", ";", " " }, StringSplitOptions.RemoveEmptyEntries));
				}
				// A source path ending in any excluded suffix is skipped whole, so a matching
				// directory drops its entire subtree.
				if (DotNet4Replacement.Linq.Any<string>(endings, new DotNet4Replacement.Func<string, bool>(pathSource.EndsWith)))
				{
					return;
				}
				if ((File.GetAttributes(pathSource) & FileAttributes.Directory) != FileAttributes.Directory)
				{
					// Extensions are compared exactly, with the dot included and case-sensitive:
					// with ".dll|.exe", a.dll is copied but a.DLL is not. With no filter, every
					// file is copied and overwrites its target.
					if ((source.Count <= 0) || DotNet4Replacement.Linq.Aggregate<string, bool>(source, false, new DotNet4Replacement.Func<bool, string, bool>((current, ext) => current | (Path.GetExtension(pathSource) == ext))))
					{
						File.Copy(pathSource, pathTarget, true);
					}
				}
				else
				{
					if (!Directory.Exists(pathTarget))
					{
						// The target directory is created before its contents are filtered, so it
						// exists even when no file inside matches.
						Directory.CreateDirectory(pathTarget);
					}
					string[] fileSystemEntries = Directory.GetFileSystemEntries(pathSource);
					for (int i = 0; i < fileSystemEntries.Length; i++)
					{
						Copy(fileSystemEntries[i], pathTarget + @"\" + Path.GetFileName(fileSystemEntries[i]), hasExtensions, notEndWith);
					}
				}
			}
			catch (Exception)
			{
				throw;
			}
		}
	}
}
