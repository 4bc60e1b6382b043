// Stand-in for SSMS's ServiceCache (Microsoft.SqlServer.Management.UI.VSIntegration): the host's static
// entry points to its services. The host sets them when it starts; the package only reads them.
using System;
using Microsoft.SqlServer.Management.UI.VSIntegration.Editors;

namespace Microsoft.SqlServer.Management.UI.VSIntegration
{
    public static class ServiceCache
    {
        /// <summary>The query-window factory, which knows the connection of the active query window.</summary>
        public static ScriptFactory ScriptFactory { get; set; }

        /// <summary>The host's service provider (text manager, Object Explorer, context service, ...).</summary>
        public static IServiceProvider ServiceProvider { get; set; }
    }
}
