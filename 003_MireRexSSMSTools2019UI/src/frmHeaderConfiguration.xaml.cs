/*
 * A modal WPF dialog for editing a header's region name and comment text. StartWindow keeps the
 * passed header, fills the two text boxes and blocks in ShowDialog. OK validates both fields,
 * writes them back into that same header object, saves it and closes. Cancel closes without
 * writing anything.
 */
using System;
using System.Drawing;
using System.Text;
using System.Windows;
using System.Windows.Forms;
using Microsoft.VisualStudio.Shell;
using MireRex.SSMSTools2019.SaveFiles;
using MireRex.SSMSTools2019.UI.Support;

namespace MireRex.SSMSTools2019.UI
{
    public partial class frmHeaderConfiguration : System.Windows.Window
    {

        private Package _package;
        /// <summary>
        /// Set by StartWindow; btnOk_Click writes into it, so StartWindow must run before OK can be
        /// used.
        /// </summary>
        private DefaultHeader _defaultHeader = null;

        public frmHeaderConfiguration()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The icon is converted before being assigned to Window.Icon, and ShowDialog returns only
        /// after OK or Cancel closes the window.
        /// </summary>
        public void StartWindow(ref DefaultHeader DefaultHeader, Package Package, Icon Icon)
        {
            _defaultHeader = DefaultHeader;
            _package = Package;
            this.Icon = Support.IconConverter.ConvertToImageSorce(Icon);

            this.txtRegionName.Text = DefaultHeader.HeaderRegionName;
            this.txtHeaderText.Text = DefaultHeader.HeaderText;
            this.ShowDialog();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            StringBuilder sb = null;

            try
            {
                sb = new StringBuilder();

                // Every message is collected in sb first, so the user sees all problems in a
                // single box.
                if (string.IsNullOrEmpty(txtRegionName.Text))
                {
                    sb.Append("Header Region Name must be filled.\r\n");
                }
                else
                {
                    if (txtRegionName.Text.Length == 0)
                    {
                        sb.Append("Header Region Name must be filled.\r\n");
                    }
                }

                if (string.IsNullOrEmpty(txtHeaderText.Text))
                {
                    sb.Append("Header Text must be filled.\r\n");
                }
                else
                {
                    if (txtHeaderText.Text.Length < 4)
                    {
                        sb.Append("Header Text must be filled.\r\n");
                    }
                    else
                    {
                        if (txtHeaderText.Text.Substring(0, 2) != "/*")
                        {
                            sb.Append("Header Text must start with \"/*\".\r\n");
                        }
                        if ((txtHeaderText.Text.Substring(txtHeaderText.Text.Length - 2, 2) != "*/"))
                        {
                            sb.Append("Header Text must end with \"*/\".\r\n");
                        }
                    }
                }

                if (sb.ToString().Length > 0)
                {
                    System.Windows.Forms.MessageBox.Show(sb.ToString(), "Warning",
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                else
                {
                    // Reached only with no messages. If Save throws, the error box appears and the
                    // window stays open, because Close is skipped.
                    _defaultHeader.HeaderRegionName = txtRegionName.Text;
                    _defaultHeader.HeaderText = txtHeaderText.Text;
                    _defaultHeader.Save();
                    this.Close();
                }
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message, "Error",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                if (sb != null)
                    GC.ReRegisterForFinalize(sb);
            }
        }
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Closes without touching _defaultHeader, so any edits are discarded.
            this.Close();

        }
    }
}
