/*
 * View model for one span of time in the on-call plan during which the same set of employees is on
 * call. The plan view model fills Start, End, Population, IntervalHeight and Employees when it
 * rebuilds its spans. Workers turns that set into display text, and IsSelected notifies the view
 * only when the value actually changes.
 */
using System;
using System.Collections.Generic;
using M3.Presentation.ViewModel;
using System.Linq;
using LanvoTo.WebTime.Bocif;
using LanvoTo.WebTime.DataModels;
using System.Text;

namespace LanvoTo.Client.Advanced
{
    public class OrganizationOnCallPlanInterval : ViewModel
    {
        public OrganizationOnCallPlanInterval(ViewModel parent)
        {
            ParentModel = parent;
            IntervalHeight = 0;
            Employees = new List<Employee>();
        }

        #region Methods

        #endregion

        #region Properties

        public DateTime Start { get; set; }
        public DateTime End { get; set; }
        public TimeSpan Length { get; set; }
        public int Population { get; set; }
        public List<Employee> Employees { get; set; }

        /// <summary>
        /// Produces one line per employee in the form "(number) name", ordered by the formatted
        /// name. An empty Employees list yields an empty string.
        /// </summary>
        public string Workers
        {
            get 
            {
                StringBuilder sb = new StringBuilder();

                foreach (Employee emp in Employees.OrderBy(o => o.Name.Format()))
                {
                    sb.AppendLine("(" + emp.EmployeeNumber + ") " + emp.Name.Format());
                }

                return sb.ToString().TrimEnd(new char[] { '\r', '\n' }); //trimming any ending the string may have to make the string easier to handle when used later on.
            }
        }

        /// <summary>
        /// Starts as the head count and is later rescaled by the plan for drawing, so it is not a
        /// reliable head count.
        /// </summary>
        public int IntervalHeight { get; set; }
        public ViewModel Parent
        {
            get
            {
                return ParentModel;
            }
        }

        public bool IsSelected
        {
            get
            {
                return isSelected;
            } 
            set
            {
                // Guarding on a change keeps repeated writes of the same value from raising
                // redundant IsSelected notifications.
                if (isSelected != value)
                {
                    isSelected = value;
                    RaisePropertyChangedEvent("IsSelected");
                }
            }
        }

        public bool IsReadOnly
        {
            get
            {
                return true;
            }
        }
        #endregion

        #region Events

        #endregion

        #region Fields

        bool isSelected;
        #endregion
    }
}
