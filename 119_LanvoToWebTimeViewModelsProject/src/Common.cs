/*
 * Declares shared contracts. IBoundBinding lets InputBindingsSetter turn a template binding into a
 * concrete one for a given element. The other types describe timed items and project-owned items,
 * plus a scroll event whose arguments carry no data.
 */
using System;
using System.Windows;
using System.Windows.Input;
using M3.Presentation.ViewModel;

namespace LanvoTo.WebTime.ViewModels.Project
{
    public interface IBoundBinding
    {
        InputBinding Bind(FrameworkElement element);
    }

    public interface ITimelineItem 
    { 
        DateTime Start { get; }
        DateTime End { get; }
    }
    public interface IProjectItem 
    { 
        ProjectViewModel Project { get; set; }
        string ProjectItemType { get; }
    }

    public delegate void ScrollDeltaEventHandler(object sender, ScrollDeltaEventArgs e);

    /// <summary>
    /// The arguments of a ScrollDeltaEventHandler.
    /// </summary>
    public class ScrollDeltaEventArgs : EventArgs
    {
    }
}
