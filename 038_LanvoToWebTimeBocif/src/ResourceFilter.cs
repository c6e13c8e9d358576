/*
 * Operators for resource filters: equality tests and And/Or combination.
 */
namespace LanvoTo.WebTime.Bocif
{
	public enum ResourceFilterBinaryComparisonOperator
	{
		Equals,
		NotEquals
	}

	public enum ResourceFilterBinaryBooleanOperator
	{
		And,
		Or
	}
}
