/*
 * A button whose only content is a single Polygon, drawn from the button's Width and Height as an
 * up, down, left or right triangle or a cross, or kept as user-supplied points in Custom mode.
 * Background, BorderBrush, BorderThickness and Cursor are hidden and redirected to the polygon,
 * while the button's own chrome is made transparent, so only the shape shows. The shape is rebuilt
 * on each size change and each PredefinedStyle assignment, but only while the button is visible.
 * Base clicks are re-raised through a separate Click event when the button is enabled.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace MireRex.WPF.Controls
{
    public class PolygonButton : ButtonBase
    {
        /// <summary>
        /// Hides ButtonBase.Click. Handlers added through a PolygonButton reference land here and
        /// are raised from OnInternalClick, while handlers added through a ButtonBase reference
        /// attach to the base event.
        /// </summary>
        public event RoutedEventHandler Click = null;

        /// <summary>
        /// These bounds use Width and Height, not the rendered size, so the points span 0 to Width
        /// by 0 to Height; at 12 by 12, HalfX and HalfY are both 6.
        /// </summary>
        private double MaximumX
        {
            get
            {
                return this.Width;
            }
        }

        private double HalfX
        {
            get
            {
                return this.Width / 2;
            }
        }

        private double MinimumX
        {
            get
            {
                return 0;
            }
        }

        private double MaximumY
        {
            get
            {
                return this.Height;
            }
        }

        private double HalfY
        {
            get
            {
                return this.Height / 2;
            }
        }

        private double MinimumY
        {
            get
            {
                return 0;
            }
        }

        /// <summary>
        /// Serves both as the minimum and as the starting width and height.
        /// </summary>
        static readonly double POLYGON_BUTTON_MIN_SIZE_FOR_TRIANGLE = 12;

        public PolygonButton()
        {
            // The base chrome is made transparent and borderless so only the polygon shows; the
            // hidden properties below no longer reach these base values.
            base.Background = new SolidColorBrush(Colors.Transparent);
            base.BorderBrush = new SolidColorBrush(Colors.Transparent);
            this.Foreground = new SolidColorBrush(Colors.Black);
            base.BorderThickness = new Thickness(0, 0, 0, 0);
            // The Arrow cursor covers the button's empty area, while the polygon gets the Hand
            // cursor.
            base.Cursor = Cursors.Arrow;

            this.MinWidth = POLYGON_BUTTON_MIN_SIZE_FOR_TRIANGLE;
            this.MinHeight = POLYGON_BUTTON_MIN_SIZE_FOR_TRIANGLE;

            this.Width = POLYGON_BUTTON_MIN_SIZE_FOR_TRIANGLE;
            this.Height = POLYGON_BUTTON_MIN_SIZE_FOR_TRIANGLE;

            base.Click += new System.Windows.RoutedEventHandler(OnInternalClick);

            _polygon = new Polygon();
            _polygon.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            _polygon.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            _polygon.Cursor = Cursors.Hand;

            _polygon.Fill = new SolidColorBrush(Color.FromRgb(0, 100, 185));
            _polygon.Stroke = new SolidColorBrush(Color.FromRgb(0, 100, 185));
            _polygon.StrokeThickness = 1;
            
            // Called directly rather than through CreatePredefinedStyle, which does nothing until
            // the button is visible, so the initial 12 by 12 triangle exists from the start.
            SetPredefinedStyleTriangleUp();

            this.SizeChanged += new SizeChangedEventHandler(OnSizeChanged);
            
            // AddChild makes the polygon the button's content.
            this.AddChild(_polygon);
        }

        /// <summary>
        /// Any exception from the redraw is discarded here.
        /// </summary>
        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            try
            {
                CreatePredefinedStyle();
            }
            catch (Exception)
            {
            }
        }

        #region New Definitions

        [System.ComponentModel.Category("Appearance")]
        [System.ComponentModel.Bindable(true)]
        [System.ComponentModel.Description("Gets or sets a brush that describes the background of a control.")]
        public new Brush Background
        {
            get
            {
                return _polygon.Fill;
            }
            set
            {
                _polygon.Fill = value;
            }
        }

        [System.ComponentModel.Category("Appearance")]
        [System.ComponentModel.Bindable(true)]
        [System.ComponentModel.Description("Gets or sets a brush that describes the border background of a control.")]
        public new Brush BorderBrush
        {
            get
            {
                return _polygon.Stroke;
            }
            set
            {
                _polygon.Stroke = value;
            }
        }

        [System.ComponentModel.Category("Appearance")]
        [System.ComponentModel.Bindable(true)]
        [System.ComponentModel.Description("Gets or sets the border thickness of a control.")]
        public new Thickness BorderThickness
        {
            // Reads back a uniform Thickness built from the single stroke width.
            get
            {
                return new Thickness(_polygon.StrokeThickness);
            }
            set
            {
                // Only one side is used, the first positive one among Left, Top, Right and Bottom.
                // Thickness(0, 3, 1, 0) gives a stroke of 3, and all sides zero or negative give
                // 0.
                if (value.Left > 0)
                {
                    _polygon.StrokeThickness = value.Left;
                }
                else if (value.Top > 0)
                {
                    _polygon.StrokeThickness = value.Top;
                }
                else if (value.Right > 0)
                {
                    _polygon.StrokeThickness = value.Right;
                }
                else if (value.Bottom > 0)
                {
                    _polygon.StrokeThickness = value.Bottom;
                }
                else
                {
                    _polygon.StrokeThickness = 0;
                }
            }
        }

        /// <summary>
        /// Applies to the polygon only; the rest of the button area keeps the Arrow cursor set in
        /// the constructor.
        /// </summary>
        [System.ComponentModel.Category("Appearance")]
        [System.ComponentModel.Description("Gets or sets the cursor that displays when the mouse pointer is over this element.")]
        public new Cursor Cursor
        {
            get
            {
                return _polygon.Cursor;
            }
            set
            {
                _polygon.Cursor = value;
            }
        }

        [System.ComponentModel.Category("Appearance")]
        [System.ComponentModel.Description("Gets or sets a collection that contains the vertex points of the polygon.")]
        public PointCollection PolygonPoints
        {
            get
            {
                return _polygon.Points;
            }
            set
            {
                _polygon.Points = value;
                // Switching to Custom, for which CreatePredefinedStyle has no case, means later
                // resizes keep these points instead of drawing a predefined shape.
                PredefinedStyle = PolygonButtonPredefinedStyle.Custom;
            }
        }

        [System.ComponentModel.Category("Appearance")]
        [System.ComponentModel.Description("Gets or sets the Predefined Style for the button.")]
        public PolygonButtonPredefinedStyle PredefinedStyle
        {
            get
            {
                return _predefinedStyle;
            }
            set
            {
                _predefinedStyle = value;
                // Redraws at once when the button is visible; otherwise the new shape appears at
                // the next SizeChanged that finds it visible.
                CreatePredefinedStyle();
            }
        }

        #endregion

        #region Declarations

        private Polygon _polygon = null;
        private PolygonButtonPredefinedStyle _predefinedStyle = PolygonButtonPredefinedStyle.TriangleUp;

        #endregion

        #region Methods

        /// <summary>
        /// Re-raises the base click on the hidden Click event with this button as sender, only
        /// while enabled and only when a handler is attached.
        /// </summary>
        public void OnInternalClick(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                if (this.IsEnabled)
                {
                    if (Click != null)
                    {
                        Click(this, e);
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private void CreatePredefinedStyle()
        {
            try
            {
                // While the button is not visible, nothing is redrawn and the old points stay.
                if (IsVisible)
                {
                    switch (PredefinedStyle)
                    {
                        case PolygonButtonPredefinedStyle.Cross:
                            SetPredefinedStyleCross();
                            break;
                        case PolygonButtonPredefinedStyle.TriangleDown:
                            SetPredefinedStyleTriangleDown();
                            break;
                        case PolygonButtonPredefinedStyle.TriangleLeft:
                            SetPredefinedStyleTriangleLeft();
                            break;
                        case PolygonButtonPredefinedStyle.TriangleRight:
                            SetPredefinedStyleTriangleRight();
                            break;
                        case PolygonButtonPredefinedStyle.TriangleUp:
                            SetPredefinedStyleTriangleUp();
                            break;
                        // Custom falls here and leaves the points untouched.
                        default:
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Builds a plus sign whose arms are one sixth of the size wide. At 12 by 12, HalfX is 6,
        /// so thickness_along_x is 5 and the vertical arm spans x from 5 to 7 (12 - 5).
        /// </summary>
        private void SetPredefinedStyleCross()
        {
            double thickness_along_x = 0;
            double thickness_along_y = 0;

            try
            {
                _polygon.Points.Clear();

                thickness_along_x = (HalfX * 5) / 6;
                thickness_along_y = (HalfY * 5) / 6;

                // Traces the twelve corners around the outline, starting at the top edge of the
                // left arm, then repeats the first point to close the shape.
                _polygon.Points.Add(new Point(MinimumX, thickness_along_y));
                _polygon.Points.Add(new Point(thickness_along_x, thickness_along_y));
                _polygon.Points.Add(new Point(thickness_along_x, MinimumY));
                _polygon.Points.Add(new Point(MaximumX - thickness_along_x, MinimumY));
                _polygon.Points.Add(new Point(MaximumX - thickness_along_x, thickness_along_y));
                _polygon.Points.Add(new Point(MaximumX, thickness_along_y));
                _polygon.Points.Add(new Point(MaximumX, MaximumY - thickness_along_y));
                _polygon.Points.Add(new Point(MaximumX - thickness_along_x, MaximumY - thickness_along_y));
                _polygon.Points.Add(new Point(MaximumX - thickness_along_x, MaximumY));
                _polygon.Points.Add(new Point(thickness_along_x, MaximumY));
                _polygon.Points.Add(new Point(thickness_along_x, MaximumY - thickness_along_y));
                _polygon.Points.Add(new Point(MinimumX, MaximumY - thickness_along_y));
                _polygon.Points.Add(new Point(MinimumX, thickness_along_y));
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                GC.ReRegisterForFinalize(thickness_along_x);
                GC.ReRegisterForFinalize(thickness_along_y);
            }
        }

        /// <summary>
        /// Apex at bottom centre: the corners are (0,0), (Width,0) and (Width/2,Height), and the
        /// first point is repeated to close the shape.
        /// </summary>
        private void SetPredefinedStyleTriangleDown()
        {
            try
            {
                _polygon.Points.Clear();
                _polygon.Points.Add(new Point(MinimumX, MinimumY));
                _polygon.Points.Add(new Point(MaximumX, MinimumY));
                _polygon.Points.Add(new Point(HalfX, MaximumY));
                _polygon.Points.Add(new Point(MinimumX, MinimumY));
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Apex at left middle: the corners are (0,Height/2), (Width,0) and (Width,Height).
        /// </summary>
        private void SetPredefinedStyleTriangleLeft()
        {
            try
            {
                _polygon.Points.Clear();
                _polygon.Points.Add(new Point(MinimumX, HalfY));
                _polygon.Points.Add(new Point(MaximumX, MinimumY));
                _polygon.Points.Add(new Point(MaximumX, MaximumY));
                _polygon.Points.Add(new Point(MinimumX, HalfY));
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Apex at right middle: the corners are (0,0), (Width,Height/2) and (0,Height).
        /// </summary>
        private void SetPredefinedStyleTriangleRight()
        {
            try
            {
                _polygon.Points.Clear();
                _polygon.Points.Add(new Point(MinimumX, MinimumY));
                _polygon.Points.Add(new Point(MaximumX, HalfY));
                _polygon.Points.Add(new Point(MinimumX, MaximumY));
                _polygon.Points.Add(new Point(MinimumX, MinimumY));
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// At 12 by 12 the points are (0,12), (6,0) and (12,12), closed by repeating (0,12).
        /// </summary>
        private void SetPredefinedStyleTriangleUp()
        {
            try
            {
                _polygon.Points.Clear();
                _polygon.Points.Add(new Point(MinimumX, MaximumY));
                _polygon.Points.Add(new Point(HalfX, MinimumY));
                _polygon.Points.Add(new Point(MaximumX, MaximumY));
                _polygon.Points.Add(new Point(MinimumX, MaximumY));
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        #endregion
    }
}
