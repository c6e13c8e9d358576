/*
 * Holds the progress position, Current out of Total, that a progress callback reports.
 */
namespace ZenvoVo
{
	public class ProgressCallbackArgs
	{
		public int Current { get; set; }
		public int Total { get; set; }
	}
}
