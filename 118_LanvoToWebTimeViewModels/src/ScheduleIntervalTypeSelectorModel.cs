/*
 * Provides a bindable list of schedule interval types together with the group they belong to. The
 * types come either from an array passed in or from the planned absence schedule in the first
 * employment of an employee fetched asynchronously. Both paths wrap each type in an item that
 * exposes its name, category, ids and standard type, and that compares by internal identifier.
 * GetItem finds the item for a given type by integer id, and Current reads the selection held by
 * the default collection view over the list.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using PRITANEX.Collections;
using System.Windows.Data;
using M3.Presentation.ViewModel;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.DataModels;

namespace LanvoTo.WebTime.ViewModels
{
    public class ScheduleIntervalTypeSelectorModel : ViewModel
    {
        /// <summary>
        /// Relies on the types field's initializer, which runs before this body, so the collection
        /// exists when the view is created and filled. A null array leaves it empty.
        /// </summary>
        public ScheduleIntervalTypeSelectorModel(ViewModel parent, ScheduleIntervalType[] intervalTypes, ScheduleIntervalGroup group)
            : base(parent)
        {
            this.group = group;
            this.view = (ListCollectionView)CollectionViewSource.GetDefaultView(this.types);
            if (intervalTypes != null)
                foreach (ScheduleIntervalType type in intervalTypes)
                    this.types.Add(new ScheduleIntervalTypeSelectorModelItem(parent, type));
        }

        public ScheduleIntervalTypeSelectorModel(ViewModel parent) : base(parent)
        {
            // Replaces the initializer's collection before the view is made, so the view tracks
            // this instance.
            this.types = new ObservableCollection<ScheduleIntervalTypeSelectorModelItem>();
            this.view = (ListCollectionView)CollectionViewSource.GetDefaultView(this.types);
            this.group = ScheduleIntervalGroup.Absence;

            // Passes a single identifier of kind UserAlias to the employee lookup. The fetch
            // includes employment, planned schedule and interval types for ViewPeriod.Now.
            EmployeeIdentifier[] emp = { new EmployeeIdentifier { ItemElementName = EmployeeIdentifierType.UserAlias, Item = new Object() } };

            // The callback takes the first employee returned, or null when there is none.
            this.DoAsyncWork(
                () => BocifModel.Current.GetEmployeeService().GetEmployeesWithInclude(
                    OrganizationIdentifier.Default, 
                    emp,
                    ViewPeriod.Now, "employment/plannedschedule/scheduleintervaltype"),
                  (Employee[] es) => OnEmployeeLoaded(es.EmptyIfNull().FirstOrDefault()));
        }

        private void OnEmployeeLoaded(Employee employee)
        {
            // Each link is checked before use, and only the first employment is read. If any link
            // is missing or the absence schedule is not hourly, the list stays empty.
            if (employee != null && 
                employee.Employments != null && 
                employee.Employments.Any() &&
                employee.Employments.First().PlannedSchedule != null &&
                employee.Employments.First().PlannedSchedule.Absence != null &&
                employee.Employments.First().PlannedSchedule.Absence.Item is HourlySchedule)
            {
                HourlySchedule schedule = (HourlySchedule)employee.Employments.First().PlannedSchedule.Absence.Item;
                if (schedule.IntervalTypes != null)
                    foreach (ScheduleIntervalType type in schedule.IntervalTypes)
                        this.types.Add(new ScheduleIntervalTypeSelectorModelItem(this, type));
            }
        }

        private ScheduleIntervalGroup group;
        public ScheduleIntervalGroup Group
        {
            get { return this.group; }
        }

        private ObservableCollection<ScheduleIntervalTypeSelectorModelItem> types = new ObservableCollection<ScheduleIntervalTypeSelectorModelItem>();
        public ObservableCollection<ScheduleIntervalTypeSelectorModelItem> Types
        {
            get { return this.types; }
        }

        public ScheduleIntervalTypeSelectorModelItem GetItem(ScheduleIntervalType type)
        {
            // Returns null when no item has that id. type.Id must resolve to an internal int.
            return this.types.Where(t => t.IntegerId == type.Id.ToInternalInt().Value).FirstOrDefault();
        }

        private ListCollectionView view;
        public ScheduleIntervalTypeSelectorModelItem Current
        {
            // Null when the view has no current item.
            get { return (ScheduleIntervalTypeSelectorModelItem)this.view.CurrentItem; }
        }
    }

    public class ScheduleIntervalTypeSelectorModelItem : ViewModel
    {
        private ScheduleIntervalType type;
        public ScheduleIntervalTypeSelectorModelItem(ViewModel parent, ScheduleIntervalType type) : base(parent)
        {
            this.type = type;
        }

        public String Name
        {
            get { return this.type.Name; }
        }

        public String Category
        {
            get { return this.type.Category; }
        }

        public Identifier Id
        {
            get { return this.type.Id.ToInternalIdentifier(); }
        }

        public Int32 IntegerId
        {
            get { return this.type.Id.ToInternalInt().Value; }
        }

        public override string ToString()
        {
            return String.Format("{0} - {1}", this.type.Category, this.type.Name);
        }

        public ScheduleStandardIntervalType StandardType
        {
            get { return this.type.Type; }
        }

        /// <summary>
        /// Builds a new type that carries only the internal identifier. GetIntervalType, by
        /// contrast, returns the wrapped instance itself.
        /// </summary>
        public ScheduleIntervalType GetReference()
        {
            return new ScheduleIntervalType
            {
                Id = new Identifier[] { this.Id }
            };
        }

        public ScheduleIntervalType GetIntervalType()
        {
            return this.type;
        }

        public override bool Equals(object obj)
        {
            return obj is ScheduleIntervalTypeSelectorModelItem && this.Id.Equals(((ScheduleIntervalTypeSelectorModelItem)obj).Id);
        }

        public override int GetHashCode()
        {
            return this.Id.GetHashCode();
        }
    }
}
