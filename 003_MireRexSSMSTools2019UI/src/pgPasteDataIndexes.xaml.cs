/*
 * Lists the current indexes of a paste-data session in a DataGrid, with the frmPasteDataMVVM held
 * in DataContext supplying both the list and the navigation. OnLoad binds and refreshes the grid,
 * and the Finish button returns to the tables page and re-enables Import and Cancel.
 */
using System;

using System.Windows;
using System.Windows.Controls;

namespace MireRex.SSMSTools2019.UI
{
  /// <summary>
  /// Interaction logic for pgPasteDataIndexes.xaml
  /// </summary>
  public partial class pgPasteDataIndexes : Page
  {
    public pgPasteDataIndexes()
    {
      InitializeComponent();
    }

    public pgPasteDataIndexes(Object DataContext) : this() { this.DataContext = DataContext; }

    /// <summary>
    /// The cast runs on every access, so the page needs a frmPasteDataMVVM as its DataContext
    /// before any handler runs.
    /// </summary>
    private frmPasteDataMVVM MVVMData { get => (frmPasteDataMVVM)this.DataContext; set => this.DataContext = value; }

    private void OnFinishClick(object sender, RoutedEventArgs e)
    {
      try
      {
        MVVMData.MoveToTablesPage();

        MVVMData.IsImportButtonEnabled = true;
        MVVMData.IsCancelButtonEnabled = true;
      }
      catch (Exception ex)
      {
        throw ex;
      }
    }

    private void OnLoad(object sender, RoutedEventArgs e)
    {
      try
      {
        dgIndexes.ItemsSource = MVVMData.CurrentIndexesList;
        dgIndexes.Items.Refresh();
      }
      catch (Exception ex)
      {
        throw ex;
      }
    }

    private void OnSelectAllCurrentIndexes(object sender, RoutedEventArgs e)
    {
      try
      {
        // Two CommitEdit calls first commit a pending cell edit and then its row edit, so the grid
        // holds no half-edited row when every index is changed below.
        dgIndexes.CommitEdit();
        dgIndexes.CommitEdit();

        // A null IsChecked would throw at this cast and end up in the empty catch, leaving the
        // selection unchanged.
        MVVMData.SelectAllCurrentIndexes((bool)((CheckBox)sender).IsChecked);

        dgIndexes.Items.Refresh();
      }
      catch (Exception)
      {
      }
    }
  }
}
