/*
 * Principal that pairs a caller-supplied identity with a session string, both fixed at
 * construction.
 */
using System;
using System.Security.Principal;

namespace PRITANEX.Shared.Remoting
{
  [Serializable]
  public class RestrictedPrincipal : ISessionPrincipal
  {
    IIdentity identity;
    string session;

    public RestrictedPrincipal(IIdentity identity, string session)
    {
      this.identity = identity;
      this.session = session;
    }

    #region ISessionPrincipal Members (Read-Only)

    public string Session
    {
      get
      {
        return this.session;
      }
    }

    #endregion

    #region IPrincipal Members (Read-Only)

    public IIdentity Identity
    {
      get
      {
        return this.identity;
      }
    }

    /// <summary>
    /// Grants only the "restricted" role, matched case-insensitively and independently of culture,
    /// whatever the identity is; every other role check returns false.
    /// </summary>
    public bool IsInRole(string role)
    {
      return string.Compare(role, "restricted", StringComparison.OrdinalIgnoreCase) == 0;
    }

    #endregion
  }
}
