using Microsoft.VisualStudio.CommandBars;
using MireRex.SSMSTools2019.Highlights;
using System.Collections.Generic;
using EnvDTE80;
using WindowConditions = MireRex.SSMSTools2019.SaveFiles.WindowConditions;
using CRUDConfiguration = MireRex.SSMSTools2019.SaveFiles.CRUDConfiguration;
using MireRex.SSMSTools2019.DataAccess.SqlServer.Results;

namespace MireRex.SSMSTools2019.Menus
{
    public static partial class MenuController
    {
        #region **** Private Properties ****		
        /// <summary>
        /// All state in this class is static, so it is shared by every window and connection in the
        /// studio session.
        /// </summary>
        private static CommandBarControl _mainMenu = null;

        private static CommandBarControl _sqlFileContextMenu = null;

        private static ObjectExplorer.RootMenu copyPasteDataRootMenu = null;

        private static ObjectExplorer.RootMenu fullRootMenu = null;

        private static CommandBarControl _sqlResultsGridTabContext = null;

        private static DTE2 _applicationObject = null;

        private static WindowConditions _windowConditions = null;

        private static CRUDConfiguration _crudConditions = null;

        /// <summary>
        /// Starts at this value. How the value is used is set elsewhere in MenuController.
        /// </summary>
        private static int _menuCount = 5892;

        /// <summary>
        /// These four flags are shared across all connections, unlike the per-connection flags kept
        /// in ObjectExplorerMenuController.
        /// </summary>
        private static bool _contextMenusDone = false;

        private static bool _tableMenuDone = false;

        private static bool _tablesMenuDone = false;

        private static bool _databaseMenuDone = false;

        private static Microsoft.SqlServer.Management.SqlStudio.Explorer.ContextService _contextService = null;

        private static bool _isHighlightConfigurationOpen = false;

        /// <summary>
        /// Starts as null, not as an empty list, so code that reads these lists must handle null
        /// until they are created.
        /// </summary>
        private static List<HighlightController> _highlightControllers = null;

        private static List<GridResultController> _gridResultController = null;

        /// <summary>
        /// One ObjectExplorerMenuController per server and user pair.
        /// ObjectExplorerMenuController.GetControllerIndex looks entries up here and adds new ones.
        /// </summary>
        private static List<ObjectExplorer.ObjectExplorerMenuController> _oemController = null;

        private static ObjectExplorer.ObjectExplorerTreeViewController _oeThreeViewController = null;
        #endregion

        #region **** Menu Handles ****
        /// <summary>
        /// Handles for the query editor text markers, one apply button for each of markers one to
        /// ten. Keeping the handles lets the buttons be reached again after the menus are built.
        /// </summary>
        static private CommandBarControl btnApplyStyleMarkerOne = null;
        static private CommandBarControl btnApplyStyleMarkerTwo = null;
        static private CommandBarControl btnApplyStyleMarkerThree = null;
        static private CommandBarControl btnApplyStyleMarkerFour = null;
        static private CommandBarControl btnApplyStyleMarkerFive = null;
        static private CommandBarControl btnApplyStyleMarkerSix = null;
        static private CommandBarControl btnApplyStyleMarkerSeven = null;
        static private CommandBarControl btnApplyStyleMarkerEight = null;
        static private CommandBarControl btnApplyStyleMarkerNine = null;
        static private CommandBarControl btnApplyStyleMarkerTen = null;

        /// <summary>
        /// The remove buttons match the apply buttons one to one, and one more button removes every
        /// marker at once.
        /// </summary>
        static private CommandBarControl btnRemoveStyleMarkerOne = null;
        static private CommandBarControl btnRemoveStyleMarkerTwo = null;
        static private CommandBarControl btnRemoveStyleMarkerThree = null;
        static private CommandBarControl btnRemoveStyleMarkerFour = null;
        static private CommandBarControl btnRemoveStyleMarkerFive = null;
        static private CommandBarControl btnRemoveStyleMarkerSix = null;
        static private CommandBarControl btnRemoveStyleMarkerSeven = null;
        static private CommandBarControl btnRemoveStyleMarkerEight = null;
        static private CommandBarControl btnRemoveStyleMarkerNine = null;
        static private CommandBarControl btnRemoveStyleMarkerTen = null;
        static private CommandBarControl btnRemoveAllStyleMarkers = null;

        /// <summary>
        /// The results grid groups that follow repeat the same pattern for cells, columns and rows:
        /// ten apply buttons, ten remove buttons and one remove-all button each.
        /// </summary>
        static private CommandBarControl btnGridStyleMarkerRemoveAll = null;
        static private CommandBarControl btnApplyGridCellStyleMarkerOne = null;
        static private CommandBarControl btnApplyGridCellStyleMarkerTwo = null;
        static private CommandBarControl btnApplyGridCellStyleMarkerThree = null;
        static private CommandBarControl btnApplyGridCellStyleMarkerFour = null;
        static private CommandBarControl btnApplyGridCellStyleMarkerFive = null;
        static private CommandBarControl btnApplyGridCellStyleMarkerSix = null;
        static private CommandBarControl btnApplyGridCellStyleMarkerSeven = null;
        static private CommandBarControl btnApplyGridCellStyleMarkerEight = null;
        static private CommandBarControl btnApplyGridCellStyleMarkerNine = null;
        static private CommandBarControl btnApplyGridCellStyleMarkerTen = null;

        static private CommandBarControl btnRemoveGridCellStyleMarkerOne = null;
        static private CommandBarControl btnRemoveGridCellStyleMarkerTwo = null;
        static private CommandBarControl btnRemoveGridCellStyleMarkerThree = null;
        static private CommandBarControl btnRemoveGridCellStyleMarkerFour = null;
        static private CommandBarControl btnRemoveGridCellStyleMarkerFive = null;
        static private CommandBarControl btnRemoveGridCellStyleMarkerSix = null;
        static private CommandBarControl btnRemoveGridCellStyleMarkerSeven = null;
        static private CommandBarControl btnRemoveGridCellStyleMarkerEight = null;
        static private CommandBarControl btnRemoveGridCellStyleMarkerNine = null;
        static private CommandBarControl btnRemoveGridCellStyleMarkerTen = null;
        static private CommandBarControl btnRemoveAllGridCellStyleMarkers = null;

        /// <summary>
        /// Column markers are a separate set of buttons from cell markers, so marker one on a
        /// column and marker one on a cell are distinct menu entries.
        /// </summary>
        static private CommandBarControl btnApplyGridColumnStyleMarkerOne = null;
        static private CommandBarControl btnApplyGridColumnStyleMarkerTwo = null;
        static private CommandBarControl btnApplyGridColumnStyleMarkerThree = null;
        static private CommandBarControl btnApplyGridColumnStyleMarkerFour = null;
        static private CommandBarControl btnApplyGridColumnStyleMarkerFive = null;
        static private CommandBarControl btnApplyGridColumnStyleMarkerSix = null;
        static private CommandBarControl btnApplyGridColumnStyleMarkerSeven = null;
        static private CommandBarControl btnApplyGridColumnStyleMarkerEight = null;
        static private CommandBarControl btnApplyGridColumnStyleMarkerNine = null;
        static private CommandBarControl btnApplyGridColumnStyleMarkerTen = null;

        static private CommandBarControl btnRemoveGridColumnStyleMarkerOne = null;
        static private CommandBarControl btnRemoveGridColumnStyleMarkerTwo = null;
        static private CommandBarControl btnRemoveGridColumnStyleMarkerThree = null;
        static private CommandBarControl btnRemoveGridColumnStyleMarkerFour = null;
        static private CommandBarControl btnRemoveGridColumnStyleMarkerFive = null;
        static private CommandBarControl btnRemoveGridColumnStyleMarkerSix = null;
        static private CommandBarControl btnRemoveGridColumnStyleMarkerSeven = null;
        static private CommandBarControl btnRemoveGridColumnStyleMarkerEight = null;
        static private CommandBarControl btnRemoveGridColumnStyleMarkerNine = null;
        static private CommandBarControl btnRemoveGridColumnStyleMarkerTen = null;
        static private CommandBarControl btnRemoveAllGridColumnStyleMarkers = null;

        /// <summary>
        /// Row markers have the same ten-plus-ten-plus-one layout as the cell and column groups.
        /// </summary>
        static private CommandBarControl btnApplyGridRowStyleMarkerOne = null;
        static private CommandBarControl btnApplyGridRowStyleMarkerTwo = null;
        static private CommandBarControl btnApplyGridRowStyleMarkerThree = null;
        static private CommandBarControl btnApplyGridRowStyleMarkerFour = null;
        static private CommandBarControl btnApplyGridRowStyleMarkerFive = null;
        static private CommandBarControl btnApplyGridRowStyleMarkerSix = null;
        static private CommandBarControl btnApplyGridRowStyleMarkerSeven = null;
        static private CommandBarControl btnApplyGridRowStyleMarkerEight = null;
        static private CommandBarControl btnApplyGridRowStyleMarkerNine = null;
        static private CommandBarControl btnApplyGridRowStyleMarkerTen = null;

        static private CommandBarControl btnRemoveGridRowStyleMarkerOne = null;
        static private CommandBarControl btnRemoveGridRowStyleMarkerTwo = null;
        static private CommandBarControl btnRemoveGridRowStyleMarkerThree = null;
        static private CommandBarControl btnRemoveGridRowStyleMarkerFour = null;
        static private CommandBarControl btnRemoveGridRowStyleMarkerFive = null;
        static private CommandBarControl btnRemoveGridRowStyleMarkerSix = null;
        static private CommandBarControl btnRemoveGridRowStyleMarkerSeven = null;
        static private CommandBarControl btnRemoveGridRowStyleMarkerEight = null;
        static private CommandBarControl btnRemoveGridRowStyleMarkerNine = null;
        static private CommandBarControl btnRemoveGridRowStyleMarkerTen = null;
        static private CommandBarControl btnRemoveAllGridRowStyleMarkers = null;

        #endregion
    }
}
