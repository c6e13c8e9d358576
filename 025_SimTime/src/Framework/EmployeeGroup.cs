/*
 * Holds a batch of employees together with the contract name, schedule name and start date shown
 * for that batch. EmployeeGroupViewModel fills it in two ways: a batch it has just created on the
 * server, or a single catch-all group for every employee loaded from the server.
 */
using System.Collections.Generic;
using LanvoTo.WebTime.Bocif;

namespace SimTime.Framework
{
    class EmployeeGroup
    {
        private List<Employee> _employees;
        private System.DateTime _startDate;
        private string _contractName;
        private string _scheduleName;

        public List<Employee> Employees
        {
            get { return _employees; }
            set { _employees = value; }
        }

        public System.DateTime StartDate
        {
            get { return _startDate; }
            set { _startDate = value; }
        }

        public string ContractName
        {
            get { return _contractName; }
            set { _contractName = value; }
        }

        public string ScheduleName
        {
            get { return _scheduleName; }
            set { _scheduleName = value; }
        }

        /// <summary>
        /// Reads the list directly, so Employees must be set before Count is read.
        /// </summary>
        public int Count { get { return _employees.Count; } }
    }
}
