/*
 * Saves three lists (proxies, resources and alive proxies) to two binary files in a folder and
 * reads them back. Info.dat holds a layout for each group, giving each field's name, type name and
 * byte size, followed by a version number. Data.dat holds the records, each written field by field
 * in the order of the current layout. On loading, the stored layout says how the data was written,
 * and CompareInfo maps every current field to the stored field with the same name, type and size.
 * Per-field getter and setter switches turn record properties into numbers, strings or serialized
 * objects and back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection.Emit;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using CommonTypes;
using NLog;
using ProxyChecker2.ProxyResources;
using ProxyChecker2.Proxies;

namespace ProxyChecker2.Managers.Database
{
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    internal class DumpManager
    {
        #region Fields
            private static readonly Logger _log = LogManager.GetCurrentClassLogger();
            /// <summary>
            /// Written as the last item of Info.dat by SaveCurInfo.
            /// </summary>
            private readonly uint _curVersion = 3;
            /// <summary>
            /// Set by LoadPrevInfo from Info.dat, or to 1 when the file ends before the version.
            /// </summary>
            private uint _prevVersion;
            /// <summary>
            /// The layouts this code writes, built once by InitCurInfo in the constructor; their
            /// order is the field order of every record in Data.dat.
            /// </summary>
            private readonly List<FieldInformation> _curProxyInfo =
                new List<FieldInformation>();
            private readonly List<FieldInformation> _curResourceInfo =
                new List<FieldInformation>();
            private readonly List<FieldInformation> _curAliveProxyInfo =
                new List<FieldInformation>();
            /// <summary>
            /// The layouts read from Info.dat by LoadPrevInfo; ReadRecords follows them to consume
            /// a file's bytes, whatever the current layouts are. A new instance starts with them
            /// empty.
            /// </summary>
            private readonly List<FieldInformation> _prevProxyInfo =
                new List<FieldInformation>();
            private readonly List<FieldInformation> _prevResourceInfo =
                new List<FieldInformation>();
            private readonly List<FieldInformation> _prevAliveProxyInfo =
                new List<FieldInformation>();
        #endregion

            public DumpManager()
            {
                // The current layouts must exist before SaveData or LoadData runs, because both
                // walk them.
                InitCurInfo();
            }

            /// <summary>
            /// Writes into the folder filePath the layout of the records (Info.dat, see SaveCurInfo)
            /// and the records (Data.dat): the proxies, the resources and the alive proxies, each as
            /// a count and then the records, every record its fields in the order of the layout.
            /// </summary>
            public void SaveData(string filePath, List<NewProxyData> proxies, List<Resource> resources, List<ProxyData> aliveProxies)
            {
                // Creates the folder when it is missing; both files are then opened with
                // FileMode.Create, so an existing dump is overwritten, not appended to.
                Directory.CreateDirectory(filePath);
                // Info.dat records the layout these records are written with, so a later LoadData
                // can read them even after the current layouts have changed.
                SaveCurInfo(Path.Combine(filePath, InfoFileName));
                // Disposing the BinaryWriter also closes the file stream.
                using (var bw = new BinaryWriter(File.Open(Path.Combine(filePath, DataFileName), FileMode.Create)))
                {
                    // The three groups follow each other in one stream with no separator; each
                    // starts with its Int32 record count, and LoadData reads them in this same
                    // order.
                    WriteRecords(bw, _curProxyInfo, proxies, GetProxyField);
                    WriteRecords(bw, _curResourceInfo, resources, GetResourceField);
                    WriteRecords(bw, _curAliveProxyInfo, aliveProxies, GetAliveProxyField);
                }
            }

            /// <summary>
            /// Reads what SaveData wrote, in the layout it was written with: a field that the
            /// current layout no longer has is skipped, one that the file lacks keeps its default.
            /// No files give empty lists; a damaged file gives the records read before the damage.
            /// </summary>
            public void LoadData(string filePath, out List<NewProxyData> proxies, out List<Resource> resources,
                out List<ProxyData> aliveProxies)
            {
                proxies = new List<NewProxyData>();
                resources = new List<Resource>();
                aliveProxies = new List<ProxyData>();
                var dataPath = Path.Combine(filePath, DataFileName);
                if (!File.Exists(dataPath))
                    return;
                // Any exception while reading the layout or the data, or while setting a field,
                // lands in the catch below. A record is added only after all its fields are set,
                // so the record being read when the error occurs is dropped, and the lists keep
                // those completed before it.
                try
                {
                    // This must run before CompareInfo, because the index maps are built against
                    // the stored layouts read here.
                    InitializeInfo(Path.Combine(filePath, InfoFileName));
                    // Each map has one entry per current field: the index of the identical stored
                    // field, or -1 when the stored layout has none.
                    CompareInfo(out var proxyHash, out var resourceHash, out var aliveProxyHash);
                    // Each group is paired with its own stored layout, current layout and map, in
                    // the order SaveData wrote the groups.
                    using (var br = new BinaryReader(File.OpenRead(dataPath)))
                    {
                        ReadRecords(br, _prevProxyInfo, _curProxyInfo, proxyHash, proxies, SetProxyField);
                        ReadRecords(br, _prevResourceInfo, _curResourceInfo, resourceHash, resources, SetResourceField);
                        ReadRecords(br, _prevAliveProxyInfo, _curAliveProxyInfo, aliveProxyHash, aliveProxies, SetAliveProxyField);
                    }
                }
                catch (Exception ex)
                {
                    _log.Debug(ex, "Error in DumpManager.LoadData");
                }
                // These calls run on every loaded record, including after a caught error.
                proxies.ForEach(p => p.DefineId());
                resources.ForEach(r => r.UpdateParams());
            }

            /// <summary>
            /// Both file names are relative to the folder passed to SaveData and LoadData.
            /// </summary>
            private const string InfoFileName = "Info.dat";

            private const string DataFileName = "Data.dat";

            /// <summary>
            /// The check flags of a resource's proxy settings in one number (CheckStates of the
            /// layout): two bits a flag, in this order, and EmptyCheck in bit 30.
            /// </summary>
            private static readonly string[] CheckFlags =
            {
                "CheckLive", "CheckPost", "CheckHTTPS", "CheckSpeed", "CheckSpam", "CheckBan", "CheckReferer",
                "CheckCookie", "CheckLatency", "CheckAnonimouse", "CheckElite", "OneCheck", "UseSecondRequest"
            };

            /// <summary>
            /// A fixed-size field holds a number (an enum, a flag as 0/1, a time span as ticks with
            /// -1 for none) in its Size bytes; a String or Uri field a string; any other field of
            /// variable size the object serialized, after its length. A field named X.Count is
            /// followed by that many strings.
            /// </summary>
            private static void WriteRecords<T>(BinaryWriter bw, List<FieldInformation> info, List<T> records, Func<T, string, object> getField)
            {
                // The record count comes first, so ReadRecords knows how many records of this
                // group to read before the next group starts.
                bw.Write(records.Count);
                foreach (var record in records)
                {
                    foreach (var field in info)
                    {
                        // An unknown name gives null from the proxy and resource getters;
                        // Convert.ToInt64 turns null into 0 for a fixed-size field, and
                        // NormalizeString turns it into "" for a string field.
                        var value = getField(record, field.Name);
                        // BitConverter gives the eight bytes of the long in machine byte order,
                        // and only the first Size bytes are written. On a little-endian machine a
                        // Port of 8080 (0x1F90) with Size 2 is stored as 0x90, 0x1F, and a bool is
                        // stored as the single byte 1 or 0.
                        if (field.Size > 0)
                            bw.Write(BitConverter.GetBytes(Convert.ToInt64(value)), 0, field.Size);
                        else if (field.Type == "String" || field.Type == "Uri")
                            bw.Write(NormalizeString((string)value));
                        else
                        {
                            // A null object is stored as length 0, which ReadRecords reads back as
                            // null.
                            var bytes = ObjectToByteArray(value) ?? new byte[0];
                            bw.Write(bytes.Length);
                            bw.Write(bytes);
                        }
                        // A count field such as "DnsblBases.Count" is followed by the strings of
                        // the list whose name is the field name without its last six characters
                        // (".Count"), each in BinaryWriter's length-prefixed form. The getter must
                        // give the same list length for the count name and for the list name.
                        if (field.Name.EndsWith(".Count"))
                            ((List<string>)getField(record, field.Name.Substring(0, field.Name.Length - 6))).ForEach(bw.Write);
                    }
                }
            }

            /// <summary>
            /// Reads one group written by WriteRecords. Each record is read field by field in the
            /// stored layout prevInfo, so that every byte is consumed even for fields the current
            /// code no longer has. The values are then applied through hash: current field j takes
            /// stored value hash[j], and a field with -1 is not set. Example: stored [RID, Port,
            /// IP] and current [RID, IP, Login] give hash [0, 2, -1].
            /// </summary>
            private static void ReadRecords<T>(BinaryReader br, List<FieldInformation> prevInfo, List<FieldInformation> curInfo, int[] hash,
                List<T> records, Action<T, string, object> setField) where T : new()
            {
                int count = br.ReadInt32();
                // Each pass builds one record; a count larger than the records actually present
                // makes a later read run past the end and throw, which LoadData catches.
                for (int i = 0; i < count; i++)
                {
                    var values = new object[prevInfo.Count];
                    var lists = new Dictionary<string, List<string>>();
                    for (int j = 0; j < prevInfo.Count; j++)
                    {
                        var field = prevInfo[j];
                        if (field.Size > 0)
                        {
                            var bytes = br.ReadBytes(field.Size);
                            // Values come back as signed numbers of the stored width, and the
                            // setters' unchecked casts restore unsigned ones. For example, a Port
                            // of 40000 stored in two bytes reads as -25536, and (ushort) turns it
                            // back into 40000. A one-byte field is read as an sbyte.
                            values[j] = field.Size == 1 ? (sbyte)bytes[0]
                                : field.Size == 2 ? BitConverter.ToInt16(bytes, 0)
                                : field.Size == 4 ? BitConverter.ToInt32(bytes, 0)
                                : BitConverter.ToInt64(bytes, 0);
                        }
                        else if (field.Type == "String" || field.Type == "Uri")
                            values[j] = br.ReadString();
                        else
                        {
                            var bytes = br.ReadBytes(br.ReadInt32());
                            // A length of 0 gives null, matching how WriteRecords stores a null
                            // object.
                            values[j] = bytes.Length == 0 ? null : ByteArrayToObject(bytes);
                        }
                        if (field.Name.EndsWith(".Count"))
                        {
                            var list = new List<string>();
                            // Reads exactly as many strings as the count field holds; a count of 0
                            // gives an empty list that is still applied below.
                            for (long k = Convert.ToInt64(values[j]); k > 0; k--)
                                list.Add(br.ReadString());
                            lists[field.Name.Substring(0, field.Name.Length - 6)] = list;
                        }
                    }

                    // The record is created before any setter runs, so a field the file lacks
                    // keeps the value the type's parameterless constructor gives it.
                    var record = new T();
                    for (int j = 0; j < curInfo.Count; j++)
                    {
                        // Current fields absent from the stored layout (hash -1) are skipped, and
                        // stored fields absent from the current layout were read above and are
                        // dropped here.
                        if (hash[j] >= 0)
                            setField(record, curInfo[j].Name, values[hash[j]]);
                    }
                    // Lists are applied after the plain fields, under the name without ".Count",
                    // whether or not the current layout still has the count field.
                    foreach (var list in lists)
                        setField(record, list.Key, list.Value);
                    records.Add(record);
                }
            }

            /// <summary>
            /// A null time span is stored as -1 ticks; TimeSpanOf turns any negative number back
            /// into null, so a negative TimeSpan also loads as null. One second is 10,000,000
            /// ticks.
            /// </summary>
            private static long Ticks(TimeSpan? value)
            {
                return value?.Ticks ?? -1;
            }

            private static TimeSpan? TimeSpanOf(object ticks)
            {
                var value = Convert.ToInt64(ticks);
                return value < 0 ? (TimeSpan?)null : new TimeSpan(value);
            }

            /// <summary>
            /// Returns each proxy property in a form WriteRecords can write; names must match the
            /// layout in InitCurInfo exactly, and an unknown name gives null.
            /// </summary>
            private static object GetProxyField(NewProxyData proxy, string name)
            {
                switch (name)
                {
                    case "RID": return proxy.Rid;
                    case "Port": return proxy.Port;
                    case "IP": return proxy.Ip;
                    case "IsProcessing": return proxy.IsProcessing;
                    // The unsigned 64-bit times go through unchecked casts to long because
                    // Convert.ToInt64 throws OverflowException for a ulong above long.MaxValue;
                    // the bit pattern is kept, and SetProxyField casts it back.
                    case "NextCheckTime": return unchecked((long)proxy.NextCheckTime);
                    case "LastUsingTime": return unchecked((long)proxy.LastUsingTime);
                    case "Login": return proxy.Login;
                    case "Password": return proxy.Password;
                    case "Rating": return proxy.Rating;
                    case "LastUsingTimeUsed": return unchecked((long)proxy.LastUsingTimeUsed);
                    case "ProxyType": return (int)proxy.ProxyType;
                    case "Url": return proxy.Url;
                    case "RealIp": return proxy.RealIp;
                }
                return null;
            }

            /// <summary>
            /// Each case reverses the conversion of the same case in GetProxyField; the unchecked
            /// casts undo the sign the reader gives to a field narrower than eight bytes.
            /// </summary>
            private static void SetProxyField(NewProxyData proxy, string name, object value)
            {
                // Strings and null become 0 here, so Convert.ToInt64 is called only for numbers;
                // the string cases use value itself.
                long number = value is string || value == null ? 0 : Convert.ToInt64(value);
                switch (name)
                {
                    case "RID": proxy.Rid = (int)number; break;
                    case "Port": proxy.Port = unchecked((ushort)number); break;
                    case "IP": proxy.Ip = unchecked((uint)number); break;
                    // Any nonzero byte means true; WriteRecords stores true as 1, since
                    // Convert.ToInt64(true) is 1.
                    case "IsProcessing": proxy.IsProcessing = number != 0; break;
                    case "NextCheckTime": proxy.NextCheckTime = unchecked((ulong)number); break;
                    case "LastUsingTime": proxy.LastUsingTime = unchecked((ulong)number); break;
                    case "Login": proxy.Login = (string)value; break;
                    case "Password": proxy.Password = (string)value; break;
                    case "Rating": proxy.Rating = (int)number; break;
                    case "LastUsingTimeUsed": proxy.LastUsingTimeUsed = unchecked((ulong)number); break;
                    case "ProxyType": proxy.ProxyType = (Global.Network.ProxyProtocolV4)number; break;
                    case "Url": proxy.Url = (string)value; break;
                    case "RealIp": proxy.RealIp = unchecked((uint)number); break;
                }
            }

            /// <summary>
            /// The resource's ProxySettings is read once; CheckStates, DnsblTimeout and the
            /// DnsblBases pair come from it rather than from the resource itself.
            /// </summary>
            private static object GetResourceField(Resource resource, string name)
            {
                var settings = resource.ProxySettings;
                switch (name)
                {
                    case "RID": return resource.RID;
                    // OriginalString is stored, so the Uri is rebuilt on load from the text it was
                    // created with.
                    case "URI": return resource.URI.OriginalString;
                    // This property is not nullable, so its raw ticks are stored without the -1
                    // marker, and new TimeSpan(number) restores it.
                    case "DownloadTimeout": return resource.DownloadTimeout.Ticks;
                    case "ParsingStatisticsString": return resource.ParsingStatisticsString;
                    case "Rating": return resource.Rating;
                    // Enum values are stored as int in four bytes, and the setter casts whatever
                    // number it reads back to the enum as is.
                    case "ExecJSRule": return (int)resource.ExecJSRule;
                    case "IsJSTested": return resource.IsJSTested;
                    case "UseJS": return resource.UseJS;
                    case "TypeOfProxy": return (int)resource.TypeOfProxy;
                    case "ProxyCheckTimeout": return Ticks(resource.ProxyCheckTimeout);
                    case "IsDeleteOld": return resource.IsDeleteOld;
                    case "CheckStates":
                        // Example: CheckLive Checked (1), CheckPost Indeterminate (2), every other
                        // flag Unchecked and EmptyCheck false give 1 | 2 << 2 = 9.
                        int flags = settings.EmptyCheck ? 1 << 30 : 0;
                        for (int i = 0; i < CheckFlags.Length; i++)
                            flags |= (int)typeof(ProxySettings).GetProperty(CheckFlags[i]).GetValue(settings) << (2 * i);
                        return flags;
                    // A null CountOfTry is stored as 0, so it loads as 0, not null.
                    case "CountOfTry": return resource.CountOfTry ?? 0;
                    case "TimeOutOfTry": return Ticks(resource.TimeOutOfTry);
                    // Labels are stored comma-joined, and a null list is stored as an empty
                    // string.
                    case "Labels": return string.Join(",", resource.Labels ?? new List<string>());
                    case "ProxyWaitTimeout": return Ticks(resource.ProxyWaitTimeout);
                    case "AddressBan": return resource.AddressBan;
                    case "UseRes": return resource.UseRes;
                    case "SecondRequestTime": return Ticks(resource.SecondRequestTime);
                    case "CheckRulesString": return resource.CheckRulesString;
                    case "AutoAdded": return resource.AutoAdded;
                    case "ProxyRecheckTimeout": return Ticks(resource.ProxyRecheckTimeout);
                    case "AnonymousName": return resource.AnonymousName;
                    case "IsAnonymous": return resource.IsAnonymous;
                    case "ForecastOfProxy": return (int)resource.ForecastOfProxy;
                    case "IsParseRss": return resource.IsParseRss;
                    case "IsParseRssLinks": return resource.IsParseRssLinks;
                    case "RssAdded": return resource.RssAdded;
                    case "IsUseLocalAddresses": return resource.IsUseLocalAddresses;
                    case "IsDeleteOldFromAlive": return resource.IsDeleteOldFromAlive;
                    case "IsDeleteOldFromDead": return resource.IsDeleteOldFromDead;
                    case "DnsblTimeout": return settings.DnsblTimeout;
                    // This count and the "DnsblBases" case below must agree, because WriteRecords
                    // writes this many strings taken from that case; a null list gives 0 and no
                    // strings.
                    case "DnsblBases.Count": return settings.DnsblBases?.Count ?? 0;
                    case "DnsblBases": return settings.DnsblBases ?? new List<string>();
                }
                return null;
            }

            private static void SetResourceField(Resource resource, string name, object value)
            {
                var settings = resource.ProxySettings;
                // The DnsblBases list collected by ReadRecords is excluded along with strings and
                // null, since Convert.ToInt64 cannot convert it.
                long number = value is string || value is List<string> || value == null ? 0 : Convert.ToInt64(value);
                // RID is in the layout and is written by GetResourceField, but it has no case
                // here, so it is not set on load.
                switch (name)
                {
                    case "URI": resource.URI = new Uri((string)value); break;
                    case "DownloadTimeout": resource.DownloadTimeout = new TimeSpan(number); break;
                    case "ParsingStatisticsString": resource.ParsingStatisticsString = (string)value; break;
                    case "Rating": resource.Rating = (short)number; break;
                    case "ExecJSRule": resource.ExecJSRule = (ExecJS)number; break;
                    case "IsJSTested": resource.IsJSTested = number != 0; break;
                    case "UseJS": resource.UseJS = number != 0; break;
                    case "TypeOfProxy": resource.TypeOfProxy = (ProxySettings.ProxyType)number; break;
                    case "ProxyCheckTimeout": resource.ProxyCheckTimeout = TimeSpanOf(number); break;
                    case "IsDeleteOld": resource.IsDeleteOld = (int)number; break;
                    case "CheckStates":
                        // Bit 30 gives EmptyCheck, and flag i takes (number >> 2i) & 3 as its
                        // CheckState, so the stored 9 gives CheckLive 1 and CheckPost 2.
                        settings.EmptyCheck = (number & (1 << 30)) != 0;
                        for (int i = 0; i < CheckFlags.Length; i++)
                            typeof(ProxySettings).GetProperty(CheckFlags[i]).SetValue(settings, (System.Windows.Forms.CheckState)((number >> (2 * i)) & 3));
                        break;
                    case "CountOfTry": resource.CountOfTry = (int)number; break;
                    case "TimeOutOfTry": resource.TimeOutOfTry = TimeSpanOf(number); break;
                    // Empty entries are dropped, so an empty stored string gives an empty list.
                    case "Labels": resource.Labels = new List<string>(((string)value).Split(new[] {','}, StringSplitOptions.RemoveEmptyEntries)); break;
                    case "ProxyWaitTimeout": resource.ProxyWaitTimeout = TimeSpanOf(number); break;
                    case "AddressBan": resource.AddressBan = (string)value; break;
                    case "UseRes": resource.UseRes = number != 0; break;
                    case "SecondRequestTime": resource.SecondRequestTime = TimeSpanOf(number); break;
                    case "CheckRulesString": resource.CheckRulesString = (string)value; break;
                    case "AutoAdded": resource.AutoAdded = number != 0; break;
                    case "ProxyRecheckTimeout": resource.ProxyRecheckTimeout = TimeSpanOf(number); break;
                    case "AnonymousName": resource.AnonymousName = (string)value; break;
                    case "IsAnonymous": resource.IsAnonymous = number != 0; break;
                    case "ForecastOfProxy": resource.ForecastOfProxy = (ProxySettings.ProxyForecast)number; break;
                    case "IsParseRss": resource.IsParseRss = (int)number; break;
                    case "IsParseRssLinks": resource.IsParseRssLinks = (int)number; break;
                    case "RssAdded": resource.RssAdded = number != 0; break;
                    case "IsUseLocalAddresses": resource.IsUseLocalAddresses = (int)number; break;
                    case "IsDeleteOldFromAlive": resource.IsDeleteOldFromAlive = (int)number; break;
                    case "IsDeleteOldFromDead": resource.IsDeleteOldFromDead = (int)number; break;
                    case "DnsblTimeout": settings.DnsblTimeout = (int)number; break;
                    // Set only from the lists ReadRecords collects; the count field
                    // "DnsblBases.Count" has no case and is ignored here.
                    case "DnsblBases": settings.DnsblBases = (List<string>)value; break;
                }
            }

            private static uint IpToUInt(System.Net.IPAddress ip)
            {
                uint result = 0;
                if (ip != null && ip.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                {
                    var bytes = ip.GetAddressBytes();
                    for (int i = 0; i < bytes.Length; i++)
                        result |= (uint)bytes[i] << (8 * i);
                }
                return result;
            }

            private static System.Net.IPAddress UIntToIp(long number)
            {
                return new System.Net.IPAddress(BitConverter.GetBytes(unchecked((uint)number)));
            }

            /// <summary>
            /// Enum properties are cast to int; Settings and UsingData are returned as objects and
            /// go through the serializer in WriteRecords.
            /// </summary>
            private static object GetAliveProxyField(ProxyData proxy, string name)
            {
                switch (name)
                {
                    case "Id": return proxy.Id;
                    case "ParentResourceId": return proxy.ParentResourceId;
                    case "ip": return IpToUInt(proxy.Ip);
                    case "url": return proxy.Url;
                    case "port": return proxy.Port;
                    case "login": return proxy.Login;
                    case "password": return proxy.Password;
                    case "Alive": return proxy.Alive;
                    case "httpsSupport": return (int)proxy.HttpsSupport;
                    case "postSupport": return (int)proxy.PostSupport;
                    case "cookieSupport": return (int)proxy.CookieSupport;
                    case "refererSupport": return (int)proxy.RefererSupport;
                    case "anonymous": return (int)proxy.Anonymous;
                    case "elite": return (int)proxy.Elite;
                    case "speed": return proxy.Speed;
                    case "latency": return proxy.Latency;
                    // The layout gives proxyType one byte, so only the low byte of this int is
                    // written, and it reads back as an sbyte.
                    case "proxyType": return (int)proxy.ProxyType;
                    case "isSuspect": return (int)proxy.IsSuspect;
                    case "countryCode": return proxy.CountryCode;
                    case "countryName": return proxy.CountryName;
                    case "countryIconNumber": return proxy.CountryIconNumber;
                    case "Settings": return proxy.Settings;
                    case "UsingData": return proxy.UsingData;
                    case "Ban": return (int)proxy.Ban;
                    case "IsGoogleSentCaptcha": return proxy.IsGoogleSentCaptcha;
                    case "CheckedRules": return proxy.CheckedRules;
                    case "RealIp": return IpToUInt(proxy.RealIp);
                }
                // Fields this build's ProxyData does not have.
                return 0;
            }

            private static void SetAliveProxyField(ProxyData proxy, string name, object value)
            {
                // Settings and UsingData arrive as deserialized objects and are kept away from
                // Convert.ToInt64 along with strings and null.
                long number = value is string || value == null || value is ProxySettings || value is ProxyUsingData ? 0 : Convert.ToInt64(value);
                switch (name)
                {
                    case "Id": proxy.Id = number; break;
                    case "ParentResourceId": proxy.ParentResourceId = (int)number; break;
                    // ip was written as a four-byte field, so it may read back as a negative
                    // Int32; UIntToIp restores its bits.
                    case "ip": proxy.Ip = UIntToIp(number); break;
                    case "url": proxy.Url = (string)value; break;
                    case "port": proxy.Port = (int)number; break;
                    case "login": proxy.Login = (string)value; break;
                    case "password": proxy.Password = (string)value; break;
                    case "Alive": proxy.Alive = number != 0; break;
                    case "httpsSupport": proxy.HttpsSupport = (FeatureStatusEnum)number; break;
                    case "postSupport": proxy.PostSupport = (FeatureStatusEnum)number; break;
                    case "cookieSupport": proxy.CookieSupport = (FeatureStatusEnum)number; break;
                    case "refererSupport": proxy.RefererSupport = (FeatureStatusEnum)number; break;
                    case "anonymous": proxy.Anonymous = (FeatureStatusEnum)number; break;
                    case "elite": proxy.Elite = (FeatureStatusEnum)number; break;
                    case "speed": proxy.Speed = (int)number; break;
                    case "latency": proxy.Latency = (int)number; break;
                    case "proxyType": proxy.ProxyType = (Global.Network.ProxyProtocolV4)number; break;
                    case "isSuspect": proxy.IsSuspect = (FeatureStatusEnum)number; break;
                    case "countryCode": proxy.CountryCode = (string)value; break;
                    case "countryName": proxy.CountryName = (string)value; break;
                    case "countryIconNumber": proxy.CountryIconNumber = (int)number; break;
                    // A null object, stored as length 0, is replaced by a new instance, so these
                    // two properties are not left null when their fields are read.
                    case "Settings": proxy.Settings = (ProxySettings)value ?? new ProxySettings(); break;
                    case "UsingData": proxy.UsingData = (ProxyUsingData)value ?? new ProxyUsingData(); break;
                    case "Ban": proxy.Ban = (FeatureStatusEnum)number; break;
                    case "IsGoogleSentCaptcha": proxy.IsGoogleSentCaptcha = number != 0; break;
                    case "CheckedRules": proxy.CheckedRules = (string)value; break;
                    case "RealIp": proxy.RealIp = UIntToIp(number); break;
                }
            }

            /// <summary>
            /// Конвертирует объект в байт массив
            /// </summary>
            private static byte[] ObjectToByteArray(object obj)
            {
                // Null gives null rather than an empty array; WriteRecords turns that into a
                // length of 0.
                if (obj == null)
                    return null;
                var bf = new BinaryFormatter();
                using (var ms = new MemoryStream())
                {
                    bf.Serialize(ms, obj);
                    return ms.ToArray();
                }
            }

            /// <summary>
            /// Конвертирует байт массив в объект, используя SerializationBinder и Deserialize
            /// </summary>
            private static object ByteArrayToObject(byte[] arrBytes, SerializationBinder binder = null)
            {
                using (var memStream = new MemoryStream())
                {
                    var binForm = new BinaryFormatter();
                    // When a binder is given, it decides which type each serialized type name is
                    // read into.
                    if (binder != null)
                    {
                        binForm.Binder = binder;
                    }
                    memStream.Write(arrBytes, 0, arrBytes.Length);
                    // The rewind is needed because after Write the position is at the end, and
                    // Deserialize would find nothing to read.
                    memStream.Seek(0, SeekOrigin.Begin);
                    return binForm.Deserialize(memStream);
                }
            }

            /// <summary>
            /// One field of a layout: Size is the fixed byte count, or -1 for a string or a
            /// serialized object. Equality over all three members is what List.IndexOf uses in
            /// CompareInfo, so a field whose type or size changes counts as a different field.
            /// </summary>
            private class FieldInformation : IEquatable<FieldInformation>
            {
                public string Name { get; set; }
                public string Type { get; set; }
                public int Size { get; set; }

                public bool Equals(FieldInformation other)
                {
                    if (other == null)
                        return false;
                    if (ReferenceEquals(this, other))
                        return true;
                    return Name == other.Name && Type == other.Type && Size == other.Size;
                }
            }

            /// <summary>
            /// Rewrites each type name containing "CommonTypes.ProxyUsingData" to the ...Old type
            /// in the same assembly, so an object serialized as ProxyUsingData is read into
            /// ProxyUsingDataOld.
            /// </summary>
            private class ProxyUsingDataOldBinder : SerializationBinder
            {
                public override Type BindToType(string assemblyName, string typeName)
                {
                    typeName = typeName.Replace("CommonTypes.ProxyUsingData", "CommonTypes.ProxyUsingDataOld");
                    var ret = Type.GetType(string.Format("{0}, {1}", typeName, assemblyName));
                    return ret;
                }
            }

            private static int Write7BitEncodedInt(int value)
            {
                if (value < 0x80)
                    return 1;
                return 2;
            }

            /// <summary>
            /// Example: the bytes 0x96, 0x01 give 0x16 | (0x01 &lt;&lt; 7) = 150 with size 2. If
            /// the array ends before a byte without the high bit, the method returns 0 with size 0
            /// and drops any bits already read.
            /// </summary>
            private static int Read7BitEncodedInt(byte[] bytes, int offset, ref int size)
            {
                // Read out an Int32 7 bits at a time.  The high bit
                // of the byte when on means to continue reading more bytes.
                int count = 0, shift = 0;
                byte b;
                size = 0;
                do
                {
                    // Check for a corrupted stream.  Read a max of 5 bytes.
                    if (shift == 5 * 7)  // 5 bytes max per Int32, shift += 7
                        throw new FormatException("Format_Bad7BitInt32");
                    if (bytes.Length <= offset)
                    {
                        size = 0;
                        return 0;
                    }
                    b = ToStruct<byte>(ByteCopy(bytes, offset++, 1));
                    count |= (b & 0x7F) << shift;
                    shift += 7;
                    size++;
                } while ((b & 0x80) != 0);
                return count;
            }

            /// <summary>
            /// Buffer.BlockCopy throws when offset + count passes the end of bytes.
            /// </summary>
            private static byte[] ByteCopy(byte[] bytes, int offset, int count)
            {
                var tempArr = new byte[count];
                Buffer.BlockCopy(bytes, offset, tempArr, 0, count);
                return tempArr;
            }

            /// <summary>
            /// Используется для быстрой конверации массива байт в структуру.
            /// </summary>
            private static T ToStruct<T>(byte[] bytes, int offset, int count)
            {
                var buf = ByteCopy(bytes, offset, count);
                // The copy is pinned so the garbage collector cannot move it while PtrToStructure
                // reads through its raw address; the handle is freed right after.
                var phand = GCHandle.Alloc(buf, GCHandleType.Pinned);
                var result = (T)Marshal.PtrToStructure(Marshal.UnsafeAddrOfPinnedArrayElement(buf, 0), typeof(T));
                phand.Free();
                return result;
            }

            /// <summary>
            /// Works like the overload above but without the copy, reading from the start of arr
            /// itself.
            /// </summary>
            private static T ToStruct<T>(byte[] arr)
            {
                var phand = GCHandle.Alloc(arr, GCHandleType.Pinned);
                var result = (T)Marshal.PtrToStructure(Marshal.UnsafeAddrOfPinnedArrayElement(arr, 0), typeof(T));
                phand.Free();
                return result;
            }

            /// <summary>
            /// Для строковой причины сохранения и дальнейшего сравнения длины строк
            /// </summary>
            private static int Length(string value)
            {
                if (String.IsNullOrEmpty(value))
                    return 0;
                return value.Length;
            }

            private static int ByteCount(string value)
            {
                if (String.IsNullOrEmpty(value))
                    return 0;
                return Encoding.UTF8.GetByteCount(value);
            }

            /// <summary>
            /// Sums the UTF-8 byte counts of the strings, with no length prefixes; a null list
            /// gives 0.
            /// </summary>
            private static int ByteCount(List<string> value)
            {
                if (value == null)
                    return 0;
                int countOfBytes = 0;
                foreach (var stringValue in value)
                {
                    countOfBytes += Encoding.UTF8.GetByteCount(stringValue);
                }
                return countOfBytes;
            }

            /// <summary>
            /// Если строка равна null – вернет String.Empty, иначе - начальную строку
            /// Для сохранения строковых значений
            /// </summary>
            private static string NormalizeString(string value)
            {
                if (String.IsNullOrEmpty(value))
                    return String.Empty;
                return value;
            }

            /// <summary>
            /// Загружает информацию о предыдущей версия
            /// </summary>
            private void InitializeInfo(string filePath)
            {
                LoadPrevInfo(filePath);
            }

            /// <summary>
            /// Проводит сравнение текущей информация о структурах данных и предыдущей
            /// </summary>
            private void CompareInfo(out int[] proxyHash, out int[] resourceHash, out int[] aliveProxyHash)
            {
                proxyHash = new int[_curProxyInfo.Count];
                resourceHash = new int[_curResourceInfo.Count];
                aliveProxyHash = new int[_curAliveProxyInfo.Count];
                for (int i = 0; i < _curProxyInfo.Count; i++)
                {
                    proxyHash[i] = _prevProxyInfo.IndexOf(_curProxyInfo[i]);
                }
                for (int i = 0; i < _curResourceInfo.Count; i++)
                {
                    resourceHash[i] = _prevResourceInfo.IndexOf(_curResourceInfo[i]);
                }
                for (int i = 0; i < _curAliveProxyInfo.Count; i++)
                {
                    aliveProxyHash[i] = _prevAliveProxyInfo.IndexOf(_curAliveProxyInfo[i]);
                }
            }

            /// <summary>
            /// загружает информацию со структурах данных, сохраненную в файле
            /// </summary>
            private void LoadPrevInfo(string filePath)
            {
                if (File.Exists(filePath))
                {
                    using (var br = new BinaryReader(File.Open(filePath, FileMode.Open)))
                    {
                        if (br.BaseStream.Position < br.BaseStream.Length)
                        {
                            int countOfProxyFields = br.ReadInt32();
                            if (countOfProxyFields != 0)
                            {
                                _prevProxyInfo.Clear();
                                for (int i = 0; i < countOfProxyFields; i++)
                                {
                                    // Each field is stored as Name and Type, both length-prefixed
                                    // strings, followed by Size as an Int32, matching SaveCurInfo.
                                    _prevProxyInfo.Add(new FieldInformation
                                    {
                                        Name = br.ReadString(),
                                        Type = br.ReadString(),
                                        Size = br.ReadInt32()
                                    });
                                }
                            }
                        }
                        if (br.BaseStream.Position < br.BaseStream.Length)
                        {
                            int countOfResourceFields = br.ReadInt32();
                            if (countOfResourceFields != 0)
                            {
                                _prevResourceInfo.Clear();
                                for (int i = 0; i < countOfResourceFields; i++)
                                {
                                    _prevResourceInfo.Add(new FieldInformation
                                    {
                                        Name = br.ReadString(),
                                        Type = br.ReadString(),
                                        Size = br.ReadInt32()
                                    });
                                }
                            }
                        }
                        if (br.BaseStream.Position < br.BaseStream.Length)
                        {
                            int countOfAliveProxyFields = br.ReadInt32();
                            if (countOfAliveProxyFields != 0)
                            {
                                _prevAliveProxyInfo.Clear();
                                for (int i = 0; i < countOfAliveProxyFields; i++)
                                {
                                    _prevAliveProxyInfo.Add(new FieldInformation
                                    {
                                        Name = br.ReadString(),
                                        Type = br.ReadString(),
                                        Size = br.ReadInt32()
                                    });
                                }
                            }
                        }
                        // Version 1 is assumed for a file that holds only the three layouts.
                        if (br.BaseStream.Position < br.BaseStream.Length)
                        {
                            _prevVersion = br.ReadUInt32();
                        }
                        else
                        {
                            _prevVersion = 1;
                        }
                    }
                }
                else
                {
                    _log.Error(Properties.ProxyChecker2StringResources.ошибка_в_loadprevinfo);
                }
            }

            /// <summary>
            /// The order of each list is the order of the fields in every record of Data.dat. A
            /// field kept with the same name, type and size stays readable from older dumps.
            /// Renaming it, or changing its type or size, leaves its old values unread, so they
            /// load as defaults. The type text is used only for matching and for the String/Uri
            /// check in WriteRecords and ReadRecords.
            /// </summary>
            private void InitCurInfo()
            {
                _curProxyInfo.Add(new FieldInformation {Name = "RID", Type = "Int32", Size = 4});
                _curProxyInfo.Add(new FieldInformation {Name = "Port", Type = "UInt16", Size = 2});
                _curProxyInfo.Add(new FieldInformation {Name = "IP", Type = "UInt32", Size = 4});
                _curProxyInfo.Add(new FieldInformation {Name = "IsProcessing", Type = "Boolean", Size = 1});
                _curProxyInfo.Add(new FieldInformation {Name = "NextCheckTime", Type = "UInt64", Size = 8});
                _curProxyInfo.Add(new FieldInformation { Name = "LastUsingTime", Type = "UInt64", Size = 8 });
                // Size -1 marks a variable-length field: the String and Uri types are written as
                // BinaryWriter strings, and any other type goes through the serializer.
                _curProxyInfo.Add(new FieldInformation {Name = "Login", Type = "String", Size = -1});
                _curProxyInfo.Add(new FieldInformation {Name = "Password", Type = "String", Size = -1});
                _curProxyInfo.Add(new FieldInformation {Name = "Rating", Type = "Int32", Size = 4});
                _curProxyInfo.Add(new FieldInformation {Name = "LastUsingTimeUsed", Type = "UInt64", Size = 8});
                _curProxyInfo.Add(new FieldInformation {Name = "ProxyType", Type = "ProxyType", Size = 4});
                _curProxyInfo.Add(new FieldInformation {Name = "Url", Type = "String", Size = -1});
                _curProxyInfo.Add(new FieldInformation {Name = "RealIp", Type = "UInt32", Size = 4});

                _curResourceInfo.Add(new FieldInformation {Name = "RID", Type = "Int32", Size = 4});
                _curResourceInfo.Add(new FieldInformation {Name = "URI", Type = "Uri", Size = -1});
                _curResourceInfo.Add(new FieldInformation {Name = "DownloadTimeout", Type = "TimeSpan", Size = 8});
                _curResourceInfo.Add(new FieldInformation {Name = "ParsingStatisticsString", Type = "String", Size = -1});
                _curResourceInfo.Add(new FieldInformation {Name = "Rating", Type = "Int16", Size = 2});
                _curResourceInfo.Add(new FieldInformation {Name = "ExecJSRule", Type = "ExecJS", Size = 4});
                _curResourceInfo.Add(new FieldInformation {Name = "IsJSTested", Type = "Boolean", Size = 1});
                _curResourceInfo.Add(new FieldInformation {Name = "UseJS", Type = "Boolean", Size = 1});
                _curResourceInfo.Add(new FieldInformation {Name = "TypeOfProxy", Type = "ProxyType", Size = 4});
                _curResourceInfo.Add(new FieldInformation {Name = "ProxyCheckTimeout", Type = "TimeSpan", Size = 8});
                _curResourceInfo.Add(new FieldInformation {Name = "IsDeleteOld", Type = "Int32", Size = 4});
                _curResourceInfo.Add(new FieldInformation {Name = "CheckStates", Type = "Int32", Size = 4});
                _curResourceInfo.Add(new FieldInformation {Name = "CountOfTry", Type = "Int32", Size = 4});
                _curResourceInfo.Add(new FieldInformation {Name = "TimeOutOfTry", Type = "TimeSpan", Size = 8});
                _curResourceInfo.Add(new FieldInformation {Name = "Labels", Type = "String", Size = -1});
                _curResourceInfo.Add(new FieldInformation {Name = "ProxyWaitTimeout", Type = "TimeSpan", Size = 8});
                _curResourceInfo.Add(new FieldInformation {Name = "AddressBan", Type = "String", Size = -1});
                _curResourceInfo.Add(new FieldInformation {Name = "UseRes", Type = "Boolean", Size = 1});
                _curResourceInfo.Add(new FieldInformation {Name = "SecondRequestTime", Type = "TimeSpan", Size = 8});
                _curResourceInfo.Add(new FieldInformation {Name = "CheckRulesString", Type = "String", Size = -1});
                _curResourceInfo.Add(new FieldInformation {Name = "AutoAdded", Type = "Boolean", Size = 1});
                _curResourceInfo.Add(new FieldInformation {Name = "ProxyRecheckTimeout", Type = "TimeSpan", Size = 8});
                _curResourceInfo.Add(new FieldInformation {Name = "AnonymousName", Type = "String", Size = -1});
                _curResourceInfo.Add(new FieldInformation {Name = "IsAnonymous", Type = "Boolean", Size = 1});
                _curResourceInfo.Add(new FieldInformation {Name = "ForecastOfProxy", Type = "ProxyForecast", Size = 4});
                _curResourceInfo.Add(new FieldInformation {Name = "IsParseRss", Type = "Int32", Size = 4});
                _curResourceInfo.Add(new FieldInformation {Name = "IsParseRssLinks", Type = "Int32", Size = 4});
                _curResourceInfo.Add(new FieldInformation {Name = "RssAdded", Type = "Boolean", Size = 1});
                _curResourceInfo.Add(new FieldInformation {Name = "IsUseLocalAddresses", Type = "Int32", Size = 4});
                _curResourceInfo.Add(new FieldInformation {Name = "IsDeleteOldFromAlive", Type = "Int32", Size = 4});
                _curResourceInfo.Add(new FieldInformation {Name = "IsDeleteOldFromDead", Type = "Int32", Size = 4});
                _curResourceInfo.Add(new FieldInformation {Name = "DnsblTimeout", Type = "Int32", Size = 4});
                // This Int32 count is followed in each record by the DnsblBases strings; there is
                // no separate "DnsblBases" entry in the layout.
                _curResourceInfo.Add(new FieldInformation { Name = "DnsblBases.Count", Type = "Int32", Size = 4 });

                _curAliveProxyInfo.Add(new FieldInformation {Name = "Id", Type = "Int64", Size = 8});
                _curAliveProxyInfo.Add(new FieldInformation {Name = "ParentResourceId", Type = "Int32", Size = 4});
                _curAliveProxyInfo.Add(new FieldInformation {Name = "ip", Type = "UInt32", Size = 4});
                _curAliveProxyInfo.Add(new FieldInformation {Name = "url", Type = "String", Size = -1});
                _curAliveProxyInfo.Add(new FieldInformation {Name = "port", Type = "Int32", Size = 4});
                _curAliveProxyInfo.Add(new FieldInformation {Name = "login", Type = "String", Size = -1});
                _curAliveProxyInfo.Add(new FieldInformation {Name = "password", Type = "String", Size = -1});
                _curAliveProxyInfo.Add(new FieldInformation {Name = "Alive", Type = "Boolean", Size = 1});
                _curAliveProxyInfo.Add(new FieldInformation {Name = "httpsSupport", Type = "FeatureStatusEnum", Size = 4});
                _curAliveProxyInfo.Add(new FieldInformation {Name = "postSupport", Type = "FeatureStatusEnum", Size = 4});
                _curAliveProxyInfo.Add(new FieldInformation {Name = "cookieSupport", Type = "FeatureStatusEnum", Size = 4});
                _curAliveProxyInfo.Add(new FieldInformation {Name = "refererSupport", Type = "FeatureStatusEnum", Size = 4});
                _curAliveProxyInfo.Add(new FieldInformation {Name = "anonymous", Type = "FeatureStatusEnum", Size = 4});
                _curAliveProxyInfo.Add(new FieldInformation {Name = "elite", Type = "FeatureStatusEnum", Size = 4});
                // isBlackListEntry, isSpamListEntry, is25portSupport, autoDefineType and Spam have
                // no case in GetAliveProxyField or SetAliveProxyField, so they are written as zero
                // bytes and ignored on load.
                _curAliveProxyInfo.Add(new FieldInformation {Name = "isBlackListEntry", Type = "Boolean", Size = 1});
                _curAliveProxyInfo.Add(new FieldInformation {Name = "speed", Type = "Int32", Size = 4});
                _curAliveProxyInfo.Add(new FieldInformation {Name = "latency", Type = "Int32", Size = 4});
                _curAliveProxyInfo.Add(new FieldInformation {Name = "isSpamListEntry", Type = "Boolean", Size = 1});
                _curAliveProxyInfo.Add(new FieldInformation {Name = "is25portSupport", Type = "Boolean", Size = 1});
                _curAliveProxyInfo.Add(new FieldInformation {Name = "autoDefineType", Type = "Boolean", Size = 1});
                _curAliveProxyInfo.Add(new FieldInformation {Name = "proxyType", Type = "CURLproxyType", Size = 1});
                _curAliveProxyInfo.Add(new FieldInformation {Name = "isSuspect", Type = "FeatureStatusEnum", Size = 4});
                _curAliveProxyInfo.Add(new FieldInformation {Name = "countryCode", Type = "String", Size = -1});
                _curAliveProxyInfo.Add(new FieldInformation {Name = "countryName", Type = "String", Size = -1});
                _curAliveProxyInfo.Add(new FieldInformation {Name = "countryIconNumber", Type = "Int32", Size = 4});
                // Settings and UsingData are stored as BinaryFormatter output after an Int32
                // length.
                _curAliveProxyInfo.Add(new FieldInformation {Name = "Settings", Type = "ProxySettings", Size = -1});
                _curAliveProxyInfo.Add(new FieldInformation {Name = "UsingData", Type = "ProxyUsingData", Size = -1});
                _curAliveProxyInfo.Add(new FieldInformation {Name = "Ban", Type = "FeatureStatusEnum", Size = 4});
                _curAliveProxyInfo.Add(new FieldInformation {Name = "IsGoogleSentCaptcha", Type = "Boolean", Size = 1});
                _curAliveProxyInfo.Add(new FieldInformation {Name = "CheckedRules", Type = "String", Size = -1});
                _curAliveProxyInfo.Add(new FieldInformation {Name = "Spam", Type = "FeatureStatusEnum", Size = 4});
                _curAliveProxyInfo.Add(new FieldInformation { Name = "RealIp", Type = "UInt32", Size = 4 });
            }

            /// <summary>
            /// Сохранение информации о информация о структурах
            /// </summary>
            private void SaveCurInfo(string filePath)
            {
                using (var bw = new BinaryWriter(File.Open(filePath, FileMode.Create)))
                {
                    bw.Write(_curProxyInfo.Count);
                    foreach (FieldInformation info in _curProxyInfo)
                    {
                        bw.Write(info.Name);
                        bw.Write(info.Type);
                        bw.Write(info.Size);
                    }
                    bw.Write(_curResourceInfo.Count);
                    foreach (FieldInformation info in _curResourceInfo)
                    {
                        bw.Write(info.Name);
                        bw.Write(info.Type); 
                        bw.Write(info.Size);
                    }
                    bw.Write(_curAliveProxyInfo.Count);
                    foreach (FieldInformation info in _curAliveProxyInfo)
                    {
                        bw.Write(info.Name);
                        bw.Write(info.Type);
                        bw.Write(info.Size);
                    }
                    bw.Write(_curVersion);
                }
            }
    }
}
