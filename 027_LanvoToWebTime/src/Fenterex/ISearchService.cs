namespace LanvoTo.WebTime.Fenterex {
    /// <remarks/>
    public interface ISearchService {
        /// <remarks/>
        SearchResultSet GetSearchResultSet(OrganizationIdentifier oid, string searchText, ViewPeriod period);
    }
}
