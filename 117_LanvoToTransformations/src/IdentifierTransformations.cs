/*
 * Extension helpers that sort Identifier values into internal ones (null or empty Source) and
 * external ones (non-empty Source). They also build internal Identifiers from strings and
 * integers. ToInternalId finds the first internal identifier in a sequence and parses its Value as
 * an Int32.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanvoTo.WebTime.Bocif;

namespace LanvoTo.Transformations
{
    public static class IdentifierTransformations
    {
        /// <summary>
        /// Returns null when there is no internal identifier or its Value is empty. For example,
        /// [Source "x"; Source null with Value "42"] gives 42.
        /// </summary>
        public static int? ToInternalId(this IEnumerable<Identifier> ids)
        {
            Identifier identifier = ids.ToInternalIdentifier();
            if (ReferenceEquals(identifier, null))
            {
                return null;
            }
            return identifier.ToInternalId();
        }

        public static Identifier ToInternalIdentifier(this IEnumerable<Identifier> ids)
        {
            if (ids == null)
            {
                return null;
            }
            // Only the first internal identifier counts; later ones are ignored and null entries
            // are skipped.
            foreach (Identifier internalId in ids.Where(id => (id != null) && String.IsNullOrEmpty(id.Source)))
            {
                return internalId;
            }
            return null;
        }

        public static int? ToInternalId(this Identifier identifier)
        {
            if ((identifier != null) && String.IsNullOrEmpty(identifier.Source) && !String.IsNullOrEmpty(identifier.Value))
            {
                int internalId;
                if (Int32.TryParse(identifier.Value, out internalId))
                {
                    return internalId;
                }
                // A non-empty internal value that is not an integer, such as "12a", throws rather
                // than returning null.
                throw new ApplicationException(String.Format("Invalid identifier format \"{0}\".", identifier.Value));
            }
            return null;
        }

        /// <summary>
        /// Stops at the first non-null entry with a non-empty Source; a null sequence gives false.
        /// </summary>
        public static bool HasExternalId(this IEnumerable<Identifier> identifiers)
        {
            if (identifiers == null)
            {
                return false;
            }
            
            foreach (Identifier externalId in identifiers.Where(id => (id != null) && !String.IsNullOrEmpty(id.Source)))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// As an iterator it runs lazily, and a null input yields an empty sequence rather than
        /// throwing.
        /// </summary>
        public static IEnumerable<Identifier> GetExternalIdentifiers(this IEnumerable<Identifier> identifiers)
        {
            if (identifiers != null)
            {
                foreach (Identifier identifier in identifiers)
                {
                    if ((identifier != null) && !String.IsNullOrEmpty(identifier.Source))
                    {
                        yield return identifier;
                    }
                }
            }
        }


        /// <summary>
        /// Every builder below uses a null Source, so the methods above treat what they build as
        /// internal identifiers.
        /// </summary>
        public static Identifier[] ToIdentifierArray(this string id)
        {
            return new Identifier[] { new Identifier(null, id) };
        }

        public static Identifier[] ToIdentifierArray(this int id)
        {
            return new Identifier[] { new Identifier(null, id.ToString()) };
        }

        public static Identifier[] ToIdentifierArray(this Identifier id)
        {
            return new Identifier[] { id };
        }

        /// <summary>
        /// A null int? gives a null array, not an empty one.
        /// </summary>
        public static Identifier[] ToIdentifierArray(this int? id)
        {
            if (id != null)
            {
                return new Identifier[] { new Identifier(null, id.ToString()) };
            }
            return null;
        }

        public static Identifier ToIdentifier(this string id)
        {
            return new Identifier(null, id);
        }

        public static Identifier ToIdentifier(this int id)
        {
            return new Identifier(null, id.ToString());
        }

        public static Identifier ToIdentifier(this int? id)
        {
            if (id != null)
            {
                return new Identifier(null, id.ToString());
            }
            return null;
        }
    }
}
