
/*
 * Provides a static Upgrade method that does nothing when called.
 */
namespace LanvoTo.Entities.Versioning
{
	public class DatabaseMetadata
	{
		static public void Upgrade()
		{

		}
	}
}
