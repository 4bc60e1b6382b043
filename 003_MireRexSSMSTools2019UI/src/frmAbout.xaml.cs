/*
 * Shows the About window modally with the given icon and the package assembly's version. The OK
 * button closes it.
 */
using System.Drawing;
using System.Windows;
using Microsoft.VisualStudio.Shell;

namespace MireRex.SSMSTools2019.UI
{
    public partial class frmAbout : System.Windows.Window
    {

        private Package _package;

        public frmAbout()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Sets the icon and the version label before ShowDialog, which blocks until the window is
        /// closed.
        /// </summary>
        public void StartWindow(Package Package, Icon Icon)
        {
            _package = Package;
            this.Icon = Support.IconConverter.ConvertToImageSorce(Icon);

            // The version is the package assembly's, the one SSMS loads.
            this.lblVersion.Content = "Version " + Package.GetType().Assembly.GetName().Version.ToString();
            this.ShowDialog();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
