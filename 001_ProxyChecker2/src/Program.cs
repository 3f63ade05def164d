/*
 * Starts the desktop proxy checker as a single-instance WinForms application. Main fixes culture,
 * shared product configuration and process environment variables from BuildInfo, reads the
 * -TestSystem switch, builds the dependency-injection host and then initializes settings,
 * connectivity checking and the colour theme. A named mutex stops a second copy from starting.
 * Main then shows the splash screen and calls PreInit, which installs the proxy provider factory,
 * the exception-logging handlers and other global services. Finally it runs the main component's
 * message loop.
 */
using System;
using System.Globalization;
using System.Windows.Forms;
using System.Reflection;
using DevExpress.Skins;
using Global.Config;
using BuildInfo = Global.Config.BuildInfo;
using Microsoft.Extensions.Hosting;
using System.Threading;
using Global.FileSystem;
using DevExpress.XtraEditors;
using CyneRex.ProductAuth;
using CyneRex.ProductAuth.Interfaces;
using System.Net;
using Microsoft.Extensions.DependencyInjection;
using CyneRex.PrivateUtils;
using Global.SpecialForms;
using Global;
using ThemeManager;
using NLog;
using ChilkatUtils;

namespace ProxyChecker2
{
    public static class Program
    {
        /// <summary>
        /// Shared by both exception handlers, which flush it after each entry.
        /// </summary>
        private static readonly Logger _log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Ссылка на страницу с информацией о ZenvalorProxyChecker
        /// </summary>
        public static readonly string URLPRODUCTPAGE = "http://www.checkerhub.example/" + BuildInfo.ProductUICulture + 
                                                       "/products/zennoproxychecker/";
        /// <summary>
        /// Ссылка на страницу с помощью по ZenvalorProxyChecker
        /// </summary>
        public static readonly string URLPRODUCTHELP = "http://wiki.checkerhub.example/doku.php?id=" + BuildInfo.ProductUICulture +
                                                       ":" + "proxychecker" + ":" + "about";
        /// <summary>
        /// Ссылка на страницу с новостями по ZenvalorProxyChecker
        /// </summary>
        public static readonly string URLPRODUCTBANNER = "http://www.checkerhub.example/" + BuildInfo.ProductUICulture +
                                                         "/upgradezpc.html";

        private static AProductAuthorization _productAuth;
        private static Mutex _syncObject = null;
        private const string SYNC_OBJECT_NAME = "{E663FA11-AE0D-480e-9FCA-4BE9B8CDB4E9}";
        private static string _keypair = string.Empty; //информация о текущей лицензии

        private static readonly string _version = Assembly.GetExecutingAssembly().GetName().Version.ToString();
        private static readonly object _checkAuthSyncObject = new object();

        /// <summary>
        /// Assigned once in Main before PreInit runs, and public so other code can reach the splash
        /// form.
        /// </summary>
        public static Splash SplashF = null;

        [STAThread]
        static void Main(string[] args)
        {

            // The same cultures are applied again in PreInit and exported below as process
            // environment variables.
            Thread.CurrentThread.CurrentCulture = new CultureInfo(BuildInfo.ProductCulture);
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(BuildInfo.ProductUICulture);
            CommonConfig.Instance = new CommonConfig()
            {
                ProductVersion = BuildInfo.ProductVersion,
                ProductLocale = BuildInfo.ProductLocale,
                ProductCulture = BuildInfo.ProductCulture,
                ProductUICulture = BuildInfo.ProductUICulture,
                ProductName = "ZenvalorProxyChecker",
                ProductVariant = BuildInfo.ProductVariant,
                ProductSuffix = BuildInfo.ProductSuffix,
                Manufacturer = BuildInfo.Manufacturer,
                BuildDate = BuildInfo.BuildDate,
                BuildId = BuildInfo.BuildId,
            };
            PrivateVariables.ProductLocale = BuildInfo.ProductLocale;
            PrivateVariables.BuildDate = BuildInfo.BuildDate;
            PrivateVariables.ProductVersion = BuildInfo.ProductVersion;
            Environment.SetEnvironmentVariable("ZLCurrentCulture", BuildInfo.ProductCulture, EnvironmentVariableTarget.Process);
            Environment.SetEnvironmentVariable("ZLCurrentUICulture", BuildInfo.ProductUICulture, EnvironmentVariableTarget.Process);
            Environment.SetEnvironmentVariable("ZLCurrentLocale", BuildInfo.ProductLocale, EnvironmentVariableTarget.Process);
            Application.EnableVisualStyles();
            SkinManager.EnableFormSkins();
            Application.SetCompatibleTextRenderingDefault(false);
            // The |= keeps whatever protocols are already enabled and adds TLS 1.1 and 1.2 to
            // them.
            ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

            CurrentDirectorySetter.SetProperCurrentDirectory();

            // Only an exact, case-sensitive "-TestSystem" sets test mode, and the loop stops at
            // the first match. The full args array still goes to Startup below.
            foreach (string arg in args)
            {
                if (arg.Equals("-TestSystem"))
                {
                    Global.Variables.IsTestSystem = true;
                    break;
                }
            }

            // If building or configuring the host throws, the error is only logged and startup
            // carries on, so Startup.Configure may never have run.
            try
            {
                Startup.Configure(new HostBuilder()
                     .ConfigureServices((hostingContext, services) =>
                     {
                         var start = new Startup(hostingContext.Configuration, args);
                         start.ConfigureServices(services);
                     })
                     .Build()
                     .Services);
            }
            catch (Exception ex)
            {
                _log.Error(ex, "ProxyChecker Initialize Error: HostBuilder ConfigureServices");
            }

            // This flag is set before the settings path and global settings are initialized.
            PrivateVariables.IsProxyChecker = true;
            SettingsPathPC.InitSettingsPath();
            GlobalSettings.Init(false);
            InternetConnectionState.InitConnectionChecker();
            Thread.Sleep(2000);

            // Anything other than the exact value "Dark", including a missing setting (which falls
            // back to "Light"), selects the light theme. The flag has to be set before
            // ZenvalorSkin.Init so the skin is built for the chosen theme.
            ThemeVariables.IsDarkMode = GlobalSettings.Settings.ReadSetting<string>("ProxyChecker2", "Style", "ColorTheme", "Light", false) == "Dark";
            ZenvalorSkin.Init();
            Thread.Sleep(2000);

            // The mutex is created already owned. If a mutex with this name exists, newMutex is
            // false and this copy shows an error and exits before any form is created. The static
            // field keeps the mutex referenced while the application runs.
            _syncObject = new Mutex(true, SYNC_OBJECT_NAME, out bool newMutex);
            if (newMutex == false)
            {
                XtraMessageBox.Show(Properties.ProxyChecker2StringResources.приложение_уже_запущено,
                    Properties.ProxyChecker2StringResources.ошибка, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            SplashF = new Splash(Properties.ProxyChecker2StringResources.инициализация_программы, true, new System.Drawing.Point(0, 0));
            Thread.Sleep(2000);

            // In test mode the splash keeps its initial text.
            if (!Global.Variables.IsTestSystem)
            {
                Splash.LoadingForm.Text = Properties.ProxyChecker2StringResources.загрузка_модулей;
            }
            PreInit();
            // Blocks until the main component's message loop ends. PreInit must already have run
            // so the factory and handlers are in place.
            Application.Run(new ProxyChecker2Component(false));           
        }

        public static void PreInit()
        {
            // The decorator singleton wraps a new ProxyProviderFactory and must be initialized
            // before the main component is created.
            Factories.ProxyProviderFactoryDecorator.Instance.Init(new Factories.ProxyProviderFactory());

            Thread.CurrentThread.CurrentCulture = new CultureInfo(BuildInfo.ProductCulture);
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(BuildInfo.ProductUICulture);
            SkinManager.EnableFormSkins();

            // The handlers are attached only here, so exceptions thrown earlier in Main do not
            // reach them.
            AppDomain.CurrentDomain.UnhandledException += CurrentDomainUnhandledException;
            Application.ThreadException += ApplicationThreadException;
            Global.UIVariables.SubscribeAssemblyResolve();
            CommonTypes.GcLohCleaner.Instance.Start();
            ChilkatAuth.Instance.Unlock();
        }

        /// <summary>
        /// Вылет программы от исключительной ситуации в основном потоке
        /// </summary>        
        static void ApplicationThreadException(object sender, System.Threading.ThreadExceptionEventArgs e)
        {
            // The handler only logs and flushes, so WinForms does not show its default error
            // dialog and the UI thread keeps running.
            _log.Error($"Application ThreadException \r\n {e.Exception.ToString()}");
            LogManager.Flush();
        }
        /// <summary>
        /// Вылет программы от исключительной ситуации в дочернем потоке
        /// </summary>        
        static void CurrentDomainUnhandledException(object Sender, UnhandledExceptionEventArgs e)
        {           
            // The full exception text, including the stack trace, is logged at Fatal level. The
            // flush lets the entry reach its target before the runtime ends the process.
            _log.Fatal($"CurrentDomain UnhandledException \r\n {e.ExceptionObject.ToString()}");
            LogManager.Flush();
        }
    }
}
