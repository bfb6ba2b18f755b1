/*
 * Finds elements in a WPF visual tree by walking VisualTreeHelper children recursively and
 * depth-first. One search collects every descendant of a given element type, optionally filtered
 * by name. The other returns the first ScrollViewer found. Neither method keeps state between
 * calls.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ValriRa.common
{
    public static class ControlHelper
    {
        /// <summary>
        /// Returns matches in depth-first order, with each child ahead of its own descendants. A
        /// null or empty name matches every element of type T. The start object itself is never
        /// tested, only its descendants.
        /// </summary>
        public static List<T> GetChildObjects<T>(DependencyObject obj, string name) where T : FrameworkElement
        {
            DependencyObject child = null;
            List<T> childList = new List<T>();

            for (int i = 0; i <= VisualTreeHelper.GetChildrenCount(obj) - 1; i++)
            {
                child = VisualTreeHelper.GetChild(obj, i);

                // A child whose type is not T is not added, but its subtree is still searched.
                if (child is T && (((T)child).Name == name | string.IsNullOrEmpty(name)))
                {
                    childList.Add((T)child);
                }
                // Descendants are searched with the same name, so the name filter applies at every
                // depth.
                childList.AddRange(GetChildObjects<T>(child, name));
            }
            return childList;
        }

        /// <summary>
        /// Tests the object itself first, then searches each child's subtree in order. The first
        /// ScrollViewer found at any depth wins, and null means the subtree holds none.
        /// </summary>
        public static ScrollViewer GetScrollViewer(DependencyObject o)
        {
            // Return the DependencyObject if it is a ScrollViewer 
            if (o is ScrollViewer)
            { return (ScrollViewer)o; }

            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(o); i++)
            {
                var child = VisualTreeHelper.GetChild(o, i);

                var result = GetScrollViewer(child);
                if (result == null)
                {
                    continue;
                }
                else
                {
                    return result;
                }
            }
            return null;
        }
    }
}
