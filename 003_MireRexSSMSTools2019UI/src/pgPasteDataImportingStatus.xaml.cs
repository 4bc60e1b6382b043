/*
 * Shows the progress of a paste-data import as one progress bar per stage, each reached through a
 * Maximum/Value property pair that reads and writes the bar directly, plus a group box header set
 * through ImportStatusOf. The page switches between two views by hiding or showing two groups of
 * MainGrid rows through GridFunctions: the status rows and the error-message rows. Setting
 * ErrorMessages picks the view, and shows errors only when the text has non-whitespace content.
 * Setting LoadingMissingFilesValue always switches back to the status view. The constructor starts
 * with the error rows hidden.
 */
using System;

using System.Windows;
using System.Windows.Controls;

namespace MireRex.SSMSTools2019.UI
{
  /// <summary>
  /// Interaction logic for pgPasteDataImportingStatus.xaml
  /// </summary>
  public partial class pgPasteDataImportingStatus : Page
  {
    public pgPasteDataImportingStatus()
    {
      InitializeComponent();

      // The error rows start hidden, while the status rows keep the visibility the XAML gives them
      // until a setter below calls ShowImportStatusOfGridRows.
      HideErrorMessagesGridRows();
    }

    /// <summary>
    /// Each Maximum/Value pair below passes straight through to one ProgressBar, which coerces
    /// Value into its Minimum..Maximum range; for example, with Maximum 10 a Value of 15 displays
    /// as a full bar at 10.
    /// </summary>
    public double LoadingMissingFilesMaximum { get => prbLoadingMissingFiles.Maximum; set => prbLoadingMissingFiles.Maximum = value; }
    public double LoadingMissingFilesValue {
      get => prbLoadingMissingFiles.Value;
      // This is the only stage whose Value setter also resets the layout: every update hides any
      // error rows and restores the status rows, so progress reported here replaces an error view
      // left by an earlier ErrorMessages assignment.
      set {
        prbLoadingMissingFiles.Value = value;

        HideErrorMessagesGridRows();
        ShowImportStatusOfGridRows();
      }
    }

    public double DesimplifyingFilesMaximum { get => prbDesimplifyingFiles.Maximum; set => prbDesimplifyingFiles.Maximum = value; }
    public double DesimplifyingFilesValue { get => prbDesimplifyingFiles.Value; set => prbDesimplifyingFiles.Value = value; }

    public double CreatingAssembliesMaximum { get => prbCreatingAssemblies.Maximum; set => prbCreatingAssemblies.Maximum = value; }
    public double CreatingAssembliesValue { get => prbCreatingAssemblies.Value; set => prbCreatingAssemblies.Value = value; }

    public double CreatingSchemasMaximum { get => prbCreatingSchemas.Maximum; set => prbCreatingSchemas.Maximum = value; }
    public double CreatingSchemasValue { get => prbCreatingSchemas.Value; set => prbCreatingSchemas.Value = value; }

    public double CreatingDataTypesMaximum { get => prbCreatingDataTypes.Maximum; set => prbCreatingDataTypes.Maximum = value; }
    public double CreatingDataTypesValue { get => prbCreatingDataTypes.Value; set => prbCreatingDataTypes.Value = value; }

    public double RetrievingCollationsMaximum { get => prbRetrievingCollations.Maximum; set => prbRetrievingCollations.Maximum = value; }
    public double RetrievingCollationsValue { get => prbRetrievingCollations.Value; set => prbRetrievingCollations.Value = value; }

    public double SettingImportOrderMaximum { get => prbSettingImportOrder.Maximum; set => prbSettingImportOrder.Maximum = value; }
    public double SettingImportOrderValue { get => prbSettingImportOrder.Value; set => prbSettingImportOrder.Value = value; }

    public double RefiningForeignKeysMaximum { get => prbRefiningForeignKeys.Maximum; set => prbRefiningForeignKeys.Maximum = value; }
    public double RefiningForeignKeysValue { get => prbRefiningForeignKeys.Value; set => prbRefiningForeignKeys.Value = value; }

    public double LoadingDataFilesMaximum { get => prbLoadingDataFiles.Maximum; set => prbLoadingDataFiles.Maximum = value; }
    public double LoadingDataFilesValue { get => prbLoadingDataFiles.Value; set => prbLoadingDataFiles.Value = value; }

    public double ImportingTablesMaximum { get => prbImportingTables.Maximum; set => prbImportingTables.Maximum = value; }
    public double ImportingTablesValue { get => prbImportingTables.Value; set => prbImportingTables.Value = value; }

    public double CreatingDependentFunctionsMaximum { get => prbCreatingDependentFunctions.Maximum; set => prbCreatingDependentFunctions.Maximum = value; }
    public double CreatingDependentFunctionsValue { get => prbCreatingDependentFunctions.Value; set => prbCreatingDependentFunctions.Value = value; }

    public double CreatingTemporaryTableMaximum { get => prbCreatingTemporaryTable.Maximum; set => prbCreatingTemporaryTable.Maximum = value; }
    public double CreatingTemporaryTableValue { get => prbCreatingTemporaryTable.Value; set => prbCreatingTemporaryTable.Value = value; }

    public double CreatingPrimaryKeyMaximum { get => prbCreatingPrimaryKey.Maximum; set => prbCreatingPrimaryKey.Maximum = value; }
    public double CreatingPrimaryKeyValue { get => prbCreatingPrimaryKey.Value; set => prbCreatingPrimaryKey.Value = value; }

    public double CreatingForeingKeysMaximum { get => prbCreatingForeingKeys.Maximum; set => prbCreatingForeingKeys.Maximum = value; }
    public double CreatingForeingKeysValue { get => prbCreatingForeingKeys.Value; set => prbCreatingForeingKeys.Value = value; }

    public double CreatingIndexesMaximum { get => prbCreatingIndexes.Maximum; set => prbCreatingIndexes.Maximum = value; }
    public double CreatingIndexesValue { get => prbCreatingIndexes.Value; set => prbCreatingIndexes.Value = value; }

    public double CreatingCheckConstraintsMaximum { get => prbCreatingCheckConstraints.Maximum; set => prbCreatingCheckConstraints.Maximum = value; }
    public double CreatingCheckConstraintsValue { get => prbCreatingCheckConstraints.Value; set => prbCreatingCheckConstraints.Value = value; }

    public double ImportingRawDataMaximum { get => prbImportingRawData.Maximum; set => prbImportingRawData.Maximum = value; }
    public double ImportingRawDataValue { get => prbImportingRawData.Value; set => prbImportingRawData.Value = value; }

    public double ProcessingRawDataMaximum { get => prbProcessingRawData.Maximum; set => prbProcessingRawData.Maximum = value; }
    public double ProcessingRawDataValue { get => prbProcessingRawData.Value; set => prbProcessingRawData.Value = value; }

    public double DroppingTemporaryTableMaximum { get => prbDroppingTemporaryTable.Maximum; set => prbDroppingTemporaryTable.Maximum = value; }
    public double DroppingTemporaryTableValue { get => prbDroppingTemporaryTable.Value; set => prbDroppingTemporaryTable.Value = value; }


    /// <summary>
    /// Assigning text also decides which view the grid shows, while reading returns the TextBox
    /// text unchanged.
    /// </summary>
    public String ErrorMessages
    {
      get => txbErrorMessages.Text;
      set
      {
        txbErrorMessages.Text = value;

        // Null, empty and whitespace-only text all lead to the status view; for instance "  "
        // passes this first test, trims to length 0 and lands in the inner else branch.
        if (!string.IsNullOrEmpty(txbErrorMessages.Text))
        {
          if (txbErrorMessages.Text.Trim().Length > 0)
          {
            // When there is real content, the error rows replace the status rows entirely rather
            // than appearing beside them.
            ShowErrorMessagesGridRows();
            HideImportStatusOfGridRows();
          }
          else
          {
            HideErrorMessagesGridRows();
            ShowImportStatusOfGridRows();
          }
        }
        else
        {
          HideErrorMessagesGridRows();
          ShowImportStatusOfGridRows();
        }
      }
    }


    /// <summary>
    /// Header is typed object, so the getter turns it back into text with ToString and the setter
    /// stores the string as the header.
    /// </summary>
    public String ImportStatusOf { get => grbImportStatusOf.Header.ToString(); set => grbImportStatusOf.Header = value; }

    /// <summary>
    /// Collapses the two error-message rows, passed to HideRow as 23 and 24, each with its own
    /// second argument; ShowErrorMessagesGridRows restores the same two.
    /// </summary>
    private void HideErrorMessagesGridRows()
    {
      try
      {
        GridFunctions.HideRow(ref MainGrid, 23, 14);
        GridFunctions.HideRow(ref MainGrid, 24, 146);
      }
      catch (Exception ex)
      {
        throw ex;
      }
    }

    /// <summary>
    /// This is the inverse of HideErrorMessagesGridRows for the same two rows, passing true to
    /// GridFunctions.ShowRow for each.
    /// </summary>
    private void ShowErrorMessagesGridRows()
    {
      try
      {
        GridFunctions.ShowRow(ref MainGrid, 23, true);
        GridFunctions.ShowRow(ref MainGrid, 24, true);
      }
      catch (Exception ex)
      {
        throw ex;
      }
    }

    /// <summary>
    /// Hides the twelve status rows passed as 11 through 22, each with its own second argument;
    /// ShowImportStatusOfGridRows brings back exactly the same twelve.
    /// </summary>
    private void HideImportStatusOfGridRows()
    {
      try
      {
        GridFunctions.HideRow(ref MainGrid, 11, 17);
        GridFunctions.HideRow(ref MainGrid, 12, 19);
        GridFunctions.HideRow(ref MainGrid, 13, 16);
        GridFunctions.HideRow(ref MainGrid, 14, 16);
        GridFunctions.HideRow(ref MainGrid, 15, 16);
        GridFunctions.HideRow(ref MainGrid, 16, 16);
        GridFunctions.HideRow(ref MainGrid, 17, 16);
        GridFunctions.HideRow(ref MainGrid, 18, 16);
        GridFunctions.HideRow(ref MainGrid, 19, 16);
        GridFunctions.HideRow(ref MainGrid, 20, 18);
        GridFunctions.HideRow(ref MainGrid, 21, 17);
        GridFunctions.HideRow(ref MainGrid, 22, 11);
      }
      catch (Exception ex)
      {
        throw ex;
      }
    }

    /// <summary>
    /// Called on every LoadingMissingFilesValue update as well as from the ErrorMessages setter, so
    /// it often runs while these rows are already visible.
    /// </summary>
    private void ShowImportStatusOfGridRows()
    {
      try
      {
        GridFunctions.ShowRow(ref MainGrid, 11, true);
        GridFunctions.ShowRow(ref MainGrid, 12, true);
        GridFunctions.ShowRow(ref MainGrid, 13, true);
        GridFunctions.ShowRow(ref MainGrid, 14, true);
        GridFunctions.ShowRow(ref MainGrid, 15, true);
        GridFunctions.ShowRow(ref MainGrid, 16, true);
        GridFunctions.ShowRow(ref MainGrid, 17, true);
        GridFunctions.ShowRow(ref MainGrid, 18, true);
        GridFunctions.ShowRow(ref MainGrid, 19, true);
        GridFunctions.ShowRow(ref MainGrid, 20, true);
        GridFunctions.ShowRow(ref MainGrid, 21, true);
        GridFunctions.ShowRow(ref MainGrid, 22, true);
      }
      catch (Exception ex)
      {
        throw ex;
      }
    }
  }
}
