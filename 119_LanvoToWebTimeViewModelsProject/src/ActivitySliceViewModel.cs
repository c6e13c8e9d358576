/*
 * Describes one time span of an activity on a timeline. Start and End bound the span, Type
 * classifies it, and Resource and Activity link it to its resource and activity. Each setter
 * raises a change event only when the value differs. ActivitySliceBrushConverter reads Type, and
 * Resource.AccentColor for resource slices, to choose the fill.
 */
using M3.Presentation.ViewModel;
using System;
using System.Windows;

namespace LanvoTo.WebTime.ViewModels.Project
{
    public class ActivitySliceViewModel : ViewModel, ITimelineItem
    {
        public ActivitySliceViewModel()
        {
        }

        private DateTime start;
        public DateTime Start
        {
            get { return this.start; }
            set
            {
                if (this.start != value)
                {
                    this.start = value;
                    this.RaisePropertyChangedEvent("Start");
                }
            }
        }

        private DateTime end;
        public DateTime End
        {
            get { return this.end; }
            set
            {
                if (this.end != value)
                {
                    this.end = value;
                    this.RaisePropertyChangedEvent("End");
                }
            }
        }

        private ActivitySliceType type;
        /// <summary>
        /// Only ActivitySliceType.Resource gets a brush from the converter, and that case reads
        /// Resource, so a resource slice needs Resource set before it is drawn.
        /// </summary>
        public ActivitySliceType Type
        {
            get { return this.type; }
            set
            {
                if (this.type != value)
                {
                    this.type = value;
                    this.RaisePropertyChangedEvent("Type");
                }
            }
        }

        private ResourceViewModel resource;
        public ResourceViewModel Resource
        {
            get { return this.resource; }
            set
            {
                if (this.resource != value)
                {
                    this.resource = value;
                    this.RaisePropertyChangedEvent("Resource");
                }
            }
        }

        private ActivityViewModel activity;
        public ActivityViewModel Activity
        {
            get { return this.activity; }
            set
            {
                if (this.activity != value)
                {
                    this.activity = value;
                    this.RaisePropertyChangedEvent("Activity");
                }
            }
        }

    }
}
