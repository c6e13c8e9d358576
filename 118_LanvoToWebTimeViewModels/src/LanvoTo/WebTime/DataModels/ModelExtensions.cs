/*
 * Converts between identifier lists and plain integers, formats employee names, and flattens
 * organizational unit trees. An identifier counts as internal when its Source is null or empty,
 * and the lookup methods pick the first such identifier.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using LanvoTo.WebTime.Bocif;

namespace LanvoTo.WebTime.DataModels
{
	public static class ModelExtensions
	{
		public static int? ToInternalInt(this IEnumerable<Identifier> ids)
		{
			// Returns null both for a null list and for a list with no internal identifier.
			if (ids == null) return null;

			foreach (var id in ids)
			{
				// Only the first internal identifier matters:
				// [{Source="x",Value="a"},{Source="",Value="42"}] gives 42, while an internal
				// Value "abc" throws instead of skipping to the next one.
				if (String.IsNullOrEmpty(id.Source))
				{
					int value;
					if (Int32.TryParse(id.Value, out value))
						return value;

					throw new ApplicationException(string.Format("Invalid identifier format \"{0}\".", id.Value));
				}
			}

			return null;
		}

		public static Identifier ToInternalIdentifier(this IEnumerable<Identifier> ids)
		{
			if (ids == null)
				throw new ArgumentNullException("ids");

			// Uses the same selection rule as ToInternalInt, but throws when nothing matches and
			// does not parse the value.
			Identifier id = (from i in ids where String.IsNullOrEmpty(i.Source) select i).FirstOrDefault();

			if (id == null)
				throw new ArgumentException("No internal id found.");

			return id;
		}

		public static Identifier[] ToIdentifierArray(this int id)
		{
			// Source is left unset in the object initializer.
			return new Identifier[] { new Identifier { Value = id.ToString() } };
		}

		public static Identifier ToIdentifier(this int? id)
		{
			if (!id.HasValue)
				throw new ArgumentNullException("id");

			return new Identifier { Value = id.Value.ToString() };
		}

		public static Identifier[] ToIdentifierArray(this int? id)
		{
			if (!id.HasValue)
				throw new ArgumentNullException("id");

			return new Identifier[] { new Identifier { Value = id.Value.ToString() } };
		}

		public static string Format(this EmployeeName name)
		{
			if (name == null) return null;

			StringBuilder sb = new StringBuilder();
			// Builds "Last, Middle First", leaving out empty parts; LastName "X", empty MiddleName
			// and FirstName "Y" give "X, Y".
			if (!String.IsNullOrEmpty(name.LastName)) sb.Append(name.LastName + ", ");
			if (!String.IsNullOrEmpty(name.MiddleName)) sb.Append(name.MiddleName + " ");
			sb.Append(name.FirstName);

			return sb.ToString();
		}

		public static IEnumerable<OrganizationalUnit> DescendantsAndSelf(this OrganizationalUnit ou)
		{
			// The delegate is declared as null first so that the lambda can call itself
			// recursively.
			Func<OrganizationalUnit, IEnumerable<OrganizationalUnit>> getUnits = null;

			// Yields a unit before its children, depth first and lazily; a null SubUnits counts as
			// no children.
			getUnits = o => new OrganizationalUnit[] { o }.Concat(
				(o.SubUnits ?? Enumerable.Empty<OrganizationalUnit>())
				.SelectMany(c => getUnits(c))
			);

			return getUnits(ou);
		}
	}
}
