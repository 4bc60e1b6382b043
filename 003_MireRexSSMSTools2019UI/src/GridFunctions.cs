/*
 * Hides a Grid row by setting its height to 0 and collapsing the children placed in it, and shows
 * it again by restoring both. The class holds no state: HideRow saves the row height in the
 * RowDefinition's Tag and each child's Visibility in that child's Tag, and ShowRow reads these
 * back, so ShowRow relies on an earlier HideRow. A child's Tag stays wrapped in a two-item array
 * after the row is shown again.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Serialization;

namespace MireRex.SSMSTools2019.UI
{
    public class GridFunctions
    {
        /// <summary>
        /// The height is saved only when the Tag is null, blank or zero, so hiding an already
        /// hidden row keeps the earlier height. A row that is already 0 high saves
        /// DefaultShowingHeight instead. The whole GridLength is saved, so ShowRow restores its
        /// sizing.
        /// </summary>
        public static void HideRow(ref Grid oGrid, int RowIndex, double DefaultShowingHeight = 20)
        {
            object sValue = null;
            // Example: a 30-pixel row with an empty Tag stores GridLength(30). A row already 0
            // high stores the plain double 20, which ShowRow turns into a 20-pixel row.
            if (oGrid.RowDefinitions[RowIndex].Height.Value > 0)
            {
                sValue = oGrid.RowDefinitions[RowIndex].GetValue(FrameworkElement.TagProperty);
                if (sValue == null)
                {
                    oGrid.RowDefinitions[RowIndex].SetValue(FrameworkElement.TagProperty, oGrid.RowDefinitions[RowIndex].Height);
                }
                else
                {
                    if (sValue.ToString().Trim().Length == 0)
                    {
                        oGrid.RowDefinitions[RowIndex].SetValue(FrameworkElement.TagProperty, oGrid.RowDefinitions[RowIndex].Height);
                    }
                    else
                    {
                        // A saved 0, as GridLength(0) or the number 0, is overwritten. Any other
                        // saved value is kept over the current height.
                        if (TagHeight(sValue) == 0)
                        {
                            oGrid.RowDefinitions[RowIndex].SetValue(FrameworkElement.TagProperty, oGrid.RowDefinitions[RowIndex].Height);
                        }
                    }
                }
            }
            else
            {
                sValue = oGrid.RowDefinitions[RowIndex].GetValue(FrameworkElement.TagProperty);
                if (sValue == null)
                {
                    oGrid.RowDefinitions[RowIndex].SetValue(FrameworkElement.TagProperty, DefaultShowingHeight);
                }
                else
                {
                    if (sValue.ToString().Trim().Length == 0)
                    {
                        oGrid.RowDefinitions[RowIndex].SetValue(FrameworkElement.TagProperty, DefaultShowingHeight);
                    }
                    else
                    {
                        if (TagHeight(sValue) == 0)
                        {
                            oGrid.RowDefinitions[RowIndex].SetValue(FrameworkElement.TagProperty, DefaultShowingHeight);
                        }
                    }
                }
            }
            // This is read before the next line sets the height to 0, so it tells whether the row
            // was already hidden. The loop needs it so that a child's Collapsed state is not
            // stored as its visibility.
            bool bWasHidden = oGrid.RowDefinitions[RowIndex].Height.Value == 0;
            oGrid.RowDefinitions[RowIndex].Height = new GridLength(0);
            // ToList takes a snapshot, and only children whose Grid.Row equals RowIndex are
            // changed. Every child must be a FrameworkElement, or Cast throws.
            foreach (FrameworkElement oElement in oGrid.Children.Cast<FrameworkElement>().ToList().FindAll(item => Grid.GetRow(item) == RowIndex))
            {
                // An element's Tag becomes { original Tag, Visibility }, and an existing object[]
                // is taken to be that pair. A second HideRow keeps the saved visibility.
                if (oElement.Tag == null)
                {
                    oElement.Tag = new object[] { null, oElement.Visibility };
                }
                else
                {
                    if (oElement.Tag.GetType() != typeof(object[]))
                    {
                        oElement.Tag = new object[] { oElement.Tag, oElement.Visibility };
                    }
                    else
                    {
                        if (!bWasHidden)
                        {
                            ((object[])oElement.Tag)[1] = oElement.Visibility;
                        }
                    }
                }
                oElement.Visibility = Visibility.Collapsed;
            }
        }

        private static double TagHeight(object oValue)
        {
            return oValue is GridLength ? ((GridLength)oValue).Value : Convert.ToDouble(oValue);
        }

        public static void ShowRow(ref Grid oGrid, int RowIndex, bool ForceVisibility = false)
        {
            object oTag = oGrid.RowDefinitions[RowIndex].GetValue(FrameworkElement.TagProperty);
            // A GridLength Tag comes back with its unit, Star and Auto included. A number such as
            // 20 becomes 20 pixels, and a null Tag converts to 0, which leaves the row 0 high.
            GridLength OrgHeigh = oTag is GridLength ? (GridLength)oTag : new GridLength(Convert.ToDouble(oTag));

            oGrid.RowDefinitions[RowIndex].Height = OrgHeigh;

            foreach (FrameworkElement oElement in oGrid.Children.Cast<FrameworkElement>().ToList().FindAll(item => Grid.GetRow(item) == RowIndex))
            {
                try
                {
                    if (!ForceVisibility)
                    {
                        // Slot 1 holds the visibility HideRow saved. A null Tag or a Tag that is
                        // not an array throws here, and the empty catch leaves that child as it
                        // is.
                        oElement.Visibility = (Visibility)((object[])oElement.Tag)[1];
                    }
                    else
                    {
                        oElement.Visibility = Visibility.Visible;
                    }
                }
                catch (Exception) { }

            }
        }
    }
}
