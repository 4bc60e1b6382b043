using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

using WinForm = System.Windows.Forms;

namespace MireRex.WPF.Controls
{
    /// <summary>
    /// Raised when the user picks a new colour; Color is the colour now selected.
    /// </summary>
    public delegate void ColorSelectionChangeEventHandler(object sender, Color Color);

    /// <summary>
    /// A round swatch showing SelectedColor; a click opens the colour dialog seeded with it.
    /// </summary>
    public class RoundedColorPicker : ButtonBase
    {
        /// <summary>
        /// Raised only when the user picks a colour in the dialog, not when SelectedColor is set
        /// from code.
        /// </summary>
        public event ColorSelectionChangeEventHandler OnColorSelectionChange = null;

        static readonly double ROUNDED_COLOR_PICKER_SIZE = 24;

        private Ellipse _ellipse = null;
        private Color _selectedColor = Colors.White;

        public RoundedColorPicker()
        {
            base.Background = new SolidColorBrush(Colors.Transparent);
            base.BorderBrush = new SolidColorBrush(Colors.Transparent);
            base.BorderThickness = new Thickness(0, 0, 0, 0);

            this.Width = ROUNDED_COLOR_PICKER_SIZE;
            this.Height = ROUNDED_COLOR_PICKER_SIZE;

            base.Click += new System.Windows.RoutedEventHandler(OnInternalClick);

            _ellipse = new Ellipse();
            _ellipse.Cursor = Cursors.Hand;
            _ellipse.Fill = new SolidColorBrush(_selectedColor);
            _ellipse.Stroke = new SolidColorBrush(Colors.Gray);
            _ellipse.StrokeThickness = 1;

            this.AddChild(_ellipse);
        }

        [System.ComponentModel.Category("Appearance")]
        [System.ComponentModel.Bindable(true)]
        [System.ComponentModel.Description("Gets or sets the selected color.")]
        public Color SelectedColor
        {
            get
            {
                return _selectedColor;
            }
            set
            {
                _selectedColor = value;
                _ellipse.Fill = new SolidColorBrush(value);
            }
        }

        /// <summary>
        /// The dialog works in RGB, so the alpha channel of a picked colour is always 255.
        /// </summary>
        private void OnInternalClick(object sender, RoutedEventArgs e)
        {
            WinForm.ColorDialog dialog = null;
            try
            {
                dialog = new WinForm.ColorDialog();
                dialog.FullOpen = true;
                dialog.Color = System.Drawing.Color.FromArgb(_selectedColor.R, _selectedColor.G, _selectedColor.B);
                if (dialog.ShowDialog() == WinForm.DialogResult.OK)
                {
                    SelectedColor = Color.FromRgb(dialog.Color.R, dialog.Color.G, dialog.Color.B);
                    if (OnColorSelectionChange != null)
                    {
                        OnColorSelectionChange(this, SelectedColor);
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (dialog != null)
                {
                    dialog.Dispose();
                }
            }
        }
    }
}
