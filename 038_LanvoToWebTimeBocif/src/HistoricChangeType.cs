/*
 * Three change kinds, create, change and delete, fixed at values 0, 1 and 2.
 */
namespace LanvoTo.WebTime.Bocif
{
	public enum HistoricChangeType
	{
		Create = 0,
		Change = 1,
		Delete = 2
	}
}
