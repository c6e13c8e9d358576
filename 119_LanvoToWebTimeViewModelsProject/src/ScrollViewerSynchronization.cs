/*
 * Keeps the scroll offsets of ScrollViewers that share a group name in step. Setting the
 * ScrollGroup attached property registers the viewer in a static name-to-set table and subscribes
 * it to ScrollChanged; clearing or changing the name unregisters it. Whenever a registered viewer
 * scrolls, its offsets are copied to every other viewer in its group. The table is shared across
 * the whole process and keeps each viewer referenced until it leaves its group.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace LanvoTo.WebTime.ViewModels.Project
{
    public class ScrollViewerSynchronization
    {
        // Attached Properties
        public static readonly DependencyProperty ScrollGroupProperty =
            DependencyProperty.RegisterAttached("ScrollGroup", typeof(string), typeof(ScrollViewerSynchronization), new UIPropertyMetadata(null, OnScrollGroupChanged));

        /// <summary>
        /// A group exists only while it has members, and a null or empty group name never enters
        /// the table.
        /// </summary>
        private static Dictionary<string, HashSet<ScrollViewer>> scrollViewers = new Dictionary<string, HashSet<ScrollViewer>>();

        public static string GetScrollGroup(DependencyObject obj)
        {
            return (string)obj.GetValue(ScrollGroupProperty);
        }

        public static void SetScrollGroup(DependencyObject obj, string value)
        {
            obj.SetValue(ScrollGroupProperty, value);
        }

        // When Scroll Group Property is Changed, Update the Lookup Table
        private static void OnScrollGroupChanged(DependencyObject d, DependencyPropertyChangedEventArgs a)
        {
            // The old name is handled before the new one, so renaming moves the viewer to the new
            // group rather than leaving it in both.
            if(d is ScrollViewer)
            {
                if (!String.IsNullOrEmpty(a.OldValue as string))
                    UnregisterScrollViewer(a.OldValue as string, d as ScrollViewer);

                if (!String.IsNullOrEmpty(a.NewValue as string))
                    RegisterScrollViewer(a.NewValue as string, d as ScrollViewer);
            }
        }

        private static void RegisterScrollViewer(string groupName, ScrollViewer scrollViewer)
        {
            HashSet<ScrollViewer> group;
            if(!scrollViewers.TryGetValue(groupName, out group))
                scrollViewers[groupName] = group = new HashSet<ScrollViewer>();

            group.Add(scrollViewer);
            // Runs once per change of group name, because the property callback fires only when
            // the value actually changes, so the handler is not attached twice.
            scrollViewer.ScrollChanged += OnScrollChanged;
        }

        private static void UnregisterScrollViewer(string groupName, ScrollViewer scrollViewer)
        {
            HashSet<ScrollViewer> group;
            if (scrollViewers.TryGetValue(groupName, out group))
            {
                group.Remove(scrollViewer);
                scrollViewer.ScrollChanged -= OnScrollChanged;

                // Remove Group if Empty
                if(group.Count == 0)
                    scrollViewers.Remove(groupName);
            }
        }

        private static void OnScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            ScrollViewer viewer = sender as ScrollViewer;
            if (viewer != null)
            {
                // Find Group
                string groupName = GetScrollGroup(viewer);
                HashSet<ScrollViewer> group;
                // The group is looked up by the viewer's current ScrollGroup value each time, not
                // captured at registration.
                if (!String.IsNullOrEmpty(groupName) && scrollViewers.TryGetValue(groupName, out group))
                {
                    // Try to sync viewers that are NOT the "sender"
                    foreach (ScrollViewer syncViewer in group)
                    {
                        if (syncViewer != viewer)
                        {   
                            // Sync Vertical Offset if Not Disabled
                            if (syncViewer.VerticalScrollBarVisibility != ScrollBarVisibility.Disabled
                                && viewer.VerticalScrollBarVisibility != ScrollBarVisibility.Disabled
                                && syncViewer.VerticalOffset != viewer.VerticalOffset)

                                syncViewer.ScrollToVerticalOffset(viewer.VerticalOffset);
                            

                            // Sync Horizontal Offset if Not Disabled
                            if (syncViewer.HorizontalScrollBarVisibility != ScrollBarVisibility.Disabled
                                && viewer.HorizontalScrollBarVisibility != ScrollBarVisibility.Disabled
                                && syncViewer.HorizontalOffset != viewer.HorizontalOffset)

                                syncViewer.ScrollToHorizontalOffset(viewer.HorizontalOffset);
                        }
                    }
                }
            }
        }
    }
}
