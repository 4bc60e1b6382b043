/*
 * Wraps one dropdown item created by RootMenu.AddSubMenu together with its owning RootMenu and the
 * path of its icon. The constructor hooks the item's Click, and a click reads server, database,
 * schema and table from the context of the RootMenu's Parent. It then raises OnClickEvent with
 * those values and a connection string. RootMenu later reads IconPath on hover to reload the
 * item's image.
 */
#region Using Directives
using MireRex.SSMSTools2019.Support;
using Microsoft.SqlServer.Management.UI.VSIntegration.ObjectExplorer;
using System;
using System.Windows.Forms;
#endregion

namespace MireRex.SSMSTools2019.Menus.ObjectExplorer
{
    public class SubMenu
    {
        #region Variables
        ToolStripMenuItem _menuItem = null;
        RootMenu _parent = null;
        string _iconPath = null;
        /// <summary>
        /// Subscribed by AddSubMenu right after construction; with no subscriber a click does
        /// nothing.
        /// </summary>
        public event ObjectExplorerMenuClick OnClickEvent = null;
        #endregion

        #region CTOR
        public SubMenu(ToolStripMenuItem MenuItem,  RootMenu Parent, string IconPath)
        {
            _menuItem = MenuItem;
            _parent = Parent;
            _iconPath = IconPath;
            // Only the item passed here gets this handler; an item assigned later through the
            // MenuItem setter is not hooked.
            _menuItem.Click += OnSubMenuClick;
        }
        #endregion
        #region Properties
        public ToolStripMenuItem MenuItem
        {
            get { return _menuItem; }
            set { _menuItem = value; }
        }

        public string IconPath
        {
            get { return _iconPath; }
            set { _iconPath = value; }
        }
        #endregion


        #region Events
        private void OnSubMenuClick(object sender, EventArgs e)
        {
            string serverName = null;
            string databaseName = null;
            string tableName = null;
            string schemaName = null;

            try
            {
                if (OnClickEvent != null)
                {
                    // Context and connection come from the RootMenu's inherited Parent, so the
                    // submenu acts on the same selection as its root.
                    DataServerFunctions.GetContextInformation(_parent.Parent.Context, out serverName, out databaseName, out schemaName, out tableName);
                    // The handler gets server, database, schema, table and a connection string for
                    // that database.
                    OnClickEvent(serverName, databaseName, schemaName, tableName, DataServerFunctions.GetConnectionString(_parent.Parent.Connection, databaseName, true));
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (serverName != null)
                {
                    GC.ReRegisterForFinalize(serverName);
                }
                if (databaseName != null)
                {
                    GC.ReRegisterForFinalize(databaseName);
                }
                if (tableName != null)
                {
                    GC.ReRegisterForFinalize(tableName);
                }
                if (schemaName != null)
                {
                    GC.ReRegisterForFinalize(schemaName);
                }
            }
        }
        #endregion

    }
}
