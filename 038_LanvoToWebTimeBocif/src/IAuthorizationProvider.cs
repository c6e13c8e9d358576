using System;
using System.Collections.Generic;

namespace LanvoTo.WebTime.Bocif
{
	/// <summary>
	/// Repository for security information.
	/// </summary>
	public interface IAuthorizationProvider:IDisposable
	{
	    /// <summary>
		/// Retrieves global rights, as they are effective for the given view period.
		/// </summary>
        EffectiveRights GetEffectiveGlobalRights(ViewPeriod period);

	    /// <summary>
        /// Retrieves organizational unit rights, as they are effective for the given organizational unit and view period.
        /// </summary>
        EffectiveRights GetEffectiveOrganizationalUnitRights(int organizationalUnitId, ViewPeriod period);

	    /// <summary>
        /// Retrieves resource membership rights, as they are effective for the given resource membership and view period.
        /// </summary>
        EffectiveRights GetEffectiveResourceMembershipRights(int resourceMembershipId, ViewPeriod period);

	    /// <summary>
        /// Retrieves employment rights, as they are effective for the given employment and view period.
        /// </summary>
        EffectiveRights GetEffectiveEmploymentRights(int employmentId, ViewPeriod period);

	    /// <summary>
        /// Retrieves employee rights, as they are effective for the given employee and view period.
        /// </summary>
        EffectiveRights GetEffectiveEmployeeRights(int employeeId, ViewPeriod period);

		/// <summary>
		/// Load all rights into memory, for fast lookup.
		/// </summary>
		void PreloadAllRights();

	    /// <summary>
	    /// Attempt to delegate the given global rights group to the current user.
	    /// </summary>
	    bool TryDelegateGlobalPermission(int rightsGroup);

	    /// <summary>
        /// Attempt to delegate the given organizational unit rights group to the current user.
        /// </summary>
        bool TryDelegateOrganizationalUnitPermission(int organizationalUnitId, int rightsGroup);

		/// <summary>
		/// Retrieves employee identifier.
		/// </summary>
		int? GetCurrentEmployeeId();

		/// <summary>
		/// Retrieves all OE unit ids that contains the given right (or a higher version of it).
		/// </summary>
		IEnumerable<Int32> GetOrganizationalUnitsWithRight( RightsAttribute attribute );

		/// <summary>
		/// Retrieves all resource membership identifers with this current employee that contains the given right (or a higher version of it).
		/// </summary>
		IEnumerable<Int32> GetPersonalResourceMembershipsWithRight( RightsAttribute attribute );

		/// <summary>
		/// The parent history pairs each parent id, null for none, with the period it applies.
		/// </summary>
		void CreateOrUpdateOrganizationalUnit(int id, IEnumerable<KeyValuePair<int?,ViewPeriod>> parentHistory);
	}
}
