/*
 * Backs one editable activity-progress row in the organization project correction view, letting a
 * user move a registration to another project and activity, change its end time, or enter
 * automatic-creation names. Construction copies the stored end time into local fields and, via
 * OnCreated, rebuilds the project and activity selection from the progress item, either as up to
 * four level combo boxes or as an activity tree. The tree and the combo boxes are kept mutually
 * exclusive. GetProgress writes the current selection back into the shared progress object, and
 * OnSaveRegistration then creates or updates it asynchronously. Both constructors require the
 * parent to be an OrganizationProjectCorrectionViewModel, since they and several properties cast
 * to it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using PRITANEX.Help;
using System.Xml;
using LanvoTo.WebTime;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.DataModels;
using LanvoTo.WebTime.ViewModels;
using PRITANEX.Collections;
using System.Windows;
using M3.Presentation.ViewModel;

namespace LanvoTo.Client.Advanced
{
	public class CorrectionActivityProgressViewModel : ActivityProgressViewModel
	{
		/// <summary>
		/// Raises IsEmpty only when the value actually changes; nothing in this class sets it.
		/// </summary>
		private bool _isEmpty = false;

		/// <summary>
		/// Local copy of the progress end flag and time, edited by the end-date fields. It goes
		/// into progress only in OnSaveRegistration, and is reset from progress when the row is
		/// deselected with UseLocal set.
		/// </summary>
		private bool _localEndTimeSpecified;

		private DateTime _localEndTime;

		private bool _showActivityTree;

		private bool _showComboBoxLevel1;

		private bool _showComboBoxLevel2;

		private bool _showComboBoxLevel3;

		private bool _showComboBoxLevel4;

		
		/// <summary>
		/// Names typed for automatic project creation. They are read in GetProgress as a chain that
		/// stops at the first blank name.
		/// </summary>
		private string _autoProjectName;

		private string _autoActivityName1;

		private string _autoActivityName2;

		private string _autoActivityName3;

		private string _autoActivityName4;

		private bool _isTransaction;

		private bool _isRegistration;

		private bool _isUnitRegistration;

		private int _unitAmount;

		private int _secondUnitAmount;

		/// <summary>
		/// Set only when the user picks an activity in the tree; GetProgress uses the tree
		/// selection only after this is set.
		/// </summary>
		private bool _isActivityUpdated=false;

		private ProjectActivityViewModel _selectedActivityLocal;

		/// <summary>
		/// Set when OnCreated cannot find a stored level item among the date-filtered items.
		/// Together with _loadedLevels, it stops GetProgress from rebuilding the item from combo
		/// boxes the user never changed.
		/// </summary>
		private bool _storedLevelMissing;

		private ActivityItemViewModel[] _loadedLevels;


		/// <summary>
		/// Takes settings explicitly, so CreateDefault can build a row for a new progress; the
		/// period end still comes from the parent.
		/// </summary>
		public CorrectionActivityProgressViewModel (M3.Presentation.ViewModel.ViewModel parent, ProjectSettingsViewModel settings, ActivityProgress progress)
			: base (parent, settings, progress, ((OrganizationProjectCorrectionViewModel)parent).ViewPeriodEnd)
		{
			// The end is copied before OnCreated so that later edits stay local until saved.
			this._localEndTimeSpecified = progress.EndSpecified;
			this._localEndTime = progress.End;

			this.SaveRegistrationCommand = new DelegateCommand(OnSaveRegistration);
			this.SelectProjectCommand = new DelegateCommand<ProjectListViewModel>(OnSelectProjectCommand);
			this.SelectProjectActivityCommand = new DelegateCommand<ProjectActivityViewModel>(OnSelectProjectActivityCommand);

			// Both selectors start hidden; OnCreated or a command turns one of them on.
			SetActivityComboBoxesVisibility(false);
			SetActivityTreeVisability(false);

			this.OnCreated();
		}

		/// <summary>
		/// Used by Clone; takes project settings from the parent instead of an argument.
		/// </summary>
		public CorrectionActivityProgressViewModel(M3.Presentation.ViewModel.ViewModel parent, ActivityProgress progress) 
			: base(parent, ((OrganizationProjectCorrectionViewModel)parent).ProjectSettings, progress, ((OrganizationProjectCorrectionViewModel)parent).ViewPeriodEnd)
		{
			this._localEndTimeSpecified = progress.EndSpecified;
			this._localEndTime = progress.End;

			this.SaveRegistrationCommand = new DelegateCommand(OnSaveRegistration);
			this.SelectProjectCommand = new DelegateCommand<ProjectListViewModel>(OnSelectProjectCommand);
			this.SelectProjectActivityCommand = new DelegateCommand<ProjectActivityViewModel>(OnSelectProjectActivityCommand);			

			SetActivityComboBoxesVisibility(false);
			SetActivityTreeVisability(false);

			this.OnCreated();
		}

		/// <summary>
		/// Builds a dash-separated path from the top non-project ancestor down to the given
		/// activity, stopping at the project. For example, project P &gt; A &gt; B with B passed in
		/// returns "-A-B", which OnCreated trims to "A-B". A null activity or a project returns an
		/// empty string.
		/// </summary>
		private string GetProjectTreeStartingAtLastLevel(Activity activity)
		{			
			if (activity != null && !activity.IsProject)
			{
				return GetProjectTreeStartingAtLastLevel(activity.ParentActivity)+"-"+ activity.Name;
			}
			return "";
		}

		/// <summary>
		/// Restores the editing state from the stored progress. It loads the project, selects
		/// either the level combos or a tree node, computes the display name and path, and sets the
		/// unit or transaction mode. A progress without an item only becomes editable and returns.
		/// </summary>
		private void OnCreated()
		{
			if (this.progress == null || this.progress.Item == null)
			{
				IsEditable = true;
				RaisePropertyChangedEvent("IsEditable");
				return;
			}
			else
			{
				IsEditable = true;
			}

			// Selection is restored only when the item has both a project and an activity item;
			// otherwise only the name, path and amounts below are set.
			if (((Activity)progress.Item).Project != null && ((Activity)progress.Item).ActivityItem!=null)
			{
				
				// The project's activity list is loaded for the row's date, using the stored
				// project's internal integer id.
				this.SelectedProject = new ProjectCorrectionViewModel(this, ((Activity)progress.Item).Project.Id.ToInternalInt().Value, this.Date).ProjectActivityViewModels;

				if(this.ProjectActivitiesViewModel.ShowActivityItemsLevel1)
				{
					SetActivityComboBoxesVisibility(true);
				}

				RaisePropertyChangedEvent("HasSelectedProject","SelectedProject","DontHaveSelectedProject");

				// Clears all four levels first so that levels absent from the stored ancestor
				// chain stay empty.
				this.SelectedActivityLevel1 = null;
				this.SelectedActivityLevel2 = null;
				this.SelectedActivityLevel3 = null;
				this.SelectedActivityLevel4 = null;

				// A positive level means the activity belongs to the level scheme and is shown in
				// combo boxes; otherwise it is shown as a tree node.
				if (((Activity)progress.Item).ActivityItem.LevelSpecified && ((Activity)progress.Item).ActivityItem.Level > 0)
				{
					SetActivityTreeVisability(false);
					
					Activity activity =((Activity)progress.Item);
					// Walks from the stored activity up through its ancestors until the project.
					// Each activity fills the combo slot of its own level by matching internal
					// integer ids against the items valid on the row's date.
					while(activity != null && !activity.IsProject)
					{
						int actLevel =  !((Activity)progress.Item).ActivityItem.LevelSpecified ? 0 :activity.ActivityItem.Level;
						if (actLevel == 1)
						{
							ObservableCollection<ActivityItemViewModel> level = this.ActivityItemsLevel1;
							this.SelectedActivityLevel1 = level.Where(o => o.Id.ToInternalInt().Value == activity.ActivityItem.Id.ToInternalInt().Value).FirstOrDefault();
						}
						else if (actLevel == 2)
						{
							var level = this.ActivityItemsLevel2;
							this.SelectedActivityLevel2 = level.Where(o => o.Id.ToInternalInt().Value == activity.ActivityItem.Id.ToInternalInt().Value).FirstOrDefault();
						}
						else if (actLevel == 3)
						{
							var level = this.ActivityItemsLevel3;
							this.SelectedActivityLevel3 = level.Where(o => o.Id.ToInternalInt().Value == activity.ActivityItem.Id.ToInternalInt().Value).FirstOrDefault();
						}
						else if (actLevel == 4)
						{
							var level = this.ActivityItemsLevel4;
							this.SelectedActivityLevel4 = level.Where(o => o.Id.ToInternalInt().Value == activity.ActivityItem.Id.ToInternalInt().Value).FirstOrDefault();
						}
						ActivityItemViewModel[] picked = { this.SelectedActivityLevel1, this.SelectedActivityLevel2, this.SelectedActivityLevel3, this.SelectedActivityLevel4 };
						// A level whose stored id is not among the date-filtered items leaves its
						// slot null; the flag records that the visible combos do not represent the
						// stored item.
						if (actLevel >= 1 && actLevel <= 4 && picked[actLevel - 1] == null)
							_storedLevelMissing = true;
						activity =activity.ParentActivity;
					}					
				}
				else
				{
					// Builds a view-model chain for the stored activity so the tree can show it as
					// selected.
					ProjectActivityViewModel actView = CreateProjectActivityView(((Activity)progress.Item).Project, (Activity)progress.Item);
					SelectedActivity = actView;
					SetActivityTreeVisability(true);
				}
				// Snapshot of the restored combo selections, compared in GetProgress to detect
				// whether the user changed them.
				_loadedLevels = new[] { this.SelectedActivityLevel1, this.SelectedActivityLevel2, this.SelectedActivityLevel3, this.SelectedActivityLevel4 };
				RaisePropertyChangedEvent("SelectedActivity", "SelectedActivityLevel1", "SelectedActivityLevel2", "SelectedActivityLevel3", "SelectedActivityLevel4", "ShowActivityTree");
			}
			// "n/a" is shown when the stored activity has no project.
			ProjectName = ((Activity)progress.Item).Project != null ? ((Activity)progress.Item).Project.Name : "n/a";

			ActivityPath = GetProjectTreeStartingAtLastLevel((Activity)progress.Item).TrimStart(new char[] {'-'});
		

			UnitAmount = progress.UnitAmount;
			SecondUnitAmount = progress.SecondUnitAmount;
			// A non-zero amount in either unit field marks a unit registration, which takes
			// precedence over the manual-transaction flag.
			if (progress.UnitAmount > 0 || progress.SecondUnitAmount > 0)
			{
				IsUnitRegistration = true;
			}
			else if (progress.IsManualTransaction)
			{
				IsTransaction = progress.IsManualTransaction;
				// XmlConvert parses the stored ISO 8601 duration text, for example "PT1H30M"
				// becomes 1 hour 30 minutes.
				base.TimeAmount = XmlConvert.ToTimeSpan(progress.TimeAmount);
			}

			RaisePropertyChangedEvent("IsEditable", "ProjectName", "ActivityPath");
		}

		/// <summary>
		/// Recursively wraps the activity and its non-project ancestors in ProjectActivityViewModel
		/// instances, each with its parent's view model as parent. The topmost one gets this row as
		/// parent. When the direct parent is the project, that parent is given the project if it
		/// lacks one, then wrapped.
		/// </summary>
		private ProjectActivityViewModel CreateProjectActivityView(Project project, Activity activity)
		{
			if (activity.ParentActivity != null)
			{
				if (!activity.ParentActivity.IsProject)
				{
					return new ProjectActivityViewModel(CreateProjectActivityView(project, activity.ParentActivity), activity, null);
				}
				else if (project != null)
				{
					if (activity.ParentActivity.Project == null)
						activity.ParentActivity.Project = project;

					var parentActivity = new ProjectActivityViewModel(this, activity.ParentActivity, null);
					return new ProjectActivityViewModel(parentActivity, activity, null);
				}
			}
			return new ProjectActivityViewModel(this, activity, null);
		}

		/// <summary>
		/// Creates an empty row at the given time. Codes are created only when an automatic project
		/// creation depth is configured.
		/// </summary>
		public static CorrectionActivityProgressViewModel CreateDefault(M3.Presentation.ViewModel.ViewModel parent, ProjectSettingsViewModel settings, DateTime time)
		{
			var vm = new CorrectionActivityProgressViewModel(parent, settings, new ActivityProgress() { StartOrTime = time });
			if (settings.AutomaticProjectCreationDepth.HasValue)
			{
				vm.CreateCodes();
			}
			return vm;				
		}

		/// <summary>
		/// Each level is visible only when its parent level is visible and the project enables that
		/// level. For example, with levels 1, 2 and 4 enabled but 3 disabled, only 1 and 2 show.
		/// Showing the combos hides the tree; hiding them leaves the tree as it is.
		/// </summary>
		private void SetActivityComboBoxesVisibility(bool show)
		{
			if (show)
			{
				SetActivityTreeVisability(false);
			}

			ShowComboBoxLevel1 = show && this.ProjectActivitiesViewModel.ShowActivityItemsLevel1;
			ShowComboBoxLevel2 = show && ShowComboBoxLevel1 && this.ProjectActivitiesViewModel.ShowActivityItemsLevel2;
			ShowComboBoxLevel3 = show && ShowComboBoxLevel2 && this.ProjectActivitiesViewModel.ShowActivityItemsLevel3;
			ShowComboBoxLevel4 = show && ShowComboBoxLevel3 && this.ProjectActivitiesViewModel.ShowActivityItemsLevel4;
		
		}


		/// <summary>
		/// The mutual call with SetActivityComboBoxesVisibility does not loop, because each passes
		/// false and false does not call back.
		/// </summary>
		private void SetActivityTreeVisability(bool show)
		{
			if (show)
			{
				SetActivityComboBoxesVisibility(false);
			}

			ShowActivityTree = show;
		}

		/// <summary>
		/// Hides the parent's project list, loads the chosen project for the row's date and clears
		/// every activity selection. The branches differ only in whether the level combo boxes are
		/// shown.
		/// </summary>
		private void OnSelectProjectCommand(ProjectListViewModel project)
		{
			((OrganizationProjectCorrectionViewModel)this.ParentModel).ShowProjectsList = false;
			this.SelectedProject = new ProjectCorrectionViewModel(this, project.Id.Value, Date).ProjectActivityViewModels;

			if (this.ProjectActivitiesViewModel.ShowActivityItemsLevel1)
			{
				SetActivityComboBoxesVisibility(true);
				this.SelectedActivityLevel1 = null;
				this.SelectedActivityLevel2 = null;
				this.SelectedActivityLevel3 = null;
				this.SelectedActivityLevel4 = null;
				this.SelectedActivity = null;
				RaisePropertyChangedEvent("SelectedActivity", "SelectedActivityLevel1", "SelectedActivityLevel2", "SelectedActivityLevel3", "SelectedActivityLevel4");				
			}
			else
			{				
				this.SelectedActivity = null;
				this.SelectedActivityLevel1 = null;
				this.SelectedActivityLevel2 = null;
				this.SelectedActivityLevel3 = null;
				this.SelectedActivityLevel4 = null;
				RaisePropertyChangedEvent("SelectedActivity", "SelectedActivityLevel1", "SelectedActivityLevel2", "SelectedActivityLevel3", "SelectedActivityLevel4");
			}

			RaisePropertyChangedEvent("HasSelectedProject", "SelectedProject", "DontHaveSelectedProject");
		}
		
		/// <summary>
		/// Picking from the tree clears the combo levels, so GetProgress uses the tree activity.
		/// The extra notifications refresh account-type dependent fields.
		/// </summary>
		public void OnSelectProjectActivityCommand(ProjectActivityViewModel activity)
		{
			this.SelectedActivityLevel1 = null;
			this.SelectedActivityLevel2 = null;
			this.SelectedActivityLevel3 = null;
			this.SelectedActivityLevel4 = null;
			this.SelectedActivity = activity;
			this._isActivityUpdated = true;

			SetActivityTreeVisability(true);

			RaisePropertyChangedEvent("SelectedActivity", "SelectedActivityLevel1", "SelectedActivityLevel2", "SelectedActivityLevel3", "SelectedActivityLevel4", "IsTimeAccount", "IsUnitAccount", "HasUnitOrDuration");
		}

		/// <summary>
		/// Read from the parent each time, so it reflects whatever project the parent currently has
		/// loaded.
		/// </summary>
		public ProjectActivitiesViewModel ProjectActivitiesViewModel
		{
			get
			{
				return ((OrganizationProjectCorrectionViewModel)this.ParentModel).ProjectActivitiesViewModel;
			}
		}

		public ProjectSettingsViewModel Settings
		{
			get
			{
				return settings;
			}
		}

		/// <summary>
		/// Builds a new row over the same progress reference through the constructor that reads
		/// settings from the parent.
		/// </summary>
		public CorrectionActivityProgressViewModel Clone()
		{			
			return new CorrectionActivityProgressViewModel(ParentModel, progress);
		}

		/// <summary>
		/// Writes the current selection into the progress and returns it. With automatic creation
		/// and a project name, the item becomes a path of typed names. Otherwise a tree choice and
		/// then a combo chain may replace the item. The transaction flag and unit amounts are
		/// written in both cases.
		/// </summary>
		public override ActivityProgress GetProgress()
		{
			// Example: project "X", names "A", blank, "C" gives the codes ["X", "A"], because a
			// blank name ends the chain.
			if (this.settings.AutomaticProjectCreationDepth >= 1 && this.settings.AutomaticProjectCreationDepth.HasValue && !string.IsNullOrWhiteSpace(AutoProjectName))
			{
				List<string> fillValues = new List<string>();
				fillValues.Add(AutoProjectName);

				if (!string.IsNullOrWhiteSpace(AutoActivityName1))
				{
					fillValues.Add(AutoActivityName1);

					if (!string.IsNullOrWhiteSpace(AutoActivityName2))
					{
						fillValues.Add(AutoActivityName2);

						if (!string.IsNullOrWhiteSpace(AutoActivityName3))
						{
							fillValues.Add(AutoActivityName3);

							if (!string.IsNullOrWhiteSpace(AutoActivityName4))
							{
								fillValues.Add(AutoActivityName4);
							}
						}
					}
				}
				progress.Item = new TerminalCodePath() { TerminalCodes = fillValues.ToArray() }; ;
				progress.IsManualTransaction = _isTransaction;
				progress.IsManualTransactionSpecified = true;
				if (IsUnitRegistration)
				{
					progress.UnitAmount = UnitAmount;
					progress.SecondUnitAmount = SecondUnitAmount;
					progress.UnitAmountSpecified = true;
					progress.SecondUnitAmountSpecified = true;
				}
				return progress;
			}

		

			// The tree selection replaces the item only after the user picked it; a restored tree
			// node leaves the stored item as it was.
			if (SelectedActivity != null && this._isActivityUpdated)
			{
				progress.Item = SelectedActivity.BocifActivity;
			}

			// The chain is rebuilt from the combos when level 1 is chosen. The exception is a
			// missing stored level with combos still equal, element by element, to what OnCreated
			// restored; then the stored item is kept.
			if (this.SelectedActivityLevel1 != null && this.SelectedProject.Count > 0
				&& !(_storedLevelMissing && _loadedLevels != null && _loadedLevels.SequenceEqual(new[] { this.SelectedActivityLevel1, this.SelectedActivityLevel2, this.SelectedActivityLevel3, this.SelectedActivityLevel4 })))
			{					
				// Level 1 points to the project root from the first entry of SelectedProject. Each
				// deeper level points to the one above it, and the deepest chosen level becomes
				// the item. For example, levels 1 and 2 set with 3 empty gives activity2, and
				// level 4 is ignored.
				Activity activity1 = new Activity()
				{
					ActivityItem = SelectedActivityLevel1.ConvertToActivityItem(),
					ParentActivity = new Activity() { Id = SelectedProject.First().BocifActivity.Id },
					Project = SelectedProject.First().BocifActivity.Project,				
				};
				progress.Item = activity1;

				if (this.SelectedActivityLevel2 != null)
				{
					Activity activity2 = new Activity()
					{
						ActivityItem = SelectedActivityLevel2.ConvertToActivityItem(),
						ParentActivity = activity1,
						Project = SelectedProject.First().BocifActivity.Project
					};
					progress.Item = activity2;

					if (this.SelectedActivityLevel3 != null)
					{
						Activity activity3 = new Activity()
						{
							ActivityItem = SelectedActivityLevel3.ConvertToActivityItem(),
							ParentActivity =activity2,
							Project = SelectedProject.First().BocifActivity.Project
						};
						progress.Item = activity3;

						if (this.SelectedActivityLevel4 != null)
						{
							Activity activity4 = new Activity()
							{
								ActivityItem = SelectedActivityLevel4.ConvertToActivityItem(),
								ParentActivity = activity3,
								Project = SelectedProject.First().BocifActivity.Project
							};
							progress.Item = activity4;
						}
					}
				}
			}

			progress.IsManualTransaction = _isTransaction;
			progress.IsManualTransactionSpecified = true;
			if (IsUnitRegistration)
			{
				progress.UnitAmount = UnitAmount;
				progress.SecondUnitAmount = SecondUnitAmount;
				progress.UnitAmountSpecified = true;
				progress.SecondUnitAmountSpecified = true;
			}

			return progress;
		}

		/// <summary>
		/// The local end time is applied first, then GetProgress may override the item. A progress
		/// without an id is created; an existing one is updated.
		/// </summary>
		private void OnSaveRegistration()
		{			

			this.progress.EndSpecified = _localEndTimeSpecified;
			this.progress.End = _localEndTime;
			this.progress.IsManualTransaction = _isTransaction;
			if (SelectedActivity != null)
			{
				this.progress.Item = SelectedActivity.BocifActivity;
			}
			ActivityProgress progress = this.GetProgress();			

			// A new row is created on the primary membership, then the view saves and reloads.
			if (progress.Id == null)
			{
				var parent = (OrganizationProjectCorrectionViewModel)this.ParentModel;
				// The new progress is attached to the parent's primary resource, and the parent
				// saves once creation completes.
				progress.ResourceMembership = new ResourceMembership { Id = parent._primaryResourceId.ToIdentifierArray() };
				this.DoAsyncWork(() => BocifModel.Current.ActivityProgress.Create(progress), parent.Save);
				return;
			}
			// The update is sent with the "simpleupdate" option, and the row is deselected when it
			// finishes.
			this.DoAsyncWork(() => BocifModel.Current.ActivityProgress.Update(progress, progress.Id.ToInternalIdentifier().ToString(), ViewPeriod.Always, new Dictionary<string, string> {{"simpleupdate", "true"}}), this.OnEndSave);
		}

		private void OnEndSave()
		{
			this.IsSelected = false;			
		}

		public System.Windows.Input.ICommand SaveRegistrationCommand { get; private set; }		

		public System.Windows.Input.ICommand SelectProjectCommand { get; private set; }

		public System.Windows.Input.ICommand SelectProjectActivityCommand { get; private set; }

		#region Properties
		
		public bool IsTransaction
		{
			get
			{
				return _isTransaction;
			}
			set
			{
				_isTransaction = value;
				RaisePropertyChangedEvent("IsTransaction");
			}
		}

		public bool IsRegistration
		{
			get
			{
				return _isRegistration;
			}
			set
			{
				_isRegistration = value;
				RaisePropertyChangedEvent("IsRegistration");
			}
		}

		public bool IsUnitRegistration
		{
			get
			{
				return _isUnitRegistration;
			}
			set
			{
				_isUnitRegistration = value;
				RaisePropertyChangedEvent("IsUnitRegistration");
			}
		}

		/// <summary>
		/// Transactions and unit registrations have no end date.
		/// </summary>
		public bool ShowEndDate
		{
			get
			{
				return !_isTransaction && !_isUnitRegistration;
			}
		}
		

		/// <summary>
		/// Null until a project is loaded; HasSelectedProject depends on that, and GetProgress
		/// takes the project root from its first entry.
		/// </summary>
		public ObservableCollection<ProjectActivityViewModel> SelectedProject
		{
			get;
			set;
		}

		public bool HasSelectedProject
		{
			get
			{
				return SelectedProject != null;
			}
		}

		public string ProjectName
		{
			get;
			set;
		}

		public string ActivityPath
		{
			get;
			set;
		}

		public bool IsEditable
		{
			get;
			set;
		}

		/// <summary>
		/// The search box hides as soon as an automatic project name is typed.
		/// </summary>
		public bool ShowSearchBox
		{
			get
			{
				if (this._autoProjectName!=null && this._autoProjectName.Length>0)
				{
					return false;			
				}
				return true;
			}
		}

		/// <summary>
		/// Automatic project creation is offered only for non-unit registrations.
		/// </summary>
		public bool HasAutoGenerateProject
		{
			get
			{
				return (this.settings.UseAutomaticProjectCreation && !this.IsUnitRegistration);
			}
		}

		public string AutoProjectName
		{
			get
			{				
				return _autoProjectName;
			}
			set
			{
				_autoProjectName = value;
				RaisePropertyChangedEvent("AutoProjectName","ShowSearchBox");
			}
		}

		public string AutoActivityName1
		{
			get
			{
				return _autoActivityName1;
			}
			set
			{
				_autoActivityName1 = value;
				RaisePropertyChangedEvent("AutoActivityName1");
			}
		}

		public string AutoActivityName2
		{
			get
			{
				return _autoActivityName2;
			}
			set
			{
				_autoActivityName2 = value;				
				RaisePropertyChangedEvent("AutoActivityName2");
			}
		}

		public string AutoActivityName3
		{
			get
			{
				return _autoActivityName3;
			}
			set
			{
				_autoActivityName3 = value;				
				RaisePropertyChangedEvent("AutoActivityName3");
			}
		}

		public string AutoActivityName4
		{
			get
			{
				return _autoActivityName4;
			}
			set
			{
				_autoActivityName4 = value;
				RaisePropertyChangedEvent("AutoActivityName4");
			}
		}

		/// <summary>
		/// Each activity name field needs a depth above its level number. For example, depth 3
		/// shows names 1 and 2; the project name is the first level.
		/// </summary>
		public bool ShowAutoActivityName1
		{
			get
			{
				return this.settings.AutomaticProjectCreationDepth > 1 && this.settings.AutomaticProjectCreationDepth.HasValue;
			}
		}
		public bool ShowAutoActivityName2
		{
			get
			{
				return this.settings.AutomaticProjectCreationDepth > 2 && this.settings.AutomaticProjectCreationDepth.HasValue;
			}
		}

		public bool ShowAutoActivityName3
		{
			get
			{
				return this.settings.AutomaticProjectCreationDepth > 3 && this.settings.AutomaticProjectCreationDepth.HasValue;
			}
		}

		public bool ShowAutoActivityName4
		{
			get
			{
				return this.settings.AutomaticProjectCreationDepth > 4 && this.settings.AutomaticProjectCreationDepth.HasValue;
			}
		}

		public override int UnitAmount
		{
			get
			{
				return _unitAmount;
			}
			set
			{
				_unitAmount = value;
				RaisePropertyChangedEvent("UnitAmount");
			}
		}

		public override int SecondUnitAmount
		{
			get
			{
				return _secondUnitAmount;
			}
			set
			{
				_secondUnitAmount = value;
				RaisePropertyChangedEvent("SecondUnitAmount");
			}
		}

		/// <summary>
		/// Checks the local unit field, which OnCreated fills from progress.
		/// </summary>
		public bool HasUnit
		{
			get
			{
				return _unitAmount != 0;
			}
		}
			
		public bool HasSecondUnit
		{
				get
				{
					return _secondUnitAmount != 0;
				}
			}
		

		public bool IsEmpty
		{
			get
			{

				return _isEmpty;
			}
			set
			{
				if (_isEmpty != value)
				{
					_isEmpty = value;
					RaisePropertyChangedEvent("IsEmpty");
				}
			}
		}

		/// <summary>
		/// Reads and writes progress.TimeAmount directly as ISO 8601 duration text; a missing value
		/// reads as zero. The setter requires a value.
		/// </summary>
		public override TimeSpan? DurationTimeSpan
		{
			get
			{
				return new TimeSpan?(progress.TimeAmount != null ? XmlConvert.ToTimeSpan(progress.TimeAmount) : TimeSpan.Zero);
			}
			set
			{
				progress.TimeAmount = XmlConvert.ToString(value.Value);
				RaisePropertyChangedEvent("DurationTimeSpan", "DurationDateTime");
			}
		}

		/// <summary>
		/// Encodes the duration as a DateTime after DateTime.MinValue, so 1 hour 30 minutes becomes
		/// 01:30 on the first day, for time pickers.
		/// </summary>
		public override DateTime DurationDateTime
		{
			get
			{
				return DateTime.MinValue + (DurationTimeSpan.HasValue ? DurationTimeSpan.GetValueOrDefault() : TimeSpan.Zero);
			}
			set
			{
				DurationTimeSpan = new TimeSpan?(value - DateTime.MinValue);
			}
		}

		/// <summary>
		/// Maps the tree-selected activity's account type. Unit accounts give Unit1; time gives
		/// HourOrMinute; None, any other type or no selection gives Hour.
		/// </summary>
		public override ProgressDurationType DurationType
		{
			get
			{
				if (SelectedActivity != null)
				{
					switch (SelectedActivity.BocifActivity.ActivityItem.AccountType)
					{
						case ActivityAccountType.Time:
							return ProgressDurationType.HourOrMinute;
						case ActivityAccountType.Unit:
							return ProgressDurationType.Unit1;
						case ActivityAccountType.None:
							return ProgressDurationType.Hour;
						default:
							return ProgressDurationType.Hour;
					}

				}
				else
				{
					return ProgressDurationType.Hour;
				}
			}
		}

		/// <summary>
		/// Time and None accounts count as time. Otherwise this falls back to DurationType, which
		/// is Unit1 for unit accounts and Hour with no selection, so both give false.
		/// </summary>
		public override bool IsTimeAccount
		{
			get
			{
				if (SelectedActivity != null)
				{
					if (SelectedActivity.BocifActivity.ActivityItem.AccountType == ActivityAccountType.Time || SelectedActivity.BocifActivity.ActivityItem.AccountType == ActivityAccountType.None)
					{
						return true;
					}
					else
					{
						return DurationType == ProgressDurationType.HourOrMinute;
					}
				}
				else
				{
					return DurationType == ProgressDurationType.HourOrMinute;
				}
			}
		}

		public override bool IsSelected
		{
			get
			{
				return base.IsSelected;
			}
			set
			{

				// Notifies only on a real change.
				if (base.IsSelected != value)
				{
					base.IsSelected = value;
					RaisePropertyChangedEvent("IsSelected");
					// Deselecting with UseLocal set discards unsaved local end edits by reloading
					// them from progress.
					if (UseLocal && !base.IsSelected)
					{
						_localEndTimeSpecified = this.progress.EndSpecified;
						_localEndTime = this.progress.End;
						RaisePropertyChangedEvent("HasLocalEndTime", "LocalEndDate", "LocalEndTime");
					}
				}
			}
		}

		public bool UseLocal
		{
			get;
			set;
		}

		/// <summary>
		/// Replaces only the time of day, keeping the date. For example, a local end at 17:30 set
		/// to 09:00 keeps its day and moves to 09:00.
		/// </summary>
		public TimeSpan LocalEndTime
		{
			get
			{
				return _localEndTime.TimeOfDay;
			}
			set
			{
				if (value != _localEndTime.TimeOfDay)
				{
					_localEndTime = _localEndTime.Date.Add(value);
				}
			}
		}

		/// <summary>
		/// Replaces only the date and keeps the time of day.
		/// </summary>
		public DateTime LocalEndDate
		{
			get
			{
				return _localEndTime.Date;
			}
			set
			{
				if (value != _localEndTime.Date)
				{
					_localEndTime = value.Add(_localEndTime.TimeOfDay);
				}
			}
		}

		public bool HasLocalEndTime
		{
			get
			{
				return _localEndTimeSpecified;
			}
			// Turning the end on while no end time is set defaults it to the period end, or
			// DateTime.MaxValue when there is none.
			set
			{
				_localEndTimeSpecified = value;
				if (_localEndTimeSpecified && _localEndTime == DateTime.MinValue)
				{
					_localEndTime = periodEndDate.HasValue ? periodEndDate.Value : DateTime.MaxValue;
					RaisePropertyChangedEvent("LocalEndDate", "LocalEndTime");
				}
				RaisePropertyChangedEvent("HasLocalEndTime");
			}
		}

		/// <summary>
		/// The setter raises no change event; callers raise "SelectedActivity" themselves after
		/// updating related state. The same holds for the four level properties below.
		/// </summary>
		public ProjectActivityViewModel SelectedActivity
		{
			get
			{
				return _selectedActivityLocal;
			}
			set
			{
				_selectedActivityLocal = value;				
			}
		}

		public bool ShowActivityTree
		{
			get
			{
				return _showActivityTree;
			}
			set
			{
				_showActivityTree = value;
				RaisePropertyChangedEvent("ShowActivityTree");
			}
		}

		public bool ShowComboBoxLevel1 
		{ 
			get
			{
				return _showComboBoxLevel1;
			}
			set
			{
				_showComboBoxLevel1 = value;
				RaisePropertyChangedEvent("ShowComboBoxLevel1");
			}
		}

		public bool ShowComboBoxLevel2 
		{
			get
			{
				return _showComboBoxLevel2;
			}
			set
			{
				_showComboBoxLevel2 = value;
				RaisePropertyChangedEvent("ShowComboBoxLevel2");
			}
		}

		public bool ShowComboBoxLevel3 
		{
			get
			{
				return _showComboBoxLevel3;
			}
			set
			{
				_showComboBoxLevel3 = value;
				RaisePropertyChangedEvent("ShowComboBoxLevel3");
			}
		}

		public bool ShowComboBoxLevel4 
		{
			get
			{
				return _showComboBoxLevel4;
			}
			set
			{
				_showComboBoxLevel4 = value;
				RaisePropertyChangedEvent("ShowComboBoxLevel4");
			}
		}
		
		/// <summary>
		/// Auto-properties without notification; OnCreated, the commands and the bound combo boxes
		/// set them, and GetProgress reads them.
		/// </summary>
		public ActivityItemViewModel SelectedActivityLevel1
		{
			get;
			set;
		}

		public ActivityItemViewModel SelectedActivityLevel2
		{
			get;
			set;
		}

		public ActivityItemViewModel SelectedActivityLevel3
		{
			get;
			set;
		}

		public ActivityItemViewModel SelectedActivityLevel4
		{
			get;
			set;
		}

		/// <summary>
		/// Each read builds a new collection of the items whose start and end dates include the
		/// row's date, both bounds inclusive. Later changes in the source are not reflected in a
		/// collection already returned.
		/// </summary>
		public ObservableCollection<ActivityItemViewModel> ActivityItemsLevel1
		{ get { return new ObservableCollection<ActivityItemViewModel>(this.ProjectActivitiesViewModel.ActivityItemsLevel1.Where(o => o.EndDate >= Date && o.StartDate <= Date).ToList ()); } }
		
		public ObservableCollection<ActivityItemViewModel> ActivityItemsLevel2
		{ get { return new ObservableCollection<ActivityItemViewModel>(this.ProjectActivitiesViewModel.ActivityItemsLevel2.Where(o => o.EndDate >= Date&& o.StartDate<=Date).ToList());  } }
		
		public ObservableCollection<ActivityItemViewModel> ActivityItemsLevel3
		{ get { return new ObservableCollection<ActivityItemViewModel>(this.ProjectActivitiesViewModel.ActivityItemsLevel3.Where(o => o.EndDate >= Date&& o.StartDate<=Date).ToList());  } }
		
		public ObservableCollection<ActivityItemViewModel> ActivityItemsLevel4
		{ get { return new ObservableCollection<ActivityItemViewModel>(this.ProjectActivitiesViewModel.ActivityItemsLevel4.Where(o => o.EndDate >= Date&& o.StartDate<=Date).ToList());  } }
		#endregion		
	}

}
