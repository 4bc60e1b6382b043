/*
 * Sets up the extension's menus once and handles the clicks on its configuration and About
 * buttons, all through static state shared across the partial class. Initialize stores the host
 * objects, creates the controller lists, loads the CRUD configuration, subscribes to
 * highlight-configuration and context changes, then builds the command bar items in a fixed
 * sequence. The configuration handlers open forms and pass the shared settings by ref, so a form
 * can replace the static value the rest of the class reads. When the highlight configuration
 * changes, OnHighlightConfigurationUpdated converts the marker icons once and puts them on every
 * style marker button. Exceptions are caught in each method and shown in an error message box
 * instead of being passed on.
 */
using System;
using EnvDTE;
using Microsoft.VisualStudio.CommandBars;
using MireRex.SSMSTools2019.DataAccess.SqlServer.Results;
using MireRex.SSMSTools2019.Highlights;
using MireRex.SSMSTools2019.Menus.ObjectExplorer;
using MireRex.SSMSTools2019.Properties;
using MireRex.SSMSTools2019.SaveFiles;
using MireRex.SSMSTools2019.Support;
using MireRex.SSMSTools2019.UI;
using Microsoft.SqlServer.Management;
using Microsoft.SqlServer.Management.SqlStudio.Explorer;
using Microsoft.VisualStudio.Shell;
using System.Windows.Forms;
using EnvDTE80;
using Microsoft.SqlServer.Management.UI.VSIntegration;
using System.Collections.Generic;
using Constants = MireRex.SSMSTools2019.Support.Constants;

namespace MireRex.SSMSTools2019.Menus
{
    public static partial class MenuController
    {
        /// <summary>
        /// Stored by Initialize and passed to each configuration form and to the About form when it
        /// opens.
        /// </summary>
        private static Package _package;
        private static WindowEvents _windowEvents;
        /// <summary>
        /// Read through ServiceCache on every access rather than kept here; Initialize uses it to
        /// look up the context service.
        /// </summary>
        private static IServiceProvider ServiceProvider => ServiceCache.ServiceProvider;

        /// <summary>
        /// Returns the active document's full name only when the active window's ObjectKind string
        /// exactly equals the given GUID text; for any other window it returns an empty string, so
        /// callers never get null from it.
        /// </summary>
        private static string ActiveDocumentFullName
        {
            get
            {
                // The null start value is always overwritten by one of the two branches below.
                string activeDocumentFullName = null;

                // The comparison is an ordinal string equality, so the same GUID written in
                // different letter case counts as no match and yields the empty string.
                if (MenuController._applicationObject.ActiveWindow.ObjectKind == "{8E7B96A8-E33D-11D0-A6D5-00C04FB67F6A}")
                {
                    activeDocumentFullName = MenuController._applicationObject.ActiveDocument.FullName;
                }
                else
                {
                    activeDocumentFullName = "";
                }

                return activeDocumentFullName;
            }
        }


        #region Initialize

        /// <summary>
        /// The ref parameters are only read here; Initialize never assigns back to them. It copies
        /// them into static fields for the click handlers and event handlers to use later.
        /// </summary>
        public static void Initialize(ref DTE2 ApplicationObject, ref WindowConditions WindowConditions,
            Package Package)
        {
            try
            {
                // The flag is set only at the very end, after every step has succeeded. If any
                // step throws, it stays false, and a later call runs every step again, including
                // the += subscriptions.
                if (!_contextMenusDone)
                {
                    _applicationObject = ApplicationObject;
                    _package = Package;
                    _windowConditions = WindowConditions;
                    // Every controller collection starts empty here on each full run of this
                    // block.
                    _highlightControllers = new List<HighlightController>();
                    _gridResultController = new List<GridResultController>();
                    _oemController = new List<ObjectExplorerMenuController>();
                    _oeTreeViewController = new ObjectExplorerTreeViewController();
                    _crudConditions = new CRUDConfiguration();
                    // Loaded before any button exists, so the CRUD form opened by
                    // onClickCRUDConfiguration always gets a loaded configuration.
                    _crudConditions.Load();
                    // From here on, any change to the highlight configuration runs
                    // OnHighlightConfigurationUpdated, which reassigns the icons on the style
                    // marker buttons.
                    Constants.HIGHLIGHT_CONFIGURATION.OnConfigurationUpdated +=
                        OnHighlightConfigurationUpdated;
                    CreateWindowCreatedEvent();
                    SaveObjectExploreIconImages();
                    CreateMainMenu();
                    CreateColorConfigurationButton();
                    CreateCRUDConfigurationButton();
                    CreateHeaderConfigurationButton();
                    CreateHighlightConfigurationButton();
                    CreateExportImportConfigurationsButton();
                    CreateAboutButton();
                    CreateSQLFileContextMenu();
                    CreatePrepareFunctionsAndProceduresButton();
                    CreateFormatButton();
                    CreateTableInformationButton();
                    CreateWritingButton();
                    CreateGenerateCRUDButton();
                    CreateCopyPasteButton();
                    CreateStyleMarkersButtons();

                    // A direct cast: a service of another type throws InvalidCastException. A null
                    // result casts to null and makes the next line throw a NullReferenceException.
                    // Either way the catch below shows the message and the done flag stays false.
                    _contextService =
                        (ContextService)ServiceProvider.GetService(typeof(IContextService));
                    // Subscribed before the results-grid, search, export, capture and grid marker
                    // calls that follow.
                    _contextService.ActionContext.CurrentContextChanged += OnCurrentContextChanged;

                    SQLResultsGridTabContext();
                    CreateSearch();
                    CreateExportButtons();
                    CreateCaptureImageButtons();
                    CreateGridStyleMarkersButtons();

                    // Reached only when every call above has returned normally.
                    _contextMenusDone = true;
                }
            }
            catch (Exception e)
            {
                // Only the exception message is shown; the exception does not propagate to the
                // host.
                MessageBox.Show(e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        #endregion Initialize

        #region ClickEvents

        #region ConfigurationButtons

        /// <summary>
        /// Has the CommandBarButton click signature; cancel is never changed, so the host's default
        /// handling is not suppressed.
        /// </summary>
        private static void onClickColorConfiguration(CommandBarButton cntrl, ref bool cancel)
        {
            frmColorConfiguration fc = null;

            try
            {
                fc = new frmColorConfiguration();
                // _windowConditions goes by ref, so whatever the form assigns to it replaces the
                // value shared by the rest of MenuController.
                fc.StartWindow(ref _windowConditions, _package, Resources.MMGearIcon);
            }

            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }


        /// <summary>
        /// Opens the CRUD form on the configuration that Initialize loaded; passing it by ref lets
        /// the form replace the shared instance.
        /// </summary>
        private static void onClickCRUDConfiguration(CommandBarButton cntrl, ref bool cancel)
        {
            frmCRUDConfiguration fc = null;

            try
            {
                fc = new frmCRUDConfiguration();
                fc.StartWindow(ref _crudConditions, _package, Resources.MMGearIcon);
            }

            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// DEFAULT_HEADER is passed by ref, which C# allows only for fields, so any value the form
        /// assigns replaces the header seen by all other readers of Constants.
        /// </summary>
        private static void onClickHeaderConfiguration(CommandBarButton cntrl, ref bool cancel)
        {
            frmHeaderConfiguration _fhc = null;

            try
            {
                _fhc = new frmHeaderConfiguration();
                _fhc.StartWindow(ref Constants.DEFAULT_HEADER, _package, Resources.MMGearIcon);
            }

            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private static void onClickHighlightConfiguration(CommandBarButton cntrl, ref bool cancel)
        {
            frmHighlightConfiguration _fhc = null;

            try
            {
                // While this flag is true, OnHighlightConfigurationUpdated skips ReLoad and uses
                // the in-memory configuration the form is editing. If StartWindow throws, the line
                // that resets it is skipped and the flag stays true until another dialog run
                // clears it.
                _isHighlightConfigurationOpen = true;
                _fhc = new frmHighlightConfiguration();
                _fhc.StartWindow(_package, Resources.MMGearIcon,
                    ref Constants.HIGHLIGHT_CONFIGURATION);
                _isHighlightConfigurationOpen = false;
            }

            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Turns the ten marker icons and the remove-all icon into eleven pictures, each converted
        /// once, and shares each picture across the apply and remove buttons of the editor, cell,
        /// column and row groups. Marker N gets picture N everywhere, and all five remove-all
        /// buttons get the same picture.
        /// </summary>
        private static void OnHighlightConfigurationUpdated(System.DateTime UpdatedAt)
        {
            stdole.StdPicture pictureOne = null;
            stdole.StdPicture pictureTwo = null;
            stdole.StdPicture pictureThree = null;
            stdole.StdPicture pictureFour = null;
            stdole.StdPicture pictureFive = null;
            stdole.StdPicture pictureSix = null;
            stdole.StdPicture pictureSeven = null;
            stdole.StdPicture pictureEight = null;
            stdole.StdPicture pictureNine = null;
            stdole.StdPicture pictureTen = null;
            stdole.StdPicture pictureRemoveAllMarkers = null;

            try
            {
                // The configuration is reloaded only when neither the highlight dialog nor the export
                // and import dialog has the flag set. When it is set, the icons come from the
                // configuration as it is in memory.
                if (!_isHighlightConfigurationOpen)
                    Constants.HIGHLIGHT_CONFIGURATION.ReLoad(false);

                // All eleven conversions run before any button is touched, so a failed conversion
                // leaves every button with its old icon. A failure during the assignments below
                // leaves earlier buttons updated and later ones unchanged.
                pictureOne = (stdole.StdPicture)IconConverter.GetIPictureDispFromImage(
                    Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerOneIcon);
                pictureTwo = (stdole.StdPicture)IconConverter.GetIPictureDispFromImage(
                    Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerTwoIcon);
                pictureThree = (stdole.StdPicture)IconConverter.GetIPictureDispFromImage(
                    Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerThreeIcon);
                pictureFour = (stdole.StdPicture)IconConverter.GetIPictureDispFromImage(
                    Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerFourIcon);
                pictureFive = (stdole.StdPicture)IconConverter.GetIPictureDispFromImage(
                    Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerFiveIcon);
                pictureSix = (stdole.StdPicture)IconConverter.GetIPictureDispFromImage(
                    Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerSixIcon);
                pictureSeven = (stdole.StdPicture)IconConverter.GetIPictureDispFromImage(
                    Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerSevenIcon);
                pictureEight = (stdole.StdPicture)IconConverter.GetIPictureDispFromImage(
                    Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerEightIcon);
                pictureNine = (stdole.StdPicture)IconConverter.GetIPictureDispFromImage(
                    Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerNineIcon);
                pictureTen = (stdole.StdPicture)IconConverter.GetIPictureDispFromImage(
                    Constants.HIGHLIGHT_CONFIGURATION.StyleMarkerTenIcon);
                pictureRemoveAllMarkers = (stdole.StdPicture)IconConverter.GetIPictureDispFromImage(
                    Constants.HIGHLIGHT_CONFIGURATION.RemoveAllMarkersIcon);

                // Editor apply buttons, one per marker number.
                btnApplyStyleMarkerOne.Picture = pictureOne;
                btnApplyStyleMarkerTwo.Picture = pictureTwo;
                btnApplyStyleMarkerThree.Picture = pictureThree;
                btnApplyStyleMarkerFour.Picture = pictureFour;
                btnApplyStyleMarkerFive.Picture = pictureFive;
                btnApplyStyleMarkerSix.Picture = pictureSix;
                btnApplyStyleMarkerSeven.Picture = pictureSeven;
                btnApplyStyleMarkerEight.Picture = pictureEight;
                btnApplyStyleMarkerNine.Picture = pictureNine;
                btnApplyStyleMarkerTen.Picture = pictureTen;

                // Remove buttons reuse the apply picture of the same number, so a marker looks the
                // same whether it is being applied or removed.
                btnRemoveStyleMarkerOne.Picture = pictureOne;
                btnRemoveStyleMarkerTwo.Picture = pictureTwo;
                btnRemoveStyleMarkerThree.Picture = pictureThree;
                btnRemoveStyleMarkerFour.Picture = pictureFour;
                btnRemoveStyleMarkerFive.Picture = pictureFive;
                btnRemoveStyleMarkerSix.Picture = pictureSix;
                btnRemoveStyleMarkerSeven.Picture = pictureSeven;
                btnRemoveStyleMarkerEight.Picture = pictureEight;
                btnRemoveStyleMarkerNine.Picture = pictureNine;
                btnRemoveStyleMarkerTen.Picture = pictureTen;
                btnRemoveAllStyleMarkers.Picture = pictureRemoveAllMarkers;

                // The general grid remove-all button shares the picture of the other remove-all
                // buttons.
                btnGridStyleMarkerRemoveAll.Picture = pictureRemoveAllMarkers;

                // Grid cell group: apply and remove for markers one to ten, plus its own
                // remove-all button.
                btnApplyGridCellStyleMarkerOne.Picture = pictureOne;
                btnApplyGridCellStyleMarkerTwo.Picture = pictureTwo;
                btnApplyGridCellStyleMarkerThree.Picture = pictureThree;
                btnApplyGridCellStyleMarkerFour.Picture = pictureFour;
                btnApplyGridCellStyleMarkerFive.Picture = pictureFive;
                btnApplyGridCellStyleMarkerSix.Picture = pictureSix;
                btnApplyGridCellStyleMarkerSeven.Picture = pictureSeven;
                btnApplyGridCellStyleMarkerEight.Picture = pictureEight;
                btnApplyGridCellStyleMarkerNine.Picture = pictureNine;
                btnApplyGridCellStyleMarkerTen.Picture = pictureTen;

                btnRemoveGridCellStyleMarkerOne.Picture = pictureOne;
                btnRemoveGridCellStyleMarkerTwo.Picture = pictureTwo;
                btnRemoveGridCellStyleMarkerThree.Picture = pictureThree;
                btnRemoveGridCellStyleMarkerFour.Picture = pictureFour;
                btnRemoveGridCellStyleMarkerFive.Picture = pictureFive;
                btnRemoveGridCellStyleMarkerSix.Picture = pictureSix;
                btnRemoveGridCellStyleMarkerSeven.Picture = pictureSeven;
                btnRemoveGridCellStyleMarkerEight.Picture = pictureEight;
                btnRemoveGridCellStyleMarkerNine.Picture = pictureNine;
                btnRemoveGridCellStyleMarkerTen.Picture = pictureTen;
                btnRemoveAllGridCellStyleMarkers.Picture = pictureRemoveAllMarkers;

                // Grid column group, laid out the same way as the cell group.
                btnApplyGridColumnStyleMarkerOne.Picture = pictureOne;
                btnApplyGridColumnStyleMarkerTwo.Picture = pictureTwo;
                btnApplyGridColumnStyleMarkerThree.Picture = pictureThree;
                btnApplyGridColumnStyleMarkerFour.Picture = pictureFour;
                btnApplyGridColumnStyleMarkerFive.Picture = pictureFive;
                btnApplyGridColumnStyleMarkerSix.Picture = pictureSix;
                btnApplyGridColumnStyleMarkerSeven.Picture = pictureSeven;
                btnApplyGridColumnStyleMarkerEight.Picture = pictureEight;
                btnApplyGridColumnStyleMarkerNine.Picture = pictureNine;
                btnApplyGridColumnStyleMarkerTen.Picture = pictureTen;

                btnRemoveGridColumnStyleMarkerOne.Picture = pictureOne;
                btnRemoveGridColumnStyleMarkerTwo.Picture = pictureTwo;
                btnRemoveGridColumnStyleMarkerThree.Picture = pictureThree;
                btnRemoveGridColumnStyleMarkerFour.Picture = pictureFour;
                btnRemoveGridColumnStyleMarkerFive.Picture = pictureFive;
                btnRemoveGridColumnStyleMarkerSix.Picture = pictureSix;
                btnRemoveGridColumnStyleMarkerSeven.Picture = pictureSeven;
                btnRemoveGridColumnStyleMarkerEight.Picture = pictureEight;
                btnRemoveGridColumnStyleMarkerNine.Picture = pictureNine;
                btnRemoveGridColumnStyleMarkerTen.Picture = pictureTen;
                btnRemoveAllGridColumnStyleMarkers.Picture = pictureRemoveAllMarkers;

                // Grid row group, the last of the four groups to be updated.
                btnApplyGridRowStyleMarkerOne.Picture = pictureOne;
                btnApplyGridRowStyleMarkerTwo.Picture = pictureTwo;
                btnApplyGridRowStyleMarkerThree.Picture = pictureThree;
                btnApplyGridRowStyleMarkerFour.Picture = pictureFour;
                btnApplyGridRowStyleMarkerFive.Picture = pictureFive;
                btnApplyGridRowStyleMarkerSix.Picture = pictureSix;
                btnApplyGridRowStyleMarkerSeven.Picture = pictureSeven;
                btnApplyGridRowStyleMarkerEight.Picture = pictureEight;
                btnApplyGridRowStyleMarkerNine.Picture = pictureNine;
                btnApplyGridRowStyleMarkerTen.Picture = pictureTen;

                btnRemoveGridRowStyleMarkerOne.Picture = pictureOne;
                btnRemoveGridRowStyleMarkerTwo.Picture = pictureTwo;
                btnRemoveGridRowStyleMarkerThree.Picture = pictureThree;
                btnRemoveGridRowStyleMarkerFour.Picture = pictureFour;
                btnRemoveGridRowStyleMarkerFive.Picture = pictureFive;
                btnRemoveGridRowStyleMarkerSix.Picture = pictureSix;
                btnRemoveGridRowStyleMarkerSeven.Picture = pictureSeven;
                btnRemoveGridRowStyleMarkerEight.Picture = pictureEight;
                btnRemoveGridRowStyleMarkerNine.Picture = pictureNine;
                btnRemoveGridRowStyleMarkerTen.Picture = pictureTen;
                btnRemoveAllGridRowStyleMarkers.Picture = pictureRemoveAllMarkers;
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Passes all four shared configurations by ref, so an import can replace any of them. It
        /// sets the same flag as the highlight dialog, so updates raised during an import use the
        /// in-memory highlight configuration without reloading it.
        /// </summary>
        private static void onClickExportImportConfigurations(CommandBarButton cntrl, ref bool cancel)
        {
            frmExportImportConfigurations _frm = null;

            try
            {
                // As in onClickHighlightConfiguration, a throw from StartWindow skips the reset
                // below and leaves the flag true.
                _isHighlightConfigurationOpen = true;
                _frm = new frmExportImportConfigurations();
                _frm.StartWindow(_package, Resources.MMGearIcon, ref Constants.DEFAULT_HEADER,
                    ref _windowConditions, ref _crudConditions,
                    ref Constants.HIGHLIGHT_CONFIGURATION);
                _isHighlightConfigurationOpen = false;
            }

            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        #endregion ConfigurationButtons

        /// <summary>
        /// Opens the About form with the main icon rather than the gear icon used by the
        /// configuration forms. Errors are reported the same way.
        /// </summary>
        private static void onClickAbout(CommandBarButton cntrl, ref bool cancel)
        {
            frmAbout _fabout = null;

            try
            {
                _fabout = new frmAbout();
                _fabout.StartWindow(_package, Resources.MMIcon);
            }

            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }


        #endregion
    }
}
