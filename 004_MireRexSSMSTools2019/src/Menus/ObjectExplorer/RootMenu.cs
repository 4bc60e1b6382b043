/*
 * Builds a Windows Forms menu entry for the Object Explorer context menu, optionally with a
 * dropdown of submenus. Callers set Name, Caption, Icon and ToolTip and call AddSubMenu before
 * GetMenuItems, because GetMenuItems reads the submenu list at that moment to build the dropdown.
 * A root without submenus handles its own click and raises OnClickEvent with context data from the
 * inherited Parent. A root with submenus leaves clicks to each SubMenu, which reaches the same
 * Parent through its back reference. Hovering over the root reloads each submenu's image from its
 * stored icon path.
 */
#region Using Directives
using MireRex.SSMSTools2019.Support;
using Microsoft.SqlServer.Management.UI.VSIntegration.ObjectExplorer;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
#endregion

namespace MireRex.SSMSTools2019.Menus.ObjectExplorer
{
    public class RootMenu : ToolsMenuItemBase , IWinformsMenuHandler
    {
        #region Variables
        /// <summary>
        /// Matches a path of exactly three bracketed segments, for example
        /// Server[s]/Database[db]/Table[t]; a name may hold any character except a closing bracket.
        /// </summary>
        const string _regexTemplate = "^Server\\[[^\\]]*\\]/Database\\[[^\\]]*\\]/Table\\[[^\\]]*\\]$";

        string _name = null;
        string _caption = null;
        System.Drawing.Image _icon = null;
        string _toolTip = null;
        List<SubMenu> _subMenus = null;
        ToolStripMenuItem _mainManu = null;
        /// <summary>
        /// Raised only by the root's own click, which GetMenuItems hooks up only when no submenus
        /// exist.
        /// </summary>
        public event ObjectExplorerMenuClick OnClickEvent = null;
        #endregion

        #region CTOR
        public RootMenu()
        {
            // The list starts empty, so a root that never gets AddSubMenu becomes a clickable leaf
            // item.
            _subMenus = new List<SubMenu>();
        }
        #endregion

        #region Properties
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public string Caption
        {
            get { return _caption; }
            set { _caption = value; }
        }

        public System.Drawing.Image Icon
        {
            get { return _icon; }
            set { _icon = value; }
        }

        public string ToolTip
        {
            get { return _toolTip; }
            set { _toolTip = value; }
        }
        #endregion

        #region Methods
        /// <summary>
        /// The icon is loaded from IconPath before the SubMenu is stored, so a file that fails to
        /// load throws out of this method and no submenu is added; EventHandler is attached to the
        /// entry just appended.
        /// </summary>
        public void AddSubMenu(string Name , string Caption , string IconPath , string ToolTip , ObjectExplorerMenuClick EventHandler)
        {
            ToolStripMenuItem subMenu = null;
            try
            {
                subMenu = new ToolStripMenuItem(Caption);
                subMenu.Name = Name;
                subMenu.Image = System.Drawing.Image.FromFile(IconPath);
                subMenu.ImageScaling = ToolStripItemImageScaling.SizeToFit;
                subMenu.ToolTipText = ToolTip;
                _subMenus.Add(new SubMenu(subMenu , this, IconPath));
                _subMenus[_subMenus.Count - 1].OnClickEvent += EventHandler;
                
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        protected override void Invoke()
        {
            
        }

        public override object Clone()
        {
            return null;
        }

        public ToolStripItem[] GetMenuItems()
        {
            try
            {
                // Each call builds a new root item and wires MouseHover and Click again, while the
                // dropdown holds the same submenu items that AddSubMenu created.
                _mainManu = new ToolStripMenuItem(Caption);
                _mainManu.Name = Name;
                _mainManu.Image = Icon;
                _mainManu.ToolTipText = ToolTip;
                _mainManu.MouseHover += OnMouseHover;
                if(_subMenus != null)
                {
                    if(_subMenus.Count > 0)
                    {
                        foreach (SubMenu subMenu in _subMenus)
                        {
                            _mainManu.DropDownItems.Add(subMenu.MenuItem);
                        }
                    }
                    else
                    {
                        // With an empty list the root itself is the action; with submenus a root
                        // click does nothing and the dropdown items carry the handlers.
                        _mainManu.Click += OnMenuClick;
                    }
                }
                else
                {
                    _mainManu.Click += OnMenuClick;
                }
                
            }
            catch (Exception ex)
            {
                throw ex;
            }


            return new[] {_mainManu };
        }
        #endregion
        #region Events
        private void OnMenuClick(object sender , EventArgs e)
        {
            string serverName = null;
            string databaseName = null;
            string tableName = null;
            string schemaName = null;
            try
            {
                // Nothing is read from the context when no handler is subscribed.
                if( OnClickEvent != null)
                {
                    // Server, database, schema and table come from the selected node's context,
                    // and the connection string is built for that database.
                    DataServerFunctions.GetContextInformation(Parent.Context, out serverName, out databaseName,out schemaName, out tableName);
                    OnClickEvent(serverName, databaseName, schemaName, tableName , DataServerFunctions.GetConnectionString(Parent.Connection , databaseName,true ));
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

        private void OnMouseHover(object sender , EventArgs e)
        {
            try
            {
                foreach(ToolStripMenuItem item in _mainManu.DropDownItems)
                {
                    // Each item is matched to its SubMenu by Name; if none matches, Find returns
                    // null, the access throws, the empty catch ends the loop and later items keep
                    // their current image.
                    item.Image = System.Drawing.Image.FromFile(_subMenus.Find(smItem => smItem.MenuItem.Name == item.Name).IconPath);
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion
    }
}
