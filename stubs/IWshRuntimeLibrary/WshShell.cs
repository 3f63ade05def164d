// Stand-in for the Windows Script Host COM library (IWshRuntimeLibrary), which has no COM server
// off Windows: the shortcut members the installer calls, writing a Shell Link (.lnk) file in the
// documented binary format (header and string data) on Save.
using System;
using System.IO;
using System.Text;

namespace IWshRuntimeLibrary
{
    public interface IWshShell
    {
        object CreateShortcut(string PathLink);
    }

    public interface WshShell : IWshShell
    {
    }

    public interface IWshShortcut
    {
        string TargetPath { get; set; }
        int WindowStyle { get; set; }
        string IconLocation { get; set; }
        string WorkingDirectory { get; set; }
        void Save();
    }

    public class WshShellClass : WshShell
    {
        public object CreateShortcut(string PathLink)
        {
            return new WshShortcut(PathLink);
        }
    }

    internal class WshShortcut : IWshShortcut
    {
        private const int HasRelativePath = 0x08, HasWorkingDir = 0x10, HasIconLocation = 0x40, IsUnicode = 0x80;
        private static readonly Guid LinkClsid = new Guid("00021401-0000-0000-C000-000000000046");

        public WshShortcut(string fullName)
        {
            FullName = fullName;
            WindowStyle = 1;
        }

        public string FullName { get; private set; }
        public string TargetPath { get; set; }
        public int WindowStyle { get; set; }
        public string IconLocation { get; set; }
        public string WorkingDirectory { get; set; }

        /// <summary>
        /// Writes the link: the target as its path, the working folder, and IconLocation
        /// ("file,index") split into icon file and index.
        /// </summary>
        public void Save()
        {
            string iconFile = IconLocation;
            int iconIndex = 0;
            int comma = IconLocation == null ? -1 : IconLocation.LastIndexOf(',');
            if (comma >= 0 && int.TryParse(IconLocation.Substring(comma + 1), out iconIndex))
                iconFile = IconLocation.Substring(0, comma);

            int flags = IsUnicode | HasRelativePath;
            if (!string.IsNullOrEmpty(WorkingDirectory)) flags |= HasWorkingDir;
            if (!string.IsNullOrEmpty(iconFile)) flags |= HasIconLocation;

            using (var writer = new BinaryWriter(File.Create(FullName)))
            {
                writer.Write(0x4C);
                writer.Write(LinkClsid.ToByteArray());
                writer.Write(flags);
                writer.Write(0);             // file attributes
                writer.Write(0L);            // creation, access and write times
                writer.Write(0L);
                writer.Write(0L);
                writer.Write(0);             // file size
                writer.Write(iconIndex);
                writer.Write(WindowStyle);   // show command
                writer.Write((short)0);      // hot key
                writer.Write((short)0);
                writer.Write(0);
                writer.Write(0);
                WriteString(writer, TargetPath ?? string.Empty);
                if ((flags & HasWorkingDir) != 0) WriteString(writer, WorkingDirectory);
                if ((flags & HasIconLocation) != 0) WriteString(writer, iconFile);
                writer.Write(0);             // terminal block
            }
        }

        private static void WriteString(BinaryWriter writer, string value)
        {
            writer.Write((ushort)value.Length);
            writer.Write(Encoding.Unicode.GetBytes(value));
        }
    }
}
