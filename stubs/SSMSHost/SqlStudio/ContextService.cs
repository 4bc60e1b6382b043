// Stand-ins for SSMS's context service (Microsoft.SqlServer.Management.IContextService and
// Microsoft.SqlServer.Management.SqlStudio.Explorer.ContextService): it tells when the Object Explorer's
// current context (the selected node's path) changes.
using System;

namespace Microsoft.SqlServer.Management
{
    public interface IContextService
    {
    }
}

namespace Microsoft.SqlServer.Management.SqlStudio.Explorer
{
    public class ContextService : IContextService
    {
        public ContextService()
        {
            ActionContext = new ActionContext();
        }

        public ActionContext ActionContext { get; private set; }
    }

    /// <summary>The current context; setting another raises CurrentContextChanged.</summary>
    public class ActionContext
    {
        private string _context;

        public event EventHandler CurrentContextChanged;

        public string Context
        {
            get { return _context; }
            set
            {
                if (_context != value)
                {
                    _context = value;
                    CurrentContextChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }
    }
}
