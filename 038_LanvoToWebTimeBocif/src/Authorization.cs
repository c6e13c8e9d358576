/*
 * Decides which operations the current caller may perform at global, organizational unit, resource
 * membership, employment and employee scope. Authorization picks a provider from the thread
 * principal and offers Assert and TryAssert helpers that all go through
 * QueryContext.Authorization. Each TryAssert looks up one RightsAttribute in the EffectiveRights
 * the provider returns for a scope and period, and each Assert throws UnauthorizedAccessException
 * when that lookup is false. ServiceAuthorization grants every right, while
 * RestrictedAuthorization grants a fixed global set plus personal rights limited to one employee's
 * own records. EffectiveRights stores a right set as a bit array indexed by the enum's numeric
 * value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using PRITANEX.Collections;
using PRITANEX.Shared.Orm;
using PRITANEX.Shared.Remoting;
using LanvoTo;
using LanvoTo.Entities;

namespace LanvoTo.WebTime.Bocif
{
	/// <summary>
	/// Represents the TimeControl authorization domain.
	/// </summary>
	/// <remarks>
	/// <para>
	/// Controls whether certain operations are permitted for a particular user and/or resource membership and/or organizational unit.
	/// </para></remarks>
	public static class Authorization
	{

		/// <summary>
		/// The checks run in a fixed order and the first match wins: the explicit flag, then the
		/// "system" role, then a RestrictedIdentity, and only otherwise a TemporalRightsCache. The
		/// role check comes before the identity type check, so a principal in the "system" role
		/// gets full rights even if its identity is a RestrictedIdentity. Reordering these branches
		/// would change that outcome.
		/// </summary>
		public static IAuthorizationProvider GetAuthorizationProvider(bool serviceAuthorization)
		{
			if (serviceAuthorization)
				return new ServiceAuthorization ();
			if (Thread.CurrentPrincipal.IsInRole ("system"))
				return new ServiceAuthorization();
			if (Thread.CurrentPrincipal.Identity is RestrictedIdentity)
				return new RestrictedAuthorization(Thread.CurrentPrincipal.Identity as RestrictedIdentity);
            // Any other principal falls through to a TemporalRightsCache keyed by the identity's
            // Name.
            return new TemporalRightsCache(Thread.CurrentPrincipal.Identity.Name);
		}

		/// <summary>
		/// Reads from whichever provider QueryContext.Authorization holds: ServiceAuthorization
		/// yields null, and RestrictedAuthorization yields the employee id it loaded memberships
		/// for.
		/// </summary>
		public static int? CurrentEmployeeId
		{
			get
			{
				return QueryContext.Authorization.GetCurrentEmployeeId();
			}
		}

		/// <summary>
		/// Each Assert method is the throwing form of the matching TryAssert method. It performs
		/// the same lookup and, on false, throws UnauthorizedAccessException with a localized
		/// message that names the missing right through Localization.ExpandTerm of the attribute's
		/// name. Callers that need a yes/no answer without an exception should use the TryAssert
		/// form.
		/// </summary>
		public static void AssertGlobalRight (RightsAttribute attribute)
		{
			if (!TryAssertGlobalRight (attribute))
				throw new UnauthorizedAccessException (Localization.GetText (Texts.MissingGlobalRight_1, Localization.ExpandTerm (attribute.ToString ())));
		}

		public static void AssertOrganizationalUnitRight (int organizationalUnitId, RightsAttribute attribute)
		{
			if (!TryAssertOrganizationalUnitRight (organizationalUnitId, attribute))
				throw new UnauthorizedAccessException (Localization.GetText (Texts.MissingOrganizationalUnitRight_1, Localization.ExpandTerm (attribute.ToString ())));
		}

		public static void AssertResourceMembershipRight (int resourceMembershipId, RightsAttribute attribute)
		{
			if (!TryAssertResourceMembershipRight (resourceMembershipId, attribute))
				throw new UnauthorizedAccessException (Localization.GetText (Texts.MissingResourceMembershipRight_1, Localization.ExpandTerm (attribute.ToString ())));
		}
        /// <summary>
        /// Works like AssertResourceMembershipRight, but the check uses a newly constructed
        /// ViewPeriod instead of QueryContext.ViewPeriod, so the outcome does not follow the period
        /// currently set on the query context.
        /// </summary>
        public static void AssertResourceMembershipRightNoDate(int resourceMembershipId, RightsAttribute attribute)
        {
            if (!TryAssertResourceMembershipRightNoDate(resourceMembershipId, attribute))
                throw new UnauthorizedAccessException(Localization.GetText(Texts.MissingResourceMembershipRight_1, Localization.ExpandTerm(attribute.ToString())));
        }
		public static void AssertEmploymentRight (int employmentId, RightsAttribute attribute)
		{
			if (!TryAssertEmploymentRight (employmentId, attribute))
				throw new UnauthorizedAccessException (Localization.GetText (Texts.MissingEmploymentRight_1, Localization.ExpandTerm (attribute.ToString ())));
		}

		public static void AssertEmployeeRight (int employeeId, RightsAttribute attribute)
		{
			if (!TryAssertEmployeeRight(employeeId, attribute))
				throw new UnauthorizedAccessException(Localization.GetText (Texts.MissingEmployeeRight_1, Localization.ExpandTerm (attribute.ToString ())));
		}

        /// <summary>
        /// Employee counterpart of AssertResourceMembershipRightNoDate. It reuses the
        /// MissingEmployeeRight text of the dated form, so the exception message does not tell the
        /// two apart.
        /// </summary>
        public static void AssertEmployeeRightNoDate(int employeeId, RightsAttribute attribute)
        {
            if (!TryAssertEmployeeRightNoDate(employeeId, attribute))
                throw new UnauthorizedAccessException(Localization.GetText(Texts.MissingEmployeeRight_1, Localization.ExpandTerm(attribute.ToString())));
        }
		
		/// <summary>
		/// Delegation asks the provider directly rather than reading a right bit: under
		/// ServiceAuthorization this never throws, and under RestrictedAuthorization it always
		/// throws. The message takes no argument because no attribute is involved.
		/// </summary>
		public static void AssertGlobalPermissionDelegation(int rightsGroup)
		{
			if (!QueryContext.Authorization.TryDelegateGlobalPermission(rightsGroup))
				throw new UnauthorizedAccessException(Localization.GetText(Texts.MissingPermissionDelegationRight));
		}

		public static void AssertOrganizationalUnitPermissionDelegation(int organizationalUnitId, int rightsGroup)
		{
			if (!QueryContext.Authorization.TryDelegateOrganizationalUnitPermission(organizationalUnitId, rightsGroup))
				throw new UnauthorizedAccessException(Localization.GetText(Texts.MissingPermissionDelegationRight));
		}

		/// <summary>
		/// The At variants check a single instant: the Try method wraps the time in a ViewPeriod
		/// whose start and end are both that time, so time t becomes ViewPeriod(t, t).
		/// </summary>
		public static void AssertGlobalRightAt (RightsAttribute attribute, DateTime time)
		{
			if (!TryAssertGlobalRightAt (attribute, time))
				throw new UnauthorizedAccessException (Localization.GetText (Texts.MissingGlobalRight_1, Localization.ExpandTerm (attribute.ToString ())));
		}

		public static void AssertOrganizationalUnitRightAt (int organizationalUnitId, RightsAttribute attribute, DateTime time)
		{
			if (!TryAssertOrganizationalUnitRightAt (organizationalUnitId, attribute, time))
				throw new UnauthorizedAccessException (Localization.GetText (Texts.MissingOrganizationalUnitRight_1, Localization.ExpandTerm (attribute.ToString ())));
		}

		public static void AssertResourceMembershipRightAt (int resourceMembershipId, RightsAttribute attribute, DateTime time)
		{
			if (!TryAssertResourceMembershipRightAt (resourceMembershipId, attribute, time))
				throw new UnauthorizedAccessException (Localization.GetText (Texts.MissingResourceMembershipRight_1, Localization.ExpandTerm (attribute.ToString ())));
		}

		public static void AssertEmploymentRightAt (int employmentId, RightsAttribute attribute, DateTime time)
		{
			if (!TryAssertEmploymentRightAt (employmentId, attribute, time))
				throw new UnauthorizedAccessException (Localization.GetText (Texts.MissingEmploymentRight_1, Localization.ExpandTerm (attribute.ToString ())));
		}

		public static void AssertEmployeeRightAt (int employeeId, RightsAttribute attribute, DateTime time)
		{
			if (!TryAssertEmployeeRightAt (employeeId, attribute, time))
				throw new UnauthorizedAccessException (Localization.GetText (Texts.MissingEmployeeRight_1, Localization.ExpandTerm (attribute.ToString ())));
		}

		/// <summary>
		/// Uses the period held by QueryContext.ViewPeriod, so the same call can give different
		/// answers when the query context's period changes. The indexer then reads the bit for the
		/// attribute's numeric value from the returned EffectiveRights.
		/// </summary>
		public static bool TryAssertGlobalRight (RightsAttribute attribute)
		{
			return QueryContext.Authorization.GetEffectiveGlobalRights(QueryContext.ViewPeriod)[attribute];
		}

		public static bool TryAssertOrganizationalUnitRight (int organizationalUnitId, RightsAttribute attribute)
		{
			return QueryContext.Authorization.GetEffectiveOrganizationalUnitRights (organizationalUnitId, QueryContext.ViewPeriod)[attribute];
		}

		public static bool TryAssertResourceMembershipRight (int resourceMembershipId, RightsAttribute attribute)
		{
			return QueryContext.Authorization.GetEffectiveResourceMembershipRights (resourceMembershipId, QueryContext.ViewPeriod)[attribute];
		}

        /// <summary>
        /// Passes a default-constructed ViewPeriod. RestrictedAuthorization and
        /// ServiceAuthorization ignore the period entirely, so under them this gives the same
        /// answer as TryAssertResourceMembershipRight.
        /// </summary>
        public static bool TryAssertResourceMembershipRightNoDate(int resourceMembershipId, RightsAttribute attribute)
        {
            return QueryContext.Authorization.GetEffectiveResourceMembershipRights(resourceMembershipId, new ViewPeriod())[attribute];
        }

		public static bool TryAssertEmploymentRight (int employmentId, RightsAttribute attribute)
		{
			return QueryContext.Authorization.GetEffectiveEmploymentRights (employmentId, QueryContext.ViewPeriod)[attribute];
		}

		public static bool TryAssertEmployeeRight (int employeeId, RightsAttribute attribute)
		{
            return QueryContext.Authorization.GetEffectiveEmployeeRights(employeeId, QueryContext.ViewPeriod)[attribute];
		}

        public static bool TryAssertEmployeeRightNoDate(int employeeId, RightsAttribute attribute)
        {
            return QueryContext.Authorization.GetEffectiveEmployeeRights(employeeId, new ViewPeriod())[attribute];
        }

		/// <summary>
		/// The During variants let the caller choose the period instead of using
		/// QueryContext.ViewPeriod, and they have no throwing counterpart.
		/// </summary>
		public static bool TryAssertGlobalRightDuring (RightsAttribute attribute, ViewPeriod period)
		{
			return QueryContext.Authorization.GetEffectiveGlobalRights (period)[attribute];
		}

		public static bool TryAssertOrganizationalUnitRightDuring (int organizationalUnitId, RightsAttribute attribute, ViewPeriod period)
		{
			return QueryContext.Authorization.GetEffectiveOrganizationalUnitRights (organizationalUnitId, period)[attribute];
		}

		public static bool TryAssertResourceMembershipRightDuring (int resourceMembershipId, RightsAttribute attribute, ViewPeriod period)
		{
			return QueryContext.Authorization.GetEffectiveResourceMembershipRights (resourceMembershipId, period)[attribute];
		}

		public static bool TryAssertEmploymentRightDuring (int employmentId, RightsAttribute attribute, ViewPeriod period)
		{
			return QueryContext.Authorization.GetEffectiveEmploymentRights (employmentId, period)[attribute];
		}

		public static bool TryAssertEmployeeRightDuring (int employeeId, RightsAttribute attribute, ViewPeriod period)
		{
			return QueryContext.Authorization.GetEffectiveEmployeeRights (employeeId, period)[attribute];
		}

		/// <summary>
		/// Builds a zero-length period from one instant, so the right is checked as of that moment
		/// rather than over the context's period.
		/// </summary>
		public static bool TryAssertGlobalRightAt (RightsAttribute attribute, DateTime time)
		{
			return QueryContext.Authorization.GetEffectiveGlobalRights (new ViewPeriod (time, time))[attribute];
		}

		public static bool TryAssertOrganizationalUnitRightAt (int organizationalUnitId, RightsAttribute attribute, DateTime time)
		{
			return QueryContext.Authorization.GetEffectiveOrganizationalUnitRights (organizationalUnitId, new ViewPeriod (time, time))[attribute];
		}

		public static bool TryAssertResourceMembershipRightAt (int resourceMembershipId, RightsAttribute attribute, DateTime time)
		{
			return QueryContext.Authorization.GetEffectiveResourceMembershipRights (resourceMembershipId, new ViewPeriod (time, time))[attribute];
		}

		public static bool TryAssertEmploymentRightAt (int employmentId, RightsAttribute attribute, DateTime time)
		{
			return QueryContext.Authorization.GetEffectiveEmploymentRights (employmentId, new ViewPeriod (time, time))[attribute];
		}

		public static bool TryAssertEmployeeRightAt (int employeeId, RightsAttribute attribute, DateTime time)
		{
			return QueryContext.Authorization.GetEffectiveEmployeeRights (employeeId, new ViewPeriod (time, time))[attribute];
		}
	}

	/// <summary>
	/// Represents an authorization provider that is used by service level write operations.
	/// </summary>
	public class ServiceAuthorization : IAuthorizationProvider
	{
		/// <summary>
		/// Every method that returns rights hands back this one shared instance. EffectiveRights
		/// exposes only members that read bits, so every call yields the same full set.
		/// </summary>
		static EffectiveRights fullRights =	EffectiveRights.FullRights;

		/// <summary>
		/// This provider ignores the period and every id: any scope, at any time, yields the set
		/// with every bit true.
		/// </summary>
		public EffectiveRights GetEffectiveGlobalRights (ViewPeriod period)
		{
			return fullRights;
		}

		public EffectiveRights GetEffectiveOrganizationalUnitRights (int organizationalUnitId, ViewPeriod period)
		{
			return fullRights;
		}

		public EffectiveRights GetEffectiveResourceMembershipRights (int resourceMembershipId, ViewPeriod period)
		{
			return fullRights;
		}

		public EffectiveRights GetEffectiveEmploymentRights (int employmentId, ViewPeriod period)
		{
			return fullRights;
		}

		public EffectiveRights GetEffectiveEmployeeRights (int employeeId, ViewPeriod period)
		{
			return fullRights;
		}

		public void PreloadAllRights ()
		{
		}

		/// <summary>
		/// Delegation is always allowed, so the delegation asserts never throw under a service
		/// provider.
		/// </summary>
		public bool TryDelegateGlobalPermission (int rightsGroup)
		{
			return true;
		}

		public bool TryDelegateOrganizationalUnitPermission (int organizationalUnitId, int rightsGroup)
		{
			return true;
		}

		/// <summary>
		/// There is no current employee under service authorization, so
		/// Authorization.CurrentEmployeeId reads null.
		/// </summary>
		public Nullable<int> GetCurrentEmployeeId()
		{
			return null;
		}

		/// <summary>
		/// This provider does not list the units or memberships that hold a right; callers that
		/// enumerate under it get NotSupportedException.
		/// </summary>
		public IEnumerable<int> GetOrganizationalUnitsWithRight (RightsAttribute attribute)
		{
			throw new NotSupportedException ();
		}

		public IEnumerable<int> GetPersonalResourceMembershipsWithRight (RightsAttribute attribute)
		{
			throw new NotSupportedException ();
		}

		/// <summary>
		/// Does nothing, because this provider keeps no organizational structure; PreloadAllRights
		/// and Dispose are empty because nothing is cached.
		/// </summary>
		public void CreateOrUpdateOrganizationalUnit (int id, IEnumerable<KeyValuePair<Nullable<int>, ViewPeriod>> parentHistory)
		{
		}

        public void Dispose()
        {
        }
	}

	/// <summary>
	/// Serves a RestrictedIdentity by tying personal rights to one employee's own records. Global
	/// and unit checks get a fixed global set. Membership, employment and employee checks get the
	/// personal set only when the id belongs to that employee, and no rights otherwise.
	/// </summary>
	public class RestrictedAuthorization : IAuthorizationProvider
	{
		/// <summary>
		/// Cached after the first read of Settings; the field is static, so every instance shares
		/// it.
		/// </summary>
		static ServerSettings _settings;
		static public ServerSettings Settings
		{
			get
			{
				if (_settings == null)
				{
					// Get settings, should exist only one.
					_settings = Resource.ServerSetting.GetQuery ().GetResources ().First ();
					return _settings;
				}
				return _settings;
			}
		}

		/// <summary>
		/// Fixed set returned for every global and organizational unit check, whatever unit or
		/// period is asked for.
		/// </summary>
		static EffectiveRights _globalRights =
			Rights.Create(RightsAttribute.AccessDefaultReports, // For home/start page
				RightsAttribute.AccessPlanningExcerpt, // For pre-planning on employee screen.
				RightsAttribute.ListEditAttribute, // For multiple attestations
                RightsAttribute.AccessPlannedAbsence, // For pre-planning on employee screen.
				RightsAttribute.SeeExternalAssignment, // For attestation screen
				RightsAttribute.AccessAccountVisibilitySetting, // For attestation screen
				RightsAttribute.ChangeDateFrom, // For alert registrations on employee screen
                RightsAttribute.AccessPlanningGridPlacements, // For Planning Grid
                RightsAttribute.AccessAbsenceFlag,
                RightsAttribute.AccessPersonalSettings
			);

		/// <summary>
		/// Evaluated once, when the type is first initialized. It reads Settings, which queries the
		/// server settings, and picks between two lists that are identical except that the first
		/// adds AccessDeviation, CreateDeviation, EditDeviation, DeleteDeviation and
		/// AccessAccountVisibilitySetting. Because the choice is made only once, a later change to
		/// AllowDeviationRegistrationForRestrictedUser does not alter this field while the type
		/// stays loaded.
		/// </summary>
		static EffectiveRights _personalRights =
			 (EffectiveRights)(Settings.AllowDeviationRegistrationForRestrictedUser ? Rights.Create (RightsAttribute.ShowPerson,
                RightsAttribute.ShowEmploymentPeriod,
				RightsAttribute.AccessEmployeePerson,
                RightsAttribute.AccessEmploymentPeriodAndContracts,
				RightsAttribute.AccessLunchOrBreak,
				RightsAttribute.AccessEmployeeGathered,
                RightsAttribute.AccessEmployeeVehicles,
				RightsAttribute.AccessEmployeeGrant,
				RightsAttribute.AccessEmployeeOvertimeAbsenceCompensation,
				RightsAttribute.AccesTransferToPaymentSystem,
				RightsAttribute.AccessCostCentersAndAccount,
				RightsAttribute.AccessEmployeeSchedule,
				RightsAttribute.AccessInvoicePeriod,
				RightsAttribute.AccessEmployeeShift,
				RightsAttribute.AccessCleaningInheritance,
				RightsAttribute.AccessEmployeeValidTimePlace,
				RightsAttribute.AccessEmployeePlanningGrid,
				RightsAttribute.AccessEmployeeLevel,
				RightsAttribute.AccessVerificable,
				RightsAttribute.AccessDeviationAttention,
                RightsAttribute.AccessOnCall,
                RightsAttribute.AccessAbsence,
                RightsAttribute.AccessAbsenceCard,
                RightsAttribute.AccessInvestment,
                RightsAttribute.AccessPlannedAbsenceCard,
				RightsAttribute.AccessWeekAccounting,
				RightsAttribute.AccessEmployeeProject,
				RightsAttribute.AccessEmployeeAbsenceExcerpt,
				RightsAttribute.AccessEmployeeAccountExcerpt,
				RightsAttribute.AccessEmployeeWorkTimeExcerpt,
				RightsAttribute.AccessDeviation,
				RightsAttribute.CreateDeviation,
				RightsAttribute.EditDeviation,
				RightsAttribute.DeleteDeviation,
				RightsAttribute.AccessAccountVisibilitySetting) : Rights.Create (RightsAttribute.ShowPerson,
                RightsAttribute.ShowEmploymentPeriod,
				RightsAttribute.AccessEmployeePerson,
                RightsAttribute.AccessEmploymentPeriodAndContracts,
				RightsAttribute.AccessLunchOrBreak,
				RightsAttribute.AccessEmployeeGathered,
                RightsAttribute.AccessEmployeeVehicles,
				RightsAttribute.AccessEmployeeGrant,
				RightsAttribute.AccessEmployeeOvertimeAbsenceCompensation,
				RightsAttribute.AccesTransferToPaymentSystem,
				RightsAttribute.AccessCostCentersAndAccount,
				RightsAttribute.AccessEmployeeSchedule,
				RightsAttribute.AccessInvoicePeriod,
				RightsAttribute.AccessEmployeeShift,
				RightsAttribute.AccessCleaningInheritance,
				RightsAttribute.AccessEmployeeValidTimePlace,
				RightsAttribute.AccessEmployeePlanningGrid,
				RightsAttribute.AccessEmployeeLevel,
				RightsAttribute.AccessVerificable,
				RightsAttribute.AccessDeviationAttention,
                RightsAttribute.AccessOnCall,
                RightsAttribute.AccessAbsence,
                RightsAttribute.AccessAbsenceCard,
                RightsAttribute.AccessInvestment,
                RightsAttribute.AccessPlannedAbsenceCard,
				RightsAttribute.AccessWeekAccounting,
				RightsAttribute.AccessEmployeeProject,
				RightsAttribute.AccessEmployeeAbsenceExcerpt,
				RightsAttribute.AccessEmployeeAccountExcerpt,
				RightsAttribute.AccessEmployeeWorkTimeExcerpt));

		/// <summary>
		/// Holds the ids of the resource memberships loaded for the restricted employee, filled
		/// once by the constructor. A hash set makes each membership check a constant-time lookup.
		/// </summary>
		readonly HashSet<int> _resourceMembershipIds;
		readonly HashSet<int> _employmentIds;
		/// <summary>
		/// The one employee this provider grants personal rights for.
		/// </summary>
		readonly int _employeeId;
		public RestrictedAuthorization (RestrictedIdentity principal)
		{
			// Loads two columns per row, the membership id and its employment id, for memberships
			// whose employment's EmpId equals the principal's employee id. Each row is wrapped
			// together with the principal's employee id. ToList runs the query at once, so the
			// rows can be walked several times below.
			var membershipRows =
				QueryContext.Entities.ResourceMembershipOID.Load (OID => OID.Id | OID.Oid_EmploymentOrNull.Id,
															  Operand<ResourceMembershipOID.Operands>.Predicate (o => o.Oid_EmploymentOrNull.EmpId == principal.EmployeeId),
															  null, null, null, values => new RestrictedMembershipRow<int, int, int> ((int)values[0], (int)values[1], principal.EmployeeId)).ToList ();
			// An employee with no memberships cannot be authorized. Construction then fails with
			// an ArgumentException naming principal, so GetAuthorizationProvider throws instead of
			// returning a provider.
			if (membershipRows == null || !membershipRows.Any ())
				throw new ArgumentException ("principal");

			_resourceMembershipIds = new HashSet<int> (membershipRows.Select (i => i.ResourceMembershipId));
			// Every loaded employment is kept, so employment checks pass for each employment under
			// which a membership of this employee was loaded.
			_employmentIds = new HashSet<int> (membershipRows.Select (i => i.EmploymentId));
			// Every row carries principal.EmployeeId, so the first row's value equals it, and the
			// empty check above guarantees that a first row exists.
			_employeeId = membershipRows.First ().EmployeeId;
		}

		public EffectiveRights GetEffectiveGlobalRights (ViewPeriod period)
		{
			return _globalRights;
		}

		/// <summary>
		/// Ignores the unit id: every unit yields the same global set as GetEffectiveGlobalRights.
		/// </summary>
		public EffectiveRights GetEffectiveOrganizationalUnitRights (int organizationalUnitId, ViewPeriod period)
		{
			return _globalRights;
		}

		/// <summary>
		/// Membership, employment and employee checks share one rule: an id outside what the
		/// constructor loaded gets NoRights, and a matching one gets the personal set. For example,
		/// if the loaded memberships are 5 and 8, asking for 5 returns _personalRights and asking
		/// for 9 returns NoRights.
		/// </summary>
		public EffectiveRights GetEffectiveResourceMembershipRights (int resourceMembershipId, ViewPeriod period)
		{
			if (!_resourceMembershipIds.Contains (resourceMembershipId))
				return EffectiveRights.NoRights;
			return _personalRights;
		}

		public EffectiveRights GetEffectiveEmploymentRights (int employmentId, ViewPeriod period)
		{
			if (!_employmentIds.Contains (employmentId))
				return EffectiveRights.NoRights;
			return _personalRights;
		}

		public EffectiveRights GetEffectiveEmployeeRights (int employeeId, ViewPeriod period)
		{
			if (_employeeId != employeeId)
				return EffectiveRights.NoRights;
			return _personalRights;
		}

		public void PreloadAllRights ()
		{
		}

		/// <summary>
		/// A restricted user can never delegate permissions, so the delegation asserts always throw
		/// under this provider.
		/// </summary>
		public bool TryDelegateGlobalPermission (int rightsGroup)
		{
			return false;
		}

		public bool TryDelegateOrganizationalUnitPermission (int organizationalUnitId, int rightsGroup)
		{
			return false;
		}

		public int? GetCurrentEmployeeId()
		{
			return _employeeId;
		}

		/// <summary>
		/// An empty iterator: a restricted user holds no rights through any organizational unit.
		/// </summary>
		public IEnumerable<int> GetOrganizationalUnitsWithRight (RightsAttribute attribute)
		{
			yield break;
		}

		/// <summary>
		/// Returns the loaded membership ids when the attribute is in the personal set, and an
		/// empty array otherwise. For example, ShowPerson yields every loaded membership id. The
		/// result is the provider's own set object, not a copy.
		/// </summary>
		public IEnumerable<int> GetPersonalResourceMembershipsWithRight (RightsAttribute attribute)
		{
			if (_personalRights[attribute])
				return _resourceMembershipIds;
			return new int[] { };
		}

		public void CreateOrUpdateOrganizationalUnit (int id, IEnumerable<KeyValuePair<Nullable<int>, ViewPeriod>> parentHistory)
		{
		}

        public void Dispose()
        {
        }
	}

	/// <summary>
	/// Holds one yes/no flag per RightsAttribute in a BitArray whose index is the attribute's
	/// numeric value. The constructor is internal, so outside code receives instances only from the
	/// shared FullRights and NoRights or from providers.
	/// </summary>
	public class EffectiveRights
	{
		/// <summary>
		/// Counts the declared members of RightsAttribute, and both shared bit arrays are sized to
		/// it. Any attribute whose numeric value is not below this count cannot be looked up, and
		/// the BitArray indexer throws ArgumentOutOfRangeException for it.
		/// </summary>
		public static readonly int AttributeCount = Enum.GetValues (typeof (RightsAttribute)).Length;

		/// <summary>
		/// Shared by every ServiceAuthorization check through ServiceAuthorization.fullRights.
		/// </summary>
		internal static readonly EffectiveRights FullRights = new EffectiveRights (new BitArray (AttributeCount, true));

		/// <summary>
		/// Returned by RestrictedAuthorization for any id outside the restricted employee's own
		/// records.
		/// </summary>
		internal static readonly EffectiveRights NoRights = new EffectiveRights (new BitArray (AttributeCount, false));
		BitArray rights;

		/// <summary>
		/// Keeps a reference to the given BitArray, so its length decides which attributes can be
		/// read.
		/// </summary>
		internal EffectiveRights (BitArray rights)
		{
			this.rights = rights;
		}

		/// <summary>
		/// Check for a specific right.
		/// </summary>
		/// <param name="attribute">The right to check for.</param>
		/// <returns>True if the right is present.</returns>
		public bool this [RightsAttribute attribute]
		{
			get
			{
				// The enum value is cast to int and used directly as the bit position.
				return rights[(int) attribute];
			}
		}

		/// <summary>
		/// Check for one or more of several specified rights.
		/// </summary>
		/// <param name="attributes">The set of rights to check for. The rights are combined using logical OR.</param>
		/// <returns>True if at least one of the rights is present.</returns>
		public bool TryAssertAny (params RightsAttribute[] attributes)
		{
			// Stops at the first present right; when no attributes are passed, the loop never runs
			// and the result is false. For example, rights holding only ShowPerson give true for
			// (AccessAbsence, ShowPerson) after two bits are checked.
			foreach (RightsAttribute attribute in attributes)
				if (rights[(int)attribute])
					return true;
			return false;
		}

		/// <summary>
		/// Check for all of several specified rights.
		/// </summary>
		/// <param name="attributes">The set of rights to check for. The rights are combined using logical AND.</param>
		/// <returns>True if all of the rights are present.</returns>
		public bool TryAssertAll (params RightsAttribute[] attributes)
		{
			// Stops at the first missing right; an empty argument list returns true, the opposite
			// of TryAssertAny.
			foreach (RightsAttribute attribute in attributes)
				if (!rights[(int) attribute])
					return false;
			return true;
		}

		/// <summary>
		/// Return a list of all rights that are currently present.
		/// </summary>
		public RightsAttribute[] Attributes
		{
			get
			{
				List<RightsAttribute> attributes = new List<RightsAttribute> ();
				// Walks the bits in index order, so the result is sorted by numeric enum value;
				// for example, bits 0 and 3 set give [(RightsAttribute)0, (RightsAttribute)3]. A
				// new array is built on each read.
				for (int i = 0; i < rights.Count; i++)
				{
					if (rights[i])
						attributes.Add ((RightsAttribute) i);
				}
				return attributes.ToArray ();
			}
		}
	}
}
