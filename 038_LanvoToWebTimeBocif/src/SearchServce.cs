/*
 * Serves a search request by opening a query context for the organization and view period. It then
 * registers the search resource on the view filter's root, reads the resulting query and returns
 * its first result set through FirstOrNull.
 */
using PRITANEX.Collections;
using PRITANEX.Localization;
using PRITANEX.Shared.Orm;
using LanvoTo.Component;
using LanvoTo.Contracts;
using LanvoTo.Entities;
using LanvoTo.Import;

namespace LanvoTo.WebTime.Bocif
{
    public class SearchServce : LanvoTo.Bocif.BocifService, ISearchService
    {
        public static readonly string ServiceUri = "LanvoTo.zalnebex.se/Bocif/ISearchService";

        public SearchServce() : base(ServiceUri)
        {
        }

        public SearchResultSet GetSearchResultSet(OrganizationIdentifier oid, string searchText, ViewPeriod period)
        {
            SearchResultSet ret;

            // The context is disposed when this block ends, after ret has already been read from
            // it.
            using (QueryContext.Create(this, oid, period, "ISearchServce.GetSearchResultSet"))
            {
                // The resource is added to the root before TryGetQuery looks it up with the same
                // resource and type arguments, so the lookup finds the query registered here.
                QueryContext.ViewFilter.Root.AddNext<object, SearchResultSet, SearchFilter>(Resource.Search);

                ret = QueryContext.ViewFilter.TryGetQuery<object, SearchResultSet, SearchFilter>(Resource.Search)
                    .GetResources().FirstOrNull();
            }

            return ret;
        }
    }
}
