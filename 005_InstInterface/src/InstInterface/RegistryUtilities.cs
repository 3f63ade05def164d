using System;
using Microsoft.Win32;
using System.Collections.Generic;

namespace InstInterface
{/// <summary>
    /// Предоставляет возможность сохранить состояние ветки реестра и восстановить ее.
    /// </summary>
    public class RegistryUtilities
    {/// <summary>
        /// Сохраняет состояние ветки реестра.
        /// </summary>
        /// <param name="sourceKey">Ветка, состояние которой необходимо сохранить.</param>
        /// <returns>Сохраненное состояние ветки.</returns>
        public static RegKeyDump DumpKey(RegistryKey sourceKey)
        {
            // Name is the full path including the hive prefix, e.g. HKEY_CURRENT_USER\Software\X,
            // which RestoreKey relies on to pick the root.
            RegKeyDump result = new RegKeyDump() { Name = sourceKey.Name };

            string[] VNK = sourceKey.GetValueNames();
            for (int i = 0; i < VNK.Length; ++i)
            { string valueName = VNK[i];
                object value = sourceKey.GetValue(valueName, null, RegistryValueOptions.DoNotExpandEnvironmentNames);
                // Storing the kind keeps types such as DWord versus String when the value is
                // written back.
                RegistryValueKind kind = sourceKey.GetValueKind(valueName);
                result.Values.Add(new RegValueDump { Name = valueName, Kind = kind, Value = value });}
            string[] SKN = sourceKey.GetSubKeyNames();
            for (int i = 0; i < SKN.Length; ++i)
            { string subKeyName = SKN[i];
                RegistryKey tempSourceKey = sourceKey.OpenSubKey(subKeyName);
                // Recursion walks the whole branch depth-first; each subkey dump carries its own
                // full path.
                result.SubKeys.Add(DumpKey(tempSourceKey)); }
            return result;
        }

        /// <summary>
        /// Восстанавливает ветку реестра.
        /// </summary>
        /// <param name="dump">Состояние ветки.</param>
        /// <returns>Ветка реестра.</returns>
        public static RegistryKey RestoreKey(RegKeyDump dump)
        { RegistryKey newKey = null;

            // The hive is chosen by the prefix of the stored full name; the remainder after
            // removing the prefix is passed to CreateSubKey.
            if (dump.Name.StartsWith(@"HKEY_CLASSES_ROOT"))
            {newKey = Registry.ClassesRoot.CreateSubKey(dump.Name.Substring(@"HKEY_CLASSES_ROOT".Length).TrimStart('\\'));}
            else
            {if (dump.Name.StartsWith(@"HKEY_CURRENT_CONFIG"))
            {newKey = Registry.CurrentConfig.CreateSubKey(dump.Name.Substring(@"HKEY_CURRENT_CONFIG".Length).TrimStart('\\'));}
            else
            {if (dump.Name.StartsWith(@"HKEY_CURRENT_USER"))
            {newKey = Registry.CurrentUser.CreateSubKey(dump.Name.Substring(@"HKEY_CURRENT_USER".Length).TrimStart('\\'));}
            else
            {if (dump.Name.StartsWith(@"HKEY_LOCAL_MACHINE"))
            {newKey = Registry.LocalMachine.CreateSubKey(dump.Name.Substring(@"HKEY_LOCAL_MACHINE".Length).TrimStart('\\'));}
            else
            {if (dump.Name.StartsWith(@"HKEY_USERS"))
            {newKey = Registry.Users.CreateSubKey(dump.Name.Substring(@"HKEY_USERS".Length).TrimStart('\\'));}}}}}
            // A name matching none of the five hives gives null and nothing is written.
            if (newKey == null)
            { return null; }
            // Values are written with their saved kind, overwriting any existing value of the same
            // name.
            foreach (RegValueDump value in dump.Values)
            { newKey.SetValue(value.Name, value.Value, value.Kind);}
            foreach (RegKeyDump subKeyDump in dump.SubKeys)
            { RestoreKey(subKeyDump); }
            return newKey;
        }

        /// <summary>
        /// Хранит состояние ветки реестра.
        /// </summary>
        public class RegKeyDump
        { private readonly List<RegKeyDump> mSubKeys=new List<RegKeyDump>();
            private readonly List<RegValueDump> mValues=new List<RegValueDump>();

            /// <summary>
            /// Полное имя ветки реестра.
            /// </summary>
         
            public string Name { get; set; }

            /// <summary>
            /// Ветки, находяшиеся в заданной ветке.
            /// </summary>
           
            public List<RegKeyDump> SubKeys { get { return mSubKeys; } }

            /// <summary>
            /// Ключи, находящиеся в заданной ветке.
            /// </summary>
          
            public List<RegValueDump> Values { get { return mValues; } }

            /// <summary>
            /// Возвращает строковое представление.
            /// </summary>
            /// <returns>Строка, представляющая объект.</returns>
            public override string ToString()
            {
                return Name;
            }
        }

        /// <summary>
        /// Хранит состояние параметров внутри ветки реестра.
        /// </summary>
        public class RegValueDump
        {
            /// <summary>
            /// Тип значения параметра.
            /// </summary>
            public RegistryValueKind Kind { get; set; }

            /// <summary>
            /// Имя параметра.
            /// </summary>
            public string Name { get; set; }

            /// <summary>
            /// Значение параметра.
            /// </summary>
            public object Value { get; set; }

            /// <summary>
            /// Возвращает строковое представление.
            /// </summary>
            /// <returns>Строка, представляющая объект.</returns>
            public override string ToString()
            {return string.Concat(Name, "", Value); }
        }
    }
}
