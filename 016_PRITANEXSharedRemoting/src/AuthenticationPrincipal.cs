/*
 * Principal installed on the server thread for a call whose signature checked out. Its identity
 * always reports itself as authenticated and takes its authentication type from the provider once,
 * at construction. Role checks are forwarded by name to the same provider, so role membership is
 * whatever the provider answers at the time of each check.
 */
using System.Security.Principal;

namespace PRITANEX.Shared.Remoting
{
  public class AuthenticationPrincipal : IPrincipal
  {
    internal class AuthIdentity : IIdentity
    {
      string name;
      string authenticationType;

      internal AuthIdentity(string name, string authenticationType)
      {
        this.name = name;
        this.authenticationType = authenticationType;
      }

      #region IIdentity Members

      public string AuthenticationType
      {
        get { return authenticationType; }
      }

      public bool IsAuthenticated
      {
        get { return true; }
      }

      public string Name
      {
        get { return name; }
      }

      #endregion
    }

    IAuthenticationProvider provider;
    IIdentity identity;

    public AuthenticationPrincipal(IAuthenticationProvider provider, string name)
    {
      this.provider = provider;
      // The provider is dereferenced here, so a null provider fails at construction.
      this.identity = new AuthIdentity(name, provider.GetAuthenticationType(name));
    }

    #region IPrincipal Members

    public IIdentity Identity
    {
      get
      {
        return identity;
      }
    }

    public bool IsInRole(string role)
    {
      return provider.IsInRole(identity.Name, role);
    }

    #endregion
  }
}
