/*
 * Base worklist context without state; MyWorkListContext extends it.
 */
namespace WorkList
{
public class WorkListContext
{
	public WorkListContext()
	{
	}
}
}
