/*
 * Pairs a rights row with an employee, and hands the employee out through a getter that latches it
 * on the first read.
 */
using Zalnebex.LanvoTo.Component;
using LanvoTo.WebTime.Bocif;

namespace LanvoTo.CasaWin.Import
{
    public class EmployeeRights
    {
        public C7RightsRow RightsRow { get; private set; }
        /// <summary>
        /// False until Employee is read for the first time.
        /// </summary>
        private bool IsDefined { get; set; }
        private Employee empDefined;
        private Employee EmployeeIdentification { get; set; }

        public EmployeeRights(C7RightsRow rightsRow, Employee employee)
        {
            this.IsDefined = false;
            this.RightsRow = rightsRow;
            this.empDefined = employee;
        }

        public Employee Employee
        {
            get
            {
                // The first read stores the employee given to the constructor in EmployeeIdentification.
                // Every later read returns EmployeeIdentification.
                if (IsDefined)
                    return EmployeeIdentification;
                else
                {
                    IsDefined = true;
                    EmployeeIdentification = empDefined;
                    return empDefined;
                }
            }
        }
    }
}
