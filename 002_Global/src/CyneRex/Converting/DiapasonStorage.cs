using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace Global.CyneRex.Converting
{
    /// <summary>
    /// A set of IPv4 address ranges (diapasons), read from a text file with one entry a line: a
    /// single address ("1.2.3.4"), a range ("1.2.3.0-1.2.3.255") or a subnet ("1.2.3.0/24").
    /// Empty lines and lines starting with '#' are skipped, and so are lines that are none of
    /// these.
    /// </summary>
    public class DiapasonStorage
    {
        // Sorted by start, not overlapping.
        private readonly List<KeyValuePair<uint, uint>> _ranges = new List<KeyValuePair<uint, uint>>();

        /// <summary>
        /// The storage read from <paramref name="path"/>, or null when the file is missing or can't
        /// be read.
        /// </summary>
        public static DiapasonStorage LoadStorage(string path)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
                return null;
            try
            {
                var storage = new DiapasonStorage();
                var ranges = new List<KeyValuePair<uint, uint>>();
                foreach (var rawLine in File.ReadAllLines(path))
                {
                    var line = rawLine.Trim();
                    if (line.Length == 0 || line.StartsWith("#"))
                        continue;
                    if (TryParseRange(line, out var first, out var last))
                        ranges.Add(new KeyValuePair<uint, uint>(first, last));
                }

                ranges.Sort((a, b) => a.Key.CompareTo(b.Key));
                foreach (var range in ranges)
                {
                    var count = storage._ranges.Count;
                    if (count > 0 && (ulong) range.Key <= (ulong) storage._ranges[count - 1].Value + 1)
                    {
                        var previous = storage._ranges[count - 1];
                        if (range.Value > previous.Value)
                            storage._ranges[count - 1] = new KeyValuePair<uint, uint>(previous.Key, range.Value);
                    }
                    else
                    {
                        storage._ranges.Add(range);
                    }
                }

                return storage;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Whether the address, as a number with its first octet highest, lies in a range.
        /// </summary>
        public bool IsEntry(uint ip)
        {
            int low = 0, high = _ranges.Count - 1;
            while (low <= high)
            {
                var middle = (low + high) / 2;
                if (ip < _ranges[middle].Key)
                    high = middle - 1;
                else if (ip > _ranges[middle].Value)
                    low = middle + 1;
                else
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Whether the IPv4 address lies in a range; anything else is not.
        /// </summary>
        public bool IsEntry(string ip)
        {
            return TryParseIp(ip, out var value) && IsEntry(value);
        }

        private static bool TryParseRange(string text, out uint first, out uint last)
        {
            first = last = 0;
            var dash = text.IndexOf('-');
            if (dash > 0)
                return TryParseIp(text.Substring(0, dash), out first) && TryParseIp(text.Substring(dash + 1), out last) && first <= last;

            var slash = text.IndexOf('/');
            if (slash > 0)
            {
                if (!TryParseIp(text.Substring(0, slash), out var address) ||
                    !int.TryParse(text.Substring(slash + 1).Trim(), out var bits) || bits < 0 || bits > 32)
                    return false;
                var mask = bits == 0 ? 0u : uint.MaxValue << (32 - bits);
                first = address & mask;
                last = first | ~mask;
                return true;
            }

            if (!TryParseIp(text, out first))
                return false;
            last = first;
            return true;
        }

        private static bool TryParseIp(string text, out uint value)
        {
            value = 0;
            if (!IPAddress.TryParse((text ?? string.Empty).Trim(), out var address) ||
                address.AddressFamily != AddressFamily.InterNetwork)
                return false;
            var bytes = address.GetAddressBytes();
            value = (uint) bytes[0] << 24 | (uint) bytes[1] << 16 | (uint) bytes[2] << 8 | bytes[3];
            return true;
        }
    }
}
