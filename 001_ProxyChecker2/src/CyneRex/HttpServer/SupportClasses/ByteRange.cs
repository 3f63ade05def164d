/*
 * Parses one HTTP Range header value of the form bytes=first-last into two longs, or builds a
 * range directly from two longs. A suffix range such as "bytes=-500" is stored as first -1 and
 * last 500. An open-ended range such as "bytes=100-" is stored as first 100 and last -1. Malformed
 * input raises FormatException.
 */
using System;
using System.Globalization;

namespace CyneRex.HttpServer.SupportClasses
{
	#region Диапазон байтов
	public struct ByteRange
	{
		private readonly long first;
		private readonly long last;

		public ByteRange(string parse)
		{
			string firstString;
			string lastString;
			bool isSuffix;
			bool isOpenEnded;
			if (!parse.StartsWith("bytes="))
			{
				throw new FormatException();
			}
			parse = parse.Substring("bytes=".Length);
			// Only a single dash is accepted: "bytes=0-1,5-9" splits into "0", "1,5" and "9" and
			// is rejected.
			string[] bounds = parse.Split(new char[] { '-' });
			if (bounds.Length != 2) { throw new FormatException(); }

			firstString = bounds[0].Trim();
			lastString = bounds[1].Trim();

			isSuffix = false;
			isOpenEnded = false;
			first = 0;
			last = 0;
			// The catch turns parse failures, such as overflow or non-digits, into
			// FormatException.
			try
			{
				if ((firstString.Length == 0) && (lastString.Length == 0))
				{
					throw new FormatException();
				}
				if (firstString.Length == 0)
				{
					first = -1;
					last = long.Parse(lastString, NumberStyles.Integer, CultureInfo.InvariantCulture);
					isSuffix = true;
				}
				else if (lastString.Length == 0)
				{
					first = long.Parse(firstString, NumberStyles.Integer, CultureInfo.InvariantCulture);
					last = -1;
					isOpenEnded = true;
				}
				else
				{
					first = long.Parse(firstString, NumberStyles.Integer, CultureInfo.InvariantCulture);
					last = long.Parse(lastString, NumberStyles.Integer, CultureInfo.InvariantCulture);
				}
			}
			catch
			{ throw new FormatException(); }

			if ((!isSuffix) && (first < 0)) { throw new FormatException(); }
			if ((!isOpenEnded) && (last < 0)) { throw new FormatException(); }
			// Reversed bounds such as "bytes=9-5" are rejected, while "bytes=5-5" passes.
			if ((!isSuffix) && (!isOpenEnded) && (first > last)) { throw new FormatException(); }
		}
		/// <summary>
		/// Stores the bounds as given, without the parsing constructor's checks.
		/// </summary>
		public ByteRange(long first, long last)
		{
			this.first = first;
			this.last = last;
		}


		/// <summary>
		/// Первый байт диапазона
		/// </summary>
		public long First
		{
			get { return first; }
		}

		/// <summary>
		/// Последний байт диапазона
		/// </summary>
		public long Last
		{
			get { return last; }
		}
	}
	#endregion
}
