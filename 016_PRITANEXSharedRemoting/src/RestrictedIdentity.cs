/*
 * Immutable identity whose values are all supplied by the caller and never checked.
 * IsAuthenticated is always true, and the caller's type string is reported as the authentication
 * type. The signature string is only stored and returned.
 */
using System;
using System.Security.Principal;

namespace PRITANEX.Shared.Remoting
{
  [Serializable]
  public class RestrictedIdentity : IEmployeeIdentity
  {
    #region Private fields
    private string name;
    private string signature;
    /// <summary>
    /// Reported unchanged as AuthenticationType.
    /// </summary>
    private string type;
    private int employeeId;
    #endregion

    public RestrictedIdentity(string name, string signature, int employeeId, string type)
    {
      this.name = name;
      this.signature = signature;
      this.employeeId = employeeId;
      this.type = type;
    }

    #region IEmployeeIdentity Members (Read-Only)

    public string Name
    {
      get { return this.name; }
    }

    public string Signature
    {
      get { return this.signature; }
    }

    public int EmployeeId
    {
      get { return this.employeeId; }
    }

    #endregion

    #region IIdentity Members (Read-Only)

    public string AuthenticationType
    {
      get { return this.type; }
    }

    public bool IsAuthenticated
    {
      get { return true; }
    }

    #endregion
  }
}
