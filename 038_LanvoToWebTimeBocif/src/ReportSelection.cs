/*
 * Turns a semicolon-separated report parameter into a selection of resource type, id, sort order,
 * duration format and report options, then uses that selection to load projects or resource
 * memberships through the shared QueryContext. Parse fills in defaults first, and each later part
 * can overwrite earlier ones. Every loading method uses QueryContext in the same order: add the
 * next resource and its filter to ViewFilter.Current, add includes and named parameters, take the
 * query with TryGetQuery, call Commit, and only then read resources from the query.
 * GetResourceMemberships also sets SelectionDescription as a side effect and passes most of its
 * results to Sort.
 */
using System;
using System.Collections.Generic;
using LanvoTo.Entities;
using PRITANEX.Collections;
using System.Collections;
using System.Text;
using LanvoTo.Transformations;

namespace LanvoTo.WebTime.Bocif
{

    public class ReportSelection
    {
        public static ReportSelection Parse(string parameter)
        {
            // These defaults apply when the parameter is null or sets nothing: whole organization,
            // ascending last-name order, minutes, and employment numbers shown, with Id left null.
            var selection = new ReportSelection
            {
                Type = ReportResourceType.Organization,
                Sorting = ReportSorting.LastNameFirstName,
                SortingDirection = ReportSortingDirection.Ascending,
                DurationFormat = ReportDurationFormat.Minutes,
                ShowEmploymentNumbers = true,
            };

            if (parameter != null)
            {
                // Empty entries are dropped, so "ou=3;;d=asc;" yields two parts. Parts apply in
                // order, so in "ou=1;r=2" the later part wins and gives Type Resource with Id 2.
                string[] parts = parameter.Split(new char[] { ';', }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string text in parts)
                {
                    ParsePart(selection, text);
                }
            }

            return selection;
        }

        private static void ParsePart(ReportSelection selection, string parameter)
        {
            // Splitting into at most two pieces keeps any further '=' in the value, so "proj=a=b"
            // gives key "proj" and value "a=b". A part with no '=' gives one piece and throws.
            var p = parameter.Split(new char[] { '=', }, 2, StringSplitOptions.None);

            if (p.Length != 2)
            {
                throw new ArgumentException(Localization.GetText(Texts.InvalidReportFilterFormat));
            }

            // Keys match regardless of case, and a key not listed falls out of the switch to the
            // throw at the end.
            switch (p[0].ToLowerInvariant())
            {
                case "ou":
                    // Each of the four id keys sets both Type and Id: "OU=12" gives
                    // OrganizationalUnit with Id 12, while a non-integer value such as "ou=x"
                    // throws.
                    selection.Type = ReportResourceType.OrganizationalUnit;
                    selection.Id = TryParseId(p[1]);
                    return;
                case "ous":
                    selection.Type = ReportResourceType.OrganizationalUnitWithDescendants;
                    selection.Id = TryParseId(p[1]);
                    return;
                case "r":
                    selection.Type = ReportResourceType.Resource;
                    selection.Id = TryParseId(p[1]);
                    return;
                case "emt":
                    selection.Type = ReportResourceType.Employment;
                    selection.Id = TryParseId(p[1]);
                    return;

                case "s":
                    // Values for s, d and df also match regardless of case, and any other value
                    // throws.
                    switch (p[1].ToLowerInvariant())
                    {
                        case "ln":
                            selection.Sorting = ReportSorting.LastNameFirstName;
                            return;
                        case "fn":
                            selection.Sorting = ReportSorting.FirstNameLastName;
                            return;

                        case "en":
                            selection.Sorting = ReportSorting.EmployeeNumberNumeric;
                            return;
                        case "et":
                            selection.Sorting = ReportSorting.EmployeeNumberText;
                            return;
                    }
                    throw new ArgumentException(Localization.GetText(Texts.InvalidReportFilterFormat));

                case "d":
                    switch (p[1].ToLowerInvariant())
                    {
                        case "asc":
                            selection.SortingDirection = ReportSortingDirection.Ascending;
                            return;
                        case "desc":
                            selection.SortingDirection = ReportSortingDirection.Descending;
                            return;
                    }
                    throw new ArgumentException(Localization.GetText(Texts.InvalidReportFilterFormat));

                case "rg":
                    if (p[1].Length > 0)
                    {
                        selection.Type = ReportResourceType.RightsGroup;
                        // Id keeps whatever an earlier part set. Splitting on ',' keeps empty
                        // pieces, so "a,,b" gives three identifiers, one of them empty.
                        selection.ReportIdentifiers = p[1].Split(',');
                        return;
                    }
                    else throw new ArgumentException(Localization.GetText(Texts.InvalidReportFilterFormat));

                case "df":
                    switch (p[1].ToLowerInvariant())
                    {
                        case "dec":
                            selection.DurationFormat = ReportDurationFormat.DecimalHours;
                            return;
                        case "min":
                            selection.DurationFormat = ReportDurationFormat.Minutes;
                            return;
                    }
                    throw new ArgumentException(Localization.GetText(Texts.InvalidReportFilterFormat));

                case "proj":
                    // An empty value for proj or ledger is accepted and leaves the previous value
                    // in place.
                    if (p[1].Length > 0)
                    {
                        selection.ReportProjectId = p[1];
                    }
                    return;

                case "ledger":
                    if (p[1].Length > 0)
                    {
                        selection.ReportLedgerId = p[1];
                    }
                    return;

                case "showemtnr":
                    // Only the exact lower-case text "false" turns the numbers off. "False",
                    // "true" or any other value leaves the setting unchanged.
                    if (p[1].Length > 0 && p[1] == "false")
                    {
                        selection.ShowEmploymentNumbers = false;
                    }
                    return;

            }

            throw new ArgumentException(Localization.GetText(Texts.InvalidReportFilterFormat));
        }

        /// <summary>
        /// Returns the parsed integer, or throws ArgumentException with the same localized message
        /// as every other format error; "12" gives 12 and "12a" throws.
        /// </summary>
        private static int TryParseId(string text)
        {
            int t;
            if (!int.TryParse(text, out t))
            {
                throw new ArgumentException(Localization.GetText(Texts.InvalidReportFilterFormat));
            }

            return t;
        }

        public ReportResourceType Type { get; set; }
        public int? Id { get; set; }
        /// <summary>
        /// Stays null until GetResourceMemberships finds a matching unit or a membership with both
        /// name and employee number. A call that finds neither leaves the earlier text unchanged.
        /// </summary>
        public string SelectionDescription { get; set; }

        public ReportSorting Sorting { get; set; }
        public ReportSortingDirection SortingDirection { get; set; }

        /// <summary>
        /// Only Parse sets this, for the rg key; otherwise it stays null.
        /// </summary>
        public string[] ReportIdentifiers { get; private set; }

        public ReportDurationFormat DurationFormat { get; set; }

        public string ReportProjectId { get; set; }

        public string ReportLedgerId { get; set; }

        public bool ShowEmploymentNumbers { get; set; }

        public Comparison<ResourceMembership> SortComparison
        {
            get
            {
                // The sign multiplier reverses every comparison for descending order: a helper
                // result of -1, meaning a sorts before b, becomes 1.
                int order = SortingDirection == ReportSortingDirection.Ascending ? 1 : -1;
                switch (Sorting)
                {
                    case ReportSorting.LastNameFirstName:
                        return (a, b) => order * ReportHelper.CompareName(a.Employment.Employee.Name, b.Employment.Employee.Name);
                    case ReportSorting.FirstNameLastName:
                        return (a, b) => order * ReportHelper.CompareFirstName(a.Employment.Employee.Name, b.Employment.Employee.Name);
                    case ReportSorting.EmployeeNumberNumeric:
                        return (a, b) => order * ReportHelper.CompareEmployeeNumberNumeric(a.Employment.Employee.EmployeeNumber, b.Employment.Employee.EmployeeNumber);
                    case ReportSorting.EmployeeNumberText:
                        return (a, b) => order * ReportHelper.CompareEmployeeNumberText(a.Employment.Employee.EmployeeNumber, b.Employment.Employee.EmployeeNumber);
                    // Any other Sorting value falls back to last-name order.
                    default:
                        return (a, b) => order * ReportHelper.CompareName(a.Employment.Employee.Name, b.Employment.Employee.Name);
                }
            }
        }

        public IEnumerable<ResourceMembership> Sort(IEnumerable<ResourceMembership> resources)
        {
            // With NONE the input comes back untouched, so this is the only case that keeps
            // memberships lacking a name or employee number. Otherwise those are dropped before
            // ordering, so the comparers never see a null name or number.
            if (Sorting == ReportSorting.NONE)
                return resources;

            return resources
                .Where(r => HasNameAndEmployeeNumber(r))
                .OrderBy(SortComparison);
        }

        public Project GetProject(string id)
        {
            // Convert.ToInt32 throws FormatException for non-numeric text and gives 0 for null.
            int? internalId = Convert.ToInt32(id);
            // The include string loads the project's organizational unit, its activity progress
            // with employees, its activity items, and its account transactions with their accounts
            // and employees.
            QueryContext.ViewFilter.Current
                            .AddNext(Resource.Project, new ResourceFilter<IdentifierResourceFilter>(f => f.Id == internalId))
                            .AddFromString("organizationalunit|activity/activityprogress/resourcemembership/employment/employee|activity/activityitem|activity/accounttransaction/account|activity/accounttransaction/resourcemembership/employment/employee");

            QueryContext.Parameters.Add("isStatisticsQuery", "true");
            var query = QueryContext.ViewFilter.TryGetQuery(Resource.Project);
            QueryContext.Commit();

            return query.GetResourcesOrNull().First();
        }
        public IEnumerable<Project> GetProjects()
        {
            return GetProjects(null);
        }
        /// <summary>
        /// A non-null ids list restricts the query through the multipleprojectids parameter. Unit
        /// ids gathered from the selection go into sortOnOuIds, and selection types other than the
        /// two unit types gather none.
        /// </summary>
        public IEnumerable<Project> GetProjects(List<int> ids)
        {
            List<int> sortedIds = new List<int>();
            if (Type == ReportResourceType.OrganizationalUnit)
            {
                // Both unit types require Id to have a value; Parse sets it for the ou and ous
                // keys.
                sortedIds.Add(Id.Value);
            }
            else if (Type == ReportResourceType.OrganizationalUnitWithDescendants)
            {
                QueryContext.ViewFilter.Current
                            .AddNext(Resource.OrganizationalUnit, new ResourceFilter<OrganizationalUnitResourceFilter>(f => f.InternalId == Id && f.IncludeDescendants == true));
                var queryOrganizationfor = QueryContext.ViewFilter.TryGetQuery(Resource.OrganizationalUnit);
                QueryContext.Commit();
                // A unit id that matches no existing unit gives no projects.
                OrganizationalUnit organization = queryOrganizationfor.GetFirstResourceOrNull();
                if (organization == null)
                {
                    return new Project[] { };
                }
                sortedIds.Add(Id.Value);
                // The root id comes first, followed by every descendant found by flattening
                // SubUnits; unit 5 with child 8 and grandchild 9 gives 5 followed by 8 and 9.
                sortedIds.AddRange(organization.SubUnits.Flatten(o => o.SubUnits).Select(o => o.Id.ToInternalId().Value));
            }
            // These parameters go into the context before the query is taken and committed, in the
            // same sequence as the filter.
            QueryContext.Parameters.Add("ignoreBalance", "true");
            QueryContext.ViewFilter.Current
                .AddNext(Resource.Project)
                .AddFromString("organizationalunit|activity/activityprogress/resourcemembership/employment/employee|activity/activityitem|activity/accounttransaction/account|activity/accounttransaction/resourcemembership/employment/employee");

            QueryContext.Parameters.Add("isStatisticsQuery", "true");

            if (ids != null)
            {
                // Each id gets a leading comma and the first comma is then trimmed, so [4, 7]
                // becomes "4,7". An empty list still adds the parameter, with an empty string.
                string idstring = "";
                foreach (int id in ids)
                {
                    idstring += "," + id;
                }
                idstring = idstring.Trim(',');
                QueryContext.Parameters.Add("multipleprojectids", idstring);
            }

            // Unlike multipleprojectids, which is added for any non-null list, this parameter is
            // added only when at least one unit id was gathered.
            if (sortedIds.Any())
            {
                string idstring = "";
                foreach (int id in sortedIds)
                {
                    idstring += "," + id;
                }
                idstring = idstring.Trim(',');
                QueryContext.Parameters.Add("sortOnOuIds", idstring);
            }

            var query = QueryContext.ViewFilter.TryGetQuery(Resource.Project);
            QueryContext.Commit();

            return query.GetResourcesOrNull();
        }

        public IEnumerable<ResourceMembership> GetResourceMemberships(string resourceInclude)
        {
            return GetResourceMemberships(resourceInclude, false);
        }
        public IEnumerable<ResourceMembership> GetResourceMemberships(string resourceInclude, bool onlyPrimary)
        {
            // This parameter is added before the type is checked, so it enters the context for
            // every type, including PersonnelLedger, which runs no query.
            if (onlyPrimary)
            {
                QueryContext.Parameters.Add("onlyprimary", "true");
            }
            if (Type == ReportResourceType.Organization)
            {               
                // just full organization
                QueryContext.ViewFilter.Current
                    .AddNext(Resource.ResourceMembership)
                    .AddFromString(resourceInclude);

                var query = QueryContext.ViewFilter.TryGetQuery(Resource.ResourceMembership);
                QueryContext.Commit();

                SelectionDescription = Localization.GetText(Texts.Report_FullOrganization);

                return Sort(query.GetResourcesOrNull().ToList());
            }
            else if (Type == ReportResourceType.OrganizationalUnit)
            {
                // organizational unit including resourcememberships
                QueryContext.ViewFilter.Current
                    .AddNext(Resource.OrganizationalUnit, new ResourceFilter<OrganizationalUnitResourceFilter>(f => f.InternalId == Id))
                    .AddFromString(PrefixInclude(resourceInclude, "resourcemembership"));

                // The caller's includes were rewritten above to start at the unit, so the unit's
                // memberships come back with the data the caller asked for.
                var query = QueryContext.ViewFilter.TryGetQuery(Resource.OrganizationalUnit);
                QueryContext.Commit();

                var ou = query.GetFirstResourceOrNull();
                // A unit id that matches nothing gives an empty array and leaves
                // SelectionDescription unchanged.
                if (ou != null)
                {
                    SelectionDescription = Localization.GetText(Texts.Report_OrganizationalUnit) + " " + ou.Name;
                    return Sort(ou.Resources.ToListOrEmpty());
                }
                else return new ResourceMembership[] { };
            }
            else if (Type == ReportResourceType.OrganizationalUnitWithDescendants)
            {
                // organizational unit and its subunits including resourcememberships
                QueryContext.ViewFilter.Current
                    .AddNext(Resource.OrganizationalUnit, new ResourceFilter<OrganizationalUnitResourceFilter>(f => f.InternalId == Id && f.IncludeDescendants == true))
                    .AddFromString(PrefixInclude(resourceInclude, "resourcemembership"));

                var query = QueryContext.ViewFilter.TryGetQuery(Resource.OrganizationalUnit);
                QueryContext.Commit();

                var ou = query.GetFirstResourceOrNull();
                if (ou != null)
                {
                    SelectionDescription = Localization.GetText(Texts.Report_OrganizationalUnit) + " " + ou.Name + " " + Localization.GetText(Texts.Report_WithSubUnits);
                    // A one-element array lets Flatten walk the root and all of its descendants.
                    // Units with null Resources are skipped, and Distinct on the internal id keeps
                    // a membership that belongs to several units only once.
                    OrganizationalUnit[] units = { ou };
                    return Sort(
                        units.Flatten(o => o.SubUnits)
                             .Where(o => o.Resources != null)
                             .SelectMany(o => o.Resources)
                             .Distinct(r => r.Id.ToInternalId().Value)
                             .ToList()
                        );
                }
                else return new ResourceMembership[] { };
            }
            else if (Type == ReportResourceType.Employment)
            {
                QueryContext.ViewFilter.Current
                    .AddNext(Resource.Employment, new ResourceFilter<IdentifierResourceFilter>(f => f.Id == Id))
                    .AddFromString(PrefixInclude(resourceInclude, "resourcemembership"));

                var query = QueryContext.ViewFilter.TryGetQuery(Resource.Employment);
                QueryContext.Commit();

                var employment = query.GetFirstResourceOrNull();
                if (employment != null)
                {
                    // Employment results skip Sort, so memberships keep their loaded order and
                    // those without a name or number are kept.
                    var resources = employment.ResourceMemberships.EmptyIfNull();
                    // The description comes from the first membership only, and is set only when
                    // that membership has both a name and an employee number.
                    if (HasNameAndEmployeeNumber(resources.FirstOrNull()))
                        SelectionDescription = resources.FirstOrNull().Employment.Employee.Name.Format() + " - " + resources.FirstOrNull().Employment.Employee.EmployeeNumber;
                    return resources;
                }
                return new ResourceMembership[] { };
            }
            else if (Type == ReportResourceType.Resource)
            {
                QueryContext.ViewFilter.Current
                    .AddNext(Resource.ResourceMembership, new ResourceFilter<IdentifierResourceFilter>(f => f.Id == Id))
                    .AddFromString(resourceInclude);

                var query = QueryContext.ViewFilter.TryGetQuery(Resource.ResourceMembership);
                QueryContext.Commit();

                var resourceMembership = query.GetFirstResourceOrNull();
                if (resourceMembership != null)
                {
                    if (HasNameAndEmployeeNumber(resourceMembership))
                        SelectionDescription = resourceMembership.Employment.Employee.Name.Format() + " - " + resourceMembership.Employment.Employee.EmployeeNumber;
                    // A single membership needs no sorting and is returned even when it lacks a
                    // name or employee number.
                    return new ResourceMembership[] { resourceMembership };
                }
                return new ResourceMembership[] { };
            }
            else if (Type == ReportResourceType.PersonnelLedger)
            {
                // PersonnelLedger runs no query and always gives an empty set. Any other type,
                // such as RightsGroup from the rg key, throws NotSupportedException.
                return new ResourceMembership[] { };
            }
            else throw new NotSupportedException();
        }

        /// <summary>
        /// Checks each step from membership to employee and returns false for a null membership, so
        /// it also guards the FirstOrNull result in the Employment branch.
        /// </summary>
        public static bool HasNameAndEmployeeNumber(ResourceMembership resource)
        {
            return resource != null && resource.Employment != null && resource.Employment.Employee != null
     && resource.Employment.Employee.Name != null
     && resource.Employment.Employee.EmployeeNumber != null;
        }

        /// <summary>
        /// Rewrites each '|'-separated include relative to prefix: "employment/employee|activity"
        /// with prefix "resourcemembership" becomes
        /// "resourcemembership/employment/employee|resourcemembership/activity". Empty entries are
        /// dropped, so an empty include gives an empty string.
        /// </summary>
        private static string PrefixInclude(string include, string prefix)
        {
            var includes = include.Split(new char[] { '|', }, StringSplitOptions.RemoveEmptyEntries);
            StringBuilder sb = new StringBuilder();
            foreach (var s in includes)
            {
                sb.Append(prefix + "/" + s + "|");
            }
            // Removes the '|' appended after the last include; the check stops an empty builder
            // from being given a negative length, which would throw.
            if (sb.Length > 0)
            {
                sb.Length -= 1;
            }
            return sb.ToString();
        }
    }
}
