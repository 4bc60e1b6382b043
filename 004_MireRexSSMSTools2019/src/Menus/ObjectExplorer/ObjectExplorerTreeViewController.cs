#region Using Directives
using MireRex.SSMSTools2019.Support;
using Microsoft.SqlServer.Management.UI.VSIntegration.ObjectExplorer;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
#endregion

namespace MireRex.SSMSTools2019.Menus.ObjectExplorer
{
    /// <summary>
    /// Tracks the Object Explorer tree and, on a background thread, drops menu controllers whose
    /// root server node has been removed.
    /// </summary>
    class ObjectExplorerTreeViewController
    {

        #region Variables

        /// <summary>
        /// Variable isDisposed to trakc if Dispose method is called.
        /// </summary>
        bool _isDisposed = false;
        /// <summary>
        /// Managed Object Explorer Treeview
        /// </summary>
        System.Windows.Forms.TreeView _objectExplorerTreeView = null;
        /// <summary>
        /// Shared with the caller by reference, so removals made by the watcher thread are seen by
        /// whoever passed the list in.
        /// </summary>
        List<ObjectExplorerMenuController> _menuControler = null;
        /// <summary>
        /// Thread that removes controllers of disconnected nodes
        /// </summary>
        Thread _thrNodeControl = null;

        #endregion

        #region Properties

        internal bool IsDisposed
        {
            get { return _isDisposed; }
            private set { _isDisposed = value; }
        }

        #endregion

        /// <summary>
        /// Cleanup Controller History
        /// </summary>
        internal void Dispose()
        {
            if (!IsDisposed)
            {
                //Kill Thread
                try
                {
                    if (_thrNodeControl != null)
                    {
                        _thrNodeControl.Abort();
                    }
                }
                catch (Exception)
                {
                }
  
                GC.ReRegisterForFinalize(this);
                IsDisposed = true;
            }
        }

        /// <summary>
        ///  Starts watching the Object Explorer Treeview
        /// </summary>
        /// <param name="ObjectExplorerService"></param>
        /// <param name="MenuController"></param>
        internal void StartController(ref IObjectExplorerService ObjectExplorerService, ref List<ObjectExplorerMenuController> MenuController )
        {
            // Only the first call takes effect; later calls keep the first tree, list and thread.
            if( _objectExplorerTreeView == null)
            {
                _menuControler = MenuController;
                //Get Treeview of Object Explorer
                GetTreeView(ref ObjectExplorerService);
                //enable removal of controllers of disconnected nodes
                _thrNodeControl = new Thread(NodeRemovedEventController);
                _thrNodeControl.IsBackground = true;
                _thrNodeControl.Name = "NodeRemovedEventControllerThread";
                _thrNodeControl.Start();
            }
        }

        /// <summary>
        /// Get instance of Object Explorer Treeview via reflection
        /// </summary>
        /// <param name="ObjectExplorerService"></param>
        /// <returns></returns>
        private void GetTreeView(ref IObjectExplorerService ObjectExplorerService)
        {
            try
            {
                // The tree is read from a field named "objectExplorerTree" by reflection; if the
                // field is absent, GetField returns null and GetValue throws.
                _objectExplorerTreeView = (TreeView)ObjectExplorerService.GetType().GetField("objectExplorerTree",
                                                                    System.Reflection.BindingFlags.Public
                                                                    | System.Reflection.BindingFlags.NonPublic
                                                                    | System.Reflection.BindingFlags.Instance)
                                                     .GetValue(ObjectExplorerService);

            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        /// <summary>
        /// Polls the treeview and removes the controller of a root node that is gone (usually when user disconnects from node)
        /// </summary>
        private void NodeRemovedEventController()
        {
            int i = 0;
            bool breakloop = false;
            int o = 0;
            bool found = false;

            while(true)
            {
                //First Loop through the the controller (irst level) if we have nodes available
                i = 0;
                breakloop = false;
                // The check runs whenever there are controllers, since a controller can lose its
                // node even while other root nodes have no controller.
                if (_menuControler.Count > 0)
                {
                    while (i < _menuControler.Count && !breakloop)
                    {
                        //Second Loop through the object explorer root nodes on first level
                        o = 0;
                        found = false;
                        while (o < _objectExplorerTreeView.Nodes.Count && !found)
                        {
                            // A root node matches a controller when its text starts with the
                            // server name plus a space and ends with the user name plus ")", e.g.
                            // "SRV1 (SQL Server 13.0 - sa)" for server "SRV1" and user "sa".
                            if (_objectExplorerTreeView.Nodes[o].Text.StartsWith(_menuControler[i].ServerName + " ") &&
                            _objectExplorerTreeView.Nodes[o].Text.EndsWith(_menuControler[i].UserName + ")"))
                            {
                                found = true;
                            }
                            o++;
                        }

                        //node not found - remove item
                        if (!found)
                        {
                            // Stops at the first unmatched controller, so i still points at it for
                            // the removal below.
                            breakloop = true;
                        }
                        else
                        {
                            i++;
                        }
                    }
                    if (breakloop)
                    {
                        // At most one controller is removed per pass; with several gone, one more
                        // is removed each second.
                        _menuControler.RemoveAt(i);
                    }
                }

                // Polls once a second; the loop only ends when the thread is aborted.
                Thread.Sleep(1000);
            }
        }

    }
}
