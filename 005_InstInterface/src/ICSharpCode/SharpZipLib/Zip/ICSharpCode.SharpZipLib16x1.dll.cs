/*
 * Declares the interfaces, enums and delegates that the zip, compression, core scanning and tar
 * namespaces use to pass storage, data sources, name transforms, scan filters and event callbacks
 * between their parts. All of them are declarations only, so no behaviour lives here; implementers
 * and callers elsewhere supply it.
 */
using System.Runtime.CompilerServices;
namespace ICSharpCode.SharpZipLib.Zip
{
/// <summary>
/// Storage behind an archive update; each stream-returning member hands a stream to the caller, and
/// UpdateMode reports which FileUpdateMode the storage is set up for.
/// </summary>
public interface IArchiveStorage
{
System.IO.Stream GetTemporaryOutput();
System.IO.Stream ConvertTemporaryToFinal();
System.IO.Stream MakeTemporaryCopy(System.IO.Stream stream);
System.IO.Stream OpenForDirectUpdate(System.IO.Stream stream);
void Dispose();
FileUpdateMode UpdateMode { get; }
}
/// <summary>
/// Supplies entry data on demand, given both the entry and a name, unlike IStaticDataSource, which
/// takes no arguments.
/// </summary>
public interface IDynamicDataSource
{
System.IO.Stream GetSource(ZipEntry entry, string name);
}
public interface IStaticDataSource
{
System.IO.Stream GetSource();
}
/// <summary>
/// Test stages in order, from Initialising through per-entry header, data and completion to
/// Complete.
/// </summary>
public enum TestOperation
{
Initialising,
EntryHeader,
EntryData,
EntryComplete,
MiscellaneousTests,
Complete,
}
public enum TestStrategy
{
FindFirstError,
FindAllErrors,
}
public delegate void ZipTestResultHandler(ICSharpCode.SharpZipLib.Zip.TestStatus status, string message);
public enum UseZip64
{
Off,
On,
Dynamic,
}
/// <summary>
/// Members carry explicit numbers, so casting to or from int keeps these exact values no matter how
/// the members are ordered.
/// </summary>
public enum CompressionMethod
{
Stored = 0,
Deflated = 8,
Deflate64 = 9,
BZip2 = 11,
WinZipAES = 99,
}
/// <summary>
/// Builds a tagged-data object from a tag and a slice of a byte array given by offset and count.
/// </summary>
internal interface ITaggedDataFactory
{
ITaggedData Create(short tag, byte[] data, int offset, int count);
}
/// <summary>
/// Names the two update modes that IArchiveStorage.UpdateMode can report.
/// </summary>
public enum FileUpdateMode
{
Safe,
Direct,
}
}
namespace ICSharpCode.SharpZipLib.Zip.Compression
{
/// <summary>
/// Explicit values 0 to 2 keep integer casts stable.
/// </summary>
public enum DeflateStrategy
{
Default = 0,
Filtered = 1,
HuffmanOnly = 2,
}
}
namespace ICSharpCode.SharpZipLib.Core
{
public interface INameTransform
{
string TransformFile(string name);
string TransformDirectory(string name);
}
public interface IScanFilter
{
bool IsMatch(string name);
}
/// <summary>
/// Each handler takes a sender plus an event-args object; the two failure handlers share
/// ScanFailureEventArgs, and the file and completed-file handlers share ScanEventArgs.
/// </summary>
public delegate void ProcessDirectoryHandler(object sender, ICSharpCode.SharpZipLib.Core.DirectoryEventArgs e);
public delegate void ProcessFileHandler(object sender, ICSharpCode.SharpZipLib.Core.ScanEventArgs e);
public delegate void ProgressHandler(object sender, ICSharpCode.SharpZipLib.Core.ProgressEventArgs e);
public delegate void CompletedFileHandler(object sender, ICSharpCode.SharpZipLib.Core.ScanEventArgs e);
public delegate void DirectoryFailureHandler(object sender, ICSharpCode.SharpZipLib.Core.ScanFailureEventArgs e);
public delegate void FileFailureHandler(object sender, ICSharpCode.SharpZipLib.Core.ScanFailureEventArgs e);
}
namespace ICSharpCode.SharpZipLib.Tar
{
public delegate void ProgressMessageHandler(ICSharpCode.SharpZipLib.Tar.TarArchive archive, ICSharpCode.SharpZipLib.Tar.TarEntry entry, string message);
}
