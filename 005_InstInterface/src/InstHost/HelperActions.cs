/*
 * Runs hardware activation for one registered product and reloads its licenses from the user area.
 * ActivateHardwareAndReloadLicenses checks the product registration, a two-minute restart guard
 * and the stored sale ID. It then authenticates the user, asking for credentials until the check
 * passes. A callback handles the hardware file from CreateHardwareFile: it resolves the hardware
 * and downloads its license, or calls GetLicensesFromHardware for the demo hardware ID. Both paths
 * write the license through SetLicensesAction into ProductDir\Projects, and an AsyncSplash shows
 * progress until each exit disposes it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using InstGlobal;
using InstInterface;
using InstInterface.InstallerActions;
using InstGlobal.SpecialForms;
using Microsoft.Win32;
using SupportLib;

namespace InstHost
{
  public class HelperActions
  {
    /// <summary>
    /// Maps the debug entry-point output folder to the helper-scripts output folder; if StartupPath
    /// lacks that segment, the value is StartupPath unchanged.
    /// </summary>
    public static readonly string ProductDir
      = Application.StartupPath
      .Replace("EntryPoints\\EN\\EntryPoints\\EN\\bin\\Debug", "HelperScripts\\EN\\EN\\bin\\Debug");

    /// <summary>
    /// Same folder mapping, prefixed with the -HidGen switch, passed as the argument to
    /// CreateHardwareFile.
    /// </summary>
    public static readonly string HidGenPath
      = "-HidGen " + Application.StartupPath.Replace("EntryPoints\\EN\\EntryPoints\\EN\\bin\\Debug", "HelperScripts\\EN\\EN\\bin\\Debug");

    public static bool ActivateHardwareAndReloadLicenses (string locale, string productName, string version)
    {
      // Starts null so the outer catch can tell whether a splash exists to dispose.
      AsyncSplash splash = null;

      try
      {
        UserAreaFunctions.UserAreaLocalization.Localization = locale;

        InstInterface.ProductDescription product;
        List<ProductDescription> allAvailableProducts;
        // Fails both when registration lookup returns false and when it succeeds without a
        // matching product.
        if (!Utils.CheckProductRegistration(Global.appID, locale, productName, version, out product, out allAvailableProducts) || product == null)
        {
          CustomMessage.Instance.ShowMessage(String.Format(Localization.Resource.NoProductWithFollowingParams, productName, locale, version), Localization.Resource.Error);
          return false;
        }

        DateTime currentTime = System.DateTime.Now;
        // Refuses a rerun within two minutes of the recorded start: last start 10:00:00 and now
        // 10:01:30 gives 1:30 ≤ 2:00, so it logs 10:02:00 and returns false. At 10:02:01, or with
        // a start time later than now, it records now and continues.
        if (currentTime >= Utils.GetLastLicenseHelperStart(Global.appID, locale, productName, version) && currentTime - Utils.GetLastLicenseHelperStart(Global.appID, locale, productName, version) <= new TimeSpan(0, 2, 0))
        {
          Logger.WriteW(String.Format(Localization.Resource.ActivateHardwareProcessAlreadyRunned, (Utils.GetLastLicenseHelperStart(Global.appID, locale, productName, version) + new TimeSpan(0, 2, 0)).ToLongTimeString()));
          Logger.Write(Localization.Resource.WaitForTwoMinutes);
          return false;
        }
        else
          Utils.SetLastLicenseHelperStart(Global.appID, locale, productName, version, currentTime);

        splash = new AsyncSplash(Localization.Resource.SaleVerification);
        // Stays empty if the registry read fails, so that failure reaches the check below instead
        // of ending here.
        string saleid = "";
        try
        {
          string regkey = string.Format(Global.RegistryPath, locale, productName, version);
          using (RegistryKey key = Registry.CurrentUser.OpenSubKey(regkey))
          {
            if (key != null)
              saleid = (string)key.GetValue(Global.RegKeySaleId);
            else
              throw new Exception(String.Format(Localization.Resource.NoProductWithFollowingParams, productName, locale, version));
          }
        }
        catch (Exception ex)
        {
          Logger.WriteW(Localization.Resource.UnableGetSaleIDFromRegistry + ex.Message);
        }

        if (string.IsNullOrEmpty(saleid))
        {
          splash.Dispose();
          CustomMessage.Instance.ShowMessage(Localization.Resource.NotRegisteredOrTrialIsExpired, Localization.Resource.Error);
          return false;
        }

        splash.Message = Localization.Resource.AuthenticateUser;

        UserAreaFunctions userArea = UserAreaFunctions.Instance;

        if (!userArea.Initialized)
        {
          splash.Dispose();
          CustomMessage.Instance.ShowMessage(Localization.Resource.InitializeSaleInfoForAuthenticationError, Localization.Resource.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
          return false;
        }

        splash.Message = Localization.UserMessages.ValidateAuthentification;
        userArea.NameOfUsing = "SolteNo";

        ErrCode errCode;
        UserAuth.User user;
        // Loops until the registry holds a user with a non-empty login and hash that IsUserExists
        // accepts. Each failed round closes the splash, shows the credentials dialog and re-reads
        // the registry; cancelling the dialog ends activation with false.
        while ((user = UserAuthInfo.GetAuthInfoFromRegistry(Global.appID, product.Locale, product.Name)) == null
          || string.IsNullOrEmpty(user.Login) || string.IsNullOrEmpty(user.PasswordHash)
          || !userArea.IsUserExists(user.Login, user.PasswordHash, out string customer, out string saleInfo, out errCode))
        {
          UserAuth.GetAuthCredentials formOfEnterLoginAndPasswordHash = new UserAuth.GetAuthCredentials(product.Locale, product.Name);
          splash.Dispose();
          if (formOfEnterLoginAndPasswordHash.ShowDialog() != DialogResult.OK)
            return false;

          // A new splash is needed because the previous one was disposed before the dialog opened.
          splash = new AsyncSplash(Localization.UserMessages.ValidateAuthentification);
        }

        // Set to true only inside the callback, and only after SetLicensesAction.Do succeeds; it
        // stays false on every other callback path.
        bool result = false;

        UserOperations userOperations = new UserOperations();
        // The callback closes over splash, saleid, user and errCode. Each failure path disposes
        // the splash before showing its modal message.
        userOperations.CreateHardwareFileDone = (string fileContent) =>
        {
          if (string.IsNullOrEmpty(fileContent))
          {
            splash.Dispose();
            CustomMessage.Instance.ShowMessage(Localization.Resource.HardwareFileIsEmpty, Localization.Resource.Error);
            return;
          }

          SaleDescription sale = new SaleDescription();
          sale.Id = saleid;

          HardwareDescription hardware = userArea.GetHardware(user.Login, user.PasswordHash, sale, fileContent, out errCode);
          if (errCode != ErrCode.NoError)
          {
            splash.Dispose();
            CustomMessage.Instance.ShowMessage(String.Format(Localization.Resource.GetHardwareWithErrorCode, Utils.ToMessage(errCode)), Localization.Resource.Error);
            return;
          }

          // The demo hardware ID sends activation through the user's sales instead of downloading
          // a license for this hardware.
          if (hardware.Id == Global.DemoHardwareId)
          {
            Logger.Write(Localization.Resource.TrialIsExpired);
            if (GetLicensesFromHardware(userArea, user, product, fileContent, out errCode))
              return;

            splash.Dispose();
            CustomMessage.Instance.ShowMessage(String.Format(Localization.Resource.ActivateHardwareWithErrorCode, Utils.ToMessage(errCode)), Localization.Resource.Error);
            return;
          }

          License license = userArea.DownloadLiscenseFiles(user.Login, user.PasswordHash, product.Version, sale, hardware, out errCode);
          if (errCode != ErrCode.NoError || license == null)
          {
            splash.Dispose();
            // Reports the server error code when there is one, otherwise says no license arrived.
            string reason = errCode != ErrCode.NoError ? Utils.ToMessage(errCode) : Localization.Resource.LicenseNotReceived;
            CustomMessage.Instance.ShowMessage(String.Format(Localization.Resource.ActivateHardwareWithErrorCode, reason), Localization.Resource.Error);
            return;
          }

          var licenseWriteAction = new InstInterface.InstallerActions.SetLicensesAction();
          licenseWriteAction.CustomSaveDir = ProductDir + "\\Projects";
          licenseWriteAction.Licenses = new List<InstInterface.ILicense>() { license };

          if (licenseWriteAction.Do())
          {
            result = true;
            return;
          }

          splash.Dispose();
          CustomMessage.Instance.ShowMessage(Localization.Resource.FailedSetNewLicenses, Localization.Resource.Error);
        };

        splash.Message = Localization.Resource.HardwareFileGetting;
        userOperations.CreateHardwareFile(HidGenPath);
        // Reads result after CreateHardwareFile returns, so true requires the callback to have
        // completed its write by then.
        splash.Dispose();

        return result;
      }
      catch (Exception ex)
      {
        // Catches exceptions from anywhere in the flow after the splash may have been created.
        if (splash != null)
          splash.Dispose();

        CustomMessage.Instance.ShowMessage(String.Format(Localization.Resource.UnhanceExceptionMessage, ex.Message), Localization.Resource.Error);
        return false;
      }
    }

    /// <summary>
    /// Activates the hardware file under the cheapest available sale and writes its license. Any
    /// server error while listing sales or resolving hardware returns false at once, with errCode
    /// set by that call.
    /// </summary>
    private static bool GetLicensesFromHardware(UserAreaFunctions userArea, UserAuth.User user, ProductDescription product, string fileContent, out ErrCode errCode)
    {
      List<SaleHardwareAccessibility> canActivateWithCurrentSales;
      var salesForUser = userArea.GetSalesForUser(user.Login, user.PasswordHash, product, out errCode);

      if (errCode != ErrCode.NoError)
        return false;

      Dictionary<SaleDescription, HardwareDescription> salesWithHardwares = new Dictionary<SaleDescription, HardwareDescription>();
      foreach (var sale in salesForUser)
      {
        HardwareDescription hardwareToActivate = userArea.GetHardware(user.Login, user.PasswordHash, sale, fileContent, out errCode);
        if (errCode != ErrCode.NoError)
          return false;
        // Dictionary.Add throws if an equal sale key is already present.
        salesWithHardwares.Add(sale, hardwareToActivate);
      }

      {
        canActivateWithCurrentSales = new List<SaleHardwareAccessibility>();
        foreach (var item in salesWithHardwares)
        {
          canActivateWithCurrentSales.Add(new SaleHardwareAccessibility()
          {
            User = user,
            Sale = item.Key,
            Hardware = item.Value
          });
        }

        Logger.Write(Localization.UserMessages.InitializeActivationOperations);
      }
      // DefineOperations runs on every candidate before IsAvailable is read, so availability
      // reflects the defined operations.
      canActivateWithCurrentSales.ForEach((item) => item.DefineOperations());
      canActivateWithCurrentSales = canActivateWithCurrentSales.FindAll((item) => item.IsAvailable);

      // With no available sale, errCode becomes CannotActivateThisHardware.
      if (canActivateWithCurrentSales.Count == 0)
      {
        Logger.Write(Localization.Resource.NotEnoughActiavtions);
        errCode = ErrCode.CannotActivateThisHardware;
        return false;
      }

      // Sorts by ascending Cost, so costs 3, 1, 2 put the cost-1 sale first, and that sale is the
      // one chosen.
      canActivateWithCurrentSales.Sort((item1, item2) => item1.Cost - item2.Cost);
      var accessibilityForActivation = DotNet4Replacement.Linq.First(canActivateWithCurrentSales);

      Logger.Write(Localization.Resource.AcitvationOperation);
      // When the operations fail, their ErrorCode is copied to errCode for the caller's message.
      if (!accessibilityForActivation.ExecuteOperations())
      {
        errCode = accessibilityForActivation.ErrorCode;
        return false;
      }

      // The product version is set before the license is requested from this accessibility.
      accessibilityForActivation.ProductVersion = product.Version;
      Logger.Write(Localization.Resource.ActivationLicenseDone);
      License license = (License)accessibilityForActivation.GetLicensesForThisAccessibility();
      if (license == null)
      {
        errCode = accessibilityForActivation.ErrorCode;
        return false;
      }

      Logger.Write(Localization.Resource.ActivationLicenseWasGot);
      var licenseWriteAction = new InstInterface.InstallerActions.SetLicensesAction();
      licenseWriteAction.CustomSaveDir = ProductDir + "\\Projects";
      licenseWriteAction.Licenses = new List<InstInterface.ILicense>() { license };

      if (licenseWriteAction.Do())
        return true;

      // Unlike the other failures here, a failed write shows its message directly and leaves
      // errCode as the last server result.
      CustomMessage.Instance.ShowMessage(Localization.Resource.FailedSetNewLicenses, Localization.Resource.Error);
      return false;
    }
  }
}
