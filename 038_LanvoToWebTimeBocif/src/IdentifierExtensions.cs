/*
 * Builds identifier arrays for an entity, with its own Id as a string first, followed by any
 * external identifiers and their source system. Also builds a query filter that matches entities
 * by external identifier.
 */
namespace LanvoTo.WebTime.Bocif
{
	using System.Collections.Generic;
    using LanvoTo.Entities;
	using PRITANEX.Shared.Orm;
	using LanvoTo.Transformations;
	using PRITANEX.Collections;

    public static class IdentifierExtensions
    {
        /// <summary>
        /// With includeExternal, the first element has only Value set and no Source; without it,
        /// the work is handed to Id.ToIdentifierArray.
        /// </summary>
        public static Identifier[] ToIdentifierArray<T, K>(this T entity, System.Func<T, IEnumerable<K>> getEntities, System.Func<K, string> getIdentifier, System.Func<K, string> getSystem, bool includeExternal) where T : DataEntity
        {
            if (includeExternal)
            {
                var ids = new List<Identifier>() { new Identifier() { Value = entity.Id.Value.ToString() } };
                foreach (var entityId in getEntities(entity))
                {
                    ids.Add(new Identifier() { Value = getIdentifier(entityId), Source = getSystem(entityId) });
                }
                return ids.ToArray();
            }
            else
            {
                return entity.Id.ToIdentifierArray();
            }
        }

		/// <summary>
		/// ORs together one term per external identifier, each requiring ExternalId to equal the
		/// value and the system name to equal the source. The result stays null when there are
		/// none.
		/// </summary>
		public static Operator ExternalIdentifierIn<T>(this T operands, IEnumerable<Identifier> identifiers) where T : EntityOperands, LanvoTo.Entities.IExternalIdentifierOperands
		{
			Operator idFilter = null;
			foreach (var identifier in identifiers.GetExternalIdentifiers())
			{
				idFilter |= operands.ExternalId == identifier.Value & operands.ExternalSystem.Name == identifier.Source;
			}
			return idFilter;
		}

		/// <summary>
		/// Uses a prebuilt index of external ids keyed by entity id. Example: entity 7 with two
		/// indexed ids gives three elements, with "7" first. With no index entry, or with
		/// includeExternal false, only the internal id comes back.
		/// </summary>
		public static Identifier[] ToIdentifierArrayWithExternal<T>(this T entity, IListDictionary<int, Identifier> externalIdIndex, bool includeExternal) where T : DataEntity
		{
			if (includeExternal)
			{
				List<Identifier> interval;
				if (externalIdIndex.TryGetValue(entity.Id.Value, out interval))
				{
					Identifier[] array = new Identifier[interval.Count + 1];
					array[0] = new Identifier() { Value = entity.Id.Value.ToString() };
					for (int i = 0; i < interval.Count; i++)
					{
						array[i + 1] = interval[i];
					}
					return array;
				}
			}
			return entity.Id.Value.ToIdentifierArray();
		}
    }
}
