/*
 * An identity that adds an integer employee id to the standard IIdentity members.
 */
using System.Security.Principal;
using PRITANEX.Shared.Remoting;

namespace PRITANEX.Shared.Remoting {
	/// <summary>
	/// Interface to expose an Employee identity
	/// </summary>
	public interface IEmployeeIdentity : IIdentity {
		int EmployeeId { get; }
	}
}
