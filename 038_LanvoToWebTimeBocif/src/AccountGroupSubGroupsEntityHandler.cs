#region Imports

using System.Collections.Generic;
using LanvoTo.Entities;
using LanvoTo.Bocif;
using System.Collections;
using System.Text.RegularExpressions;
using LanvoTo.Rule.Helpers;
using PRITANEX.Collections;

#endregion

namespace LanvoTo.WebTime.Bocif
{
    ///<summary>
    ///Builds a Collection of 
    ///Account Group SubGroups - Uses a SQL Query
    ///</summary>
    public class AccountGroupSubGroupsEntityHandler : ManagedEntityHandler<object, AccountGroup, ResourceFilter>
    {

        #region Private Variables

        /// <summary>
        /// One query object is shared by every handler instance, so it must hold no per-request
        /// state.
        /// </summary>
        private static readonly AccountGroupSubGroupsEntityQuery QueryInstance = new AccountGroupSubGroupsEntityQuery();

        #endregion

        #region Public Methods

        /// <summary>
        /// Required to use the Inner Query class
        /// </summary>
        /// <returns>Returns the shared inner query</returns>
        public override EntityHandler<object, AccountGroup, ResourceFilter>.EntityQuery GetQuery()
        {
            return QueryInstance;
        }

        #endregion

        #region Private Classes

        /// <summary>
        /// Inner Query Class that returns a empty collection
        /// since the SQL Query does the work
        /// </summary>
        public class AccountGroupSubGroupsEntityQuery : EntityHandler<object, AccountGroup, ResourceFilter>.EntityQuery
        {
            /// <summary>
            /// Static and reused on every call, so no new array is allocated per query; it has zero
            /// length and nothing can be stored in it.
            /// </summary>
            private static KeyValuePair<object, AccountGroup>[] empty = new KeyValuePair<object, AccountGroup>[0];

            protected override IEnumerable<KeyValuePair<object, AccountGroup>> GetResultsInternal()
            {
                // An empty array rather than null, so callers can enumerate without a null check;
                // the query always yields no rows here.
                return empty;
            }

        }

        #endregion

    }
}
