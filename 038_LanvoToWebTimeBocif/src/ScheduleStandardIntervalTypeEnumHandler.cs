/*
 * Supplies the standard interval type enumeration from default interval subtype entities, which
 * are listed as id and name pairs and created on demand from a new name.
 */
using PRITANEX.Collections;
using PRITANEX.Shared.Orm;
using LanvoTo.Entities;

namespace LanvoTo.WebTime.Bocif {
    public class ScheduleStandardIntervalTypeEnumHandler : EnumEntityHandler<ScheduleStandardIntervalType> {

        protected override System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<int, string>> CurrentValues() {
            return QueryContext.Entities.DefaultIntervalSubType.LoadForUpdate().Select(i => new System.Collections.Generic.KeyValuePair<int, string>(i.Id.Value, i.Name));
        }

        protected override int CreateValue(string value) {
            DefaultIntervalSubType entity = QueryContext.Entities.DefaultIntervalSubType.New();
            entity.Name = value;
            // The entity is saved first so that its generated id can be returned.
            entity.Save();
            return entity.Id.Value;
        }
    }
}
