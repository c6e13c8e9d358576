using System.Collections.Generic;
using System.Linq;
using LanvoTo.Entities;
using PRITANEX.Collections;
using PRITANEX.Shared.Orm;
namespace LanvoTo.WebTime.Bocif
{
    /// <summary>
    /// Cache for standard account types. For more information about the caching mechanism, see <see cref="LanvoTo.WebTime.Bocif.EnumEntityHandler{T}"/>.
    /// </summary>
    /// <remarks>
    /// Note that standard account types are system wide, even though they are defined as being valid for a certain accounting org.
    /// </remarks>
    public class StandardAccountTypeEnumHandler : EnumEntityHandler<StandardAccountType>
    {
        /// <summary>
        /// Returns a dictionary with the currently defined values in the entity store.
        /// </summary>
        /// <returns></returns>
        protected override IEnumerable<KeyValuePair<int, string>> CurrentValues()
        {
            // The rows are read through LoadForUpdate because the handler may go on to insert the
            // missing types with CreateValue.
            return
                from i in QueryContext.Entities.DefaultAccountType.LoadForUpdate()
                select new KeyValuePair<int, string>(i.Id.Value, i.Name);
        }

        /// <summary>
        /// Create a new database entity with the given name.
        /// </summary>
        /// <param name="value">Name to be defined for the entity</param>
        /// <returns>Id for the new row</returns>
        protected override int CreateValue(string value)
        {
            DefaultAccountType defaultAccountType = QueryContext.Entities.DefaultAccountType.New();
            defaultAccountType.Name = value;
            defaultAccountType.Save();
            // The id is read after Save, since the new row only has an id once it has been stored.
            return defaultAccountType.Id.Value;
        }
    }
}
