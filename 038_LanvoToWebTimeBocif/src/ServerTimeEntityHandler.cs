using System.Collections.Generic;
using PRITANEX.Shared.Orm;

namespace LanvoTo.WebTime.Bocif
{
    /// <summary>
    /// An entity handler that returns the current server time.
    /// </summary>
    public class ServerTimeEntityHandler : EntityHandler<object, ServerTime, ResourceFilter>
    {
        /// <summary>
        /// Gets the query.
        /// </summary>
        public override EntityQuery GetQuery()
        {
            return new ServerTimeEntityQuery();
        }

        #region class ServerTimeEntityQuery

        /// <summary>
        /// A query that returns server time.
        /// </summary>
        public class ServerTimeEntityQuery : EntityQuery
        {
            /// <summary>
            /// Gets the query results.
            /// </summary>
            protected override IEnumerable<KeyValuePair<object, ServerTime>> GetResultsInternal()
            {
                // The time is the server's local time, not UTC.
                var st = new ServerTime()
                    {
                        Time = System.DateTime.Now
                    };
                // One result with a null key, like the search handler.
                yield return new KeyValuePair<object, ServerTime>(null, st);
            }
        }
        #endregion
    }
}
