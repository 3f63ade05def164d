/*
 * Wraps the shared user-storage singleton and reports the outcome of most operations through the
 * matching ...Done callback property rather than a return value, with all work done on the calling
 * thread. Init must run before any other method, because it fetches the storage instance that
 * every later call and the Initialized check rely on. CreateHardwareFile produces the Base64
 * hardware file that GetAvailableSales takes. GetAvailableSales yields SaleHardwareAccessibility
 * items that GetLicenses then consumes. Storage errors travel as ErrCode values to the callbacks,
 * while CreateHardwareFile logs its failures and passes an empty string instead.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;
using InstGlobal.UserAuth;
using InstInterface;
using DotNet4Replacement;
using System.Threading;

namespace SupportLib
{
    /// <summary>
    /// Содержит базовые операции по работе с пользовательскими данными
    /// </summary>
    public class UserOperations
    {
        /// <summary>
        /// Функции, непосредственно работающие с хранилищем пользователей
        /// </summary>
        private UserAreaFunctions userFunctions;
        /// <summary>
        /// Search pattern for the tool's output; CreateHardwareFile deletes every match before
        /// starting the tool and then waits for a new match, so a leftover file is not taken as
        /// fresh output.
        /// </summary>
        const string hidgenResultFileName = "*.siq";

        #region Делегаты и события
        /// <summary>
        /// Функция обратного вызова при получении данных пользователя
        /// </summary>
        public DotNet4Replacement.Action<User, ErrCode> GetUserDone { get; set; }
        
        /// <summary>
        /// Функция обратного вызова при добавлении тестовой подписки пользователю
        /// </summary>
        public DotNet4Replacement.Action<User, bool, ErrCode> AddDemoSaleDone { get; set; }

        /// <summary>
        /// Функция обратного вызова при создании файла оборудования
        /// </summary>
        public System.Action<string> CreateHardwareFileDone { get; set; }
        
        /// <summary>
        /// Функция обратного вызова при получении доступных аренд пользователя
        /// </summary>
        public DotNet4Replacement.Action<List<SaleHardwareAccessibility>, ErrCode> GetAvailableSalesDone { get; set; }
        
        /// <summary>
        /// Функция обратного вызова при получении лицензий на работу для выбранной аренды
        /// </summary>
        public DotNet4Replacement.Action<License, ErrCode> GetLicensesDone { get; set; }

        /// <summary>
        /// Receives only the key string from GetProxifierLicenseKey, with no error code.
        /// </summary>
        public System.Action<string> GetProxifierLicenseKeyDone { get; set; }
        #endregion

        #region Свойства
        /// <summary>
        /// Was this object initialized correctly
        /// </summary>
        public bool Initialized
        {
            get
            {
                // False before Init has run, and also false while the storage instance reports
                // itself uninitialized.
                return userFunctions != null && userFunctions.Initialized;
            }
        }
        #endregion

        #region Конструкторы
        /// <summary>
        /// Конструктор по умолчанию
        /// </summary>
        public UserOperations() { }
        #endregion

        #region Методы
        /// <summary>
        /// Инициализация работы хранилища пользоватеелй
        /// </summary>
        public void Init()
        {
            // Takes the singleton, so every UserOperations object works against the same storage.
            userFunctions = UserAreaFunctions.Instance;
            // Set on the shared instance, so this value affects every user of that singleton.
            userFunctions.NameOfUsing = "ProxyCheckerDemo";
        }

        /// <summary>
        /// Получить данные пользователя
        /// </summary>
        public void GetUser(User user)
        {
            string visibleLogin;
            string login;
            ErrCode errorCode;
            // The found flag gates only the login updates; errorCode is still passed to the
            // callback when the user is not found.
            if (userFunctions.IsUserExists(user.Login, user.PasswordHash, out login, out visibleLogin, out errorCode))
            {
                // For users without the club flag, a stored visible login that differs from the
                // entered one causes the login to be replaced by the NewUserString template filled
                // with the internal login.
                if (!user.IsZenvalorClub && visibleLogin != user.Login)
                {
                    user.Login = string.Format(Locales.NewUserString, login);
                }
                // A null visible login leaves the existing VisibleLogin untouched.
                if (visibleLogin != null)
                    user.VisibleLogin = visibleLogin;
            }
            
            // Fires on failure as well, so handlers must check errorCode before trusting the user
            // fields.
            if (GetUserDone != null)
                GetUserDone(user, errorCode);
        }

        /// <summary>
        /// Определить видимый логин пользователя
        /// </summary>
        public ErrCode ResolveUserLogin(User user)
        {
            ErrCode errorCode;
            // A null answer falls back to the login itself, e.g. login "abc" with no match gives
            // VisibleLogin "abc"; the error code is returned to the caller, not sent to a
            // callback.
            user.VisibleLogin = userFunctions.ResolveUserLogin(user.Login, out errorCode) ?? user.Login;
            return errorCode;
        }

        /// <summary>
        /// Зарегистрировать нового пользователя ZenvalorTest
        /// </summary>
        public void RegisterDemoUser(User user, string locale)
        {
            // The internal login is a hash of the entered login, the locale and a fixed suffix.
            string login = Utils.HashString(user.Login + locale + "Fenbezo");
            string resolvedLogin;
            string visibleLogin;
            string newPassword;
            ErrCode errorCode;

            // The storage generates the password; it reaches the user object only if registration
            // succeeds.
            newPassword = userFunctions.RegisterDemoUser(user.Login, locale, login, out resolvedLogin, out visibleLogin, out errorCode);
            
            if (errorCode == ErrCode.None)
            {
                // Same replacement rule as GetUser, but without the club-flag check.
                if (visibleLogin != user.Login)
                    user.Login = string.Format(Locales.NewUserString, resolvedLogin);
                user.Password = newPassword;
                user.VisibleLogin = visibleLogin;
            }

            // On failure the user object is passed back unchanged together with the error code.
            if (GetUserDone != null)
                GetUserDone(user, errorCode);
        }
        
        /// <summary>
        /// Добавляет демонстрационную аренду выбранному пользователю
        /// </summary>
        public void AddDemoSaleForUser(User user, string locale, string productTypeId)
        {
            ErrCode errorCode;
            bool sale = userFunctions.AddDemoSale(user.Login, user.PasswordHash, locale, productTypeId, out errorCode);
            // The boolean result and error code go straight to the callback.
            AddDemoSaleDone(user, sale, errorCode);
        }

        /// <summary>
        /// Создать файл оборудования, запуская утилиту HidGen
        /// </summary>
        public void CreateHardwareFile(string hidgenPath)
        {
            // Stays empty unless the output file is actually read, so every failure reaches the
            // callback as an empty string.
            string result = "";
            Process hidGenProcess = null;
            try
            {
                string directory = Path.GetDirectoryName(hidgenPath);
                List<string> files = new List<string> (Directory.GetFiles(directory, hidgenResultFileName));
                foreach(string f in files)
                    File.Delete(f);
                // The working directory is the tool's own folder, which is where the output is
                // polled for.
                var processInfo = new ProcessStartInfo(hidgenPath);
                processInfo.WorkingDirectory = directory;
                processInfo.WindowStyle = ProcessWindowStyle.Hidden;
                hidGenProcess = Process.Start(processInfo);
                Logger.Write(Locales.StartedLogString + hidgenPath);
                Logger.Write(Locales.WaitingForHardwareFile + directory);
                string filePath = "";
                // Polls once per second for up to 300 attempts, about five minutes, and takes the
                // first path GetFiles returns.
                for (int i = 0; i < 300; i++)
                {
                    Thread.Sleep(1000);
                    List<string> dir = new List<string>(Directory.GetFiles(directory, hidgenResultFileName));
                    if (dir.Count > 0)
                    {
                        filePath = dir[0];
                        break;
                    }
                }
                // On timeout, a still-running process is killed, with a failed kill only logged,
                // and then an exception is thrown and caught by the outer handler.
                if (filePath == "")
                {
                    if (hidGenProcess != null)
                    {
                        try
                        {
                            if (!hidGenProcess.HasExited)
                            {
                                hidGenProcess.Kill();
                                Logger.Write(Locales.HidGenKillLogString);
                            }
                        }
                        catch (Exception e)
                        {
                            Logger.WriteE(Locales.HidgenDidntCompileError + e);
                        }
                    }
                    throw new Exception(Locales.TimeOutErrorString);
                }
                else
                {
                    var bytes = File.ReadAllBytes(filePath);
                    // The callback receives the file content as Base64 text, not a path.
                    result = Convert.ToBase64String(bytes);
                }
            }
            catch (Exception e)
            {
                // Every error, the timeout included, ends here and is logged rather than rethrown.
                Logger.WriteE(Locales.HardwareFileErrorString + e);
            }
            if(CreateHardwareFileDone != null)
                CreateHardwareFileDone(result);
        }

        /// <summary>
        /// Получает аренды, доступные для текущего пользователя и текущего оборудования
        /// </summary>
        public void GetAvailableSales(User user, ProductDescription product, string base64HidFile)
        {
            ErrCode errorCode;
            List<SaleHardwareAccessibility> result;

            errorCode = ErrCode.None;
            
            // Starts as an empty list, so each early return below reports no sales alongside the
            // error code.
            result = new List<SaleHardwareAccessibility>();
            try
            {
                // Returning from inside try still runs the finally block, so the callback receives
                // the empty list and this error.
                List<SaleDescription> sales = userFunctions.GetSalesForUser(user.Login, user.PasswordHash, product, out errorCode);
                if (errorCode != ErrCode.None)
                    return;
                Dictionary<SaleDescription, HardwareDescription> saleHardwareDict = new Dictionary<SaleDescription, HardwareDescription>();
                foreach (SaleDescription sale in sales)
                {
                    HardwareDescription hardware;
                    // The hardware is looked up per sale using the Base64 file; one failure
                    // abandons the whole lookup, including sales already processed.
                    hardware = userFunctions.GetHardware(user.Login, user.PasswordHash, sale, base64HidFile, out errorCode);
                    
                    if (errorCode != ErrCode.None)
                        return;
                    // A sale appearing twice would make Add throw; the finally block still reports
                    // the empty list before the exception leaves the method.
                    saleHardwareDict.Add(sale, hardware);
                }
                List<SaleHardwareAccessibility> saleHardwareAccess = new List<SaleHardwareAccessibility>();
                foreach (KeyValuePair<SaleDescription, HardwareDescription> saleHardware in saleHardwareDict)
                    saleHardwareAccess.Add(new SaleHardwareAccessibility() { User = user, Sale = saleHardware.Key, Hardware = saleHardware.Value});
                // DefineOperations runs on each pair first, so IsAvailable is computed before
                // filtering and only available pairs reach the callback.
                saleHardwareAccess.ForEach(item => item.DefineOperations());
                result = saleHardwareAccess.FindAll(item => item.IsAvailable);
            }
            finally
            {
                if (GetAvailableSalesDone != null)
                    GetAvailableSalesDone(result, errorCode);
            }
        }

        /// <summary>
        /// Получить лицензии на работу для выбранной аренды
        /// </summary>
        public void GetLicenses(User user, ProductDescription product, SaleHardwareAccessibility accessibility)
        {
            ErrCode errorCode;
            License license;

            errorCode = ErrCode.None;
            
            license = null;
            try
            {
                // Operations must succeed before licenses are requested; otherwise the
                // accessibility object's ErrorCode is reported together with a null license.
                if (accessibility.ExecuteOperations())
                {
                    // The product version is stored on the accessibility object before the license
                    // request that follows.
                    accessibility.ProductVersion = product.Version;
                    license = (License)accessibility.GetLicensesForThisAccessibility();
                    // A non-null license keeps errorCode at None; the return still passes through
                    // finally, so the callback fires exactly once on every path.
                    if (license == null)
                        errorCode = accessibility.ErrorCode;
                    return;
                }
                errorCode = accessibility.ErrorCode;
            }
            finally
            {
                if (GetLicensesDone != null)
                    GetLicensesDone(license, errorCode);
            }
        }

        /// <summary>
        /// Получить лицензию для продуктов
        /// </summary>
        public void GetProxifierLicenseKey(User user, SaleDescription sale)
        {
            string productLicenseKey;
            // No error code is available here; whatever string the storage returns is handed to
            // the callback.
            productLicenseKey = userFunctions.GetProxifierLicenseKey(user.Login, user.PasswordHash, sale);
            if(GetProxifierLicenseKeyDone != null)
                GetProxifierLicenseKeyDone(productLicenseKey);
        }
        #endregion
    }
}
