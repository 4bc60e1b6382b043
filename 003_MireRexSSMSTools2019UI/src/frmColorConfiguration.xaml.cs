/*
 * A WPF dialog for editing a list of color rules. Each rule pairs optional user, server and
 * database text with two background colors and a text color. StartWindow stores the caller's
 * conditions, sets the icon and shows the window modally; the load handler reads saved conditions
 * only when none were passed in, then binds the grid to that list. The add, edit and remove
 * handlers change the shared list in place and refresh the grid, and Apply persists it with Save.
 * Editing copies a row back into the input controls and deletes it, so the user puts it back by
 * pressing Add.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.VisualStudio.Shell;


using MireRex.SSMSTools2019;
using MireRex.SSMSTools2019.SaveFiles;
using MireRex.SSMSTools2019.DataAccess;
using MireRex.SSMSTools2019.UI.Support;
using MireRex.WPF.Controls;




namespace MireRex.SSMSTools2019.UI
{
    /// <summary>
    /// Interaction logic for frmColorConfiguration.xaml
    /// </summary>
    public partial class frmColorConfiguration : Window
    {
        /// <summary>
        /// The rule list that every handler works on; it stays null until StartWindow or the load
        /// handler sets it.
        /// </summary>
        WindowConditions _conditions = null;
        Package _package = null;



        public frmColorConfiguration()
        {
            InitializeComponent();
        }

        public void StartWindow(ref WindowConditions Conditions, Package Package, System.Drawing.Icon Icon)
        {
            // Only the reference is copied into the field, so if a null was passed and a new list
            // is created later, the caller's variable is not updated despite the ref parameter.
            this._conditions = Conditions;
            this._package = Package;
            // Converts the System.Drawing icon into a WPF image source for the window's own icon.
            this.Icon = IconConverter.ConvertToImageSorce(Icon);
            // ShowDialog blocks until the window closes, so both fields must be set before this
            // call because the handlers raised while the window is open read them.
            this.ShowDialog();
        }



        private void btnAddCondition_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                #region validations
                // Both checks must fail for the rule to be rejected: at least one box must be
                // ticked, and at least one text box must hold text, whether or not its box is
                // ticked.
                if ((chkUser.IsChecked == false) && (chkServer.IsChecked == false) && (chkDatabase.IsChecked == false))
                {
                    throw new Exception("At least one of the three conditions must be filled");
                }
                if (((txtUser.Text.Length == 0) && (txtServer.Text.Length == 0) && (txtDatabase.Text.Length == 0)))
                {
                    throw new Exception("At least one of the three conditions must be filled");
                }
                #endregion
                // Guards against Add being pressed before any list exists.
                if (_conditions == null)
                {
                    _conditions = new WindowConditions();
                }
                // An unticked field is stored as an empty string, which the edit handler later
                // reads back as unticked.
                _conditions.Add(
                    ((chkUser.IsChecked == true) ? txtUser.Text : ""),
                    ((chkServer.IsChecked == true) ? txtServer.Text : ""),
                    ((chkDatabase.IsChecked == true) ? txtDatabase.Text : ""),
                    RCPBackGRoundColorOne.SelectedColor,
                    RCPBackGRoundColorTwo.SelectedColor,
                    RCPTextColor.SelectedColor);

                // The grid is bound to this list object itself, so it must be refreshed to show
                // the new row.
                dgConditions.Items.Refresh();
                // Repaints the preview cell of every row, including the one just added.
                UpdatePreviewInList();

            }



            catch (Exception ex)
            {
                throw ex;
            }
        }

        private void btnApply_Click(object sender, RoutedEventArgs e)
        {
            try
            {

                // Writes the whole current list in one call and leaves the window open.
                this._conditions.Save();


            }
            catch (Exception err)
            {
                throw err;
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.Close();
            }
            catch (Exception err)
            {
                throw err;
            }
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Saving runs before closing, so if Save throws, Close is never reached and the
                // window stays open.
                this.btnApply_Click(sender, e);
                this.btnCancel_Click(sender, e);
            }
            catch (Exception err)
            {
                throw err;
            }
        }

        /// <summary>
        /// Builds the preview from the three pickers: a vertical gradient from the first background
        /// color at the top (0.5, 0) to the second at the bottom (0.5, 1), plus a solid brush for
        /// the text.
        /// </summary>
        private void ChangePreview(object sender, System.Windows.Media.Color Color)
        {
            GradientStopCollection gscol = null;
            LinearGradientBrush lgbr = null;
            try
            {
                gscol = new GradientStopCollection(2);
                gscol.Add(new GradientStop(RCPBackGRoundColorOne.SelectedColor, 0.0));
                gscol.Add(new GradientStop(RCPBackGRoundColorTwo.SelectedColor, 1.0));
                lgbr = new LinearGradientBrush();
                lgbr.StartPoint = new Point(0.5, 0.0);
                lgbr.EndPoint = new Point(0.5, 1.0);
                lgbr.GradientStops = gscol;

                txtPreview.Background = lgbr;
                txtPreview.Foreground = new SolidColorBrush(RCPTextColor.SelectedColor);

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// A ticked box enables its text field, gives it a white background and focus; an unticked
        /// box disables the field and greys it. The server and database handlers below follow the
        /// same pattern.
        /// </summary>
        private void OnUserCheckedChange(object sender, RoutedEventArgs e)
        {
            try
            {
                this.txtUser.IsEnabled = (bool)this.chkUser.IsChecked;
                if ((bool)this.chkUser.IsChecked)
                {
                    this.txtUser.Background = new SolidColorBrush(Colors.White);
                    this.txtUser.Focus();
                }
                else
                {
                    this.txtUser.Background = new SolidColorBrush(Colors.LightGray);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }


        }

        private void OnServerCheckedChange(object sender, RoutedEventArgs e)
        {
            try
            {
                this.txtServer.IsEnabled = (bool)this.chkServer.IsChecked;

                if ((bool)this.chkServer.IsChecked)
                {
                    this.txtServer.Background = new SolidColorBrush(Colors.White);
                    this.txtServer.Focus();
                }
                else
                {
                    this.txtServer.Background = new SolidColorBrush(Colors.LightGray);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private void OnDatabaseCheckedChange(object sender, RoutedEventArgs e)
        {
            try
            {
                this.txtDatabase.IsEnabled = (bool)this.chkDatabase.IsChecked;
                if ((bool)this.chkDatabase.IsChecked)
                {
                    this.txtDatabase.Background = new SolidColorBrush(Colors.White);
                    this.txtDatabase.Focus();
                }
                else
                {
                    this.txtDatabase.Background = new SolidColorBrush(Colors.LightGray);
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Loads the selected rule into the inputs and removes it from the list. Until Add is
        /// pressed the rule is absent, so pressing Apply in between saves the list without it.
        /// </summary>
        private void OnEditConditionClick(object sender, RoutedEventArgs e)
        {
            WindowCondition wc = null;
            try
            {
                wc = (WindowCondition)this.dgConditions.SelectedItem;
                if (wc == null)
                {
                    return;
                }
                // An empty field means the box was unticked when the rule was added, so the
                // checkbox state is rebuilt from the text alone.
                if (!string.IsNullOrEmpty(wc.User))
                {
                    chkUser.IsChecked = true;
                    txtUser.Text = wc.User;
                }
                else
                {
                    chkUser.IsChecked = false;
                    txtUser.Text = "";
                }
                if (!string.IsNullOrEmpty(wc.Server))
                {
                    chkServer.IsChecked = true;
                    txtServer.Text = wc.Server;
                }
                else
                {
                    chkServer.IsChecked = false;
                    txtServer.Text = "";
                }
                if (!string.IsNullOrEmpty(wc.Database))
                {
                    chkDatabase.IsChecked = true;
                    txtDatabase.Text = wc.Database;
                }
                else
                {
                    chkDatabase.IsChecked = false;
                    txtDatabase.Text = "";
                }
                this.RCPBackGRoundColorOne.SelectedColor = wc.BGColorOne;
                this.RCPBackGRoundColorTwo.SelectedColor = wc.BGColorTwo;
                this.RCPTextColor.SelectedColor = wc.TXTColor;

                // The row is matched by ID rather than by reference; if no ID matches, FindIndex
                // returns -1 and RemoveAt throws.
                _conditions.Conditions.RemoveAt(
                    _conditions.Conditions.FindIndex(item => item.ID == wc.ID));

                this.dgConditions.Items.Refresh();
                // Shows the loaded colors in the preview box right away.
                this.ChangePreview(null, this.RCPBackGRoundColorOne.SelectedColor);
            }
            catch (Exception err)
            {
                throw err;
            }
        }

        private void OnLoad(object sender, RoutedEventArgs e)
        {
            // The text color picker starts at black on every open.
            this.RCPTextColor.SelectedColor = Colors.Black;
            // A list passed to StartWindow is shown as given; only a missing list is created and
            // read from storage.
            if (_conditions == null)
            {
                _conditions = new WindowConditions();
                _conditions.Load();
            }
            // Because the grid shows this same list, later in-place edits appear once
            // Items.Refresh is called.
            this.dgConditions.ItemsSource = _conditions.Conditions;
            this.UpdatePreviewInList();
        }

        private void OnRemoveConditionClick(object sender, RoutedEventArgs e)
        {
            WindowCondition wc = null;
            try
            {
                wc = (WindowCondition)this.dgConditions.SelectedItem;
                if (wc == null)
                {
                    return;
                }
                // Matches by ID in the same way as the edit handler; the removal is only saved
                // when Apply or Save is pressed.
                _conditions.Conditions.RemoveAt(
                    _conditions.Conditions.FindIndex(item => item.ID == wc.ID));
                this.dgConditions.Items.Refresh();
            }
            catch (Exception err)
            {
                throw err;
            }
        }

        /// <summary>
        /// Paints the cell at column index 6 of each row with that row's text color and its two
        /// background colors. Every item is cast to WindowCondition, so the grid must hold only
        /// those.
        /// </summary>
        private void UpdatePreviewInList()
        {
            try
            {
                for (int r = 0; r < this.dgConditions.Items.Count; r++)
                {
                    DataGridFunctions.SetCellForeground(ref this.dgConditions, r, 6, ((WindowCondition)this.dgConditions.Items[r]).TXTColor);
                    DataGridFunctions.SetCellBackground(ref this.dgConditions, r, 6,
                        ((WindowCondition)this.dgConditions.Items[r]).BGColorOne,
                        ((WindowCondition)this.dgConditions.Items[r]).BGColorTwo);
                }
            }
            catch (Exception err)
            {
                throw err;
            }
        }
    }
}
