/*
 * Wires the add-in's menu actions to their work inside SQL Server Management Studio. One command
 * bar button opens the paste-data window for the query editor's database. Twenty-one others apply
 * or remove numbered style markers in the active document. Two builders attach context menus to an
 * Object Explorer node, and their sub-items call the four public click handlers with server,
 * database, schema, table and connection string. The handlers share static state from the rest of
 * the partial class: _highlightControllers (one controller per open document, keyed by window
 * name), _applicationObject, _package, _crudConditions and the root menu fields. Every handler
 * catches its own exceptions and shows the message in an error box, so a failure never propagates
 * back into the host's command or menu dispatch.
 */
using System;
using System.Windows.Forms;

using EnvDTE80;

using IObjectExplorerService = Microsoft.SqlServer.Management.UI.VSIntegration.ObjectExplorer.IObjectExplorerService;
using INodeInformation = Microsoft.SqlServer.Management.UI.VSIntegration.ObjectExplorer.INodeInformation;
using IMenuHandler = Microsoft.SqlServer.Management.UI.VSIntegration.ObjectExplorer.IMenuHandler;
using HierarchyObject = Microsoft.SqlServer.Management.UI.VSIntegration.ObjectExplorer.HierarchyObject;

using MireRex.SSMSTools2019.Highlights;
using MireRex.SSMSTools2019.Menus.ObjectExplorer;
using MireRex.SSMSTools2019.Support;
using MireRex.SSMSTools2019.SaveFiles;
using MireRex.SSMSTools2019.UI;

using Microsoft.VisualStudio.Shell;

using Microsoft.SqlServer.Management.UI.VSIntegration;
using Microsoft.SqlServer.Management.UI.VSIntegration.Editors;
using Microsoft.VisualStudio.CommandBars;
using System.IO;

namespace MireRex.SSMSTools2019.Menus
{
    public static partial class MenuController
    {
        #region copyPasteData events
        /// <summary>
        /// Command bar handler that opens the paste-data window for the query editor that has
        /// focus, rather than for an Object Explorer node. It works out the database from the
        /// window caption, then a connection string, then the server name from that string, and
        /// passes all three to frmPasteData together with the SQL resources the form runs. The
        /// cancel flag is left untouched, so the host's default handling is not suppressed.
        /// </summary>
        private static void onClickCopyPastePaste(CommandBarButton cntrl, ref bool cancel)
        {
            frmPasteData f_PasteData = null;

            // Locals are declared up front and initialised to null so the finally block can test
            // each one, whichever step threw.
            string cs_Connection = null;
            string s_DatabaseName = null;
            string s_DatabaseNameActiveWindow = null;
            string s_ServerName = null;

            try
            {
                // The database comes from the active window's caption text, so this only gives a
                // useful name when a query editor window is active; with no active window the
                // property access throws and the catch shows the error.
                s_DatabaseName = DataServerFunctions.GetDatabaseNameFromCaption(_applicationObject.ActiveWindow.Caption);

                if (!String.IsNullOrEmpty(s_DatabaseNameActiveWindow))
                {
                    if (s_DatabaseNameActiveWindow.Trim().Length > 0)
                    {
                        s_DatabaseName = s_DatabaseNameActiveWindow;
                    }
                }

                // The connection string is built from the script factory service for the database
                // found above; the same string is handed to the form unchanged.
                cs_Connection = DataServerFunctions.GetConnectionString((ScriptFactory)ServiceCache.ScriptFactory, s_DatabaseName, true);

                // Cuts out the text between "Server=" and the next semicolon. For
                // "Server=SQL01;Database=Sales" the value starts at index 0 + 7 = 7, the semicolon
                // is at 12, so the length is 12 - 7 = 5 and the result is "SQL01". If no semicolon
                // follows, IndexOf returns -1, the length turns negative and Substring throws,
                // which ends in the error box below.
                s_ServerName = cs_Connection.Substring(cs_Connection.IndexOf("Server=") + 7, cs_Connection.IndexOf(";", cs_Connection.IndexOf("Server=") + 7) - (cs_Connection.IndexOf("Server=") + 7));

                // The paste form takes the icon, connection details and nine SQL text resources,
                // in a fixed order that must match the constructor; onObjectExplorerPasteDataClick
                // passes the same list.
                f_PasteData = new frmPasteData(Properties.Resources.MMIcon,
                                               cs_Connection,
                                               s_ServerName,
                                               s_DatabaseName,
                                               Properties.Resources.PasteCollationDiscovery,
                                               Properties.Resources.PasteCreatePrimaryKeyScript,
                                               Properties.Resources.PasteCreateAssembly,
                                               Properties.Resources.PasteTableOrderDiscovery,
                                               Properties.Resources.PasteCreateForeignKeyScript,
                                               Properties.Resources.PasteCreateIndexScript,
                                               Properties.Resources.PasteCheckForeignKeyTables,
                                               Properties.Resources.PasteCheckForeignKeyColumns,
                                               Properties.Resources.PasteCreateCheckContraintScript);
                // StartWindow receives the package so the form can open inside the host shell; the
                // form object is not kept after this method returns.
                f_PasteData.StartWindow(_package, Properties.Resources.MMIcon);
            }
            catch (Exception ex)
            {
                // Any failure while resolving the connection or building the form is reported to
                // the user here instead of reaching the command bar.
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                if (s_DatabaseName != null) GC.ReRegisterForFinalize(s_DatabaseName);
                if (s_DatabaseNameActiveWindow != null) GC.ReRegisterForFinalize(s_DatabaseNameActiveWindow);
                if (s_ServerName != null) GC.ReRegisterForFinalize(s_ServerName);
            }
        }
        #endregion

        #region highlight markers events
        /// <summary>
        /// Applies style marker one to the active document. The controller is looked up in
        /// _highlightControllers by matching its WindowName against ActiveDocumentFullName, and the
        /// position constant picks which of the ten markers is used. The nine handlers below differ
        /// only in that constant.
        /// </summary>
        private static void onApplyStyleMarkerOne(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            try
            {
                // List.Find returns null when no controller is registered for the active document,
                // so the call then throws a NullReferenceException, which the catch turns into an
                // error box rather than a crash.
                _highlightControllers.Find(item => item.WindowName == ActiveDocumentFullName).ApplyStyleMarker(HighlightController.STYLE_MARKER_ONE_ADORNMENT_POSITION);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Same lookup as marker one, using the position constant for marker two.
        /// </summary>
        private static void onApplyStyleMarkerTwo(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            try
            {
                _highlightControllers.Find(item => item.WindowName == ActiveDocumentFullName).ApplyStyleMarker(HighlightController.STYLE_MARKER_TWO_ADORNMENT_POSITION);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Same lookup as marker one, using the position constant for marker three.
        /// </summary>
        private static void onApplyStyleMarkerThree(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            try
            {
                _highlightControllers.Find(item => item.WindowName == ActiveDocumentFullName).ApplyStyleMarker(HighlightController.STYLE_MARKER_THREE_ADORNMENT_POSITION);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Same lookup as marker one, using the position constant for marker four.
        /// </summary>
        private static void onApplyStyleMarkerFour(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            try
            {
                _highlightControllers.Find(item => item.WindowName == ActiveDocumentFullName).ApplyStyleMarker(HighlightController.STYLE_MARKER_FOUR_ADORNMENT_POSITION);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Same lookup as marker one, using the position constant for marker five.
        /// </summary>
        private static void onApplyStyleMarkerFive(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            try
            {
                _highlightControllers.Find(item => item.WindowName == ActiveDocumentFullName).ApplyStyleMarker(HighlightController.STYLE_MARKER_FIVE_ADORNMENT_POSITION);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Same lookup as marker one, using the position constant for marker six.
        /// </summary>
        private static void onApplyStyleMarkerSix(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            try
            {
                _highlightControllers.Find(item => item.WindowName == ActiveDocumentFullName).ApplyStyleMarker(HighlightController.STYLE_MARKER_SIX_ADORNMENT_POSITION);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Same lookup as marker one, using the position constant for marker seven.
        /// </summary>
        private static void onApplyStyleMarkerSeven(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            try
            {
                _highlightControllers.Find(item => item.WindowName == ActiveDocumentFullName).ApplyStyleMarker(HighlightController.STYLE_MARKER_SEVEN_ADORNMENT_POSITION);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Same lookup as marker one, using the position constant for marker eight.
        /// </summary>
        private static void onApplyStyleMarkerEight(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            try
            {
                _highlightControllers.Find(item => item.WindowName == ActiveDocumentFullName).ApplyStyleMarker(HighlightController.STYLE_MARKER_EIGHT_ADORNMENT_POSITION);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Same lookup as marker one, using the position constant for marker nine.
        /// </summary>
        private static void onApplyStyleMarkerNine(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            try
            {
                _highlightControllers.Find(item => item.WindowName == ActiveDocumentFullName).ApplyStyleMarker(HighlightController.STYLE_MARKER_NINE_ADORNMENT_POSITION);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Same lookup as marker one, using the position constant for marker ten.
        /// </summary>
        private static void onApplyStyleMarkerTen(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            try
            {
                _highlightControllers.Find(item => item.WindowName == ActiveDocumentFullName).ApplyStyleMarker(HighlightController.STYLE_MARKER_TEN_ADORNMENT_POSITION);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Removes style marker one from the active document's controller. It is the counterpart of
        /// onApplyStyleMarkerOne, uses the same position constant and the same by-name lookup. The
        /// nine handlers below mirror their apply handlers in the same way.
        /// </summary>
        private static void onRemoveStyleMarkerOne(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            try
            {
                // As with applying, a missing controller yields null from Find and the resulting
                // exception is shown in the error box.
                _highlightControllers.Find(item => item.WindowName == ActiveDocumentFullName).RemoveStyleMarker(HighlightController.STYLE_MARKER_ONE_ADORNMENT_POSITION);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private static void onRemoveStyleMarkerTwo(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            try
            {
                _highlightControllers.Find(item => item.WindowName == ActiveDocumentFullName).RemoveStyleMarker(HighlightController.STYLE_MARKER_TWO_ADORNMENT_POSITION);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private static void onRemoveStyleMarkerThree(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            try
            {
                _highlightControllers.Find(item => item.WindowName == ActiveDocumentFullName).RemoveStyleMarker(HighlightController.STYLE_MARKER_THREE_ADORNMENT_POSITION);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private static void onRemoveStyleMarkerFour(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            try
            {
                _highlightControllers.Find(item => item.WindowName == ActiveDocumentFullName).RemoveStyleMarker(HighlightController.STYLE_MARKER_FOUR_ADORNMENT_POSITION);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private static void onRemoveStyleMarkerFive(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            try
            {
                _highlightControllers.Find(item => item.WindowName == ActiveDocumentFullName).RemoveStyleMarker(HighlightController.STYLE_MARKER_FIVE_ADORNMENT_POSITION);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private static void onRemoveStyleMarkerSix(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            try
            {
                _highlightControllers.Find(item => item.WindowName == ActiveDocumentFullName).RemoveStyleMarker(HighlightController.STYLE_MARKER_SIX_ADORNMENT_POSITION);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private static void onRemoveStyleMarkerSeven(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            try
            {
                _highlightControllers.Find(item => item.WindowName == ActiveDocumentFullName).RemoveStyleMarker(HighlightController.STYLE_MARKER_SEVEN_ADORNMENT_POSITION);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private static void onRemoveStyleMarkerEight(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            try
            {
                _highlightControllers.Find(item => item.WindowName == ActiveDocumentFullName).RemoveStyleMarker(HighlightController.STYLE_MARKER_EIGHT_ADORNMENT_POSITION);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private static void onRemoveStyleMarkerNine(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            try
            {
                _highlightControllers.Find(item => item.WindowName == ActiveDocumentFullName).RemoveStyleMarker(HighlightController.STYLE_MARKER_NINE_ADORNMENT_POSITION);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private static void onRemoveStyleMarkerTen(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            try
            {
                _highlightControllers.Find(item => item.WindowName == ActiveDocumentFullName).RemoveStyleMarker(HighlightController.STYLE_MARKER_TEN_ADORNMENT_POSITION);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Clears every style marker from the active document in one call instead of going through
        /// the ten positions; the lookup and error handling match the single-marker handlers.
        /// </summary>
        private static void onRemoveAllStyleMarkers(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            try
            {
                _highlightControllers.Find(item => item.WindowName == ActiveDocumentFullName).RemoveAllStyleMarkers();
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }


        /// <summary>
        /// Must be called when an editor window closes, so that its highlight controller is
        /// disposed and dropped from _highlightControllers. Otherwise the list keeps a stale entry
        /// under that window name, and a later document with the same full name would find the old
        /// controller first.
        /// </summary>
        public static void OnWindowClosed(string WindowName)
        {
            // Starts at -1 so that the "not found" value matches what FindIndex returns when
            // nothing matches.
            int n_Index = -1;

            try
            {
                // Only the first controller with this window name is removed; if the list held
                // duplicates under one name, the others stay registered.
                n_Index = _highlightControllers.FindIndex(item => item.WindowName == WindowName);

                // Closing a window that never had a controller is a no-op rather than an error.
                if (n_Index > -1)
                {
                    // The controller is disposed before it is removed, while it can still be
                    // reached through the list; removing it first would lose the index-based
                    // reference needed to dispose it.
                    _highlightControllers[n_Index].Dispose();
                    _highlightControllers.RemoveAt(n_Index);
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        #endregion

        #region MenuItems creators

        #region CopyPasteData
        /// <summary>
        /// Builds the "Copy/Paste Data" context menu and attaches it to the given Object Explorer
        /// node. The root holds two sub-items whose callbacks are onObjectExplorerCopyDataClick and
        /// onObjectExplorerPasteDataClick. The root object is stored in the static
        /// copyPasteDataRootMenu field, so each call replaces the previous reference.
        /// </summary>
        private static void CreateCopyPasteDataRootMenu(INodeInformation Node)
        {
            HierarchyObject h_Handler = null;

            try
            {
                // The Name given here is the same string later used as the child key in AddChild;
                // the root icon comes from the embedded resource, converted to a bitmap.
                copyPasteDataRootMenu = new RootMenu
                {
                    Name = "RootMenuCopyPasteData",
                    Caption = "Copy/Paste Data",
                    ToolTip = "Copy and Paste data and table structure.",
                    Icon = Properties.Resources.MMIcon.ToBitmap()
                };

                // Sub-item icons are looked up by file path under Constants.TemporaryPath, not
                // taken from embedded resources, so the image is found only if that file exists
                // there. The method group passed last must have the five-string signature (server,
                // database, schema, table, connection string) that the click handlers below use.
                copyPasteDataRootMenu.AddSubMenu("CopyDataMenu",
                                                 "Copy Data and Table Structure",
                                                 Path.Combine(Constants.TemporaryPath, "DBCopyIcon.png"),
                                                 "Copy data and table structure.",
                                                 onObjectExplorerCopyDataClick);

                copyPasteDataRootMenu.AddSubMenu("PasteDataMenu",
                                                 "Paste Data and Table Structure",
                                                 Path.Combine(Constants.TemporaryPath, "DBPasteIcon.png"),
                                                 "Paste Data and Table Structure.",
                                                 onObjectExplorerPasteDataClick);

                // The node's IMenuHandler service is cast to HierarchyObject so that AddChild can
                // be called on it; if the service is some other type the cast throws and the error
                // box reports it.
                h_Handler = (HierarchyObject)Node.GetService(typeof(IMenuHandler));
                // Registers the built root under its key, which makes the menu appear on this
                // node's context menu.
                h_Handler.AddChild("RootMenuCopyPasteData", copyPasteDataRootMenu);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        #endregion

        #region FullRoot
        /// <summary>
        /// Builds the full context menu for a node: table information, CRUD generation, copy data
        /// and paste data. It follows the same steps as CreateCopyPasteDataRootMenu, but uses a
        /// different root key and stores the result in the static fullRootMenu field.
        /// </summary>
        private static void CreateFullRootMenu(INodeInformation Node)
        {
            HierarchyObject h_Handler = null;

            try
            {
                // The root Name and the AddChild key below are the same literal; change both
                // together.
                fullRootMenu = new RootMenu
                {
                    Name = "RootMenuMireRex",
                    Caption = "MireRex - SSMS Tools",
                    ToolTip = "MireRex - Tools for SQL Server Management Studio.",
                    Icon = Properties.Resources.MMIcon.ToBitmap()
                };

                // The tooltip's example 'Person.Address' shows the schema.table form of the
                // selected node, which reaches the handler as separate Schema and Table arguments.
                fullRootMenu.AddSubMenu("TableInformationMenu",
                                        "Table Information",
                                        Path.Combine(Constants.TemporaryPath, "Button_Info_icon.png"),
                                        "Get all information related to the table, based in the selected table\r\n i.e.: 'Person.Address'.",
                                        onObjectExplorerGenerateTableInformationClick);

                // CRUD sub-item; its callback opens the generator form, which can update the
                // shared _crudConditions.
                fullRootMenu.AddSubMenu("CRUDMenu",
                                        "Generate CRUD",
                                        Path.Combine(Constants.TemporaryPath, "ScriptIcon.png"),
                                        "Generates CRUD of the table, based in the selected table\r\n i.e.: 'Person.Address'.",
                                        onObjectExplorerGenerateCRUDClick);

                // The copy and paste entries reuse the same callbacks and icon files as the
                // copy/paste-only menu, so both menus behave the same.
                fullRootMenu.AddSubMenu("CopyDataMenu",
                                        "Copy Data and Table Structure",
                                        Path.Combine(Constants.TemporaryPath, "DBCopyIcon.png"),
                                        "Copy data and table structure.",
                                        onObjectExplorerCopyDataClick);

                fullRootMenu.AddSubMenu("PasteDataMenu",
                                        "Paste Data and Table Structure",
                                        Path.Combine(Constants.TemporaryPath, "DBPasteIcon.png"),
                                        "Paste Data and Table Structure.",
                                        onObjectExplorerPasteDataClick);

                // Same service lookup and cast as in the copy/paste menu builder.
                h_Handler = (HierarchyObject)Node.GetService(typeof(IMenuHandler));
                h_Handler.AddChild("RootMenuMireRex", fullRootMenu);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        #endregion

        #region TableInformation
        /// <summary>
        /// Object Explorer callback that opens the table information window for the selected table.
        /// The form gets the connection string, schema and table, plus eight SQL text resources for
        /// the table itself, its columns, primary key, foreign keys, check constraints, indexes,
        /// index columns and triggers.
        /// </summary>
        public static void onObjectExplorerGenerateTableInformationClick(string Server, string Database, string Schema, string Table, string ConnectionString)
        {
            frmTableInformation f_TableInformation = null;

            try
            {
                // A new form is created on each click, so each invocation opens its own window.
                f_TableInformation = new frmTableInformation();
                // The resource arguments are matched by position, so their order has to follow
                // StartWindow's parameter list.
                f_TableInformation.StartWindow(_package, Properties.Resources.MMIcon,
                                               ConnectionString, Schema, Table,
                                               Properties.Resources.MainTableInformation,
                                               Properties.Resources.TableInformationColumns,
                                               Properties.Resources.TableInformationPrimaryKey,
                                               Properties.Resources.TableInformationForeignKeys,
                                               Properties.Resources.TableInformationCheckConstraints,
                                               Properties.Resources.TableInformationIndexes,
                                               Properties.Resources.TableInformationIndexesColumns,
                                               Properties.Resources.TableInformationTriggers);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        #endregion

        #region CRUD
        /// <summary>
        /// Object Explorer callback that opens the CRUD generator for the selected table and
        /// forwards each generated file to OnCRUDGenerated.
        /// </summary>
        public static void onObjectExplorerGenerateCRUDClick(string Server, string Database, string Schema, string Table, string ConnectionString)
        {
            frmCRUDCreation f_CRUD = null;

            try
            {
                // _crudConditions and Constants.DEFAULT_HEADER are passed by ref, so the form can
                // assign new values to those shared static fields, and those values carry over to
                // the next time the form is opened. The remaining resources are the SQL text the
                // form uses for columns, schemas and types.
                f_CRUD = new frmCRUDCreation(ref _crudConditions,
                                             ref Constants.DEFAULT_HEADER,
                                             ConnectionString,
                                             Schema,
                                             Table,
                                             Properties.Resources.CRUDColumns,
                                             Properties.Resources.Schemas,
                                             Properties.Resources.Types);
                // The handler is attached before StartWindow, so a file produced while the window
                // is in use reaches OnCRUDGenerated. Each click subscribes on a fresh form
                // instance, so handlers do not pile up on one object.
                f_CRUD.FileGenerated += OnCRUDGenerated;
                // The form is opened inside the host through the package, with the shared icon.
                f_CRUD.StartWindow(_package, Properties.Resources.MMIcon);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        #endregion

        #region CopyData
        /// <summary>
        /// Object Explorer callback that opens the copy-data window for the selected table. It
        /// receives the database, schema and table directly from the node, together with the SQL
        /// resources the form uses to read assemblies, types, tables, indexes, keys, columns,
        /// function dependencies and check constraints.
        /// </summary>
        public static void onObjectExplorerCopyDataClick(string Server, string Database, string Schema, string Table, string ConnectionString)
        {
            frmCopyData f_CopyData = null;

            try
            {
                // Thirteen SQL resources follow the connection and object names, in the exact
                // order the frmCopyData constructor expects; reordering them would hand the form
                // the wrong script.
                f_CopyData = new frmCopyData(Properties.Resources.MMIcon,
                                             ConnectionString,
                                             Database,
                                             Schema,
                                             Table,
                                             Properties.Resources.Schemas,
                                             Properties.Resources.Types,
                                             Properties.Resources.CopyAssemblies,
                                             Properties.Resources.CopyDataTypeAssembly,
                                             Properties.Resources.CopyTables,
                                             Properties.Resources.CopyIndexes,
                                             Properties.Resources.CopyForeignKeys,
                                             Properties.Resources.CopyTablesColumns,
                                             Properties.Resources.CopyIndexesColumns,
                                             Properties.Resources.CopyForeignKeysColumns,
                                             Properties.Resources.CopyPrimaryKey,
                                             Properties.Resources.CopyTableFunctionDependencies,
                                             Properties.Resources.CopyCheckConstraints);
                // The form object is local, so the window's lifetime is up to the form and the
                // host shell, not this class.
                f_CopyData.StartWindow(_package, Properties.Resources.MMIcon);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        #endregion

        #region PasteData
        /// <summary>
        /// Object Explorer version of the paste command. Unlike onClickCopyPastePaste, it takes the
        /// server and database straight from the selected node, without parsing a window caption or
        /// connection string.
        /// </summary>
        public static void onObjectExplorerPasteDataClick(string Server, string Database, string Schema, string Table, string ConnectionString)
        {
            frmPasteData f_PasteData = null;

            try
            {
                // The resource list matches the one used by the editor paste handler, so both
                // entry points run the same paste scripts.
                f_PasteData = new frmPasteData(Properties.Resources.MMIcon,
                                               ConnectionString,
                                               Server,
                                               Database,
                                               Properties.Resources.PasteCollationDiscovery,
                                               Properties.Resources.PasteCreatePrimaryKeyScript,
                                               Properties.Resources.PasteCreateAssembly,
                                               Properties.Resources.PasteTableOrderDiscovery,
                                               Properties.Resources.PasteCreateForeignKeyScript,
                                               Properties.Resources.PasteCreateIndexScript,
                                               Properties.Resources.PasteCheckForeignKeyTables,
                                               Properties.Resources.PasteCheckForeignKeyColumns,
                                               Properties.Resources.PasteCreateCheckContraintScript);
                // Opened inside the host with the shared icon; any constructor or startup failure
                // is caught below and shown in the error box.
                f_PasteData.StartWindow(_package, Properties.Resources.MMIcon);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        #endregion

        #endregion
    }
}
