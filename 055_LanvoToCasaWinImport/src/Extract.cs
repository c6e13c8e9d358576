/*
 * Runs one full export: it reads the source tables through ExtractCasaWinData, builds an
 * Organization document from them, then writes the organization and the registration journal as
 * two gzip XML files through DocumentSerializer. The time taken by each stage is logged through
 * the master passed in. That master is kept in a static field that Log reads, so Log works only
 * after Export has stored it.
 */
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using Zalnebex.LanvoTo.Component;
using LanvoTo.WebTime.Bocif;

namespace LanvoTo.CasaWin.Import
{
    public static class Extract
    {
        private static IMaster m_master;

        public static void Export(IMaster master, string organizationFileName, string registrationFileName, string connectionString)
        {
            Export(master, organizationFileName, registrationFileName, connectionString, null); 
        }

        public static void Export(IMaster master, string organizationFileName, string registrationFileName, string connectionString, ExtractParameters extractParameters)
        {
            if (extractParameters == null)
                extractParameters = new ExtractParameters();
            // Periods left null get defaults relative to today; CompanyName is set here as well,
            // which replaces any value the caller gave.
            extractParameters.SetDefaultValues();

            m_master = master;

            // Only the years are used; with the default period and today in year Y, this covers
            // years Y-1 to Y+10.
            BasicDateSets dateSets = new BasicDateSets(extractParameters.DateSetPeriod.From.Value.Year, extractParameters.DateSetPeriod.To.Value.Year);

            Stopwatch swAll = Stopwatch.StartNew();

            Log(" -- Extract CasaWin data --");
            ExtractCasaWinData extractData = new ExtractCasaWinData(master, connectionString, extractParameters);
            extractData.Extract();

            CreateDocumentOrganizationalUnit organization = new CreateDocumentOrganizationalUnit(master, extractData.PersBehor, extractData.Rights, extractData.TermReg, extractData.Behor, extractData.PlanTid, extractData.TermByte, extractParameters.CompanyName);
            Log(" -- Create document -- ");

            Organization organizationEntry = organization.Create(dateSets.GetNamedPeriods());
            organization.RemoveEntries(organizationEntry);


            Log(" -- Serialize organisation -- ");
            Stopwatch swOrg = DocumentSerializer.SerializeWatch(organizationEntry, organizationFileName);

            Log(" -- Serialize registrations --");
            Stopwatch swReg = DocumentSerializer.SerializeWatch("Registrations", extractData.Jour.Journal(), registrationFileName);

            swAll.Stop();
            Log(" -- Total time {0:0.000}s", swAll.Elapsed.TotalSeconds);
            Log(" -- Extract time (db) {0:0.000}s", extractData.StopWatchExtract.Elapsed.TotalSeconds);
            Log(" -- Document build time {0:0.000}s", organization.StopwatchBuild.Elapsed.TotalSeconds);
            // The two "Serialize time" lines give the organization file first, then the
            // registrations file.
            Log(" -- Serialize time {0:0.000}s", swOrg.Elapsed.TotalSeconds);
            Log(" -- Serialize time {0:0.000}s", swReg.Elapsed.TotalSeconds);
        }

        private static void Log(string format, params object[] args)
        {
            m_master.log(new LogObject(string.Format(format, args)));
        }
    }
}
