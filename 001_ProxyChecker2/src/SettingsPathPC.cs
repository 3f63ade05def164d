/*
 * Finds and creates the ProxyChecker settings folders through the Global.SettingsManager library,
 * keyed by product and major version. InitSettingsPath registers the product and version with the
 * SettingsLocationManager singleton. The GetLocation overloads narrow the path to a component and
 * an optional subcomponent, and CreateDirectories builds the folder chain from the app-data root
 * down.
 */
namespace ProxyChecker2
{
	using System.IO;
	using System.Windows.Forms;
	using Global.SettingsManager;
	using Enums = Global.SettingsManager.Enums;

	public static class SettingsPathPC
	{
		public static void InitSettingsPath()
		{
			Enums.Products product = Enums.Products.Common;
			int version = int.Parse(Application.ProductVersion[0].ToString());
			product = Enums.Products.ProxyChecker;
			SettingsLocationManager.Instance.Init(product, version);
		}

		public static string GetLocation()
		{
			return GetLocation(null);
		}

		public static string GetLocation(string subComponent)
		{
			return GetLocation(Enums.Components.Settings, subComponent);
		}

		public static string GetLocation(Enums.Components component, string subComponent)
		{
			Enums.Products product = Enums.Products.Common;
			int version = int.Parse(Application.ProductVersion[0].ToString());
			product = Enums.Products.ProxyChecker;
			// A null, empty or whitespace subComponent uses the overload without it, so
			// GetLocation() returns the Settings component folder itself.
			return !string.IsNullOrWhiteSpace(subComponent) ?
				SettingsLocation.GetSettingsLocation(product, version, component, subComponent) :
				SettingsLocation.GetSettingsLocation(product, version, component);
		}

		/// <summary>
		/// Creates the app-data root, the product folder, its version folder and the Settings
		/// folder, in that order, and leaves existing folders as they are.
		/// </summary>
		public static void CreateDirectories()
		{
			CreateDirectoryIfNotExists(SettingsLocation.AppDataFolder);
			int version = int.Parse(Application.ProductVersion[0].ToString());
			Enums.Products product = Enums.Products.ProxyChecker;
			CreateDirectoryIfNotExists(SettingsLocation.GetSettingsLocation(product));
			CreateDirectoryIfNotExists(SettingsLocation.GetSettingsLocation(product, version));
			CreateDirectoryIfNotExists(SettingsLocation.GetSettingsLocation(product, version, Enums.Components.Settings));
		}

		public static void CreateDirectoryIfNotExists(string path)
		{
			if (!Directory.Exists(path))
			{
				Directory.CreateDirectory(path);
			}
		}
	}
}
