using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using MireRex.SSMSTools2019.SaveFiles.Data;
using System.IO;
using MireRex.SSMSTools2019.UI.Support;

namespace MireRex.SSMSTools2019.UI
{
   public partial class pgCopyDataTables : Page
  {
    /// <summary>
    /// Creates the parent-table key list here so the Include Parent Tables handlers can call
    /// Exists, Add and Remove without a null check.
    /// </summary>
    public pgCopyDataTables()
    {
      InitializeComponent();
      _selectedParents = new List<string>();
    }
    /// <summary>
    /// DataContext must be a frmCopyDataMVVM, because MVVMData casts it to that type and the XAML
    /// binds FinalFileLocation, CompressLevel, UseEncryption and TablesList on it.
    /// </summary>
    public pgCopyDataTables(Object DataContext) : this()
    {
      this.DataContext = DataContext;
    }

    /// <summary>
    /// Must be set before Cancel, Generate or any "..." button is used, since those handlers call
    /// Owner.Close or set Owner.FormFrame.Content.
    /// </summary>
    frmCopyData _owner = null;
    public frmCopyData Owner
    { get { return _owner; } set { _owner = value; } }

    /// <summary>
    /// The sub-pages are assigned from outside and shown in Owner.FormFrame as they are; when one
    /// is unset, the frame content is set to null.
    /// </summary>
    pgCopyDataCheckConstraints _checkConstraintsPage = null;
    public pgCopyDataCheckConstraints CheckConstraintsPage
    { get { return _checkConstraintsPage; } set { _checkConstraintsPage = value; } }
    pgCopyDataForeignKeys _foreignKeysPage = null;
    public pgCopyDataForeignKeys ForeignKeysPage
    { get { return _foreignKeysPage; } set { _foreignKeysPage = value; } }
    pgCopyDataIndexes _indexesPage = null;
    public pgCopyDataIndexes IndexesPage
    { get { return _indexesPage; } set { _indexesPage = value; } }
    pgCopyDataStatus _statusPage = null;
    public pgCopyDataStatus StatusPage
    { get { return _statusPage; } set { _statusPage = value; } }

    /// <summary>
    /// Holds "schema.table" keys, e.g. "dbo.Orders", for rows whose parent tables were already
    /// added, so SetParentTables runs once per check of a row.
    /// </summary>
    List<String> _selectedParents = null;

    #region MVVM Boilerplate
    /// <summary>
    /// A DataContext of another type makes this cast throw InvalidCastException; an unset
    /// DataContext gives null.
    /// </summary>
    frmCopyDataMVVM MVVMData
    {
      get { return ((frmCopyDataMVVM)DataContext); }
      set { DataContext = value; }
    }
    #endregion

    #region COMMON

    #region CancelClick
    ///  Descrição :  Evento Click do Botão com Name="btnCancel".  
    ///  Parâmetros :  <list type="table"><listheader><term>Parameter Name</term><description>Description</description></listheader><item><term>sender</term><description>- Componente que disparou o Evento</description></item><item><term>e</term><description>- Dados do Evento</description></item></list>  
    ///  Retorno :  void  
    void OnCancelClick(
      object sender,
      RoutedEventArgs e)
    {
      #region try
      try
      {
        Owner.Close();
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
    #endregion

    #region CSV

    #region FileLocationClick
    ///  Descrição :  Evento Click do Botão com Name="btnFileLocation".  
    ///  Parâmetros :  <list type="table"><listheader><term>Parameter Name</term><description>Description</description></listheader><item><term>sender</term><description>- Componente que disparou o Evento</description></item><item><term>e</term><description>- Dados do Evento</description></item></list>  
    ///  Retorno :  void  
    void OnFileLocationClick(
      object sender,
      RoutedEventArgs e)
    {
      // Starts as Cancel so that only OK or Yes copies the chosen file name.
      System.Windows.Forms.DialogResult result = System.Windows.Forms.DialogResult.Cancel;
      #region try
      try
      {
        result = MVVMData.SaveFileDialog.ShowDialog();
        if (result == System.Windows.Forms.DialogResult.OK
          || result == System.Windows.Forms.DialogResult.Yes)
        {
          // Written to the text box, which is bound to FinalFileLocation with PropertyChanged, so the
          // view model receives the path through the binding.
          txtFileLocation.Text = MVVMData.SaveFileDialog.FileName;
        }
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

    #region CompressionLevelValueChanged
    ///  Descrição :  Evento ValueChanged do Componente com Name="sldCompressionLevel".  
    ///  Parâmetros :  <list type="table"><listheader><term>Parameter Name</term><description>Description</description></listheader><item><term>sender</term><description>- Componente que disparou o Evento</description></item><item><term>e</term><description>- Dados do Evento</description></item></list>  
    ///  Retorno :  void  
    void OnCompressionLevelValueChanged(
      object sender,
      RoutedPropertyChangedEventArgs<double> e)
    {
      #region try
      try
      {
        // The slider snaps to whole ticks from 0 to 9, so Value.ToString() is integer text, e.g.
        // "3" gives 3. Values outside 0 to 9 leave the header unchanged.
        switch (Convert.ToInt32(sldCompressionLevel.Value.ToString()))
        {
          case 0:
            grbCompressionLevel.Header = "Compression Level: None";
            break;
          case 1:
            grbCompressionLevel.Header = "Compression Level: Minimal";
            break;
          case 2:
            grbCompressionLevel.Header = "Compression Level: Fast";
            break;
          case 3:
            grbCompressionLevel.Header = "Compression Level: Normal";
            break;
          case 4:
            grbCompressionLevel.Header = "Compression Level: Good";
            break;
          case 5:
            grbCompressionLevel.Header = "Compression Level: Best";
            break;
          case 6:
            grbCompressionLevel.Header = "Compression Level: Better";
            break;
          case 7:
            grbCompressionLevel.Header = "Compression Level: High";
            break;
          case 8:
            grbCompressionLevel.Header = "Compression Level: Higher";
            break;
          case 9:
            grbCompressionLevel.Header = "Compression Level: Maximum";
            break;
        }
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

    #region GenerateClick
    ///  Descrição :  Evento Click do Botão com Name="btnGenerate".  
    ///  Parâmetros :  <list type="table"><listheader><term>Parameter Name</term><description>Description</description></listheader><item><term>sender</term><description>- Componente que disparou o Evento</description></item><item><term>e</term><description>- Dados do Evento</description></item></list>  
    ///  Retorno :  void  
    void OnGenerateClick(
      object sender,
      RoutedEventArgs e)
    {
      #region try
      try
      {
        // PasswordBox.Password is not bound, so it is copied here as well, in case LostFocus has
        // not run since the last keystroke.
        MVVMData.EncryptionPassword = psbEncriptionPassword.Password;

        // The status page is put in the frame and DoEvents lets the message loop show it before
        // GenerateCopyFile runs on this same thread.
        Owner.FormFrame.Content = _statusPage;
        DoEvents();
        MVVMData.GenerateCopyFile();
        MessageBox.Show(Owner, "Copy File Generation Finished.", "Information", MessageBoxButton.OK, MessageBoxImage.Information);

        // The Cancel handler is reused to close the owner form once the file is written.
        OnCancelClick(sender, e);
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

    #region EncriptionPasswordLostFocus
    ///  Descrição :  Evento LostFocus do Componente com Name="psbEncriptionPassword".  
    ///  Parâmetros :  <list type="table"><listheader><term>Parameter Name</term><description>Description</description></listheader><item><term>sender</term><description>- Componente que disparou o Evento</description></item><item><term>e</term><description>- Dados do Evento</description></item></list>  
    ///  Retorno :  void  
    void OnEncriptionPasswordLostFocus(
      object sender,
      RoutedEventArgs e)
    {
      #region try
      try
      {
        // PasswordBox has no bindable password, so the view model gets the value when the box
        // loses focus.
        MVVMData.EncryptionPassword = psbEncriptionPassword.Password;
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
    ///  Descrição :  Evento Load do Componente com Name="pgCopyDataTables".  
    ///  Parâmetros :  <list type="table"><listheader><term>Parameter Name</term><description>Description</description></listheader><item><term>sender</term><description>- Componente que disparou o Evento</description></item><item><term>e</term><description>- Dados do Evento</description></item></list>  
    ///  Retorno :  void  
    void OnLoad(
      object sender,
      RoutedEventArgs e)
    {
      #region try
      try
      {
        // Load runs again each time the frame returns to this page, e.g. from the indexes page, so
        // the password typed earlier is restored from the view model.
        psbEncriptionPassword.Password = MVVMData.EncryptionPassword;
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

    #region UseEncriptionChanged
    ///  Descrição :  Evento Checked do Componente com Name="chkUseEncription" e Unchecked do Componente com Name="chkUseEncription".  
    ///  Parâmetros :  <list type="table"><listheader><term>Parameter Name</term><description>Description</description></listheader><item><term>sender</term><description>- Componente que disparou o Evento</description></item><item><term>e</term><description>- Dados do Evento</description></item></list>  
    ///  Retorno :  void  
    void OnUseEncriptionChecked(
      object sender,
      RoutedEventArgs e)
    {
      #region try
      try
      {
        // The checkbox is two-state, so IsChecked is never null here. The password box follows its
        // state, and that state picks the extension below: .mec with encryption, .mmc without.
        psbEncriptionPassword.IsEnabled = chkUseEncription.IsChecked.Value;
        if (!String.IsNullOrEmpty(txtFileLocation.Text))
        {
          if (txtFileLocation.Text.Trim().Length > 0)
          {
            // A dot exactly four characters from the end counts as a three-letter extension, e.g.
            // "C:\x\a.mmc" has length 10 and its dot at index 6.
            if (txtFileLocation.Text.LastIndexOf(".") == txtFileLocation.Text.Length - 4)
            {
              if (!psbEncriptionPassword.IsEnabled)
              {
                // Any three-letter extension is swapped, not only .mmc or .mec, e.g. "a.txt"
                // becomes "a.mmc".
                txtFileLocation.Text = txtFileLocation.Text.Trim().Substring(0, txtFileLocation.Text.Trim().Length - 4) + ".mmc";
              }
              else
              {
                txtFileLocation.Text = txtFileLocation.Text.Trim().Substring(0, txtFileLocation.Text.Trim().Length - 4) + ".mec";
              }
            }
            else
            {
              if (!psbEncriptionPassword.IsEnabled)
              {
                // Without a three-letter extension, one is appended, e.g. "C:\backup" becomes
                // "C:\backup.mec" when encrypted.
                txtFileLocation.Text = txtFileLocation.Text.Trim() + ".mmc";
              }
              else
              {
                txtFileLocation.Text = txtFileLocation.Text.Trim() + ".mec";
              }
            }
          }
          else
          {
            // Whitespace-only text is replaced by the default File.mmc or File.mec on the desktop.
            if (!psbEncriptionPassword.IsEnabled)
            {
              txtFileLocation.Text = Path.Combine(Constants.DesktopPath, "File.mmc");
            }
            else
            {
              txtFileLocation.Text = Path.Combine(Constants.DesktopPath, "File.mec");
            }
          }
        }
        else
        {
          // Empty text also gets the default, so toggling encryption always leaves a path in the
          // box.
          if (!psbEncriptionPassword.IsEnabled)
          {
            txtFileLocation.Text = Path.Combine(Constants.DesktopPath, "File.mmc");
          }
          else
          {
            txtFileLocation.Text = Path.Combine(Constants.DesktopPath, "File.mec");
          }
        }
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
    #endregion

    #region TABLES

    #region SpecifiedIndexesClick
    ///  Descrição :  Evento Click do Componente com Name="btnSpecifiedIndexes".  
    ///  Parâmetros :  <list type="table"><listheader><term>Parameter Name</term><description>Description</description></listheader><item><term>sender</term><description>- Componente que disparou o Evento</description></item><item><term>e</term><description>- Dados do Evento</description></item></list>  
    ///  Retorno :  void  
    void OnSpecifiedIndexesClick(
      object sender,
      RoutedEventArgs e)
    {
      #region try
      try
      {
        // Schema and table come from the grid's selected row, so a row must be selected. The view
        // model loads that table's indexes before the page is shown.
        MVVMData.GetReferenciedIndex(((CopyTables)dgTables.SelectedItem).TableSchema, ((CopyTables)dgTables.SelectedItem).TableName);
        Owner.FormFrame.Content = _indexesPage;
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

    #region SpecifiedForeignKeysClick
    ///  Descrição :  Evento Click do Componente com Name="btnSpecifiedForeignKeys".  
    ///  Parâmetros :  <list type="table"><listheader><term>Parameter Name</term><description>Description</description></listheader><item><term>sender</term><description>- Componente que disparou o Evento</description></item><item><term>e</term><description>- Dados do Evento</description></item></list>  
    ///  Retorno :  void  
    void OnSpecifiedForeignKeysClick(
      object sender,
      RoutedEventArgs e)
    {
      #region try
      try
      {
        // The foreign keys for the selected row's table are loaded before the foreign keys page is
        // shown.
        MVVMData.GetReferenciedForeignKeys(((CopyTables)dgTables.SelectedItem).TableSchema, ((CopyTables)dgTables.SelectedItem).TableName);
        Owner.FormFrame.Content = _foreignKeysPage;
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

    #region SpecifiedCheckConstraintsClick
    ///  Descrição :  Evento Click do Componente com Name="btnSpecifiedCheckConstraints".  
    ///  Parâmetros :  <list type="table"><listheader><term>Parameter Name</term><description>Description</description></listheader><item><term>sender</term><description>- Componente que disparou o Evento</description></item><item><term>e</term><description>- Dados do Evento</description></item></list>  
    ///  Retorno :  void  
    void OnSpecifiedCheckConstraintsClick(
      object sender,
      RoutedEventArgs e)
    {
      #region try
      try
      {
        // The check constraints for the selected row's table are loaded before the check
        // constraints page is shown.
        MVVMData.GetReferenciedCheckConstraints(((CopyTables)dgTables.SelectedItem).TableSchema, ((CopyTables)dgTables.SelectedItem).TableName);
        Owner.FormFrame.Content = _checkConstraintsPage;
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

    #region IncludeParentTablesChecked
    ///  Descrição :  Evento Checked das CheckBoxes da coluna "Include Parent Tables".  
    ///  Parâmetros :  <list type="table"><listheader><term>Parameter Name</term><description>Description</description></listheader><item><term>sender</term><description>- Componente que disparou o Evento</description></item><item><term>e</term><description>- Dados do Evento</description></item></list>  
    ///  Retorno :  void  
    void OnIncludeParentTablesChecked(
      object sender,
      RoutedEventArgs e)
    {
      #region try
      // When no row is selected, the cast leads to a NullReferenceException, which the catch below
      // swallows, so nothing is added or recorded.
      try
      {
        if (!_selectedParents.Exists(item => item == String.Format("{0}.{1}", ((CopyTables)dgTables.SelectedItem).TableSchema, ((CopyTables)dgTables.SelectedItem).TableName)))
        {
          MVVMData.SetParentTables(((CopyTables)dgTables.SelectedItem).TableSchema, ((CopyTables)dgTables.SelectedItem).TableName);
          // The first CommitEdit ends the cell edit and the second ends the row edit.
          // Items.Refresh throws while an edit transaction is still open.
          dgTables.CommitEdit();
          dgTables.CommitEdit();
          // Refreshes so the rows changed or added by SetParentTables are drawn.
          dgTables.Items.Refresh();
          // The key is recorded only after SetParentTables and the refresh succeed, so a failure
          // lets a later check try again.
          _selectedParents.Add(String.Format("{0}.{1}", ((CopyTables)dgTables.SelectedItem).TableSchema, ((CopyTables)dgTables.SelectedItem).TableName));
        }
      }
      #endregion
      #region catch
      catch (NullReferenceException nullEx)
      { }
      catch (Exception ex)
      {
        throw ex;
      }
      #endregion
    }
    #endregion

    #region IncludeParentTablesUnchecked
    ///  Descrição :  Evento Unchecked das CheckBoxes da coluna "Include Parent Tables".  
    ///  Parâmetros :  <list type="table"><listheader><term>Parameter Name</term><description>Description</description></listheader><item><term>sender</term><description>- Componente que disparou o Evento</description></item><item><term>e</term><description>- Dados do Evento</description></item></list>  
    ///  Retorno :  void  
    void OnIncludeParentTablesUnchecked(
      object sender,
      RoutedEventArgs e)
    {
      #region try
      try
      {
        // Unchecking only forgets the key; it does not remove the tables SetParentTables added,
        // and checking the row again calls SetParentTables again.
        if (_selectedParents.Exists(item => item == String.Format("{0}.{1}", ((CopyTables)dgTables.SelectedItem).TableSchema, ((CopyTables)dgTables.SelectedItem).TableName)))
        {
          _selectedParents.Remove(String.Format("{0}.{1}", ((CopyTables)dgTables.SelectedItem).TableSchema, ((CopyTables)dgTables.SelectedItem).TableName));
        }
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

    #region SelectAllSelected
    ///  Descrição :  Evento Checked do Componente com Name="chkSelectAllSelected" e Unchecked do Componente com Name="chkSelectAllSelected".  
    ///  Parâmetros :  <list type="table"><listheader><term>Parameter Name</term><description>Description</description></listheader><item><term>sender</term><description>- Componente que disparou o Evento</description></item><item><term>e</term><description>- Dados do Evento</description></item></list>  
    ///  Retorno :  void  
    void OnSelectAllSelected(
      object sender,
      RoutedEventArgs e)
    {
      #region try
      try
      {
        // Pending cell and row edits are committed first, so the refresh after the bulk change
        // does not throw. Any error in this handler is silently ignored.
        dgTables.CommitEdit();
        dgTables.CommitEdit();
        // The sender is the header checkbox, and its two-state IsChecked sets the flag on every
        // table.
        MVVMData.SelectAllTables((sender as CheckBox).IsChecked.Value);
        dgTables.Items.Refresh();
      }
      #endregion
      #region catch
      catch (Exception ex)
      { }
      #endregion
    }
    #endregion

    #region SelectAllIndexes
    ///  Descrição :  Evento Checked do Componente com Name="chkSelectAllIndexes" e Unchecked do Componente com Name="chkSelectAllIndexes".  
    ///  Parâmetros :  <list type="table"><listheader><term>Parameter Name</term><description>Description</description></listheader><item><term>sender</term><description>- Componente que disparou o Evento</description></item><item><term>e</term><description>- Dados do Evento</description></item></list>  
    ///  Retorno :  void  
    void OnSelectAllIndexes(
      object sender,
      RoutedEventArgs e)
    {
      #region try
      try
      {
        dgTables.CommitEdit();
        dgTables.CommitEdit();
        MVVMData.SelectAllIndexes((sender as CheckBox).IsChecked.Value);
        dgTables.Items.Refresh();
      }
      #endregion
      #region catch
      catch (Exception ex)
      { }
      #endregion
    }
    #endregion

    #region SelectAllForeignKeys
    ///  Descrição :  Evento Checked do Componente com Name="chkSelectAllForeignKeys" e Unchecked do Componente com Name="chkSelectAllForeignKeys".  
    ///  Parâmetros :  <list type="table"><listheader><term>Parameter Name</term><description>Description</description></listheader><item><term>sender</term><description>- Componente que disparou o Evento</description></item><item><term>e</term><description>- Dados do Evento</description></item></list>  
    ///  Retorno :  void  
    void OnSelectAllForeignKeys(
      object sender,
      RoutedEventArgs e)
    {
      #region try
      try
      {
        dgTables.CommitEdit();
        dgTables.CommitEdit();
        MVVMData.SelectAllForeignKeys((sender as CheckBox).IsChecked.Value);
        dgTables.Items.Refresh();
      }
      #endregion
      #region catch
      catch (Exception ex)
      { }
      #endregion
    }
    #endregion

    #region SelectAllCheckConstraints
    ///  Descrição :  Evento Checked do Componente com Name="chkSelectAllCheckConstraints" e Unchecked do Componente com Name="chkSelectAllCheckConstraints".  
    ///  Parâmetros :  <list type="table"><listheader><term>Parameter Name</term><description>Description</description></listheader><item><term>sender</term><description>- Componente que disparou o Evento</description></item><item><term>e</term><description>- Dados do Evento</description></item></list>  
    ///  Retorno :  void  
    void OnSelectAllCheckConstraints(
      object sender,
      RoutedEventArgs e)
    {
      #region try
      try
      {
        dgTables.CommitEdit();
        dgTables.CommitEdit();
        MVVMData.SelectAllCheckConstraints((sender as CheckBox).IsChecked.Value);
        dgTables.Items.Refresh();
      }
      #endregion
      #region catch
      catch (Exception ex)
      { }
      #endregion
    }
    #endregion
    #endregion

    /// <summary>
    /// Pumps pending Windows messages so UI changes can appear before a long call on the UI thread;
    /// any exception it raises is ignored.
    /// </summary>
    void DoEvents()
    {
      #region try
      try
      {
        System.Windows.Forms.Application.DoEvents();
      }
      #endregion
      #region catch
      catch (Exception ex)
      { }
      #endregion
    }
  }
}
