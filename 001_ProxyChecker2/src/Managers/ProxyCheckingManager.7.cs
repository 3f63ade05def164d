using System.Collections.Concurrent;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraBars;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraWizard;
using NLog;
using CyneRex.StreamManager;
using System.Web;
using System.Net.Http;
using System.ServiceModel;
using System.Net.Http.Headers;

namespace ProxyChecker2.Managers
{
    /// <summary>
    /// Declares no members of its own, so every check it runs uses behaviour inherited from
    /// BaseStream unchanged.
    /// </summary>
    public class ProxyCheckingManager : CyneRex.StreamManager.BaseStream
    {
    }
}
