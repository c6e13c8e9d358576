/*
 * Looks up one report by name and parameter for an organisation and view period, returning the
 * first match or null. A null or empty name throws ArgumentException from inside the context and
 * batch scopes, so both are disposed as the exception leaves.
 */
using System;
using PRITANEX.Localization;
using LanvoTo.Bocif;
using LanvoTo.Contracts;
using LanvoTo.Entities;
using LanvoTo.Transformations;

namespace LanvoTo.WebTime.Bocif
{
    public class ReportService : BocifService, IReportService
    {
        public static readonly string ServiceUri = "LanvoTo.zalnebex.se/Bocif/IReportService";

        public ReportService()
            : base(ReportService.ServiceUri)
        {
        }

        #region IReportService members

        public Report GetReport(OrganizationIdentifier oid, string name, string parameter, ViewPeriod period)
        {
            ResourceFilter<ReportFilter> filter = null;
            using (QueryContext.Create(this, oid, period, typeof(IReportService).Name + "." + "GetReport"))
            using (QueryContext.Entities.Database.BeginBatch())
            {
                if (string.IsNullOrEmpty(name))
                {
                    throw new ArgumentException("Name must be specified.");
                }
                // The filter needs both Name and Parameter to match; a null parameter is compared
                // as null.
                QueryContext.ViewFilter.Root.AddNext(Resource.Report, filter ?? (filter = new ResourceFilter<ReportFilter>(f => f.Name == name & f.Parameter == parameter)));
                return QueryContext.ViewFilter.TryGetQuery(Resource.Report).GetFirstResourceOrNull();
            }
        }
        #endregion
    }
}
