using PRITANEX.Collections;

namespace LanvoTo.WebTime.Bocif
{
	/// <summary>
	/// An action that can possibly be merged with another action for performance.
	/// </summary>
	public interface IMergeableAction
	{
		/// <summary>
		/// Merge the other action into this.
		/// </summary>
		void Merge(IMergeableAction other);

		/// <summary>
		/// Execute the action.
		/// </summary>
		void Execute();
	}
}
