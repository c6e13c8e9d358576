/*
 * Wraps an employee record and formats its name parts and employee number for display.
 */
using LanvoTo.WebTime.Bocif;

namespace LanvoTo.Client.Advanced {
    public class SuggestedEmployee {
        Employee employee;
        public SuggestedEmployee(Employee employee) {
            this.employee = employee;
        }

        /// <summary>
        /// The middle name follows the first name only when present: first "F", middle "M", last
        /// "L" gives "L, F M", or "L, F" without a middle name.
        /// </summary>
        public string FullName {
            get {
                if (string.IsNullOrEmpty(employee.Name.MiddleName)) {
                    return employee.Name.LastName + ", " + employee.Name.FirstName;
                } else {
                    return employee.Name.LastName + ", " + employee.Name.FirstName + " " + employee.Name.MiddleName;
                }
            }
        }

        /// <summary>
        /// Puts the middle name before the first name, so the same example gives "M F", the reverse
        /// of the order in FullName.
        /// </summary>
        public string FirstNames {
            get {
                if (string.IsNullOrEmpty(employee.Name.MiddleName)) {
                    return employee.Name.FirstName;
                } else {
                    return employee.Name.MiddleName + " " + employee.Name.FirstName;
                }
            }
        }

        public string LastName {
            get {
                return employee.Name.LastName;
            }
        }

        public string EmployeeNumber {
            get {
                return employee.EmployeeNumber;
            }
        }
    }
}
