/*
 * Holds one window coloring rule: the user, server and database it applies to, plus two background
 * colors and a text color, each kept as a four-byte array in A, R, G, B order and stored by
 * Json.NET under short keys. The Color, hex string and WPF Brush properties are computed from
 * those arrays on each read and are marked JsonIgnore. Equality compares the three colors and the
 * three text fields but not ID, so a list of rules can detect a duplicate even when its ID
 * differs.
 */
using Newtonsoft.Json;
using System;
using System.Windows.Media;

namespace MireRex.SSMSTools2019.SaveFiles
{
    /// <summary>
    /// Window Condition
    /// </summary>
    [JsonObject("WindowCondition")]
    public class WindowCondition : IDisposable
    {
        #region "Variables"
        /// <summary>
        /// Is class disposable
        /// </summary>
        private bool _isDisposed = false;
        /// <summary>
        /// ID
        /// </summary>
        private int _id = 0;
        /// <summary>
        /// User
        /// </summary>
        private string _user = null;
        /// <summary>
        /// Server
        /// </summary>
        private string _server = null;
        /// <summary>
        /// Database
        /// </summary>
        private string _database = null;
        /// <summary>
        /// Background Color One
        /// </summary>
        private byte[] _backgroundColorOne = null;
        /// <summary>
        /// Background Color Two
        /// </summary>
        private byte[] _backgroundColorTwo = null;
        /// <summary>
        /// Text Color
        /// </summary>
        private byte[] _textColor = null;

        #endregion

        #region "Properties"
        /// <summary>
        /// ID
        /// </summary>
        [JsonProperty("i")]
        public int ID
        {
            // ID takes no part in Equals; WindowConditions assigns it on Add and renumbers it on
            // Save.
            get
            {
                return _id;
            }
            set
            {
                _id = value;
            }
        }
        /// <summary>
        /// User
        /// </summary>
        [JsonProperty("u")]
        public string User
        {
            // Compared in Equals with the string operator, which is ordinal and case-sensitive,
            // and a null value is equal only to null.
            get
            {
                return _user;
            }
            set
            {
                _user = value;
            }
        }
        /// <summary>
        /// Server
        /// </summary>
        [JsonProperty("s")]
        public string Server
        {
            get
            {
                return _server;
            }
            set
            {
                _server = value;
            }
        }
        /// <summary>
        /// Database
        /// </summary>
        [JsonProperty("d")]
        public string Database
        {
            get
            {
                return _database;
            }
            set
            {
                _database = value;
            }
        }
        /// <summary>
        /// Background Color One
        /// </summary>
        [JsonProperty("bgc1")]
        public byte[] BackgroundColorOne
        {
            // Json.NET writes a byte array as a base64 string. On load, the array read from the
            // file replaces the one from the constructor, so its length is whatever the file
            // contained.
            get
            {
                return _backgroundColorOne;
            }
            set
            {
                _backgroundColorOne = value;
            }
        }
        /// <summary>
        /// Background Color Two
        /// </summary>
        [JsonProperty("bgc2")]
        public byte[] BackgroundColorTwo
        {
            get
            {
                return _backgroundColorTwo;
            }
            set
            {
                _backgroundColorTwo = value;
            }
        }
        /// <summary>
        /// Text Color
        /// </summary>
        [JsonProperty("tc")]
        public byte[] TextColor
        {
            get
            {
                return _textColor;
            }
            set
            {
                _textColor = value;
            }
        }
        /// <summary>
        /// ARGB Format
        /// </summary>
        [JsonIgnore]
        public Color BGColorOne
        {
            // Reads alpha from index 0 and then red, green and blue. An array shorter than four
            // bytes throws IndexOutOfRangeException, and a null array throws
            // NullReferenceException.
            get { return Color.FromArgb(BackgroundColorOne[0], BackgroundColorOne[1], BackgroundColorOne[2], BackgroundColorOne[3]); }
            set
            {
                // Writes into the existing array instead of replacing it, so the array must
                // already have four slots, as the constructor provides.
                BackgroundColorOne[0] = value.A;
                BackgroundColorOne[1] = value.R;
                BackgroundColorOne[2] = value.G;
                BackgroundColorOne[3] = value.B;
            }
        }
        /// <summary>
        /// ARGB Format
        /// </summary>
        [JsonIgnore]
        public Color BGColorTwo
        {
            // Same layout as BGColorOne: index 0 is alpha, then red, green and blue.
            get { return Color.FromArgb(BackgroundColorTwo[0], BackgroundColorTwo[1], BackgroundColorTwo[2], BackgroundColorTwo[3]); }
            set
            {
                // Also writes into the existing array, so it needs the four slots the constructor
                // allocates.
                BackgroundColorTwo[0] = value.A;
                BackgroundColorTwo[1] = value.R;
                BackgroundColorTwo[2] = value.G;
                BackgroundColorTwo[3] = value.B;
            }
        }
        /// <summary>
        /// ARGB Format
        /// </summary>
        [JsonIgnore]
        public Color TXTColor
        {
            // Same four-byte A, R, G, B layout as the background colors.
            get { return Color.FromArgb(TextColor[0], TextColor[1], TextColor[2], TextColor[3]); }
            set
            {
                // Also writes in place and relies on the four-slot array from the constructor.
                TextColor[0] = value.A;
                TextColor[1] = value.R;
                TextColor[2] = value.G;
                TextColor[3] = value.B;
            }
        }
        /// <summary>
        /// RGB Format "#FFFFFF"
        /// </summary>
        [JsonIgnore]
        public string BGRGBColorOne
        {
            // Skips index 0, so alpha is lost: the bytes 255, 255, 242, 157 give "#FFF29D".
            get { return string.Format("#{0:X2}{1:X2}{2:X2}", BackgroundColorOne[1], BackgroundColorOne[2], BackgroundColorOne[3]); }
        }
        /// <summary>
        /// RGB Format "#FFFFFF"
        /// </summary>
        [JsonIgnore]
        public string BGRGBColorTwo
        {
            // Reads the second background color in the same way, also without alpha.
            get { return string.Format("#{0:X2}{1:X2}{2:X2}", BackgroundColorTwo[1], BackgroundColorTwo[2], BackgroundColorTwo[3]); }
        }
        /// <summary>
        /// RGB Format "#FFFFFF"
        /// </summary>
        [JsonIgnore]
        public string TXTRGBColor
        {
            // Formats the text color in the same way, also without alpha.
            get { return string.Format("#{0:X2}{1:X2}{2:X2}", TextColor[1], TextColor[2], TextColor[3]); }
        }
        /// <summary>
        /// Is class disposable
        /// </summary>
        [JsonIgnore]
        public bool IsDisposed
        {
            get { return _isDisposed; }
            private set { _isDisposed = value; }
        }
        /// <summary>
        /// Background Brush
        /// </summary>
        [JsonIgnore]
        public Brush BackgroundBrush
        {
            // Builds a new vertical gradient on every read, with color one at the top and color
            // two at the bottom. Any exception is swallowed. If reading a color fails, for example
            // because an array is short, the brush has not been created yet and null is returned.
            get
            {
                GradientStopCollection gradientStops = null;
                LinearGradientBrush returnValue = null;
                try
                {
                    // Construct Gradient stops
                    gradientStops = new GradientStopCollection(2);
                    gradientStops.Add(new GradientStop(this.BGColorOne, 0));
                    gradientStops.Add(new GradientStop(this.BGColorTwo, 1));
                    // Construct Brush
                    returnValue = new LinearGradientBrush();

                    // Both points have x 0.5, so the color changes only from top to bottom,
                    // measured relative to the painted area.
                    returnValue.StartPoint = new System.Windows.Point(0.5, 0.0);
                    returnValue.EndPoint = new System.Windows.Point(0.5, 1.0);

                    returnValue.GradientStops = gradientStops;
                }
                catch (Exception)
                {
                }
                return returnValue;
            }
        }
        /// <summary>
        /// Text Brush
        /// </summary>
        [JsonIgnore]
        public Brush TextBrush
        {
            get
            {
                // Builds a new brush on every read, and reading TXTColor throws if TextColor is
                // null or shorter than four bytes.
                return new SolidColorBrush(this.TXTColor);
            }
        }
        /// <summary>
        /// Transparent Brush
        /// </summary>
        [JsonIgnore]
        public static Brush TransparentBrush
        {
            get
            {
                // Each read returns a fresh brush instance, so the instance is not shared between
                // callers.
                return new SolidColorBrush(Colors.Transparent);
            }
        }
        /// <summary>
        /// Black Brush
        /// </summary>
        [JsonIgnore]
        public static Brush BlackBrush
        {
            get
            {
                return new SolidColorBrush(Colors.Black);
            }
        }
        /// <summary>
        /// Default SQL Editor Brush (255,242,157)
        /// </summary>
        [JsonIgnore]
        public static Brush DefaultSQLBrush
        {
            get
            {
                return new SolidColorBrush(Color.FromRgb(255, 242, 157));
            }
        }

        #endregion

        #region "Construction"
        /// <summary>
        /// Allocates the three four-byte arrays so the Color setters can write into them right
        /// away; until set, every channel is zero.
        /// </summary>
        public WindowCondition()
        {
            _backgroundColorOne = new byte[4];
            _backgroundColorTwo = new byte[4];
            _textColor = new byte[4];
        }
        #endregion

        #region "Functions"
        /// <summary>
        /// Dispose Class and its' contents
        /// </summary>
        public void Dispose()
        {
            // Runs only once, because IsDisposed is set true at the end; the fields keep their
            // values and later calls do nothing.
            if (!IsDisposed)
            {
                if (!string.IsNullOrEmpty(_user))
                {
                    GC.ReRegisterForFinalize(_user);
                }
                if (!string.IsNullOrEmpty(_server))
                {
                    GC.ReRegisterForFinalize(_server);
                }
                if (!string.IsNullOrEmpty(_database))
                {
                    GC.ReRegisterForFinalize(_database);
                }
                if (_backgroundColorOne != null)
                {
                    GC.ReRegisterForFinalize(_backgroundColorOne);
                }
                if (_backgroundColorTwo != null)
                {
                    GC.ReRegisterForFinalize(_backgroundColorTwo);
                }
                if (_textColor != null)
                {
                    GC.ReRegisterForFinalize(_textColor);
                }
                GC.ReRegisterForFinalize(_id);
                GC.ReRegisterForFinalize(this);
                IsDisposed = true;
            }
        }

        /// <summary>
        /// Check to see if object is equal to one another
        /// </summary>
        /// <param name="obj">Object to compare</param>
        /// <returns>TRUE | FALSE</returns>
        public override bool Equals(object obj)
        {
            // The "as" cast yields null for null or for any other type, and the typed overload
            // returns false for null.
            return this.Equals(obj as WindowCondition);
        }

        /// <summary>
        /// Check to see if object is equal to one another
        /// </summary>
        /// <param name="obj">Object to compare</param>
        /// <returns>TRUE | FALSE</returns>
        public bool Equals(WindowCondition obj)
        {
            // Starts at true and becomes false at the first mismatch; the "&& returnValue" checks
            // skip the remaining comparisons once a mismatch is found. Reading the colors throws
            // if any array is null or shorter than four bytes.
            bool returnValue = true;
            if (obj == null)
            {
                returnValue = false;
            }
            else
            {
                // Unlike the hex string properties, color equality includes the alpha channel.
                if (obj.BGColorOne != this.BGColorOne && returnValue)
                {
                    returnValue = false;
                }
                if (obj.BGColorTwo != this.BGColorTwo && returnValue)
                {
                    returnValue = false;
                }
                if (obj.TXTColor != this.TXTColor && returnValue)
                {
                    returnValue = false;
                }
                // Ordinal and case-sensitive, so "SA" and "sa" count as different users.
                if (obj.User != this.User && returnValue)
                {
                    returnValue = false;
                }
                if (obj.Server != this.Server && returnValue)
                {
                    returnValue = false;
                }
                if (obj.Database != this.Database && returnValue)
                {
                    returnValue = false;
                }
            }
            return returnValue;
        }
        #endregion
    }
}
