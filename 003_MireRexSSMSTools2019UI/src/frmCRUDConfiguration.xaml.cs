/*
 * Shows a modal WPF dialog for editing a CRUDConfiguration object: per-operation flags, name
 * prefixes and suffixes, the file layout and a preferred read type. A caller hands the object, a
 * package and an icon to StartWindow, which stores them and blocks in ShowDialog. When the window
 * loads, OnLoad copies the object's values into the controls, first creating and loading a fresh
 * object if none was supplied. While the user types, the TextChanged handlers color empty boxes
 * and rebuild example-name labels from each pair of start and end boxes. Apply copies every
 * control back into the same object and calls Save, Save runs Apply and then closes, and Cancel
 * only closes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using Microsoft.VisualStudio.Shell;

using MireRex.SSMSTools2019.SaveFiles;
using Icon = System.Drawing.Icon;
using IconConverter = MireRex.SSMSTools2019.UI.Support.IconConverter;

namespace MireRex.SSMSTools2019.UI
{
    /// <summary>
    /// Interaction logic for frmCRUDConfiguration.xaml
    /// </summary>
    public partial class frmCRUDConfiguration : Window
    {
        #region Class Variables
        /// <summary>
        /// Background given to any watched text box whose text is empty; a box gets white again as
        /// soon as it holds at least one character.
        /// </summary>
        SolidColorBrush _errorBackground = new SolidColorBrush(Color.FromRgb(253, 174, 108));
        /// <summary>
        /// The object edited by this window; OnLoad reads from it and btnApply_Click writes back
        /// into it, so the caller's instance sees the applied values.
        /// </summary>
        private CRUDConfiguration _crudConfiguration = null;

        private Package _package = null;
        #endregion Class Variables

        public frmCRUDConfiguration() : base()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Entry point for callers: the fields must be set here before ShowDialog, because OnLoad
        /// runs during ShowDialog and reads _crudConfiguration. Control returns to the caller only
        /// after the window closes.
        /// </summary>
        public void StartWindow(ref CRUDConfiguration Configuration, Package Package, Icon Icon)
        {
            this._crudConfiguration = Configuration;
            this._package           = Package;
            // Window.Icon takes a WPF image source, so the System.Drawing icon is passed through
            // IconConverter before it is assigned.
            this.Icon               = IconConverter.ConvertToImageSorce(Icon);
            // Blocks until the dialog is closed by Cancel, Save or the title bar; whether anything
            // was saved depends on whether Apply or Save ran first.
            this.ShowDialog();
        }

        /// <summary>
        /// Keeps the Create example label in step with the suffix box and marks the box when it is
        /// emptied.
        /// </summary>
        private void OnCreateNameEndTextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Work is skipped while the window is not visible, so text changes made before it
                // is shown leave colors and example labels untouched.
                if (sender != null && this.Visibility == Visibility.Visible)
                {
                    if (!String.IsNullOrEmpty(((TextBox)sender).Text))
                    {
                        ((TextBox)sender).Background = Brushes.White;
                    }
                    else
                    {
                        ((TextBox)sender).Background = _errorBackground;
                    }

                    if (sender != null && this.Visibility == Visibility.Visible)
                    {
                        // The example puts the start text before the word PROCEDURE and the end
                        // text after it, doubling each underscore in the end text only; start
                        // "usp_" and end "_Ins" give "usp_PROCEDURE__Ins".
                        lblCreateNameExampleText.Content = String.Format("{0}PROCEDURE{1}", txtCreateNameStart.Text, txtCreateNameEnd.Text.Replace("_", "__"));
                    }
                }
            }
            catch (Exception f)
            {
                // The catch adds no handling of its own; the exception leaves the event handler
                // and propagates to WPF's event dispatch.
                throw f;
            }
        }

        /// <summary>
        /// Same coloring as the suffix handler, plus a foreground check on the prefix text.
        /// </summary>
        private void OnCreateNameStartTextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (sender != null && this.Visibility == Visibility.Visible)
                {
                    if (!String.IsNullOrEmpty(((TextBox)sender).Text))
                    {
                        ((TextBox)sender).Background = Brushes.White;
                        // The comparison is exact and case-sensitive: only the text "sp" turns
                        // red, while "SP", "sp_" or "usp" stay black.
                        if (((TextBox)sender).Text == "sp")
                        {
                            ((TextBox)sender).Foreground = Brushes.Red;
                        }
                        else
                        {
                            ((TextBox)sender).Foreground = Brushes.Black;
                        }
                    }
                    else
                    {
                        ((TextBox)sender).Background = _errorBackground;
                        ((TextBox)sender).Foreground = Brushes.Black;
                    }

                    // Builds the same label as OnCreateNameEndTextChanged from both boxes' current
                    // text, so whichever box changed, the example reflects both.
                    lblCreateNameExampleText.Content = String.Format("{0}PROCEDURE{1}", txtCreateNameStart.Text, txtCreateNameEnd.Text.Replace("_", "__"));
                }
            }
            catch (Exception f)
            {
                throw f;
            }
        }

        /// <summary>
        /// Delete counterpart of the Create suffix handler, writing to the Delete example label.
        /// </summary>
        private void OnDeleteNameEndTextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (sender != null && this.Visibility == Visibility.Visible)
                {
                    if (!String.IsNullOrEmpty(((TextBox)sender).Text))
                    {
                        ((TextBox)sender).Background = Brushes.White;
                    }
                    else
                    {
                        ((TextBox)sender).Background = _errorBackground;
                    }

                    // Start "usp_" with end "_Del" shows "usp_PROCEDURE__Del"; an empty end shows
                    // the start text followed directly by PROCEDURE.
                    lblDeleteNameExampleText.Content = String.Format("{0}PROCEDURE{1}", txtDeleteNameStart.Text, txtDeleteNameEnd.Text.Replace("_", "__"));


                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Delete counterpart of the Create prefix handler, with the same red foreground for the
        /// exact text "sp".
        /// </summary>
        private void OnDeleteNameStartTextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (sender != null && this.Visibility == Visibility.Visible)
                {
                    if (!String.IsNullOrEmpty(((TextBox)sender).Text))
                    {
                        ((TextBox)sender).Background = Brushes.White;
                        if (((TextBox)sender).Text == "sp")
                        {
                            ((TextBox)sender).Foreground = Brushes.Red;
                        }
                        else
                        {
                            ((TextBox)sender).Foreground = Brushes.Black;
                        }
                    }
                    else
                    {
                        ((TextBox)sender).Background = _errorBackground;
                        ((TextBox)sender).Foreground = Brushes.Black;
                    }
                    
                    lblDeleteNameExampleText.Content = String.Format("{0}PROCEDURE{1}", txtDeleteNameStart.Text, txtDeleteNameEnd.Text.Replace("_", "__"));
                }
            }
            catch (Exception f)
            {
                throw f;
            }
        }

        /// <summary>
        /// Runs once the window has loaded and fills every control from _crudConfiguration; the
        /// Apply step later reads the same controls back.
        /// </summary>
        private void OnLoad(object sender, RoutedEventArgs e)
        {
            try
            {
                // The field is null when the window is shown without StartWindow; a new object is
                // then created and filled by its own Load before any value is read.
                if (this._crudConfiguration == null)
                {
                    this._crudConfiguration = new CRUDConfiguration();
                    this._crudConfiguration.Load();
                }

                // Both radio buttons are set explicitly, so the layout choice never shows both
                // checked or both cleared after loading.
                if (this._crudConfiguration.IsCreationDifferentFiles)
                {
                    this.rdoDifferentFiles.IsChecked = true;
                    this.rdoSameFile.IsChecked       = false;
                }
                else
                {
                    this.rdoDifferentFiles.IsChecked = false;
                    this.rdoSameFile.IsChecked       = true;
                }

                this.chkCreateIFDROP.IsChecked      = this._crudConfiguration.IsCreateWithIFEXISTDROP;
                this.chkCreateBeginGO.IsChecked     = this._crudConfiguration.IsCreateWithGO;
                this.chkCreateHeader.IsChecked      = this._crudConfiguration.IsCreateWithHeader;
                this.txtCreateNameStart.Text        = this._crudConfiguration.CreateStartsWith;
                this.txtCreateNameEnd.Text          = this._crudConfiguration.CreateEndsWith;

                this.chkReadIFDROP.IsChecked                = this._crudConfiguration.IsReadWithIFEXISTDROP;
                this.chkReadBeginGO.IsChecked               = this._crudConfiguration.IsReadWithGO;
                this.chkReadHeader.IsChecked                = this._crudConfiguration.IsReadWithHeader;
                this.txtReadProcedureNameStart.Text         = this._crudConfiguration.ReadProcedureStartsWith;
                this.txtReadProcedureNameEnd.Text           = this._crudConfiguration.ReadProcedureEndsWith;
                // The view and function entries have only a prefix box, so no end text is loaded
                // for them.
                this.txtReadViewNameStart.Text         = this._crudConfiguration.ReadViewStartsWith;

                this.txtReadFunctionNameStart.Text         = this._crudConfiguration.ReadFunctionStartsWith;

                // Three separate checks map the stored read type to exactly one checked radio
                // button.
                if (this._crudConfiguration.PreferredReadType == CRUDConfiguration.PREFERRED_READ_TYPE_VIEW)
                {
                    this.rdoView.IsChecked      = true;
                    this.rdoFunction.IsChecked  = false;
                    this.rdoProcedure.IsChecked = false;
                }

                if (this._crudConfiguration.PreferredReadType == CRUDConfiguration.PREFERRED_READ_TYPE_FUNCTION)
                {
                    this.rdoView.IsChecked      = false;
                    this.rdoFunction.IsChecked  = true;
                    this.rdoProcedure.IsChecked = false;
                }

                if (this._crudConfiguration.PreferredReadType == CRUDConfiguration.PREFERRED_READ_TYPE_PROCEDURE)
                {
                    this.rdoView.IsChecked      = false;
                    this.rdoFunction.IsChecked  = false;
                    this.rdoProcedure.IsChecked = true;
                }

                // Any stored value that matches none of the three constants falls back to the view
                // option, so one read radio button is always checked after loading.
                if (this._crudConfiguration.PreferredReadType != CRUDConfiguration.PREFERRED_READ_TYPE_VIEW && this._crudConfiguration.PreferredReadType != CRUDConfiguration.PREFERRED_READ_TYPE_FUNCTION && this._crudConfiguration.PreferredReadType != CRUDConfiguration.PREFERRED_READ_TYPE_PROCEDURE)
                {
                    this.rdoView.IsChecked      = true;
                    this.rdoFunction.IsChecked  = false;
                    this.rdoProcedure.IsChecked = false;
                }
                
                // Update and Delete follow the same pattern as Create: three flags, then a prefix
                // and a suffix.
                this.chkUpdateIFDROP.IsChecked      = this._crudConfiguration.IsUpdateWithIFEXISTDROP;
                this.chkUpdateBeginGO.IsChecked     = this._crudConfiguration.IsUpdateWithGO;
                this.chkUpdateHeader.IsChecked      = this._crudConfiguration.IsUpdateWithHeader;
                this.txtUpdateNameStart.Text        = this._crudConfiguration.UpdateStartsWith;
                this.txtUpdateNameEnd.Text          = this._crudConfiguration.UpdateEndsWith;

                this.chkDeleteIFDROP.IsChecked      = this._crudConfiguration.IsDeleteWithIFEXISTDROP;
                this.chkDeleteBeginGO.IsChecked     = this._crudConfiguration.IsDeleteWithGO;
                this.chkDeleteHeader.IsChecked      = this._crudConfiguration.IsDeleteWithHeader;
                this.txtDeleteNameStart.Text        = this._crudConfiguration.DeleteStartsWith;
                this.txtDeleteNameEnd.Text          = this._crudConfiguration.DeleteEndsWith;
            }
            catch (Exception f)
            {
                throw f;
            }
        }

        /// <summary>
        /// Changes the Read section's DROP label to match the checked read type; the strings differ
        /// in leading spaces as well as wording.
        /// </summary>
        private void OnRadioReadChecked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (sender != null && this.Visibility == Visibility.Visible)
                {
                    // The checks run procedure, function, then view, so if more than one were
                    // checked the view text would win; with none checked the label keeps its
                    // previous text.
                    if (this.rdoProcedure.IsChecked == true)
                    {
                        this.lblReadDROPPROCEDURE.Content = "DROP PROCEDURE";
                    }

                    if (this.rdoFunction.IsChecked == true)
                    {
                        this.lblReadDROPPROCEDURE.Content = " DROP  FUNCTION";
                    }

                    if (this.rdoView.IsChecked == true)
                    {
                        this.lblReadDROPPROCEDURE.Content = "    DROP  VIEW";
                    }
                }
            }
            catch (Exception f)
            {
                throw f;
            }
        }

        /// <summary>
        /// Read-procedure counterpart of the Create suffix handler.
        /// </summary>
        private void OnReadProcedureNameEndTextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (sender != null && this.Visibility == Visibility.Visible)
                {
                    if (!String.IsNullOrEmpty(((TextBox)sender).Text))
                    {
                        ((TextBox)sender).Background = Brushes.White;
                    }
                    else
                    {
                        ((TextBox)sender).Background = _errorBackground;
                    }
                    // Start "get_" with end "_All" gives "get_PROCEDURE__All"; only the end text
                    // has its underscores doubled.
                    lblReadProcedureNameExampleText.Content = String.Format("{0}PROCEDURE{1}", txtReadProcedureNameStart.Text, txtReadProcedureNameEnd.Text.Replace("_", "__"));
                }
            }
            catch (Exception f)
            {
                throw f;
            }
        }

        /// <summary>
        /// Read-procedure counterpart of the Create prefix handler, with the same red foreground
        /// for the exact text "sp".
        /// </summary>
        private void OnReadProcedureNameStartTextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (sender != null && this.Visibility == Visibility.Visible)
                {
                    if (!String.IsNullOrEmpty(((TextBox)sender).Text))
                    {
                        ((TextBox)sender).Background = Brushes.White;
                        if (((TextBox)sender).Text == "sp")
                        {
                            ((TextBox)sender).Foreground = Brushes.Red;
                        }
                        else
                        {
                            ((TextBox)sender).Foreground = Brushes.Black;
                        }
                    }
                    else
                    {
                        ((TextBox)sender).Background = _errorBackground;
                        ((TextBox)sender).Foreground = Brushes.Black;
                    }

                    lblReadProcedureNameExampleText.Content = String.Format("{0}PROCEDURE{1}", txtReadProcedureNameStart.Text, txtReadProcedureNameEnd.Text.Replace("_", "__"));
                }
            }
            catch (Exception f)
            {
                throw f;
            }
        }

        /// <summary>
        /// Views take only a prefix, so the example is the prefix followed by VIEW, with no
        /// underscore doubling; prefix "vw_" gives "vw_VIEW".
        /// </summary>
        private void OnReadViewNameStartTextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (sender != null && this.Visibility == Visibility.Visible)
                {
                    if (!String.IsNullOrEmpty(((TextBox)sender).Text))
                    {
                        ((TextBox)sender).Background = Brushes.White;
                    }
                    else
                    {
                        ((TextBox)sender).Background = _errorBackground;
                    }

                    lblReadViewNameExampleText.Content = String.Format("{0}VIEW", txtReadViewNameStart.Text);
                }
            }
            catch (Exception f)
            {
                throw f;
            }
        }

        /// <summary>
        /// Functions take only a prefix; prefix "fn_" gives "fn_FUNCTION", and an empty box shows
        /// just FUNCTION with the error background.
        /// </summary>
        private void OnReadFunctionNameStartTextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (sender != null && this.Visibility == Visibility.Visible)
                {
                    if (!String.IsNullOrEmpty(((TextBox)sender).Text))
                    {
                        ((TextBox)sender).Background = Brushes.White;

                    }
                    else
                    {
                        ((TextBox)sender).Background = _errorBackground;
                    }

                    lblReadFuncionNameExampleText.Content = String.Format("{0}FUNCTION", txtReadFunctionNameStart.Text);
                }
            }
            catch (Exception f)
            {
                throw f;
            }
        }

        /// <summary>
        /// Update counterpart of the Create prefix handler, including the red foreground for the
        /// exact text "sp".
        /// </summary>
        private void OnUpdateNameStartTextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (sender != null && this.Visibility == Visibility.Visible)
                {

                    if (!String.IsNullOrEmpty(((TextBox)sender).Text))
                    {
                        ((TextBox)sender).Background = Brushes.White;
                        if (((TextBox)sender).Text == "sp")
                        {
                            ((TextBox)sender).Foreground = Brushes.Red;
                        }
                        else
                        {
                            ((TextBox)sender).Foreground = Brushes.Black;
                        }
                    }
                    else
                    {
                        ((TextBox)sender).Background = _errorBackground;
                        ((TextBox)sender).Foreground = Brushes.Black;
                    }

                    // Start "usp_" with end "_Upd" gives "usp_PROCEDURE__Upd".
                    lblUpdateNameExampleText.Content = String.Format("{0}PROCEDURE{1}", txtUpdateNameStart.Text, txtUpdateNameEnd.Text.Replace("_", "__"));
                }
            }
            catch (Exception f)
            {
                throw f;
            }
        }

        /// <summary>
        /// Update counterpart of the Create suffix handler, rebuilding the same label as
        /// OnUpdateNameStartTextChanged.
        /// </summary>
        private void OnUpdateNameEndTextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (sender != null && this.Visibility == Visibility.Visible)
                {
                    if (!String.IsNullOrEmpty(((TextBox)sender).Text))
                    {
                        ((TextBox)sender).Background = Brushes.White;
                    }
                    else
                    {
                        ((TextBox)sender).Background = _errorBackground;
                    }

                    lblUpdateNameExampleText.Content = String.Format("{0}PROCEDURE{1}", txtUpdateNameStart.Text, txtUpdateNameEnd.Text.Replace("_", "__"));
                }
            }
            catch (Exception f)
            {
                throw f;
            }
        }

        /// <summary>
        /// Copies every control back into _crudConfiguration in the same sections as OnLoad and
        /// then persists it; the window stays open.
        /// </summary>
        private void btnApply_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // IsChecked is a nullable bool, so comparing with true treats a null state as not
                // checked and stores false.
                if (this.rdoDifferentFiles.IsChecked == true)
                {
                    _crudConfiguration.IsCreationDifferentFiles = true;
                }
                else
                {
                    _crudConfiguration.IsCreationDifferentFiles = false;
                }
                // The checkbox states are read through Value, and the text boxes are stored as
                // typed, including empty text.
                this._crudConfiguration.IsCreateWithIFEXISTDROP = this.chkCreateIFDROP.IsChecked.Value;
                this._crudConfiguration.IsCreateWithGO         = this.chkCreateBeginGO.IsChecked.Value;
                this._crudConfiguration.IsCreateWithHeader     = this.chkCreateHeader.IsChecked.Value;
                this._crudConfiguration.CreateStartsWith       = this.txtCreateNameStart.Text;
                this._crudConfiguration.CreateEndsWith         = this.txtCreateNameEnd.Text;

                this._crudConfiguration.IsReadWithIFEXISTDROP    = this.chkReadIFDROP.IsChecked.Value;
                this._crudConfiguration.IsReadWithGO             = this.chkReadBeginGO.IsChecked.Value;
                this._crudConfiguration.IsReadWithHeader         = this.chkReadHeader.IsChecked.Value;
                this._crudConfiguration.ReadProcedureStartsWith  = this.txtReadProcedureNameStart.Text;
                this._crudConfiguration.ReadProcedureEndsWith    = this.txtReadProcedureNameEnd.Text;
                this._crudConfiguration.ReadViewStartsWith       = this.txtReadViewNameStart.Text;
                this._crudConfiguration.ReadFunctionStartsWith   = this.txtReadFunctionNameStart.Text;

                // Mirrors OnLoad's mapping in reverse; the checks run view, function, procedure,
                // so the last checked button in that order sets the value.
                if (this.rdoView.IsChecked == true)
                {
                    _crudConfiguration.PreferredReadType = CRUDConfiguration.PREFERRED_READ_TYPE_VIEW;
                }
                if (this.rdoFunction.IsChecked == true)
                {
                    _crudConfiguration.PreferredReadType = CRUDConfiguration.PREFERRED_READ_TYPE_FUNCTION;
                }
                if (this.rdoProcedure.IsChecked == true)
                {
                    _crudConfiguration.PreferredReadType = CRUDConfiguration.PREFERRED_READ_TYPE_PROCEDURE;
                }

                // With no read radio button checked, view is stored, so the saved read type is
                // always one of the three constants.
                if (this.rdoView.IsChecked == false && this.rdoFunction.IsChecked == false && this.rdoProcedure.IsChecked == false)
                {
                    _crudConfiguration.PreferredReadType = CRUDConfiguration.PREFERRED_READ_TYPE_VIEW;
                }

                this._crudConfiguration.IsUpdateWithIFEXISTDROP      = this.chkUpdateIFDROP.IsChecked.Value;
                this._crudConfiguration.IsUpdateWithGO               = this.chkUpdateBeginGO.IsChecked.Value;
                this._crudConfiguration.IsUpdateWithHeader           = this.chkUpdateHeader.IsChecked.Value;
                this._crudConfiguration.UpdateStartsWith             = this.txtUpdateNameStart.Text;
                this._crudConfiguration.UpdateEndsWith               = this.txtUpdateNameEnd.Text;

                this._crudConfiguration.IsDeleteWithIFEXISTDROP      = this.chkDeleteIFDROP.IsChecked.Value;
                this._crudConfiguration.IsDeleteWithGO               = this.chkDeleteBeginGO.IsChecked.Value;
                this._crudConfiguration.IsDeleteWithHeader           = this.chkDeleteHeader.IsChecked.Value;
                this._crudConfiguration.DeleteStartsWith             = this.txtDeleteNameStart.Text;
                this._crudConfiguration.DeleteEndsWith               = this.txtDeleteNameEnd.Text;

                // Save runs only after every property has been assigned; an exception from any
                // assignment or from Save propagates before anything is persisted by this call.
                _crudConfiguration.Save();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Closes the window without reading the controls; values already written by an earlier
        /// Apply stay saved and in the object.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.Close();
            }
            catch (Exception f)
            {
                throw f;
            }
        }

        /// <summary>
        /// Apply runs before Close, so if applying or saving throws, the exception propagates and
        /// Cancel is never reached, leaving the window open.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.btnApply_Click(sender, e);
                this.btnCancel_Click(sender, e);
            }
            catch (Exception f)
            {
                throw f;
            }
        }
    }
}
