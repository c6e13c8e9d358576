/*
 * Client-side identity source that RegisterClientChannel passes to the authentication sink.
 */
using System;
using System.Security.Principal;

namespace PRITANEX.Shared.Remoting {
	public interface IIdentityProvider {
		AuthenticationIdentity GetIdentity();

		event EventHandler IdentityChanged;
	}
}
