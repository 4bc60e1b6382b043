/*
 * A modal dialog that exports the header, window-condition, CRUD and highlight settings into one
 * JSON file, or imports such a file back into the same instances. StartWindow supplies those
 * instances and must run first, because both buttons use them. An import is followed by saving
 * each object and reloading the highlight settings so dependent icons refresh. Every failure is
 * reported in a message box and leaves the window open.
 */
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Forms;
using Microsoft.VisualStudio.Shell;
using MireRex.SSMSTools2019.SaveFiles;

namespace MireRex.SSMSTools2019.UI
{
    public partial class frmExportImportConfigurations : System.Windows.Window
    {
        /// <summary>
        /// Used by both the save and the open dialogs, so only .json files are offered.
        /// </summary>
        private const string FILE_FILTER = "MireRex Configurations File (*.json)|*.json";

        private Package _package;
        private DefaultHeader _defaultHeader = null;
        private WindowConditions _windowConditions = null;
        private CRUDConfiguration _crudConfiguration = null;
        private HighlightConfiguration _highlightConfiguration = null;

        public frmExportImportConfigurations()
        {
            InitializeComponent();
        }

        /// <summary>
        /// An import writes into the instances passed here, so the caller's settings (and the
        /// handlers attached to the highlight configuration) see it without being replaced.
        /// </summary>
        public void StartWindow(Package Package, Icon Icon, ref DefaultHeader DefaultHeader,
            ref WindowConditions WindowConditions, ref CRUDConfiguration CRUDConfiguration,
            ref HighlightConfiguration HighlightConfiguration)
        {
            _package = Package;
            _defaultHeader = DefaultHeader;
            _windowConditions = WindowConditions;
            _crudConfiguration = CRUDConfiguration;
            _highlightConfiguration = HighlightConfiguration;
            this.Icon = Support.IconConverter.ConvertToImageSorce(Icon);
            this.ShowDialog();
        }

        private void btnExport_Click(object sender, RoutedEventArgs e)
        {
            SaveFileDialog dialog = null;

            try
            {
                dialog = new SaveFileDialog();
                dialog.Filter = FILE_FILTER;
                dialog.Title = "Export Configurations";
                // Suggested name only; the user may pick any path.
                dialog.FileName = "MireRex.SSMSTools2019.Configurations.json";

                // Cancelling the file dialog does nothing and shows no message.
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    ConfigurationsExportImport.Export(dialog.FileName, _defaultHeader, _windowConditions,
                        _crudConfiguration, _highlightConfiguration);
                    System.Windows.Forms.MessageBox.Show("The configurations were exported.", "Information",
                        MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message, "Error",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                // Runs on success, on error and on cancel, so the dialog is always disposed.
                if (dialog != null)
                    dialog.Dispose();
            }
        }

        private void btnImport_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dialog = null;

            try
            {
                dialog = new OpenFileDialog();
                dialog.Filter = FILE_FILTER;
                dialog.Title = "Import Configurations";

                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // A refused file throws before any setting changes, and its message is shown.
                    ConfigurationsExportImport.Import(dialog.FileName, _defaultHeader, _windowConditions,
                        _crudConfiguration, _highlightConfiguration);

                    // The four saves run in this order; if one throws, the later objects are not
                    // saved, although all four already hold the imported values in memory.
                    _defaultHeader.Save();
                    _windowConditions.Save();
                    _crudConfiguration.Save();
                    _highlightConfiguration.Save();
                    // Save keeps its own write from raising the update event, so the reload raises
                    // it to refresh the style marker icons.
                    _highlightConfiguration.ReLoad(true);

                    System.Windows.Forms.MessageBox.Show("The configurations were imported and saved.", "Information",
                        MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message, "Error",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                if (dialog != null)
                    dialog.Dispose();
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
