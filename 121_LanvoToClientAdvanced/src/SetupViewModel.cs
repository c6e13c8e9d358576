/*
 * Drives a WPF setup screen that loads an organization definition from a local XML file or from a
 * remote contract list, lets the user tick contracts and their rules, and then pushes the missing
 * parts into the current organization through BocifModel.Current. Opening a file or choosing a
 * download entry deserialises the XML into _importedOrganization and rebuilds Contracts through
 * SetupGUI. The import command later reads both of these, so a file or download must be opened
 * before importing. Long-running steps are handed to DoAsyncWork, and progress is reported by
 * assigning lines to StatusInfo, which appends them to one growing log.
 */
namespace LanvoTo.Client.Advanced
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows.Input;
    using System;
    using System.Globalization;
    using System.Xml.Linq;
    using System.Windows;
    using System.Text;
    using System.Text.RegularExpressions;
    using M3.Presentation.ViewModel;
    using LanvoTo.WebTime.Bocif;
    using LanvoTo.WebTime.DataModels;
    using PRITANEX.Shared.DateSet;
    /// <summary>
    /// The file, download and import commands share the state held here: _importedOrganization,
    /// Contracts, the download list and the status log. Nothing resets it between imports; each
    /// open replaces it.
    /// </summary>
    public class SetupViewModel : ViewModel
    {
        #region Initializer
        /// <summary>
        /// Wires the four commands, seeds the download list with the placeholder entry and selects
        /// it, then starts fetching the remote contract list. Selecting the placeholder here takes
        /// the setter's else branch because the backing field is still null, so construction never
        /// triggers a download.
        /// </summary>
        public SetupViewModel(ViewModel parent) : base(parent)
        {

            OpenFileCommand = new DelegateCommand(OnOpenFileCommand);
            ImportContractCommand = new DelegateCommand(OnImportContractCommand);
            DownloadContractCommand = new DelegateCommand(OnDownloadContractCommand);
            CheckBasicSetupCommand = new DelegateCommand(OnCheckBasicSetupCommand);
            // Contract names are appended directly after this base, so it must end with a
            // separator; for example, name "A" becomes base + "A.xml".
            ContractDownloadUri = "http://downloads.example/contracts/";
            _statusInfo = new StringBuilder();
            // The placeholder stays at index 0, and names fetched by GetContractsContent are
            // appended after it.
            _availableContractsToDownload = new List<string>() { "-- Välj avtal --" };
            SelectedContractToDownload = _availableContractsToDownload[0];
            // Raised here for the placeholder-only list; GetContractsContent raises the list
            // change again once remote names have been appended.
            this.RaisePropertyChangedEvent("AvailableContractsToImport", "SelectedContractToDownload");
            GetContractsContent();
        }

        /// <summary>
        /// Backs AvailableContractsToImport. The same instance is mutated in place, so bindings
        /// only refresh when the change notification is raised.
        /// </summary>
        private List<string> _availableContractsToDownload;
        /// <summary>
        /// Holds the last organization deserialised by OpenFile or OpenXml. The import command
        /// reads its named periods, intervals, planned schedules, accounts and salary periods.
        /// </summary>
        private Organization _importedOrganization;
        /// <summary>
        /// Accumulates every line assigned to StatusInfo and is never cleared.
        /// </summary>
        StringBuilder _statusInfo;
        string _selectedContractToImport;

        public string Name
        {
            get { return "Uppsättning"; }
        }

        public ICommand OpenFileCommand { get; set; }

        public ICommand ImportContractCommand { get; set; }

        public ICommand DownloadContractCommand { get; set; }

        public ICommand CheckBasicSetupCommand { get; set; }

        /// <summary>
        /// Built by SetupGUI from the imported organization. It stays null until a file or download
        /// has been opened, and the import command enumerates it.
        /// </summary>
        public ObservableCollection<SelectableContract> Contracts { get; set; }

        public string ContractDownloadUri { get; set; }

        /// <summary>
        /// Returns the live download list field itself, not a copy.
        /// </summary>
        public List<string> AvailableContractsToImport
        {
            get { return _availableContractsToDownload; }
        }

        public string SelectedContractToDownload
        {
            get { return _selectedContractToImport; }
            // Downloads only when a previous selection exists, the new value is not the
            // placeholder, and it differs from the current one. For example, the constructor sets
            // the placeholder while the field is null, so nothing loads. Picking "A" afterwards
            // stores it and calls OnDownloadContractCommand. Picking "A" again, or picking the
            // placeholder, only stores the value.
            set
            {
                if (_selectedContractToImport != null && value != "-- Välj avtal --" && _selectedContractToImport != value)
                {
                    // The field is assigned before the command runs so that the download reads the
                    // new name.
                    _selectedContractToImport = value;
                    OnDownloadContractCommand();
                }
                else
                {
                    _selectedContractToImport = value;
                }

                // Raised in both branches, even when the value did not change.
                this.RaisePropertyChangedEvent("SelectedContractToDownload");
            }
        }

        public string StatusInfo
        {

            // Returns the whole log, with one line per assignment so far.
            get
            {
                return _statusInfo.ToString();
            }
            // Setting does not replace the text; each value is appended as a new line, so setting
            // "a" and then "b" reads as two lines. The notification makes the bound view re-read
            // the full log.
            set
            {
                _statusInfo.AppendLine(value);
                this.RaisePropertyChangedEvent("StatusInfo");
            }
        }

        #endregion

        #region Private functions

        /// <summary>
        /// Loads base + selected name + ".xml" inside DoAsyncWork and hands the document to
        /// OpenXml, which replaces _importedOrganization and the Contracts list. A failure in
        /// XDocument.Load is not caught in this method; it leaves the delegate and goes to
        /// DoAsyncWork.
        /// </summary>
        private void OnDownloadContractCommand()
        {
            if (SelectedContractToDownload != null)
            {
                DoAsyncWork(() =>
                {
                    // Logged before loading, so the log shows which contract was requested even
                    // when the load then fails.
                    StatusInfo = "Downloading contract " + SelectedContractToDownload;
                    XDocument doc = XDocument.Load(ContractDownloadUri + SelectedContractToDownload + ".xml");
                    this.OpenXml(doc);
                });
            }
        }
        /// <summary>
        /// Reads content.xml under the base address and appends the text of each contract element
        /// to the download list. A trailing ".xml" is dropped, so "A.xml" becomes "A" and a plain
        /// "B" stays "B". This matters because OnDownloadContractCommand adds ".xml" back. The
        /// second delegate given to DoAsyncWork raises the list change so the view shows the
        /// appended names.
        /// </summary>
        private void GetContractsContent()
        {
            DoAsyncWork(() =>
            {
                StatusInfo = "Reading content from " + ContractDownloadUri;
                XDocument doc = XDocument.Load(ContractDownloadUri + "content.xml");
                // The document root must be a contracts element; otherwise Element returns null
                // and the call to Elements on it throws.
                _availableContractsToDownload.AddRange(from o in doc.Element("contracts").Elements("contract") select (o.Value.EndsWith(".xml") ? o.Value.Substring(0, o.Value.Length - ".xml".Length) : o.Value));
            },
            () =>
            {
                this.RaisePropertyChangedEvent("AvailableContractsToImport");
            });
        }
        /// <summary>
        /// Seeds the standard named periods from GetStandardNamedPeriods into the current
        /// organization. Periods whose names match the year pattern are created as hidden and
        /// deleted, but only when no equal period exists. All other standard periods are updated,
        /// but only when they already exist. Each create or update failure is logged and the loop
        /// continues.
        /// </summary>
        private void OnCheckBasicSetupCommand()
        {
            DoAsyncWork(() =>
            {
                StatusInfo = "--- Check basic content..";
                // These are pipe-separated paths passed to GetAll. Unlike the import list, this
                // one also names setting/terminalsetting and setting/serversetting and omits the
                // top-level accountgroup/account.
                string refreshAttributes = "setting/terminalsetting|setting/serversetting|namedperiod|scheduleintervaltype|plannedschedule/plannedscheduledetails"
                                         + "|accountdomain/accountgroup/account"
                                         + "|salaryperiod"
                                         + "|contract/contractreason/registrationreasongroup/registrationreason"
                                         + "|contract/contractnamedperiodreference"
                                         + "|contract/contractscheduleintervaltypereference"
                                         + "|contract/contractaccountreference"
                                         + "|contract/contractregistrationreasonreference"
                                         + "|contract/contractrule/contractrulenamedperiodreference"
                                         + "|contract/contractrule/contractrulescheduleintervaltypereference"
                                         + "|contract/contractrule/contractruleaccountreference"
                                         + "|contract/contractrule/contractruleregistrationreasonreference"
                                         + "|contract/contractrule/contractruleinterval/scheduleintervaltype"
                                         + "|contract/contractrule/contractruleinterval/account"
                                         + "|contract/contractrule/contractruleinterval/registrationreason";

                StatusInfo = "- Get current organization..";
                // First() takes the first organization returned and throws if the call returns
                // none.
                var organization = BocifModel.Current.Organization.GetAll(refreshAttributes).First();

                var namedPeriods = GetStandardNamedPeriods();
                // Splits the standard periods in two: names matching this pattern go to the create
                // loop, and all others go to the update loop.
                System.Text.RegularExpressions.Regex givenYearsToMatch = new System.Text.RegularExpressions.Regex("[a-öA-Ö]\\d[20]\\d{2}$");
                var newYearsNamedPeriods = (from o in namedPeriods where givenYearsToMatch.IsMatch(o.Name) select o);
                var otherNamedPeriods = (from o in namedPeriods where givenYearsToMatch.IsMatch(o.Name) == false select o);

                // Seeding runs only while at most five existing periods have names ending in
                // "2049". Once more than five do, the command only writes its start and done
                // lines.
                if(organization.Schedules.NamedPeriods.Count(o => o.Name.EndsWith("2049")) <= 5)
                {
                    foreach (var namedPeriod in newYearsNamedPeriods)
                    {
                        // Presence is decided by NamedPeriodComparer rather than by reference, and
                        // a new comparer is built for each check.
                        if (!organization.Schedules.NamedPeriods.Contains(namedPeriod, new NamedPeriodComparer()))
                        {
                            try
                            {
                                // These flags are set on the standard period object itself before
                                // Create, so the stored period is hidden and marked deleted.
                                namedPeriod.Category = NamedPeriodCategory.Hidden;
                                namedPeriod.IsDeleted = true;
                                namedPeriod.IsDeletedSpecified = true;
                                BocifModel.Current.NamedPeriods.Create(namedPeriod);
                                StatusInfo = "- NamedPeriod " + namedPeriod.Name + " created";
                            }
                            catch (Exception e)
                            {
                                StatusInfo = "*** ERROR creating " + namedPeriod.Name + " ex: " + e.Message;
                            }
                        }
                    }

                    // Periods outside the year pattern are never created here; those not already
                    // present are skipped.
                    foreach (var namedPeriod in otherNamedPeriods)
                    {
                        if (organization.Schedules.NamedPeriods.Contains(namedPeriod, new NamedPeriodComparer()))
                        {
                            try
                            {
                                // The update needs the stored period's internal id, which is
                                // looked up by exact Name. If no stored period has that Name,
                                // First throws inside the try and the error is logged.
                                string internalId = organization.Schedules.NamedPeriods.First(o => o.Name == namedPeriod.Name).Id.ToInternalIdentifier().Value;
                                // Passes the option recalculate=false along with the update.
                                BocifModel.Current.NamedPeriods.Update(namedPeriod, internalId, ViewPeriod.Now, new Dictionary<string, string>() { { "recalculate", "false" } });
                                StatusInfo = "- NamedPeriod " + namedPeriod.Name + " updated";
                            }
                            catch (Exception e)
                            {
                                StatusInfo = "*** ERROR updating " + namedPeriod.Name + " ex: " + e.Message;
                            }
                        }
                    }
                }

                StatusInfo = "--- Check basic content done!";
            });
        }
        /// <summary>
        /// Merges the opened organization into the current one in a fixed order. Named periods,
        /// schedule interval types and planned schedules are collected into one temporary
        /// organization and created in a single call. Then come account groups and accounts, then
        /// salary periods, and last the ticked contracts with their ticked rules. Items already
        /// present are found with each type's comparer and skipped. A prior open is required. Every
        /// create has its own try, so one failure is logged and the rest continue.
        /// </summary>
        private void OnImportContractCommand()
        {

            DoAsyncWork(() =>
            {

            StatusInfo = "--- Start import..";
            // Same shape as the basic-check list, but with accountgroup/account at top level and
            // without the setting paths.
            string refreshAttributes = "namedperiod|scheduleintervaltype|plannedschedule/plannedscheduledetails"
                                     + "|accountdomain/accountgroup/account|accountgroup/account"
                                     + "|salaryperiod"
                                     + "|contract/contractreason/registrationreasongroup/registrationreason"
                                     + "|contract/contractnamedperiodreference"
                                     + "|contract/contractscheduleintervaltypereference"
                                     + "|contract/contractaccountreference"
                                     + "|contract/contractregistrationreasonreference"
                                     + "|contract/contractrule/contractrulenamedperiodreference"
                                     + "|contract/contractrule/contractrulescheduleintervaltypereference"
                                     + "|contract/contractrule/contractruleaccountreference"
                                     + "|contract/contractrule/contractruleregistrationreasonreference"
                                     + "|contract/contractrule/contractruleinterval/scheduleintervaltype"
                                     + "|contract/contractrule/contractruleinterval/account"
                                     + "|contract/contractrule/contractruleinterval/registrationreason";

            StatusInfo = "- Get current organization";
            var organization = BocifModel.Current.Organization.GetAll(refreshAttributes).First();

            StatusInfo = "-- Create temporary organization";
            // Holds only the schedule parts that are new. Any array left unassigned keeps whatever
            // a new OrganizationScheduleCollection starts with.
            Organization tempOrg = new Organization();
            tempOrg.Schedules = new OrganizationScheduleCollection();

            StatusInfo = "- Comparing existing named periods with imported data";
            List<NamedPeriod> newNamedPeriods = new List<NamedPeriod>();
            // When the current organization has no named periods, every imported one is taken
            // without comparison.
            if (organization.Schedules.NamedPeriods.Any())
            {
                foreach (var namedPeriod in _importedOrganization.Schedules.NamedPeriods)
                {
                    if (!organization.Schedules.NamedPeriods.Contains(namedPeriod, new NamedPeriodComparer()))
                    {
                        newNamedPeriods.Add(namedPeriod);
                        StatusInfo = "- NamedPeriod " + namedPeriod.Name + " added to temp org.";
                    }
                }
            }
            else
            {
                foreach (var namedPeriod in _importedOrganization.Schedules.NamedPeriods)
                {
                    newNamedPeriods.Add(namedPeriod);
                    StatusInfo = "- NamedPeriod " + namedPeriod.Name + " added to temp org.";
                }
            }
            if (newNamedPeriods.Any())
            {
                tempOrg.Schedules.NamedPeriods = newNamedPeriods.ToArray();
            }

            StatusInfo = "- Comparing existing schedule intervals with imported data";
            List<ScheduleIntervalType> newIntervals = new List<ScheduleIntervalType>();
            // Same rule as for named periods: with no current intervals, every imported interval
            // is taken as new.
            if (organization.Schedules.Intervals.Any())
            {
                foreach (var interval in _importedOrganization.Schedules.Intervals)
                {
                    if (!organization.Schedules.Intervals.Contains(interval, new ScheduleIntervalTypeComparer()))
                    {
                        newIntervals.Add(interval);
                        StatusInfo = "- Scheduleinterval " + interval.Name + " added to temp org.";
                    }
                }
            }
            else
            {
                foreach (var interval in _importedOrganization.Schedules.Intervals)
                {
                    newIntervals.Add(interval);
                    StatusInfo = "- Scheduleinterval " + interval.Name + " added to temp org.";
                }
            }
            if (newIntervals.Any())
            {
                tempOrg.Schedules.Intervals = newIntervals.ToArray();
            }

            StatusInfo = "- Comparing existing planned schedules with imported data";
            List<PlannedSchedule> newPlanned = new List<PlannedSchedule>();
            // Items can be null on either side. The current list is null-checked before Contains,
            // and a null imported list is treated as empty.
            if (organization.Schedules.Items != null && organization.Schedules.Items.Any())
            {
                foreach (var item in _importedOrganization.Schedules.Items ?? Enumerable.Empty<PlannedSchedule>())
                {
                    if (!organization.Schedules.Items.Contains(item, new PlannedScheduleComparer()))
                    {
                        newPlanned.Add(item);
                        StatusInfo = "- Planned schedule " + item.Name + " added to temp org.";
                    }
                }
            }
            else
            {
                foreach (var item in _importedOrganization.Schedules.Items ?? Enumerable.Empty<PlannedSchedule>())
                {
                    newPlanned.Add(item);
                    StatusInfo = "- Planned schedule " + item.Name + " added to temp org.";
                }
            }
            if (newPlanned.Any())
            {
                tempOrg.Schedules.Items = newPlanned.ToArray();
            }
            // The temporary organization is created only if at least one of the three lists is
            // non-empty. A failure here is logged and the account step still runs.
            if (newNamedPeriods.Any() || newIntervals.Any() || newPlanned.Any())
            {
                try
                {
                    StatusInfo = "- Saving temp organization..";
                    BocifModel.Current.Organization.Create(tempOrg);
                    StatusInfo = "-- Saving temp organization done!";
                }
                catch (Exception e)
                {
                    StatusInfo = "*** ERROR saving organization ex: " + e.Message;
                }
            }


            StatusInfo = "-- Comparing existing account groups with imported data";
            // The account step branches on whether the current organization already has a group in
            // the reserved domain named here.
            if (organization.Accounts.Any(o => o.Domain == "ReservedAccountDomain - WebtimeTimeAccounts"))
            {
                foreach (var importedAccountGroup in _importedOrganization.Accounts)
                {
                    // Imported groups with no domain are moved into that reserved domain, together
                    // with every account in them, before they are compared or created. This
                    // mutates the imported objects.
                    if (string.IsNullOrEmpty(importedAccountGroup.Domain))
                    {
                        importedAccountGroup.Domain = "ReservedAccountDomain - WebtimeTimeAccounts";
                        foreach (var account in importedAccountGroup.Items)
                        {
                            account.Domain = "ReservedAccountDomain - WebtimeTimeAccounts";
                        }
                    }
                    // A group that AccountGroupComparer does not find is created whole, with its
                    // accounts. A group that is found instead gets each missing account created
                    // one by one.
                    if (!organization.Accounts.Contains(importedAccountGroup, new AccountGroupComparer()))
                    {
                        try
                        {
                            BocifModel.Current.AccountGroups.Create(importedAccountGroup);
                            StatusInfo = "- Account group " + importedAccountGroup.Name + " created";
                        }
                        catch (Exception e)
                        {
                            StatusInfo = "*** ERROR creating " + importedAccountGroup.Name + " ex: " + e.Message;
                        }
                    }
                    else
                    {
                        foreach (var importedAccount in importedAccountGroup.Items)
                        {
                            // The current group is found by exact Name, and this lookup is
                            // re-evaluated for each imported account.
                            var currentAccountGroup = organization.Accounts.First(o => o.Name == importedAccountGroup.Name);
                            // A current group with null Items counts as having no accounts, so
                            // every imported account in it is created.
                            if (currentAccountGroup.Items == null || !currentAccountGroup.Items.Contains(importedAccount, new AccountComparer()))
                            {
                                try
                                {
                                    BocifModel.Current.Account.Create(importedAccount);
                                    StatusInfo = "- Account " + importedAccount.Name + " created";
                                }
                                catch (Exception e)
                                {
                                    StatusInfo = "*** ERROR creating " + importedAccount.Name + " ex: " + e.Message;
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // Without a reserved-domain group, every imported group is created without
                // comparison and without the domain rewrite.
                foreach (var importedAccountGroup in _importedOrganization.Accounts)
                {
                    try
                    {
                        BocifModel.Current.AccountGroups.Create(importedAccountGroup);
                        StatusInfo = "- Account group " + importedAccountGroup.Name + " created";
                    }
                    catch (Exception e)
                    {
                        StatusInfo = "*** ERROR creating " + importedAccountGroup.Name + " ex: " + e.Message;
                    }
                }
            }

            StatusInfo = "-- Comparing account groups done!";

            StatusInfo = "-- Comparing existing salary periods with imported data";
            // With no current salary periods, all imported ones are created without comparison.
            if (organization.Contracts.SalaryPeriods.Any())
            {
                foreach (var importedSalaryPeriod in _importedOrganization.Contracts.SalaryPeriods)
                {
                    if (!organization.Contracts.SalaryPeriods.Contains(importedSalaryPeriod, new SalaryPeriodComparer()))
                    {
                        try
                        {
                            BocifModel.Current.SalaryPeriods.Create(importedSalaryPeriod);
                            StatusInfo = "- Salary period " + importedSalaryPeriod.Name + " created";
                        }
                        catch (Exception e)
                        {
                            StatusInfo = "*** ERROR creating " + importedSalaryPeriod.Name + " ex: " + e.Message;
                        }
                    }
                }
            }
            else
            {
                foreach (var importedSalaryPeriod in _importedOrganization.Contracts.SalaryPeriods)
                {
                    try
                    {
                        BocifModel.Current.SalaryPeriods.Create(importedSalaryPeriod);
                        StatusInfo = "- Salary period " + importedSalaryPeriod.Name + " created";
                    }
                    catch (Exception e)
                    {
                        StatusInfo = "*** ERROR creating " + importedSalaryPeriod.Name + " ex: " + e.Message;
                    }
                }
            }

            StatusInfo = "-- Comparing salary periods done!";

            StatusInfo = "-- Creating imported contracts";
            // Only contracts ticked in the view are created; SetupGUI leaves every contract
            // unticked by default.
            foreach (var contr in (from o in Contracts where o.IsSelected == true select o))
            {
                try
                {
                    //Select rules
                    contr.Contract.Rules = (from o in contr.Rules where o.IsSelected == true select o.Rule).ToArray();

                    // Just before this call, the imported contract's Rules are overwritten with
                    // the ticked subset, and all rules start ticked. The contract is created with
                    // that subset, and import=true is sent as an extra parameter.
                    BocifModel.Current.Contracts.Create(contr.Contract, ViewPeriod.Now,
                        new Dictionary<string, string>() { { "import", "true" } });

                    StatusInfo = "- Contract " + contr.Name + " created";
                }
                catch (Exception e)
                {
                    StatusInfo = "*** ERROR creating " + contr.Name + " ex: " + e.Message;
                }
            }

            StatusInfo = "-- Creating contracts done!";
            StatusInfo = "--- Import done!";
            });

        }
        /// <summary>
        /// Shows a single-file XML picker and opens the chosen file only when the dialog returns
        /// true. Cancelling leaves the current state untouched.
        /// </summary>
        private void OnOpenFileCommand()
        {
            var dlg = new Microsoft.Win32.OpenFileDialog();
            dlg.DefaultExt = ".xml";
            dlg.Filter = "XML Files (*.xml)|*.xml";
            dlg.Multiselect = false;

            var result = dlg.ShowDialog();
            if (result == true)
            {
                OpenFile(dlg.FileName);
            }
        }
        /// <summary>
        /// Deserialises the document root with ResourceSerializer into _importedOrganization and
        /// rebuilds Contracts when the result is non-null. Any exception, including one from
        /// SetupGUI, is shown in a message box instead of propagating.
        /// </summary>
        private void OpenXml(XDocument doc)
        {
            try
            {
                var serializer = new ResourceSerializer();
                _importedOrganization = serializer.Deserialize<Organization>(doc.Root.ToString());
                if (_importedOrganization != null)
                {
                    this.SetupGUI(_importedOrganization);
                }
            }
            catch (Exception err)
            {
                MessageBox.Show("Fel :" + err.Message);
            }
        }
        /// <summary>
        /// Same steps as OpenXml, but the file is loaded from disk first. A load or deserialise
        /// failure leaves _importedOrganization as it was, while a null result still overwrites it.
        /// </summary>
        private void OpenFile(string fileName)
        {
            try
            {
                XDocument doc = XDocument.Load(fileName);

                var serializer = new ResourceSerializer();
                var organization = serializer.Deserialize<Organization>(doc.Root.ToString());
                _importedOrganization = organization;

                if (organization != null)
                {
                    this.SetupGUI(organization);
                }
            }
            catch (Exception err)
            {
                MessageBox.Show("Fel :" + err.Message);
            }
        }
        /// <summary>
        /// Wraps each imported contract in a SelectableContract, unticked, and each of its rules in
        /// a SelectableRule, ticked. Ticking a contract therefore imports all of its rules by
        /// default. The collection is replaced rather than updated, which drops any earlier ticks.
        /// </summary>
        private void SetupGUI(Organization organization)
        {
            this.Contracts = new ObservableCollection<SelectableContract>(from o in organization.Contracts.Contract
                                                                          select new SelectableContract()
                                                                          {
                                                                              Contract = o,
                                                                              IsSelected = false,
                                                                              Rules = new ObservableCollection<SelectableRule>(from r in o.Rules
                                                                                                                               select new SelectableRule()
                                                                                                                               {
                                                                                                                                   IsSelected = true,
                                                                                                                                   Rule = r
                                                                                                                               })
                                                                          });

            // Both names are raised because the whole collection object was replaced.
            this.RaisePropertyChangedEvent("Contracts", "Rules");
        }
        #endregion

        #region Private static functions
        /// <summary>
        /// Builds the standard named periods through StandardDateSetsHelper for the years 2000 to
        /// 2050 with Swedish culture. The helper decides the names that OnCheckBasicSetupCommand
        /// tests against its year pattern.
        /// </summary>
        private IEnumerable<NamedPeriod> GetStandardNamedPeriods()
        {

            StandardDateSetsHelper standardDateSetsHelper = new StandardDateSetsHelper(2000, 2050, new CultureInfo("sv"));

            var namedPeriods = standardDateSetsHelper.GetNamedPeriods();

            return namedPeriods;

        }
        #endregion
    }
}
