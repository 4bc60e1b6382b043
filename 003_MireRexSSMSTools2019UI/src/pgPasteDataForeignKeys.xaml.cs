using System;
using System.Windows;
using System.Windows.Controls;
using MireRex.SSMSTools2019.SaveFiles.Data;
using MireRex.SSMSTools2019.UI.Support;

namespace MireRex.SSMSTools2019.UI
{
  public partial class pgPasteDataForeignKeys : Page
  {
    public pgPasteDataForeignKeys()
    {
      InitializeComponent();
    }
    /// <summary>
    /// DataContext must be a frmPasteDataMVVM, since MVVMData casts it to that type.
    /// </summary>
    public pgPasteDataForeignKeys(Object DataContext) : this()
    {
      this.DataContext = DataContext;
    }

    #region MVVM Boilerplate
    frmPasteDataMVVM MVVMData
    {
      get { return ((frmPasteDataMVVM)DataContext); }
      set { DataContext = value; }
    }
    #endregion

    #region FinishClick
    ///  Descrição :  Evento Click do Componente com Name="btnFinish".  
    ///  Parâmetros :  <list type="table"><listheader><term>Parameter Name</term><description>Description</description></listheader><item><term>sender</term><description>- Componente que disparou o Evento</description></item><item><term>e</term><description>- Dados do Evento</description></item></list>  
    ///  Retorno :  void  
    void OnFinishClick(
      object sender,
      RoutedEventArgs e)
    {
      #region try
      try
      {
        // Returns to the tables page first; Import and Cancel are turned back on only if that move
        // does not throw.
        MVVMData.MoveToTablesPage();
        MVVMData.IsImportButtonEnabled = true;
        MVVMData.IsCancelButtonEnabled = true;
      }
      #endregion
      #region catch
      catch (Exception ex)
      {
        throw ex;
      }
      #endregion
    }
    #endregion

    #region Load
    ///  Descrição :  Evento Load do Componente com Name="pgPasteDataForeignKeys".  
    ///  Parâmetros :  <list type="table"><listheader><term>Parameter Name</term><description>Description</description></listheader><item><term>sender</term><description>- Componente que disparou o Evento</description></item><item><term>e</term><description>- Dados do Evento</description></item></list>  
    ///  Retorno :  void  
    void OnLoad(
      object sender,
      RoutedEventArgs e)
    {
      #region try
      try
      {
        // The source is set in code on each Load rather than bound, so the grid shows the foreign
        // key list the view model holds when the page is entered.
        dgForeignKeys.ItemsSource = MVVMData.CurrentForeignKeysList;
        dgForeignKeys.Items.Refresh();
      }
      #endregion
      #region catch
      catch (Exception ex)
      {
        throw ex;
      }
      #endregion
    }
    #endregion

    #region SelectAllCurrentForeignKeys
    ///  Descrição :  Evento Checked do Componente com Name="chkSelectAllCurrentForeignKeys" e Unchecked do Componente com Name="chkSelectAllCurrentForeignKeys".  
    ///  Parâmetros :  <list type="table"><listheader><term>Parameter Name</term><description>Description</description></listheader><item><term>sender</term><description>- Componente que disparou o Evento</description></item><item><term>e</term><description>- Dados do Evento</description></item></list>  
    ///  Retorno :  void  
    void OnSelectAllCurrentForeignKeys(
      object sender,
      RoutedEventArgs e)
    {
      #region try
      try
      {
        // Two CommitEdit calls end the cell and then the row edit, because Items.Refresh throws
        // during an open edit. Errors here are silently ignored.
        dgForeignKeys.CommitEdit();
        dgForeignKeys.CommitEdit();
        MVVMData.SelectAllCurrentForeignKeys((sender as CheckBox).IsChecked.Value);
        dgForeignKeys.Items.Refresh();
      }
      #endregion
      #region catch
      catch (Exception ex)
      { }
      #endregion
    }
    #endregion
  }
}
