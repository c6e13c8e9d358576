/*
 * Registers Report resources under the pdf type and application/pdf MIME type, returning the
 * stored Data bytes unchanged.
 */
using System;
using LanvoTo.Bocif.Server;
using PRITANEX.Localization;

namespace LanvoTo.WebTime.Bocif
{
    public class ReportTypeConverter : ResourceTypeConverter<Report>
    {
        public ReportTypeConverter()
            : base("pdf", "application/pdf")
        { }

        protected override byte[] Convert(Report resource)
        {
            return resource.Data;
        }
    }
}
