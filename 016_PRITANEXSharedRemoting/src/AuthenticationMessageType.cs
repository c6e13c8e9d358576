/*
 * Byte-coded kinds of authentication message, numbered upward from Negotiate as 0.
 */
namespace PRITANEX.Shared.Remoting {
	public enum AuthenticationMessageType : byte {
		Negotiate = 0,
		Challenge,
		Response,
		Authenticated,
		Signature,
		UnAuthenticated
	}
}
