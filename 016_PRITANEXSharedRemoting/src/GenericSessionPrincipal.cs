/*
 * Adds a session string to GenericPrincipal. Identity and role checks come unchanged from the base
 * class; the session is fixed at construction and only read afterwards.
 */
using System;
using System.Security.Principal;

namespace PRITANEX.Shared.Remoting
{
  /// <summary>
  /// Creates a new instance of a GenericPrincipal containing the 
  /// session id that belongs to the client.
  /// </summary>
  [Serializable]
  public class GenericSessionPrincipal : GenericPrincipal, ISessionPrincipal
  {
    string session;

    public GenericSessionPrincipal(IIdentity identity, string[] roles, string session)
      : base(identity, roles)
    {
      this.session = session;
    }

    public string Session
    {
      get { return session; }
    }
  }
}
