// Stand-in for SSMS's (the VS shell's) WindowBase (Microsoft.VisualStudio.Platform.WindowManagement.DTE): the
// object behind an EnvDTE.Window, with the docked view (DockViewElement) that holds the window's tab.
using Microsoft.VisualStudio.PlatformUI.Shell;

namespace Microsoft.VisualStudio.Platform.WindowManagement.DTE
{
    public class WindowBase
    {
        public WindowBase(View DockViewElement)
        {
            this.DockViewElement = DockViewElement;
        }

        public string Caption { get; set; }
        public string ObjectKind { get; set; }
        public EnvDTE.Document Document { get; set; }
        internal View DockViewElement { get; private set; }
    }
}
