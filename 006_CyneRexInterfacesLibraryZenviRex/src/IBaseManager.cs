/*
 * Declares a contract for starting browser instances and for stopping or releasing an instance by
 * its port.
 */
using CyneRex.InterfacesLibrary.Enums.Browser;
namespace CyneRex.InterfacesLibrary.ZenviRex
{
    public interface IBaseManager
    {
        int RunInstance(BrowserType browserType, string browserArgs, bool isIsolated);
        void StopInstance(int port, bool forceRestart = false);
        void SmartReleaseInstance(int port, bool needRestartInstance);
    }
}
