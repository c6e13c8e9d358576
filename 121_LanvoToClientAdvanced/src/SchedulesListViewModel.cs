/*
 * Lists the seasonal schedules and opens editors for them. The constructor wires the open, new and
 * delete commands, subscribes to planned-schedule change notifications when a notification source
 * exists, and loads the list. Each notification reloads the list. Refresh keeps only
 * SeasonalSchedule entries as an id-to-name map, and opening an entry fetches that schedule's
 * details by id before showing it in a ScheduleEditorWindow.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using M3.Presentation.ViewModel;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.Bocif.Client;
using LanvoTo.WebTime.DataModels;

namespace LanvoTo.Client.Advanced
{
    public class SchedulesListViewModel : ViewModel
    {
        public SchedulesListViewModel(ViewModel parent)
            : base(parent)
        {
            OpenScheduleCommand = new DelegateCommand<int>(OnOpenSchedule);
            NewScheduleCommand = new DelegateCommand(OnNewScheduleCommand);
            DeleteScheduleCommand = new DelegateCommand<int>(OnDeleteScheduleCommand);

            if (BocifModel.Current.Notifications != null)
            {
                // Without a notification source, the list is loaded once by the constructor and
                // never reloaded by this class.
                BocifModel.Current.Notifications.Subscribe(BocifModel.Current.PlannedSchedules);

                BocifModel.Current.Notifications.ResourceChanged += Notifications_ResourceChanged;
            }

            Refresh();
        }

        private void OnDeleteScheduleCommand(int id)
        {
            // Deletion only sends the request; the list changes when Refresh runs again, for
            // example after a ResourceChanged notification.
            DoAsyncWork(() => BocifModel.Current.PlannedSchedules.Delete(id.ToString()) );
        }

        private void Notifications_ResourceChanged(object sender, ResourceChangedEventArgs e)
        {
            Refresh();
        }

        private void OnNewScheduleCommand()
        {
            var editorWindow = new ScheduleEditorWindow();
            // A new schedule starts from a SeasonalScheduleViewModel built without an existing
            // schedule.
            editorWindow.DataContext = new ScheduleEditorViewModel(this,
                                                                   new SeasonalScheduleViewModel(this));
            editorWindow.Show();
        }

        private void OnOpenSchedule(int id)
        {
            // Fetches with ViewPeriod.Now, the PlannedScheduleDetails include and a getById
            // parameter; First throws if nothing comes back, and the result is cast to
            // SeasonalSchedule for the editor.
            DoAsyncWork(
                () => BocifModel.Current.PlannedSchedules.GetAll(ViewPeriod.Now, "PlannedScheduleDetails", new Dictionary<string, string>() { { "getById", id.ToString() } }).First(),
                
                (schedule) =>
                {
                    var editorWindow = new ScheduleEditorWindow();
                    editorWindow.DataContext = new ScheduleEditorViewModel(this,
                                                                           new SeasonalScheduleViewModel(this,
                                                                                                         (
                                                                                                         SeasonalSchedule)
                                                                                                         schedule));
                    editorWindow.Show();
                }
                );
        }

        private void Refresh()
        {
            DoAsyncWork(
                () => BocifModel.Current.PlannedSchedules.GetAll(),
                result =>
                {
                    // Every id must convert to an int: Value throws on a null result, and
                    // ToDictionary throws if two schedules share an id. Non-seasonal entries are
                    // dropped, so three schedules with one non-seasonal give two entries.
                    Schedules = new Dictionary<int, string>(result.Where(o => o is SeasonalSchedule).ToDictionary(o => o.Id.ToInternalInt().Value, o => o.Name));
                    // Schedules is an auto-property, so the change notification is raised by hand
                    // after the whole map is replaced.
                    RaisePropertyChangedEvent("Schedules");
                }
                );
        }

        public string Name
        {
            get { return "Säsongsscheman"; }
        }

        public Dictionary<int, string> Schedules { get; set; }
               
        //Commands
        public ICommand OpenScheduleCommand { get; set; }
        public ICommand NewScheduleCommand { get; set; }
        public ICommand DeleteScheduleCommand { get; set; }

    }
}
