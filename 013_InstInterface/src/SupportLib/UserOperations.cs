/*
 * Wraps a user-area service object and exposes user lookup, demo registration, hardware-file
 * creation, sale listing and license retrieval. Most methods do their work synchronously and
 * report the outcome through a matching callback property instead of returning it;
 * ResolveUserLogin is the exception. Init must run before any operation, because every method
 * reads the service field. A typical sequence resolves or registers a user, builds a base64
 * hardware file, passes it to GetAvailableSales, and then passes one returned accessibility to
 * GetLicenses.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.IO;

using Stuff;
using Stuff.Common;
using Stuff.Common.Interface;
using InstInterface;
using InstGlobal;
using InstGlobal.UserAuth;
using InstGlobal.SiteOperation;

namespace SupportLib
{
    public class UserOperations
    {
        /// <summary>
        /// Stays null until Init runs, so calling any operation earlier throws a
        /// NullReferenceException.
        /// </summary>
        private UserAreaFunctions ua = null;

        public bool Initialized
        {
            get
            {
                // True only after Init has run and the service reports that it is ready.
                return ua != null && ua.Initialized;
            }
        }
        
        /// <summary>
        /// Completion callbacks, each fired at the end of its method; all are null-checked except
        /// AddDemoSaleDone.
        /// </summary>
        public DotNet4Replacement.Action<User, ErrCode> GetUserDone { get; set; }
        public DotNet4Replacement.Action<User, bool, ErrCode> AddDemoSaleDone { get; set; }
        public System.Action<string> CreateHardwareFileDone { get; set; }
        public DotNet4Replacement.Action<List<SaleHardwareAccessibility>, ErrCode> GetAvailableSalesDone { get; set; }
        public DotNet4Replacement.Action<License, ErrCode> GetLicensesDone { get; set; }
        public System.Action<string> GetProxifierLicenseKeyDone { get; set; }

        public void Init()
        {
            ua = UserAreaFunctions.Instance;
            ua.NameOfUsing = "ZenvalorProxyCheckDemo";
        }

        public void GetUser(User user)
        {
            string sub, visible;
            ErrCode errszcode;

            // The login values are applied only when the lookup succeeds, but errszcode reaches
            // the callback in every case.
            if (ua.IsUserExists(user.Login, user.PasswordHash, out sub, out visible, out errszcode))
            {
                // When the visible login equals the one sent and the user is not a club member,
                // the login is rebuilt from sub; for example, sub "123" gives "sb123".
                if (!user.IsZenvalorClub && visible == user.Login)
                    user.Login = String.Format("sb{0}", sub);

                if (visible != null)
                    user.VisibleLogin = visible;
            }

            if (GetUserDone != null)
                GetUserDone(user, errszcode);
        }

        public ErrCode ResolveUserLogin(User user)
        {
            ErrCode err;
            // Falls back to the login itself when the service returns null, so VisibleLogin never
            // becomes null here.
            user.VisibleLogin = ua.ResolveUserLogin(user.Login, out err) ?? user.Login;
            return err;
        }

        public void RegisterDemoUser(User user, string locale)
        {
            string sn, visible;
            ErrCode err;

            // The hash depends only on the login, the locale and a fixed suffix, so repeating a
            // registration with the same inputs yields the same value.
            string pass = Utils.HashString(user.Login + locale + "True_DEMO");
            string rawpass = ua.RegisterDemoUser(user.Login, locale, pass, out sn, out visible, out err);
            // On error the user is left unchanged but is still reported to GetUserDone.
            if (err == ErrCode.None)
            {
                if (visible == user.Login)
                    user.Login = String.Format("sb{0}", sn);

                user.Password = rawpass;
                user.VisibleLogin = visible;
            }

            if (GetUserDone != null)
                GetUserDone(user, err);
        }

        public void AddDemoSaleForUser(User user, string locale, string productTypeId)
        {
            ErrCode err;
            bool ok = ua.AddDemoSale(user.Login, user.PasswordHash, locale, productTypeId, out err);

            // Called without a null check, so an unset AddDemoSaleDone throws after the sale has
            // been added.
            AddDemoSaleDone(user, ok, err);
        }

        public void CreateHardwareFile(string hidgenPath)
        {
            // Stays empty on any failure, and the callback then receives an empty string.
            string base64HidFile = "";

            try
            {
                string workDir = Path.GetDirectoryName(hidgenPath);

                // Old .hid files are deleted first so that polling can only find a file produced
                // by this run.
                foreach (string file in new List<string>(Directory.GetFiles(workDir, "*.hid")))
                    File.Delete(file);

                ProcessStartInfo psi = new ProcessStartInfo(hidgenPath) { WorkingDirectory = workDir };
                psi.WindowStyle = ProcessWindowStyle.Hidden;

                Process process = Process.Start(psi);

                Logger.Write("hidgen: " + hidgenPath);
                Logger.Write("hidgen workdir: " + workDir);

                string tmphid = "";

                // Polls once a second up to 300 times, about five minutes, and takes the first
                // .hid file found.
                for (int i = 0, count = 300; i < count; i++)
                {
                    Thread.Sleep(1000);
                    List<string> tmp = new List<string>(Directory.GetFiles(workDir, "*.hid"));

                    if (tmp.Count > 0)
                    {
                        tmphid = tmp[0];
                        break;
                    }
                }

                // On timeout the generator is killed if it is still running, then the thrown
                // exception is logged by the outer catch.
                if (tmphid == "")
                {
                    if (process != null)
                    {
                        try
                        {
                            if (!process.HasExited)
                            {
                                process.Kill();
                                Logger.Write("hidgen killed");
                            }
                        }
                        catch (Exception ex)
                        {
                            Logger.WriteE("Killing hidgen" + ex);
                        }
                    }

                    throw new Exception("hid has not been created");
                }
                
                base64HidFile = Convert.ToBase64String(File.ReadAllBytes(tmphid));
            }
            catch (Exception ex)
            {
                Logger.WriteE("Creating Hardware" + ex);
            }

            if (CreateHardwareFileDone != null)
                CreateHardwareFileDone(base64HidFile);
        }

        public void GetAvailableSales(User user, ProductDescription product, string base64HidFile)
        {
            ErrCode err;
            List<SaleHardwareAccessibility> result;

            // Preset so that the finally block reports an empty list if an early call throws.
            err = ErrCode.None;
            result = new List<SaleHardwareAccessibility>();

            try
            {
                List<SaleDescription> sales = ua.GetSalesForUser(user.Login, user.PasswordHash, product, out err);

                // An early return still passes through finally, so the callback gets the empty
                // list and the error.
                if (err != ErrCode.None)
                    return;

                Dictionary<SaleDescription, HardwareDescription> prepare = new Dictionary<SaleDescription, HardwareDescription>();

                foreach (SaleDescription sale in sales)
                {
                    // One hardware query per sale; the first failure abandons all results
                    // collected so far.
                    HardwareDescription hd = ua.GetHardware(user.Login, user.PasswordHash, sale, base64HidFile, out err);

                    if (err != ErrCode.None)
                        return;

                    // A duplicate sale key makes Add throw, and the callback then gets the empty
                    // list with the last error code.
                    prepare.Add(sale, hd);
                }

                List<SaleHardwareAccessibility> tmp = new List<SaleHardwareAccessibility>();

                foreach (KeyValuePair<SaleDescription, HardwareDescription> pair in prepare)
                    tmp.Add(new SaleHardwareAccessibility() { User = user, Sale = pair.Key, Hardware = pair.Value });

                // Every item runs DefineOperations before the filter reads IsAvailable.
                tmp.ForEach(item => item.DefineOperations());
                result = tmp.FindAll(item => item.IsAvailable);
            }
            finally
            {
                if (GetAvailableSalesDone != null)
                    GetAvailableSalesDone(result, err);
            }
        }

        public void GetLicenses(User user, ProductDescription product, SaleHardwareAccessibility accessibility)
        {
            License lic;
            ErrCode err;

            // With these defaults, an exception before assignment reports a null license and no
            // error code.
            lic = null;
            err = ErrCode.None;

            try
            {
                // When the operations fail, the accessibility's own error code is reported
                // together with a null license.
                if (!accessibility.ExecuteOperations())
                {
                    err = accessibility.ErrorCode;
                    return;
                }

                accessibility.ProductVersion = product.Version;

                // A result that is not a License becomes null, so the accessibility's error code
                // is reported instead.
                lic = accessibility.GetLicensesForThisAccessibility() as License;
                if (lic != null)
                    return;
                
                err = accessibility.ErrorCode;
            }
            finally
            {
                if (GetLicensesDone != null)
                    GetLicensesDone(lic, err);
            }
        }

        public void GetProxifierLicenseKey(User user, SaleDescription sale)
        {
            // The callback receives only the key string and no error code.
            string res = ua.GetProxifierLicenseKey(user.Login, user.PasswordHash, sale);

            if (GetProxifierLicenseKeyDone != null)
                GetProxifierLicenseKeyDone(res);
        }
    }
}
