/*
 * Wraps the shared UserAreaFunctions instance to look up and register users, add demo sales,
 * produce a hardware file and fetch sales, licenses and license keys. Each operation reports its
 * result through a callback property rather than a return value; ResolveUserLogin is the exception
 * and returns its error code. Init must run first, because every other method dereferences the
 * captured instance. The base64 string CreateHardwareFile reports has the same form as the
 * base64HidFile that GetAvailableSales takes, and GetLicenses consumes a SaleHardwareAccessibility
 * like those GetAvailableSales reports. Callbacks run synchronously before the method returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.IO;
using System.Threading;
using InstInterface;
using InstGlobal.UserAuth;

namespace SupportLib
{
	public class UserOperations
	{
		/// <summary>
		/// Stays null until Init runs, so calling any operation before Init throws a
		/// NullReferenceException.
		/// </summary>
		private UserAreaFunctions userAreaFunctions;

        public DotNet4Replacement.Action<User, ErrCode> GetUserDone { get; set; }
        public DotNet4Replacement.Action<User, bool, ErrCode> AddDemoSaleDone { get; set; }
        public Action<string> CreateHardwareFileDone { get; set; }
        public DotNet4Replacement.Action<List<SaleHardwareAccessibility>, ErrCode> GetAvailableSalesDone { get; set; }
        public DotNet4Replacement.Action<InstInterface.License, ErrCode> GetLicensesDone { get; set; }
        public Action<string> GetProxifierLicenseKeyDone { get; set; }

		/// <summary>
		/// True only after Init has run and the shared instance reports itself initialized.
		/// </summary>
		public bool Initialized { get { return userAreaFunctions != null && userAreaFunctions.Initialized; } }

		public void Init()
		{
			// Takes the singleton, so every UserOperations object shares the same instance and the
			// NameOfUsing value set next.
			this.userAreaFunctions = UserAreaFunctions.Instance;
			this.userAreaFunctions.NameOfUsing = "Watchdog";
		}

        public void GetUser(User user)
		{
            ErrCode error = ErrCode.None;
            string visibleLogin;
            string password;
            // Checks the login and password hash and, on success, also returns the login and
            // visible login the user area knows for this user.
            bool result = this.userAreaFunctions.IsUserExists(user.Login, user.PasswordHash, out password, out visibleLogin, out error);

            if (result)
			{
				if (!user.IsZenvalorClub && user.Login != visibleLogin)
				{
					user.Login = string.Format("{0}", password);
				}

				// A null visible login keeps the User's existing VisibleLogin instead of clearing
				// it.
				if (visibleLogin != null)
				{
					user.VisibleLogin = visibleLogin;
				}
			}

            // The callback fires whether or not the user exists, so subscribers must inspect the
            // error code.
            if (GetUserDone != null)
            {
                GetUserDone(user, error);
            }
		}

        public ErrCode ResolveUserLogin(User user)
        {
            ErrCode error;

            // Falls back to the current Login when the lookup returns null; the error is returned
            // either way.
            user.VisibleLogin = this.userAreaFunctions.ResolveUserLogin(user.Login, out error) ?? user.Login;
            return error;
        }

        public void RegisterDemoUser(User user, string locale)
		{
            string visibleLogin;
            string login;
            ErrCode error;

            // Derives the demo password by hashing the login, locale and a fixed suffix, so the
            // same login and locale always give the same hash.
            string password = Utils.HashString(user.Login + locale + ";s2ja$D");
            string pass = this.userAreaFunctions.RegisterDemoUser(user.Login, locale, password, out login, out visibleLogin, out error);

            // The User is changed only on success; on failure it reaches the callback unchanged
            // along with the error.
            if (error == ErrCode.None)
            {
                if (visibleLogin != user.Login)
                {
                    user.Login = string.Format("{0}", login);
                }

                user.Password = pass;
                user.VisibleLogin = visibleLogin;
            }

            if (this.GetUserDone != null)
            {
                this.GetUserDone(user, error);
            }
		}

        public void AddDemoSaleForUser(User user, string locale, string productTypeId)
		{
            ErrCode error;
            bool result = this.userAreaFunctions.AddDemoSale(user.Login, user.PasswordHash, locale, productTypeId, out error);

            // The demo-sale result and error go to the callback unchanged.
            this.AddDemoSaleDone(user, result, error);
		}

		public void CreateHardwareFile(string hidgenPath)
        {
            string base64HidFile = "";
            Process hidgenProcess = null;

            try
			{
                // The hid file is expected in the tool's own directory, which is also its working
                // directory.
                var fileName = Path.GetDirectoryName(hidgenPath);
                // Old .hid files are deleted first so the polling loop below cannot pick up a
                // stale file from an earlier run.
                foreach (var fileForRemove in new List<string>(Directory.GetFiles(fileName, "*.hid")))
                {
                    File.Delete(fileForRemove);
                }

                var startInfo = new ProcessStartInfo(hidgenPath)
                {
                    WorkingDirectory = fileName,
                    WindowStyle = ProcessWindowStyle.Hidden
                };

                hidgenProcess = Process.Start(startInfo);

                Logger.Write("Starting HIDGen. Path: " + hidgenPath);
                Logger.Write("Current directory for HIDGen: " + fileName);

                string hidFile = "";

                // Checks once per second, 300 times, giving the tool about five minutes; the first
                // .hid file found wins.
                for (int i = 0; i < 300; i++)
                {
                    Thread.Sleep(1000);
                    var files = new List<string>(Directory.GetFiles(fileName, "*.hid"));

                    if (files.Count > 0)
                    {
                        hidFile = files[0];
                        break;
                    }
                }

                // After a timeout, a still-running tool is killed before the exception is thrown.
                if (hidFile == "")
                {
                    if (hidgenProcess != null)
                    {
                        try
                        {
                            if (!hidgenProcess.HasExited)
                            {
                                hidgenProcess.Kill();
							    Logger.Write("SupportLib: HIDGen was killed.");
                            }
                        }
                        catch (Exception e)
                        {
                            Logger.WriteE("SupportLib: Exception while trying to get file. " + e);
                        }
                    }

				    throw (new Exception("Error: hid-file not found."));
           		}

                base64HidFile = Convert.ToBase64String(File.ReadAllBytes(hidFile));
           	}
            catch (Exception ex)
            {
                Logger.WriteE("Starting HIDGen from UserManager: " + ex);
			}

            if (CreateHardwareFileDone != null) CreateHardwareFileDone(base64HidFile);
		}

        public void GetAvailableSales(InstGlobal.UserAuth.User user, ProductDescription product, string base64HidFile)
        {
            ErrCode error = ErrCode.None;
            List<SaleHardwareAccessibility> availableSales = new List<SaleHardwareAccessibility>();

            try
            {
                // An error from the sales lookup returns at once; the finally block still reports
                // the empty list with that error.
                List<SaleDescription> sales = this.userAreaFunctions.GetSalesForUser(user.Login, user.PasswordHash, product, out error);

                if (error != ErrCode.None)
                    return;

                Dictionary<SaleDescription, HardwareDescription> salesDict = new Dictionary<SaleDescription, HardwareDescription>();
                foreach (SaleDescription sd in sales)
                {
                    // Hardware is fetched per sale. The first failure stops the loop, and the
                    // callback gets an empty list.
                    HardwareDescription hd = this.userAreaFunctions.GetHardware(user.Login, user.PasswordHash, sd, base64HidFile, out error);

                    if (error != ErrCode.None)
                    {
                        return;
                    }

                    // Add throws if two sales compare equal; the exception propagates after the
                    // finally block reports the empty list.
                    salesDict.Add(sd, hd);
                }

                List<SaleHardwareAccessibility> source = new List<SaleHardwareAccessibility>();

                foreach (KeyValuePair<SaleDescription, HardwareDescription> saleHardware in salesDict)
                {
                    source.Add(new SaleHardwareAccessibility() { User = user, Sale = saleHardware.Key, Hardware = saleHardware.Value });
                }

                // Each entry must compute its operations before IsAvailable is read; only
                // available entries are reported.
                source.ForEach(item => item.DefineOperations());
                availableSales = source.FindAll(item => item.IsAvailable);
            }
            finally
            {
                if (GetAvailableSalesDone != null)
                {
                    GetAvailableSalesDone(availableSales, error);
                }
            }
        }

        public void GetLicenses(User user, ProductDescription product, SaleHardwareAccessibility accessibility)
        {
            ErrCode errorCode = ErrCode.None;
            License license = null;

            try
            {
                // Operations run first. If they fail, the accessibility's own error code is
                // reported with a null license.
                if (accessibility.ExecuteOperations())
                {
                    accessibility.ProductVersion = product.Version;
                }

                else
                {
                    errorCode = accessibility.ErrorCode;
                    return;
                }
                // A null license is reported with the accessibility's error code.
                license = accessibility.GetLicensesForThisAccessibility();

                if (license == null)
                {
                    errorCode = accessibility.ErrorCode;
                }
            }
            finally
            {
                if (GetLicensesDone != null)
                {
                    GetLicensesDone(license, errorCode);
                }
            }
        }

        public void GetProxifierLicenseKey(User user, SaleDescription sale)
        {
            // The key goes to the callback as returned, with no error code attached.
            string licenseKey = this.userAreaFunctions.GetProxifierLicenseKey(user.Login, user.PasswordHash, sale);
            if(GetProxifierLicenseKeyDone != null)
            {
                GetProxifierLicenseKeyDone(licenseKey);
            }
        }
    }
}
