using System.Runtime.CompilerServices;
using Microsoft.Win32;
using System;
using System.Collections.Generic;

namespace InstInterface
{
    /// <summary>
    ///     Registry dumping and restoring utilities
    /// </summary>
    public class RegistryUtilities
    {
        /// <summary>
        ///     Dump registry tree into RegKeyDump's collection
        /// </summary>
        /// <param name="sourceKey">Root subkey</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static RegKeyDump DumpKey(RegistryKey sourceKey)
        {
            // The full key name, root hive included (for example HKEY_CURRENT_USER\Software\X), is
            // kept so RestoreKey can work out the hive from it later.
            var sourceKeyDump = new RegKeyDump
            {
                Name = sourceKey.Name
            };
            // Add all existing values (each is represented as a RegValueDump)
            var names = sourceKey.GetValueNames();
            for (int i = 0; i < names.Length; i++)
            {
                var name = names[i];
                var value = sourceKey.GetValue(name, null, RegistryValueOptions.DoNotExpandEnvironmentNames);
                // The kind is saved with the data so SetValue writes back the same registry type
                // instead of guessing it from the object.
                var kind = sourceKey.GetValueKind(name);
                var valueDump = new RegValueDump
                {
                    Name = name,
                    Kind = kind,
                    Value = value
                };
                sourceKeyDump.Values.Add(valueDump);
            }
            // Add subkeys
            names = sourceKey.GetSubKeyNames();
            for (int i = 0; i < names.Length; i++)
            {
                var name = names[i];
                // Subkeys are opened read-only and are not disposed here. The whole tree is read
                // depth-first, so very deep branches mean deep recursion.
                var subKey = sourceKey.OpenSubKey(name);
                // Yeah, this is recursive
                sourceKeyDump.SubKeys.Add(DumpKey(subKey));
            }
            return sourceKeyDump;
        }
        /// <summary>
        ///     Restore key tree from dump
        /// </summary>
        /// <param name="dump">Key dump</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static RegistryKey RestoreKey(RegKeyDump dump)
        {
            RegistryKey result = null;
            // Determine the branch
            if (dump.Name.StartsWith(@"HKEY_LOCAL_MACHINE\"))
            {
                // Replace removes every occurrence of the prefix, not only the leading one.
                // CreateSubKey opens the key if it already exists, so the restore merges into what
                // is there and keeps values that are not in the dump.
                result = Registry.LocalMachine.CreateSubKey(dump.Name.Replace(@"HKEY_LOCAL_MACHINE\", ""));
            }
            if (result == null)
            {
                if (dump.Name.StartsWith(@"HKEY_CURRENT_USER\")) result = Registry.CurrentUser.CreateSubKey(dump.Name.Replace(@"HKEY_CURRENT_USER\", ""));
            }
            if (result == null)
            {
                if (dump.Name.StartsWith(@"HKEY_CURRENT_CONFIG\")) result = Registry.CurrentConfig.CreateSubKey(dump.Name.Replace(@"HKEY_CURRENT_CONFIG\", ""));
            }
            if (result == null)
            {
                if (dump.Name.StartsWith(@"HKEY_USERS\")) result = Registry.Users.CreateSubKey(dump.Name.Replace(@"HKEY_USERS\", ""));
            }
            if (result == null)
            {
                if (dump.Name.StartsWith(@"HKEY_CLASSES_ROOT\")) result = Registry.ClassesRoot.CreateSubKey(dump.Name.Replace(@"HKEY_CLASSES_ROOT\", ""));
            }
            if (result == null)
            {
                // Should never happen !!!
                return null;
            }
            // Restore this key's values
            foreach (var valueDump in dump.Values)
            {
                // Values are written before the subkeys, and each subkey carries its own full
                // name, so the recursion can recreate it without the parent handle.
                result.SetValue(valueDump.Name, valueDump.Value, valueDump.Kind);
            }
            // Restore subkeys
            foreach (var subKeyDump in dump.SubKeys)
            {
                // Handles returned for the subkeys are discarded without being closed. Only the
                // handle for the top key is returned to the caller.
                RestoreKey(subKeyDump);
            }
            return result;
        }

        /// <summary>
        /// Registry value dump class
        /// </summary>
        public class RegValueDump
        {
            /// <summary>
            ///     Value kind
            /// </summary>
            public RegistryValueKind Kind { get; set; }
            /// <summary>
            ///     Value name
            /// </summary>
            public string Name { get; set; }
            /// <summary>
            ///     Value data
            /// </summary>
            public object Value { get; set; }

            /// <summary>
            ///     ToString() override
            /// </summary>
            /// <returns>String describing given value</returns>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public override String ToString()
            {
                // A null Value is shown as empty text after the equals sign.
                return Name + @" = " + Value;
            }
        }

        /// <summary>
        ///     Registry key dump class
        /// </summary>
        public class RegKeyDump
        {
            /// <summary>
            ///     Child subkeys
            /// </summary>
            readonly List<RegKeyDump> _subKeysList;
            /// <summary>
            ///     Subkey's values list
            /// </summary>
            readonly List<RegValueDump> _valuesList;

            /// <summary>
            ///     Registry key name 
            /// </summary>
            public string Name { get; set; }

            /// <summary>
            ///     Nested keys
            /// </summary>
            public List<RegKeyDump> SubKeys { get { return _subKeysList; } }
            /// <summary>
            ///     Key values
            /// </summary>
            public List<RegValueDump> Values { get { return _valuesList; } }

            /// <summary>
            ///     ToString() override
            /// </summary>
            /// <returns></returns>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public override string ToString()
            {
                return Name;
            }

            /// <summary>
            /// Both lists are created here and are read-only fields, so SubKeys and Values are
            /// never null and DumpKey can add to them straight away.
            /// </summary>
            public RegKeyDump()
            {
                _subKeysList = new List<RegKeyDump>();
                _valuesList = new List<RegValueDump>();
            }
        }

    }
}
