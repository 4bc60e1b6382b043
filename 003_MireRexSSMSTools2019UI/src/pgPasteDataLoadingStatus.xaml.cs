/*
 * Shows the loading of a paste-data file in four stages (Decription, decompression, schema loading
 * and table loading), each with a progress bar and a status label. Every stage exposes a
 * Value/Maximum pair that reads and writes its ProgressBar directly, plus a status description
 * that goes to its label's Content. The page keeps no state of its own. The four
 * PROGRESS_BAR_STATUS strings are public static readonly values available to callers.
 */
using System;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace MireRex.SSMSTools2019.UI
{
  /// <summary>
  /// Interaction logic for pgPasteDataLoadingStatus.xaml
  /// </summary>
  public partial class pgPasteDataLoadingStatus : Page
  {
    /// <summary>
    /// These are static readonly rather than const, so other assemblies that read them get the
    /// value at run time instead of a copy compiled into their own code.
    /// </summary>
    public static readonly String PROGRESS_BAR_STATUS_AVOIDED = "Avoided";
    public static readonly String PROGRESS_BAR_STATUS_COMPLETE = "Complete";
    public static readonly String PROGRESS_BAR_STATUS_FAIL = "Fail";
    public static readonly String PROGRESS_BAR_STATUS_PENDING = "Pending";

    public pgPasteDataLoadingStatus()
    {
      InitializeComponent();
    }

    // Decription
    public double DecriptionProgressValue { get => prbDecription.Value; set => prbDecription.Value = value; }
    /// <summary>
    /// Maximum and Value feed one ProgressBar, which coerces Value into Minimum..Maximum; with
    /// Maximum 4, a Value of 6 shows as 4.
    /// </summary>
    public double DecriptionProgressMaximum { get => prbDecription.Maximum; set => prbDecription.Maximum = value; }
    /// <summary>
    /// The getter calls ToString on Content, so it returns the label's text when a string was set
    /// and throws if Content is null.
    /// </summary>
    public String DecriptionStatusDescription { get => lblDecriptionStatusDescription.Content.ToString(); set => lblDecriptionStatusDescription.Content = value; }

    // Decompression
    public double DecompressionProgressValue { get => prbDecompression.Value; set => prbDecompression.Value = value; }
    public double DecompressionProgressMaximum { get => prbDecompression.Maximum; set => prbDecompression.Maximum = value; }
    public String DecompressionStatusDescription { get => lblDecompressionStatusDescription.Content.ToString(); set => lblDecompressionStatusDescription.Content = value; }

    // Schemas loading
    public double SchemasLoadingProgressValue { get => prbSchemasLoading.Value; set => prbSchemasLoading.Value = value; }
    public double SchemasLoadingProgressMaximum { get => prbSchemasLoading.Maximum; set => prbSchemasLoading.Maximum = value; }
    public String SchemasLoadingStatusDescription { get => lblSchemasLoadingStatusDescription.Content.ToString(); set => lblSchemasLoadingStatusDescription.Content = value; }

    // Table loading
    public double TableLoadingProgressValue { get => prbTableLoading.Value; set => prbTableLoading.Value = value; }
    public double TableLoadingProgressMaximum { get => prbTableLoading.Maximum; set => prbTableLoading.Maximum = value; }
    public String TableLoadingStatusDescription { get => lblTableLoadingStatusDescription.Content.ToString(); set => lblTableLoadingStatusDescription.Content = value; }
  }
}
