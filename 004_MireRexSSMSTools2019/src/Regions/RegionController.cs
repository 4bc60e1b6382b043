using EnvDTE;
using EnvDTE80;
using Microsoft.VisualStudio.PlatformUI.Shell;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.TextManager.Interop;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using Thread = System.Threading.Thread;

namespace MireRex.SSMSTools2019.Regions
{
    public partial class RegionController
    {
        private Package _package;
        private DTE2 _applicationObject = null;
        private DocumentEvents _documentEvents = null;
        private WindowEvents _windowEvents = null;
        private List<RegionText> _regionTexts = null;
        private Thread _eventThread = null;

        private string _windowTypeID = "{8E7B96A8-E33D-11D0-A6D5-00C04FB67F6A}";
        private bool _thradEventMapped = false;

        #region Structure

        public RegionController(ref DTE2 ApplicationObject, Package Package)
        {
            _applicationObject = ApplicationObject;//Bubble DTE2 object
            _package = Package;//Bubble Package object

            _regionTexts = new List<RegionText>();

            _eventThread = new Thread(new ThreadStart(TextChangedTread));
            _eventThread.Name = "TextChangedTread";
            _eventThread.IsBackground = true;
            _eventThread.Start();

            MapEvents();
        }

        public void OnDocumentOpened(Document Document)
        {
            TextDocument TxtDoc = null;
            string DocumentTXT = null;
            string[] DocumentTXTLines = null;

            try
            {
                // Documents are compared by the hash of their full path. Only the active document
                // is processed, because ApplyRegion works on the active view.
                if (Document.FullName.GetHashCode() == _applicationObject.ActiveDocument.FullName.GetHashCode())
                {
                    TxtDoc = (TextDocument)Document.Object("TextDocument");//Add this line to map region's (#region)
                    DocumentTXT = TxtDoc.StartPoint.CreateEditPoint().GetText(TxtDoc.EndPoint);//Get all text from document
                    // Line endings are normalised to "\n" before splitting, so line numbers match
                    // the editor's lines for both CRLF and LF text. The length passed on is taken
                    // before normalising, matching what the polling thread measures.
                    DocumentTXTLines = DocumentTXT.Replace("\r\n", "\n").Split('\n');//Add only if active window is this document(avoid applying region's to each document openned/saved)

                    //Apply Region's to document
                    ApplyRegion(ref DocumentTXTLines, Document.FullName.GetHashCode(), DocumentTXT.Length);
                }
            }
            catch (Exception)
            {

            }
        }

        public void OnDocumentSaved(Document Document)
        {
            TextDocument TxtDoc = null;
            string DocumentTXT = null;
            string[] DocumentTXTLines = null;

            try
            {
                if (Document.FullName.GetHashCode() == _applicationObject.ActiveDocument.FullName.GetHashCode())
                {
                    TxtDoc = (TextDocument)Document.Object("TextDocument");//Add this line to map region's (#region)
                    DocumentTXT = TxtDoc.StartPoint.CreateEditPoint().GetText(TxtDoc.EndPoint);//Get all text from document
                    DocumentTXTLines = DocumentTXT.Replace("\r\n", "\n").Split('\n');//Add only if active window is this document(avoid applying region's to each document openned/saved)

                    //Apply Region's to document
                    ApplyRegion(ref DocumentTXTLines, Document.FullName.GetHashCode(), DocumentTXT.Length);
                }
            }
            catch (Exception)
            {

            }
        }

        public void OnDocumentLengthChanged(int FileHash, Document Document)
        {
            TextDocument TxtDoc = null;
            string DocumentTXT = null;
            string[] DocumentTXTLines = null;

            try
            {
                if (Document.FullName.GetHashCode() == _applicationObject.ActiveDocument.FullName.GetHashCode())
                {
                    TxtDoc = (TextDocument)Document.Object("TextDocument");//Add this line to map region's (#region)
                    DocumentTXT = TxtDoc.StartPoint.CreateEditPoint().GetText(TxtDoc.EndPoint);//Get all text from document
                    DocumentTXTLines = DocumentTXT.Replace("\r\n", "\n").Split('\n');//Add only if active window is this document(avoid applying region's to each document openned/saved)

                    //Apply Region's to document
                    ApplyRegion(ref DocumentTXTLines, Document.FullName.GetHashCode(), DocumentTXT.Length);
                }
            }
            catch (Exception)
            {

            }
        }

        private void OnWindowActivated(Window GotFocus, Window LostFocus)
        {
            TextDocument TxtDoc = null;
            string DocumentTXT = null;
            string[] DocumentTXTLines = null;

            try
            {
                if (GotFocus.Document.FullName.GetHashCode() == _applicationObject.ActiveDocument.FullName.GetHashCode())
                {
                    TxtDoc = (TextDocument)GotFocus.Document.Object("TextDocument");//Add this line to map region's (#region)
                    DocumentTXT = TxtDoc.StartPoint.CreateEditPoint().GetText(TxtDoc.EndPoint);//Get all text from document
                    DocumentTXTLines = DocumentTXT.Replace("\r\n", "\n").Split('\n');//Add only if active window is this document(avoid applying region's to each document openned/saved)

                    //Apply Region's to document
                    ApplyRegion(ref DocumentTXTLines, GotFocus.Document.FullName.GetHashCode(), DocumentTXT.Length);
                }
            }
            catch (Exception)
            {

            }
        }

        private void OnWindowCreated(Window Window)
        {
            TextDocument TxtDoc = null;
            string DocumentTXT = null;
            string[] DocumentTXTLines = null;


            try
            {
                

                // Only windows of this kind are processed. The polling thread and OnTextChange use
                // the same filter.
                if (Window.ObjectKind == _windowTypeID)
                {
                    if (Window.Document.FullName.GetHashCode() == _applicationObject.ActiveDocument.FullName.GetHashCode())
                    {
                        TxtDoc = (TextDocument)Window.Document.Object("TextDocument");//Add this line to map region's (#region)
                        DocumentTXT = TxtDoc.StartPoint.CreateEditPoint().GetText(TxtDoc.EndPoint);//Get all text from document
                        DocumentTXTLines = DocumentTXT.Replace("\r\n", "\n").Split('\n');//Add only if active window is this document(avoid applying region's to each document openned/saved)

                        //Apply Region's to document
                        ApplyRegion(ref DocumentTXTLines, Window.Document.FullName.GetHashCode(), DocumentTXT.Length);
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Handler for RegionText.TextChange. It looks up the window again by file hash because the
        /// event carries only the hash and the lengths.
        /// </summary>
        private void OnTextChange(object Sender, int FileHash, int PreviousLength, int CurrentLength)
        {
            int i = 1;
            Window window = null;
            TextDocument TxtDoc = null;
            string[] DocumentTXTLines = null;

            try
            {
                //Check if is a SSMS document
                while (i <=_applicationObject.Windows.Count && window == null)
                {
                    if (_applicationObject.Windows.Item(i).ObjectKind == _windowTypeID)
                    {
                        if (_applicationObject.Windows.Item(i).Document.FullName.GetHashCode() == FileHash)
                            window = _applicationObject.Windows.Item(i);
                    }
                    i++;
                }

                // Regions go into the active view, so an edit in a window that is no longer active
                // waits for OnWindowActivated to apply them when it gets focus again.
                if (window != null && FileHash == _applicationObject.ActiveDocument.FullName.GetHashCode())
                {
                    if (window.ObjectKind == _windowTypeID)
                    {
                        if (window.Caption.Contains(".sql"))
                        {
                            // The ".sql" must appear after position 4 in the caption, so captions
                            // where it sits at or near the start are skipped.
                            if (window.Caption.IndexOf(".sql") > 4)
                            {
                                TxtDoc = (TextDocument)window.Document.Object("TextDocument");//Cerate TextDocument object
                                DocumentTXTLines = TxtDoc.StartPoint.CreateEditPoint().GetText(TxtDoc.EndPoint).Replace("\r\n", "\n").Split('\n');//Get lines from document
                                // Passes true so ApplyRegion does not register the file again.
                                ApplyRegion(ref DocumentTXTLines, FileHash, CurrentLength, true);//Apply Region's to document
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        #endregion

        #region Feature

        /// <summary>
        /// Rebuilds the folding for the view that currently has focus. Regions are always placed in
        /// the active view returned by the text manager, whatever document FileHash names, which is
        /// why every caller first checks that the document is the active one.
        /// </summary>
        private void ApplyRegion(ref string[] documentLines, int FileHash, int TextLength, bool IsFromThreadEvent = false)
        {
            IVsTextView viewCurr = null;
            IVsTextLines textLines = null;
            IVsHiddenTextSession hiddenTextSession = null;
            IVsEnumHiddenRegions[] hiddenRegions = null;
            NewHiddenRegion[] textRegions = null;
            IVsTextManager textManager = null;
            IVsHiddenTextManager hiddenTextManager = null;

            try
            {
                // MapRegions keeps only closed regions. An empty result leaves the existing
                // folding untouched and skips the hidden-text calls, but CreateEvent below still
                // runs.
                textRegions = MapRegions(ref documentLines);

                if (!(textRegions.Length == 0))
                {
                    textManager = GetTextManager();
                    hiddenTextManager = GetHiddenTextManager();
                    //current text view
                    textManager.GetActiveView(1, null, out viewCurr);

                    //text buffer for the text view
                    viewCurr.GetBuffer(out textLines);

                    //get the hidden region session for the text lines of the text view
                    hiddenTextManager.GetHiddenTextSession(textLines, out hiddenTextSession);

                    if (hiddenTextSession == null)
                        hiddenTextManager.CreateHiddenTextSession(0, textLines, null, out hiddenTextSession);

                    // Terminate runs before the new regions are added so the previous set is
                    // dropped. Without it, every open, save, focus or edit would add a second copy
                    // of each region.
                    hiddenTextSession.Terminate();

                    hiddenRegions = new IVsEnumHiddenRegions[] { null };
                    hiddenTextSession.EnumHiddenRegions((uint)FIND_HIDDEN_REGION_FLAGS.FHR_ALL_REGIONS, IntPtr.Zero, null, out hiddenRegions[0]);
                    // Regions are added in the expanded state (see the NewHiddenRegion
                    // conversion), so applying them again after an edit does not collapse sections
                    // the user is reading.
                    hiddenTextSession.AddHiddenRegions(0, textRegions.Length, textRegions, hiddenRegions);
                }

                // Calls from the polling thread skip registration: the document is already
                // tracked, and its stored length is updated by LaunchEvent.
                if (!IsFromThreadEvent)
                    CreateEvent(FileHash, TextLength);
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Method creat the necessary event for each single query file when the file was opened in sql server managment studio
        /// </summary>
        /// <param name="FileHash">Hashcude from the file</param>
        /// <param name="TextLength">Total initial text length</param>
        private void CreateEvent(int FileHash, int TextLength)
        {
            // Registers at most one RegionText per file hash, and the stored length is the
            // starting point for change detection. The static TextChange event is subscribed only
            // once, because a second subscription would apply the regions twice for each change.
            try
            {
                if (!_regionTexts.Exists(item => item.FileHash == FileHash))
                {
                    _regionTexts.Add(new RegionText(FileHash, TextLength)); //Textchanging event must be refistered

                    if (!_thradEventMapped)
                    {
                        //Map all text change event over one thread
                        RegionText.TextChange += OnTextChange;
                        _thradEventMapped = true;
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Method to get the view item
        /// </summary>
        /// <param name="Window">Actual editing window</param>
        /// <returns>view item</returns>
        internal static View GetBasicWindowView(Window Window)
        {
            View viewReturn = null;

            // Reads DockViewElement by reflection, so it works whether the property is public or
            // not. Returns null if the property is absent or the read fails.
            try
            {
                viewReturn = (View)Window.GetType().GetProperty("DockViewElement", BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(Window, null);
            }
            catch (Exception)
            {
            }

            return viewReturn;
        }

        /// <summary>
        /// Method to get the actual text manager
        /// </summary>
        /// <returns>text manager object</returns>
        private IVsTextManager GetTextManager()
        {
            IVsTextManager Manager = null;

            try
            {
                Manager = (IVsTextManager)Microsoft.SqlServer.Management.UI.VSIntegration.ServiceCache.ServiceProvider.GetService(typeof(VsTextManagerClass));
            }
            catch (Exception)
            {

            }

            return Manager;
        }

        /// <summary>
        /// Method to get the actual hidden text manager
        /// </summary>
        /// <returns>hidden text manager object</returns>
        private IVsHiddenTextManager GetHiddenTextManager()
        {
            IVsHiddenTextManager Manager = null;

            try
            {
                Manager = (IVsHiddenTextManager)Microsoft.SqlServer.Management.UI.VSIntegration.ServiceCache.ServiceProvider.GetService(typeof(SVsTextManager));
            }
            catch (Exception)
            {

            }

            return Manager;
        }

        /// <summary>
        /// Method to create current regions
        /// </summary>
        /// <param name="documentLines">Separaated line from text document</param>
        /// <returns>Array of map regions</returns>
        private NewHiddenRegion[] MapRegions(ref string[] documentLines)
        {
            NewHiddenRegion[] hiddenRegionsReturn = null;
            List<RegionPosition> textHiddenRegions = null;
            int RegionStartLevel = -1;
            int RegionLenght = 0;

            try
            {
                //Create map regions
                textHiddenRegions = new List<RegionPosition>();

                for (int i = 0; i < documentLines.Length; i++)
                {
                    // A line can hold both markers. The opening is recorded first, so the closing
                    // check below can close a region on the same line it starts.
                    if (documentLines[i].Contains("/*region"))
                    {
                        textHiddenRegions.Add(new RegionPosition());

                        if (documentLines[i].Substring(documentLines[i].IndexOf("/*region") + 9).Contains("*/"))
                        {
                            RegionLenght = documentLines[i].IndexOf("*/") - (documentLines[i].IndexOf("/*region") + 9);
                            textHiddenRegions[textHiddenRegions.Count - 1].Title = documentLines[i].Substring(documentLines[i].IndexOf("/*region") + 9, RegionLenght);
                        }
                        else
                        {
                            RegionLenght = documentLines[i].Length - (documentLines[i].IndexOf("/*region") + 9);
                            textHiddenRegions[textHiddenRegions.Count - 1].Title = documentLines[i].Substring(documentLines[i].IndexOf("/*region") + 9, RegionLenght);
                        }

                        textHiddenRegions[textHiddenRegions.Count - 1].StartLine = i;
                        textHiddenRegions[textHiddenRegions.Count - 1].StartIndex = documentLines[i].IndexOf("/*region");
                        RegionStartLevel++;
                    }

                    // The closing marker closes the most recently opened region that is still
                    // open, searching backwards. Nested regions therefore pair innermost first. A
                    // closing marker with no open region is ignored.
                    if (documentLines[i].Contains("endregion*/"))
                    {
                        RegionStartLevel = textHiddenRegions.Count - 1;
                        while (RegionStartLevel > -1 && textHiddenRegions[RegionStartLevel].IsClosed)
                        {
                            RegionStartLevel--;
                        }

                        if (RegionStartLevel > -1)
                        {
                            textHiddenRegions[RegionStartLevel].EndLine = i;
                            textHiddenRegions[RegionStartLevel].EndIndex = documentLines[i].IndexOf("endregion*/") + 11;
                            textHiddenRegions[RegionStartLevel].IsClosed = true;

                            RegionStartLevel--;
                        }
                    }
                }

                if (textHiddenRegions.Count > 0)
                {
                    // Regions with no closing marker are dropped before IDs are assigned, so IDs
                    // stay consecutive from 0 over only the regions handed to the editor.
                    textHiddenRegions.RemoveAll(item => !item.IsClosed); //Sometimes regions are not closed properly, so remove
                    RegionPosition.SetIDs(ref textHiddenRegions);
                }

                // Returns null only if an exception was thrown, otherwise an array that may be
                // empty.
                hiddenRegionsReturn = textHiddenRegions.Select(x => (NewHiddenRegion)x).ToArray();
            }
            catch (Exception)
            {
            }

            return hiddenRegionsReturn;
        }

        /// <summary>
        /// Method to identify if a sql file text is changing and launch the related event
        /// </summary>
        private void TextChangedTread()
        {
            int hash = 0;
            int currentLength = 0;
            View view = null;
            TextDocument TxtDoc = null;

            while (true)
            {
                try
                {
                    hash = 0;
                    currentLength = 0;
                    view = null;

                    foreach (Window item in _applicationObject.Windows)
                    {
                        if (item.ObjectKind == _windowTypeID)
                        {
                            hash = item.Document.FullName.GetHashCode();

                            TxtDoc = (TextDocument)item.Document.Object("TextDocument");//Cerate TextDocument object
                            currentLength = TxtDoc.StartPoint.CreateEditPoint().GetText(TxtDoc.EndPoint).Length;
                            // The window's view supplies the dispatcher used below, so the change
                            // event is raised on the thread that owns the editor UI rather than on
                            // this polling thread.
                            view = GetBasicWindowView(item);

                            if (_regionTexts.Exists(x => (x.FileHash == hash) && (x.IsTextUpdated(currentLength))))
                            {
                                // Invoke blocks this thread until the handler finishes, so windows
                                // are handled one at a time in enumeration order.
                                view.Dispatcher.Invoke(() =>
                                {
                                    _regionTexts.Find(x => (x.FileHash == hash)).LaunchEvent(currentLength);//Create a event result for each single editor window
                                });
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    //Skipp exceptions cause of code colision of .net object with slqserver component
                }

                Thread.Sleep(2000);
            }
        }
        #endregion
    }

    /// <summary>
    /// Class to create a region structure
    /// </summary>
    internal class RegionPosition
    {
        uint _id = 0;
        string _title = null;
        int _startLine = 0;
        int _startIndex = 0;
        int _endLine = 0;
        int _endIndex = 0;
        bool _isClosed = false;

        internal uint ID { get { return _id; } set { _id = value; } }
        internal string Title { get { return _title; } set { _title = value; } }
        internal int StartLine { get { return _startLine; } set { _startLine = value; } }
        internal int StartIndex { get { return _startIndex; } set { _startIndex = value; } }
        internal int EndLine { get { return _endLine; } set { _endLine = value; } }
        internal int EndIndex { get { return _endIndex; } set { _endIndex = value; } }
        internal bool IsClosed { get { return _isClosed; } set { _isClosed = value; } }

        /// <summary>
        /// Explicit method to convert class structure to use as NewHiddenRegion structure
        /// </summary>
        /// <param name="RegionPosition"></param>
        public static explicit operator NewHiddenRegion(RegionPosition RegionPosition)
        {
            NewHiddenRegion hiddenRegion = new NewHiddenRegion();    // hidden region

            try
            {
                hiddenRegion.dwBehavior = (uint)HIDDEN_REGION_BEHAVIOR.hrbEditorControlled;
                hiddenRegion.dwClient = (IntPtr)RegionPosition.ID;
                hiddenRegion.dwState = (uint)HIDDEN_REGION_STATE.hrsExpanded;
                hiddenRegion.iType = (int)HIDDEN_REGION_TYPE.hrtCollapsible;
                hiddenRegion.pszBanner = RegionPosition.Title;
                hiddenRegion.tsHiddenText.iStartLine = RegionPosition.StartLine;
                hiddenRegion.tsHiddenText.iStartIndex = RegionPosition.StartIndex;
                hiddenRegion.tsHiddenText.iEndLine = RegionPosition.EndLine;
                hiddenRegion.tsHiddenText.iEndIndex = RegionPosition.EndIndex;
            }
            catch (Exception)
            {

            }

            return hiddenRegion;
        }

        /// <summary>
        /// Method to set unique Id for each region
        /// </summary>
        /// <param name="Regions">List of map regions</param>
        internal static void SetIDs(ref List<RegionPosition> Regions)
        {
            try
            {
                for (int i = 0; i < Regions.Count; i++)
                {
                    Regions[i].ID = (uint)i;
                }
            }
            catch (Exception)
            {
            }
        }
    }

    /// <summary>
    /// Class to create a region text length structure
    /// </summary>
    internal class RegionText
    {
        private int _fileHash = 0;
        private int _textLength = 0;
        internal static event TextChangeHandler TextChange = null;
        internal delegate void TextChangeHandler(object Sender, int FileHash, int PreviousLength, int CurrentLength);

        internal RegionText(int FileHash, int TextLength)
        {
            this.FileHash = FileHash;
            this.TextLength = TextLength;
        }

        internal int FileHash
        {
            get
            {
                return _fileHash;
            }
            set
            {
                _fileHash = value;
            }
        }

        public int TextLength
        {
            get
            {
                return _textLength;
            }
            set
            {
                _textLength = value;
            }
        }

        /// <summary>
        /// Method to compair text lenght for a text changing editor window
        /// </summary>
        /// <param name="CurrentLength">Current text from editor window</param>
        /// <returns>true - if has different text length false - if not</returns>
        internal bool IsTextUpdated(int CurrentLength)
        {
            if (TextLength != CurrentLength)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Method to launch event after comaration the text lenght event
        /// </summary>
        /// <param name="CurrentLength">Current text from editor window`</param>
        internal void LaunchEvent(int CurrentLength)
        {
            if (TextChange != null)
            {
                TextChange(this, this.FileHash, this.TextLength, CurrentLength);
            }

            this.TextLength = CurrentLength;
        }
    }
}
