/*
 * Keeps one selection highlight colour and ten style marker colours as three-byte RGB arrays,
 * stores them as JSON in HighlightConfiguration.json under Constants.AppDataPath, and derives from
 * each a WPF Color, a half-transparent WPF brush and a 32x32 GDI+ swatch, plus one composite icon
 * of all eleven. Writing a byte property repaints its swatch and the composite, while the Reset
 * methods change bytes in place and leave repainting to the Recreate methods. Load builds an
 * instance through the constructor and setters, and Save writes it back. A FileSystemWatcher
 * reports later writes through OnConfigurationUpdated and mutes the one caused by Save.
 */
using Newtonsoft.Json;
using System;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Media;

namespace MireRex.SSMSTools2019.SaveFiles
{
    /// <summary>
    /// Json.NET builds an instance with the public parameterless constructor, so defaults, icons
    /// and possibly a watcher exist before the stored arrays reach the setters. Only the public
    /// properties without JsonIgnore are written: the enabled flag and the eleven byte arrays. Each
    /// array is written as a base64 string, Json.NET's default for byte[].
    /// </summary>
    [JsonObjectAttribute("HighlightConfiguration")]
    public class HighlightConfiguration : IDisposable
    {
        #region Constants

        /// <summary>
        /// Positions of the eleven colours in one ordered list: 0 is the selection highlight and 1
        /// to 10 are style markers one to ten. MoveColorUp and MoveColorDown switch on these
        /// values, and a move swaps the colour at a position with the colour at the position above
        /// or below it.
        /// </summary>
        private const byte SELECT_HIGHLIGHT_POSITION = 0;

        private const byte STYLE_MARKER_ONE_POSITION = 1;

        private const byte STYLE_MARKER_TWO_POSITION = 2;

        private const byte STYLE_MARKER_THREE_POSITION = 3;

        private const byte STYLE_MARKER_FOUR_POSITION = 4;

        private const byte STYLE_MARKER_FIVE_POSITION = 5;

        private const byte STYLE_MARKER_SIX_POSITION = 6;

        private const byte STYLE_MARKER_SEVEN_POSITION = 7;

        private const byte STYLE_MARKER_EIGHT_POSITION = 8;

        private const byte STYLE_MARKER_NINE_POSITION = 9;

        /// <summary>
        /// Ten is the last position, so MoveColorUp accepts it and swaps it with nine, while
        /// MoveColorDown stops at nine because nothing lies below ten.
        /// </summary>
        private const byte STYLE_MARKER_TEN_POSITION = 10;
        #endregion

        #region Attributes

        /// <summary>
        /// Name of the stored file inside Constants.AppDataPath. Load, Save, the constructor and
        /// OnFileUpdated combine it with that folder. CheckForUpdates uses it as the watcher
        /// filter, so writes to other files in the folder raise nothing.
        /// </summary>
        private static readonly string _defaultFileName = "HighlightConfiguration.json";

        /// <summary>
        /// Set once by Dispose, which checks it first, so a second call releases nothing again.
        /// </summary>
        private bool _isDisposed = false;

        /// <summary>
        /// When false, Validate skips the transparency check for the selection highlight. The
        /// colour bytes are still kept, saved and drawn into the icons.
        /// </summary>
        private bool _isSelectionHighlightColorEnabled = true;

        /// <summary>
        /// When this is false, OnFileUpdated skips exactly one change notification and then turns
        /// it back on. Save clears it so that the write it causes is not reported as an
        /// outside change.
        /// </summary>
        private bool _checkUpdated = true;

        /// <summary>
        /// Time reported with OnConfigurationUpdated. The constructor sets it to the current time,
        /// and Load replaces it with the file's last write time. OnFileUpdated replaces it with the
        /// file's last access time, and ReLoad copies it from the freshly loaded instance.
        /// </summary>
        private DateTime _lastUpdatedTime = DateTime.MinValue;

        /// <summary>
        /// Raised from OnFileUpdated after a write to the file and from ReLoad when asked.
        /// OnFileUpdated runs as a FileSystemWatcher callback with no SynchronizingObject set, so
        /// handlers are called on a thread-pool thread and must move to a UI thread themselves.
        /// </summary>
        public event ConfigurationUpdated OnConfigurationUpdated = null;

        /// <summary>
        /// Time of the last raised change notice, which OnFileUpdated uses to drop notices arriving
        /// within one second of it. It starts at construction time, so a write in the first second
        /// of an instance's life raises nothing.
        /// </summary>
        private DateTime _lastEventRise = DateTime.Now;

        /// <summary>
        /// The watcher currently attached to OnFileUpdated, or null if none has been started.
        /// CheckForUpdates replaces it and disposes the previous one, and Dispose releases it.
        /// </summary>
        private FileSystemWatcher _watchChanges = null;

        #endregion

        #region Windows bytes attributes

        /// <summary>
        /// Selection highlight colour as {R, G, B}. Every consumer reads indexes 0 to 2, so the
        /// array must hold at least three bytes, and ChangeBytesColorsPosition needs exactly three.
        /// </summary>
        private byte[] _selectionHighlight = null;

        /// <summary>
        /// Marker arrays one to ten follow the same {R, G, B} layout. The setters and ReLoad
        /// replace them. MoveColorUp, MoveColorDown and the Reset methods change their contents in
        /// place, so an array obtained from a getter can change colour later.
        /// </summary>
        private byte[] _styleMarkerOne = null;

        private byte[] _styleMarkerTwo = null;

        private byte[] _styleMarkerThree = null;

        private byte[] _styleMarkerFour = null;

        private byte[] _styleMarkerFive = null;

        private byte[] _styleMarkerSix = null;

        private byte[] _styleMarkerSeven = null;

        private byte[] _styleMarkerEight = null;

        private byte[] _styleMarkerNine = null;

        private byte[] _styleMarkerTen = null;
        #endregion

        #region Shared Icon Attributes

        /// <summary>
        /// Swatches handed out by the Icon properties. CreateIcon makes each 32x32 bitmap the first
        /// time and afterwards repaints the same object, so a caller holding one sees later colour
        /// changes. Dispose disposes all of them.
        /// </summary>
        private Bitmap _selectionHighlightIcon = null;

        private Bitmap _styleMarkerOneIcon = null;

        private Bitmap _styleMarkerTwoIcon = null;

        private Bitmap _styleMarkerThreeIcon = null;

        private Bitmap _styleMarkerFourIcon = null;

        private Bitmap _styleMarkerFiveIcon = null;

        private Bitmap _styleMarkerSixIcon = null;

        private Bitmap _styleMarkerSevenIcon = null;

        private Bitmap _styleMarkerEightIcon = null;

        private Bitmap _styleMarkerNineIcon = null;

        private Bitmap _styleMarkerTenIcon = null;

        /// <summary>
        /// Composite 32x32 icon showing all eleven colours as 6x6 squares on black, drawn by
        /// CreateRemoveAllMarkersIcon. It has no byte array of its own.
        /// </summary>
        private Bitmap _removeAllMarkersIcon = null;
        #endregion

        #region Constructor

        /// <summary>
        /// Builds a default configuration: three-byte arrays, default colours, all swatches and the
        /// composite, a current timestamp, and a watcher when the stored file is already there.
        /// Json.NET runs this same constructor in Load before applying the stored values.
        /// </summary>
        public HighlightConfiguration()
        {
            // All eleven arrays are allocated before any reset. A Reset method that found a null
            // array would assign a new one through the property setter, and that setter's icon
            // rebuild reads every array and would fail on the ones still null.
            _selectionHighlight = new byte[3];

            _styleMarkerOne = new byte[3];

            _styleMarkerTwo = new byte[3];

            _styleMarkerThree = new byte[3];

            _styleMarkerFour = new byte[3];

            _styleMarkerFive = new byte[3];

            _styleMarkerSix = new byte[3];

            _styleMarkerSeven = new byte[3];

            _styleMarkerEight = new byte[3];

            _styleMarkerNine = new byte[3];

            _styleMarkerTen = new byte[3];

            // The resets write the default bytes into these arrays in place, which repaints no
            // icon.
            ResetAllStyles();

            // Creates the twelve bitmaps for the first time, since the resets above did not.
            RecreateAllIcons();

            // Load overwrites this with the file's write time when the instance comes from a
            // stored file.
            _lastUpdatedTime = DateTime.Now;

            // Watching starts only when the file exists; otherwise Save starts the watcher after
            // it first creates the file. An existing file also means the folder exists, and the
            // watcher's Path setter requires an existing folder.
            if (File.Exists(Path.Combine(Constants.AppDataPath, _defaultFileName)))
                CheckForUpdates();
        }

        #endregion

        #region Destructor

        /// <summary>
        /// Not serialized. It becomes true at the end of the first Dispose call; only Dispose reads
        /// it.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore()]
        public bool IsDisposed
        {
            get { return _isDisposed; }

            private set
            {
                _isDisposed = value;
            }
        }
        #endregion

        #region Properties and Setters

        /// <summary>
        /// Plain flag with no side effects on assignment. Only Validate reads it, and it
        /// round-trips through the JSON file.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("isshce")]
        public bool IsSelectionHighlightColorEnabled
        {
            get { return _isSelectionHighlightColorEnabled; }

            set
            {
                _isSelectionHighlightColorEnabled = value;
            }
        }

        /// <summary>
        /// Not serialized, because the value comes from the file system instead. The internal
        /// setter lets Load and OnFileUpdated stamp it after reading the file's times.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore()]
        public DateTime LastUpdatedTime
        {
            get { return _lastUpdatedTime; }

            internal set
            {
                _lastUpdatedTime = value;
            }
        }
        #endregion

        #region Graphics bytes Properties and Setters

        /// <summary>
        /// The getter returns the live array, so writing its elements changes the colour without
        /// repainting any icon; the Reset methods rely on this.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("shc", Required = Newtonsoft.Json.Required.Default)]
        public byte[] SelectionHighlight
        {
            get { return _selectionHighlight; }

            set
            {
                // The array is stored as given, not copied, so the caller and this instance share
                // it afterwards.
                _selectionHighlight = value;

                // Repaints this swatch and then the composite. Icon drawing reads indexes 0 to 2
                // of every array, so a null or shorter array makes this throw after the field has
                // already been replaced.
                RecreateSelectionHighlightColorIcon();
            }
        }

        /// <summary>
        /// Marker one is position 1 in the move order, and its 6x6 square sits at (1, 1) in the
        /// composite icon. During Load, Json.NET passes the stored array here, which repaints the
        /// swatch and the composite.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("smoc", Required = Newtonsoft.Json.Required.Default)]
        public byte[] StyleMarkerOne
        {
            get { return _styleMarkerOne; }

            set
            {
                _styleMarkerOne = value;

                RecreateStyleMarkerOneIcon();
            }
        }

        /// <summary>
        /// Marker two, position 2, is drawn at (9, 1) in the composite. Its getter returns the live
        /// array that MoveColorUp and MoveColorDown change in place.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("smtc", Required = Newtonsoft.Json.Required.Default)]
        public byte[] StyleMarkerTwo
        {
            get { return _styleMarkerTwo; }

            set
            {
                _styleMarkerTwo = value;

                RecreateStyleMarkerTwoIcon();
            }
        }

        /// <summary>
        /// Marker three, position 3, is drawn at (17, 1) in the composite. Like every marker
        /// setter, this one repaints its own swatch and then the whole composite.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("smrc", Required = Newtonsoft.Json.Required.Default)]
        public byte[] StyleMarkerThree
        {
            get { return _styleMarkerThree; }

            set
            {
                _styleMarkerThree = value;

                RecreateStyleMarkerThreeIcon();
            }
        }

        /// <summary>
        /// Marker four, position 4, is drawn at (25, 1), the right end of the composite's top row.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("smfc", Required = Newtonsoft.Json.Required.Default)]
        public byte[] StyleMarkerFour
        {
            get { return _styleMarkerFour; }

            set
            {
                _styleMarkerFour = value;

                RecreateStyleMarkerFourIcon();
            }
        }

        /// <summary>
        /// Marker five, position 5, is drawn at (1, 13), on the left edge of the composite's middle
        /// row.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("smic", Required = Newtonsoft.Json.Required.Default)]
        public byte[] StyleMarkerFive
        {
            get { return _styleMarkerFive; }

            set
            {
                _styleMarkerFive = value;

                RecreateStyleMarkerFiveIcon();
            }
        }

        /// <summary>
        /// Marker six, position 6, is drawn at (25, 13), on the right edge of the composite's
        /// middle row.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("smsc", Required = Newtonsoft.Json.Required.Default)]
        public byte[] StyleMarkerSix
        {
            get { return _styleMarkerSix; }

            set
            {
                _styleMarkerSix = value;

                RecreateStyleMarkerSixIcon();
            }
        }

        /// <summary>
        /// Marker seven, position 7, is drawn at (1, 25), the start of the composite's bottom row.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("smvc", Required = Newtonsoft.Json.Required.Default)]
        public byte[] StyleMarkerSeven
        {
            get { return _styleMarkerSeven; }

            set
            {
                _styleMarkerSeven = value;

                RecreateStyleMarkerSevenIcon();
            }
        }

        /// <summary>
        /// Marker eight, position 8, is drawn at (9, 25) in the composite's bottom row.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("smec", Required = Newtonsoft.Json.Required.Default)]
        public byte[] StyleMarkerEight
        {
            get { return _styleMarkerEight; }

            set
            {
                _styleMarkerEight = value;

                RecreateStyleMarkerEightIcon();
            }
        }

        /// <summary>
        /// Marker nine, position 9, is drawn at (17, 25) in the composite's bottom row.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("smnc", Required = Newtonsoft.Json.Required.Default)]
        public byte[] StyleMarkerNine
        {
            get { return _styleMarkerNine; }

            set
            {
                _styleMarkerNine = value;

                RecreateStyleMarkerNineIcon();
            }
        }

        /// <summary>
        /// Marker ten, position 10, is drawn at (25, 25), the bottom-right corner of the composite.
        /// It is reached by MoveColorUp(10) and MoveColorDown(9).
        /// </summary>
        [Newtonsoft.Json.JsonProperty("smtnc", Required = Newtonsoft.Json.Required.Default)]
        public byte[] StyleMarkerTen
        {
            get { return _styleMarkerTen; }

            set
            {
                _styleMarkerTen = value;

                RecreateStyleMarkerTenIcon();
            }
        }
        #endregion

        #region Graphic Brush Properties and Setters

        /// <summary>
        /// Not serialized. Each read builds a new SolidColorBrush from the current bytes with alpha
        /// fixed at 128, about half opaque, so a brush taken earlier does not follow later changes.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore()]
        public System.Windows.Media.Brush SelectionHighlightBrush
        {
            get
            {
                System.Windows.Media.Brush Result = null;

                try
                {
                    // With the default bytes {155, 255, 155} this gives ARGB (128, 155, 255, 155).
                    // Reading it with a null or short array throws from the indexer.
                    Result = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(128, SelectionHighlight[0], SelectionHighlight[1], SelectionHighlight[2]));
                }
                catch (Exception Ex)
                {
                    throw Ex;
                }

                return Result;
            }

            // Assignments are ignored; the brush is always derived from SelectionHighlight.
            set
            {

            }
        }


        /// <summary>
        /// Half-opaque brush from StyleMarkerOne, rebuilt on each read. With the default {255, 255,
        /// 155} it is ARGB (128, 255, 255, 155), and assigning a brush has no effect.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore()]
        public System.Windows.Media.Brush StyleMarkerOneBrush
        {
            get
            {
                System.Windows.Media.Brush Result = null;

                try
                {
                    Result = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(128, StyleMarkerOne[0], StyleMarkerOne[1], StyleMarkerOne[2]));
                }
                catch (Exception Ex)
                {
                    throw Ex;
                }

                return Result;
            }

            set
            {

            }
        }

        /// <summary>
        /// With the default {155, 205, 155} it is ARGB (128, 155, 205, 155); the setter discards
        /// its value.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore()]
        public System.Windows.Media.Brush StyleMarkerTwoBrush
        {
            get
            {
                System.Windows.Media.Brush Result = null;

                try
                {
                    Result = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(128, StyleMarkerTwo[0], StyleMarkerTwo[1], StyleMarkerTwo[2]));
                }
                catch (Exception Ex)
                {
                    throw Ex;
                }

                return Result;
            }

            set
            {

            }
        }

        /// <summary>
        /// With the default {155, 255, 255} it is ARGB (128, 155, 255, 255); the setter discards
        /// its value.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore()]
        public System.Windows.Media.Brush StyleMarkerThreeBrush
        {
            get
            {
                System.Windows.Media.Brush Result = null;

                try
                {
                    Result = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(128, StyleMarkerThree[0], StyleMarkerThree[1], StyleMarkerThree[2]));
                }
                catch (Exception Ex)
                {
                    throw Ex;
                }

                return Result;
            }

            set
            {

            }
        }

        /// <summary>
        /// With the default {155, 157, 255} it is ARGB (128, 155, 157, 255); the setter discards
        /// its value.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore()]
        public System.Windows.Media.Brush StyleMarkerFourBrush
        {
            get
            {
                System.Windows.Media.Brush Result = null;

                try
                {
                    Result = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(128, StyleMarkerFour[0], StyleMarkerFour[1], StyleMarkerFour[2]));
                }
                catch (Exception Ex)
                {
                    throw Ex;
                }

                return Result;
            }

            set
            {

            }
        }

        /// <summary>
        /// With the default {253, 125, 55} it is ARGB (128, 253, 125, 55); the setter discards its
        /// value.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore()]
        public System.Windows.Media.Brush StyleMarkerFiveBrush
        {
            get
            {
                System.Windows.Media.Brush Result = null;

                try
                {
                    Result = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(128, StyleMarkerFive[0], StyleMarkerFive[1], StyleMarkerFive[2]));
                }
                catch (Exception Ex)
                {
                    throw Ex;
                }

                return Result;
            }

            set
            {

            }
        }

        /// <summary>
        /// With the default {255, 205, 155} it is ARGB (128, 255, 205, 155); the setter discards
        /// its value.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore()]
        public System.Windows.Media.Brush StyleMarkerSixBrush
        {
            get
            {
                System.Windows.Media.Brush Result = null;

                try
                {
                    Result = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(128, StyleMarkerSix[0], StyleMarkerSix[1], StyleMarkerSix[2]));
                }
                catch (Exception Ex)
                {
                    throw Ex;
                }

                return Result;
            }

            set
            {

            }
        }

        /// <summary>
        /// With the default {253, 54, 54} it is ARGB (128, 253, 54, 54); the setter discards its
        /// value.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore()]
        public System.Windows.Media.Brush StyleMarkerSevenBrush
        {
            get
            {
                System.Windows.Media.Brush Result = null;

                try
                {
                    Result = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(128, StyleMarkerSeven[0], StyleMarkerSeven[1], StyleMarkerSeven[2]));
                }
                catch (Exception Ex)
                {
                    throw Ex;
                }

                return Result;
            }

            set
            {

            }
        }

        /// <summary>
        /// With the default {54, 59, 253} it is ARGB (128, 54, 59, 253); the setter discards its
        /// value.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore()]
        public System.Windows.Media.Brush StyleMarkerEightBrush
        {
            get
            {
                System.Windows.Media.Brush Result = null;

                try
                {
                    Result = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(128, StyleMarkerEight[0], StyleMarkerEight[1], StyleMarkerEight[2]));
                }
                catch (Exception Ex)
                {
                    throw Ex;
                }

                return Result;
            }

            set
            {

            }
        }

        /// <summary>
        /// With the default {18, 255, 0} it is ARGB (128, 18, 255, 0); the setter discards its
        /// value.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore()]
        public System.Windows.Media.Brush StyleMarkerNineBrush
        {
            get
            {
                System.Windows.Media.Brush Result = null;

                try
                {
                    Result = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(128, StyleMarkerNine[0], StyleMarkerNine[1], StyleMarkerNine[2]));
                }
                catch (Exception Ex)
                {
                    throw Ex;
                }

                return Result;
            }

            set
            {

            }
        }

        /// <summary>
        /// With the default {191, 141, 255} it is ARGB (128, 191, 141, 255); the setter discards
        /// its value.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore()]
        public System.Windows.Media.Brush StyleMarkerTenBrush
        {
            get
            {
                System.Windows.Media.Brush Result = null;

                try
                {
                    Result = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(128, StyleMarkerTen[0], StyleMarkerTen[1], StyleMarkerTen[2]));
                }
                catch (Exception Ex)
                {
                    throw Ex;
                }

                return Result;
            }

            set
            {

            }
        }
        #endregion

        #region Colors Properties and Setters

        /// <summary>
        /// Not serialized. Reads return the colour fully opaque, and writes replace the byte array
        /// with the colour's R, G and B.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore()]
        public System.Windows.Media.Color SelectionHighlightColor
        {
            get
            {
                System.Windows.Media.Color Result = System.Windows.Media.Colors.Transparent;

                try
                {
                    // FromRgb sets alpha to 255, so the 128 used by SelectionHighlightBrush never
                    // appears here.
                    Result = System.Windows.Media.Color.FromRgb(SelectionHighlight[0], SelectionHighlight[1], SelectionHighlight[2]);
                }
                catch (Exception Ex)
                {
                    throw Ex;
                }

                return Result;
            }

            // A new array is created and goes through the SelectionHighlight setter, so both the
            // swatch and the composite are repainted. The alpha of the given colour is dropped.
            set { SelectionHighlight = new byte[] { value.R, value.G, value.B }; }
        }

        /// <summary>
        /// Opaque colour of marker one. Validate reads it in the transparency check and in every
        /// one of the ten duplicate checks.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore()]
        public System.Windows.Media.Color StyleMarkerOneColor
        {
            get
            {
                System.Windows.Media.Color Result = System.Windows.Media.Colors.Transparent;

                try
                {
                    Result = System.Windows.Media.Color.FromRgb(StyleMarkerOne[0], StyleMarkerOne[1], StyleMarkerOne[2]);
                }
                catch (Exception Ex)
                {
                    throw Ex;
                }

                return Result;
            }

            // Assigning builds a fresh three-byte array, so arrays handed out earlier keep the old
            // colour.
            set { StyleMarkerOne = new byte[] { value.R, value.G, value.B }; }
        }

        /// <summary>
        /// Opaque colour of marker two. With the defaults this is RGB (155, 205, 155).
        /// </summary>
        [Newtonsoft.Json.JsonIgnore()]
        public System.Windows.Media.Color StyleMarkerTwoColor
        {
            get
            {
                System.Windows.Media.Color Result = System.Windows.Media.Colors.Transparent;

                try
                {
                    Result = System.Windows.Media.Color.FromRgb(StyleMarkerTwo[0], StyleMarkerTwo[1], StyleMarkerTwo[2]);
                }
                catch (Exception Ex)
                {
                    throw Ex;
                }

                return Result;
            }

            set { StyleMarkerTwo = new byte[] { value.R, value.G, value.B }; }
        }

        /// <summary>
        /// Opaque colour of marker three. With the defaults this is RGB (155, 255, 255).
        /// </summary>
        [Newtonsoft.Json.JsonIgnore()]
        public System.Windows.Media.Color StyleMarkerThreeColor
        {
            get
            {
                System.Windows.Media.Color Result = System.Windows.Media.Colors.Transparent;

                try
                {
                    Result = System.Windows.Media.Color.FromRgb(StyleMarkerThree[0], StyleMarkerThree[1], StyleMarkerThree[2]);
                }
                catch (Exception Ex)
                {
                    throw Ex;
                }

                return Result;
            }

            set { StyleMarkerThree = new byte[] { value.R, value.G, value.B }; }
        }

        /// <summary>
        /// Opaque colour of marker four. With the defaults this is RGB (155, 157, 255).
        /// </summary>
        [Newtonsoft.Json.JsonIgnore()]
        public System.Windows.Media.Color StyleMarkerFourColor
        {
            get
            {
                System.Windows.Media.Color Result = System.Windows.Media.Colors.Transparent;

                try
                {
                    Result = System.Windows.Media.Color.FromRgb(StyleMarkerFour[0], StyleMarkerFour[1], StyleMarkerFour[2]);
                }
                catch (Exception Ex)
                {
                    throw Ex;
                }

                return Result;
            }

            set { StyleMarkerFour = new byte[] { value.R, value.G, value.B }; }
        }

        /// <summary>
        /// Opaque colour of marker five. With the defaults this is RGB (253, 125, 55).
        /// </summary>
        [Newtonsoft.Json.JsonIgnore()]
        public System.Windows.Media.Color StyleMarkerFiveColor
        {
            get
            {
                System.Windows.Media.Color Result = System.Windows.Media.Colors.Transparent;

                try
                {
                    Result = System.Windows.Media.Color.FromRgb(StyleMarkerFive[0], StyleMarkerFive[1], StyleMarkerFive[2]);
                }
                catch (Exception Ex)
                {
                    throw Ex;
                }

                return Result;
            }

            set { StyleMarkerFive = new byte[] { value.R, value.G, value.B }; }
        }

        /// <summary>
        /// Opaque colour of marker six. With the defaults this is RGB (255, 205, 155).
        /// </summary>
        [Newtonsoft.Json.JsonIgnore()]
        public System.Windows.Media.Color StyleMarkerSixColor
        {
            get
            {
                System.Windows.Media.Color Result = System.Windows.Media.Colors.Transparent;

                try
                {
                    Result = System.Windows.Media.Color.FromRgb(StyleMarkerSix[0], StyleMarkerSix[1], StyleMarkerSix[2]);
                }
                catch (Exception Ex)
                {
                    throw Ex;
                }

                return Result;
            }

            set { StyleMarkerSix = new byte[] { value.R, value.G, value.B }; }
        }

        /// <summary>
        /// Opaque colour of marker seven. With the defaults this is RGB (253, 54, 54).
        /// </summary>
        [Newtonsoft.Json.JsonIgnore()]
        public System.Windows.Media.Color StyleMarkerSevenColor
        {
            get
            {
                System.Windows.Media.Color Result = System.Windows.Media.Colors.Transparent;

                try
                {
                    Result = System.Windows.Media.Color.FromRgb(StyleMarkerSeven[0], StyleMarkerSeven[1], StyleMarkerSeven[2]);
                }
                catch (Exception Ex)
                {
                    throw Ex;
                }

                return Result;
            }

            set { StyleMarkerSeven = new byte[] { value.R, value.G, value.B }; }
        }

        /// <summary>
        /// Opaque colour of marker eight. With the defaults this is RGB (54, 59, 253).
        /// </summary>
        [Newtonsoft.Json.JsonIgnore()]
        public System.Windows.Media.Color StyleMarkerEightColor
        {
            get
            {
                System.Windows.Media.Color Result = System.Windows.Media.Colors.Transparent;

                try
                {
                    Result = System.Windows.Media.Color.FromRgb(StyleMarkerEight[0], StyleMarkerEight[1], StyleMarkerEight[2]);
                }
                catch (Exception Ex)
                {
                    throw Ex;
                }

                return Result;
            }

            set { StyleMarkerEight = new byte[] { value.R, value.G, value.B }; }
        }

        /// <summary>
        /// Opaque colour of marker nine. With the defaults this is RGB (18, 255, 0).
        /// </summary>
        [Newtonsoft.Json.JsonIgnore()]
        public System.Windows.Media.Color StyleMarkerNineColor
        {
            get
            {
                System.Windows.Media.Color Result = System.Windows.Media.Colors.Transparent;

                try
                {
                    Result = System.Windows.Media.Color.FromRgb(StyleMarkerNine[0], StyleMarkerNine[1], StyleMarkerNine[2]);
                }
                catch (Exception Ex)
                {
                    throw Ex;
                }

                return Result;
            }

            set { StyleMarkerNine = new byte[] { value.R, value.G, value.B }; }
        }

        /// <summary>
        /// Opaque colour of marker ten. With the defaults this is RGB (191, 141, 255).
        /// </summary>
        [Newtonsoft.Json.JsonIgnore()]
        public System.Windows.Media.Color StyleMarkerTenColor
        {
            get
            {
                System.Windows.Media.Color Result = System.Windows.Media.Colors.Transparent;

                try
                {
                    Result = System.Windows.Media.Color.FromRgb(StyleMarkerTen[0], StyleMarkerTen[1], StyleMarkerTen[2]);
                }
                catch (Exception Ex)
                {
                    throw Ex;
                }

                return Result;
            }

            set { StyleMarkerTen = new byte[] { value.R, value.G, value.B }; }
        }
        #endregion

        #region Colors Icons Properties and Setters

        /// <summary>
        /// Not serialized. Returns the instance's own bitmap, which later colour changes repaint in
        /// place and Dispose disposes; assignments are ignored.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore()]
        public Bitmap SelectionHighlightIcon
        {
            get { return _selectionHighlightIcon; }

            set
            {
                // Does nothing
            }
        }

        /// <summary>
        /// Marker icons follow the same rule: the returned bitmap stays owned by this instance and
        /// must not be disposed by the caller while the instance still draws into it.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore()]
        public Bitmap StyleMarkerOneIcon
        {
            get { return _styleMarkerOneIcon; }

            set
            {
                // Does nothing
            }
        }

        [Newtonsoft.Json.JsonIgnore()]
        public Bitmap StyleMarkerTwoIcon
        {
            get { return _styleMarkerTwoIcon; }

            set
            {
                // Does nothing
            }
        }

        [Newtonsoft.Json.JsonIgnore()]
        public Bitmap StyleMarkerThreeIcon
        {
            get { return _styleMarkerThreeIcon; }

            set
            {
                // Does nothing
            }
        }

        [Newtonsoft.Json.JsonIgnore()]
        public Bitmap StyleMarkerFourIcon
        {
            get { return _styleMarkerFourIcon; }

            set
            {
                // Does nothing
            }
        }

        [Newtonsoft.Json.JsonIgnore()]
        public Bitmap StyleMarkerFiveIcon
        {
            get { return _styleMarkerFiveIcon; }

            set
            {
                // Does nothing
            }
        }

        [Newtonsoft.Json.JsonIgnore()]
        public Bitmap StyleMarkerSixIcon
        {
            get { return _styleMarkerSixIcon; }

            set
            {
                // Does nothing
            }
        }

        [Newtonsoft.Json.JsonIgnore()]
        public Bitmap StyleMarkerSevenIcon
        {
            get { return _styleMarkerSevenIcon; }

            set
            {
                // Does nothing
            }
        }

        [Newtonsoft.Json.JsonIgnore()]
        public Bitmap StyleMarkerEightIcon
        {
            get { return _styleMarkerEightIcon; }

            set
            {
                // Does nothing
            }
        }

        [Newtonsoft.Json.JsonIgnore()]
        public Bitmap StyleMarkerNineIcon
        {
            get { return _styleMarkerNineIcon; }

            set
            {
                // Does nothing
            }
        }

        [Newtonsoft.Json.JsonIgnore()]
        public Bitmap StyleMarkerTenIcon
        {
            get { return _styleMarkerTenIcon; }

            set
            {
                // Does nothing
            }
        }

        /// <summary>
        /// Composite of all eleven colours. It is redrawn by any Recreate call with its default
        /// argument, by RecreateAllIcons, and after each successful move.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore()]
        public Bitmap RemoveAllMarkersIcon
        {
            get { return _removeAllMarkersIcon; }

            set
            {
                // Does nothing, because there is no source color code for this one.
            }
        }
        #endregion

        #region Public Syncronous Methods

        /// <summary>
        /// Releases the file watcher and the twelve bitmaps and marks the instance disposed.
        /// Bitmaps already handed out through the Icon properties become unusable. Recreate calls
        /// made after this would draw into disposed bitmaps.
        /// </summary>
        public void Dispose()
        {
            if (!IsDisposed)
            {

                GC.ReRegisterForFinalize(_isSelectionHighlightColorEnabled);

                GC.ReRegisterForFinalize(_lastUpdatedTime);

                GC.ReRegisterForFinalize(_checkUpdated);

                if (_selectionHighlight != null)
                    GC.ReRegisterForFinalize(_selectionHighlight);

                if (_styleMarkerOne != null)
                    GC.ReRegisterForFinalize(_styleMarkerOne);

                if (_styleMarkerTwo != null)
                    GC.ReRegisterForFinalize(_styleMarkerTwo);

                if (_styleMarkerThree != null)
                    GC.ReRegisterForFinalize(_styleMarkerThree);

                if (_styleMarkerFour != null)
                    GC.ReRegisterForFinalize(_styleMarkerFour);

                if (_styleMarkerFive != null)
                    GC.ReRegisterForFinalize(_styleMarkerFive);

                if (_styleMarkerSix != null)
                    GC.ReRegisterForFinalize(_styleMarkerSix);

                if (_styleMarkerSeven != null)
                    GC.ReRegisterForFinalize(_styleMarkerSeven);

                if (_styleMarkerEight != null)
                    GC.ReRegisterForFinalize(_styleMarkerEight);

                if (_styleMarkerNine != null)
                    GC.ReRegisterForFinalize(_styleMarkerNine);

                if (_styleMarkerTen != null)
                    GC.ReRegisterForFinalize(_styleMarkerTen);

                if (_selectionHighlightIcon != null)
                    GC.ReRegisterForFinalize(_selectionHighlightIcon);

                if (_styleMarkerOneIcon != null)
                    GC.ReRegisterForFinalize(_styleMarkerOneIcon);

                if (_styleMarkerTwoIcon != null)
                    GC.ReRegisterForFinalize(_styleMarkerTwoIcon);

                if (_styleMarkerThreeIcon != null)
                    GC.ReRegisterForFinalize(_styleMarkerThreeIcon);

                if (_styleMarkerFourIcon != null)
                    GC.ReRegisterForFinalize(_styleMarkerFourIcon);

                if (_styleMarkerFiveIcon != null)
                    GC.ReRegisterForFinalize(_styleMarkerFiveIcon);

                if (_styleMarkerSixIcon != null)
                    GC.ReRegisterForFinalize(_styleMarkerSixIcon);

                if (_styleMarkerSevenIcon != null)
                    GC.ReRegisterForFinalize(_styleMarkerSevenIcon);

                if (_styleMarkerEightIcon != null)
                    GC.ReRegisterForFinalize(_styleMarkerEightIcon);

                if (_styleMarkerNineIcon != null)
                    GC.ReRegisterForFinalize(_styleMarkerNineIcon);

                if (_styleMarkerTenIcon != null)
                    GC.ReRegisterForFinalize(_styleMarkerTenIcon);

                // Disposing the watcher stops further OnFileUpdated calls for this instance.
                if (_watchChanges != null)
                    _watchChanges.Dispose();

                // The list includes the composite icon; entries never created are null and
                // skipped.
                foreach (Bitmap OwnedIcon in new Bitmap[] { _selectionHighlightIcon, _styleMarkerOneIcon, _styleMarkerTwoIcon, _styleMarkerThreeIcon, _styleMarkerFourIcon, _styleMarkerFiveIcon, _styleMarkerSixIcon, _styleMarkerSevenIcon, _styleMarkerEightIcon, _styleMarkerNineIcon, _styleMarkerTenIcon, _removeAllMarkersIcon })
                    if (OwnedIcon != null)
                        OwnedIcon.Dispose();

                GC.ReRegisterForFinalize(_lastEventRise);

                GC.ReRegisterForFinalize(this);

                IsDisposed = true;
            }
        }

        /// <summary>
        /// Returns the stored configuration if the folder and file exist, otherwise a default
        /// instance, so it returns null on no path that completes. Exceptions from reading or
        /// parsing reach the caller. A loaded instance already watches the file, because its
        /// constructor found the file.
        /// </summary>
        public static HighlightConfiguration Load()
        {
            HighlightConfiguration Configuration = null;

            string FilePath = null;

            FileInfo FileData = null;

            try
            {
                if (Directory.Exists(Constants.AppDataPath))
                {
                    FilePath = Path.Combine(Constants.AppDataPath, _defaultFileName);

                    if (File.Exists(FilePath))
                    {
                        FileData = new FileInfo(FilePath);

                        // From here on, FilePath holds the file's text rather than its path.
                        FilePath = File.ReadAllText(FilePath);

                        // Json.NET calls the parameterless constructor first, so any key missing
                        // from the JSON keeps its default colour. Each stored array then goes
                        // through its setter, which repaints the swatches.
                        Configuration = JsonConvert.DeserializeObject<HighlightConfiguration>(FilePath);

                        // Replaces the construction time with the file's last write time, so the
                        // timestamp describes the stored data.
                        Configuration.LastUpdatedTime = FileData.LastWriteTime;
                    }
                }

                // Reached when the folder or the file is missing, and yields a default instance
                // with freshly reset colours.
                if (Configuration == null)
                    Configuration = new HighlightConfiguration();
            }
            catch (Exception Ex) { throw Ex; }
            finally 
            {
                if (!string.IsNullOrEmpty(FilePath))
                    GC.ReRegisterForFinalize(FilePath);

                if (FileData != null)
                    GC.ReRegisterForFinalize(FileData);
            }
            return Configuration;
        }

        /// <summary>
        /// Writes the current values as JSON to the stored file, creating the folder when needed
        /// and overwriting any earlier file. Save does not call Validate first, and failures reach
        /// the caller.
        /// </summary>
        public void Save()
        {
            string FilePath = null;

            Boolean IsFileExisting = false;

            try
            {
                // Creating the folder here also lets CheckForUpdates below point a watcher at it.
                if (!Directory.Exists(Constants.AppDataPath))
                    Directory.CreateDirectory(Constants.AppDataPath);

                FilePath = Path.Combine(Constants.AppDataPath, _defaultFileName);

                // Checked before writing, since after the write the file always exists.
                IsFileExisting = File.Exists(FilePath);

                _checkUpdated = false;

                // File.WriteAllText replaces the whole file with ToJson's text, so keys that
                // serialization no longer produces disappear from it.
                File.WriteAllText(FilePath, ToJson());

                // A file that did not exist at construction had no watcher, so one is started now
                // that the file and folder are there.
                if (!IsFileExisting)
                    CheckForUpdates();
            }
            catch (Exception Ex) { throw Ex; }
            finally
            {
                if (!string.IsNullOrEmpty(FilePath))
                    GC.ReRegisterForFinalize(FilePath);

                GC.ReRegisterForFinalize(IsFileExisting);
            }
        }

        /// <summary>
        /// Reads the stored file into a temporary instance and takes over its values, so this
        /// object, and anyone holding it, sees the stored colours. With LaunchEvent false, the
        /// default, no event is raised, so an OnConfigurationUpdated handler can call ReLoad
        /// without raising the event again.
        /// </summary>
        public void ReLoad(Boolean LaunchEvent = false)
        {
            HighlightConfiguration WorkConfig = null;

            try
            {
                // The temporary instance built by Load may start its own watcher, which is released
                // here. Reading causes no write, so the flag is left as Save set it.
                WorkConfig = HighlightConfiguration.Load();

                if (WorkConfig._watchChanges != null)
                    WorkConfig._watchChanges.Dispose();

                // The fields are assigned directly rather than through the setters, so no icon is
                // repainted here; the swatches are taken over ready-made below.
                _lastUpdatedTime = WorkConfig.LastUpdatedTime;

                _isSelectionHighlightColorEnabled = WorkConfig.IsSelectionHighlightColorEnabled;

                // Array references are taken over as they are, so arrays obtained earlier from
                // this instance's getters keep the previous colours.
                _selectionHighlight = WorkConfig.SelectionHighlight;

                _styleMarkerOne = WorkConfig.StyleMarkerOne;

                _styleMarkerTwo = WorkConfig.StyleMarkerTwo;

                _styleMarkerThree = WorkConfig.StyleMarkerThree;

                _styleMarkerFour = WorkConfig.StyleMarkerFour;

                _styleMarkerFive = WorkConfig.StyleMarkerFive;

                _styleMarkerSix = WorkConfig.StyleMarkerSix;

                _styleMarkerSeven = WorkConfig.StyleMarkerSeven;

                _styleMarkerEight = WorkConfig.StyleMarkerEight;

                _styleMarkerNine = WorkConfig.StyleMarkerNine;

                _styleMarkerTen = WorkConfig.StyleMarkerTen;

                // The temporary instance's bitmaps become this instance's swatches. It is not
                // disposed, because its Dispose would dispose these shared bitmaps.
                _selectionHighlightIcon = WorkConfig.SelectionHighlightIcon;

                _styleMarkerOneIcon = WorkConfig.StyleMarkerOneIcon;

                _styleMarkerTwoIcon = WorkConfig.StyleMarkerTwoIcon;

                _styleMarkerThreeIcon = WorkConfig.StyleMarkerThreeIcon;

                _styleMarkerFourIcon = WorkConfig.StyleMarkerFourIcon;

                _styleMarkerFiveIcon = WorkConfig.StyleMarkerFiveIcon;

                _styleMarkerSixIcon = WorkConfig.StyleMarkerSixIcon;

                _styleMarkerSevenIcon = WorkConfig.StyleMarkerSevenIcon;

                _styleMarkerEightIcon = WorkConfig.StyleMarkerEightIcon;

                _styleMarkerNineIcon = WorkConfig.StyleMarkerNineIcon;

                _styleMarkerTenIcon = WorkConfig.StyleMarkerTenIcon;

                // LastUpdatedTime here is the file's last write time set by Load, or the current
                // time if the file was missing.
                if (LaunchEvent)
                {
                    if (OnConfigurationUpdated != null)
                        OnConfigurationUpdated(LastUpdatedTime);
                }
            }
            catch (Exception Ex) { throw Ex; }
        }

        /// <summary>
        /// Checks the colours and throws one Exception whose message holds one line per problem, or
        /// returns normally when none is found. It changes no value or icon.
        /// </summary>
        public void Validate()
        {
            StringBuilder ErrorMessage = null;

            int SameAsIndex = -1;

            try
            {
                ErrorMessage = new StringBuilder();

                // The selection highlight is checked only when it is enabled, and it never takes
                // part in the duplicate checks below.
                if (IsSelectionHighlightColorEnabled)
                    if (SelectionHighlightColor == System.Windows.Media.Colors.Transparent)
                        ErrorMessage.AppendFormat("{0}.\r\n", "The Selection Highlight Color can not be transparent.");

                // Each colour is compared with Colors.Transparent as a whole WPF Color value,
                // alpha included.
                if (StyleMarkerOneColor == System.Windows.Media.Colors.Transparent)
                    ErrorMessage.AppendFormat("{0}.\r\n", "The Style Marker One Color can not be transparent.");

                if (StyleMarkerTwoColor == System.Windows.Media.Colors.Transparent)
                    ErrorMessage.AppendFormat("{0}.\r\n", "The Style Marker Two Color can not be transparent.");

                if (StyleMarkerThreeColor == System.Windows.Media.Colors.Transparent)
                    ErrorMessage.AppendFormat("{0}.\r\n", "The Style Marker Three Color can not be transparent.");

                if (StyleMarkerFourColor == System.Windows.Media.Colors.Transparent)
                    ErrorMessage.AppendFormat("{0}.\r\n", "The Style Marker Four Color can not be transparent.");

                if (StyleMarkerFiveColor == System.Windows.Media.Colors.Transparent)
                    ErrorMessage.AppendFormat("{0}.\r\n", "The Style Marker Five Color can not be transparent.");

                if (StyleMarkerSixColor == System.Windows.Media.Colors.Transparent)
                    ErrorMessage.AppendFormat("{0}.\r\n", "The Style Marker Six Color can not be transparent.");

                if (StyleMarkerSevenColor == System.Windows.Media.Colors.Transparent)
                    ErrorMessage.AppendFormat("{0}.\r\n", "The Style Marker Seven Color can not be transparent.");

                if (StyleMarkerEightColor == System.Windows.Media.Colors.Transparent)
                    ErrorMessage.AppendFormat("{0}.\r\n", "The Style Marker Eight Color can not be transparent.");

                if (StyleMarkerNineColor == System.Windows.Media.Colors.Transparent)
                    ErrorMessage.AppendFormat("{0}.\r\n", "The Style Marker Nine Color can not be transparent.");

                if (StyleMarkerTenColor == System.Windows.Media.Colors.Transparent)
                    ErrorMessage.AppendFormat("{0}.\r\n", "The Style Marker Ten Color can not be transparent.");

                // Each marker is compared with the other nine, listed in marker order with itself
                // left out, and CompareColorTo returns the first matching index. For marker one,
                // index i stands for marker i + 2.
                SameAsIndex = CompareColorTo(StyleMarkerOneColor, 
                                             StyleMarkerTwoColor, StyleMarkerThreeColor, StyleMarkerFourColor, 
                                             StyleMarkerFiveColor, StyleMarkerSixColor, StyleMarkerSevenColor, 
                                             StyleMarkerEightColor, StyleMarkerNineColor, StyleMarkerTenColor);

                // {0:00} pads to two digits, so a match between markers one and four reads 01 and
                // 04.
                if (SameAsIndex > -1)
                    ErrorMessage.AppendFormat("The Style Markers can not be the same. verify the colors {0:00} and {1:00}.\r\n", 1, SameAsIndex + 2);


                SameAsIndex = -1;
                // The list for marker two starts with marker one, so index 0 is marker one and any
                // higher index i is marker i + 2.
                SameAsIndex = CompareColorTo(StyleMarkerTwoColor, 
                                             StyleMarkerOneColor, StyleMarkerThreeColor, StyleMarkerFourColor, 
                                             StyleMarkerFiveColor, StyleMarkerSixColor, StyleMarkerSevenColor, 
                                             StyleMarkerEightColor, StyleMarkerNineColor, StyleMarkerTenColor);

                if (SameAsIndex > -1)
                    ErrorMessage.AppendFormat("The Style Markers can not be the same. verify the colors {0:00} and {1:00}.\r\n", 2, SameAsIndex == 0 ? SameAsIndex + 1 : SameAsIndex + 2);

                
                SameAsIndex = -1;
                SameAsIndex = CompareColorTo(StyleMarkerThreeColor, 
                                             StyleMarkerOneColor, StyleMarkerTwoColor, StyleMarkerFourColor, 
                                             StyleMarkerFiveColor, StyleMarkerSixColor, StyleMarkerSevenColor, 
                                             StyleMarkerEightColor, StyleMarkerNineColor, StyleMarkerTenColor);

                // General rule for marker k: an index i below k - 1 is marker i + 1, otherwise
                // marker i + 2. For marker three, index 1 is marker two and index 2 is marker
                // four.
                if (SameAsIndex > -1)
                    ErrorMessage.AppendFormat("The Style Markers can not be the same. verify the colors {0:00} and {1:00}.\r\n", 3, SameAsIndex < 2 ? SameAsIndex + 1 : SameAsIndex + 2);


                SameAsIndex = -1;
                SameAsIndex = CompareColorTo(StyleMarkerFourColor, 
                                             StyleMarkerOneColor, StyleMarkerTwoColor, StyleMarkerThreeColor, 
                                             StyleMarkerFiveColor, StyleMarkerSixColor, StyleMarkerSevenColor, 
                                             StyleMarkerEightColor, StyleMarkerNineColor, StyleMarkerTenColor);

                if (SameAsIndex > -1)
                    ErrorMessage.AppendFormat("The Style Markers can not be the same. verify the colors {0:00} and {1:00}.\r\n", 4, SameAsIndex < 3 ? SameAsIndex + 1 : SameAsIndex + 2);


                SameAsIndex = -1;
                SameAsIndex = CompareColorTo(StyleMarkerFiveColor, 
                                             StyleMarkerOneColor, StyleMarkerTwoColor, StyleMarkerThreeColor, 
                                             StyleMarkerFourColor, StyleMarkerSixColor, StyleMarkerSevenColor, 
                                             StyleMarkerEightColor, StyleMarkerNineColor, StyleMarkerTenColor);

                if (SameAsIndex > -1)
                    ErrorMessage.AppendFormat("The Style Markers can not be the same. verify the colors {0:00} and {1:00}.\r\n", 5, SameAsIndex < 4 ? SameAsIndex + 1 : SameAsIndex + 2);

                 
                SameAsIndex = -1;
                SameAsIndex = CompareColorTo(StyleMarkerSixColor, 
                                             StyleMarkerOneColor, StyleMarkerTwoColor, StyleMarkerThreeColor, 
                                             StyleMarkerFourColor, StyleMarkerFiveColor, StyleMarkerSevenColor, 
                                             StyleMarkerEightColor, StyleMarkerNineColor, StyleMarkerTenColor);

                if (SameAsIndex > -1)
                    ErrorMessage.AppendFormat("The Style Markers can not be the same. verify the colors {0:00} and {1:00}.\r\n", 6, SameAsIndex < 5 ? SameAsIndex + 1 : SameAsIndex + 2);


                SameAsIndex = -1;
                SameAsIndex = CompareColorTo(StyleMarkerSevenColor, 
                                             StyleMarkerOneColor, StyleMarkerTwoColor, StyleMarkerThreeColor, 
                                             StyleMarkerFourColor, StyleMarkerFiveColor, StyleMarkerSixColor,
                                             StyleMarkerEightColor, StyleMarkerNineColor, StyleMarkerTenColor);

                // Each equal pair is found from both sides. If markers two and seven are equal,
                // one line comes from marker two and one from marker seven, and only the first
                // match per marker is reported.
                if (SameAsIndex > -1)
                    ErrorMessage.AppendFormat("The Style Markers can not be the same. verify the colors {0:00} and {1:00}.\r\n", 7, SameAsIndex < 6 ? SameAsIndex + 1 : SameAsIndex + 2);


                SameAsIndex = -1;
                SameAsIndex = CompareColorTo(StyleMarkerEightColor, 
                                             StyleMarkerOneColor, StyleMarkerTwoColor, StyleMarkerThreeColor, 
                                             StyleMarkerFourColor, StyleMarkerFiveColor, StyleMarkerSixColor, StyleMarkerSevenColor, 
                                             StyleMarkerNineColor, StyleMarkerTenColor);

                if (SameAsIndex > -1)
                    ErrorMessage.AppendFormat("The Style Markers can not be the same. verify the colors {0:00} and {1:00}.\r\n", 8, SameAsIndex < 7 ? SameAsIndex + 1 : SameAsIndex + 2);


                SameAsIndex = -1;
                SameAsIndex = CompareColorTo(StyleMarkerNineColor, 
                                             StyleMarkerOneColor, StyleMarkerTwoColor, StyleMarkerThreeColor, 
                                             StyleMarkerFourColor, StyleMarkerFiveColor, StyleMarkerSixColor, 
                                             StyleMarkerSevenColor, StyleMarkerEightColor, StyleMarkerTenColor);

                if (SameAsIndex > -1)
                    ErrorMessage.AppendFormat("The Style Markers can not be the same. verify the colors {0:00} and {1:00}.\r\n", 9, SameAsIndex < 8 ? SameAsIndex + 1 : SameAsIndex + 2);


                SameAsIndex = -1;
                SameAsIndex = CompareColorTo(StyleMarkerTenColor, 
                                             StyleMarkerOneColor, StyleMarkerTwoColor, StyleMarkerThreeColor, 
                                             StyleMarkerFourColor, StyleMarkerFiveColor, StyleMarkerSixColor, 
                                             StyleMarkerSevenColor, StyleMarkerEightColor, StyleMarkerNineColor);

                // For marker ten, indexes 0 to 8 are all below 9, so every index maps to marker i
                // + 1.
                if (SameAsIndex > -1)
                    ErrorMessage.AppendFormat("The Style Markers can not be the same. verify the colors {0:00} and {1:00}.\r\n", 10, SameAsIndex < 9 ? SameAsIndex + 1 : SameAsIndex + 2);

                // All problems are reported together in one message rather than stopping at the
                // first.
                if (ErrorMessage.ToString().Length > 0)
                    throw new Exception(ErrorMessage.ToString());
            }
            catch (Exception Ex) { throw Ex; }
            finally
            {
                if (ErrorMessage != null)
                    GC.ReRegisterForFinalize(ErrorMessage);

                GC.ReRegisterForFinalize(SameAsIndex);

            }
        }
        #endregion

        #region Public Color Resets

        /// <summary>
        /// Restores the default highlight and all ten marker defaults in place, and repaints no
        /// icon unless an array was null. Call RecreateAllIcons afterwards to refresh the swatches.
        /// </summary>
        public void ResetAllStyles()
        {
            try
            {
                ResetSelectionHighlightColor();

                ResetAllStyleMarkers();
            }
            catch (Exception Ex) { throw Ex; }
        }

        /// <summary>
        /// Resets markers one to ten only and leaves the highlight colour as it is. The ten
        /// defaults all differ, so a freshly reset set passes the duplicate checks in Validate.
        /// </summary>
        public void ResetAllStyleMarkers()
        {
            try
            {
                ResetStyleMarkerOneColor();

                ResetStyleMarkerTwoColor();

                ResetStyleMarkerThreeColor();

                ResetStyleMarkerFourColor();

                ResetStyleMarkerFiveColor();

                ResetStyleMarkerSixColor();

                ResetStyleMarkerSevenColor();

                ResetStyleMarkerEightColor();

                ResetStyleMarkerNineColor();

                ResetStyleMarkerTenColor();
            }
            catch (Exception Ex) { throw Ex; }
        }

        /// <summary>
        /// Writes the default bytes through the getter into the existing array, so the icons stay
        /// as they were. Only a null array is replaced through the setter, which repaints.
        /// </summary>
        public void ResetSelectionHighlightColor()
        {
            try
            {
                if (SelectionHighlight == null)
                    SelectionHighlight = new byte[3];

                SelectionHighlight[0] = 155;

                SelectionHighlight[1] = 255;

                SelectionHighlight[2] = 155;
            }
            catch (Exception Ex) { throw Ex; }
        }

        /// <summary>
        /// Default for marker one. The same in-place rule as ResetSelectionHighlightColor applies
        /// to every marker reset.
        /// </summary>
        public void ResetStyleMarkerOneColor()
        {
            try
            {
                if (StyleMarkerOne == null)
                    StyleMarkerOne = new byte[3];

                StyleMarkerOne[0] = 255;

                StyleMarkerOne[1] = 255;

                StyleMarkerOne[2] = 155;
            }
            catch (Exception Ex) { throw Ex; }
        }

        /// <summary>
        /// Marker two's swatch keeps its old colour until RecreateStyleMarkerTwoIcon or a wider
        /// Recreate call runs.
        /// </summary>
        public void ResetStyleMarkerTwoColor()
        {
            try
            {
                if (StyleMarkerTwo == null)
                    StyleMarkerTwo = new byte[3];

                StyleMarkerTwo[0] = 155;

                StyleMarkerTwo[1] = 205;

                StyleMarkerTwo[2] = 155;
            }
            catch (Exception Ex) { throw Ex; }
        }

        /// <summary>
        /// Marker three's default differs from the highlight default only in its blue byte.
        /// </summary>
        public void ResetStyleMarkerThreeColor()
        {
            try
            {
                if (StyleMarkerThree == null)
                    StyleMarkerThree = new byte[3];

                StyleMarkerThree[0] = 155;

                StyleMarkerThree[1] = 255;

                StyleMarkerThree[2] = 255;
            }
            catch (Exception Ex) { throw Ex; }
        }

        /// <summary>
        /// Marker four's swatch keeps its old colour until RecreateStyleMarkerFourIcon or a wider
        /// Recreate call runs.
        /// </summary>
        public void ResetStyleMarkerFourColor()
        {
            try
            {
                if (StyleMarkerFour == null)
                    StyleMarkerFour = new byte[3];

                StyleMarkerFour[0] = 155;

                StyleMarkerFour[1] = 157;

                StyleMarkerFour[2] = 255;
            }
            catch (Exception Ex) { throw Ex; }
        }

        /// <summary>
        /// Marker five's default, written into the existing array without repainting.
        /// </summary>
        public void ResetStyleMarkerFiveColor()
        {
            try
            {
                if (StyleMarkerFive == null)
                    StyleMarkerFive = new byte[3];

                StyleMarkerFive[0] = 253;

                StyleMarkerFive[1] = 125;

                StyleMarkerFive[2] = 55;
            }
            catch (Exception Ex) { throw Ex; }
        }

        /// <summary>
        /// Marker six's default, written into the existing array without repainting.
        /// </summary>
        public void ResetStyleMarkerSixColor()
        {
            try
            {
                if (StyleMarkerSix == null)
                    StyleMarkerSix = new byte[3];

                StyleMarkerSix[0] = 255;

                StyleMarkerSix[1] = 205;

                StyleMarkerSix[2] = 155;
            }
            catch (Exception Ex) { throw Ex; }
        }

        /// <summary>
        /// Marker seven's default, written into the existing array without repainting.
        /// </summary>
        public void ResetStyleMarkerSevenColor()
        {
            try
            {
                if (StyleMarkerSeven == null)
                    StyleMarkerSeven = new byte[3];

                StyleMarkerSeven[0] = 253;

                StyleMarkerSeven[1] = 54;

                StyleMarkerSeven[2] = 54;
            }
            catch (Exception Ex) { throw Ex; }
        }

        /// <summary>
        /// Marker eight's default, written into the existing array without repainting.
        /// </summary>
        public void ResetStyleMarkerEightColor()
        {
            try
            {
                if (StyleMarkerEight == null)
                    StyleMarkerEight = new byte[3];

                StyleMarkerEight[0] = 54;

                StyleMarkerEight[1] = 59;

                StyleMarkerEight[2] = 253;
            }
            catch (Exception Ex) { throw Ex; }
        }

        /// <summary>
        /// Marker nine's default, written into the existing array without repainting.
        /// </summary>
        public void ResetStyleMarkerNineColor()
        {
            try
            {
                if (StyleMarkerNine == null)
                    StyleMarkerNine = new byte[3];

                StyleMarkerNine[0] = 18;

                StyleMarkerNine[1] = 255;

                StyleMarkerNine[2] = 0;
            }
            catch (Exception Ex) { throw Ex; }
        }

        /// <summary>
        /// Marker ten's default, written into the existing array without repainting.
        /// </summary>
        public void ResetStyleMarkerTenColor()
        {
            try
            {
                if (StyleMarkerTen == null)
                    StyleMarkerTen = new byte[3];

                StyleMarkerTen[0] = 191;

                StyleMarkerTen[1] = 141;

                StyleMarkerTen[2] = 255;
            }
            catch (Exception Ex) { throw Ex; }
        }
        #endregion

        #region Public Recreate Icons Methods

        /// <summary>
        /// Repaints all eleven swatches without redrawing the composite each time, then draws the
        /// composite once. The constructor calls it to create the bitmaps.
        /// </summary>
        public void RecreateAllIcons()
        {
            try
            {
                RecreateSelectionHighlightColorIcon(false);

                RecreateAllStyleMarkersIcons(false);

                CreateRemoveAllMarkersIcon();
            }
            catch (Exception Ex) { throw Ex; }
        }

        /// <summary>
        /// Repaints the ten marker swatches, passing false so the composite is not redrawn ten
        /// times, and draws it once at the end when RecreateResetAll is true. RecreateAllIcons
        /// passes false because it draws the composite itself.
        /// </summary>
        public void RecreateAllStyleMarkersIcons(Boolean RecreateResetAll = true)
        {
            try
            {
                RecreateStyleMarkerOneIcon(false);

                RecreateStyleMarkerTwoIcon(false);

                RecreateStyleMarkerThreeIcon(false);

                RecreateStyleMarkerFourIcon(false);

                RecreateStyleMarkerFiveIcon(false);

                RecreateStyleMarkerSixIcon(false);

                RecreateStyleMarkerSevenIcon(false);

                RecreateStyleMarkerEightIcon(false);

                RecreateStyleMarkerNineIcon(false);

                RecreateStyleMarkerTenIcon(false);

                if (RecreateResetAll)
                    CreateRemoveAllMarkersIcon();
            }
            catch (Exception Ex) { throw Ex; }
        }

        /// <summary>
        /// Repaints the highlight swatch from the current bytes and, unless told otherwise, the
        /// composite too. Callers that changed bytes in place, as the Reset methods do, use these
        /// methods to bring the icons up to date.
        /// </summary>
        public void RecreateSelectionHighlightColorIcon(Boolean RecreateResetAll = true)
        {
            try
            {
                CreateIcon(_selectionHighlight, ref _selectionHighlightIcon);

                if (RecreateResetAll)
                    CreateRemoveAllMarkersIcon();
            }
            catch (Exception Ex) { throw Ex; }
        }

        /// <summary>
        /// Repaints marker one's swatch. MoveColorUp and MoveColorDown call these methods for both
        /// colours they swap.
        /// </summary>
        public void RecreateStyleMarkerOneIcon(Boolean RecreateResetAll = true)
        {
            try
            {
                CreateIcon(_styleMarkerOne, ref _styleMarkerOneIcon);

                if (RecreateResetAll)
                    CreateRemoveAllMarkersIcon();
            }
            catch (Exception Ex) { throw Ex; }
        }

        /// <summary>
        /// Marker two's repaint, which the StyleMarkerTwo setter also runs after every assignment.
        /// </summary>
        public void RecreateStyleMarkerTwoIcon(Boolean RecreateResetAll = true)
        {
            try
            {
                CreateIcon(_styleMarkerTwo, ref _styleMarkerTwoIcon);

                if (RecreateResetAll)
                    CreateRemoveAllMarkersIcon();
            }
            catch (Exception Ex) { throw Ex; }
        }

        /// <summary>
        /// Marker three's repaint, which the StyleMarkerThree setter also runs after every
        /// assignment.
        /// </summary>
        public void RecreateStyleMarkerThreeIcon(Boolean RecreateResetAll = true)
        {
            try
            {
                CreateIcon(_styleMarkerThree, ref _styleMarkerThreeIcon);

                if (RecreateResetAll)
                    CreateRemoveAllMarkersIcon();
            }
            catch (Exception Ex) { throw Ex; }
        }

        /// <summary>
        /// Marker four's repaint, which the StyleMarkerFour setter also runs after every
        /// assignment.
        /// </summary>
        public void RecreateStyleMarkerFourIcon(Boolean RecreateResetAll = true)
        {
            try
            {
                CreateIcon(_styleMarkerFour, ref _styleMarkerFourIcon);

                if (RecreateResetAll)
                    CreateRemoveAllMarkersIcon();
            }
            catch (Exception Ex) { throw Ex; }
        }

        /// <summary>
        /// Marker five's repaint, which the StyleMarkerFive setter also runs after every
        /// assignment.
        /// </summary>
        public void RecreateStyleMarkerFiveIcon(Boolean RecreateResetAll = true)
        {
            try
            {
                CreateIcon(_styleMarkerFive, ref _styleMarkerFiveIcon);

                if (RecreateResetAll)
                    CreateRemoveAllMarkersIcon();
            }
            catch (Exception Ex) { throw Ex; }
        }

        /// <summary>
        /// Marker six's repaint, which the StyleMarkerSix setter also runs after every assignment.
        /// </summary>
        public void RecreateStyleMarkerSixIcon(Boolean RecreateResetAll = true)
        {
            try
            {
                CreateIcon(_styleMarkerSix, ref _styleMarkerSixIcon);

                if (RecreateResetAll)
                    CreateRemoveAllMarkersIcon();
            }
            catch (Exception Ex) { throw Ex; }
        }

        /// <summary>
        /// Marker seven's repaint, which the StyleMarkerSeven setter also runs after every
        /// assignment.
        /// </summary>
        public void RecreateStyleMarkerSevenIcon(Boolean RecreateResetAll = true)
        {
            try
            {
                CreateIcon(_styleMarkerSeven, ref _styleMarkerSevenIcon);

                if (RecreateResetAll)
                    CreateRemoveAllMarkersIcon();
            }
            catch (Exception Ex) { throw Ex; }
        }

        /// <summary>
        /// Marker eight's repaint, which the StyleMarkerEight setter also runs after every
        /// assignment.
        /// </summary>
        public void RecreateStyleMarkerEightIcon(Boolean RecreateResetAll = true)
        {
            try
            {
                CreateIcon(_styleMarkerEight, ref _styleMarkerEightIcon);

                if (RecreateResetAll)
                    CreateRemoveAllMarkersIcon();
            }
            catch (Exception Ex) { throw Ex; }
        }

        /// <summary>
        /// Marker nine's repaint, which the StyleMarkerNine setter also runs after every
        /// assignment.
        /// </summary>
        public void RecreateStyleMarkerNineIcon(Boolean RecreateResetAll = true)
        {
            try
            {
                CreateIcon(_styleMarkerNine, ref _styleMarkerNineIcon);

                if (RecreateResetAll)
                    CreateRemoveAllMarkersIcon();
            }
            catch (Exception Ex) { throw Ex; }
        }

        /// <summary>
        /// Marker ten's repaint, which the StyleMarkerTen setter also runs after every assignment.
        /// </summary>
        public void RecreateStyleMarkerTenIcon(Boolean RecreateResetAll = true)
        {
            try
            {
                CreateIcon(_styleMarkerTen, ref _styleMarkerTenIcon);

                if (RecreateResetAll)
                    CreateRemoveAllMarkersIcon();
            }
            catch (Exception Ex) { throw Ex; }
        }
        #endregion

        #region Public Move Colors

        /// <summary>
        /// Swaps the colour at CurrentPosition with the one above it, and position 1 trades with
        /// the selection highlight at 0. Positions outside 1 to 10 do nothing. For example,
        /// MoveColorUp(4) gives marker three the old marker four colour and marker four the old
        /// marker three colour.
        /// </summary>
        public void MoveColorUp(int CurrentPosition)
        {
            Boolean MoveDone = false;

            try
            {
                // 0 is excluded because nothing lies above the selection highlight.
                if (CurrentPosition > 0 && CurrentPosition < 11)
                {
                    switch (CurrentPosition)
                    {
                        case STYLE_MARKER_ONE_POSITION:
                            // The bytes are swapped inside the existing arrays, so the array
                            // references stay the same and only their contents trade places.
                            ChangeBytesColorsPosition(ref _styleMarkerOne, ref _selectionHighlight);

                            // Both swatches are repainted because both arrays changed, and each
                            // call also redraws the composite.
                            RecreateStyleMarkerOneIcon();

                            RecreateSelectionHighlightColorIcon();

                            MoveDone = true;
                            break;

                        case STYLE_MARKER_TWO_POSITION:
                            ChangeBytesColorsPosition(ref _styleMarkerTwo, ref _styleMarkerOne);

                            RecreateStyleMarkerOneIcon();

                            RecreateStyleMarkerTwoIcon();

                            MoveDone = true;
                            break;

                        case STYLE_MARKER_THREE_POSITION:
                            ChangeBytesColorsPosition(ref _styleMarkerThree, ref _styleMarkerTwo);

                            RecreateStyleMarkerTwoIcon();

                            RecreateStyleMarkerThreeIcon();

                            MoveDone = true;
                            break;

                        case STYLE_MARKER_FOUR_POSITION:
                            ChangeBytesColorsPosition(ref _styleMarkerFour, ref _styleMarkerThree);

                            RecreateStyleMarkerThreeIcon();

                            RecreateStyleMarkerFourIcon();

                            MoveDone = true;
                            break;

                        case STYLE_MARKER_FIVE_POSITION:
                            ChangeBytesColorsPosition(ref _styleMarkerFive, ref _styleMarkerFour);

                            RecreateStyleMarkerFourIcon();

                            RecreateStyleMarkerFiveIcon();

                            MoveDone = true;
                            break;

                        case STYLE_MARKER_SIX_POSITION:
                            ChangeBytesColorsPosition(ref _styleMarkerSix, ref _styleMarkerFive);

                            RecreateStyleMarkerFiveIcon();

                            RecreateStyleMarkerSixIcon();

                            MoveDone = true;
                            break;

                        case STYLE_MARKER_SEVEN_POSITION:
                            ChangeBytesColorsPosition(ref _styleMarkerSeven, ref _styleMarkerSix);

                            RecreateStyleMarkerSixIcon();

                            RecreateStyleMarkerSevenIcon();

                            MoveDone = true;
                            break;

                        case STYLE_MARKER_EIGHT_POSITION:
                            ChangeBytesColorsPosition(ref _styleMarkerEight, ref _styleMarkerSeven);

                            RecreateStyleMarkerSevenIcon();

                            RecreateStyleMarkerEightIcon();

                            MoveDone = true;
                            break;

                        case STYLE_MARKER_NINE_POSITION:
                            ChangeBytesColorsPosition(ref _styleMarkerNine, ref _styleMarkerEight);

                            RecreateStyleMarkerEightIcon();

                            RecreateStyleMarkerNineIcon();

                            MoveDone = true;
                            break;

                        case STYLE_MARKER_TEN_POSITION:
                            ChangeBytesColorsPosition(ref _styleMarkerTen, ref _styleMarkerNine);

                            RecreateStyleMarkerNineIcon();

                            RecreateStyleMarkerTenIcon();

                            MoveDone = true;
                            break;
                    }

                    // Every case sets MoveDone, so for any position from 1 to 10 the composite is
                    // drawn once more here.
                    if (MoveDone)
                        CreateRemoveAllMarkersIcon();
                }
            }
            catch (Exception Ex) { throw Ex; }
            finally
            {

            }
        }

        /// <summary>
        /// Swaps the colour at CurrentPosition with the one below it, and position 0 trades the
        /// selection highlight with marker one. Positions outside 0 to 9 do nothing. For example,
        /// MoveColorDown(9) swaps markers nine and ten.
        /// </summary>
        public void MoveColorDown(int CurrentPosition)
        {
            Boolean MoveDone = false;

            try
            {
                // 10 is excluded because marker ten has nothing below it.
                if (CurrentPosition > -1 && CurrentPosition < 10)
                {
                    switch (CurrentPosition)
                    {
                        case SELECT_HIGHLIGHT_POSITION:
                            // Case 0 is the only downward move that touches the selection
                            // highlight. Its swatch and marker one's are repainted, each together
                            // with the composite.
                            ChangeBytesColorsPosition(ref _selectionHighlight, ref _styleMarkerOne);

                            RecreateSelectionHighlightColorIcon(true);

                            RecreateStyleMarkerOneIcon(true);

                            MoveDone = true;
                            break;

                        case STYLE_MARKER_ONE_POSITION:
                            ChangeBytesColorsPosition(ref _styleMarkerOne, ref _styleMarkerTwo);

                            RecreateStyleMarkerOneIcon(true);

                            RecreateStyleMarkerTwoIcon();

                            MoveDone = true;
                            break;

                        case STYLE_MARKER_TWO_POSITION:
                            ChangeBytesColorsPosition(ref _styleMarkerTwo, ref _styleMarkerThree);

                            RecreateStyleMarkerTwoIcon(true);

                            RecreateStyleMarkerThreeIcon();

                            MoveDone = true;
                            break;

                        case STYLE_MARKER_THREE_POSITION:
                            ChangeBytesColorsPosition(ref _styleMarkerThree, ref _styleMarkerFour);

                            RecreateStyleMarkerThreeIcon(true);

                            RecreateStyleMarkerFourIcon();

                            MoveDone = true;
                            break;

                        case STYLE_MARKER_FOUR_POSITION:
                            ChangeBytesColorsPosition(ref _styleMarkerFour, ref _styleMarkerFive);

                            RecreateStyleMarkerFourIcon(true);

                            RecreateStyleMarkerFiveIcon();

                            MoveDone = true;
                            break;

                        case STYLE_MARKER_FIVE_POSITION:
                            ChangeBytesColorsPosition(ref _styleMarkerFive, ref _styleMarkerSix);

                            RecreateStyleMarkerFiveIcon(true);

                            RecreateStyleMarkerSixIcon();

                            MoveDone = true;
                            break;

                        case STYLE_MARKER_SIX_POSITION:
                            ChangeBytesColorsPosition(ref _styleMarkerSix, ref _styleMarkerSeven);

                            RecreateStyleMarkerSixIcon(true);

                            RecreateStyleMarkerSevenIcon();

                            MoveDone = true;
                            break;

                        case STYLE_MARKER_SEVEN_POSITION:
                            ChangeBytesColorsPosition(ref _styleMarkerSeven, ref _styleMarkerEight);

                            RecreateStyleMarkerSevenIcon(true);

                            RecreateStyleMarkerEightIcon();

                            MoveDone = true;
                            break;

                        case STYLE_MARKER_EIGHT_POSITION:
                            ChangeBytesColorsPosition(ref _styleMarkerEight, ref _styleMarkerNine);

                            RecreateStyleMarkerEightIcon(true);

                            RecreateStyleMarkerNineIcon();

                            MoveDone = true;
                            break;

                        case STYLE_MARKER_NINE_POSITION:
                            ChangeBytesColorsPosition(ref _styleMarkerNine, ref _styleMarkerTen);

                            RecreateStyleMarkerNineIcon(true);

                            RecreateStyleMarkerTenIcon();

                            MoveDone = true;
                            break;
                    }

                    // As in MoveColorUp, each accepted position ends with one more composite
                    // redraw.
                    if (MoveDone)
                        CreateRemoveAllMarkersIcon();
                }
            }
            catch (Exception Ex) { throw Ex; }
            finally
            {
                
            }
        }
        #endregion

        #region Protected and Private Methods

        /// <summary>
        /// Swaps the contents of two three-byte arrays through a temporary buffer and leaves both
        /// array objects in place. For example, Origin {1, 2, 3} and Destiny {4, 5, 6} end as
        /// Origin {4, 5, 6} and Destiny {1, 2, 3}.
        /// </summary>
        private void ChangeBytesColorsPosition(ref byte[] Origin, ref byte[] Destiny)
        {
            byte[] NewOrigin = null;

            try
            {
                NewOrigin = new byte[3];

                // Copy lengths come from the arrays, so only arrays of exactly three bytes fit. A
                // longer Destiny overflows the buffer, and a shorter Origin cannot take all three
                // buffered bytes. Array.Copy then throws an ArgumentException, and in the second
                // case Destiny has already been overwritten.
                Array.Copy(Destiny, 0, NewOrigin, 0, Destiny.Length);

                Array.Copy(Origin, 0, Destiny, 0, Origin.Length);

                Array.Copy(NewOrigin, 0, Origin, 0, NewOrigin.Length);
            }
            catch (Exception Ex) { throw Ex; }
            finally 
            {
                if (NewOrigin != null)
                    GC.ReRegisterForFinalize(NewOrigin);
            }
        }

        /// <summary>
        /// Starts watching the stored file for writes and swaps the new watcher in, disposing the
        /// old one. If any step throws, for example because the folder is missing, the exception is
        /// caught here and the previous watcher stays in use.
        /// </summary>
        private void CheckForUpdates()
        {
            FileSystemWatcher WatchChanges = null;

            try
            {
                WatchChanges = new FileSystemWatcher();

                WatchChanges.Path = Constants.AppDataPath;

                // Only the Changed event is handled, and only for last-write changes to the file.
                WatchChanges.NotifyFilter = NotifyFilters.LastWrite;

                WatchChanges.Filter = _defaultFileName;

                // OnFileUpdated is attached before raising is enabled, so no notice can arrive
                // without a handler.
                WatchChanges.Changed += OnFileUpdated;

                WatchChanges.EnableRaisingEvents = true;

                // The old watcher is disposed only after the new one is running.
                if (_watchChanges != null)
                    _watchChanges.Dispose();

                _watchChanges = WatchChanges;
            }
            catch (Exception Ex) { }
        }

        /// <summary>
        /// Returns the index in Colors of the first colour equal to MainColor, or -1 when there is
        /// none or Colors is null or empty. For example, red against {blue, red, red} returns 1.
        /// </summary>
        private int CompareColorTo(System.Windows.Media.Color MainColor, params System.Windows.Media.Color[] Colors)
        {
            int Result = -1;

            int Counter = 0;

            try
            {
                if (Colors != null)
                {
                    if (Colors.Length > 0)
                    {
                        // The loop ends as soon as Result is set, so later equal colours are never
                        // examined.
                        while (Counter < Colors.Length && Result == -1)
                        {
                            if (MainColor == Colors[Counter])
                                Result = Counter;

                            Counter++;
                        }
                    }
                }
            }
            catch (Exception Ex) { throw Ex; }
            finally
            {
                GC.ReRegisterForFinalize(Counter);
            }

            return Result;
        }

        /// <summary>
        /// Paints the whole 32x32 bitmap in the opaque colour from IconColor's first three bytes,
        /// and creates the bitmap only when the field is still null. The bitmap is passed by ref so
        /// that a newly created one lands directly in the caller's field.
        /// </summary>
        private void CreateIcon(byte[] IconColor, ref Bitmap Image)
        {
            SolidBrush IconBrush = null;

            System.Drawing.Graphics IconGraphics = null;

            try
            {
                // An existing bitmap is repainted rather than replaced, so references already
                // handed out stay valid and show the new colour.
                if (Image == null)
                    Image = new Bitmap(32, 32);

                IconGraphics = Graphics.FromImage(Image);

                // Alpha 255 makes the swatch fully opaque, unlike the WPF brushes at 128.
                IconBrush = new SolidBrush(System.Drawing.Color.FromArgb(255, IconColor[0], IconColor[1], IconColor[2]));

                IconGraphics.FillRectangle(IconBrush, new RectangleF(0, 0, 32, 32));

                IconGraphics.DrawImage(Image, 0, 0);
            }
            catch (Exception Ex) { throw Ex; }
            finally
            {
                // The Graphics and the brush are released on every path, while the bitmap stays
                // with the field.
                if (IconGraphics != null)
                    IconGraphics.Dispose();

                if (IconBrush != null)
                    IconBrush.Dispose();
            }
        }

        /// <summary>
        /// Draws the composite: a black 32x32 background with eleven 6x6 squares. Four sit across
        /// the top and four across the bottom, markers five and six sit at the middle edges, and
        /// the selection highlight sits at the centre. Squares start on an 8-pixel pitch from 1, so
        /// the top row covers columns 1-6, 9-14, 17-22 and 25-30.
        /// </summary>
        private void CreateRemoveAllMarkersIcon()
        {
            SolidBrush IconBrush = null;

            System.Drawing.Graphics IconGraphics = null;

            Bitmap StyleMarkerOneIcon = null;

            Bitmap StyleMarkerTwoIcon = null;
            
            Bitmap StyleMarkerThreeIcon = null;
            
            Bitmap StyleMarkerFourIcon = null;

            Bitmap StyleMarkerFiveIcon = null;

            Bitmap StyleMarkerSixIcon = null;

            Bitmap StyleMarkerSevenIcon = null;

            Bitmap StyleMarkerEightIcon = null;

            Bitmap StyleMarkerNineIcon = null;

            Bitmap StyleMarkerTenIcon = null;

            Bitmap SelectionHighlightIcon = null;

            try
            {
                // The composite bitmap is created once and then redrawn in place, like the
                // swatches.
                if (_removeAllMarkersIcon == null)
                    _removeAllMarkersIcon = new Bitmap(32, 32);

                #region Icon Rendering

                #region Each icon color

                // A fresh 6x6 square is built for each colour on every call, then disposed in the
                // finally block after being copied into the composite.
                StyleMarkerOneIcon = new Bitmap(6, 6);

                IconGraphics = Graphics.FromImage(StyleMarkerOneIcon);

                // The arrays are read through the properties, so a null array among the eleven
                // makes the whole redraw throw.
                IconBrush = new SolidBrush(System.Drawing.Color.FromArgb(255, StyleMarkerOne[0], StyleMarkerOne[1], StyleMarkerOne[2]));

                IconGraphics.FillRectangle(IconBrush, new RectangleF(0, 0, 6, 6));

                IconGraphics.DrawImage(StyleMarkerOneIcon, 0, 0);

                // Each square's Graphics and brush are released before the variables are reused
                // for the next square.
                IconGraphics.Dispose();

                IconBrush.Dispose();

                StyleMarkerTwoIcon = new Bitmap(6, 6);

                IconGraphics = Graphics.FromImage(StyleMarkerTwoIcon);

                IconBrush = new SolidBrush(System.Drawing.Color.FromArgb(255, StyleMarkerTwo[0], StyleMarkerTwo[1], StyleMarkerTwo[2]));

                IconGraphics.FillRectangle(IconBrush, new RectangleF(0, 0, 6, 6));

                IconGraphics.DrawImage(StyleMarkerTwoIcon, 0, 0);

                IconGraphics.Dispose();

                IconBrush.Dispose();

                StyleMarkerThreeIcon = new Bitmap(6, 6);

                IconGraphics = Graphics.FromImage(StyleMarkerThreeIcon);

                IconBrush = new SolidBrush(System.Drawing.Color.FromArgb(255, StyleMarkerThree[0], StyleMarkerThree[1], StyleMarkerThree[2]));

                IconGraphics.FillRectangle(IconBrush, new RectangleF(0, 0, 6, 6));

                IconGraphics.DrawImage(StyleMarkerThreeIcon, 0, 0);

                IconGraphics.Dispose();

                IconBrush.Dispose();

                StyleMarkerFourIcon = new Bitmap(6, 6);

                IconGraphics = Graphics.FromImage(StyleMarkerFourIcon);

                IconBrush = new SolidBrush(System.Drawing.Color.FromArgb(255, StyleMarkerFour[0], StyleMarkerFour[1], StyleMarkerFour[2]));

                IconGraphics.FillRectangle(IconBrush, new RectangleF(0, 0, 6, 6));

                IconGraphics.DrawImage(StyleMarkerFourIcon, 0, 0);

                IconGraphics.Dispose();

                IconBrush.Dispose();

                StyleMarkerFiveIcon = new Bitmap(6, 6);

                IconGraphics = Graphics.FromImage(StyleMarkerFiveIcon);

                IconBrush = new SolidBrush(System.Drawing.Color.FromArgb(255, StyleMarkerFive[0], StyleMarkerFive[1], StyleMarkerFive[2]));

                IconGraphics.FillRectangle(IconBrush, new RectangleF(0, 0, 6, 6));

                IconGraphics.DrawImage(StyleMarkerFiveIcon, 0, 0);

                IconGraphics.Dispose();

                IconBrush.Dispose();

                StyleMarkerSixIcon = new Bitmap(6, 6);

                IconGraphics = Graphics.FromImage(StyleMarkerSixIcon);

                IconBrush = new SolidBrush(System.Drawing.Color.FromArgb(255, StyleMarkerSix[0], StyleMarkerSix[1], StyleMarkerSix[2]));

                IconGraphics.FillRectangle(IconBrush, new RectangleF(0, 0, 6, 6));

                IconGraphics.DrawImage(StyleMarkerSixIcon, 0, 0);

                IconGraphics.Dispose();

                IconBrush.Dispose();

                StyleMarkerSevenIcon = new Bitmap(6, 6);

                IconGraphics = Graphics.FromImage(StyleMarkerSevenIcon);

                IconBrush = new SolidBrush(System.Drawing.Color.FromArgb(255, StyleMarkerSeven[0], StyleMarkerSeven[1], StyleMarkerSeven[2]));

                IconGraphics.FillRectangle(IconBrush, new RectangleF(0, 0, 6, 6));

                IconGraphics.DrawImage(StyleMarkerSevenIcon, 0, 0);

                IconGraphics.Dispose();

                IconBrush.Dispose();

                StyleMarkerEightIcon = new Bitmap(6, 6);

                IconGraphics = Graphics.FromImage(StyleMarkerEightIcon);

                IconBrush = new SolidBrush(System.Drawing.Color.FromArgb(255, StyleMarkerEight[0], StyleMarkerEight[1], StyleMarkerEight[2]));

                IconGraphics.FillRectangle(IconBrush, new RectangleF(0, 0, 6, 6));

                IconGraphics.DrawImage(StyleMarkerEightIcon, 0, 0);

                IconGraphics.Dispose();

                IconBrush.Dispose();

                StyleMarkerNineIcon = new Bitmap(6, 6);

                IconGraphics = Graphics.FromImage(StyleMarkerNineIcon);

                IconBrush = new SolidBrush(System.Drawing.Color.FromArgb(255, StyleMarkerNine[0], StyleMarkerNine[1], StyleMarkerNine[2]));

                IconGraphics.FillRectangle(IconBrush, new RectangleF(0, 0, 6, 6));

                IconGraphics.DrawImage(StyleMarkerNineIcon, 0, 0);

                IconGraphics.Dispose();

                IconBrush.Dispose();

                StyleMarkerTenIcon = new Bitmap(6, 6);

                IconGraphics = Graphics.FromImage(StyleMarkerTenIcon);

                IconBrush = new SolidBrush(System.Drawing.Color.FromArgb(255, StyleMarkerTen[0], StyleMarkerTen[1], StyleMarkerTen[2]));

                IconGraphics.FillRectangle(IconBrush, new RectangleF(0, 0, 6, 6));

                IconGraphics.DrawImage(StyleMarkerTenIcon, 0, 0);

                IconGraphics.Dispose();

                IconBrush.Dispose();

                SelectionHighlightIcon = new Bitmap(6, 6);

                IconGraphics = Graphics.FromImage(SelectionHighlightIcon);

                IconBrush = new SolidBrush(System.Drawing.Color.FromArgb(255, SelectionHighlight[0], SelectionHighlight[1], SelectionHighlight[2]));

                IconGraphics.FillRectangle(IconBrush, new RectangleF(0, 0, 6, 6));

                IconGraphics.DrawImage(SelectionHighlightIcon, 0, 0);

                IconGraphics.Dispose();

                IconBrush.Dispose();
                #endregion

                // From here on, the variables hold the composite's Graphics and its black brush,
                // and the finally block releases them.
                IconGraphics = Graphics.FromImage(_removeAllMarkersIcon);

                IconBrush = new SolidBrush(System.Drawing.Color.FromArgb(255, 0, 0, 0));

                // The black fill shows between the squares and in the one-pixel border, since the
                // outermost squares end at pixel 30.
                IconGraphics.FillRectangle(IconBrush, new RectangleF(0, 0, 32, 32));

                IconGraphics.DrawImage(_removeAllMarkersIcon, 0, 0);

                // Top row: markers one to four at x = 1, 9, 17 and 25, all at y = 1.
                IconGraphics.DrawImage(StyleMarkerOneIcon, 1, 1);

                IconGraphics.DrawImage(StyleMarkerTwoIcon, 9, 1);

                IconGraphics.DrawImage(StyleMarkerThreeIcon, 17, 1);

                IconGraphics.DrawImage(StyleMarkerFourIcon, 25, 1);

                // Middle row: marker five on the left edge and marker six on the right edge at y =
                // 13, leaving the centre for the highlight.
                IconGraphics.DrawImage(StyleMarkerFiveIcon, 1, 13);

                IconGraphics.DrawImage(StyleMarkerSixIcon, 25, 13);

                // Bottom row: markers seven to ten at y = 25, using the same x positions as the
                // top row.
                IconGraphics.DrawImage(StyleMarkerSevenIcon, 1, 25);

                IconGraphics.DrawImage(StyleMarkerEightIcon, 9, 25);

                IconGraphics.DrawImage(StyleMarkerNineIcon, 17, 25);

                IconGraphics.DrawImage(StyleMarkerTenIcon, 25, 25);

                // The selection highlight square covers pixels 13 to 18 both ways, the centre of
                // the 32-pixel icon.
                IconGraphics.DrawImage(SelectionHighlightIcon, 13, 13);
                #endregion
            }
            catch (Exception Ex) { throw Ex; }
            finally
            {
                // After a normal run these are the composite's Graphics and black brush; each
                // square's own pair was released earlier.
                if (IconGraphics != null)
                    IconGraphics.Dispose();

                if (IconBrush != null)
                    IconBrush.Dispose();

                // The squares are no longer needed once drawn, since DrawImage has copied their
                // pixels into the composite. Entries never created are null and skipped.
                foreach (Bitmap Swatch in new Bitmap[] { StyleMarkerOneIcon, StyleMarkerTwoIcon, StyleMarkerThreeIcon, StyleMarkerFourIcon, StyleMarkerFiveIcon, StyleMarkerSixIcon, StyleMarkerSevenIcon, StyleMarkerEightIcon, StyleMarkerNineIcon, StyleMarkerTenIcon, SelectionHighlightIcon })
                    if (Swatch != null)
                        Swatch.Dispose();
            }
        }

        /// <summary>
        /// Handles a write to the stored file reported by the watcher. It either skips the one
        /// write made by Save or, at most once per second, stamps LastUpdatedTime and raises
        /// OnConfigurationUpdated. It does not reload the values itself, and handlers can call
        /// ReLoad for that. Any exception inside is caught and dropped.
        /// </summary>
        private void OnFileUpdated(object sender, FileSystemEventArgs e)
        {
            FileInfo NewData = null;

            try
            {
                if (_checkUpdated)
                {
                    // One write can produce several Changed notices, so only notices more than one
                    // second after the last raised one go through. With the last raise at 10.0 s,
                    // notices at 10.4 s and 10.9 s are dropped, and one at 11.2 s raises the
                    // event.
                    if (DateTime.Now.Subtract(_lastEventRise).TotalSeconds > 1)
                    {
                        NewData = new FileInfo(Path.Combine(Constants.AppDataPath, _defaultFileName));

                        // The time stored and sent is the file's last access time.
                        LastUpdatedTime = NewData.LastAccessTime;

                        // This is stamped before raising, so a handler that writes the file within
                        // the next second triggers no second event.
                        _lastEventRise = DateTime.Now;

                        if (OnConfigurationUpdated != null)
                            OnConfigurationUpdated(LastUpdatedTime);
                    }
                }
                else
                    _checkUpdated = true;
            }
            catch (Exception Ex) { }
            finally
            {
                if (NewData != null)
                    GC.ReRegisterForFinalize(NewData);
            }
        }

        /// <summary>
        /// Serializes this instance with Json.NET's default settings, giving the enabled flag and
        /// eleven base64 byte arrays under their short keys, with no indentation. Save writes this
        /// text to the file.
        /// </summary>
        public string ToJson()
        {
            string Result = null;

            try
            {
                Result = JsonConvert.SerializeObject(this);
            }
            catch (Exception Ex) { throw Ex; }

            return Result;
        }
        #endregion

        #region Delegates

        /// <summary>
        /// Handler shape for OnConfigurationUpdated; UpdatedAt receives LastUpdatedTime as it is at
        /// the moment of raising.
        /// </summary>
        public delegate void ConfigurationUpdated(DateTime UpdatedAt);

        #endregion
    }
}
