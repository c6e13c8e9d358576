/*
 * Builds the list of client editors this component offers and, separately, writes objects or
 * arrays as gzip-compressed XML files. Create first registers display texts for a series of enum
 * types with LocalizedEnum, then calls one factory per editor and appends each result to a single
 * list that it returns. Several editors are handed to later factory calls as arguments, so the
 * build order carries the dependencies between editors. Each public Serialize overload derives a
 * timestamped file name, opens a compressing stream over a new file, and passes that stream to a
 * private overload that runs XmlSerializer. The class holds no state of its own; the only lasting
 * effect outside the files written is the enum text registration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.IO;
using System.IO.Compression;

using LanvoTo.Items.Rubberband;
using LanvoTo.WebTime.Bocif;
using LanvoTo.Contracts;
using Availability = LanvoTo.Contracts.Availability;

namespace LanvoTo.Component.Organization.Items.RubberBand
{
    /// <summary>
    /// Static entry point: the serialization helpers are independent of each other, while Create
    /// depends on RegisterEnumTypes running first.
    /// </summary>
    public static class RubberBandHelper
    {
        #region Serialize methods for a developer's convenience
        /// <summary>
        /// Writes the whole array as one XML document, with a custom root element, into a new gzip
        /// file named from the prefix and the current local time.
        /// </summary>
        public static void Serialize<T>(string rootName, T[] entries, string fileNamePrefix)
        {
            // The name is relative, so the file lands in the process's current working directory.
            string fileName = FileNameGZ(fileNamePrefix);
            // FileMode.CreateNew throws IOException when the file already exists. The name only
            // changes once per second, so two calls with the same prefix inside the same second
            // make the second call fail before anything is written.
            using (GZipStream fileStream = new GZipStream(new FileStream(fileName, FileMode.CreateNew), CompressionMode.Compress))
            {
                // Disposing the GZipStream at the end of the using block also disposes the
                // FileStream it wraps. That disposal writes the gzip trailer, so the file is only
                // complete once the block exits.
                Serialize(rootName, entries, fileStream);
            }
        }


        /// <summary>
        /// Accepts any writable stream, so the same XML could go to a stream that is not
        /// compressed. Only the file-based overload above calls it.
        /// </summary>
        static void Serialize<T>(string rootName, T[] entries, System.IO.Stream outputStream)
        {
            // Without this override, XmlSerializer names the root of an array of T after the
            // element type, in the form ArrayOfT. The override replaces that default with rootName
            // and puts the root element in the fixed namespace shown.
            XmlAttributeOverrides overrides = new XmlAttributeOverrides();
            overrides.Add(typeof(T[]), new XmlAttributes { XmlRoot = new XmlRootAttribute { ElementName = rootName, Namespace = "http://www.lanvoto.se/2008/webTime" } });
            // The overrides must be passed to the constructor, because the serializer's mapping is
            // fixed when it is built.
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(T[]), overrides);
            // A null entries array is written as an empty document marked nil by XmlSerializer; an
            // empty array gives a root element with no children.
            xmlSerializer.Serialize(outputStream, entries);
        }


        /// <summary>
        /// Single-object counterpart of the array overload. The root element and namespace come
        /// from T's own XML attributes or its type name, since no overrides are applied.
        /// </summary>
        static void Serialize<T>(T entry, Stream outputStream)
        {
            // The serializer is built for the declared type T and not for entry's runtime type. A
            // derived instance therefore needs XmlInclude on T, or serialization throws
            // InvalidOperationException.
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            serializer.Serialize(outputStream, entry);
        }

        /// <summary>
        /// Public wrapper for one object. File naming, the CreateNew collision rule and stream
        /// disposal work the same way as in the array overload.
        /// </summary>
        public static void Serialize<T>(T entry, string fileNamePrefix)
        {
            string fileName = FileNameGZ(fileNamePrefix);
            // The same collision rule applies: an existing file with the generated name makes the
            // FileStream constructor throw.
            using (GZipStream fileStream = new GZipStream(new FileStream(fileName, FileMode.CreateNew), CompressionMode.Compress))
            {
                Serialize(entry, fileStream);
            }
        }


        /// <summary>
        /// Builds the output file name from the caller's prefix, the local time to the second and a
        /// fixed double extension.
        /// </summary>
        static string FileNameGZ(string fileNamePrefix)
        {
            // The double extension marks the file as XML inside a gzip wrapper, which matches how
            // both public overloads write it.
            string gZipExtension = ".xml.gz";
            // Uses local time, not UTC, so names follow the machine's time zone. Around a
            // daylight-saving change, two different moments can produce the same name.
            DateTime now = DateTime.Now;
            // Worked example: prefix "dump" at 14:05:09 gives "dump-" followed by the year, month
            // and day joined by hyphens, then "-140509.xml.gz". The prefix is used exactly as
            // given, so path separators in it select a subdirectory, and that directory must
            // already exist.
            string fileName = string.Format("{0}-{1:yyyy-MM-dd-HHmmss}{2}", fileNamePrefix, now, gZipExtension);
            return fileName;
        }

        #endregion


        /// <summary>Create editors</summary>        
        public static List<SimpleClientEditor> Create()
        {
            // Runs before any editor is built and on every call to Create. What repeated
            // registration of the same enum types does is decided by LocalizedEnum.
            RegisterEnumTypes();

            // The returned list keeps the order of the Add calls below; each editor is added once
            // it has been created.
            List<SimpleClientEditor> editors = new List<SimpleClientEditor>();

            SimpleClientEditor employee = EditorEmployee.Create();
            editors.Add(employee);

            SimpleClientEditor orgUnit = EditorOrganizationalUnit.Create();
            editors.Add(orgUnit);

            SimpleClientEditor terminal = EditorTerminal.Create();
            editors.Add(terminal);

            // All unit accounts for the organizational unit.
            SimpleClientEditor accountRegister = EditorUnitAccount.Create(
                "LanvoTo.zalnebex.se/RubberBand/UnitAccountRegister",
                AccountDomain.ReservedTimeAccountDomain,
                DefaultValueLockedByAttest.LockedByAttest
                );
            // This register uses the reserved time account domain with the attest lock on by
            // default. The project variant below passes a null domain and has the lock off.
            editors.Add(accountRegister);

            // Kept in its own variable because the second account group tree and the account
            // domain editor below both take it.
            SimpleClientEditor projectAccountRegister = EditorUnitAccount.Create(
                "LanvoTo.zalnebex.se/RubberBand/ProjectUnitAccountRegister",
                null,
                DefaultValueLockedByAttest.NotLockedByAttest
                );
            editors.Add(projectAccountRegister);

            // All time accounts for the organizational unit.
            SimpleClientEditor timeAccountRegister = EditorTimeAccountSecond.Create(
                "LanvoTo.zalnebex.se/RubberBand/TimeAccountRegister",
                EditorTimeAccountSecond.AccountMode.Time,
                AccountDomain.ReservedTimeAccountDomain,
                DefaultValueLockedByAttest.LockedByAttest
                );
            // Time-mode counterpart of the unit account register above. Together they are the two
            // registers the first account group tree takes.
            editors.Add(timeAccountRegister);

            // Like the project unit register, this uses a null account domain and no attest lock.
            // The second group tree and the account domain editor receive it.
            SimpleClientEditor projectTimeAccountRegister = EditorTimeAccountSecond.Create(
                "LanvoTo.zalnebex.se/RubberBand/ProjectTimeAccountRegister",
                EditorTimeAccountSecond.AccountMode.Time,
                null,
                DefaultValueLockedByAttest.NotLockedByAttest
                );
            editors.Add(projectTimeAccountRegister);

            // A read only view of accounts for the organizational unit.
            SimpleClientEditor accountRegisterReadOnly = EditorAccountReadonly.Create(
                "LanvoTo.zalnebex.se/RubberBand/AccountRegister",
                AccountDomain.ReservedTimeAccountDomain
                );
            // Read-only view restricted to the reserved time account domain.
            editors.Add(accountRegisterReadOnly);


            // A union of all accounts, from all account domains.
            SimpleClientEditor allAccounts1 = EditorAccountList.Create(
                true,
                "LanvoTo.zalnebex.se/RubberBand/AccountsFromAllAccountDomainsTimeAccountsIncluded"
                );

            // The two account-list editors differ only in the boolean flag and their identifier
            // string.
            SimpleClientEditor allAccounts2 = EditorAccountList.Create(
                false,
                "LanvoTo.zalnebex.se/RubberBand/AccountsFromAllAccountDomainsTimeAccountsExcluded"
                );

            editors.Add(allAccounts1);
            editors.Add(allAccounts2);

            // The account group tree.
            SimpleClientEditor accountGroupTree = EditorAccountGroupTree.Create(
                "Redovisning/Konton",
                "LanvoTo.zalnebex.se/RubberBand/AccountGroupTreeRegister/Time",
                accountRegister,
                timeAccountRegister,
                null
                );

            // The first tree has a path-like first argument and is built from the time-domain
            // registers, the unit account register and the time account register.
            editors.Add(accountGroupTree);

            // Reassigning accountGroupTree drops the only local reference to the first tree, which
            // is now held only by the list. Every later use of this variable refers to the second
            // tree, built from the project registers with a null first argument.
            accountGroupTree = EditorAccountGroupTree.Create(
                null,
                "LanvoTo.zalnebex.se/RubberBand/AccountGroupTreeRegister",
                projectAccountRegister,
                projectTimeAccountRegister,
                null
                );

            editors.Add(accountGroupTree);

            // Receives the second, project-based tree together with the two project registers.
            // Moving this call above the reassignment would silently give it the time-domain tree
            // instead.
            SimpleClientEditor accountDomain = EditorAccountDomain.Create(
                accountGroupTree,
                projectAccountRegister,
                projectTimeAccountRegister,
                null
                );
            editors.Add(accountDomain);

            // Assignment between activity and accounting.
            SimpleClientEditor activityAccountAssignment = EditorActivityAccountAssignment.Create();
            // Built before the activity editor because it is passed into that editor's factory.
            editors.Add(activityAccountAssignment);

            SimpleClientEditor activity = EditorActivity.Create(activityAccountAssignment);
            editors.Add(activity);

            SimpleClientEditor activityRelationship = EditorActivityRelationship.Create();
            editors.Add(activityRelationship);

            #region prepar for proj
            // Depends on both the activity editor and the activity relationship editor, so it must
            // come after them.
            SimpleClientEditor prepearForProject = EditorProject.Create(activity, activityRelationship);
            editors.Add(prepearForProject);

            #endregion

            SimpleClientEditor timeRAppSw = EditorTimeRAppSw.Create();
            editors.Add(timeRAppSw);

            // The two operating-system software editors differ in the first argument: this one has
            // a path-like string, the one below has null. Each has its own identifier.
            SimpleClientEditor timeROsSw = EditorTimeROsSw.Create("Terminal/Programvara/Terminal os", "LanvoTo.zalnebex.se/RubberBand/TimeROsSoftwareRegister");
            editors.Add(timeROsSw);

            SimpleClientEditor timeROsSw3 = EditorTimeROsSw.Create(null, "LanvoTo.zalnebex.se/RubberBand/TimeROsSoftwareRegisterList");
            editors.Add(timeROsSw3);


            SimpleClientEditor timeZone = EditorTimeZone.Create();
            editors.Add(timeZone);

            SimpleClientEditor subsidiary = EditorSubsidiary.Create();
            editors.Add(subsidiary);

            // One registration reason editor per RegistrationReasonGroupFunction value. Each is
            // kept so that the matching group editor below can take it.
            SimpleClientEditor regReasonRegG = EditorRegistrationReason.Create(RegistrationReasonGroupFunction.Registration);
            editors.Add(regReasonRegG);

            SimpleClientEditor regReasonSchedPlan = EditorRegistrationReason.Create(RegistrationReasonGroupFunction.SchedulePlanning);
            editors.Add(regReasonSchedPlan);

            SimpleClientEditor regReasonSchedSwap = EditorRegistrationReason.Create(RegistrationReasonGroupFunction.ScheduleSubstitution);
            editors.Add(regReasonSchedSwap);

            // Each group editor is paired with the reason editor of the same function. Mixing the
            // pairs would bind a group to reasons of another function.
            editors.Add(EditorRegistrationReasonGroup.Create(regReasonRegG, RegistrationReasonGroupFunction.Registration));
            editors.Add(EditorRegistrationReasonGroup.Create(regReasonSchedPlan, RegistrationReasonGroupFunction.SchedulePlanning));
            editors.Add(EditorRegistrationReasonGroup.Create(regReasonSchedSwap, RegistrationReasonGroupFunction.ScheduleSubstitution));

            // The group list editor and the other list editors built in this method take no editor
            // arguments.
            editors.Add(EditorRegistrationReasonGroupList.Create());

            // Org. Unit without accounts.
            SimpleClientEditor organizationalUnit = EditorOrganizationalUnitList.Create();
            editors.Add(organizationalUnit);

            editors.Add(EditorEmployeePermissionList.Create());
            editors.Add(EditorEmployeeGroupPermissionList.Create());

            SimpleClientEditor employESS = EditorEmployeeList.Create();
            editors.Add(employESS);

            SimpleClientEditor groupRollESS = EditorRoleList.Create();
            editors.Add(groupRollESS);

            // Combines the role list and the employee list built just above. Both must exist
            // before this call.
            SimpleClientEditor employeeGroupESS = EditorEmployeeGroup.Create(
                groupRollESS, //Can be used for the Planning and HR Role.
                employESS
                );

            editors.Add(employeeGroupESS);

            // The read-only interval type editor is shared: the interval category, seasonal
            // schedule interval and seasonal schedule editors all take it.
            SimpleClientEditor scheduleIntervalTypeReadOnly = EditorScheduleIntervalType.CreateReadOnly();
            editors.Add(scheduleIntervalTypeReadOnly);

            SimpleClientEditor scheduleIntervalTypeCategory = EditorScheduleIntervalCategory.Create(scheduleIntervalTypeReadOnly);
            editors.Add(scheduleIntervalTypeCategory);

            // Unlike the read-only one, this regular interval type editor is not passed to any
            // other editor here.
            SimpleClientEditor scheduleIntervalTypeRegular = EditorScheduleIntervalType.Create();
            editors.Add(scheduleIntervalTypeRegular);

            editors.Add(EditorRegistrationReasonList.Create());

            // Each EditorNamedPeriod call uses a new instance. The arguments are a flag, a
            // path-like string, an identifier, a predicate over NamedPeriod and a distinct
            // integer. This editor and the next accept every period, so they are the only ones
            // here that include periods of the Unknown category.
            editors.Add(new EditorNamedPeriod().Create(
                true,
                "Redovisning/Datumregler/alla aktiva",
                "LanvoTo.zalnebex.se/RubberBand/NamedPeriodNoDeleted",
                f => { return true; },
                1));

            // Same constant-true predicate as the editor above; only the flag, the strings and the
            // integer 2 differ.
            editors.Add(new EditorNamedPeriod().Create(
                false,
                "Redovisning/Datumregler/alla",
                "LanvoTo.zalnebex.se/RubberBand/NamedPeriod",
                f => { return true; },
                2));

            // From here on, each predicate keeps exactly one NamedPeriodCategory. For example, a
            // period whose Category is Holidays passes only the filter of the editor numbered 4.
            editors.Add(new EditorNamedPeriod().Create(
                true,
                "Redovisning/Datumregler/Kalenderdagar",
                "LanvoTo.zalnebex.se/RubberBand/NamedPeriod/Filter-CalendarDay",
                f => { return f.Category == NamedPeriodCategory.CalendarDay; },
                3));

            // The filters are written as anonymous delegates from here on, but they do the same as
            // the lambda form above.
            editors.Add(new EditorNamedPeriod().Create(
                true,
                "Redovisning/Datumregler/Helgdagar",
                "LanvoTo.zalnebex.se/RubberBand/NamedPeriod/Filter-Holidays",
                delegate(NamedPeriod f) { return f.Category == NamedPeriodCategory.Holidays; },
                4));

            editors.Add(new EditorNamedPeriod().Create(
                true,
                "Redovisning/Datumregler/Arbetsdagar",
                "LanvoTo.zalnebex.se/RubberBand/NamedPeriod/Filter-Workdays",
                delegate(NamedPeriod f) { return f.Category == NamedPeriodCategory.Workdays; },
                5));

            editors.Add(new EditorNamedPeriod().Create(
                true,
                "Redovisning/Datumregler/Regler",
                "LanvoTo.zalnebex.se/RubberBand/NamedPeriod/Filter-Rules",
                delegate(NamedPeriod f) { return f.Category == NamedPeriodCategory.Rules; },
                6));

            // The integers 1 through 7 run in the same order as these calls. Adding another
            // named-period editor means choosing an unused value.
            editors.Add(new EditorNamedPeriod().Create(
                true,
                "Redovisning/Datumregler/Övriga dagar",
                "LanvoTo.zalnebex.se/RubberBand/NamedPeriod/Filter-SpecialDays",
                delegate(NamedPeriod f) { return f.Category == NamedPeriodCategory.SpecialDays; },
                7));

            editors.Add(EditorOrganizationalUnitLight.Create());

            // Takes the shared read-only interval type editor. The resulting editor feeds the
            // season editor below.
            SimpleClientEditor seasonalScheduleInterval =
                EditorSeasonalScheduleInterval.Create(
                    scheduleIntervalTypeReadOnly
                );
            editors.Add(seasonalScheduleInterval);

            // Chain of dependencies: the seasonal interval editor goes into the season editor,
            // which goes into the seasonal schedule editor, so these three calls must stay in this
            // order.
            SimpleClientEditor scheduleSeason =
                EditorScheduleSeason.Create(
                    seasonalScheduleInterval
                );
            editors.Add(scheduleSeason);

            // The seasonal schedule takes both the season editor and the shared read-only interval
            // type editor.
            SimpleClientEditor seasonalSchedule =
            EditorSeasonalSchedule.Create(
                scheduleSeason,
                scheduleIntervalTypeReadOnly
            );
            editors.Add(seasonalSchedule);

            editors.Add(EditorTimeRBaseParameters.Create());


            // Schedule Editor


            SimpleClientEditor intervalEditor = EditorScheduleGroupIntervals.CreateIntervalEditor();
            // The interval editor comes from a separate factory method on the same class. It is
            // added to the list on its own and also passed into the group editor on the next line.
            editors.Add(intervalEditor);

            editors.Add(EditorScheduleGroupIntervals.Create(intervalEditor));


            // Diagnostics
            editors.Add(EditorServerSettings.Create());

            // The caller receives a new list on every call, so adding to or removing from it does
            // not affect later calls.
            return editors;
        }


        /// <summary>
        /// Registers a Swedish display text for each value of each listed enum type, one dictionary
        /// per type. A dictionary initializer throws ArgumentException if a key appears twice,
        /// which would make Create fail before any editor is built. Enum values left out of a
        /// dictionary get no text from here.
        /// </summary>
        static void RegisterEnumTypes()
        {
            //NamedPeriod.Category
            LocalizedEnum.RegisterType(new Dictionary<NamedPeriodCategory, string>
            {
                { NamedPeriodCategory.CalendarDay, "Kalenderdagar" },
                { NamedPeriodCategory.Holidays, "Helgdagar" },
                { NamedPeriodCategory.Rules, "Regler" },
                { NamedPeriodCategory.SpecialDays, "Övriga dagar" },

                { NamedPeriodCategory.Unknown, "Okänd" },
                { NamedPeriodCategory.Workdays, "Arbetsdagar" }
            });


            //RegistrationReason.RegistrationDatePrompt
            LocalizedEnum.RegisterType(new Dictionary<RegistrationDatePrompt, string>
            {
                { RegistrationDatePrompt.From, "Fråndatum" },
                { RegistrationDatePrompt.None, "Ingen" },
                { RegistrationDatePrompt.Range, "Till- och Fråndatum" }
            });


            //RegistrationReason.RegistrationUsage
            LocalizedEnum.RegisterType(new Dictionary<RegistrationUsage, string>
            {
                { RegistrationUsage.Manual, "Tidkorrigering" },
                { RegistrationUsage.Terminal, "Terminal" },
                { RegistrationUsage.TerminalAndManual, "Terminal och Tidkorrigering" }
            });
            

            //RegistrationReason.RegistrationGroupFunction
            LocalizedEnum.RegisterType(new Dictionary<RegistrationReasonGroupFunction, string>
            {
                { RegistrationReasonGroupFunction.Registration, "Registrering" },
                { RegistrationReasonGroupFunction.SchedulePlanning, "Schemaplanering" },
                { RegistrationReasonGroupFunction.ScheduleSubstitution, "Schemabyte" }
            });


            //TimeAccount.AccountType
            LocalizedEnum.RegisterType(new Dictionary<StandardAccountType, string>
            {
                { StandardAccountType.Absence, "Frånvaro" },
                { StandardAccountType.Offsite, "Närvarande frånvaro" },
                { StandardAccountType.Attendence, "Närvaro enligt plan" },
                { StandardAccountType.Flextime, "Flex" },
                { StandardAccountType.NightAndHoliday, "Obekväm" },
                { StandardAccountType.Overtime, "Övertid" },
                { StandardAccountType.PlannedAttendence, "Planerad närvaro" },
                { StandardAccountType.Supplement, "Tillägg" },
                { StandardAccountType.TimeBank, "Tidbank" },
                { StandardAccountType.TotalAttendence, "Utfall" },
                { StandardAccountType.Unknown, "Övrigt" },

                { StandardAccountType.Calculated, "Beräkning" },
                { StandardAccountType.Project, "Används inte -- Projekt --" },
                { StandardAccountType.OnCall, "Beredskap" },
            });


            //TimeAccount.Resolution
            LocalizedEnum.RegisterType(new Dictionary<TimeAccountResolution, string>
            {
                { TimeAccountResolution.Days, "Dagar" },
                { TimeAccountResolution.Seconds, "Sekunder" },
            });


            //ScheduleIntervalType.StandardType
            LocalizedEnum.RegisterType(new Dictionary<ScheduleStandardIntervalType, string>
            {
                { ScheduleStandardIntervalType.Absence, "Frånvaro" },
                { ScheduleStandardIntervalType.IllegalAbsence, "Otillåten frånvaro" },
                { ScheduleStandardIntervalType.AccountingPeriodBorder, "Avstämningspunkt" },
                { ScheduleStandardIntervalType.Aggregate1, "Summa 1" },
                { ScheduleStandardIntervalType.Aggregate2, "Summa 2" },
                { ScheduleStandardIntervalType.Attendence, "Närvaro enligt plan" },
                { ScheduleStandardIntervalType.Break, "Rast/Paus" },
                { ScheduleStandardIntervalType.FlextimeDeposit, "Plusflex" },
                { ScheduleStandardIntervalType.FlextimeWithdrawal, "Minusflex" },
                { ScheduleStandardIntervalType.LeaveOfAbsence, "Tjänstledigt" },
                { ScheduleStandardIntervalType.NightAndHoliday, "Obekväm" },
                { ScheduleStandardIntervalType.Offsite, "Tjänsteresa" },
                { ScheduleStandardIntervalType.Overtime, "Övertid" },
                { ScheduleStandardIntervalType.ParentalLeave, "Föräldraledig" },
                { ScheduleStandardIntervalType.ParttimeOvertime, "Mertid" },
                { ScheduleStandardIntervalType.PersonalTime, "Personlig tid" },
                { ScheduleStandardIntervalType.PlannedAttendence, "Planerad närvaro" },
                { ScheduleStandardIntervalType.SickLeave, "Sjuk" },
                { ScheduleStandardIntervalType.StaggeredWorkingHours, "Förskjuten arbetstid" },
                { ScheduleStandardIntervalType.StandardWorkingTime1, "Arbetstidsmått 1" },
                { ScheduleStandardIntervalType.StandardWorkingTime2, "Arbetstidsmått 2" },
                { ScheduleStandardIntervalType.Supplement, "Tillägg" },
                { ScheduleStandardIntervalType.TotalAttendence, "Utfall" },
                { ScheduleStandardIntervalType.Unknown, "Övrigt" },
                { ScheduleStandardIntervalType.Vacation, "Semester" },
                { ScheduleStandardIntervalType.ResultingAccountIntervals, "Kontointervall" },
                { ScheduleStandardIntervalType.OnCall, "Beredskap" },
            });


            //Person.Availability
            LocalizedEnum.RegisterType(new Dictionary<Availability, String>
            {
                { Availability.Available, "Tillgänglig" },
                { Availability.AvailableOutside, "Tillgänglig(ute)" },
                { Availability.NotAvailable, "Ej anträffbar" },
                { Availability.Unknown, "Okänt" }
            });


            //TimeTerminal.ProximityReaderModel
            LocalizedEnum.RegisterType(new Dictionary<ProximityReaderModels, String>
            {
                { ProximityReaderModels.None, "Ingen" },
                { ProximityReaderModels.Cotag, "Cotag" },
                { ProximityReaderModels.EM4102, "EM4102" },
                { ProximityReaderModels.MiFare, "MiFare" },
                { ProximityReaderModels.Idesco, "Idesco" },
                { ProximityReaderModels.Indala, "Indala" },
                { ProximityReaderModels.IdescoEM4102, "IdescoEM4102" },
                { ProximityReaderModels.MiFare7byte, "MiFare7byte" }
            });


            //PayrollAccountCode.UnitType
            LocalizedEnum.RegisterType(new Dictionary<PayrollAccountCodeUnit, String>
            {
                { PayrollAccountCodeUnit.Days, "Arbetsdagar" },
                { PayrollAccountCodeUnit.DaysHours, "Dagar/Timmar" },
                { PayrollAccountCodeUnit.DaysHoursHundreds, "Dagar/Timmar/Decimaltimmar" },
                { PayrollAccountCodeUnit.DaysHoursMinutes, "Dagar/Timmar/Minuter" },
                { PayrollAccountCodeUnit.Default, "Standard" },
                { PayrollAccountCodeUnit.Hours, "Timmar" },
                { PayrollAccountCodeUnit.HoursHundreds, "Timmar/Decimaltimmar" },
                { PayrollAccountCodeUnit.HoursMinutes, "Timmar/Minuter" },
                { PayrollAccountCodeUnit.Minutes, "Minuter" },
                { PayrollAccountCodeUnit.Percent, "Procent" },
                { PayrollAccountCodeUnit.CalendarDays, "Kalenderdagar" },
                { PayrollAccountCodeUnit.Number, "Antal" },
            });

            //PayrollAccountCode.RoundOffRule
            LocalizedEnum.RegisterType(new Dictionary<PayrollAccountCodeRoundOffRule, String>
            {
                { PayrollAccountCodeRoundOffRule.Ceiling, "Tak" },
                { PayrollAccountCodeRoundOffRule.Default, "Standard" },
                { PayrollAccountCodeRoundOffRule.Floor, "Golv" },
                { PayrollAccountCodeRoundOffRule.Round, "Avrunda" },
                { PayrollAccountCodeRoundOffRule.Truncate, "Trunkera" }
            });

            //PayrollAccountCode.Grouping
            LocalizedEnum.RegisterType(new Dictionary<PayrollAccountCodeGrouping, String>
            {
                { PayrollAccountCodeGrouping.ByDay, "Per Dag" },
                { PayrollAccountCodeGrouping.ByPeriod, "Per Period" },
                { PayrollAccountCodeGrouping.Continuous, "Kontinuerlig" },
                { PayrollAccountCodeGrouping.Default, "Standard" },
                { PayrollAccountCodeGrouping.ContinuousFullDays, "Kontinuerlig hela dagar" }
            });

            //PayrollAccountCode.Period
            LocalizedEnum.RegisterType(new Dictionary<PayrollAccountCodePeriod, String>
            {
                { PayrollAccountCodePeriod.PeriodBalance, "Period saldo" },
                { PayrollAccountCodePeriod.CumulativeBalance, "Saldo" }
            });

            //PayrollAccountCode.CostCentreCodeMode
            LocalizedEnum.RegisterType(new Dictionary<PayrollAccountCodeCostCentreCodeMode, String>
            {
                { PayrollAccountCodeCostCentreCodeMode.NotUsed , "Kostnadsställekod skrivs ej ut"},
                { PayrollAccountCodeCostCentreCodeMode.IfCostCentreCodeNotHome , "Kostnadsställekod skrivs ut för avvikande kostnadsställe"},
                { PayrollAccountCodeCostCentreCodeMode.Always , "Kostnadsställekod skrivs ut"},
                { PayrollAccountCodeCostCentreCodeMode.AccountCodeOnlyIfCostCentreCodeNotHome , "Lönefilstransaktionen kommer endast med för avvikande kostnadsställe"},
            });

            //ActivityRelationship.RelationType          
            LocalizedEnum.RegisterType(new Dictionary<ActivityRelationshipType, String>
            {
                { ActivityRelationshipType.FinishToFinish, "Slut till slut" },
                { ActivityRelationshipType.FinishToStart, "Slut till start" },
                { ActivityRelationshipType.StartToStart, "Start till start" }
            });

            //Project.Status
            LocalizedEnum.RegisterType(new Dictionary<ProjectStatus, String>
            {
                { ProjectStatus.Active, "Aktiv" },
                { ProjectStatus.Cancelled, "Avbruten" },
                { ProjectStatus.Completed, "Färdigt" },
                { ProjectStatus.Inactive, "Inaktiv" }
            });
        }
    }
}
