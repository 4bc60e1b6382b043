/*
 * Tracks one record per Object Explorer connection, keyed by the pair of server name and user
 * name, and each record carries three menu-done flags and a disposed flag. GetControllerIndex
 * takes a caller-owned list and a node and looks for the record whose ServerName and UserName both
 * equal the node's connection values. When none matches, it appends a new record, so a normal
 * return is always a valid index into that list. Dispose only flips IsDisposed once and leaves the
 * record in the list.
 */
using System;
using System.Collections.Generic;
using Microsoft.SqlServer.Management.UI.VSIntegration.ObjectExplorer;

namespace MireRex.SSMSTools2019.Menus.ObjectExplorer
{
    internal class ObjectExplorerMenuController
    {
        /// <summary>
        /// The flags start false and the names start null; a record created by GetControllerIndex
        /// gets both names set from the node's connection.
        /// </summary>
        private bool _isDisposed = false;
        private string _userName = null;
        private string _serverName = null;
        private bool _isTableMenuDone = false;
        private bool _isTablesMenuDone = false;
        private bool _isDatabaseMenuDone = false;

        #region **** Properties ****
        internal string UserName
        {
            get
            {
                return _userName;
            }
            set
            {
                _userName = value;
            }
        }

        internal string ServerName
        {
            get
            {
                return _serverName;
            }
            set
            {
                _serverName = value;
            }
        }

        internal bool IsTableMenuDone
        {
            get
            {
                return _isTableMenuDone;
            }
            set
            {
                _isTableMenuDone = value;
            }
        }

        internal bool IsTablesMenuDone
        {
            get
            {
                return _isTablesMenuDone;
            }
            set
            {
                _isTablesMenuDone = value;
            }
        }

        internal bool IsDatabaseMenuDone
        {
            get
            {
                return _isDatabaseMenuDone;
            }
            set
            {
                _isDatabaseMenuDone = value;
            }
        }

        internal bool IsDisposed
        {
            get
            {
                return _isDisposed;
            }
            // The private setter means only Dispose can mark a record as disposed.
            private set
            {
                _isDisposed = value;
            }
        }
        #endregion

        internal void Dispose()
        {
            // This guard makes repeat calls do nothing once IsDisposed is true.
            if(!IsDisposed)
            {
                if (_serverName != null)
                {
                    GC.ReRegisterForFinalize(_serverName);
                }
                if (_userName != null)
                {
                    GC.ReRegisterForFinalize(_userName);
                }
                GC.ReRegisterForFinalize(_isTableMenuDone);
                GC.ReRegisterForFinalize(_isTablesMenuDone);
                GC.ReRegisterForFinalize(_isDatabaseMenuDone);
                GC.ReRegisterForFinalize(this);
                IsDisposed = true;
            }
        }

        /// <summary>
        /// Determine the index of the controller controlling the treeview using the correct connection.
        /// </summary>
        internal static int GetControllerIndex(ref List<ObjectExplorerMenuController> Controllers, INodeInformation Node)
        {
            int tempControllerIndex = -1;

            try
            {
                // String == is ordinal and case-sensitive, and both parts must match; if there are
                // duplicates, FindIndex returns the first. A node whose connection has the same
                // server but a different user therefore gets its own record.
                tempControllerIndex = Controllers.FindIndex(item => item.ServerName == Node.Connection.ServerName && item.UserName == Node.Connection.UserName);
                if (tempControllerIndex == -1)
                {
                    Controllers.Add(new ObjectExplorerMenuController() { ServerName = Node.Connection.ServerName, UserName = Node.Connection.UserName });
                    // The new record is the last element, so Count - 1 is its index; with two
                    // unmatched entries already present, it returns 2.
                    tempControllerIndex = Controllers.Count - 1;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return tempControllerIndex;
        }  
    }
}
