/*
 * Copies a registry key tree into plain in-memory objects and writes such a copy back. DumpKey
 * walks a key depth first, storing each value's name, kind and raw data in a RegValueDump and each
 * subkey as a nested RegKeyDump. RestoreKey reads the hive from the start of the stored full name,
 * creates the key under that hive, sets the values and then recurses into the subkeys. The two
 * methods meet only through the RegKeyDump tree, which holds no open registry handles.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;

namespace InstInterface
{
	public class RegistryUtilities
	{
		public class RegValueDump
		{
			private string _valueName;
			private Object valueValue;
			private RegistryValueKind valueKind;

			public RegistryValueKind Kind
			{
				get { return valueKind; }
				set { valueKind = value; }
			}

			public string Name
			{
				get { return _valueName; }
				set { _valueName = value; }
			}

			public Object Value
			{
				get { return valueValue; }
				set { valueValue = value; }
			}

			public override string ToString()
			{
				// Value is joined through its own string form, so a multi-string or binary value
				// shows as its array type name rather than its items.
				return Name + "=" + Value;
			}
		}

		public class RegKeyDump
		{
			private readonly List<RegistryUtilities.RegKeyDump> _subKeys = new List<RegistryUtilities.RegKeyDump>();
			private readonly List<RegistryUtilities.RegValueDump> _values = new List<RegistryUtilities.RegValueDump>();
			private string _name;

			public string Name
			{
				get { return _name; }
				set { _name = value; }
			}

			public List<RegistryUtilities.RegKeyDump> SubKeys
			{
				get { return _subKeys; }
			}

			public List<RegistryUtilities.RegValueDump> Values
			{
				get { return _values; }
			}

			public override string ToString()
			{
				return Name;
			}
		}

		public static RegKeyDump DumpKey(RegistryKey sourceKey)
		{
			string[] valueNames;
			string valueName;
			RegistryValueKind valueKind;
			Object valueValue;
			RegKeyDump result;
			int n;

			result = new RegKeyDump();
			// Name is the key's full path beginning with the hive name, as in
			// HKEY_CURRENT_USER\Software\X; RestoreKey relies on that prefix to pick the hive.
			result.Name = sourceKey.Name;

			valueNames = sourceKey.GetValueNames();
			for (n = 0; n < valueNames.Length; n++)
			{
				valueName = valueNames[n];

				
					valueKind = sourceKey.GetValueKind(valueName);
					// Environment names are left unexpanded so an ExpandString value keeps its
					// %VAR% text and can be written back unchanged with the same kind.
					valueValue = sourceKey.GetValue(valueName, null, RegistryValueOptions.DoNotExpandEnvironmentNames);
				
				

				var rvd = new RegValueDump();
				rvd.Name = valueName;
				rvd.Kind = valueKind;
				rvd.Value = valueValue;

				result.Values.Add(rvd);
				
			}

			string[] subKeyNames = sourceKey.GetSubKeyNames();
			for (n = 0; n < subKeyNames.Length; n++)
			{
				string subKeyName;
				subKeyName = subKeyNames[n];
				RegistryKey subKey;

				// Each subkey is opened read-only, which is enough because it is only read, and is
				// dumped depth first by the recursive call.
				subKey = sourceKey.OpenSubKey(subKeyName);
				result.SubKeys.Add(DumpKey(subKey));
				
			}

			return result;
		}

		public static RegistryKey RestoreKey(RegKeyDump dump)
		{
			RegistryKey sourceKey;
			// The hive is chosen by matching the start of the stored name; a name under any other
			// root gives null and nothing is written.
			if (dump.Name.StartsWith("HKEY_CURRENT_CONFIG"))
			{
				// Only the hive name prefix and the separator after it are removed, so
				// "HKEY_CURRENT_CONFIG\\Soft" becomes "Soft".
				sourceKey = Registry.CurrentConfig.CreateSubKey(dump.Name.Substring(@"HKEY_CURRENT_CONFIG".Length).TrimStart('\\'));
				if (null == sourceKey)
				{
					return null;
				}
			}
			else if (dump.Name.StartsWith(@"HKEY_CLASSES_ROOT"))
			{
				sourceKey = Registry.ClassesRoot.CreateSubKey(dump.Name.Substring(@"HKEY_CLASSES_ROOT".Length).TrimStart('\\'));
				if (null == sourceKey)
				{
					return null;
				}
			}
			else if (dump.Name.StartsWith(@"HKEY_LOCAL_MACHINE"))
			{
				sourceKey = Registry.LocalMachine.CreateSubKey(dump.Name.Substring(@"HKEY_LOCAL_MACHINE".Length).TrimStart('\\'));
				if (null == sourceKey)
				{
					return null;
				}
			}
			else if (dump.Name.StartsWith(@"HKEY_CURRENT_USER"))
			{
				sourceKey = Registry.CurrentUser.CreateSubKey(dump.Name.Substring(@"HKEY_CURRENT_USER".Length).TrimStart('\\'));
				if (null == sourceKey)
				{
					return null;
				}
			}
			else if (dump.Name.StartsWith(@"HKEY_USERS"))
			{
				sourceKey = Registry.Users.CreateSubKey(dump.Name.Substring(@"HKEY_USERS".Length).TrimStart('\\'));
				if (null == sourceKey)
				{
					return null;
				}
			}
			else
				return null;

			// Values are written before any subkey is created, and passing the stored kind makes
			// each value keep its original registry type.
			foreach (var v in dump.Values)
			{
				sourceKey.SetValue(v.Name, v.Value, v.Kind);
			}
			foreach (var skdump in dump.SubKeys)
			{
				// Each subkey dump carries its own full name, so the recursive call locates its
				// key by that name rather than through sourceKey, and the key it returns is
				// discarded.
				RestoreKey(skdump);
			}
			// Only the top-level key is returned, still open; null means the hive was not
			// recognized or the key could not be created.
			return sourceKey;
		}
	}
}
