/*
 * Installer step commands, from path and credential entry to Finish; None comes last, with value
 * 12, not 0.
 */
namespace SupportLib.Services
{
    public enum InstallerServiceCommand
    {
        Next,
        ChooseAllProducts,
        InsertPath,
        InsertEmail,
        InsertPassword,
        Authorize,
        WriteLicence,
        SelectLicenceAutomaticaly,
        SelectLicenceComplete,
        NotAllowToRun,
        SkipTest,
        Finish,
        None
    }
}
