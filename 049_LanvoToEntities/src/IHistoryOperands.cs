using PRITANEX.Shared.Orm;

namespace LanvoTo.Entities {
	/// <summary>Contains Operands for a history entity.</summary>
	public interface IHistoryOperands {
		/// <summary>
		/// Null means the history record has no start bound.
		/// </summary>
		Operand<IHistory> From { get; }

		Operand<IHistory> To { get; }
	}
}
