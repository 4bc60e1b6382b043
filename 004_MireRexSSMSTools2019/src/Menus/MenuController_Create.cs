using System;
using Microsoft.SqlServer.Management.UI.VSIntegration.ObjectExplorer;
using Microsoft.VisualStudio.CommandBars;
using MireRex.SSMSTools2019.Menus.ObjectExplorer;
using MireRex.SSMSTools2019.Properties;
using MireRex.SSMSTools2019.Support;

namespace MireRex.SSMSTools2019.Menus
{
    public static partial class MenuController
    {
        #region **** Menu Handles ****
        /// <summary>
        /// Handles of the buttons that have no marker field. A button whose handle is not kept is
        /// released by the studio, and its Click stops firing.
        /// </summary>
        static private CommandBarButton btnColorConfiguration = null;
        static private CommandBarButton btnCRUDConfiguration = null;
        static private CommandBarButton btnHeaderConfiguration = null;
        static private CommandBarButton btnHighlightConfiguration = null;
        static private CommandBarButton btnExportImportConfigurations = null;
        static private CommandBarButton btnAbout = null;
        static private CommandBarButton btnPrepareFunctionsAndProcedures = null;
        static private CommandBarButton btnFormatSelection = null;
        static private CommandBarButton btnFormatAll = null;
        static private CommandBarButton btnTableInformation = null;
        static private CommandBarButton btnEncapsulateInRegion = null;
        static private CommandBarButton btnInsertHeader = null;
        static private CommandBarButton btnGenerateCRUD = null;
        static private CommandBarButton btnCopyData = null;
        static private CommandBarButton btnPasteData = null;
        static private CommandBarButton btnSearch = null;
        static private CommandBarButton btnExportToJSON = null;
        static private CommandBarButton btnExportToExcel = null;
        static private CommandBarButton btnCaptureImageToFile = null;
        static private CommandBarButton btnCaptureImageToClipboard = null;
        #endregion

        #region Creators

        /// <summary>
        /// The name must be one of the studio's own command bar names. The cast assumes CommandBars
        /// is the Office command bar collection.
        /// </summary>
        private static CommandBar GetCommandBar(string Name)
        {
            return ((CommandBars)_applicationObject.CommandBars)[Name];
        }

        /// <summary>
        /// Adds a popup at the end of the given controls; the popup is created temporary, so the
        /// studio does not keep it after it closes.
        /// </summary>
        private static CommandBarControl AddPopup(CommandBarControls Controls, string Caption, bool BeginGroup = false)
        {
            CommandBarControl popup = Controls.Add(MsoControlType.msoControlPopup, Type.Missing, Type.Missing, Type.Missing, true);
            popup.Caption = Caption;
            popup.BeginGroup = BeginGroup;
            return popup;
        }

        private static CommandBarButton AddButton(CommandBarControl Popup, string Caption, System.Drawing.Image Image,
            _CommandBarButtonEvents_ClickEventHandler Click, bool BeginGroup = false)
        {
            // Popup must really be a CommandBarPopup or the cast throws. The trailing true makes
            // the button temporary, like its popup.
            CommandBarButton button = (CommandBarButton)((CommandBarPopup)Popup).Controls.Add(MsoControlType.msoControlButton, Type.Missing, Type.Missing, Type.Missing, true);
            button.Caption = Caption;
            button.BeginGroup = BeginGroup;
            // This style keeps the caption visible when Image is null, as it is for the marker
            // buttons.
            button.Style = MsoButtonStyle.msoButtonIconAndCaption;
            if (Image != null)
            {
                // Images are scaled to 16 by 16 pixels before being turned into a COM picture for
                // the button face.
                button.Picture = (stdole.StdPicture)IconConverter.GetIPictureDispFromImage(IconConverter.ResizeImage(Image, 16, 16));
            }
            // The handler stays attached only while the returned button object is kept alive, so
            // callers store it in a static field.
            button.Click += Click;
            return button;
        }

        private static void CreateWindowCreatedEvent()
        {
            // The event object is kept in _windowEvents, or its handler stops being called.
            _windowEvents = _applicationObject.Events.get_WindowEvents(null);
            _windowEvents.WindowCreated += OnWindowCreated;
        }

        private static void CreateMainMenu()
        {
            _mainMenu = AddPopup(GetCommandBar("MenuBar").Controls, "MireRex - SSMS Tools");
        }

        /// <summary>
        /// Each Create...Button method stores the returned handle in its static field. Dropping
        /// that assignment lets the studio release the button, and its Click stops firing.
        /// </summary>
        private static void CreateColorConfigurationButton()
        {
            btnColorConfiguration = AddButton(_mainMenu, "Tab Color Configuration", Resources.MMGearIcon.ToBitmap(), onClickColorConfiguration);
        }

        private static void CreateCRUDConfigurationButton()
        {
            btnCRUDConfiguration = AddButton(_mainMenu, "CRUD Configuration", Resources.MMGearIcon.ToBitmap(), onClickCRUDConfiguration);
        }

        private static void CreateHeaderConfigurationButton()
        {
            btnHeaderConfiguration = AddButton(_mainMenu, "Header Configuration", Resources.MMGearIcon.ToBitmap(), onClickHeaderConfiguration);
        }

        private static void CreateHighlightConfigurationButton()
        {
            btnHighlightConfiguration = AddButton(_mainMenu, "Highlight Configuration", Resources.MMGearIcon.ToBitmap(), onClickHighlightConfiguration);
        }

        private static void CreateExportImportConfigurationsButton()
        {
            // BeginGroup true draws a separator above this button; About opens its own group the
            // same way.
            btnExportImportConfigurations = AddButton(_mainMenu, "Export / Import Configurations", Resources.MMGearIcon.ToBitmap(), onClickExportImportConfigurations, true);
        }

        private static void CreateAboutButton()
        {
            btnAbout = AddButton(_mainMenu, "About", Resources.MMIcon.ToBitmap(), onClickAbout, true);
        }

        private static void CreateSQLFileContextMenu()
        {
            _sqlFileContextMenu = AddPopup(GetCommandBar("SQL Files Editor Context").Controls, "MireRex - SSMS Tools", true);
        }

        /// <summary>
        /// Every button in this context menu casts _sqlFileContextMenu to CommandBarPopup, so
        /// CreateSQLFileContextMenu must run before any of them.
        /// </summary>
        private static void CreatePrepareFunctionsAndProceduresButton()
        {
            btnPrepareFunctionsAndProcedures = AddButton(_sqlFileContextMenu, "Prepare Function / Procedure Call", Resources.Procedure.ToBitmap(), onClickPrepareFunctionsAndProcedures);
        }

        private static void CreateFormatButton()
        {
            // Format Selection opens a new group, and Format All follows it in the same group.
            btnFormatSelection = AddButton(_sqlFileContextMenu, "Format Selection", Resources.formatSelectionIcon.ToBitmap(), onClickFormatSelection, true);
            btnFormatAll = AddButton(_sqlFileContextMenu, "Format All", Resources.formatAllIcon.ToBitmap(), onClickFormatAll);
        }

        private static void CreateTableInformationButton()
        {
            btnTableInformation = AddButton(_sqlFileContextMenu, "Table Information", Resources.Button_Info_icon.ToBitmap(), onClickTableInformation, true);
        }

        private static void CreateWritingButton()
        {
            // The Writing popup is kept only in a local variable. Its buttons keep their handles
            // in fields.
            CommandBarControl writing = AddPopup(((CommandBarPopup)_sqlFileContextMenu).Controls, "Writing");
            btnEncapsulateInRegion = AddButton(writing, "Encapsulate Code in Region", Resources.EncapsulateCodeIcon.ToBitmap(), onClickEncasulateInRegion);
            btnInsertHeader = AddButton(writing, "Insert Header", Resources.InsertHeaderIcon.ToBitmap(), onClickInsertHeader);
        }

        private static void CreateGenerateCRUDButton()
        {
            btnGenerateCRUD = AddButton(_sqlFileContextMenu, "Generate CRUD", Resources.ScriptIcon.ToBitmap(), onClickGenerateCRUD);
        }

        private static void CreateCopyPasteButton()
        {
            CommandBarControl copyPaste = AddPopup(((CommandBarPopup)_sqlFileContextMenu).Controls, "Copy/Paste Data", true);
            btnCopyData = AddButton(copyPaste, "Copy Data and Table Structure", Resources.DBCopyIcon.ToBitmap(), onClickCopyPasteCopy);
            btnPasteData = AddButton(copyPaste, "Paste Data and Table Structure", Resources.DBPasteIcon.ToBitmap(), onClickCopyPastePaste);
        }

        /// <summary>
        /// The marker buttons get their icons from OnHighlightConfigurationUpdated, once the grid's
        /// marker buttons exist too (CreateGridStyleMarkersButtons).
        /// </summary>
        private static void CreateStyleMarkersButtons()
        {
            CommandBarControl markers = AddPopup(((CommandBarPopup)_sqlFileContextMenu).Controls, "Style Markers", true);
            CommandBarControl apply = AddPopup(((CommandBarPopup)markers).Controls, "Apply Style Marker");
            btnApplyStyleMarkerOne = AddButton(apply, "Style Marker 1", null, onApplyStyleMarkerOne);
            btnApplyStyleMarkerTwo = AddButton(apply, "Style Marker 2", null, onApplyStyleMarkerTwo);
            btnApplyStyleMarkerThree = AddButton(apply, "Style Marker 3", null, onApplyStyleMarkerThree);
            btnApplyStyleMarkerFour = AddButton(apply, "Style Marker 4", null, onApplyStyleMarkerFour);
            btnApplyStyleMarkerFive = AddButton(apply, "Style Marker 5", null, onApplyStyleMarkerFive);
            btnApplyStyleMarkerSix = AddButton(apply, "Style Marker 6", null, onApplyStyleMarkerSix);
            btnApplyStyleMarkerSeven = AddButton(apply, "Style Marker 7", null, onApplyStyleMarkerSeven);
            btnApplyStyleMarkerEight = AddButton(apply, "Style Marker 8", null, onApplyStyleMarkerEight);
            btnApplyStyleMarkerNine = AddButton(apply, "Style Marker 9", null, onApplyStyleMarkerNine);
            btnApplyStyleMarkerTen = AddButton(apply, "Style Marker 10", null, onApplyStyleMarkerTen);
            CommandBarControl remove = AddPopup(((CommandBarPopup)markers).Controls, "Remove Style Marker");
            btnRemoveStyleMarkerOne = AddButton(remove, "Style Marker 1", null, onRemoveStyleMarkerOne);
            btnRemoveStyleMarkerTwo = AddButton(remove, "Style Marker 2", null, onRemoveStyleMarkerTwo);
            btnRemoveStyleMarkerThree = AddButton(remove, "Style Marker 3", null, onRemoveStyleMarkerThree);
            btnRemoveStyleMarkerFour = AddButton(remove, "Style Marker 4", null, onRemoveStyleMarkerFour);
            btnRemoveStyleMarkerFive = AddButton(remove, "Style Marker 5", null, onRemoveStyleMarkerFive);
            btnRemoveStyleMarkerSix = AddButton(remove, "Style Marker 6", null, onRemoveStyleMarkerSix);
            btnRemoveStyleMarkerSeven = AddButton(remove, "Style Marker 7", null, onRemoveStyleMarkerSeven);
            btnRemoveStyleMarkerEight = AddButton(remove, "Style Marker 8", null, onRemoveStyleMarkerEight);
            btnRemoveStyleMarkerNine = AddButton(remove, "Style Marker 9", null, onRemoveStyleMarkerNine);
            btnRemoveStyleMarkerTen = AddButton(remove, "Style Marker 10", null, onRemoveStyleMarkerTen);
            // Remove All sits directly in the Style Markers popup, after the Apply and Remove
            // lists.
            btnRemoveAllStyleMarkers = AddButton(markers, "Remove All Style Markers", null, onRemoveAllStyleMarkers);
        }

        private static void SQLResultsGridTabContext()
        {
            // Must run before CreateSearch, CreateExportButtons, CreateCaptureImageButtons and
            // CreateGridStyleMarkersButtons, because they all cast and add to this popup.
            _sqlResultsGridTabContext = AddPopup(GetCommandBar("SQL Results Grid Tab Context").Controls, "MireRex - SSMS Tools", true);
        }

        private static void CreateSearch()
        {
            btnSearch = AddButton(_sqlResultsGridTabContext, "Search", Resources.MMIcon.ToBitmap(), onSearch);
        }

        private static void CreateExportButtons()
        {
            CommandBarControl export = AddPopup(((CommandBarPopup)_sqlResultsGridTabContext).Controls, "Export", true);
            btnExportToJSON = AddButton(export, "Export to JSON", Resources.MMJsonIcon.ToBitmap(), onClickExportToJSON);
            btnExportToExcel = AddButton(export, "Export to Excel XML", Resources.MMXMLExcelIcon.ToBitmap(), onClickExportToExcel);
        }

        private static void CreateCaptureImageButtons()
        {
            CommandBarControl capture = AddPopup(((CommandBarPopup)_sqlResultsGridTabContext).Controls, "Capture Image");
            btnCaptureImageToFile = AddButton(capture, "To File", Resources.MMImageIcon.ToBitmap(), onCaptureImageToFile);
            btnCaptureImageToClipboard = AddButton(capture, "To Clipboard", Resources.MMImageIcon.ToBitmap(), onCaptureImageToClipboard);
        }

        /// <summary>
        /// Cell, column and row markers each get an apply and a remove list and a remove-all
        /// button; the icons of all 85 marker buttons are then set from the highlight
        /// configuration.
        /// </summary>
        private static void CreateGridStyleMarkersButtons()
        {
            CommandBarControl markers = AddPopup(((CommandBarPopup)_sqlResultsGridTabContext).Controls, "Style Markers", true);

            CommandBarControl cell = AddPopup(((CommandBarPopup)markers).Controls, "Cell");
            CommandBarControl applyCell = AddPopup(((CommandBarPopup)cell).Controls, "Apply Style Marker");
            btnApplyGridCellStyleMarkerOne = AddButton(applyCell, "Style Marker 1", null, onApplyGridCellStyleMarkerOne);
            btnApplyGridCellStyleMarkerTwo = AddButton(applyCell, "Style Marker 2", null, onApplyGridCellStyleMarkerTwo);
            btnApplyGridCellStyleMarkerThree = AddButton(applyCell, "Style Marker 3", null, onApplyGridCellStyleMarkerThree);
            btnApplyGridCellStyleMarkerFour = AddButton(applyCell, "Style Marker 4", null, onApplyGridCellStyleMarkerFour);
            btnApplyGridCellStyleMarkerFive = AddButton(applyCell, "Style Marker 5", null, onApplyGridCellStyleMarkerFive);
            btnApplyGridCellStyleMarkerSix = AddButton(applyCell, "Style Marker 6", null, onApplyGridCellStyleMarkerSix);
            btnApplyGridCellStyleMarkerSeven = AddButton(applyCell, "Style Marker 7", null, onApplyGridCellStyleMarkerSeven);
            btnApplyGridCellStyleMarkerEight = AddButton(applyCell, "Style Marker 8", null, onApplyGridCellStyleMarkerEight);
            btnApplyGridCellStyleMarkerNine = AddButton(applyCell, "Style Marker 9", null, onApplyGridCellStyleMarkerNine);
            btnApplyGridCellStyleMarkerTen = AddButton(applyCell, "Style Marker 10", null, onApplyGridCellStyleMarkerTen);
            CommandBarControl removeCell = AddPopup(((CommandBarPopup)cell).Controls, "Remove Style Marker");
            btnRemoveGridCellStyleMarkerOne = AddButton(removeCell, "Style Marker 1", null, onRemoveGridCellStyleMarkerOne);
            btnRemoveGridCellStyleMarkerTwo = AddButton(removeCell, "Style Marker 2", null, onRemoveGridCellStyleMarkerTwo);
            btnRemoveGridCellStyleMarkerThree = AddButton(removeCell, "Style Marker 3", null, onRemoveGridCellStyleMarkerThree);
            btnRemoveGridCellStyleMarkerFour = AddButton(removeCell, "Style Marker 4", null, onRemoveGridCellStyleMarkerFour);
            btnRemoveGridCellStyleMarkerFive = AddButton(removeCell, "Style Marker 5", null, onRemoveGridCellStyleMarkerFive);
            btnRemoveGridCellStyleMarkerSix = AddButton(removeCell, "Style Marker 6", null, onRemoveGridCellStyleMarkerSix);
            btnRemoveGridCellStyleMarkerSeven = AddButton(removeCell, "Style Marker 7", null, onRemoveGridCellStyleMarkerSeven);
            btnRemoveGridCellStyleMarkerEight = AddButton(removeCell, "Style Marker 8", null, onRemoveGridCellStyleMarkerEight);
            btnRemoveGridCellStyleMarkerNine = AddButton(removeCell, "Style Marker 9", null, onRemoveGridCellStyleMarkerNine);
            btnRemoveGridCellStyleMarkerTen = AddButton(removeCell, "Style Marker 10", null, onRemoveGridCellStyleMarkerTen);
            btnRemoveAllGridCellStyleMarkers = AddButton(cell, "Remove All Cell Style Markers", null, onRemoveAllGridCellStyleMarkers);

            CommandBarControl column = AddPopup(((CommandBarPopup)markers).Controls, "Column");
            CommandBarControl applyColumn = AddPopup(((CommandBarPopup)column).Controls, "Apply Style Marker");
            btnApplyGridColumnStyleMarkerOne = AddButton(applyColumn, "Style Marker 1", null, onApplyGridColumnStyleMarkerOne);
            btnApplyGridColumnStyleMarkerTwo = AddButton(applyColumn, "Style Marker 2", null, onApplyGridColumnStyleMarkerTwo);
            btnApplyGridColumnStyleMarkerThree = AddButton(applyColumn, "Style Marker 3", null, onApplyGridColumnStyleMarkerThree);
            btnApplyGridColumnStyleMarkerFour = AddButton(applyColumn, "Style Marker 4", null, onApplyGridColumnStyleMarkerFour);
            btnApplyGridColumnStyleMarkerFive = AddButton(applyColumn, "Style Marker 5", null, onApplyGridColumnStyleMarkerFive);
            btnApplyGridColumnStyleMarkerSix = AddButton(applyColumn, "Style Marker 6", null, onApplyGridColumnStyleMarkerSix);
            btnApplyGridColumnStyleMarkerSeven = AddButton(applyColumn, "Style Marker 7", null, onApplyGridColumnStyleMarkerSeven);
            btnApplyGridColumnStyleMarkerEight = AddButton(applyColumn, "Style Marker 8", null, onApplyGridColumnStyleMarkerEight);
            btnApplyGridColumnStyleMarkerNine = AddButton(applyColumn, "Style Marker 9", null, onApplyGridColumnStyleMarkerNine);
            btnApplyGridColumnStyleMarkerTen = AddButton(applyColumn, "Style Marker 10", null, onApplyGridColumnStyleMarkerTen);
            CommandBarControl removeColumn = AddPopup(((CommandBarPopup)column).Controls, "Remove Style Marker");
            btnRemoveGridColumnStyleMarkerOne = AddButton(removeColumn, "Style Marker 1", null, onRemoveGridColumnStyleMarkerOne);
            btnRemoveGridColumnStyleMarkerTwo = AddButton(removeColumn, "Style Marker 2", null, onRemoveGridColumnStyleMarkerTwo);
            btnRemoveGridColumnStyleMarkerThree = AddButton(removeColumn, "Style Marker 3", null, onRemoveGridColumnStyleMarkerThree);
            btnRemoveGridColumnStyleMarkerFour = AddButton(removeColumn, "Style Marker 4", null, onRemoveGridColumnStyleMarkerFour);
            btnRemoveGridColumnStyleMarkerFive = AddButton(removeColumn, "Style Marker 5", null, onRemoveGridColumnStyleMarkerFive);
            btnRemoveGridColumnStyleMarkerSix = AddButton(removeColumn, "Style Marker 6", null, onRemoveGridColumnStyleMarkerSix);
            btnRemoveGridColumnStyleMarkerSeven = AddButton(removeColumn, "Style Marker 7", null, onRemoveGridColumnStyleMarkerSeven);
            btnRemoveGridColumnStyleMarkerEight = AddButton(removeColumn, "Style Marker 8", null, onRemoveGridColumnStyleMarkerEight);
            btnRemoveGridColumnStyleMarkerNine = AddButton(removeColumn, "Style Marker 9", null, onRemoveGridColumnStyleMarkerNine);
            btnRemoveGridColumnStyleMarkerTen = AddButton(removeColumn, "Style Marker 10", null, onRemoveGridColumnStyleMarkerTen);
            btnRemoveAllGridColumnStyleMarkers = AddButton(column, "Remove All Column Style Markers", null, onRemoveAllGridColumnStyleMarkers);

            CommandBarControl row = AddPopup(((CommandBarPopup)markers).Controls, "Row");
            CommandBarControl applyRow = AddPopup(((CommandBarPopup)row).Controls, "Apply Style Marker");
            btnApplyGridRowStyleMarkerOne = AddButton(applyRow, "Style Marker 1", null, onApplyGridRowStyleMarkerOne);
            btnApplyGridRowStyleMarkerTwo = AddButton(applyRow, "Style Marker 2", null, onApplyGridRowStyleMarkerTwo);
            btnApplyGridRowStyleMarkerThree = AddButton(applyRow, "Style Marker 3", null, onApplyGridRowStyleMarkerThree);
            btnApplyGridRowStyleMarkerFour = AddButton(applyRow, "Style Marker 4", null, onApplyGridRowStyleMarkerFour);
            btnApplyGridRowStyleMarkerFive = AddButton(applyRow, "Style Marker 5", null, onApplyGridRowStyleMarkerFive);
            btnApplyGridRowStyleMarkerSix = AddButton(applyRow, "Style Marker 6", null, onApplyGridRowStyleMarkerSix);
            btnApplyGridRowStyleMarkerSeven = AddButton(applyRow, "Style Marker 7", null, onApplyGridRowStyleMarkerSeven);
            btnApplyGridRowStyleMarkerEight = AddButton(applyRow, "Style Marker 8", null, onApplyGridRowStyleMarkerEight);
            btnApplyGridRowStyleMarkerNine = AddButton(applyRow, "Style Marker 9", null, onApplyGridRowStyleMarkerNine);
            btnApplyGridRowStyleMarkerTen = AddButton(applyRow, "Style Marker 10", null, onApplyGridRowStyleMarkerTen);
            CommandBarControl removeRow = AddPopup(((CommandBarPopup)row).Controls, "Remove Style Marker");
            btnRemoveGridRowStyleMarkerOne = AddButton(removeRow, "Style Marker 1", null, onRemoveGridRowStyleMarkerOne);
            btnRemoveGridRowStyleMarkerTwo = AddButton(removeRow, "Style Marker 2", null, onRemoveGridRowStyleMarkerTwo);
            btnRemoveGridRowStyleMarkerThree = AddButton(removeRow, "Style Marker 3", null, onRemoveGridRowStyleMarkerThree);
            btnRemoveGridRowStyleMarkerFour = AddButton(removeRow, "Style Marker 4", null, onRemoveGridRowStyleMarkerFour);
            btnRemoveGridRowStyleMarkerFive = AddButton(removeRow, "Style Marker 5", null, onRemoveGridRowStyleMarkerFive);
            btnRemoveGridRowStyleMarkerSix = AddButton(removeRow, "Style Marker 6", null, onRemoveGridRowStyleMarkerSix);
            btnRemoveGridRowStyleMarkerSeven = AddButton(removeRow, "Style Marker 7", null, onRemoveGridRowStyleMarkerSeven);
            btnRemoveGridRowStyleMarkerEight = AddButton(removeRow, "Style Marker 8", null, onRemoveGridRowStyleMarkerEight);
            btnRemoveGridRowStyleMarkerNine = AddButton(removeRow, "Style Marker 9", null, onRemoveGridRowStyleMarkerNine);
            btnRemoveGridRowStyleMarkerTen = AddButton(removeRow, "Style Marker 10", null, onRemoveGridRowStyleMarkerTen);
            btnRemoveAllGridRowStyleMarkers = AddButton(row, "Remove All Row Style Markers", null, onRemoveAllGridRowStyleMarkers);

            // The grid-wide Remove All opens a new group below the Cell, Column and Row popups.
            btnGridStyleMarkerRemoveAll = AddButton(markers, "Remove All Style Markers", null, onGridStyleMarkerRemoveAll, true);

            // Called last, once every marker button of both menus exists: 21 in the editor menu, 3
            // × 21 in the grid menu and this Remove All make 85.
            OnHighlightConfigurationUpdated(DateTime.Now);
        }

        #endregion

        #region Object Explorer
        /// <summary>
        /// Adds the Object Explorer menus to the selected node's kind once per connection: the full
        /// menu to tables, the Copy/Paste Data menu to databases and their Tables folder. The node
        /// kind is the last step of the node's context, e.g. "Server[@Name='S']/Database[@Name='D']/
        /// Table[@Name='T' and @Schema='dbo']".
        /// </summary>
        private static void OnCurrentContextChanged(object sender, EventArgs e)
        {
            IObjectExplorerService objectExplorer = null;
            INodeInformation[] nodes = null;
            int nodeCount = 0;
            int controllerIndex = -1;
            string nodeKind = null;

            // Every error in this handler is swallowed. The node gets no menu that time, and its
            // flag stays unset.
            try
            {
                objectExplorer = (IObjectExplorerService)ServiceProvider.GetService(typeof(IObjectExplorerService));
                // The service and the per-connection controller list are passed by reference.
                // GetControllerIndex below reads the same list.
                _oeTreeViewController.StartController(ref objectExplorer, ref _oemController);
                objectExplorer.GetSelectedNodes(out nodeCount, out nodes);

                // Only the first selected node is used. With nothing selected or no context, no
                // menu is added.
                if (nodeCount > 0 && nodes[0] != null && nodes[0].Context != null)
                {
                    controllerIndex = ObjectExplorerMenuController.GetControllerIndex(ref _oemController, nodes[0]);
                    // LastIndexOf gives -1 when there is no slash, so the whole context is kept.
                    // For example "Server[@Name='S']" stays whole, while "A/Table[@Name='T']"
                    // gives "Table[@Name='T']".
                    nodeKind = nodes[0].Context.Substring(nodes[0].Context.LastIndexOf("/") + 1);

                    // The branches are exclusive by kind. Each flag is set only after its menu is
                    // built, so a build that throws is tried again on the next selection.
                    if (nodeKind.StartsWith("Table[") && !_oemController[controllerIndex].IsTableMenuDone)
                    {
                        CreateFullRootMenu(nodes[0]);
                        _oemController[controllerIndex].IsTableMenuDone = true;
                    }
                    else if (nodeKind.StartsWith("Folder[@Name='Tables'") && !_oemController[controllerIndex].IsTablesMenuDone)
                    {
                        // The Tables folder and the database get the same Copy/Paste Data menu but
                        // keep separate flags, so each kind gets it once per connection.
                        CreateCopyPasteDataRootMenu(nodes[0]);
                        _oemController[controllerIndex].IsTablesMenuDone = true;
                    }
                    else if (nodeKind.StartsWith("Database[") && !_oemController[controllerIndex].IsDatabaseMenuDone)
                    {
                        CreateCopyPasteDataRootMenu(nodes[0]);
                        _oemController[controllerIndex].IsDatabaseMenuDone = true;
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion
    }
}
