/*
 * Row view model for one activity-progress entry within a day; edits and removal are reported to
 * the owning day, which marks the week changed, and all rows share the week's activity selector.
 */
using System;
using System.Collections.Generic;
using M3.Presentation.ViewModel;
using System.Windows.Input;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.ViewModels;

namespace LanvoTo.WebTime.PersonalClient
{
    public class PersonalActivityProgressViewModel : ActivityProgressViewModel
    {
        ActivityProgressDayViewModel day;

        public PersonalActivityProgressViewModel(ViewModel parent, ActivityProgress progress)
            : base(parent, progress)
        {
            // The parent must be the day view model; another type throws an InvalidCastException.
            day = (ActivityProgressDayViewModel)parent;

            // Removes this row from the day's collection, then notifies so HasAny and IsChanged
            // update.
            RemoveCommand = new DelegateCommand(() => { day.Progress.Remove(this); day.OnChange(); });
        }

        public ICommand RemoveCommand { get; private set; }

        protected override void OnChange()
        {
            day.OnChange();
        }

        public bool IsEditing
        {
            get { return true; }
        }

        public override ActivitySelectorViewModel ActivitySelector
        {
            get { return day.Week.ActivitySelector; }
        }
    }
}
