// Stand-in for SSMS's ScriptFactory (Microsoft.SqlServer.Management.UI.VSIntegration.Editors): the query-window
// factory. The host keeps here the connection of the query window that is active.
using Microsoft.SqlServer.Management.Smo.RegSvrEnum;

namespace Microsoft.SqlServer.Management.UI.VSIntegration.Editors
{
    public class ScriptFactory
    {
        /// <summary>The connection of the active query window; null while no query window is active.</summary>
        public CurrentlyActiveWndConnectionInfo CurrentlyActiveWndConnectionInfo { get; set; }
    }

    /// <summary>The connection of one query window, as SMO's UIConnectionInfo.</summary>
    public class CurrentlyActiveWndConnectionInfo
    {
        public CurrentlyActiveWndConnectionInfo(UIConnectionInfo UIConnectionInfo)
        {
            this.UIConnectionInfo = UIConnectionInfo;
        }

        public UIConnectionInfo UIConnectionInfo { get; private set; }
    }
}
