using EnvDTE;

namespace MireRex.SSMSTools2019.Regions
{
    public partial class RegionController
    {
        /// <summary>
        /// Hooks the window and document events to their handlers. The event objects are kept in
        /// _windowEvents and _documentEvents, or the studio releases them and the handlers stop
        /// being called.
        /// </summary>
        private void MapEvents()
        {
            _windowEvents = _applicationObject.Events.get_WindowEvents(null);
            _windowEvents.WindowActivated += OnWindowActivated;
            _windowEvents.WindowCreated += OnWindowCreated;
            _documentEvents = _applicationObject.Events.get_DocumentEvents(null);
            _documentEvents.DocumentOpened += OnDocumentOpened;
            _documentEvents.DocumentSaved += OnDocumentSaved;
        }
    }
}
