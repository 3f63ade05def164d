// The one buildable copy of 005's InstResources.ResourcesProvider: the file that holds it there
// (005_InstInterface/src/InstResources/CasperTheFriendlyGhost.cs) also holds COM interop classes
// that don't compile. The body is 005's.
using System;
using System.IO;
using System.Reflection;
using System.Resources;

namespace InstResources
{
	public class ResourcesProvider
	{
		/// <summary>
		/// Returns null when the resource is missing, is not a byte array, or the lookup throws, so
		/// callers must check for null.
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
		/// Reads from the manifest by its full resource name; any failure comes back as null rather
		/// than an exception.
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
		/// Looks up the "resources" resource set inside this same assembly.
		/// </summary>
		private static readonly ResourceManager manager = new ResourceManager("resources", typeof(ResourcesProvider).Assembly);
	}
}
