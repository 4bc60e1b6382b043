// Stand-ins for the VS shell's window-manager element types (Microsoft.VisualStudio.PlatformUI.Shell and
// .Controls) that SSMS's document tabs are made of: a docked view, and the tab strip's WPF elements.
using System.Windows.Controls;
using System.Windows.Threading;

namespace Microsoft.VisualStudio.PlatformUI.Shell
{
    /// <summary>A docked view; Content is the object that hosts the window's WPF element.</summary>
    public class View : DispatcherObject
    {
        public object Content { get; set; }
    }
}

namespace Microsoft.VisualStudio.PlatformUI.Shell.Controls
{
    /// <summary>The title of a tab, which can be dragged to undock it.</summary>
    public class DragUndockHeader : ContentControl
    {
    }

    /// <summary>A drop target of the dock layout; its Child holds the tab strip.</summary>
    public class DockTarget : Border
    {
    }

    /// <summary>The tab strip whose tabs can be reordered.</summary>
    public class ReorderTabPanel : StackPanel
    {
    }

    /// <summary>One tab; its DataContext is its View.</summary>
    public class GroupControlTabItem : TabItem
    {
    }
}
