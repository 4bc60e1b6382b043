/*
 * Paints background highlights in the focused WPF text editor view. It injects eleven extra
 * adornment layers into the view through reflection on its private layer stack: one follows the
 * live selection and ten hold style markers that the user applies. The constructor resolves the
 * focused view, builds the layers and then subscribes to selection, layout and close events. A
 * selection change stores the selected text in slot 0 and repaints it, and a layout change
 * repaints that selection and every marker that holds texts. Before each repaint, ReStartInstance
 * compares the active document's text with the view's snapshot and rebinds everything to the
 * focused view when they differ.
 */
using EnvDTE;
using EnvDTE80;
using Microsoft.SqlServer.Management.UI.VSIntegration;
using Microsoft.VisualStudio.ComponentModelHost;
using Microsoft.VisualStudio.Editor;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.TextManager.Interop;
using MireRex.SSMSTools2019.Support;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System;
using Constants = MireRex.SSMSTools2019.Support.Constants;

namespace MireRex.SSMSTools2019.Highlights
{
    public class HighlightController : IDisposable
    {
        /// <summary>
        /// Index 0 in each of the four parallel lists belongs to the live selection highlight, and
        /// indices 1 to 10 belong to style markers. For markers the same number is the
        /// StyleMarkerID that callers pass and the WPF z-index set on each drawn image.
        /// </summary>
        internal static readonly int SELECTION_HIGHLIGHT_ADORNMENT_POSITION = 0;

        /// <summary>
        /// The marker positions must stay consecutive from 1 to 10, because RemoveAllStyleMarkers
        /// and ApplyStyleMarkers loop from ONE to TEN and GetBrushById maps these same numbers to
        /// brushes.
        /// </summary>
        internal static readonly int STYLE_MARKER_ONE_ADORNMENT_POSITION = 1;
        internal static readonly int STYLE_MARKER_TWO_ADORNMENT_POSITION = 2;
        internal static readonly int STYLE_MARKER_THREE_ADORNMENT_POSITION = 3;
        internal static readonly int STYLE_MARKER_FOUR_ADORNMENT_POSITION = 4;
        internal static readonly int STYLE_MARKER_FIVE_ADORNMENT_POSITION = 5;
        internal static readonly int STYLE_MARKER_SIX_ADORNMENT_POSITION = 6;
        internal static readonly int STYLE_MARKER_SEVEN_ADORNMENT_POSITION = 7;
        internal static readonly int STYLE_MARKER_EIGHT_ADORNMENT_POSITION = 8;
        internal static readonly int STYLE_MARKER_NINE_ADORNMENT_POSITION = 9;
        internal static readonly int STYLE_MARKER_TEN_ADORNMENT_POSITION = 10;

        private bool _isDisposed = false;
        private string _windowName = null;
        private Package _package = null;
        private DTE2 _applicationObject = null;
        private IWpfTextView _wpfView = null;
        /// <summary>
        /// _layers, _layersBruches, _layersPen and _selectedTexts are parallel. CreateAllAdornments
        /// appends exactly one entry to each list per layer, in position order, so index i in every
        /// list refers to the same layer.
        /// </summary>
        private List<IAdornmentLayer> _layers = null;
        /// <summary>
        /// Brushes start as null and are filled from the highlight configuration at draw time, so a
        /// brush changed in the configuration is picked up on the next repaint.
        /// </summary>
        private List<Brush> _layersBruches = null;
        private List<Pen> _layersPen = null;
        /// <summary>
        /// Slot 0 holds at most one string, the current selection, while each marker slot holds any
        /// number of distinct texts to paint.
        /// </summary>
        private List<List<string>> _selectedTexts = null;

        public delegate void WPFWindowClosedHandler(string WindowName);
        /// <summary>
        /// Raised from OnWPFViewClosed with this controller's window name, so the owner can tell
        /// which controller's view went away.
        /// </summary>
        public event WPFWindowClosedHandler WPFWindowClosed;

        /// <summary>
        /// Order matters: the view must be fetched before CreateAllAdornments injects layers into
        /// it, and the handlers are attached last so that no event reaches the lists before they
        /// exist. The view bound here is whichever editor has focus at construction time, and
        /// ApplicationObject is only read and stored.
        /// </summary>
        public HighlightController(Package Package, ref DTE2 ApplicationObject, string WindowName)
        {
            _package = Package;
            _applicationObject = ApplicationObject;
            _windowName = WindowName;
            _wpfView = GetWPFView();
            CreateAllAdornments();
            _wpfView.Selection.SelectionChanged += new EventHandler(OnSelectionChanged);
            _wpfView.LayoutChanged += new EventHandler<TextViewLayoutChangedEventArgs>(OnLayoutChanged);
            _wpfView.Closed += new EventHandler(OnWPFViewClosed);
        }

        public bool IsDisposed
        {
            get { return _isDisposed; }
            private set { _isDisposed = value; }
        }

        /// <summary>
        /// The name supplied at construction, handed back unchanged through WPFWindowClosed.
        /// </summary>
        public string WindowName
        {
            get { return _windowName; }
        }

        private IServiceProvider ServiceProvider
        {
            get { return ServiceCache.ServiceProvider; }
        }

        /// <summary>
        /// Returns the active document's selected text only when the active window's ObjectKind
        /// equals the fixed GUID. For any other window kind, or when reading the selection throws,
        /// the result is an empty string and never null.
        /// </summary>
        private string WindowTetSelection
        {
            get
            {
                string CurrentSelectedText = null;
                if (_applicationObject.ActiveWindow.ObjectKind == "{8E7B96A8-E33D-11D0-A6D5-00C04FB67F6A}")
                {
                    // A failed cast or a missing active document is swallowed here, so the
                    // property falls back to the empty string below.
                    try { CurrentSelectedText = ((TextSelection)(object)_applicationObject.ActiveDocument.Selection).Text; }
                    catch (Exception) { }
                }
                if (CurrentSelectedText == null) { CurrentSelectedText = ""; }
                return CurrentSelectedText;
            }
        }

        /// <summary>
        /// Adds the current selection to one marker's text list and repaints that marker. Example:
        /// selecting "Orders" and applying marker 3 twice stores "Orders" once and repaints twice.
        /// IDs 1 to 10 map to brushes in GetBrushById, and an ID beyond the list length makes the
        /// list indexer throw.
        /// </summary>
        public void ApplyStyleMarker(int StyleMarkerID)
        {
            string currentSelection = null;
            try
            {

                currentSelection = this.WindowTetSelection;
                if (string.IsNullOrEmpty(currentSelection) == false)
                {
                    // Comparison uses string ==, which is ordinal and case-sensitive, so "orders"
                    // and "Orders" become separate entries in the same marker.
                    if (_selectedTexts[StyleMarkerID].Exists(item => item == currentSelection) == false)
                    {
                        _selectedTexts[StyleMarkerID].Add(currentSelection);
                    }
                }

                // The repaint runs even when nothing was selected, so applying a marker with an
                // empty selection just redraws the texts that marker already holds.
                ApplyStyleMarkerInternal(StyleMarkerID);

            }
            catch (Exception ex) { throw ex; }

        }

        /// <summary>
        /// Clears one marker's texts and its drawn images, while the cached brush stays.
        /// ApplyStyleMarkers skips markers with empty lists, so this marker stays blank on later
        /// layout changes until texts are added again.
        /// </summary>
        public void RemoveStyleMarker(int StyleMarkerID)
        {
            try
            {

                _selectedTexts[StyleMarkerID].Clear();
                _layers[StyleMarkerID].RemoveAllAdornments();
            }
            catch (Exception ex) { throw ex; }
        }

        /// <summary>
        /// Clears marker slots 1 to 10 and their layers. Slot 0 and the selection highlight layer
        /// are left untouched.
        /// </summary>
        public void RemoveAllStyleMarkers()
        {
            try
            {

                for (int MarkerID = STYLE_MARKER_ONE_ADORNMENT_POSITION; MarkerID <= STYLE_MARKER_TEN_ADORNMENT_POSITION; MarkerID++)
                {
                    _selectedTexts[MarkerID].Clear();
                }
                _layers[STYLE_MARKER_ONE_ADORNMENT_POSITION].RemoveAllAdornments();
                _layers[STYLE_MARKER_TWO_ADORNMENT_POSITION].RemoveAllAdornments();
                _layers[STYLE_MARKER_THREE_ADORNMENT_POSITION].RemoveAllAdornments();
                _layers[STYLE_MARKER_FOUR_ADORNMENT_POSITION].RemoveAllAdornments();
                _layers[STYLE_MARKER_FIVE_ADORNMENT_POSITION].RemoveAllAdornments();
                _layers[STYLE_MARKER_SIX_ADORNMENT_POSITION].RemoveAllAdornments();
                _layers[STYLE_MARKER_SEVEN_ADORNMENT_POSITION].RemoveAllAdornments();
                _layers[STYLE_MARKER_EIGHT_ADORNMENT_POSITION].RemoveAllAdornments();
                _layers[STYLE_MARKER_NINE_ADORNMENT_POSITION].RemoveAllAdornments();
                _layers[STYLE_MARKER_TEN_ADORNMENT_POSITION].RemoveAllAdornments();

            }
            catch (Exception ex) { throw ex; }
        }

        #region IDisposable Support

        /// <summary>
        /// Only the first call does anything and marks the instance as disposed. Later calls return
        /// at once.
        /// </summary>
        public void Dispose()
        {
            if (IsDisposed == false)
            {
                if (_windowName != null) { GC.ReRegisterForFinalize(_windowName); }
                if (_selectedTexts != null) { GC.ReRegisterForFinalize(_selectedTexts); }
                GC.ReRegisterForFinalize(this);
                IsDisposed = true;
            }
        }
        #endregion

        private void OnWPFViewClosed(object sender, EventArgs e)
        {
            // The null-conditional call makes the event a no-op when nobody has subscribed.
            try { WPFWindowClosed?.Invoke(_windowName); }
            catch (Exception ex) { throw ex; }
        }

        /// <summary>
        /// Adornments are added as OwnerControlled, so the view does not reposition them. Marker
        /// geometry also exists only for lines the view has formatted. Rebuilding both the
        /// selection highlight and the markers after every layout pass, such as a scroll, an edit
        /// or a resize, recomputes the geometry from the current line positions and covers lines
        /// that have just come into view.
        /// </summary>
        private void OnLayoutChanged(object sender, TextViewLayoutChangedEventArgs e)
        {
            try
            {

                ColorizeSelection();
                ApplyStyleMarkers();

            }
            catch (Exception ex) { throw ex; }
        }

        /// <summary>
        /// Keeps slot 0 as a one-element list holding the latest selection. The very first event
        /// only stores the text without painting, so painting starts with the next layout change or
        /// the next differing selection. Later events repaint only when the text actually changes.
        /// </summary>
        private void OnSelectionChanged(object sender, object e)
        {
            string CurrentSelection = null;
            try
            {

                CurrentSelection = this.WindowTetSelection;

                if (_selectedTexts[SELECTION_HIGHLIGHT_ADORNMENT_POSITION].Count == 0)
                {
                    _selectedTexts[SELECTION_HIGHLIGHT_ADORNMENT_POSITION].Add(CurrentSelection);
                }
                else
                {
                    if (_selectedTexts[SELECTION_HIGHLIGHT_ADORNMENT_POSITION][0] == null)
                    {
                        _selectedTexts[SELECTION_HIGHLIGHT_ADORNMENT_POSITION][0] = CurrentSelection;
                        this.ColorizeSelection();
                    }
                    else
                    {
                        // Identical text skips the repaint. Clearing the selection stores "",
                        // which differs from a previous text, so ColorizeSelection runs and,
                        // finding an empty string, only clears the layer.
                        if (_selectedTexts[SELECTION_HIGHLIGHT_ADORNMENT_POSITION][0] != CurrentSelection)
                        {
                            _selectedTexts[SELECTION_HIGHLIGHT_ADORNMENT_POSITION][0] = CurrentSelection;
                            this.ColorizeSelection();
                        }
                    }
                }

            }
            catch (Exception ex) { throw ex; }
        }

        #region setup

        /// <summary>
        /// Injects a named layer at runtime into the view's private base layer. The code registers
        /// name to rank in _orderedViewLayerDefinitions, then constructs an internal AdornmentLayer
        /// and its UIElementData wrapper. It inserts both at the same index in Children and
        /// _elements, which keeps the visual children aligned with the rank-ordered element list.
        /// When the name is already registered, nothing is inserted.
        /// </summary>
        private void AddAdornmentLayer(ref IWpfTextView WPFView, string AdornmentLayerName)
        {
            object CurrentWPFView = null;
            IList CurrentElementsField = null;
            Dictionary<string, int> CurrentOrderedViewLayerDefinitionsField = null;
            UIElementCollection CurrentChildrenProperty = null;
            int NewAdornmentLayerID = -1;
            Type CurrentAdornmentLayerType = null;
            Type CurrentUIElementDataType = null;
            UIElement CurrentAdornmentLayerInstance = null;
            object CurrentUIElementDataInstance = null;
            int NewAdornmentLayerInsertIndex = 0;

            try
            {

                CurrentWPFView = GetBaseLayer(ref WPFView);
                CurrentElementsField = GetBaseLayerElementsField(ref CurrentWPFView);
                CurrentOrderedViewLayerDefinitionsField = GetBaseLayerOrderedViewLayerDefinitionsField(ref CurrentWPFView);
                CurrentChildrenProperty = GetBaseLayerChildrenProperty(ref CurrentWPFView);

                if (CurrentOrderedViewLayerDefinitionsField.ContainsKey(AdornmentLayerName) == false)
                {
                    NewAdornmentLayerID = GetNewAdornmentLayerID(ref CurrentOrderedViewLayerDefinitionsField);
                    // The rank is stored before the next layer is added, so the next call to
                    // GetNewAdornmentLayerID sees it as taken and each injected layer receives its
                    // own rank.
                    CurrentOrderedViewLayerDefinitionsField[AdornmentLayerName] = NewAdornmentLayerID;

                    CurrentAdornmentLayerType = GetAdornmentLayerType(ref CurrentWPFView);
                    CurrentUIElementDataType = GetUIElementDataType(ref CurrentWPFView);

                    CurrentAdornmentLayerInstance = CreateAdornmentLayerInstance(CurrentAdornmentLayerType, WPFView, AdornmentLayerName);
                    CurrentUIElementDataInstance = CreateUIElementDataInstance(CurrentUIElementDataType, CurrentAdornmentLayerInstance, AdornmentLayerName, NewAdornmentLayerID);
                    // The insert index is the position of the first element whose Rank exceeds the
                    // new rank, which keeps _elements sorted by rank.
                    NewAdornmentLayerInsertIndex = GetAdornmentLayerInsertIndex(CurrentUIElementDataType, ref CurrentElementsField, NewAdornmentLayerID);

                    // Children and _elements must receive their entries at the same index.
                    // Inserting into only one of them would misalign the visual order with the
                    // rank list.
                    CurrentChildrenProperty.Insert(NewAdornmentLayerInsertIndex, CurrentAdornmentLayerInstance);
                    CurrentElementsField.Insert(NewAdornmentLayerInsertIndex, CurrentUIElementDataInstance);

                }

            }
            catch (Exception ex) { throw ex; }
        }

        /// <summary>
        /// Calls the internal AdornmentLayer constructor that takes the view, the layer name and a
        /// boolean, and passes false for the boolean.
        /// </summary>
        private UIElement CreateAdornmentLayerInstance(Type AdornmentLayerType, IWpfTextView View, string AdornmentLayerName)
        {
            UIElement AdornmentLayerInstance = null;
            try { AdornmentLayerInstance = (UIElement)CreateInternalObjectInstance(AdornmentLayerType, View, AdornmentLayerName, false); }
            catch (Exception ex) { throw ex; }
            return AdornmentLayerInstance;
        }

        /// <summary>
        /// Creates fresh parallel lists, then handles the eleven layer names in the fixed order of
        /// the position constants. For each name it injects the layer, fetches it by name, and
        /// appends a null brush, a frozen pen and an empty text list. Replacing the lists discards
        /// any previous texts, which is why ReStartInstance saves _selectedTexts and puts it back.
        /// </summary>
        private void CreateAllAdornments()
        {
            try
            {
                _layers = new List<IAdornmentLayer>();
                _layersBruches = new List<Brush>();
                _layersPen = new List<Pen>();
                _selectedTexts = new List<List<string>>();

                #region SelectionHighlight

                AddAdornmentLayer(ref _wpfView, "MireRex_SSMSTools2019_SelectionHighlight");
                _layers.Add(_wpfView.GetAdornmentLayer("MireRex_SSMSTools2019_SelectionHighlight"));
                _layersBruches.Add(null);
                // Each pen is a 0.5-wide transparent outline, so only the brush fill is visible.
                // Freezing the pen makes it immutable, so every drawing on the layer can share it.
                _layersPen.Add(new Pen(new SolidColorBrush(Colors.Transparent), 0.5));
                _layersPen[_layersPen.Count - 1].Freeze();
                _selectedTexts.Add(new List<string>());

                #endregion SelectionHighlight

                #region StyleMarkerOne

                AddAdornmentLayer(ref _wpfView, "MireRex_SSMSTools2019_StyleMarkerOne");
                _layers.Add(_wpfView.GetAdornmentLayer("MireRex_SSMSTools2019_StyleMarkerOne"));
                _layersBruches.Add(null);
                _layersPen.Add(new Pen(new SolidColorBrush(Colors.Transparent), 0.5));
                _layersPen[_layersPen.Count - 1].Freeze();
                _selectedTexts.Add(new List<string>());

                #endregion StyleMarkerOne

                #region StyleMarkerTwo

                AddAdornmentLayer(ref _wpfView, "MireRex_SSMSTools2019_StyleMarkerTwo");
                _layers.Add(_wpfView.GetAdornmentLayer("MireRex_SSMSTools2019_StyleMarkerTwo"));
                _layersBruches.Add(null);
                _layersPen.Add(new Pen(new SolidColorBrush(Colors.Transparent), 0.5));
                _layersPen[_layersPen.Count - 1].Freeze();
                _selectedTexts.Add(new List<string>());

                #endregion StyleMarkerTwo

                #region StyleMarkerThree

                AddAdornmentLayer(ref _wpfView, "MireRex_SSMSTools2019_StyleMarkerThree");
                _layers.Add(_wpfView.GetAdornmentLayer("MireRex_SSMSTools2019_StyleMarkerThree"));
                _layersBruches.Add(null);
                _layersPen.Add(new Pen(new SolidColorBrush(Colors.Transparent), 0.5));
                _layersPen[_layersPen.Count - 1].Freeze();
                _selectedTexts.Add(new List<string>());

                #endregion StyleMarkerThree

                #region StyleMarkerFour

                AddAdornmentLayer(ref _wpfView, "MireRex_SSMSTools2019_StyleMarkerFour");
                _layers.Add(_wpfView.GetAdornmentLayer("MireRex_SSMSTools2019_StyleMarkerFour"));
                _layersBruches.Add(null);
                _layersPen.Add(new Pen(new SolidColorBrush(Colors.Transparent), 0.5));
                _layersPen[_layersPen.Count - 1].Freeze();
                _selectedTexts.Add(new List<string>());

                #endregion StyleMarkerFour

                #region StyleMarkerFive

                AddAdornmentLayer(ref _wpfView, "MireRex_SSMSTools2019_StyleMarkerFive");
                _layers.Add(_wpfView.GetAdornmentLayer("MireRex_SSMSTools2019_StyleMarkerFive"));
                _layersBruches.Add(null);
                _layersPen.Add(new Pen(new SolidColorBrush(Colors.Transparent), 0.5));
                _layersPen[_layersPen.Count - 1].Freeze();
                _selectedTexts.Add(new List<string>());

                #endregion StyleMarkerFive

                #region StyleMarkerSix

                AddAdornmentLayer(ref _wpfView, "MireRex_SSMSTools2019_StyleMarkerSix");
                _layers.Add(_wpfView.GetAdornmentLayer("MireRex_SSMSTools2019_StyleMarkerSix"));
                _layersBruches.Add(null);
                _layersPen.Add(new Pen(new SolidColorBrush(Colors.Transparent), 0.5));
                _layersPen[_layersPen.Count - 1].Freeze();
                _selectedTexts.Add(new List<string>());

                #endregion StyleMarkerSix

                #region StyleMarkerSeven

                AddAdornmentLayer(ref _wpfView, "MireRex_SSMSTools2019_StyleMarkerSeven");
                _layers.Add(_wpfView.GetAdornmentLayer("MireRex_SSMSTools2019_StyleMarkerSeven"));
                _layersBruches.Add(null);
                _layersPen.Add(new Pen(new SolidColorBrush(Colors.Transparent), 0.5));
                _layersPen[_layersPen.Count - 1].Freeze();
                _selectedTexts.Add(new List<string>());

                #endregion StyleMarkerSeven

                #region StyleMarkerEight

                AddAdornmentLayer(ref _wpfView, "MireRex_SSMSTools2019_StyleMarkerEight");
                _layers.Add(_wpfView.GetAdornmentLayer("MireRex_SSMSTools2019_StyleMarkerEight"));
                _layersBruches.Add(null);
                _layersPen.Add(new Pen(new SolidColorBrush(Colors.Transparent), 0.5));
                _layersPen[_layersPen.Count - 1].Freeze();
                _selectedTexts.Add(new List<string>());

                #endregion StyleMarkerEight

                #region StyleMarkerNine

                AddAdornmentLayer(ref _wpfView, "MireRex_SSMSTools2019_StyleMarkerNine");
                _layers.Add(_wpfView.GetAdornmentLayer("MireRex_SSMSTools2019_StyleMarkerNine"));
                _layersBruches.Add(null);
                _layersPen.Add(new Pen(new SolidColorBrush(Colors.Transparent), 0.5));
                _layersPen[_layersPen.Count - 1].Freeze();
                _selectedTexts.Add(new List<string>());

                #endregion StyleMarkerNine

                #region StyleMarkerTen

                AddAdornmentLayer(ref _wpfView, "MireRex_SSMSTools2019_StyleMarkerTen");
                _layers.Add(_wpfView.GetAdornmentLayer("MireRex_SSMSTools2019_StyleMarkerTen"));
                _layersBruches.Add(null);
                _layersPen.Add(new Pen(new SolidColorBrush(Colors.Transparent), 0.5));
                _layersPen[_layersPen.Count - 1].Freeze();
                _selectedTexts.Add(new List<string>());

                #endregion StyleMarkerTen

            }
            catch (Exception ex) { throw ex; }
        }

        /// <summary>
        /// Builds the stack entry that pairs the layer element with its name and rank.
        /// GetAdornmentLayerInsertIndex later reads this entry's Rank field.
        /// </summary>
        private object CreateUIElementDataInstance(Type UIElementDataType, UIElement AdornmentLayer, string AdornmentLayerName, int AdornmentLayerID)
        {
            object UIElementInstance = null;
            try { UIElementInstance = CreateInternalObjectInstance(UIElementDataType, AdornmentLayer, AdornmentLayerName, AdornmentLayerID); }
            catch (Exception ex) { throw ex; }
            return UIElementInstance;
        }

        /// <summary>
        /// With BindingFlags.CreateInstance, InvokeMember ignores the member name and calls a
        /// constructor matching the three arguments. The int and bool arguments are passed boxed. A
        /// null ObjectType, which the type lookups return when the type is not found, makes this
        /// call throw.
        /// </summary>
        private object CreateInternalObjectInstance(Type ObjectType, object FirstValue, object SecondValue, object ThirdValue)
        {
            object NewObjectInstance = null;
            try
            {
                NewObjectInstance = ObjectType.InvokeMember(ObjectType.Name,
                                                               BindingFlags.CreateInstance,
                                                               null,
                                                               null,
                                                               new[] { FirstValue, SecondValue, ThirdValue });
            }
            catch (Exception ex) { throw ex; }
            return NewObjectInstance;
        }

        /// <summary>
        /// Linear scan over the rank-ordered elements. Example: existing ranks 10, 20, 30 with new
        /// rank 25 give index 2, new rank 40 gives index 3 (append), and an empty list gives index
        /// 0. Equal ranks stop nothing, so a tie is inserted after the existing entry.
        /// </summary>
        private int GetAdornmentLayerInsertIndex(Type UIElementDataType, ref IList ElementsField, int AdornmentLayerID)
        {
            int ElementsIndex = 0;
            int TempValue = -1;
            try
            {
                while (ElementsIndex < ElementsField.Count)
                {
                    TempValue = (int)UIElementDataType.GetField("Rank", BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public).GetValue(ElementsField[ElementsIndex]);
                    if (TempValue > AdornmentLayerID) { break; }
                    ElementsIndex++;
                }
            }
            catch (Exception ex) { throw ex; }
            finally { GC.ReRegisterForFinalize(TempValue); }
            return ElementsIndex;
        }

        private Type GetAdornmentLayerType(ref object BaseLayer)
        {
            Type AdornmentLayerType = null;
            // The type is looked up in the assembly of the concrete base layer. Assembly.GetType
            // returns null if that assembly lacks the type.
            try { AdornmentLayerType = BaseLayer.GetType().Assembly.GetType("Microsoft.VisualStudio.Text.Editor.Implementation.AdornmentLayer"); }
            catch (Exception ex) { throw ex; }
            return AdornmentLayerType;
        }

        private object GetBaseLayer(ref IWpfTextView WPFView)
        {
            object WPFViewCurrent = null;
            // Reads the private _baseLayer field of the concrete view object. All the later
            // lookups run against this object.
            try { WPFViewCurrent = WPFView.GetType().GetField("_baseLayer", BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public).GetValue(WPFView); }
            catch (Exception ex) { throw ex; }
            return WPFViewCurrent;
        }

        private UIElementCollection GetBaseLayerChildrenProperty(ref object BaseLayer)
        {
            UIElementCollection ChildrenProperty = null;
            // The base layer's Children collection holds the actual WPF layer elements in drawing
            // order, where later children are drawn on top.
            try { ChildrenProperty = (UIElementCollection)BaseLayer.GetType().GetProperty("Children", BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public).GetValue(BaseLayer); }
            catch (Exception ex) { throw ex; }
            return ChildrenProperty;
        }

        private IList GetBaseLayerElementsField(ref object BaseLayer)
        {
            IList ElementsField = null;
            // _elements holds one UIElementData per child, in the same order as Children.
            try { ElementsField = (IList)BaseLayer.GetType().GetField("_elements", BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public).GetValue(BaseLayer); }
            catch (Exception ex) { throw ex; }
            return ElementsField;
        }

        private Dictionary<string, int> GetBaseLayerOrderedViewLayerDefinitionsField(ref object BaseLayer)
        {
            Dictionary<string, int> OrderedViewLayerDefinitionsField = null;
            // Maps each layer name to its rank. Both "Text" and "SelectionAndProvisionHighlight"
            // must be present for GetNewAdornmentLayerID, or its indexer throws.
            try { OrderedViewLayerDefinitionsField = (Dictionary<string, int>)BaseLayer.GetType().GetField("_orderedViewLayerDefinitions", BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public).GetValue(BaseLayer); }
            catch (Exception ex) { throw ex; }
            return OrderedViewLayerDefinitionsField;
        }

        /// <summary>
        /// Searches for a free rank. It starts at the rank of "SelectionAndProvisionHighlight" and
        /// counts up while the rank is taken and not past the "Text" rank. If the result passed
        /// Text, is below the highest rank and is taken, it jumps to the highest rank plus one.
        /// Example: Text=5, selection=3, used 3,4,5,7 gives 3→4→5→6; 6 is free, so the result is 6.
        /// If 6 were taken, the result would be 8. With ranks 3 and 5 used, the result is 4,
        /// between the selection and text layers.
        /// </summary>
        private int GetNewAdornmentLayerID(ref Dictionary<string, int> OrderedViewLayerDefinitionsField)
        {
            int TextViewLayerID = -1;
            int SelectionAndProvisionHighlightLayerID = -1;
            try
            {
                TextViewLayerID = OrderedViewLayerDefinitionsField["Text"];
                SelectionAndProvisionHighlightLayerID = OrderedViewLayerDefinitionsField["SelectionAndProvisionHighlight"];
                while (OrderedViewLayerDefinitionsField.ContainsValue(SelectionAndProvisionHighlightLayerID) && SelectionAndProvisionHighlightLayerID <= TextViewLayerID)
                {
                    SelectionAndProvisionHighlightLayerID++;
                }
                if (SelectionAndProvisionHighlightLayerID > TextViewLayerID &&
                    SelectionAndProvisionHighlightLayerID < OrderedViewLayerDefinitionsField.Aggregate((l, r) => l.Value > r.Value ? l : r).Value)
                {
                    if (OrderedViewLayerDefinitionsField.ContainsValue(SelectionAndProvisionHighlightLayerID))
                    {
                        SelectionAndProvisionHighlightLayerID = OrderedViewLayerDefinitionsField.Aggregate((l, r) => l.Value > r.Value ? l : r).Value + 1;
                    }
                }
            }
            catch (Exception ex) { throw ex; }
            finally { GC.ReRegisterForFinalize(TextViewLayerID); }
            return SelectionAndProvisionHighlightLayerID;
        }

        private Type GetUIElementDataType(ref object BaseLayer)
        {
            Type UIElementDataType = null;
            // The '+' in the name addresses the nested type UIElementData inside ViewStack.
            try { UIElementDataType = BaseLayer.GetType().Assembly.GetType("Microsoft.VisualStudio.Text.Editor.Implementation.ViewStack+UIElementData"); }
            catch (Exception ex) { throw ex; }
            return UIElementDataType;
        }

        /// <summary>
        /// Asks the text manager for the active view with the must-have-focus flag set and with no
        /// buffer filter, then converts it to the WPF view through the editor adapters service. The
        /// result therefore depends on which editor has focus at the moment of the call.
        /// </summary>
        private IWpfTextView GetWPFView()
        {
            IWpfTextView WPFViewCurrent = null;
            IVsTextView IVsTextViewCurrent = null;
            IVsTextManager IVsTextManagerCurrent = null;
            IComponentModel ComponentModelCurrent = null;
            IVsEditorAdaptersFactoryService EditorAdaptersFactoryServiceCurrent = null;

            try
            {
                IVsTextManagerCurrent = (IVsTextManager)ServiceProvider.GetService(typeof(SVsTextManager));
                ComponentModelCurrent = (IComponentModel)ServiceProvider.GetService(typeof(SComponentModel));
                EditorAdaptersFactoryServiceCurrent = ComponentModelCurrent.GetService<IVsEditorAdaptersFactoryService>();
                IVsTextManagerCurrent.GetActiveView(1, null, out IVsTextViewCurrent);
                WPFViewCurrent = EditorAdaptersFactoryServiceCurrent.GetWpfTextView(IVsTextViewCurrent);
            }
            catch (Exception ex) { throw ex; }

            return WPFViewCurrent;
        }

        /// <summary>
        /// If the active document's text differs from the text of the view held here, trimmed on
        /// both sides, the controller assumes the active view has changed. It then moves its
        /// handlers and layers to the new view. Handlers are removed before _wpfView is replaced,
        /// because removal has to target the old view. CreateAllAdornments rebuilds the text lists
        /// empty, so the marked texts are put back and the callers draw them on the new view.
        /// </summary>
        private void ReStartInstance(string CurrentText)
        {
            List<List<string>> CurrentSelectedTexts = _selectedTexts;
            try
            {
                // Example: when the focused editor now shows a different script, the trimmed texts
                // differ and the controller switches views. Edits that only add leading or
                // trailing whitespace are not treated as a change.
                if (CurrentText.Trim() != _wpfView.TextSnapshot.GetText().Trim())
                {
                    // A new delegate instance still removes the earlier subscription, because
                    // delegates to the same method on the same target compare equal.
                    _wpfView.Selection.SelectionChanged -= new EventHandler(OnSelectionChanged);
                    _wpfView.LayoutChanged -= new EventHandler<TextViewLayoutChangedEventArgs>(OnLayoutChanged);
                    _wpfView.Closed -= new EventHandler(OnWPFViewClosed);

                    _wpfView = GetWPFView();
                    CreateAllAdornments();
                    // Only the texts are restored. The brushes come back as null from
                    // CreateAllAdornments and are refilled from the configuration on the next
                    // repaint.
                    _selectedTexts = CurrentSelectedTexts;

                    _wpfView.Selection.SelectionChanged += new EventHandler(OnSelectionChanged);
                    _wpfView.LayoutChanged += new EventHandler<TextViewLayoutChangedEventArgs>(OnLayoutChanged);
                    _wpfView.Closed += new EventHandler(OnWPFViewClosed);
                }
            }
            catch (Exception ex) { throw ex; }
        }

        #endregion setup

        #region colorize

        /// <summary>
        /// Redraws every occurrence of the stored selection text across the whole snapshot. Empty,
        /// whitespace-only and single-punctuation selections, or a switched-off selection
        /// highlight, only clear the layer.
        /// </summary>
        private void ColorizeSelection()
        {
            IWpfTextViewLineCollection AllViewTextLines = null;
            TextSearcher SearchManager = null;
            List<SnapshotSpan> FoundSpans = null;
            TextDocument currentEditor = null;
            try
            {

                if (Constants.HIGHLIGHT_CONFIGURATION.IsSelectionHighlightColorEnabled &&
                   _selectedTexts[SELECTION_HIGHLIGHT_ADORNMENT_POSITION].Count > 0 &&
                   string.IsNullOrEmpty(_selectedTexts[SELECTION_HIGHLIGHT_ADORNMENT_POSITION][0]) == false &&
                   string.IsNullOrWhiteSpace(_selectedTexts[SELECTION_HIGHLIGHT_ADORNMENT_POSITION][0]) == false &&
                   IsValidText(_selectedTexts[SELECTION_HIGHLIGHT_ADORNMENT_POSITION][0]))
                {

                    // The document text read through the automation model serves both as the
                    // switch test in ReStartInstance and as the text handed to the searcher.
                    currentEditor = (TextDocument)_applicationObject.ActiveDocument.Object("TextDocument");
                    ReStartInstance(currentEditor.CreateEditPoint().GetText(currentEditor.EndPoint));

                    // The layer is cleared first so that matches from an earlier selection do not
                    // linger. The new images are then rebuilt from scratch.
                    _layers[SELECTION_HIGHLIGHT_ADORNMENT_POSITION].RemoveAllAdornments();
                    AllViewTextLines = _wpfView.TextViewLines;
                    SearchManager = new TextSearcher();
                    FoundSpans = SearchManager.FindAll(_wpfView.TextSnapshot,
                                                       currentEditor.CreateEditPoint().GetText(currentEditor.EndPoint),
                                                       _selectedTexts[SELECTION_HIGHLIGHT_ADORNMENT_POSITION][0],
                                                       false,
                                                       false);

                    // The brush is cached per layer and replaced when the configuration returns a
                    // different instance. Freeze acts on the configuration's own brush object, so
                    // that instance cannot be modified afterwards.
                    if (_layersBruches[SELECTION_HIGHLIGHT_ADORNMENT_POSITION] == null)
                    {
                        _layersBruches[SELECTION_HIGHLIGHT_ADORNMENT_POSITION] = Constants.HIGHLIGHT_CONFIGURATION.SelectionHighlightBrush;
                        _layersBruches[SELECTION_HIGHLIGHT_ADORNMENT_POSITION].Freeze();
                    }
                    else
                    {
                        if (_layersBruches[SELECTION_HIGHLIGHT_ADORNMENT_POSITION] != Constants.HIGHLIGHT_CONFIGURATION.SelectionHighlightBrush)
                        {
                            _layersBruches[SELECTION_HIGHLIGHT_ADORNMENT_POSITION] = Constants.HIGHLIGHT_CONFIGURATION.SelectionHighlightBrush;
                            _layersBruches[SELECTION_HIGHLIGHT_ADORNMENT_POSITION].Freeze();
                        }
                    }

                    foreach (var CurrentSpan in FoundSpans)
                    {
                        // GetMarkerGeometry yields null for matches outside the formatted lines,
                        // so only visible matches get images here. Others are drawn on a later
                        // LayoutChanged.
                        Geometry TextViewGeometry = AllViewTextLines.GetMarkerGeometry(CurrentSpan);
                        if (TextViewGeometry != null)
                        {
                            var newDrawing = new GeometryDrawing(_layersBruches[SELECTION_HIGHLIGHT_ADORNMENT_POSITION], _layersPen[SELECTION_HIGHLIGHT_ADORNMENT_POSITION], TextViewGeometry);
                            newDrawing.Freeze();

                            var newDrawingImage = new DrawingImage(newDrawing);
                            newDrawingImage.Freeze();

                            var newImage = new Image
                            {
                                Source = newDrawingImage
                            };

                            // The drawing image's content starts at the geometry bounds, so
                            // offsetting the Image by Bounds.Left and Bounds.Top places the
                            // rectangle over the matched text.
                            Canvas.SetLeft(newImage, TextViewGeometry.Bounds.Left);
                            Canvas.SetTop(newImage, TextViewGeometry.Bounds.Top);
                            _layers[SELECTION_HIGHLIGHT_ADORNMENT_POSITION].AddAdornment(AdornmentPositioningBehavior.OwnerControlled,
                                                                                         CurrentSpan,
                                                                                         null,
                                                                                         newImage,
                                                                                         null);
                        }
                    }
                }
                else { _layers[SELECTION_HIGHLIGHT_ADORNMENT_POSITION].RemoveAllAdornments(); }
            }
            catch (Exception ex) { throw ex; }
        }

        /// <summary>
        /// Returns false only when the trimmed text is one character long and the text appears in
        /// the fixed character list. Example: "." gives false, "a" gives true, and any text that
        /// trims to two or more characters gives true. Callers check for null and empty before
        /// calling, since Trim would throw on null.
        /// </summary>
        private bool IsValidText(string Text)
        {
            bool RetVal = true;
            try
            {
                if (Text.Trim().Length == 1)
                {
                    if ((" |\r\n.,()[]=-+*/\\{}&#$@!:;<>?\"'`~´^¡¢£¤¥¦§¨©ª«»¬\u00AD®¯°±²³µ¶·¸¹º¼½¾¿÷".IndexOf(Text)) > -1)
                    {
                        RetVal = false;
                    }
                }
            }
            catch (Exception ex) { throw ex; }
            return RetVal;
        }

        /// <summary>
        /// Paints the union of the matches for every text the marker holds. Overlapping texts draw
        /// overlapping images, so with "Orders" and "Ord" on the same marker each "Orders"
        /// occurrence receives two rectangles. The layer is cleared first, so removed texts
        /// disappear on the next call.
        /// </summary>
        private void ApplyStyleMarkerInternal(int StyleMarkerID)
        {
            TextDocument currentEditor = null;
            IWpfTextViewLineCollection AllViewTextLines = null;
            TextSearcher SearchManager = null;
            List<SnapshotSpan> FoundSpans = null;
            IWpfTextView CurrentWPFView = GetWPFView();

            try
            {

                // A marker whose list contains only empty strings is not painted and its old
                // images are left as they are.
                if (_selectedTexts[StyleMarkerID].Count > 0 && _selectedTexts[StyleMarkerID].Exists(item => string.IsNullOrEmpty(item) == false))
                {
                    currentEditor = (TextDocument)_applicationObject.ActiveDocument.Object("TextDocument");
                    ReStartInstance(currentEditor.CreateEditPoint().GetText(currentEditor.EndPoint));

                    _layers[StyleMarkerID].RemoveAllAdornments();
                    AllViewTextLines = _wpfView.TextViewLines;
                    SearchManager = new TextSearcher();
                    FoundSpans = new List<SnapshotSpan>();
                    foreach (var CurrentSelectedText in _selectedTexts[StyleMarkerID])
                    {
                        if (string.IsNullOrEmpty(CurrentSelectedText) == false)
                        {
                            FoundSpans.AddRange(SearchManager.FindAll(_wpfView.TextSnapshot,
                                                                      currentEditor.CreateEditPoint().GetText(currentEditor.EndPoint),
                                                                      CurrentSelectedText,
                                                                      false,
                                                                      false));
                        }
                    }

                    // GetBrushById returns a configuration brush, and the Freeze below runs on
                    // every call, which freezes that configuration instance.
                    if (_layersBruches[StyleMarkerID] == null)
                    {
                        _layersBruches[StyleMarkerID] = this.GetBrushById(StyleMarkerID);
                    }
                    else
                    {
                        if (_layersBruches[StyleMarkerID] != this.GetBrushById(StyleMarkerID))
                        {
                            _layersBruches[StyleMarkerID] = this.GetBrushById(StyleMarkerID);
                        }
                    }

                    _layersBruches[StyleMarkerID].Freeze();

                    foreach (var CurrentSpan in FoundSpans)
                    {
                        Geometry TextViewGeometry = AllViewTextLines.GetMarkerGeometry(CurrentSpan);
                        if (TextViewGeometry != null)
                        {
                            var newDrawing = new GeometryDrawing(_layersBruches[StyleMarkerID],
                                                                 _layersPen[StyleMarkerID],
                                                                 TextViewGeometry);
                            newDrawing.Freeze();

                            var newDrawingImage = new DrawingImage(newDrawing);
                            newDrawingImage.Freeze();

                            var newImage = new Image
                            {
                                Source = newDrawingImage
                            };

                            Canvas.SetLeft(newImage, TextViewGeometry.Bounds.Left);
                            Canvas.SetTop(newImage, TextViewGeometry.Bounds.Top);
                            // The z-index equals the marker ID, so images in higher-numbered
                            // markers carry larger z-index values.
                            Panel.SetZIndex(newImage, StyleMarkerID);
                            _layers[StyleMarkerID].AddAdornment(AdornmentPositioningBehavior.OwnerControlled,
                                                                CurrentSpan,
                                                                null,
                                                                newImage,
                                                                null);
                        }
                    }

                }
            }
            catch (Exception ex) { throw ex; }
        }

        /// <summary>
        /// Redraws every marker that already has texts, without adding the current selection.
        /// </summary>
        private void ApplyStyleMarkers()
        {
            try
            {

                for (int MarkerID = STYLE_MARKER_ONE_ADORNMENT_POSITION; MarkerID <= STYLE_MARKER_TEN_ADORNMENT_POSITION; MarkerID++)
                {
                    // Empty markers are skipped, which avoids reading the document and calling
                    // ReStartInstance for them.
                    if (_selectedTexts[MarkerID].Count > 0) { ApplyStyleMarkerInternal(MarkerID); }
                }
            }
            catch (Exception ex) { throw ex; }
        }

        /// <summary>
        /// Maps marker IDs 1 to 10 to the corresponding configuration brushes. Any other ID returns
        /// null.
        /// </summary>
        private Brush GetBrushById(int StyleMarkerID)
        {
            Brush RetVal = null;
            try
            {
                switch (StyleMarkerID)
                {
                    case 1: RetVal = Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerOneBrush; break;
                    case 2: RetVal = Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerTwoBrush; break;
                    case 3: RetVal = Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerThreeBrush; break;
                    case 4: RetVal = Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerFourBrush; break;
                    case 5: RetVal = Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerFiveBrush; break;
                    case 6: RetVal = Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerSixBrush; break;
                    case 7: RetVal = Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerSevenBrush; break;
                    case 8: RetVal = Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerEightBrush; break;
                    case 9: RetVal = Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerNineBrush; break;
                    case 10: RetVal = Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerTenBrush; break;
                }
            }
            catch (Exception ex) { throw ex; }

            return RetVal;
        }

        #endregion colorize
    }
}
