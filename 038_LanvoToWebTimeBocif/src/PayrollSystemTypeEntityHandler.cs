/*
 * Lists the payroll system types held in the payroll cache as resources that carry only a name and
 * a version, visible only to callers with the payroll system configuration read right.
 */
using System.Collections.Generic;
using LanvoTo.Payroll;
using PRITANEX.Collections;

namespace LanvoTo.WebTime.Bocif
{
    public class PayrollSystemTypeEntityHandler : ManagedEntityHandler<object, WebTime.Bocif.PayrollSystemType, WebTime.Bocif.ResourceFilter>
    {
        #region Queries

        public override EntityQuery GetQuery()
        {
            if (!Authorization.TryAssertGlobalRight(Rights.PayrollSystemConfigRead))
                return EmptyQuery;

            return new PayrollSystemTypeEntityQuery();
        }

        public class PayrollSystemTypeEntityQuery : EntityQuery
        {
            protected override IEnumerable<KeyValuePair<object, WebTime.Bocif.PayrollSystemType>> GetResultsInternal()
            {
                // QueryResult receives null as its entity because the handler's entity type is
                // object and these types are not stored entities.
                return QueryContext.PayrollCache.Types.Select(p =>
                {
                    WebTime.Bocif.PayrollSystemType type = new WebTime.Bocif.PayrollSystemType();

                    type.Name = p.Name;
                    type.Version = p.Version;

                    return QueryResult(null,type);
                });
            }
        }

        #endregion
    }
}
