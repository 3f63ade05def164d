/*
 * Reads data embedded in the assembly and declares COM-imported classes for a scripting runtime.
 * ResourcesProvider offers two independent lookups: one by key inside a resource set named
 * "resources", and one by manifest resource name for a raw stream. Both methods return null
 * instead of throwing. The IWshRuntimeLibrary classes have no managed bodies; the runtime forwards
 * each call to the COM object by dispatch id.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Web;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Security;
using System.Management;
using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.Zip;
using IWshRuntimeLibrary;
using InstInterface;
using InstInterface.InstallerActions;
using InstInterface.Requirements;
using Instructions;
using InstResources;
using Microsoft.Win32;

namespace InstResources
{
	[ComVisible(true)]
	public class ResourcesProvider
	{
		/// <summary>
		/// Returns null in three cases: the key is absent, which makes GetObject return null and
		/// the cast keep it, the resource set cannot be loaded, or the stored object is not a byte
		/// array, where the failing cast is caught.
		/// </summary>
		public static byte[] GetResource(string name)
		{
			byte[] result;
			try
			{
				object @object = ResourcesProvider.manager.GetObject(name);
				result = (byte[])@object;
			}
			catch (Exception)
			{
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Name must be the full manifest resource name; if nothing matches,
		/// GetManifestResourceStream returns null, and any exception also yields null. The caller
		/// owns and must dispose the returned stream.
		/// </summary>
		public static Stream GetStream(string name)
		{
			Stream result;
			try
			{
				Assembly executingAssembly = typeof(ResourcesProvider).Assembly;
				result = executingAssembly.GetManifestResourceStream(name);
			}
			catch (Exception)
			{
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Created once, during type initialization, and shared by all GetResource calls.
		/// </summary>
		private static readonly ResourceManager manager = new ResourceManager("resources", typeof(ResourcesProvider).Assembly);
	}
}

namespace IWshRuntimeLibrary
{
	[ComImport]
	[ClassInterface(ClassInterfaceType.None)]
	[DefaultMember("Path")]
	[ComVisible(true)]
	[Guid("C7C3F5B5-88A3-11D0-ABCB-00A0C90FFFC0")]
	public class FileClass : IFile, File
	{
		/// <summary>
		/// DispId gives the COM dispatch id; the extern method with runtime-implemented code has no
		/// managed body and is routed to the COM object. OverWriteFiles defaults to true when
		/// omitted.
		/// </summary>
		[DispId(1202)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		public virtual extern void Copy([MarshalAs(UnmanagedType.BStr)] [In] string Destination, [In] [DefaultParameterValue(true)] [Optional] bool OverWriteFiles);

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		[DispId(1200)]
		public virtual extern void Delete([In] [DefaultParameterValue(false)] [Optional] bool Force);

		[DispId(1204)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		public virtual extern void Move([In] [MarshalAs(UnmanagedType.BStr)] string Destination);

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		[DispId(1100)]
		[return: MarshalAs(UnmanagedType.Interface)]
		public virtual extern TextStream OpenAsTextStream([In] [DefaultParameterValue(IWshRuntimeLibrary.IOMode.ForReading)] [Optional] IOMode IOMode, [In] [DefaultParameterValue(Tristate.TristateFalse)] [Optional] Tristate Format);
	}

	[ComImport]
	[ClassInterface(ClassInterfaceType.None)]
	[Guid("C7C3F5B2-88A3-11D0-ABCB-00A0C90FFFC0")]
	[ComVisible(true)]
	public class DrivesClass : IDriveCollection, Drives, IEnumerable
	{
		/// <summary>
		/// Dispatch id -4 is the standard COM id for the new-enumerator member; the custom
		/// marshaler wraps the COM enumerator as an IEnumerator so foreach works over the drives.
		/// </summary>
		[DispId(-4)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		[return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[TypeLibFunc((short)65)]
		public virtual extern IEnumerator GetEnumerator();
	}
}
