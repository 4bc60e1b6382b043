/*
 * Recolors one document tab in the shell's tab strip by walking the WPF visual tree around a
 * docked View. Colorize and Clean follow the same path. GetFrameworkElement reads the View's inner
 * content by reflection, GetGrid climbs from it to the enclosing Grid, and GetTabItem finds the
 * tab whose DataContext is this View. PrintRule or CleanRule then sets the background of the tab's
 * Border and the foreground of its header. Every step catches its own exceptions and hands null
 * onward, so an unexpected tree shape ends the walk and the public methods return null. Colorize
 * needs WindowRule to be set, while Clean uses WindowCondition's static brushes instead.
 */
using System;
using Microsoft.VisualStudio.PlatformUI.Shell;
using Microsoft.VisualStudio.PlatformUI.Shell.Controls;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Reflection;

using MireRex.SSMSTools2019.SaveFiles;

namespace MireRex.SSMSTools2019.Tabs
{
    internal class TabColorizer
    {
        /// <summary>
        /// The docked view whose tab is restyled; GetTabItem compares tabs against this exact
        /// reference.
        /// </summary>
        private View _view = null;
        /// <summary>
        /// Supplies the background and text brushes for Colorize; it may be null when only Clean is
        /// called, because Clean never reads it.
        /// </summary>
        private WindowCondition _windowRule = null;

        /// <summary>
        /// Guards Dispose so that its work runs only once.
        /// </summary>
        private bool _isDisposed = false;



        /// <summary>
        /// Only stores the arguments; the visual tree is not read until Colorize or Clean is
        /// called.
        /// </summary>
        internal TabColorizer(ref View View, WindowCondition WindowRule)
        {
            _view = View;
            _windowRule = WindowRule;
        }



        internal View View
        {
            get
            {
                return _view;
            }
            set
            {
                _view = value;
            }
        }

        internal WindowCondition WindowRule
		{
            get
			{
                return _windowRule;
			}
            set
			{
                _windowRule = value;
			}
		}

        internal bool IsDisposed
        {
            get
            {
                return _isDisposed;
            }
            private set
            {
                _isDisposed = value;
            }
        }



        /// <summary>
        /// Returns the header element whose foreground was set, or null when the content, the tab
        /// or the header cannot be found or something throws. The background may already have been
        /// changed when the foreground step is the one that comes back null.
        /// </summary>
        public UIElement Colorize()
        {
            UIElement returnData = null;
            FrameworkElement tabFrameworkElement = null;
            TabItem tabWindow = null;

            try
            {
                tabFrameworkElement = GetFrameworkElement();

                if (tabFrameworkElement != null)
                {
                    tabWindow = GetTabItem(tabFrameworkElement);

                    if (tabWindow != null)
                    {
                        returnData = PrintRule(ref tabWindow);
                        // Forces a layout pass from the content element so the new brushes show at
                        // once rather than at the next layout cycle.
                        tabFrameworkElement.UpdateLayout();
                    }
                }
            }
            catch (Exception)
            {
                returnData = null;
            }

            return returnData;
        }

        /// <summary>
        /// Same lookup as Colorize, but it resets the tab to WindowCondition.DefaultSQLBrush and
        /// BlackBrush, so WindowRule is never read.
        /// </summary>
        public UIElement Clean()
        {
            UIElement returnData = null;
            FrameworkElement tabFrameworkElement = null;
            TabItem tabWindow = null;

            try
            {
                tabFrameworkElement = GetFrameworkElement();

                if (tabFrameworkElement != null)
                {
                    tabWindow = GetTabItem(tabFrameworkElement);

                    if (tabWindow != null)
                    {
                        returnData = CleanRule(ref tabWindow);
                        tabFrameworkElement.UpdateLayout();
                    }
                }
            }
            catch (Exception)
            {
                returnData = null;
            }

            return returnData;
        }


        /// <summary>
        /// The background step comes first because the Border it returns is where the header search
        /// starts; a null Border skips the foreground step.
        /// </summary>
        private UIElement CleanRule(ref TabItem tiWindow)
        {
            UIElement returnData = null;
            Border tabBorder = null;

            try
            {
                tabBorder = CleanBackground(ref tiWindow);

                if (tabBorder != null)
                {
                    returnData = CleanForeground(ref tabBorder);
                }
            }
            catch (Exception)
            {
                returnData = null;
            }

            return returnData;
        }

        private Border CleanBackground(ref TabItem tiWindow)
        {
            Border returnData = null;
            object childElement = null;
            int levels = 0;
            bool parentIsBorder = true;

            try
            {
                childElement = tiWindow;

                // Descends through first children, at most three levels. By operator precedence
                // the test reads (not a Border | flag) && levels < 3, and the flag turns false for
                // good once a step's first child is not a Border. Example: TabItem, then Border A
                // whose first child is Border B, whose first child is a Grid. Step one lands on A
                // with the flag still true, step two lands on B and clears it, so B is chosen.
                while (childElement.GetType().FullName != typeof(Border).FullName | parentIsBorder == true && levels < 3)
                {
                    childElement = VisualTreeHelper.GetChild((FrameworkElement)childElement, 0);

                    if (VisualTreeHelper.GetChild((FrameworkElement)childElement, 0).GetType().FullName != typeof(Border).FullName)
                    {
                        parentIsBorder = false;
                    }

                    levels += 1;
                }

                // If the walk ended on something other than a Border after three levels, the cast
                // throws and the catch leaves the result null, so nothing is painted.
                if (childElement != null)
                {
                    returnData = (Border)childElement;
                    returnData.Background = WindowCondition.DefaultSQLBrush;
                    returnData.UpdateLayout();
                }
            }
            catch (Exception) { }

            return returnData;
        }

        /// <summary>
        /// Finds the tab header in three stages. Up to three first-child steps lead down to a
        /// DockPanel, the DockPanel's children are scanned for the first ContentPresenter, and a
        /// further descent reaches a DragUndockHeader. Types are compared by exact FullName, so
        /// subclasses do not match. Returns the header after painting it black, or null.
        /// </summary>
        private UIElement CleanForeground(ref Border tabBorder)
        {
            UIElement returnData = null;
            int count = 0;
            int childrenCount = 0;

            try
            {
                returnData = (UIElement)VisualTreeHelper.GetChild(tabBorder, 0);

                while (returnData.GetType().FullName != typeof(DockPanel).FullName && count < 3)
                {
                    returnData = (UIElement)VisualTreeHelper.GetChild(returnData, 0);
                    count += 1;
                }

                if (returnData.GetType().FullName == typeof(DockPanel).FullName)
                {
                    count = 0;
                    childrenCount = VisualTreeHelper.GetChildrenCount(returnData);

                    // Stops as soon as returnData becomes the first ContentPresenter child; if no
                    // child is one, returnData stays the DockPanel and the else branch below
                    // returns null.
                    while (returnData.GetType().FullName != typeof(ContentPresenter).FullName && count < childrenCount)
                    {
                        if (VisualTreeHelper.GetChild(returnData, count).GetType().FullName == typeof(ContentPresenter).FullName)
                        {
                            returnData = (UIElement)VisualTreeHelper.GetChild(returnData, count);
                        }

                        count += 1;
                    }

                    if (returnData.GetType().FullName == typeof(ContentPresenter).FullName)
                    {
                        childrenCount = VisualTreeHelper.GetChildrenCount(returnData);
                        count = 0;

                        // Each step replaces returnData with its own child at the current counter,
                        // so the walk goes one level deeper per step (index 0, then index 1 of
                        // that child, and so on). It is bounded by the presenter's child count, so
                        // a presenter with a single child allows only one step.
                        while (returnData.GetType().FullName != typeof(DragUndockHeader).FullName && count < childrenCount)
                        {
                            returnData = (UIElement)VisualTreeHelper.GetChild(returnData, count);
                            count += 1;
                        }

                        if (returnData.GetType().FullName == typeof(DragUndockHeader).FullName)
                        {
                            ((DragUndockHeader)returnData).Foreground = WindowCondition.BlackBrush;
                            returnData.UpdateLayout();
                        }
                        else
                        {
                            returnData = null;
                        }
                    }
                    else
                    {
                        returnData = null;
                    }
                }
            }
            catch (Exception)
            {
                returnData = null;
            }

            return returnData;
        }



        /// <summary>
        /// Reads the property named Content, public or not, from the object held in View.Content. A
        /// null View or content, or a missing property, throws inside the try and yields null.
        /// </summary>
        private FrameworkElement GetFrameworkElement()
        {
            FrameworkElement tabFrameworkElement = null;

            try
            {
                tabFrameworkElement = (FrameworkElement)View.Content.GetType().GetProperty("Content", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(View.Content, null);
            }
            catch (Exception) { }

            return tabFrameworkElement;
        }

        /// <summary>
        /// Climbs parents at most six levels until it reaches an element whose type is exactly
        /// Grid. A null parent, or one that is not a FrameworkElement, makes the walk throw, and
        /// the catch returns null.
        /// </summary>
        private Grid GetGrid(FrameworkElement TabFrameworkElement)
        {
            Grid returnData = null;
            object parentElement = null;
            int levels = 0;

            try
            {
                parentElement = TabFrameworkElement;

                while (parentElement.GetType().FullName != typeof(Grid).FullName && levels < 6)
                {
                    parentElement = VisualTreeHelper.GetParent((FrameworkElement)parentElement);
                    levels = levels + 1;
                }

                if (parentElement.GetType().FullName == typeof(Grid).FullName)
                {
                    returnData = (Grid)parentElement;
                }
            }
            catch (Exception)
            {
                returnData = null;
            }

            return returnData;
        }

        /// <summary>
        /// Expects the Grid's second child to be a DockTarget that wraps a ReorderTabPanel of
        /// GroupControlTabItem tabs; any other shape fails a cast and returns null. The tab is
        /// picked by reference equality between its DataContext and View, scanning in panel order
        /// and stopping at the first match.
        /// </summary>
        private TabItem GetTabItem(FrameworkElement TabFrameworkElement)
        {
            TabItem returnData = null;
            ReorderTabPanel reorderTabPanel = null;
            Grid rootGrid = null;
            int items = 0;

            try
            {
                rootGrid = GetGrid(TabFrameworkElement);

                if (rootGrid != null)
                {
                    reorderTabPanel = (ReorderTabPanel)((DockTarget)rootGrid.Children[1]).Child;

                    if (reorderTabPanel != null)
                    {
                        while (returnData == null && items < reorderTabPanel.Children.Count)
                        {
                            if (((GroupControlTabItem)reorderTabPanel.Children[items]).DataContext == View)
                            {
                                returnData = (GroupControlTabItem)reorderTabPanel.Children[items];
                            }

                            items = items + 1;
                        }
                    }
                }
            }
            catch (Exception)
            {
                returnData = null;
            }

            return returnData;
        }


        /// <summary>
        /// Mirrors CleanRule with the rule's brushes. With a null WindowRule both brush reads throw
        /// and are caught, so the result is null.
        /// </summary>
        private UIElement PrintRule(ref TabItem tiWindow)
        {
            UIElement returnData = null;
            Border tabBorder = null;

            try
            {
                tabBorder = PrintBackground(ref tiWindow);

                if (tabBorder != null)
                {
                    returnData = PrintForeground(ref tabBorder);
                }
            }
            catch (Exception)
            {
                returnData = null;
            }

            return returnData;
        }

        /// <summary>
        /// Uses the same Border search as CleanBackground. The Border is assigned before the brush
        /// is set, so an exception while painting still returns it.
        /// </summary>
        private Border PrintBackground(ref TabItem tiWindow)
        {
            Border returnData = null;
            object childElement = null;
            int levels = 0;
            bool parentIsBorder = true;

            try
            {
                childElement = tiWindow;

                while (childElement.GetType().FullName != typeof(Border).FullName | parentIsBorder == true && levels < 3)
                {
                    childElement = VisualTreeHelper.GetChild((FrameworkElement)childElement, 0);

                    if (VisualTreeHelper.GetChild((FrameworkElement)childElement, 0).GetType().FullName != typeof(Border).FullName)
                    {
                        parentIsBorder = false;
                    }

                    levels += 1;
                }

                if (childElement != null)
                {
                    returnData = (Border)childElement;
                    // Only the background changes here; PrintForeground applies the text brush to
                    // a descendant of this Border.
                    returnData.Background = WindowRule.BackgroundBrush;
                    returnData.UpdateLayout();
                }
            }
            catch (Exception) { }

            return returnData;
        }

        /// <summary>
        /// Uses the same three-stage search as CleanForeground and ends on the DragUndockHeader,
        /// whose Foreground takes WindowRule.TextBrush.
        /// </summary>
        private UIElement PrintForeground(ref Border tabBorder)
        {
            UIElement returnData = null;
            int count = 0;
            int childrenCount = 0;

            try
            {
                returnData = (UIElement)VisualTreeHelper.GetChild(tabBorder, 0);

                while (returnData.GetType().FullName != typeof(DockPanel).FullName && count < 3)
                {
                    returnData = (UIElement)VisualTreeHelper.GetChild(returnData, 0);
                    count += 1;
                }

                if (returnData.GetType().FullName == typeof(DockPanel).FullName)
                {
                    count = 0;
                    childrenCount = VisualTreeHelper.GetChildrenCount(returnData);

                    while (returnData.GetType().FullName != typeof(ContentPresenter).FullName && count < childrenCount)
                    {
                        if (VisualTreeHelper.GetChild(returnData, count).GetType().FullName == typeof(ContentPresenter).FullName)
                        {
                            returnData = (UIElement)VisualTreeHelper.GetChild(returnData, count);
                        }

                        count += 1;
                    }

                    if (returnData.GetType().FullName == typeof(ContentPresenter).FullName)
                    {
                        childrenCount = VisualTreeHelper.GetChildrenCount(returnData);
                        count = 0;

                        while (returnData.GetType().FullName != typeof(DragUndockHeader).FullName && count < childrenCount)
                        {
                            returnData = (UIElement)VisualTreeHelper.GetChild(returnData, count);
                            count += 1;
                        }

                        if (returnData.GetType().FullName == typeof(DragUndockHeader).FullName)
                        {
                            ((DragUndockHeader)returnData).Foreground = WindowRule.TextBrush;
                            returnData.UpdateLayout();
                        }
                        else
                        {
                            returnData = null;
                        }
                    }
                    else
                    {
                        returnData = null;
                    }
                }
            }
            catch (Exception)
            {
                returnData = null;
            }

            return returnData;
        }



        /// <summary>
        /// Marks the instance disposed on the first call, and later calls do nothing. No visual
        /// change is undone.
        /// </summary>
        internal void Dispose()
        {
            if (IsDisposed == false)
            {
                GC.ReRegisterForFinalize(this);
                IsDisposed = true;
            }
        }

        /// <summary>
        /// Reads the DockViewElement property, public or not, from the window's runtime type by
        /// reflection. Returns null if the property is missing or its value is not a View.
        /// </summary>
        internal static View GetBasicWindowView(EnvDTE.Window Window)
        {
            View returnData = null;

            try
            {    
                returnData = (View)(Window.GetType().GetProperty("DockViewElement", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(Window, null));
            }
            catch (Exception) { }

            return returnData;
        }
    }
}
