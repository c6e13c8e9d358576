/*
 * A matched left and right item plus an integer Difference between them.
 */
namespace LanvoTo.WebTime.Bocif
{
	public interface IEntityComparerMatch<T> {
		T Left { get; }
		T Right { get; }
		int Difference { get; }
	}
}
