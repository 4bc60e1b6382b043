/*
 * Keeps SQL document tabs colored to match the connection they show. OnWindowActivated and
 * OnWindowCreated filter DTE windows by ObjectKind and caption and pass them to Colorize. Colorize
 * resolves the window's View, turns its caption into server, database and user, picks the most
 * specific WindowCondition, and has a TabColorizer paint or reset the tab. It also registers each
 * file in _tabTitles, keyed by a hash of its full path. A background thread polls captions every
 * two seconds and, when one changes, raises TabTitle.TextChange on the window's dispatcher, which
 * leads through OnTextChange back to Colorize.
 */
using System;
using System.Collections.Generic;
using Microsoft.VisualStudio.Platform.WindowManagement.DTE;
using Microsoft.VisualStudio.PlatformUI.Shell;
using System.Threading;
using Thread = System.Threading.Thread;
using System.Reflection;
using EnvDTE80;
using EnvDTE;
using Microsoft.VisualStudio.Shell;
using System.ComponentModel.Design;

using MireRex.SSMSTools2019.Menus;
using MireRex.SSMSTools2019.SaveFiles;

namespace MireRex.SSMSTools2019.Tabs
{
    public partial class TabController
    {
        /// <summary>
        /// DTE root object; its Windows collection is enumerated by the handlers and by the polling
        /// thread.
        /// </summary>
        private DTE2 _applicationObject = null;
        private WindowEvents _windowEvents = null;
        /// <summary>
        /// Rule set held by reference from the caller; GetCondition searches its Conditions list on
        /// every recolor, so changes to that list take effect on the next recolor.
        /// </summary>
        private WindowConditions _windowConditions = null;
        private Microsoft.VisualStudio.Shell.Package _package = null;

        /// <summary>
        /// One TabTitle per path hash. CreateEvent appends to it and the polling thread reads it;
        /// no code here removes entries.
        /// </summary>
        private List<TabTitle> _tabTitles = null;

        private Thread _eventThread = null;
        /// <summary>
        /// Only windows whose ObjectKind equals this string exactly are colored or polled.
        /// </summary>
        private string _windowTypeID = "{8E7B96A8-E33D-11D0-A6D5-00C04FB67F6A}";
        /// <summary>
        /// Ensures OnTextChange is attached to the static TabTitle.TextChange only once for this
        /// controller.
        /// </summary>
        private bool _thradEventMapped = false;

        public TabController(ref DTE2 ApplicationObject, ref WindowConditions WindowConditions, Microsoft.VisualStudio.Shell.Package Package)
        {
            _applicationObject = ApplicationObject;
            _package = Package;

            _windowConditions = WindowConditions;

            _tabTitles = new List<TabTitle>();

            // _tabTitles is created above, before the thread starts, because the poll reads it
            // right away.
            _eventThread = new Thread(TextChangedTread);
            _eventThread.Name = "TextChangedTread";
            _eventThread.IsBackground = true;
            _eventThread.Start();

            MapEvents();
        }

        private IServiceProvider ServiceProvider
        {
            get
            {
                return Microsoft.SqlServer.Management.UI.VSIntegration.ServiceCache.ServiceProvider;
            }
        }


        private void OnWindowActivated(EnvDTE.Window GotFocus, EnvDTE.Window LostFocus)
        {
            try
            {
                if (GotFocus.ObjectKind == _windowTypeID)
                {
                    if (GotFocus.Caption.Contains(".sql"))
                    {
                        // A caption must contain ".sql" with at least five characters before its
                        // first occurrence. Example: "SQLQuery1.sql" has it at index 9 and is
                        // colored, while "Q.sql" has it at index 1 and is skipped.
                        if (GotFocus.Caption.IndexOf(".sql") > 4)
                        {
                            Colorize((WindowBase)GotFocus);
                        }
                    }
                }
            }
            catch (Exception) { }
        }



        private void OnWindowCreated(EnvDTE.Window Window)
        {
            try
            {
                if (Window.ObjectKind == _windowTypeID)
                {
                    if (Window.Caption.Contains(".sql"))
                    {
                        if (Window.Caption.IndexOf(".sql") > 4)
                        {
                            Colorize((WindowBase)Window);
                        }
                    }
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Finds the open window whose document path hashes to FileHash by scanning the 1-based DTE
        /// Windows collection, stopping at the first hit. It then recolors that window with
        /// IsByTextInput set. PreviousText and CurrentText are not read; the caption is taken from
        /// the window itself.
        /// </summary>
        private void OnTextChange(object Sender, int FileHash, string PreviousText, string CurrentText)
        {
            int windowCounter = 1;
            WindowBase window = null;

            try
            {
                while (windowCounter <= _applicationObject.Windows.Count && window == null)
                {
                    if (_applicationObject.Windows.Item(windowCounter).ObjectKind == _windowTypeID)
                    {
                        if (_applicationObject.Windows.Item(windowCounter).Document.FullName.GetHashCode() == FileHash)
                        {
                            window = (WindowBase)_applicationObject.Windows.Item(windowCounter);
                        }
                    }

                    windowCounter += 1;
                }

                if (window != null)
                {
                    if (window.ObjectKind == _windowTypeID)
                    {
                        if (window.Caption.Contains(".sql"))
                        {
                            if (window.Caption.IndexOf(".sql") > 4)
                            {
                                Colorize(window, true);
                            }
                        }
                    }
                }
            }
            catch (Exception) { }
        }



        /// <summary>
        /// Order matters here: the View comes from DockViewElement, the caption supplies server,
        /// database and user, and the chosen rule decides between painting and resetting. A null
        /// rule leads to Clean, so a tab whose connection no longer matches any rule returns to the
        /// default look. Any exception skips the remaining steps, including CreateEvent.
        /// </summary>
        private void Colorize(WindowBase Window, bool IsByTextInput = false)
        {
            System.Windows.UIElement windowElement = null;
            View theView = null;

            string currentServer = null;
            string currentDatabase = null;
            string currentUser = null;

            WindowCondition currentRule = null;

            TabColorizer tabColorizer = null;

            try
            {
                theView = (View)(Window.GetType().GetProperty("DockViewElement", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(Window, null));
                Support.DataServerFunctions.GetTabInformation(Window.Caption, out currentServer, out currentDatabase, out currentUser);
                currentRule = GetCondition(currentServer, currentDatabase, currentUser);
                
                if (currentRule != null) //We have a rule
                {
                    tabColorizer = new TabColorizer(ref theView, currentRule);
                    windowElement = tabColorizer.Colorize();
                    tabColorizer.Dispose();
                }
                else //We don't have a rule
                {
                    tabColorizer = new TabColorizer(ref theView, null);
                    windowElement = tabColorizer.Clean();
                    tabColorizer.Dispose();
                }

                // Only the activation and creation paths register the file; the poll-driven path
                // already has an entry.
                if (IsByTextInput == false)
                {
                    CreateEvent(ref Window);
                }
            }
            catch (Exception) { }
            finally
            {
                if (currentServer != null)
                { GC.ReRegisterForFinalize(currentServer); }

                if (currentDatabase != null)
                { GC.ReRegisterForFinalize(currentDatabase); }

                if (currentUser != null)
                { GC.ReRegisterForFinalize(currentUser); }
            }
        }

        /// <summary>
        /// Adds a TabTitle holding the current caption for a path hash not seen before. A hash
        /// already in the list is left alone, so its stored caption changes only through
        /// LaunchEvent.
        /// </summary>
        private void CreateEvent(ref WindowBase Window)
        {
            int hash = 0;

            try
            {
                hash = Window.Document.FullName.GetHashCode();

                if (_tabTitles.Exists(item => item.FileHash == hash) == false)
                {
                    _tabTitles.Add(new TabTitle(hash, Window.Caption));

                    if (_thradEventMapped == false)
                    {
                        TabTitle.TextChange += OnTextChange;
                        _thradEventMapped = true;
                    }
                }
            }
            catch (Exception) { }
        }


        /// <summary>
        /// The most specific match wins: all three fields, then any two, then any one. An empty
        /// field in a condition means that field is not part of the rule, and null or empty parsed
        /// values are not searched. Example: with server P, database S and user U the search tries
        /// (P,S,U), then (P,S,""), (P,"",U) and ("",S,U), then (P,"",""), ("",S,"") and ("","",U).
        /// Within each pattern, List.Find returns the first condition in list order.
        /// </summary>
        private WindowCondition GetCondition(string Server, string Database, string User)
        {
            WindowCondition returnData = null;

            try
            {
                returnData = GetConditionThree(Server, Database, User);

                if (returnData == null)
                {
                    returnData = GetConditionTwo(Server, Database, User);
                }

                if (returnData == null)
                {
                    returnData = GetConditionOne(Server, Database, User);
                }
            }
            catch (Exception)
            {
                returnData = null;
            }

            return returnData;
        }

        /// <summary>
        /// Single-field rules are tried in the order server, database, user, and the first hit ends
        /// the search.
        /// </summary>
        private WindowCondition GetConditionOne(string Server, string Database, string User)
        {
            WindowCondition searchResult = null;

            try
			{
                if (string.IsNullOrEmpty(Server) == false)
				{
                    searchResult = _windowConditions.Conditions.Find(item => item.Server == Server && item.Database == "" && item.User == "");
				}
                if (string.IsNullOrEmpty(Database) == false && searchResult == null)
                {
                    searchResult = _windowConditions.Conditions.Find(item => item.Database == Database && item.Server == "" && item.User == "");
                }
                if (string.IsNullOrEmpty(User) == false && searchResult == null)
                {
                    searchResult = _windowConditions.Conditions.Find(item => item.User == User && item.Server == "" && item.Database == "");
                }
            }
            catch (Exception)
			{
                searchResult = null;
			}

            return searchResult;
        }

        private WindowCondition GetConditionTwo(string Server, string Database, string User)
        {
            WindowCondition searchResult = null;

            try
            {
                // Each branch searches only while nothing is found, so the first match in this order wins.
                if (string.IsNullOrEmpty(Server) == false && string.IsNullOrEmpty(Database) == false && searchResult == null)
                {
                    searchResult = _windowConditions.Conditions.Find(item => item.Server == Server && item.Database == Database && item.User == "");
                }
                if (string.IsNullOrEmpty(Server) == false && string.IsNullOrEmpty(User) == false && searchResult == null)
                {
                    searchResult = _windowConditions.Conditions.Find(item => item.Server == Server && item.Database == "" && item.User == User);
                }
                if (string.IsNullOrEmpty(Database) == false && string.IsNullOrEmpty(User) == false && searchResult == null)
                {
                    searchResult = _windowConditions.Conditions.Find(item => item.Server == "" && item.Database == Database && item.User == User);
                }
            }
            catch (Exception)
            {
                searchResult = null;
            }

            return searchResult;
        }

        /// <summary>
        /// Runs only when all three parsed values are non-empty; otherwise it returns null and the
        /// two-field search follows.
        /// </summary>
        private WindowCondition GetConditionThree(string Server, string Database, string User)
        { 
            WindowCondition searchResult = null;

            try
            {
                if (string.IsNullOrEmpty(Server) == false && string.IsNullOrEmpty(Database) == false && string.IsNullOrEmpty(User) == false)
                {
                    searchResult = _windowConditions.Conditions.Find(item => item.Server == Server && item.Database == Database && item.User == User);
                }
            }
            catch (Exception)
            {
                searchResult = null;
            }

            return searchResult;
        }


        /// <summary>
        /// Polls forever, pausing two seconds between passes. Each pass compares every matching
        /// window's caption with its stored TabTitle. On a difference it runs LaunchEvent
        /// synchronously on the View's dispatcher, so the handlers recolor on the UI thread.
        /// Windows without an entry are skipped. An exception, such as a window with no View, ends
        /// that pass early, and the next pass retries.
        /// </summary>
        private void TextChangedTread()
		{
            int windowHash = 0;
            string widnowTitle = null;
            View windowView = null;

			while (true)
			{
                try
				{
                    windowHash = 0;
                    widnowTitle = null;
                    windowView = null;

                    foreach (EnvDTE.Window window in _applicationObject.Windows)
                    {
                        if (window.ObjectKind == _windowTypeID)
                        {
                            windowHash = window.Document.FullName.GetHashCode();
                            widnowTitle = window.Caption;
                            windowView = TabColorizer.GetBasicWindowView(window);

                            if (_tabTitles.Exists(item => item.FileHash == windowHash && item.IsTitleUpdated(widnowTitle)))
							{
                                // Invoke blocks this thread until the UI thread has run the
                                // lambda, so windowHash and widnowTitle still hold this window's
                                // values when the lambda reads them.
                                windowView.Dispatcher.Invoke(() =>
                                {
                                    _tabTitles.Find(item => item.FileHash == windowHash).LaunchEvent(widnowTitle);
                                });
							}
                        }
                    }
                }
                catch (Exception) { }

                Thread.Sleep(2000);
            }
		}
	}
}
