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
            private readonly uint _curVersion = 3;
            private uint _prevVersion;
            private readonly List<FieldInformation> _curProxyInfo =
                new List<FieldInformation>();
            private readonly List<FieldInformation> _curResourceInfo =
                new List<FieldInformation>();
            private readonly List<FieldInformation> _curAliveProxyInfo =
                new List<FieldInformation>();
            private readonly List<FieldInformation> _prevProxyInfo =
                new List<FieldInformation>();
            private readonly List<FieldInformation> _prevResourceInfo =
                new List<FieldInformation>();
            private readonly List<FieldInformation> _prevAliveProxyInfo =
                new List<FieldInformation>();
        #endregion

            public DumpManager()
            {
                InitCurInfo();
            }

            public void SaveData(string filePath, List<NewProxyData> proxies, List<Resource> resources, List<ProxyData> aliveProxies)
            {
            }

            /// <summary>
            /// Возвращает пустые списки прокси, ресурсов и живых прокси
            /// </summary>
            public void LoadData(string filePath, out List<NewProxyData> proxies, out List<Resource> resources,
                out List<ProxyData> aliveProxies)
            {
                proxies = new List<NewProxyData>();
                resources = new List<Resource>();
                aliveProxies = new List<ProxyData>();
            }

            /// <summary>
            /// Конвертирует объект в байт массив
            /// </summary>
            private static byte[] ObjectToByteArray(object obj)
            {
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
                    if (binder != null)
                    {
                        binForm.Binder = binder;
                    }
                    // The whole array is copied into the stream and the stream is rewound so that
                    // Deserialize starts at byte 0. A null array throws here.
                    memStream.Write(arrBytes, 0, arrBytes.Length);
                    memStream.Seek(0, SeekOrigin.Begin);
                    return binForm.Deserialize(memStream);
                }
            }

            /// <summary>
            /// Equality compares Name, Type and Size, and List.IndexOf in CompareInfo uses this.
            /// GetHashCode is not overridden, so this type must not be used as a hash key.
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
            /// Maps the type name ProxyUsingData onto ProxyUsingDataOld while deserializing.
            /// Because it uses plain Replace, any type name containing that text is remapped as
            /// well.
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

            /// <summary>
            /// Returns the byte count a 7-bit encoded length would take, but only for 1 or 2 bytes:
            /// values below 0x80 give 1, every other value gives 2, so values of 0x4000 and above
            /// are under-counted.
            /// </summary>
            private static int Write7BitEncodedInt(int value)
            {
                if (value < 0x80)
                    return 1;
                return 2;
            }

            /// <summary>
            /// Decodes a 7-bit variable-length Int32 from the array at the given offset and reports
            /// through size how many bytes it used. Running past the end of the array returns 0
            /// with size 0 rather than throwing.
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
                    // Each byte contributes its low 7 bits, least significant group first. For
                    // example, bytes 0xAC 0x02 give 0x2C + (0x02 << 7) = 300, with size 2.
                    count |= (b & 0x7F) << shift;
                    shift += 7;
                    size++;
                } while ((b & 0x80) != 0);
                return count;
            }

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
                var phand = GCHandle.Alloc(buf, GCHandleType.Pinned);
                // If PtrToStructure throws, phand.Free is skipped and the buffer stays pinned.
                var result = (T)Marshal.PtrToStructure(Marshal.UnsafeAddrOfPinnedArrayElement(buf, 0), typeof(T));
                phand.Free();
                return result;
            }

            /// <summary>
            /// Same as the overload above, but reads straight from the given array with no copy,
            /// starting at index 0.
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
            /// A null list counts as 0 bytes. Separators are not counted, and the byte count is
            /// UTF-8, not character count.
            /// </summary>
            private static int ByteCount(List<string> value)
            {
                if (value == null)
                    return 0;
                int countOfBytes = 0;
                foreach (var stringValue in value)
                {
                    // A null element makes GetByteCount throw.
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
                            // A count of zero leaves the previous list as it was instead of
                            // clearing it.
                            if (countOfProxyFields != 0)
                            {
                                _prevProxyInfo.Clear();
                                for (int i = 0; i < countOfProxyFields; i++)
                                {
                                    // Object initializers run in order, so the reads happen as
                                    // Name, Type, Size. This must match the write order in
                                    // SaveCurInfo.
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
            /// The order of entries here is the field order written to the layout file, and
            /// CompareInfo matches each field by its position in this list. A Size of -1 marks a
            /// variable-length value. Reordering, renaming or resizing an entry changes how every
            /// saved file maps onto these fields.
            /// </summary>
            private void InitCurInfo()
            {
                _curProxyInfo.Add(new FieldInformation {Name = "RID", Type = "Int32", Size = 4});
                _curProxyInfo.Add(new FieldInformation {Name = "Port", Type = "UInt16", Size = 2});
                _curProxyInfo.Add(new FieldInformation {Name = "IP", Type = "UInt32", Size = 4});
                _curProxyInfo.Add(new FieldInformation {Name = "IsProcessing", Type = "Boolean", Size = 1});
                _curProxyInfo.Add(new FieldInformation {Name = "NextCheckTime", Type = "UInt64", Size = 8});
                _curProxyInfo.Add(new FieldInformation { Name = "LastUsingTime", Type = "UInt64", Size = 8 });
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
