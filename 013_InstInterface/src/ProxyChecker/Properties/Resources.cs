/*
 * Serves byte arrays stored in this assembly's embedded resources through static accessors that
 * all share one lazily created ResourceManager. The resource names are not written out: each
 * accessor gets its name from GetString with a fixed integer offset, then looks it up with the
 * shared resourceCulture. The Culture setter changes that field, so it applies to every lookup
 * made afterwards. GetBytesByName rewrites a caller's name with two string replacements before the
 * lookup and returns an empty array if anything throws.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
namespace ProxyChecker.Properties
{
	[global::System.CodeDom.Compiler.GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0"), global::System.Diagnostics.DebuggerNonUserCode]
	internal partial class Resources
	{
		/// <summary>
		/// Stays null until the first read of ResourceManager, then is reused by every accessor.
		/// </summary>
		private static global::System.Resources.ResourceManager resourceMan;
		/// <summary>
		/// Null until set through Culture; a null culture makes GetObject use the current UI
		/// culture.
		/// </summary>
		private static global::System.Globalization.CultureInfo resourceCulture;
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal Resources()
		{
			// Runs first, so the call on the next line, which receives this instance, comes after
			// it.
			InitializeRuntime();
			boNDOSsPKHBlvNsf3c(this);
		}

		[global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Advanced)]
		internal static global::System.Resources.ResourceManager ResourceManager
		{
			[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				if (object.ReferenceEquals(resourceMan, null))
				{
					// The lookup searches the manifest resources of the assembly that defines
					// Resources, under this base name.
					resourceMan = new global::System.Resources.ResourceManager("G3gPgju8Q192wpQYMj.On5OnRxTr3a6lQ925N", typeof(Resources).Assembly);
				}
				return resourceMan;
			}
		}

		[global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Advanced)]
		internal static global::System.Globalization.CultureInfo Culture
		{
			[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return resourceCulture;
			}
			[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				// Takes effect on the next lookup, since the accessors read the field on every
				// call and the manager is not rebuilt.
				resourceCulture = value;
			}
		}

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static byte[] ResourceData1()
		{
			// GetObject returns null for a missing name, so this returns null rather than
			// throwing; a resource that is not a byte array throws InvalidCastException.
			return (byte[])GetResourceObject(GetResourceManager(), GetString(0), resourceCulture);
		}

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static byte[] ResourceData2()
		{
			// Same lookup as the helper route, written as a direct cast and call.
			return (byte[])((global::System.Resources.ResourceManager)GetResourceManager()).GetObject((string)GetString(46), resourceCulture);
		}

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static byte[] ResourceData3()
		{
			return (byte[])GetResourceObject(GetResourceManager(), GetString(106), resourceCulture);
		}

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static byte[] ResourceData4()
		{
			return (byte[])((global::System.Resources.ResourceManager)GetResourceManager()).GetObject((string)GetString(170), resourceCulture);
		}

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static byte[] ResourceData5()
		{
			return (byte[])GetResourceObject(GetResourceManager(), GetString(218), resourceCulture);
		}

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static byte[] ResourceData6()
		{
			// Reads the property directly rather than through GetResourceManager; the result is
			// the same.
			return (byte[])GetResourceObject(ResourceManager, GetString(278), resourceCulture);
		}

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static byte[] ResourceData7()
		{
			return (byte[])ResourceManager.GetObject((string)GetString(332), resourceCulture);
		}

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static byte[] ResourceData8()
		{
			return (byte[])GetResourceObject(GetResourceManager(), GetString(390), resourceCulture);
		}

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static byte[] ResourceData9()
		{
			return (byte[])GetResourceObject(GetResourceManager(), GetString(452), resourceCulture);
		}

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static byte[] GetBytesByName(string name)
		{
			try
			{
				// The name first has every occurrence of GetString(510) removed, then
				// GetString(522) is replaced by GetString(528). A null name throws inside the try
				// and yields an empty array, but a name with no matching resource returns null.
				return (byte[])GetResourceObject(GetResourceManager(), ReplaceText(name.Replace((string)GetString(510), string.Empty), GetString(522), GetString(528)), resourceCulture);
			}
			catch (Exception)
			{
				// Callers cannot tell a failed lookup from an empty resource.
				return new byte[0];
			}
		}

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void InitializeRuntime()
		{
			// Static, so it may run again with each new Resources instance.
			kkF2D6YlL5QcKs564V.bAXgK38xc3P5XOMitY.surfyW9z3GIWl();
		}

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool AlwaysTrue()
		{
			// Takes no input and returns a fixed value.
			return true;
		}

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool AlwaysFalse()
		{
			return false;
		}

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetResourceManager()
		{
			// Typed as object, so every caller casts it back to ResourceManager.
			return ResourceManager;
		}

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetString(int offset)
		{
			// The offset is passed through unchanged; callers cast the result to string, so a
			// non-string result throws at the cast.
			return hlo7JA0Oj2AxCCBT3Z.Y68011mco9vLs3Tiua.iibfEjbpT2(offset);
		}

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetResourceObject(object manager, object name, object culture)
		{
			// Each argument is cast back; a wrong type throws InvalidCastException.
			return ((global::System.Resources.ResourceManager)manager).GetObject((string)name, (global::System.Globalization.CultureInfo)culture);
		}

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object ReplaceText(object text, object oldValue, object newValue)
		{
			// string.Replace throws on a null or empty oldValue; in GetBytesByName that exception
			// is caught and turned into an empty array.
			return ((string)text).Replace((string)oldValue, (string)newValue);
		}
	}
}
