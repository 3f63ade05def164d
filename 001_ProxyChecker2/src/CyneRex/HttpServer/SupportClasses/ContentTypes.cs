/*
 * Maps file extensions to MIME content types for the HTTP server. A static constructor fills a
 * case-insensitive table with built-in pairs, keyed by extension without a leading dot.
 * GetExtensionType checks that table first and, on a miss, falls back to the Windows registry
 * through GetMimeFromExplorer. Any type found in the registry is stored back into the same table,
 * so later lookups for that extension skip the registry. Only hits are cached, so an unknown
 * extension queries the registry again on every call.
 */
using System;
using System.Collections;
using Microsoft.Win32;

namespace CyneRex.HttpServer.SupportClasses
{
	public static class ContentTypes
	{
		/// <summary>
		/// Keyed by extension and valued by MIME type, using OrdinalIgnoreCase so "JPG" and "jpg"
		/// reach the same entry; each key can appear only once, and that also holds across
		/// differences in case.
		/// </summary>
		private static readonly Hashtable _MimeTypesToExtensions = new Hashtable(StringComparer.OrdinalIgnoreCase);

		/// <summary>
		/// Many extensions may share one MIME type (doc and dot both give application/msword), but
		/// each extension must be registered once. Add throws on a duplicate key, so a repeated or
		/// case-variant extension here would make the type initializer fail and leave the whole
		/// class unusable.
		/// </summary>
		static ContentTypes()
		{
			RegisterMimeType("application/andrew-inset", "ez");
			RegisterMimeType("application/mac-binhex40", "hqx");
			RegisterMimeType("application/mac-binary", "bin");
			RegisterMimeType("application/msword", "doc");
			RegisterMimeType("application/msword", "dot");
			RegisterMimeType("application/octet-stream", "lha");
			RegisterMimeType("application/octet-stream", "lzh");
			RegisterMimeType("application/oda", "oda");
			RegisterMimeType("application/pdf", "pdf");
			RegisterMimeType("application/pgp-keys", "key");
			RegisterMimeType("application/pgp-signature", "pgp");
			RegisterMimeType("application/postscript", "ai");
			RegisterMimeType("application/postscript", "eps");
			RegisterMimeType("application/postscript", "ps");
			RegisterMimeType("application/powerpoint", "ppt");
			RegisterMimeType("application/rtf", "rtf");
			RegisterMimeType("application/x-bcpio", "bcpio");
			RegisterMimeType("application/x-chess-pgn", "pgn");
			RegisterMimeType("application/x-cpio", "cpio");
			RegisterMimeType("application/x-csh", "csh");
			RegisterMimeType("application/x-director", "dxr");
			RegisterMimeType("application/x-director", "dcr");
			RegisterMimeType("application/x-director", "dir");
			RegisterMimeType("application/x-dvi", "dvi");
			RegisterMimeType("application/x-futuresplash", "spl");
			RegisterMimeType("application/x-gtar", "gtar");
			RegisterMimeType("application/x-hdf", "hdf");
			RegisterMimeType("application/x-javascript", "js");
			RegisterMimeType("application/x-koan", "skp");
			RegisterMimeType("application/x-koan", "skm");
			RegisterMimeType("application/x-koan", "skd");
			RegisterMimeType("application/x-koan", "skt");
			RegisterMimeType("application/x-latex", "latex");
			RegisterMimeType("application/x-netcdf", "nc");
			RegisterMimeType("application/x-netcdf", "cdf");
			RegisterMimeType("application/x-sh", "sh");
			RegisterMimeType("application/x-shar", "shar");
			RegisterMimeType("application/x-shockwave-flash", "swf");
			RegisterMimeType("application/x-stuffit", "sit");
			RegisterMimeType("application/x-sv4cpio", "sv4cpio");
			RegisterMimeType("application/x-sv4crc", "sv4crc");
			RegisterMimeType("application/x-tar", "tar");
			RegisterMimeType("application/x-tcl", "tcl");
			RegisterMimeType("application/x-tex", "tex");
			RegisterMimeType("application/x-texinfo", "texinfo");
			RegisterMimeType("application/x-texinfo", "texi");
			RegisterMimeType("application/x-troff", "t");
			RegisterMimeType("application/x-troff", "tr");
			RegisterMimeType("application/x-troff", "roff");
			RegisterMimeType("application/x-troff-man", "man");
			RegisterMimeType("application/x-troff-me", "me");
			RegisterMimeType("application/x-troff-ms", "ms");
			RegisterMimeType("application/x-ustar", "ustar");
			RegisterMimeType("application/x-wais-source", "src");
			RegisterMimeType("application/xhtml+xml", "xhtml");
			RegisterMimeType("application/xhtml+xml", "xht");
			RegisterMimeType("application/zip", "zip");
			RegisterMimeType("audio/basic", "au");
			RegisterMimeType("audio/basic", "snd");
			RegisterMimeType("audio/midi", "mid");
			RegisterMimeType("audio/midi", "midi");
			RegisterMimeType("audio/midi", "kar");
			RegisterMimeType("audio/mpeg", "mpga");
			RegisterMimeType("audio/mpeg", "mp2");
			RegisterMimeType("audio/mpeg", "mp3");
			RegisterMimeType("audio/x-aiff", "aif");
			RegisterMimeType("audio/x-aiff", "aiff");
			RegisterMimeType("audio/x-aiff", "aifc");
			RegisterMimeType("audio/x-pn-realaudio", "ram");
			RegisterMimeType("audio/x-pn-realaudio", "rm");
			RegisterMimeType("audio/x-pn-realaudio-plugin", "rpm");
			RegisterMimeType("audio/x-realaudio", "ra");
			RegisterMimeType("audio/x-wav", "wav");
			RegisterMimeType("chemical/x-pdb", "pdb");
			RegisterMimeType("chemical/x-pdb", "xyz");
			RegisterMimeType("image/bmp", "bmp");
			RegisterMimeType("image/gif", "gif");
			RegisterMimeType("image/ief", "ief");
			RegisterMimeType("image/jpeg", "jpeg");
			RegisterMimeType("image/jpeg", "jpg");
			RegisterMimeType("image/jpeg", "jpe");
			RegisterMimeType("image/png", "png");
			RegisterMimeType("image/tiff", "tiff");
			RegisterMimeType("image/tiff", "tif");
			RegisterMimeType("image/x-cmu-raster", "ras");
			RegisterMimeType("image/x-portable-anymap", "pnm");
			RegisterMimeType("image/x-portable-bitmap", "pbm");
			RegisterMimeType("image/x-portable-graymap", "pgm");
			RegisterMimeType("image/x-portable-pixmap", "ppm");
			RegisterMimeType("image/x-rgb", "rgb");
			RegisterMimeType("image/x-xbitmap", "xbm");
			RegisterMimeType("image/x-xpixmap", "xpm");
			RegisterMimeType("image/x-xwindowdump", "xwd");
			RegisterMimeType("model/iges", "igs");
			RegisterMimeType("model/iges", "iges");
			RegisterMimeType("model/mesh", "msh");
			RegisterMimeType("model/mesh", "mesh");
			RegisterMimeType("model/mesh", "silo");
			RegisterMimeType("model/vrml", "wrl");
			RegisterMimeType("model/vrml", "vrml");
			RegisterMimeType("text/css", "css");
			RegisterMimeType("text/html", "html");
			RegisterMimeType("text/html", "htm");
			RegisterMimeType("text/plain", "txt");
			RegisterMimeType("text/richtext", "rtx");
			RegisterMimeType("text/sgml", "sgml");
			RegisterMimeType("text/sgml", "sgm");
			RegisterMimeType("text/tab-separated-values", "tsv");
			RegisterMimeType("text/x-setext", "etx");
			RegisterMimeType("video/mpeg", "mpeg");
			RegisterMimeType("video/mpeg", "mpg");
			RegisterMimeType("video/mpeg", "mpe");
			RegisterMimeType("video/quicktime", "qt");
			RegisterMimeType("video/quicktime", "mov");
			RegisterMimeType("video/x-msvideo", "avi");
			RegisterMimeType("video/x-sgi-movie", "movie");
			RegisterMimeType("x-conference/x-cooltalk", "ice");
			RegisterMimeType("text/vcf", "vcard");
			RegisterMimeType("text/vcf", "vcf");
			RegisterMimeType("text/json", "json");
			RegisterMimeType("application/x-font-woff", "woff");
			RegisterMimeType("application/octet-stream", "jpegorig");
			RegisterMimeType("application/x-compress", "Z");
		}

		private static void RegisterMimeType(string mimeType, string extension)
		{
			// Hashtable.Add throws ArgumentException when the key already exists, unlike the
			// indexer assignment used for caching in GetExtensionType.
			_MimeTypesToExtensions.Add(extension, mimeType);
		}

		public static string GetExtensionType(string extension)
		{
			string type = null;
			// The do/while(false) body runs exactly once; the loop exists only so that break can
			// leave early once a type is found.
			do
			{
				// Example: "PNG" matches the built-in "png" entry and returns image/png without
				// touching the registry; a null extension makes Contains throw
				// ArgumentNullException.
				if (_MimeTypesToExtensions.Contains(extension))
					type = (_MimeTypesToExtensions[extension] as string);
				if (type != null)
					break;

				// Only a MemberAccessException from the registry lookup is swallowed, which leaves
				// type null; any other exception propagates to the caller.
				try
				{
					type = (string)GetMimeFromExplorer(extension);
					break;
				}
				catch (MemberAccessException)
				{
				}
				finally
				{
					// The finally block also runs after the break above, so a registry hit is
					// written into the table through the indexer, which overwrites instead of
					// throwing.
					if (type != null)
						_MimeTypesToExtensions[extension] = type;
				}
			} while (false);
			// Null means neither the built-in table nor the registry supplied a type for this
			// extension.
			return type;
		}

		/// <summary>
		/// Opens the HKEY_CLASSES_ROOT subkey named exactly by the extension string, read-only, and
		/// returns its "Content Type" value. It returns null when the key is absent or when the
		/// value is not a string.
		/// </summary>
		private static string GetMimeFromExplorer(object extension)
		{
			RegistryKey regkey = null;
			// The loop body returns on its first pass in every branch.
			while (true)
			{
				if (regkey == null)
				{
					regkey = Registry.ClassesRoot.OpenSubKey(extension as string, false);
					if (regkey == null)
						return null;
				}

				object type = regkey.GetValue("Content Type");
				if (type is string)
					return type as string;
				else
					return null;
			}
		}
	}
}
