/*
 * Handles the results-grid marker commands. Each handler looks in the shared _gridResultController
 * list for the GridResultController whose WindowName equals ActiveDocumentFullName, then colors or
 * clears backgrounds on that grid using one of ten colors held in the shared
 * Constants.HIGHLIGHT_CONFIGURATION. Apply handlers read the grid's current selection and color
 * either the selected cells or every column the selection touches. Remove handlers clear by color
 * alone, and the remove-all handlers chain the per-marker and per-kind removals in sequence. A
 * search handler opens a grid search form for the active grid, and a helper writes any of four
 * icon PNGs that are missing from a temporary folder.
 */
using EnvDTE;
using EnvDTE80;
using Microsoft.SqlServer.Management.UI.VSIntegration;
using Microsoft.VisualStudio.CommandBars;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using MireRex.SSMSTools2019.DataAccess;
using MireRex.SSMSTools2019.DataAccess.SqlServer;
using MireRex.SSMSTools2019.DataAccess.SqlServer.Results;
using MireRex.SSMSTools2019.Properties;
using MireRex.SSMSTools2019.Support;
using MireRex.SSMSTools2019.UI;
using Microsoft.SqlServer.Management.SqlStudio.Explorer;
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using Constants = MireRex.SSMSTools2019.Support.Constants;
using IconConverter = MireRex.SSMSTools2019.Support.IconConverter;
using MessageBox = System.Windows.MessageBox;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Platform.WindowManagement;
using Microsoft.VisualStudio.PlatformUI;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Text.Tagging;
using Newtonsoft.Json;
using Task = System.Threading.Tasks.Task;

#pragma warning disable VSTHRD100 // Avoid async void methods


namespace MireRex.SSMSTools2019.Menus
{
    public static partial class MenuController
    {
        #region'Methods'

        /// <summary>
        /// Save the images requiered by SSMS2019 in the temporary file storage
        /// </summary>
        private static void SaveObjectExploreIconImages()
        {
            // All four icons share one try block, so the first failure silently ends the call and
            // skips every icon after it. Because each file's existence is checked first, a later
            // call writes only the ones still missing.
            try
            {
                // The folder has to exist before any Save call, since Image.Save fails when the
                // target directory is absent.
                if (!Directory.Exists(Constants.TemporaryPath))
                    Directory.CreateDirectory(Constants.TemporaryPath);

                // An icon that already exists is left as it is. A missing one is taken from its
                // resource, converted to a bitmap, scaled to 32 by 32 pixels and saved as PNG
                // under the same name that was checked.
                if (!File.Exists(Path.Combine(Constants.TemporaryPath, "DBCopyIcon.png")))
                    IconConverter.ResizeImage(Resources.DBCopyIcon.ToBitmap(), 32, 32)
                        .Save(Path.Combine(Constants.TemporaryPath, "DBCopyIcon.png"), ImageFormat.Png);

                // Same pattern for the paste icon. The path checked and the path saved must stay
                // identical, or the existence test would not match the file written.
                if (!File.Exists(Path.Combine(Constants.TemporaryPath, "DBPasteIcon.png")))
                    IconConverter.ResizeImage(Resources.DBPasteIcon.ToBitmap(), 32, 32)
                        .Save(Path.Combine(Constants.TemporaryPath, "DBPasteIcon.png"), ImageFormat.Png);

                // The info icon follows the same check. An exception here leaves ScriptIcon.png
                // unwritten until a later call.
                if (!File.Exists(Path.Combine(Constants.TemporaryPath, "Button_Info_icon.png")))
                    IconConverter.ResizeImage(Resources.Button_Info_icon.ToBitmap(), 32, 32)
                        .Save(Path.Combine(Constants.TemporaryPath, "Button_Info_icon.png"), ImageFormat.Png);

                // Last of the four icons. Every one is written at 32 by 32 whatever the size of
                // its source icon.
                if (!File.Exists(Path.Combine(Constants.TemporaryPath, "ScriptIcon.png")))
                    IconConverter.ResizeImage(Resources.ScriptIcon.ToBitmap(), 32, 32)
                        .Save(Path.Combine(Constants.TemporaryPath, "ScriptIcon.png"), ImageFormat.Png);
            }
            catch (Exception)
            {
                //ignore
            }
        }

        /// <summary>
        /// Opens the grid search form for the results grid of the active document. It hands the
        /// form the package, the MMIcon resource, the shared highlight configuration and the
        /// matched GridResultController.
        /// </summary>
        private static void onSearch(CommandBarButton cntrl, ref bool cancel)
        {
            // List.FindIndex returns the position of the first controller whose WindowName equals
            // ActiveDocumentFullName, or -1 when none matches. This lookup runs before the try
            // block; only the form creation and start below are covered by the error box.
            int index = _gridResultController.FindIndex((GridResultController item) =>
            {
                return item.WindowName == ActiveDocumentFullName;
            });

            try
            {
                // A new form instance is created on each invocation, and this method keeps no
                // reference to it once StartWindow has been called.
                frmGridSearch frmSearch = new frmGridSearch();
                // The configuration is passed by ref, so StartWindow can assign a new value to the
                // shared Constants.HIGHLIGHT_CONFIGURATION field. Every marker handler in this
                // file reads its colors from that field.
                frmSearch.StartWindow(_package, Resources.MMIcon, ref Constants.HIGHLIGHT_CONFIGURATION, _gridResultController[index]);
            }
            catch (Exception err)
            {
                // Only the exception message reaches the user, in a WinForms box with an error
                // icon.
                System.Windows.Forms.MessageBox.Show(err.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Remove all defined markers
        /// </summary>
        private static void onGridStyleMarkerRemoveAll(CommandBarButton cntrl, ref bool cancel)
        {
            // Runs the three remove-all handlers in a fixed order: cell markers, then column
            // markers, then row markers. The same cntrl and cancel are forwarded to each of them.
            try
            {
                // The cell remove-all handler catches its own exceptions, so a failure inside it
                // shows a message box and the column and row removals still run.
                onRemoveAllGridCellStyleMarkers(cntrl, ref cancel);
                onRemoveAllGridColumnStyleMarkers(cntrl, ref cancel);
                onRemoveAllGridRowStyleMarkers(cntrl, ref cancel);
            }
            catch (Exception err)
            {
                // Reached only by an exception that escapes one of the three calls above.
                System.Windows.Forms.MessageBox.Show(err.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Apply the Style Marker One on selected cells of the results grid
        /// </summary>
        /// <param name="cntrl"></param>
        /// <param name="cancel"></param>
        private static void onApplyGridCellStyleMarkerOne(CommandBarButton cntrl, ref bool cancel)
        {
            int index = 0;
            List<GridResultSelectCell> selectedCells = null;

            // Everything from the lookup to the coloring sits inside the try, so an error in any
            // step becomes an error box instead of propagating out of the command bar click.
            try
            {
                // Picks the controller tracked for the active query window by comparing WindowName
                // with ActiveDocumentFullName. When two entries share a name, the first one in the
                // list is used.
                index = _gridResultController.FindIndex((GridResultController item) =>
                {
                    return item.WindowName == ActiveDocumentFullName;
                });

                // -1 means no results grid is tracked for the active document. In that case the
                // click does nothing and shows no message.
                if (index > -1)
                {
                    // The selection is read at click time, so the cells colored are whatever is
                    // selected in that grid at that moment.
                    selectedCells = _gridResultController[index].GetSelectedCells();
                    // Passes the selected cells, StyleMarkerOneColor and false as the last
                    // argument. The color is read from the shared configuration on each click, so
                    // a new value assigned to that field is used the next time.
                    _gridResultController[index].SetCellsBackground(selectedCells, Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerOneColor, false);
                }
            }
            catch (Exception err)
            {
                // Shows the exception message in a modal WinForms box; the handler then returns
                // normally.
                System.Windows.Forms.MessageBox.Show(err.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Apply the Style Marker Two on selected cells of the results grid
        /// </summary>
        /// <param name="cntrl"></param>
        /// <param name="cancel"></param>
        private static void onApplyGridCellStyleMarkerTwo(CommandBarButton cntrl, ref bool cancel)
        {
            int index = 0;
            List<GridResultSelectCell> selectedCells = null;

            try
            {
                // Uses the same WindowName match as every handler in this file, so applying and
                // removing a marker act on the same controller.
                index = _gridResultController.FindIndex((GridResultController item) =>
                {
                    return item.WindowName == ActiveDocumentFullName;
                });

                // Without a matching controller the handler returns silently.
                if (index > -1)
                {
                    selectedCells = _gridResultController[index].GetSelectedCells();
                    // Identical to marker one apart from the color, StyleMarkerTwoColor, read from
                    // the shared configuration now.
                    _gridResultController[index].SetCellsBackground(selectedCells, Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerTwoColor, false);
                }
            }
            catch (Exception err)
            {
                System.Windows.Forms.MessageBox.Show(err.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Apply the Style Marker Three on selected cells of the results grid
        /// </summary>
        /// <param name="cntrl"></param>
        /// <param name="cancel"></param>
        private static void onApplyGridCellStyleMarkerThree(CommandBarButton cntrl, ref bool cancel)
        {
            int index = 0;
            List<GridResultSelectCell> selectedCells = null;

            try
            {
                // Looks up the active grid again on every click; nothing from an earlier lookup is
                // cached between handlers.
                index = _gridResultController.FindIndex((GridResultController item) =>
                {
                    return item.WindowName == ActiveDocumentFullName;
                });

                if (index > -1)
                {
                    // The selected cells come straight from the matched controller and are passed
                    // on as they are.
                    selectedCells = _gridResultController[index].GetSelectedCells();
                    // Marker three uses StyleMarkerThreeColor. The false argument is the same for
                    // all ten cell markers.
                    _gridResultController[index].SetCellsBackground(selectedCells, Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerThreeColor, false);
                }
            }
            catch (Exception err)
            {
                System.Windows.Forms.MessageBox.Show(err.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Apply the Style Marker Four on selected cells of the results grid
        /// </summary>
        /// <param name="cntrl"></param>
        /// <param name="cancel"></param>
        private static void onApplyGridCellStyleMarkerFour(CommandBarButton cntrl, ref bool cancel)
        {
            int index = 0;
            List<GridResultSelectCell> selectedCells = null;

            try
            {
                // Finds the controller for the active document, as in the other marker handlers.
                index = _gridResultController.FindIndex((GridResultController item) =>
                {
                    return item.WindowName == ActiveDocumentFullName;
                });

                if (index > -1)
                {
                    // The current grid selection decides which cells receive the color.
                    selectedCells = _gridResultController[index].GetSelectedCells();
                    // Marker four uses StyleMarkerFourColor from the shared configuration.
                    _gridResultController[index].SetCellsBackground(selectedCells, Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerFourColor, false);
                }
            }
            catch (Exception err)
            {
                // Any failure in the lookup, the selection read or the coloring ends up here as a
                // message box.
                System.Windows.Forms.MessageBox.Show(err.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Apply the Style Marker Five on selected cells of the results grid
        /// </summary>
        /// <param name="cntrl"></param>
        /// <param name="cancel"></param>
        private static void onApplyGridCellStyleMarkerFive(CommandBarButton cntrl, ref bool cancel)
        {
            int index = 0;
            List<GridResultSelectCell> selectedCells = null;

            try
            {
                index = _gridResultController.FindIndex((GridResultController item) =>
                {
                    return item.WindowName == ActiveDocumentFullName;
                });

                // Nothing is done when the active document has no tracked results grid.
                if (index > -1)
                {
                    selectedCells = _gridResultController[index].GetSelectedCells();
                    // Marker five uses StyleMarkerFiveColor. Calling it again over the same cells
                    // passes the same color once more.
                    _gridResultController[index].SetCellsBackground(selectedCells, Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerFiveColor, false);
                }
            }
            catch (Exception err)
            {
                System.Windows.Forms.MessageBox.Show(err.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Apply the Style Marker Six on selected cells of the results grid
        /// </summary>
        /// <param name="cntrl"></param>
        /// <param name="cancel"></param>
        private static void onApplyGridCellStyleMarkerSix(CommandBarButton cntrl, ref bool cancel)
        {
            int index = 0;
            List<GridResultSelectCell> selectedCells = null;

            try
            {
                index = _gridResultController.FindIndex((GridResultController item) =>
                {
                    return item.WindowName == ActiveDocumentFullName;
                });

                // A match is required before the controller is indexed.
                if (index > -1)
                {
                    selectedCells = _gridResultController[index].GetSelectedCells();
                    // Marker six uses StyleMarkerSixColor.
                    _gridResultController[index].SetCellsBackground(selectedCells, Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerSixColor, false);
                }
            }
            catch (Exception err)
            {
                System.Windows.Forms.MessageBox.Show(err.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Apply the Style Marker Seven on selected cells of the results grid
        /// </summary>
        /// <param name="cntrl"></param>
        /// <param name="cancel"></param>
        private static void onApplyGridCellStyleMarkerSeven(CommandBarButton cntrl, ref bool cancel)
        {
            int index = 0;
            List<GridResultSelectCell> selectedCells = null;

            try
            {
                index = _gridResultController.FindIndex((GridResultController item) =>
                {
                    return item.WindowName == ActiveDocumentFullName;
                });

                // The same -1 guard as the other handlers protects the indexer below.
                if (index > -1)
                {
                    selectedCells = _gridResultController[index].GetSelectedCells();
                    // Marker seven uses StyleMarkerSevenColor.
                    _gridResultController[index].SetCellsBackground(selectedCells, Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerSevenColor, false);
                }
            }
            catch (Exception err)
            {
                System.Windows.Forms.MessageBox.Show(err.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Apply the Style Marker Eight on selected cells of the results grid
        /// </summary>
        /// <param name="cntrl"></param>
        /// <param name="cancel"></param>
        private static void onApplyGridCellStyleMarkerEight(CommandBarButton cntrl, ref bool cancel)
        {
            int index = 0;
            List<GridResultSelectCell> selectedCells = null;

            try
            {
                index = _gridResultController.FindIndex((GridResultController item) =>
                {
                    return item.WindowName == ActiveDocumentFullName;
                });

                if (index > -1)
                {
                    selectedCells = _gridResultController[index].GetSelectedCells();
                    // Marker eight uses StyleMarkerEightColor. Cells that carry another marker's
                    // color are passed to SetCellsBackground with this color instead.
                    _gridResultController[index].SetCellsBackground(selectedCells, Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerEightColor, false);
                }
            }
            catch (Exception err)
            {
                System.Windows.Forms.MessageBox.Show(err.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Apply the Style Marker Nine on selected cells of the results grid
        /// </summary>
        /// <param name="cntrl"></param>
        /// <param name="cancel"></param>
        private static void onApplyGridCellStyleMarkerNine(CommandBarButton cntrl, ref bool cancel)
        {
            int index = 0;
            List<GridResultSelectCell> selectedCells = null;

            try
            {
                index = _gridResultController.FindIndex((GridResultController item) =>
                {
                    return item.WindowName == ActiveDocumentFullName;
                });

                if (index > -1)
                {
                    selectedCells = _gridResultController[index].GetSelectedCells();
                    // Marker nine uses StyleMarkerNineColor.
                    _gridResultController[index].SetCellsBackground(selectedCells, Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerNineColor, false);
                }
            }
            catch (Exception err)
            {
                System.Windows.Forms.MessageBox.Show(err.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Apply the Style Marker Ten on selected cells of the results grid
        /// </summary>
        /// <param name="cntrl"></param>
        /// <param name="cancel"></param>
        private static void onApplyGridCellStyleMarkerTen(CommandBarButton cntrl, ref bool cancel)
        {
            int index = 0;
            List<GridResultSelectCell> selectedCells = null;

            try
            {
                index = _gridResultController.FindIndex((GridResultController item) =>
                {
                    return item.WindowName == ActiveDocumentFullName;
                });

                if (index > -1)
                {
                    selectedCells = _gridResultController[index].GetSelectedCells();
                    // Marker ten uses StyleMarkerTenColor. It is the last of the ten cell colors
                    // the remove-all handler clears.
                    _gridResultController[index].SetCellsBackground(selectedCells, Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerTenColor, false);
                }
            }
            catch (Exception err)
            {
                System.Windows.Forms.MessageBox.Show(err.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Remove marker Style Marker One
        /// </summary>
        /// <param name="cntrl"></param>
        /// <param name="cancel"></param>
        private static void onRemoveGridCellStyleMarkerOne(CommandBarButton cntrl, ref bool cancel)
        {
            int index = 0;

            try
            {
                // Finds the same controller the apply handler for this marker would target.
                index = _gridResultController.FindIndex((GridResultController item) =>
                {
                    return item.WindowName == ActiveDocumentFullName;
                });

                // No tracked grid for the active document means there is nothing to clear and no
                // message.
                if (index > -1)
                {
                    // Only a color is passed, with no cell list, so what gets cleared depends on
                    // StyleMarkerOneColor alone and not on the current selection. The color is
                    // read from the shared configuration now, not the value in use when the cells
                    // were colored.
                    _gridResultController[index].RemoveCellBackgraoundByColor(Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerOneColor);
                }
            }
            catch (Exception err)
            {
                System.Windows.Forms.MessageBox.Show(err.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Remove marker Style Marker Two
        /// </summary>
        /// <param name="cntrl"></param>
        /// <param name="cancel"></param>
        private static void onRemoveGridCellStyleMarkerTwo(CommandBarButton cntrl, ref bool cancel)
        {
            int index = 0;

            try
            {
                index = _gridResultController.FindIndex((GridResultController item) =>
                {
                    return item.WindowName == ActiveDocumentFullName;
                });

                if (index > -1)
                {
                    // Clears by StyleMarkerTwoColor, whatever cells are currently selected.
                    _gridResultController[index].RemoveCellBackgraoundByColor(Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerTwoColor);
                }
            }
            catch (Exception err)
            {
                System.Windows.Forms.MessageBox.Show(err.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Remove marker Style three
        /// </summary>
        /// <param name="cntrl"></param>
        /// <param name="cancel"></param>
        private static void onRemoveGridCellStyleMarkerThree(CommandBarButton cntrl, ref bool cancel)
        {
            int index = 0;

            try
            {
                index = _gridResultController.FindIndex((GridResultController item) =>
                {
                    return item.WindowName == ActiveDocumentFullName;
                });

                if (index > -1)
                {
                    // Clears by StyleMarkerThreeColor, read from the configuration at the moment
                    // of removal.
                    _gridResultController[index].RemoveCellBackgraoundByColor(Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerThreeColor);
                }
            }
            catch (Exception err)
            {
                System.Windows.Forms.MessageBox.Show(err.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Remove marker Style four
        /// </summary>
        /// <param name="cntrl"></param>
        /// <param name="cancel"></param>
        private static void onRemoveGridCellStyleMarkerFour(CommandBarButton cntrl, ref bool cancel)
        {
            int index = 0;

            try
            {
                index = _gridResultController.FindIndex((GridResultController item) =>
                {
                    return item.WindowName == ActiveDocumentFullName;
                });

                if (index > -1)
                {
                    // Clears by StyleMarkerFourColor, regardless of the selection.
                    _gridResultController[index].RemoveCellBackgraoundByColor(Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerFourColor);
                }
            }
            catch (Exception err)
            {
                System.Windows.Forms.MessageBox.Show(err.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Remove marker Style five
        /// </summary>
        /// <param name="cntrl"></param>
        /// <param name="cancel"></param>
        private static void onRemoveGridCellStyleMarkerFive(CommandBarButton cntrl, ref bool cancel)
        {
            int index = 0;

            try
            {
                index = _gridResultController.FindIndex((GridResultController item) =>
                {
                    return item.WindowName == ActiveDocumentFullName;
                });

                if (index > -1)
                {
                    // Clears by StyleMarkerFiveColor.
                    _gridResultController[index].RemoveCellBackgraoundByColor(Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerFiveColor);
                }
            }
            catch (Exception err)
            {
                System.Windows.Forms.MessageBox.Show(err.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Remove marker Style Six
        /// </summary>
        /// <param name="cntrl"></param>
        /// <param name="cancel"></param>
        private static void onRemoveGridCellStyleMarkerSix(CommandBarButton cntrl, ref bool cancel)
        {
            int index = 0;

            try
            {
                index = _gridResultController.FindIndex((GridResultController item) =>
                {
                    return item.WindowName == ActiveDocumentFullName;
                });

                if (index > -1)
                {
                    // Clears by StyleMarkerSixColor.
                    _gridResultController[index].RemoveCellBackgraoundByColor(Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerSixColor);
                }
            }
            catch (Exception err)
            {
                System.Windows.Forms.MessageBox.Show(err.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Remove marker Style Seven
        /// </summary>
        /// <param name="cntrl"></param>
        /// <param name="cancel"></param>
        private static void onRemoveGridCellStyleMarkerSeven(CommandBarButton cntrl, ref bool cancel)
        {
            int index = 0;

            try
            {
                index = _gridResultController.FindIndex((GridResultController item) =>
                {
                    return item.WindowName == ActiveDocumentFullName;
                });

                if (index > -1)
                {
                    // Clears by StyleMarkerSevenColor.
                    _gridResultController[index].RemoveCellBackgraoundByColor(Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerSevenColor);
                }
            }
            catch (Exception err)
            {
                System.Windows.Forms.MessageBox.Show(err.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Remove marker Style Eight
        /// </summary>
        /// <param name="cntrl"></param>
        /// <param name="cancel"></param>
        private static void onRemoveGridCellStyleMarkerEight(CommandBarButton cntrl, ref bool cancel)
        {
            int index = 0;

            try
            {
                index = _gridResultController.FindIndex((GridResultController item) =>
                {
                    return item.WindowName == ActiveDocumentFullName;
                });

                if (index > -1)
                {
                    // Clears by StyleMarkerEightColor.
                    _gridResultController[index].RemoveCellBackgraoundByColor(Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerEightColor);
                }
            }
            catch (Exception err)
            {
                System.Windows.Forms.MessageBox.Show(err.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Remove marker Style Nine
        /// </summary>
        /// <param name="cntrl"></param>
        /// <param name="cancel"></param>
        private static void onRemoveGridCellStyleMarkerNine(CommandBarButton cntrl, ref bool cancel)
        {
            int index = 0;

            try
            {
                index = _gridResultController.FindIndex((GridResultController item) =>
                {
                    return item.WindowName == ActiveDocumentFullName;
                });

                if (index > -1)
                {
                    // Clears by StyleMarkerNineColor.
                    _gridResultController[index].RemoveCellBackgraoundByColor(Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerNineColor);
                }
            }
            catch (Exception err)
            {
                System.Windows.Forms.MessageBox.Show(err.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Remove marker Style Ten
        /// </summary>
        /// <param name="cntrl"></param>
        /// <param name="cancel"></param>
        private static void onRemoveGridCellStyleMarkerTen(CommandBarButton cntrl, ref bool cancel)
        {
            int index = 0;

            try
            {
                index = _gridResultController.FindIndex((GridResultController item) =>
                {
                    return item.WindowName == ActiveDocumentFullName;
                });

                if (index > -1)
                {
                    // Clears by StyleMarkerTenColor, the last color handled by the remove-all
                    // sequence.
                    _gridResultController[index].RemoveCellBackgraoundByColor(Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerTenColor);
                }
            }
            catch (Exception err)
            {
                // Errors in this handler are shown here. When it is called from the remove-all
                // handler, the following calls still run.
                System.Windows.Forms.MessageBox.Show(err.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Clears all ten cell marker colors by calling the per-marker remove handlers in order
        /// from One to Ten. Each of them repeats the active-window lookup, so ten lookups run per
        /// call.
        /// </summary>
        private static void onRemoveAllGridCellStyleMarkers(CommandBarButton cntrl, ref bool cancel)
        {
            try
            {
                // Each called handler catches its own exceptions, so a failure on one color shows
                // an error box and the sequence continues with the next color.
                onRemoveGridCellStyleMarkerOne(cntrl, ref cancel);
                onRemoveGridCellStyleMarkerTwo(cntrl, ref cancel);
                onRemoveGridCellStyleMarkerThree(cntrl, ref cancel);
                onRemoveGridCellStyleMarkerFour(cntrl, ref cancel);
                onRemoveGridCellStyleMarkerFive(cntrl, ref cancel);
                onRemoveGridCellStyleMarkerSix(cntrl, ref cancel);
                onRemoveGridCellStyleMarkerSeven(cntrl, ref cancel);
                onRemoveGridCellStyleMarkerEight(cntrl, ref cancel);
                onRemoveGridCellStyleMarkerNine(cntrl, ref cancel);
                // Only these ten configured colors are cleared; a cell background in any other
                // color is left as it is.
                onRemoveGridCellStyleMarkerTen(cntrl, ref cancel);
            }
            catch (Exception err)
            {
                // Reached only by an error raised outside the ten called handlers.
                System.Windows.Forms.MessageBox.Show(err.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Apply the Style Marker One on columns of the results grid
        /// </summary>
        /// <param name="cntrl"></param>
        /// <param name="cancel"></param>
        private static void onApplyGridColumnStyleMarkerOne(CommandBarButton cntrl, ref bool cancel)
        {
            int index = 0;
            // Will hold the distinct column indexes touched by the selection.
            int[] columnIndex = null;
            List<GridResultSelectCell> selectedCells = null;

            try
            {
                // Finds the active grid's controller with the same WindowName match as the cell
                // handlers.
                index = _gridResultController.FindIndex((GridResultController item) =>
                {
                    return item.WindowName == ActiveDocumentFullName;
                });

                if (index > -1)
                {
                    // The selected cells are read only to learn which columns they fall in.
                    selectedCells = _gridResultController[index].GetSelectedCells();
                    // A null selection list skips the coloring without any message.
                    if (selectedCells != null)
                    {
                        // Reduces the selection to distinct column indexes in first-seen order.
                        // Cells at (row 0, column 2), (row 1, column 2) and (row 1, column 4) give
                        // [2, 4], so each touched column is passed once. An empty selection gives
                        // an empty array.
                        columnIndex = selectedCells.Select(item => item.ColumnIndex).Distinct().ToArray();
                        if (columnIndex != null)
                            _gridResultController[index].SetColumnsBackground(columnIndex, Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerOneColor);
                    }
                }
            }
            catch (Exception err)
            {
                // Shows any error from the lookup, the selection read or SetColumnsBackground as a
                // message box.
                System.Windows.Forms.MessageBox.Show(err.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Apply the Style Marker Two on columns of the results grid
        /// </summary>
        /// <param name="cntrl"></param>
        /// <param name="cancel"></param>
        private static void onApplyGridColumnStyleMarkerTwo(CommandBarButton cntrl, ref bool cancel)
        {
            int index = 0;
            int[] columnIndex = null;
            List<GridResultSelectCell> selectedCells = null;

            try
            {
                // Same active-document lookup as column marker one.
                index = _gridResultController.FindIndex((GridResultController item) =>
                {
                    return item.WindowName == ActiveDocumentFullName;
                });

                if (index > -1)
                {
                    // The selection is read at click time; the columns it touches decide what is
                    // colored.
                    selectedCells = _gridResultController[index].GetSelectedCells();
                    if (selectedCells != null)
                    {
                        // Duplicate column indexes are dropped. Three cells all in column 5 give
                        // [5], and SetColumnsBackground is passed StyleMarkerTwoColor for that
                        // column.
                        columnIndex = selectedCells.Select(item => item.ColumnIndex).Distinct().ToArray();
                        if (columnIndex != null)
                            _gridResultController[index].SetColumnsBackground(columnIndex, Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerTwoColor);
                    }
                }
            }
            catch (Exception err)
            {
                // Shows the error message and returns; nothing is retried.
                System.Windows.Forms.MessageBox.Show(err.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        #endregion
    }
}
