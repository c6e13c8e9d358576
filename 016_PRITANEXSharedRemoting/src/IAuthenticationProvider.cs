/*
 * Defines the server-side credential store that RegisterServerChannel hands to the authentication
 * sink under the "authenticationProvider" key. Every query is keyed by the client's user name: the
 * store can return a full identity, a restricted identity of a caller-chosen type, the user's
 * authentication type, or a role-membership answer. Implementations also expose an event that
 * carries a single name string.
 */
namespace PRITANEX.Shared.Remoting {
	/// <summary>
	/// Handler shape for the provider's IdentityUpdated event; it receives only a name string.
	/// </summary>
	public delegate void IdentityUpdated(string name);

	/// <summary>
	/// Interface to an authentication provider.
	/// 
	/// The authentication provider represents some sort of credential store. 
	/// </summary>
	public interface IAuthenticationProvider {
		/// <summary>
		/// Get an Identity to store in the IPrincipal object.
		/// </summary>
		/// <param name="name">The username of the client's identity.</param>
		AuthenticationIdentity GetIdentity(string name);

		/// <summary>
		/// Get an Identity to store in the IPrincipal object.
		/// </summary>
		/// <param name="name">The username of the client's identity.</param>
		/// <param name="type">The type of identity being requested. A custom type.</param>
		RestrictedIdentity GetRestrictedIdentity(string name, string type);

		/// <summary>
		/// Get the authentication type.
		/// </summary>
		/// <param name="name">The username of the client requesting authentication.</param>
		/// <returns>The username's authentication type.</returns>
		/// <remarks>
		/// Example authentication types are Windows (or null for token), Custom (special providers)
		/// </remarks>
		string GetAuthenticationType(string name);

		/// <summary>
		/// Decides if the client is in the specified role.
		/// </summary>
		/// <param name="name">The client's username.</param>
		/// <param name="role">The role to check membership in.</param>
		/// <returns>If the client is in the role.</returns>
		bool IsInRole(string name, string role);

		/// <summary>
		/// Subscribers receive the name passed by the provider when it raises the event.
		/// </summary>
		event IdentityUpdated IdentityUpdated;
	}
}
