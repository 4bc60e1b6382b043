/*
 * Declares the static state shared by every part of the partial MenuController class. That state
 * covers command bar control handles, two Object Explorer root menus, the DTE2 application object,
 * window and CRUD configuration objects, several boolean flags, lists of per-window controllers,
 * and one button handle for each apply and remove style-marker command. Because the class is
 * static, each field lives for the whole app domain and is seen by all partial files of
 * MenuController. Every reference field starts null and every flag starts false, so nothing here
 * is usable until other code assigns it.
 */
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
        /// Handle to a command bar control; like every reference field in this region, it stays
        /// null until another part of MenuController assigns it.
        /// </summary>
        private static CommandBarControl _mainMenu = null;

        private static CommandBarControl _sqlFileContextMenu = null;

        /// <summary>
        /// Object Explorer root menu references are kept apart from the CommandBarControl handles
        /// above because they are a different type.
        /// </summary>
        private static ObjectExplorer.RootMenu copyPasteDataRootMenu = null;

        private static ObjectExplorer.RootMenu fullRootMenu = null;

        private static CommandBarControl _sqlResultsGridTabContext = null;

        /// <summary>
        /// The DTE2 automation object gives access to the IDE's windows, documents and command
        /// bars; being static, one instance serves every part of MenuController.
        /// </summary>
        private static DTE2 _applicationObject = null;

        /// <summary>
        /// Both configuration types are aliased at the top of the file to classes in the SaveFiles
        /// namespace, and both fields start null.
        /// </summary>
        private static WindowConditions _windowConditions = null;

        private static CRUDConfiguration _crudConditions = null;

        /// <summary>
        /// Mutable static counter seeded with 5892; being static, its value carries over across
        /// every use within the app domain rather than resetting per call.
        /// </summary>
        private static int _menuCount = 5892;

        /// <summary>
        /// These four flags all start false and, being static, hold one state for the whole process
        /// rather than one per window or per connection.
        /// </summary>
        private static bool _contextMenusDone = false;

        private static bool _tableMenuDone = false;

        private static bool _tablesMenuDone = false;

        private static bool _databaseMenuDone = false;

        /// <summary>
        /// The full type name is used here instead of a using directive, and the reference starts
        /// null.
        /// </summary>
        private static Microsoft.SqlServer.Management.SqlStudio.Explorer.ContextService _contextService = null;

        private static bool _isHighlightConfigurationOpen = false;

        /// <summary>
        /// These controller lists start null rather than empty, so adding to one or reading its
        /// Count throws a NullReferenceException until a list is created.
        /// </summary>
        private static List<HighlightController> _highlightControllers = null;

        private static List<GridResultController> _gridResultController = null;

        private static List<ObjectExplorer.ObjectExplorerMenuController> _oemController = null;

        /// <summary>
        /// A single reference rather than a list, so at most one tree view controller is held at a
        /// time.
        /// </summary>
        private static ObjectExplorer.ObjectExplorerTreeViewController _oeTreeViewController = null;
        #endregion

        #region **** Menu Handles ****
        /// <summary>
        /// Ten apply handles numbered One to Ten for the editor style markers, each matching the
        /// same-numbered remove handle below.
        /// </summary>
        static private CommandBarButton btnApplyStyleMarkerOne = null;
        static private CommandBarButton btnApplyStyleMarkerTwo = null;
        static private CommandBarButton btnApplyStyleMarkerThree = null;
        static private CommandBarButton btnApplyStyleMarkerFour = null;
        static private CommandBarButton btnApplyStyleMarkerFive = null;
        static private CommandBarButton btnApplyStyleMarkerSix = null;
        static private CommandBarButton btnApplyStyleMarkerSeven = null;
        static private CommandBarButton btnApplyStyleMarkerEight = null;
        static private CommandBarButton btnApplyStyleMarkerNine = null;
        static private CommandBarButton btnApplyStyleMarkerTen = null;

        /// <summary>
        /// The remove handles mirror the ten apply handles, with one remove-all handle closing the
        /// group.
        /// </summary>
        static private CommandBarButton btnRemoveStyleMarkerOne = null;
        static private CommandBarButton btnRemoveStyleMarkerTwo = null;
        static private CommandBarButton btnRemoveStyleMarkerThree = null;
        static private CommandBarButton btnRemoveStyleMarkerFour = null;
        static private CommandBarButton btnRemoveStyleMarkerFive = null;
        static private CommandBarButton btnRemoveStyleMarkerSix = null;
        static private CommandBarButton btnRemoveStyleMarkerSeven = null;
        static private CommandBarButton btnRemoveStyleMarkerEight = null;
        static private CommandBarButton btnRemoveStyleMarkerNine = null;
        static private CommandBarButton btnRemoveStyleMarkerTen = null;
        static private CommandBarButton btnRemoveAllStyleMarkers = null;

        /// <summary>
        /// Grid-wide remove-all handle, separate from the per-cell, per-column and per-row
        /// remove-all handles that close each group below.
        /// </summary>
        static private CommandBarButton btnGridStyleMarkerRemoveAll = null;
        /// <summary>
        /// Grid cell group: ten apply handles, then ten remove handles and a remove-all handle, the
        /// same 10 + 10 + 1 shape repeated for columns and rows.
        /// </summary>
        static private CommandBarButton btnApplyGridCellStyleMarkerOne = null;
        static private CommandBarButton btnApplyGridCellStyleMarkerTwo = null;
        static private CommandBarButton btnApplyGridCellStyleMarkerThree = null;
        static private CommandBarButton btnApplyGridCellStyleMarkerFour = null;
        static private CommandBarButton btnApplyGridCellStyleMarkerFive = null;
        static private CommandBarButton btnApplyGridCellStyleMarkerSix = null;
        static private CommandBarButton btnApplyGridCellStyleMarkerSeven = null;
        static private CommandBarButton btnApplyGridCellStyleMarkerEight = null;
        static private CommandBarButton btnApplyGridCellStyleMarkerNine = null;
        static private CommandBarButton btnApplyGridCellStyleMarkerTen = null;

        static private CommandBarButton btnRemoveGridCellStyleMarkerOne = null;
        static private CommandBarButton btnRemoveGridCellStyleMarkerTwo = null;
        static private CommandBarButton btnRemoveGridCellStyleMarkerThree = null;
        static private CommandBarButton btnRemoveGridCellStyleMarkerFour = null;
        static private CommandBarButton btnRemoveGridCellStyleMarkerFive = null;
        static private CommandBarButton btnRemoveGridCellStyleMarkerSix = null;
        static private CommandBarButton btnRemoveGridCellStyleMarkerSeven = null;
        static private CommandBarButton btnRemoveGridCellStyleMarkerEight = null;
        static private CommandBarButton btnRemoveGridCellStyleMarkerNine = null;
        static private CommandBarButton btnRemoveGridCellStyleMarkerTen = null;
        static private CommandBarButton btnRemoveAllGridCellStyleMarkers = null;

        /// <summary>
        /// Column group, laid out the same way as the cell group above.
        /// </summary>
        static private CommandBarButton btnApplyGridColumnStyleMarkerOne = null;
        static private CommandBarButton btnApplyGridColumnStyleMarkerTwo = null;
        static private CommandBarButton btnApplyGridColumnStyleMarkerThree = null;
        static private CommandBarButton btnApplyGridColumnStyleMarkerFour = null;
        static private CommandBarButton btnApplyGridColumnStyleMarkerFive = null;
        static private CommandBarButton btnApplyGridColumnStyleMarkerSix = null;
        static private CommandBarButton btnApplyGridColumnStyleMarkerSeven = null;
        static private CommandBarButton btnApplyGridColumnStyleMarkerEight = null;
        static private CommandBarButton btnApplyGridColumnStyleMarkerNine = null;
        static private CommandBarButton btnApplyGridColumnStyleMarkerTen = null;

        static private CommandBarButton btnRemoveGridColumnStyleMarkerOne = null;
        static private CommandBarButton btnRemoveGridColumnStyleMarkerTwo = null;
        static private CommandBarButton btnRemoveGridColumnStyleMarkerThree = null;
        static private CommandBarButton btnRemoveGridColumnStyleMarkerFour = null;
        static private CommandBarButton btnRemoveGridColumnStyleMarkerFive = null;
        static private CommandBarButton btnRemoveGridColumnStyleMarkerSix = null;
        static private CommandBarButton btnRemoveGridColumnStyleMarkerSeven = null;
        static private CommandBarButton btnRemoveGridColumnStyleMarkerEight = null;
        static private CommandBarButton btnRemoveGridColumnStyleMarkerNine = null;
        static private CommandBarButton btnRemoveGridColumnStyleMarkerTen = null;
        static private CommandBarButton btnRemoveAllGridColumnStyleMarkers = null;

        /// <summary>
        /// Row group, same layout; together with the editor, cell and column groups and the
        /// grid-wide remove-all, this region holds 85 handles.
        /// </summary>
        static private CommandBarButton btnApplyGridRowStyleMarkerOne = null;
        static private CommandBarButton btnApplyGridRowStyleMarkerTwo = null;
        static private CommandBarButton btnApplyGridRowStyleMarkerThree = null;
        static private CommandBarButton btnApplyGridRowStyleMarkerFour = null;
        static private CommandBarButton btnApplyGridRowStyleMarkerFive = null;
        static private CommandBarButton btnApplyGridRowStyleMarkerSix = null;
        static private CommandBarButton btnApplyGridRowStyleMarkerSeven = null;
        static private CommandBarButton btnApplyGridRowStyleMarkerEight = null;
        static private CommandBarButton btnApplyGridRowStyleMarkerNine = null;
        static private CommandBarButton btnApplyGridRowStyleMarkerTen = null;

        static private CommandBarButton btnRemoveGridRowStyleMarkerOne = null;
        static private CommandBarButton btnRemoveGridRowStyleMarkerTwo = null;
        static private CommandBarButton btnRemoveGridRowStyleMarkerThree = null;
        static private CommandBarButton btnRemoveGridRowStyleMarkerFour = null;
        static private CommandBarButton btnRemoveGridRowStyleMarkerFive = null;
        static private CommandBarButton btnRemoveGridRowStyleMarkerSix = null;
        static private CommandBarButton btnRemoveGridRowStyleMarkerSeven = null;
        static private CommandBarButton btnRemoveGridRowStyleMarkerEight = null;
        static private CommandBarButton btnRemoveGridRowStyleMarkerNine = null;
        static private CommandBarButton btnRemoveGridRowStyleMarkerTen = null;
        /// <summary>
        /// Last of the handles; each one starts null, so it must be assigned before a member such
        /// as Caption or Click can be used.
        /// </summary>
        static private CommandBarButton btnRemoveAllGridRowStyleMarkers = null;

        #endregion
    }
}
