using System;

namespace ZenvoVo
{
	/// <summary>
	/// Defines an exception class that is thrown when the users asks for an abortion of an operation.
	/// </summary>
	public class OperationAbortedException : ApplicationException
	{
	}
}
