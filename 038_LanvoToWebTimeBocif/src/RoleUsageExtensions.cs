namespace LanvoTo.WebTime.Bocif
{
	using System.Collections.Generic;
	using System.Linq;

	using LanvoTo.Entities;

	/// <summary>
	/// Extensions for the <see cref="RoleUsage"/> enum.
	/// </summary>
	public static class RoleUsageExtensions
	{
		/// <summary>
		/// Converts the specified Rights <see cref="RightsGroupUsage"/>[] to the corresponding entity type <see cref="LanvoTo.Entities.RoleUsage"/> value.
		/// </summary>
		/// <param name="usages">The usages.</param>
		/// <returns>Returns the corresponding entity type value.</returns>
		public static RoleUsage ToEntityType(this RightsGroupUsage[] usages)
		{
			// Zero means no usage flags; a null or empty array gives this value.
			RoleUsage roleUsage = 0;
			if (usages != null)
			{
				foreach (var usage in usages)
				{
					// Usage values not listed here are ignored and add no flag.
					switch (usage)
					{
						case RightsGroupUsage.Default:
							roleUsage |= RoleUsage.Default;
							break;
						case RightsGroupUsage.ComponentRule:
							roleUsage |= RoleUsage.ComponentRule;
							break;
						case RightsGroupUsage.WebConnectRule:
							roleUsage |= RoleUsage.WebConnectRule;
							break;
						case RightsGroupUsage.WebMergeRule:
							roleUsage |= RoleUsage.WebMergeRule;
							break;
					}
				}
			}

			return roleUsage;
		}

		/// <summary>
		/// Converts the specified <see cref="LanvoTo.Entities.RoleUsage"/> bit combination value to a corresponding resource type array of <see cref="RightsGroupUsage"/>.
		/// </summary>
		/// <param name="roleUsage">The role usage.</param>
		/// <returns>Returns an array of corresponding resource types.</returns>
		public static RightsGroupUsage[] ToResourceType(this RoleUsage roleUsage)
		{
			// The order of the result always follows the checks below, not the order in which the
			// flags were set; a value of zero gives an empty array.
			var roleUsages = new List<RightsGroupUsage>();

			// Each flag is tested on its own, so a combined value such as Default with
			// WebMergeRule gives two entries.
			if (((int)roleUsage & (int)RoleUsage.Default) > 0)
			{
				roleUsages.Add(RightsGroupUsage.Default);
			}

			if (((int)roleUsage & (int)RoleUsage.ComponentRule) > 0)
			{
				roleUsages.Add(RightsGroupUsage.ComponentRule);
			}

			if (((int)roleUsage & (int)RoleUsage.WebConnectRule) > 0)
			{
				roleUsages.Add(RightsGroupUsage.WebConnectRule);
			}

			if (((int)roleUsage & (int)RoleUsage.WebMergeRule) > 0)
			{
				roleUsages.Add(RightsGroupUsage.WebMergeRule);
			}

			return roleUsages.ToArray();
		}
	}
}
