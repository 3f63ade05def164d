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
    /// This part declares no members of its own; the rest of the class is declared in its
    /// other part and inherited from BaseStream.
    /// </summary>
    public partial class ProxyCheckingManager : CyneRex.StreamManager.BaseStream
    {
    }
}
