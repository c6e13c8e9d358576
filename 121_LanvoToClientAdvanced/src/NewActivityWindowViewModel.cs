/*
 * Backs a window that creates or edits a project activity. It holds an editable
 * ActivityItemViewModel, an account type picked from AccountTypeViewModel entries, and a save
 * command. Either constructor fills the item, from defaults in create mode or from a copy of an
 * existing item in edit mode. That mode then fixes the button text and which service call the save
 * makes. On save the level is checked and the item is mapped to an ActivityItem with its end date
 * moved back a day. The call then runs through DoAsyncWork, whose callback refreshes the parent
 * list and closes the window.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Input;
using M3.Presentation.ViewModel;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.DataModels;
using LanvoTo.WebTime.ViewModels;

namespace LanvoTo.Client.Advanced
{
    public class NewActivityWindowViewModel : ViewModel
    {
        private ICommand _saveCommand;
        /// <summary>
        /// Window that the save callback closes once the service call has finished.
        /// </summary>
        private Window _parentWindow;
        /// <summary>
        /// Set only in the constructors. It chooses Update or Create in OnSaveCommand and the label
        /// in SaveButtonText.
        /// </summary>
        private bool _isEdit;
        private AccountTypeViewModel _accountType;

        public NewActivityWindowViewModel(ProjectActivitiesViewModel parent, Window parentWindow)
            :base(parent)
        {
            _saveCommand = new DelegateCommand(OnSaveCommand);
            // Each view model builds its own list, and AccountType must be one of its entries,
            // because SetDefaults reads index 0 and ConvertFromBocif returns an element of this
            // list.
            AccountTypes = new List<AccountTypeViewModel>(AccountTypeViewModel.GetTypes());
            _parentWindow = parentWindow;
            _isEdit = false;
            SetDefaults();
        }

        /// <summary>
        /// When editItem is null, the view model works in create mode and gets the same defaults
        /// as the create constructor.
        /// </summary>
        public NewActivityWindowViewModel(ProjectActivitiesViewModel parent, Window parentWindow, ActivityItemViewModel editItem)
            : base(parent)
        {
            _saveCommand = new DelegateCommand(OnSaveCommand);
            AccountTypes = new List<AccountTypeViewModel>(AccountTypeViewModel.GetTypes());
            _parentWindow = parentWindow;

            if (editItem != null)
            {
                // Copy of editItem, so edits in the window change this instance and not editItem.
                // The end date is moved one day forward here and one day back in OnSaveCommand, so
                // an unchanged date round-trips: day N shows as day N+1 and saves as day N.
                // DateTime.MaxValue, meaning no end, is kept as is, since AddDays(1) on it would
                // throw.
                this.ActivityItemViewModel = new ActivityItemViewModel(parent)
                {
                    Id = editItem.Id,
                    Name = editItem.Name,
                    Description = editItem.Description,
                    UseLevel = editItem.UseLevel,
                    Level = editItem.Level,
                    StartDate = editItem.StartDate,
                    EndDate = editItem.EndDate == DateTime.MaxValue ? DateTime.MaxValue : editItem.EndDate.AddDays(1),
                    ActivityCode = editItem.ActivityCode,
                    AccountType = editItem.AccountType,
                };
                // Looks the type up by Id in this view model's own list, so the selection is an
                // actual entry of AccountTypes. An unknown type falls back to the first entry.
                AccountType = AccountTypeViewModel.ConvertFromBocif(editItem.AccountType,AccountTypes);
                // The auto-property raises nothing by itself, so the replaced item is announced
                // here.
                RaisePropertyChangedEvent("ActivityItemViewModel");
                _isEdit = true;
            }
            else
            {
                SetDefaults();
            }
        }

        /// <summary>
        /// Resets to a new item that starts today and has no end (MaxValue), with levels off, level
        /// 1, and empty code and description. The item's AccountType is derived from the selected
        /// entry so that both agree.
        /// </summary>
        public void SetDefaults()
        {
            AccountType = AccountTypes[0];
            this.ActivityItemViewModel = new ActivityItemViewModel(ParentModel)
                                             {
                                                 UseLevel = false,
                                                 Level = 1,
                                                 StartDate = DateTime.Today,
                                                 EndDate = DateTime.MaxValue,
                                                 ActivityCode = "",
                                                 Description =  "",
                                                 AccountType = AccountTypeViewModel.ConvertToBocif(AccountType),
                                             };
        }

        public AccountTypeViewModel AccountType
        {
            get { return _accountType; }
            set
            {
                // With != the two values are compared by reference, because only Equals is
                // overridden. Assigning an equal but distinct instance still raises AccountType.
                if (_accountType != value)
                {
                    _accountType = value;
                    RaisePropertyChangedEvent("AccountType");
                }
            }
        }
        /// <summary>
        /// Validates, builds the service object and starts the save. An invalid level shows a
        /// message and returns with nothing sent and the window left open.
        /// </summary>
        private void OnSaveCommand()
        {
            if (this.ActivityItemViewModel.UseLevel)
            {
                // The range 1 to 4 inclusive is checked only while UseLevel is on. For example, 5
                // or 0 is rejected, but with UseLevel off any level is sent unchanged.
                if (this.ActivityItemViewModel.Level > 4 || this.ActivityItemViewModel.Level < 1)
                {
                    ViewService.GetService<IMessageBoxService>().ShowOk(this, "Välj nivå mellan 1 och 4");
                    return;
                }
                    
            }
            if (_isEdit)
            {
                // Each value field gets its Specified flag set to true so the value counts as
                // present. Id is carried over so Update targets the existing activity, and EndTime
                // undoes the day added when the window was filled.
                var activityItem = new ActivityItem()
                                       {
                                           Id = this.ActivityItemViewModel.Id,
                                           Name = this.ActivityItemViewModel.Name,
                                           Description = this.ActivityItemViewModel.Description,
                                           UseLevel = this.ActivityItemViewModel.UseLevel,
                                           UseLevelSpecified = true,
                                           Level = this.ActivityItemViewModel.Level,
                                           LevelSpecified = true,
                                           TerminalCode = this.ActivityItemViewModel.ActivityCode,
                                           StartTime = this.ActivityItemViewModel.StartDate,
                                           EndTime = (this.ActivityItemViewModel.EndDate == DateTime.MaxValue) ? DateTime.MaxValue : this.ActivityItemViewModel.EndDate.AddDays(-1),
                                           EndTimeSpecified = true,
                                           StartTimeSpecified = true,
                                           AccountType = AccountTypeViewModel.ConvertToBocif(AccountType),
                                           AccountTypeSpecified = true,
                                       };

                // Update takes the item plus its Id as text. The callback refreshes the parent
                // list, then closes the window, and the cast throws if ParentModel is not a
                // ProjectActivitiesViewModel.
                DoAsyncWork(() => BocifModel.Current.ActivityItem.Update(activityItem, activityItem.Id.ToString()),() =>
                                                 { 
                                                   ((ProjectActivitiesViewModel) ParentModel).OnRefresh(); 
                                                   _parentWindow.Close();
                    });
                ViewState.RaiseOnChanged(this, new ProjectUpdatedMessage("Activity updated"));
            }
            else
            {
                // Same mapping as the edit branch but without Id. The picked end date is likewise
                // moved back one day, while MaxValue passes through.
                var activityItem = new ActivityItem()
                                       {
                                           Name = this.ActivityItemViewModel.Name,
                                           Description = this.ActivityItemViewModel.Description,
                                           UseLevel = this.ActivityItemViewModel.UseLevel,
                                           UseLevelSpecified = true,
                                           Level = this.ActivityItemViewModel.Level,
                                           LevelSpecified = true,
                                           TerminalCode = this.ActivityItemViewModel.ActivityCode,
                                           StartTime = this.ActivityItemViewModel.StartDate,
                                           EndTime = (this.ActivityItemViewModel.EndDate == DateTime.MaxValue) ? DateTime.MaxValue : this.ActivityItemViewModel.EndDate.AddDays(-1),
                                           EndTimeSpecified = true,
                                           StartTimeSpecified = true,
                                           AccountType = AccountTypeViewModel.ConvertToBocif(AccountType),
                                           AccountTypeSpecified = true,
                                       };

                // Create path with the same completion callback as Update.
                DoAsyncWork(() => BocifModel.Current.ActivityItem.Create(activityItem),() =>
                                                 { 
                                                   ((ProjectActivitiesViewModel) ParentModel).OnRefresh(); 
                                                   _parentWindow.Close();
                                                 });
                ViewState.RaiseOnChanged(this, new ProjectUpdatedMessage("Activity created"));
            }
        }
        public ICommand SaveCommand
        {
            get { return _saveCommand; }
        }

        public ActivityItemViewModel ActivityItemViewModel { get; set; }
        public List<AccountTypeViewModel> AccountTypes { get; set;}

        /// <summary>
        /// Depends only on _isEdit, which stays fixed after construction, so no change event is
        /// raised for this label.
        /// </summary>
        public string SaveButtonText
        {
            get
            {
                if (!_isEdit)
                {
                    return "Lägg till";
                }
                else
                {
                    return "Spara";
                }
            }
        }
    }

    /// <summary>
    /// List entry for an account type. Name drives ConvertToBocif, LocalizationKey gives the
    /// display text, and the private Id drives equality, hashing and ConvertFromBocif.
    /// </summary>
    public class AccountTypeViewModel
    {

        /// <summary>
        /// Yields only the Time entry, so AccountTypes has one element and index 0 in SetDefaults
        /// is that entry.
        /// </summary>
        public static IEnumerable<AccountTypeViewModel> GetTypes()
        {
            yield return new AccountTypeViewModel() { Name = "Time", LocalizationKey = "Text-AccountTypeTime", Id = ActivityAccountType.Time };
        }
        public string Name { get; set; }
        public string LocalizationKey { get; set; }
        private ActivityAccountType Id { get; set; }

        /// <summary>
        /// Display text comes from Localization for LocalizationKey, not from Name.
        /// </summary>
        public override string ToString()
        {
            return Localization.GetString(LocalizationKey);
        }

        /// <summary>
        /// Maps by Name, not Id: "Units" gives Unit, and any other name, including "Time", gives
        /// Time. A null view throws NullReferenceException.
        /// </summary>
        public static ActivityAccountType ConvertToBocif(AccountTypeViewModel view)
        {
            if (view.Name == "Units")
            {
                return ActivityAccountType.Unit;
            }
            return ActivityAccountType.Time;
        }

        /// <summary>
        /// Returns the first entry whose Id equals type, otherwise list[0]; an empty list throws
        /// ArgumentOutOfRangeException. With the list from GetTypes, Unit finds no match and yields
        /// the Time entry.
        /// </summary>
        public static AccountTypeViewModel ConvertFromBocif(ActivityAccountType type, List<AccountTypeViewModel> list)
        {
            foreach (var viewModel in list)
            {
                if (type == viewModel.Id)
                {
                    return viewModel;
                }
            }
            return list[0];
        }

        /// <summary>
        /// Hashing and Equals both use only Id, so two entries with the same Id are equal even if
        /// Name or LocalizationKey differ.
        /// </summary>
        public override int GetHashCode()
        {
            return (int) Id;
        }

        public override bool Equals(object obj)
        {
            return (obj is AccountTypeViewModel) && (((AccountTypeViewModel) obj).Id == Id);
        }
    }
}
