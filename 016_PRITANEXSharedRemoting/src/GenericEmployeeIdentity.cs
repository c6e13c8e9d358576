/*
 * A GenericIdentity that also carries an employee id, fixed at construction, while the base class
 * supplies the name.
 */
using System;
using System.Security.Principal;

namespace PRITANEX.Shared.Remoting
{
  [Serializable]
  public class GenericEmployeeIdentity : GenericIdentity, IEmployeeIdentity
  {
    int employeeId;

    public GenericEmployeeIdentity(string name, int employeeId)
      : base(name)
    {
      this.employeeId = employeeId;
    }

    public int EmployeeId
    {
      get { return employeeId; }
    }
  }
}
