/*
 * A modal dialog that asks for a region name and replaces the editor's current selection with that
 * selection's text wrapped by RegionEncapsulation.Encapsulate. StartWindow must store the
 * selection before OK can use it.
 */
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Forms;
using EnvDTE;
using Microsoft.VisualStudio.Shell;

namespace MireRex.SSMSTools2019.UI
{
    public partial class frmEcapsulateCodeInRegion : System.Windows.Window
    {

        private Package _package;
        /// <summary>
        /// The editor selection passed to StartWindow; OK reads its text and inserts over it.
        /// </summary>
        private TextSelection _selection = null;

        public frmEcapsulateCodeInRegion()
        {
            InitializeComponent();
        }

        public void StartWindow(ref TextSelection Selection, Package Package, Icon Icon)
        {
            _selection = Selection;
            _package = Package;
            this.Icon = Support.IconConverter.ConvertToImageSorce(Icon);

            this.txtRegionName.Focus();
            this.ShowDialog();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Only an empty or null name is refused; a name of spaces passes, and the window
                // stays open after the warning.
                if (string.IsNullOrEmpty(txtRegionName.Text))
                {
                    System.Windows.Forms.MessageBox.Show("Region Name must be filled.\r\n", "Warning",
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                else
                {
                    // The wrapped text overwrites the selected text in the editor.
                    _selection.Insert(RegionEncapsulation.Encapsulate(txtRegionName.Text, _selection.Text),
                        (int)vsInsertFlags.vsInsertFlagsContainNewText);
                    this.Close();
                }
            }
            catch (Exception ex)
            {
                // On any error the selection is left as the failed call left it, and the window
                // stays open.
                System.Windows.Forms.MessageBox.Show(ex.Message, "Error",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
