/*
 * Wraps an activity record and its sub-activities as a tree of view models for display and
 * editing. The activity constructor builds the whole subtree recursively, and each child gets its
 * parent node as ParentModel; ParentActivity, FullTree and ActivityTree walk up through that link.
 * AddSubActivity grows the view-model children and the record's SubActivities array together, so
 * both trees stay matched.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using M3.Presentation.ViewModel;
using LanvoTo.WebTime.Bocif;
using M3.Presentation;
using ModelExtensions = LanvoTo.WebTime.DataModels.ModelExtensions;

namespace LanvoTo.Client.Advanced
{
    public class ProjectActivityViewModel : ViewModel
    {
        #region constructor
        /// <summary>
        /// Leaves ActivityItem and BocifActivity unset, so a caller must assign both before Name,
        /// IsReadOnly or AddSubActivity are used.
        /// </summary>
        public ProjectActivityViewModel(ViewModel parent)
            : base(parent)
        {
            _subActivities = new ObservableCollection<ProjectActivityViewModel>();
            DeleteMe = false;
        }

        public ProjectActivityViewModel(ViewModel parent, Activity activity, DateTime? regDate = null)
            : base(parent)
        {
            _subActivities = new ObservableCollection<ProjectActivityViewModel>();
            DeleteMe = false;
            if (activity.ActivityItem != null)
            {
                ActivityItem = new ActivityItemViewModel(this, activity.ActivityItem);
            }
            else
            {
                ActivityItem = new ActivityItemViewModel(this);
                ActivityItem.Name = activity.Name;
            }

            BocifActivity = activity;

            if (activity.SubActivities != null && activity.SubActivities.Any())
            {
                foreach (var item in activity.SubActivities)
                {
                    // With a registration date, a child is skipped when its item ended before that
                    // date or starts after it. Children without an ActivityItem are always kept,
                    // and the date is passed on so grandchildren are filtered the same way. The
                    // activity itself is never filtered here.
                    if (regDate != null && item.ActivityItem != null)
                    {
                        if (item.ActivityItem.EndTimeSpecified && item.ActivityItem.EndTime < regDate)
                        {
                            continue;
                        }
                        if (item.ActivityItem.StartTimeSpecified && item.ActivityItem.StartTime > regDate)
                        {
                            continue;
                        }
                    }
                    _subActivities.Add(new ProjectActivityViewModel(this, item,regDate));

                }
            }
        }
        #endregion

        #region public methods

        public void AddSubActivity(ProjectActivityViewModel subActivity)
        { 
            _subActivities.Add(subActivity);
            // Links the child record to this one as its parent before appending it. The array is
            // replaced by a new one holding the old entries plus the child, because an array
            // cannot grow.
            subActivity.BocifActivity.ParentActivity = BocifActivity;
            if (BocifActivity.SubActivities == null)
            {
                BocifActivity.SubActivities = new Activity[] { subActivity.BocifActivity };
            }
            else
            {
                List<Activity> activities = BocifActivity.SubActivities.ToList();
                activities.Add(subActivity.BocifActivity);
                BocifActivity.SubActivities = activities.ToArray();
            }
        }
        #endregion

        #region public propreties

        
        public string Name
        {
            get
            {
                return ActivityItem.Name;
            }
        }

        /// <summary>
        /// Joins names from the top down with hyphens: a root A with a child B gives "A-B" for B.
        /// </summary>
        public string FullTree
        {
            get
            {
                if (ParentActivity == null)
                {
                    return Name;
                }
                return ParentActivity.FullTree + "-" + Name;
            }
        }

        /// <summary>
        /// Unlike FullTree, the root adds nothing, so with root A, child B and grandchild C this
        /// gives "" for A and "-B-C" for C.
        /// </summary>
        public string ActivityTree
        {
            get
            {
                if (ParentActivity == null)
                {
                    return "";
                }
                else
                {
                    return ParentActivity.ActivityTree + "-" + Name;
                }
            }
        }

        public string Description
        {
            get
            {
                return ActivityItem.Description; ;
            }
        }

        public Boolean DeleteMe { get; set; }
        public ActivityItemViewModel ActivityItem { get; set; }

        private ObservableCollection<ProjectActivityViewModel> _subActivities;
        /// <summary>
        /// Returns a new collection sorted by Name on each read, so items added to the result are
        /// not kept; children must be added through AddSubActivity.
        /// </summary>
        public ObservableCollection<ProjectActivityViewModel> SubActivities
        {
            get
            {
                return new ObservableCollection<ProjectActivityViewModel>(_subActivities.OrderBy(o => o.Name));
            }
        }

        public Activity BocifActivity { get; set; }

        /// <summary>
        /// Null for top-level activities, whose parent is another kind of view model, such as
        /// ProjectStatisticsViewModel.
        /// </summary>
        public ProjectActivityViewModel ParentActivity
        {
            get
            {
                if (this.ParentModel is ProjectActivityViewModel)
                {
                    return (ProjectActivityViewModel)ParentModel;
                }
                return null;
            }
        }

        public bool IsReadOnly
        {
            get
            {
                return !BocifActivity.IsProject;
            }
        }

        #endregion

        /// <summary>
        /// Adds the description in brackets only when it is non-blank and differs from the name,
        /// e.g. Name "Dev" with Description "Development" gives "Dev (Development)".
        /// </summary>
        public override string ToString()
        {
            if (!String.IsNullOrWhiteSpace(Description) && Name != Description)
            {
                return Name + " (" + Description + ")";
            }
            return Name;
        }
    }
}
