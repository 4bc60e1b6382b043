/*
 * A modal editor for eleven colours: the selection highlight and ten style markers. Each
 * RoundedColorPicker is tied to a position by its index in _pickers, and GetColor, SetColor and
 * ResetColor translate that position into the matching property or reset method. Edits go straight
 * into the shared HighlightConfiguration, and ShowColors re-reads every colour after any reset or
 * move. Save validates, saves and reloads with the update event. Any other close restores the
 * selection-highlight flag and reloads the saved colours.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows;
using System.Windows.Forms;
using Microsoft.VisualStudio.Shell;
using MireRex.SSMSTools2019.SaveFiles;
using MireRex.WPF.Controls;
using Color = System.Windows.Media.Color;

namespace MireRex.SSMSTools2019.UI
{
    /// <summary>
    /// Edits the shared highlight configuration in place. Positions are those of MoveColorUp and
    /// MoveColorDown: 0 is the selection highlight, 1 to 10 the style markers.
    /// </summary>
    public partial class frmHighlightConfiguration : System.Windows.Window
    {

        private Package _package;
        private HighlightConfiguration _highlightConfiguration = null;
        /// <summary>
        /// The array order defines the positions, and OnColorSelectionChange finds a picker's
        /// position with Array.IndexOf on it.
        /// </summary>
        private RoundedColorPicker[] _pickers = null;
        /// <summary>
        /// Set only after Save and the reload both succeed; OnClosing reverts the edits while it is
        /// false.
        /// </summary>
        private bool _isSaved = false;
        /// <summary>
        /// Needed because btnSave_Click writes the checkbox into the shared instance before
        /// validating, and a failed validation would otherwise leave that value behind.
        /// </summary>
        private bool _wasSelectionHighlightEnabled = true;

        public frmHighlightConfiguration()
        {
            InitializeComponent();

            // Index 0 is the selection highlight and indexes 1 to 10 are style markers one to ten,
            // matching the switch cases below.
            _pickers = new RoundedColorPicker[] { RCPSelectionHighlight, RCPStyleMarkerOne, RCPStyleMarkerTwo,
                RCPStyleMarkerThree, RCPStyleMarkerFour, RCPStyleMarkerFive, RCPStyleMarkerSix,
                RCPStyleMarkerSeven, RCPStyleMarkerEight, RCPStyleMarkerNine, RCPStyleMarkerTen };
        }

        public void StartWindow(Package Package, Icon Icon, ref HighlightConfiguration HighlightConfiguration)
        {
            _package = Package;
            _highlightConfiguration = HighlightConfiguration;
            this.Icon = Support.IconConverter.ConvertToImageSorce(Icon);

            // Captured before the dialog opens, so a later revert has the value as it was on
            // entry.
            _wasSelectionHighlightEnabled = HighlightConfiguration.IsSelectionHighlightColorEnabled;
            this.chkSelectionHighlightEnabled.IsChecked = _wasSelectionHighlightEnabled;
            ShowColors();
            // This blocks until Save or Cancel closes the window.
            this.ShowDialog();
        }

        private void ShowColors()
        {
            // Every picker is refreshed from the instance, which is why moves and resets can
            // change several colours at once without further code.
            for (int i = 0; i < _pickers.Length; i++)
                _pickers[i].SelectedColor = GetColor(i);
        }

        /// <summary>
        /// Positions 0 to 9 map case by case; any other value, including 10, falls to the default
        /// and reads style marker ten.
        /// </summary>
        private Color GetColor(int Position)
        {
            switch (Position)
            {
                case 0: return _highlightConfiguration.SelectionHighlightColor;
                case 1: return _highlightConfiguration.StyleMarkerOneColor;
                case 2: return _highlightConfiguration.StyleMarkerTwoColor;
                case 3: return _highlightConfiguration.StyleMarkerThreeColor;
                case 4: return _highlightConfiguration.StyleMarkerFourColor;
                case 5: return _highlightConfiguration.StyleMarkerFiveColor;
                case 6: return _highlightConfiguration.StyleMarkerSixColor;
                case 7: return _highlightConfiguration.StyleMarkerSevenColor;
                case 8: return _highlightConfiguration.StyleMarkerEightColor;
                case 9: return _highlightConfiguration.StyleMarkerNineColor;
                default: return _highlightConfiguration.StyleMarkerTenColor;
            }
        }

        /// <summary>
        /// The Color setters redraw the matching icon.
        /// </summary>
        private void SetColor(int Position, Color Value)
        {
            switch (Position)
            {
                case 0: _highlightConfiguration.SelectionHighlightColor = Value; break;
                case 1: _highlightConfiguration.StyleMarkerOneColor = Value; break;
                case 2: _highlightConfiguration.StyleMarkerTwoColor = Value; break;
                case 3: _highlightConfiguration.StyleMarkerThreeColor = Value; break;
                case 4: _highlightConfiguration.StyleMarkerFourColor = Value; break;
                case 5: _highlightConfiguration.StyleMarkerFiveColor = Value; break;
                case 6: _highlightConfiguration.StyleMarkerSixColor = Value; break;
                case 7: _highlightConfiguration.StyleMarkerSevenColor = Value; break;
                case 8: _highlightConfiguration.StyleMarkerEightColor = Value; break;
                case 9: _highlightConfiguration.StyleMarkerNineColor = Value; break;
                default: _highlightConfiguration.StyleMarkerTenColor = Value; break;
            }
        }

        /// <summary>
        /// Uses the same mapping as GetColor; only the one colour at the position is reset.
        /// </summary>
        private void ResetColor(int Position)
        {
            switch (Position)
            {
                case 0: _highlightConfiguration.ResetSelectionHighlightColor(); break;
                case 1: _highlightConfiguration.ResetStyleMarkerOneColor(); break;
                case 2: _highlightConfiguration.ResetStyleMarkerTwoColor(); break;
                case 3: _highlightConfiguration.ResetStyleMarkerThreeColor(); break;
                case 4: _highlightConfiguration.ResetStyleMarkerFourColor(); break;
                case 5: _highlightConfiguration.ResetStyleMarkerFiveColor(); break;
                case 6: _highlightConfiguration.ResetStyleMarkerSixColor(); break;
                case 7: _highlightConfiguration.ResetStyleMarkerSevenColor(); break;
                case 8: _highlightConfiguration.ResetStyleMarkerEightColor(); break;
                case 9: _highlightConfiguration.ResetStyleMarkerNineColor(); break;
                default: _highlightConfiguration.ResetStyleMarkerTenColor(); break;
            }
        }

        /// <summary>
        /// The sender is the picker itself, so RCPStyleMarkerThree at index 3 updates
        /// StyleMarkerThreeColor.
        /// </summary>
        private void OnColorSelectionChange(object sender, Color Color)
        {
            SetColor(Array.IndexOf(_pickers, sender), Color);
        }

        private void btnReset_Click(object sender, RoutedEventArgs e)
        {
            // The button's Tag holds the position, and Convert.ToInt32 accepts it as a number or
            // as text such as "4".
            ResetColor(Convert.ToInt32(((FrameworkElement)sender).Tag));
            // Resets write the bytes in place without redrawing the icons.
            _highlightConfiguration.RecreateAllIcons();
            ShowColors();
        }

        private void btnUp_Click(object sender, RoutedEventArgs e)
        {
            // The configuration reorders its colours, and ShowColors then redraws all eleven
            // pickers.
            _highlightConfiguration.MoveColorUp(Convert.ToInt32(((FrameworkElement)sender).Tag));
            ShowColors();
        }

        private void btnDown_Click(object sender, RoutedEventArgs e)
        {
            _highlightConfiguration.MoveColorDown(Convert.ToInt32(((FrameworkElement)sender).Tag));
            ShowColors();
        }

        private void btnResetAll_Click(object sender, RoutedEventArgs e)
        {
            // All colours are reset; then the icons are recreated and the pickers re-read, as in
            // btnReset_Click.
            _highlightConfiguration.ResetAllStyles();
            _highlightConfiguration.RecreateAllIcons();
            ShowColors();
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Written before Validate; if validation throws, OnClosing later restores
                // _wasSelectionHighlightEnabled unless a save succeeds first.
                _highlightConfiguration.IsSelectionHighlightColorEnabled = (chkSelectionHighlightEnabled.IsChecked == true);
                _highlightConfiguration.Validate();
            }
            catch (Exception ex)
            {
                // Validate lists every problem in one message; the dialog stays open.
                System.Windows.Forms.MessageBox.Show(ex.Message, "Warning",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            try
            {
                // If Save or ReLoad throws, _isSaved stays false and the window stays open, so a
                // later close still reverts.
                _highlightConfiguration.Save();
                // Save keeps its own write from raising the update event, so the reload raises it
                // to refresh the style marker icons.
                _highlightConfiguration.ReLoad(true);
                _isSaved = true;
                this.Close();
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message, "Error",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Closing runs OnClosing, which undoes the unsaved edits.
            this.Close();
        }

        /// <summary>
        /// Edits are made on the shared instance, so closing without Save puts the saved values
        /// back into it (ReLoad reads the colours only).
        /// </summary>
        private void OnClosing(object sender, CancelEventArgs e)
        {
            try
            {
                // This also covers the title-bar close, since every close passes through here.
                if (!_isSaved)
                {
                    _highlightConfiguration.IsSelectionHighlightColorEnabled = _wasSelectionHighlightEnabled;
                    _highlightConfiguration.ReLoad(false);
                }
            }
            catch (Exception ex)
            {
                // The close is not cancelled, because e.Cancel is never set.
                System.Windows.Forms.MessageBox.Show(ex.Message, "Error",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
