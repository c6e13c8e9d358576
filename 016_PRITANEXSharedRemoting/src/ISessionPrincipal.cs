/*
 * A principal that adds a session string to IPrincipal's identity and role check.
 */
using System.Security.Principal;
using PRITANEX.Shared.Remoting;

namespace PRITANEX.Shared.Remoting {
		public interface ISessionPrincipal : IPrincipal {
			string Session { get; }
	}
}
