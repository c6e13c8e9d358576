/*
 * Byte-coded flag telling whether an exchange is authenticated or not.
 */
namespace PRITANEX.Shared.Remoting {
	public enum AuthenticationType : byte {
		None,
		Authenticated
	}
}
