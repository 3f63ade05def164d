using Microsoft.Win32;
using InstInterface;

namespace InstGlobal.UserAuth
{
    /// <summary>
    /// Keeps a signed-in account for the next run, per product: its login and password hash as
    /// values of the product's key (HKCU\AppRegPath\Manufacturer\Locale\Name). A typed password
    /// is never stored.
    /// </summary>
    public static class UserAuthInfo
    {
        public static User GetAuthInfoFromRegistry(string manufacturer, string locale, string name)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(KeyPath(manufacturer, locale, name)))
            {
                if (key == null || key.GetValue("Login") == null) return null;
                return new User
                {
                    Login = (string)key.GetValue("Login"),
                    VisibleLogin = (string)key.GetValue("VisibleLogin"),
                    PasswordHash = (string)key.GetValue("PasswordHash")
                };
            }
        }

        public static void StoreAuthInfoToRegistry(string manufacturer, string locale, string name, User user)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(KeyPath(manufacturer, locale, name)))
            {
                key.SetValue("Login", user.Login ?? string.Empty);
                key.SetValue("VisibleLogin", user.VisibleLogin ?? user.Login ?? string.Empty);
                key.SetValue("PasswordHash", user.PasswordHash ?? string.Empty);
            }
        }

        private static string KeyPath(string manufacturer, string locale, string name)
        {
            return string.Concat(InstallerConst.AppRegPath, manufacturer, InstallerConst.RegPathN, locale, InstallerConst.RegPathN, name);
        }
    }
}
