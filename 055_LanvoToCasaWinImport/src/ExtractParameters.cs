/*
 * Carries the three date ranges and the company name that drive an export; SetDefaultValues fills
 * in whatever the caller left unset.
 */
using System;

namespace LanvoTo.CasaWin.Import
{
    public class ExtractParameters
    {
        public ExportPeriod DateSetPeriod { get; set; }
        public ExportPeriod PlanedExtractPeriod { get; set; }
        public ExportPeriod RegistrationPeriod { get; set; }
        public string CompanyName { get; set; }

        public ExtractParameters()
        {
        }

        /// <summary>
        /// Only null periods are replaced, but CompanyName is always overwritten. Defaults run from
        /// today: date sets from one year back to ten ahead, planned time from one month back to
        /// ten years ahead, and registrations from one month back to tomorrow.
        /// </summary>
        public void SetDefaultValues()
        {
            if(DateSetPeriod == null)
                DateSetPeriod = new ExportPeriod(DateTime.Today.AddYears(-1), DateTime.Today.AddYears(10));
            if (PlanedExtractPeriod == null)
                PlanedExtractPeriod = new ExportPeriod(DateTime.Today.AddMonths(-1), DateTime.Today.AddYears(10));
            if (RegistrationPeriod == null)
                RegistrationPeriod = new ExportPeriod(DateTime.Today.AddMonths(-1), DateTime.Today.AddDays(1));
            CompanyName = "zalnebex time ab";
        }

        /// <summary>
        /// Sets fixed periods in which the planned and registration ranges start and end on the
        /// same day; a later SetDefaultValues keeps these periods because none of them is null.
        /// </summary>
        public void SetZalnebex2009()
        {
            DateSetPeriod = new ExportPeriod(new DateTime(2010, 1, 1), new DateTime(2012, 1, 1));
            PlanedExtractPeriod = new ExportPeriod(new DateTime(2010, 1, 1), new DateTime(2010, 1, 1));
            RegistrationPeriod = new ExportPeriod(new DateTime(2010, 1, 1), new DateTime(2010, 1, 1));
            CompanyName = "zalnebex time ab";
        }
    }
}
