/*
 * Supplies report helpers: recursive walks over activity trees that gather unit transactions or
 * test for any transactions, sums of time amounts, and comparers for sorting and deduplicating
 * accounts, names, employee numbers and organizational units. The activity walks visit an
 * activity's own employees before recursing into its sub-activities in their listed order. All
 * comparisons of text are case-insensitive, and the equality comparers match entities by their
 * internal id values.
 */
using System;
using System.Collections.Generic;

using PRITANEX.Collections;
using LanvoTo;
using LanvoTo.Transformations;
using PRITANEX.Localization;

namespace LanvoTo.WebTime.Bocif
{
    public static class ReportHelper
    {

    	/// <summary>
    	/// Results come depth-first: the unit transactions of this activity's employee entries
    	/// first, then each sub-activity's full result in turn.
    	/// </summary>
    	public static List<AccountTransaction> GetActivityUnitTransactions(Activity activity)
        {
			List<AccountTransaction> list = new List<AccountTransaction>();

			if(activity.Employees != null)
			{
				// for alle ansatte i denne aktiviteten
				IEnumerable<AccountTransaction> withUnitTrans = activity.Employees.SelectMany(o =>
					// plukk ut alle enhetstransaksjoner i det bunkeforholdet
					o.AccountTransactions.Where(a =>
						a is UnitAccountTransaction
					)
				);

				// hvis vi fant noen, legg de til resultatet
				if ( withUnitTrans.AnyAndNotNull() )
				{
					list.AddRange( withUnitTrans );
				}
			}

			// hvis det er subaktiviteter her, kall av denne metoden på disse subene
			if ( activity.SubActivities.AnyAndNotNull() )
			{
				foreach ( Activity sub in activity.SubActivities )
				{
					list.AddRange( GetActivityUnitTransactions( sub ) );
				}
			}

			return list;
        }

		/// <summary>
		/// Employee entries are matched by internal id value rather than by reference, so different
		/// objects for the same employee still match.
		/// </summary>
		public static List<AccountTransaction> GetActivityUnitTransactionsForEmployee(Activity activity, Employee employee)
		{
			List<AccountTransaction> list = new List<AccountTransaction>();

			if(activity.Employees != null)
			{
				// for alle ansatte i denne aktiviteten
				IEnumerable<AccountTransaction> withUnitTrans = activity.Employees
					.Where(o => o.Employee.Id.ToInternalId().Value == employee.Id.ToInternalId().Value)
						.SelectMany(o =>
							// plukk ut alle enhetstransaksjoner i det bunkeforholdet
							o.AccountTransactions.Where(a =>
								a is UnitAccountTransaction
							)
						);

				// hvis vi fant noen, legg de til resultatet
				if ( withUnitTrans.AnyAndNotNull() )
				{
					list.AddRange( withUnitTrans );
				}
			}

			// hvis det er subaktiviteter her, kall av denne metoden på disse subene
			if ( activity.SubActivities.AnyAndNotNull() )
			{
				foreach ( Activity sub in activity.SubActivities )
				{
					list.AddRange( GetActivityUnitTransactionsForEmployee(sub, employee) );
				}
			}

			return list;
		}


		/// <summary>
		/// Stops at the first activity whose tree holds any transaction; a project with no
		/// activities gives false.
		/// </summary>
		public static bool ProjectContainsTransactions(Project project)
		{
			// skjekk for at det finnes aktiviteter
			
			if ( project.Activities == null
				|| !project.Activities.Any() )
			{
				return false;
			}

			// rekurer aktivitetene i dette prosjektet og returner true hvis noen av deres subs har
			// employee og de har transactions

			foreach ( Activity activity in project.Activities )
			{
				if ( ActivityContainsTransactions( activity ) )
				{
					return true;
				}
			}

			return false;
		}


		/// <summary>
		/// Any transaction type counts here, not only unit transactions, and an activity whose own
		/// employees have none is still true if a nested sub-activity has one.
		/// </summary>
		public static bool ActivityContainsTransactions(Activity activity)
		{
			// hvis noen av de ansatte har transaksjoner, returen
			if ( activity.Employees != null
				&& activity.Employees.Any( o =>
					o.AccountTransactions != null
						&& o.AccountTransactions.Any()
				 )
				)
			{
				return true;
			}

			// kall recursivt på subactivities
			if (
				activity.SubActivities != null
					&& activity.SubActivities.Any()
				)
			{
				foreach (Activity sub in activity.SubActivities)
				{
					if (ActivityContainsTransactions(sub))
					{
						return true;
					}
				}
			}

			return false;
		}



    	/// <summary>
    	/// Only time transactions whose account has the given standard type are summed; other
    	/// transaction kinds are skipped by OfType.
    	/// </summary>
    	public static TimeSpan GetStandardSum(this IEnumerable<WorkdayInterval> wdis, StandardAccountType type)
        {
            return wdis.SelectMany( wi => wi.AccountTransactions.OfType<TimeAccountTransaction>() )
					   .Where( t => t.Account.StandardType == type )
					   .Select( t => t.AmountTS )
					   .Sum();
        }

        /// <summary>
        /// Orders by domain, then group, then name, ignoring case, so "Ops/a/X" comes before
        /// "ops/B/A".
        /// </summary>
        public static int CompareTimeAccount(this TimeAccount a, TimeAccount b)
        {
            int compareResult = 0;
            
            compareResult = string.Compare(a.Domain, b.Domain, true);
            if (compareResult != 0) return compareResult;
            
            compareResult = string.Compare(a.Group, b.Group, true);
            if (compareResult != 0) return compareResult;
            
            return string.Compare(a.Name, b.Name, true);

        }
        public static int CompareUnitAccount(UnitAccount a, UnitAccount b)
        {
            int compareResult = 0;

			compareResult = string.Compare( a.Domain, b.Domain, true);
            if (compareResult != 0) return compareResult;

            compareResult = string.Compare(a.Group, b.Group, true);
            if (compareResult != 0) return compareResult;

            return string.Compare(a.Name, b.Name, true);

        }

        /// <summary>
        /// A missing middle name compares as empty, so it sorts before any non-empty middle name
        /// when last and first names are equal.
        /// </summary>
        public static int CompareName(EmployeeName a, EmployeeName b)
        {
            int compareResult = 0;

            compareResult = string.Compare(a.LastName , b.LastName, true);
            if (compareResult != 0) return compareResult;

            compareResult = string.Compare(a.FirstName , b.FirstName, true);
            if (compareResult != 0) return compareResult;

            return string.Compare(a.MiddleName ?? string.Empty, b.MiddleName ?? string.Empty, true);
        }

        public static int CompareFirstName(EmployeeName a, EmployeeName b)
        {
            int compareResult = 0;

            compareResult = string.Compare(a.FirstName , b.FirstName, true);
            if (compareResult != 0) return compareResult;

            compareResult = string.Compare(a.LastName , b.LastName, true);
            if (compareResult != 0) return compareResult;

            return string.Compare(a.MiddleName ?? string.Empty, b.MiddleName ?? string.Empty, true);
        }

        /// <summary>
        /// Orders by numeric value when both parse, so "9" comes before "10" even though text order
        /// puts "10" first; decimal.TryParse uses the current culture.
        /// </summary>
        public static int CompareEmployeeNumberNumeric(string a,string b)
        {
            decimal iA;
            decimal iB;

            bool parsedA = decimal.TryParse(a, out iA);
            bool parsedB = decimal.TryParse(b, out iB);
            if (!parsedA || !parsedB)
            {
                // If either value does not parse, numeric values sort before the others, and two
                // values that do not parse are compared as text.
                if (parsedA != parsedB) return parsedA ? -1 : 1;
                return string.Compare(a, b, true);
            }
            return iA.CompareTo(iB);
        }
        public static int CompareEmployeeNumberText(string a,string b)
        {
            return string.Compare(a, b, true);
        }

		/// <summary>
		/// Seven schedule interval types count as absence; any other type is false.
		/// </summary>
		public static bool IsAbsenceType(ScheduleStandardIntervalType t)
		{
			switch (t)
			{
				case ScheduleStandardIntervalType.Absence:
				case ScheduleStandardIntervalType.LeaveOfAbsence:
				case ScheduleStandardIntervalType.SickLeave:
				case ScheduleStandardIntervalType.Vacation:
				case ScheduleStandardIntervalType.Offsite:
				case ScheduleStandardIntervalType.ParentalLeave:
				case ScheduleStandardIntervalType.PersonalTime:
					return true;

				default:
					return false;
			}
		}


		
		/// <summary>
		/// The switch uses the enum name, and a type with no mapped text comes back as its name
		/// between "@@" markers instead of a localized string.
		/// </summary>
		public static string GetScheduleIntervalText(ScheduleStandardIntervalType type)
		{
			string typeText = "";
			switch (type.ToString())
			{
				case "Absence":
					typeText = Localization.GetText( Texts.Report_ScheduleInterval_Absence );
					break;
				case "LeaveOfAbsence":
					typeText = Localization.GetText( Texts.Report_ScheduleInterval_LeaveOfAbsence );
					break;
				case "PersonalTime":
					typeText = Localization.GetText( Texts.Report_ScheduleInterval_PersonalTime );
					break;
				case "SickLeave":
					typeText = Localization.GetText( Texts.Report_ScheduleInterval_SickLeave );
					break;
				case "Vacation":
					typeText = Localization.GetText( Texts.Report_ScheduleInterval_Vacation );
					break;
				case "Offsite":
					typeText = Localization.GetText( Texts.Report_ScheduleInterval_Offsite );
					break;
				case "ParentalLeave":
					typeText = Localization.GetText( Texts.Report_ScheduleInterval_ParentalLeave );
					break;
				default:
					typeText = "@@ " + type.ToString() + " @@";
					break;
			}
			return typeText;
		}

        /// <summary>
        /// Equality and hash both use the internal id value, so two account objects with the same
        /// id count as one in sets or Distinct.
        /// </summary>
        public static IEqualityComparer<TimeAccount> TimeAccountEqualityComparer =
			new DelegateEqualityComparer<TimeAccount>(
				(a, b) =>
					a.Id.ToInternalId().Value == b.Id.ToInternalId().Value,
				a =>
					a.Id.ToInternalId().Value
			);

		public static IEqualityComparer<UnitAccount> UnitAccountEqualityComparer =
			new DelegateEqualityComparer<UnitAccount>(
				(a, b) =>
					a.Id.ToInternalId().Value == b.Id.ToInternalId().Value,
				a =>
					a.Id.ToInternalId().Value
			);

		public static IEqualityComparer<CostCentre> CostCentreEqualityComparer =
			new DelegateEqualityComparer<CostCentre>(
				( a, b ) =>
					a.Id.ToInternalId().Value == b.Id.ToInternalId().Value,
				a =>
					a.Id.ToInternalId().Value
			);

		/// <summary>
		/// Two units are equal only when both the unit id and the cost centre id match; a unit
		/// without a cost centre equals only the same unit also without one.
		/// </summary>
		public static IEqualityComparer<OrganizationalUnit> CostCentreOrOrganizationalUnitEqualityComparer =
			new DelegateEqualityComparer<OrganizationalUnit>(
				( a, b ) =>
					OuCostCentreKey.New(a).Equals(OuCostCentreKey.New(b)),
				a =>
				 	OuCostCentreKey.New(a).GetHashCode()
			);


		/// <summary>
		/// Value key pairing a unit's internal id with its cost centre's internal id, or null when
		/// it has none.
		/// </summary>
		private class OuCostCentreKey
		{
			public int OuId;
			public int? CostCentreId;


			public static OuCostCentreKey New( OrganizationalUnit ou )
			{
				return new OuCostCentreKey
					{
						OuId = ou.Id.ToInternalId().Value,
						CostCentreId = ou.CostCentre == null ? (int?)null : ou.CostCentre.Id.ToInternalId()
					};
			}

			public override bool Equals( object obj )
			{
				OuCostCentreKey other = obj as OuCostCentreKey;
				return other != null && other.OuId == OuId && other.CostCentreId == CostCentreId;
			}

			public override int GetHashCode()
			{
				unchecked
				{
					// Unit 2 with cost centre 5 gives (2*397)^5 = 794^5 = 799, and with no cost
					// centre it gives 794; unchecked lets large ids wrap instead of throwing.
					return (OuId * 397) ^ (CostCentreId ?? 0);
				}
			}
		}
	}
}
