using EnvDTE;

namespace MireRex.SSMSTools2019.Tabs
{
    public partial class TabController
    {
        /// <summary>
        /// Hooks the window events to their handlers. The event object is kept in _windowEvents,
        /// or the studio releases it and the handlers stop being called.
        /// </summary>
        private void MapEvents()
        {
            _windowEvents = _applicationObject.Events.get_WindowEvents(null);
            _windowEvents.WindowActivated += OnWindowActivated;
            _windowEvents.WindowCreated += OnWindowCreated;
        }
    }
}
