namespace LanvoTo.WebTime.Bocif {
    /// <remarks/>
    public interface ISearchService {
        /// <remarks/>
        SearchResultSet GetSearchResultSet(OrganizationIdentifier oid, string searchText, ViewPeriod period);
    }
}
