/*
 * Loads one project by id asynchronously and shows it as an activity tree, starting at the root
 * and dated to the registration date given at construction. Refresh clears the list and queries
 * the project. Its callback copies the name, description, terminal code and root activity, then
 * adds one view model for the root. AddFirstLevelActivity appends to both the shown list and the
 * root's sub-activity array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using M3.Presentation.ViewModel;
using System.Collections.ObjectModel;

using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.DataModels;
using LanvoTo.WebTime.ViewModels;
using System.Diagnostics;

namespace LanvoTo.Client.Advanced
{
  public class ProjectCorrectionViewModel : ViewModel
  {
    private int _projectId;
    private Project _bocifProject;
    private DateTime _regDate;
    private ObservableCollection<ProjectActivityViewModel> _projectActivityViewModels; 

    public string Name { get; set; }
    public string Description { get; set; }
    public string TerminalCode { get; set; }

    public ProjectCorrectionViewModel(ViewModel parent, int projectId, DateTime regDate)
      : base(parent)
    {

      _projectActivityViewModels = new ObservableCollection<ProjectActivityViewModel>();
      _projectId = projectId;
      _regDate = regDate;

      Refresh();
    }

    private void Refresh()
    {
      ProjectActivityViewModels.Clear();

      // The id is captured as text and used for both the query and the callback.
      var queriedId = _projectId.ToString();
      DoAsyncWork<Project>(delegate
      {
        return LanvoTo.WebTime.DataModels.BocifModel.Current.Project.Get(queriedId, "activity/activityitem|activity/project");
      },
      delegate(Project p)
      {
        OnProjectLoaded(p, queriedId);
      }
      );
    }

    private void OnProjectLoaded(Project projectModel, string queriedId)
    {
      this.Name = projectModel.Name;
      this.Description = projectModel.Description;
      RootActivity = projectModel.RootActivity;
      TerminalCode = projectModel.TerminalCode;
      _bocifProject = projectModel;

      // The root becomes the only entry. Name, Description and TerminalCode are plain properties
      // and raise no change events.
      this.ProjectActivityViewModels.Add(new ProjectActivityViewModel(this, RootActivity, _regDate));
      RaisePropertyChangedEvent("ProjectActivityViewModels");
    }

    public int? Id
    {
      // Always has a value, since it wraps the constructor's integer.
      get { return _projectId; }
    }

    public ObservableCollection<ProjectActivityViewModel> ProjectActivityViewModels
    {
      get { return _projectActivityViewModels; }
    }

      public Activity RootActivity { get; private set; }

      /// <summary>
      /// Needs the project to be loaded first, because RootActivity is null until then. A null
      /// sub-activity array is treated as empty and replaced by a new array with the activity
      /// appended.
      /// </summary>
      public void AddFirstLevelActivity(ProjectActivityViewModel projectActivityViewModel)
      {
          ProjectActivityViewModels.Add(projectActivityViewModel);
          List<Activity> activities = (RootActivity.SubActivities ?? Enumerable.Empty<Activity>()).ToList();
          activities.Add(projectActivityViewModel.BocifActivity);
          RootActivity.SubActivities = activities.ToArray();
      }
  }
}
