/*
 * Builds the control by loading its XAML in the constructor, and holds the two tooltip fields that
 * the value-change handler in the other part reads and writes.
 */
using System.Windows;
using System.Windows.Controls;

using WinForm = System.Windows.Forms;
using WinMedia = System.Windows.Media;

namespace MireRex.WPF.Controls
{
    /// <summary>
    /// Interaction logic for PercentageProgressBar.xaml
    /// </summary>
    public partial class PercentageProgressBar : UserControl
    {
        #region Constructor

        public PercentageProgressBar()
        {
            InitializeComponent();
        }

        #endregion

        #region Declarations

        /// <summary>
        /// Holds the captured tooltip text, set once by the value-change handler.
        /// </summary>
        object _originalToolTip = null;
        bool _showPercentageOnToolTip = false;

        #endregion
    }
}
