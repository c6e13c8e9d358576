/*
 * An in-memory IBocifService<T> used by the import tests. Every method ignores the organization
 * and view-period arguments, and Get passes only the identifier to OnGet, which tests swap per
 * scenario. The recording lists only ever grow, so a test that runs an import twice clears them
 * itself between runs. GetPerResource and CreateactivityProgress throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using LanvoTo.WebTime.Bocif;

namespace Import.Tests
{
	/// <summary>An in-memory IBocifService: Get answers from a function, Update/Create/Delete are recorded.</summary>
	public class FakeBocifService<T> : IBocifService<T>
	{
		/// <summary>
		/// The default returns default(T), which is null for reference types, so an unconfigured
		/// fake finds no item.
		/// </summary>
		public Func<string, T> OnGet = id => default(T);
		public T[] All = new T[0];
		/// <summary>
		/// Saved items are kept in call order. Tests read them with Assert.Single, which requires
		/// exactly one save.
		/// </summary>
		public readonly List<T> Updated = new List<T>();
		public readonly List<T> Created = new List<T>();
		/// <summary>
		/// Only the identifiers of deletions are kept, not items.
		/// </summary>
		public readonly List<string> Deleted = new List<string>();

		public T Get(OrganizationIdentifier organization, string identifier, ViewPeriod viewPeriod, string include) { return OnGet(identifier); }
		public T[] GetAll(OrganizationIdentifier organization, ViewPeriod viewPeriod, string include) { return All; }
		public Dictionary<Identifier, T[]> GetPerResource(OrganizationIdentifier organization, Identifier[] resourceIds, ViewPeriod viewPeriod, bool serviceAuthorization, Dictionary<string, string> parameters, string include) { throw new NotSupportedException(); }
		public void Create(OrganizationIdentifier organization, T item, ViewPeriod viewPeriod) { Created.Add(item); }
		public void CreateactivityProgress(OrganizationIdentifier organization, T item, ViewPeriod viewPeriod) { throw new NotSupportedException(); }
		public void Update(OrganizationIdentifier organization, T item, string identifier, ViewPeriod viewPeriod) { Updated.Add(item); }
		public void Delete(OrganizationIdentifier organization, string identifier, ViewPeriod viewPeriod) { Deleted.Add(identifier); }
	}
}
