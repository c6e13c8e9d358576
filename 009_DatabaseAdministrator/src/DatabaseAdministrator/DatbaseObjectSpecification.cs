/*
 * Holds the catalog, schema and name of a database object. It renders them either through the
 * provider's delimiting rules or as a plain dotted name. The fields are public and writable, and
 * the class has a parameterless constructor for serialization.
 */
using System;

namespace DatabaseAdministrator
{
    /// <summary>
    /// Names one database object (table, schema or constraint) by catalog, schema and name; null parts are left out.
    /// </summary>
    [Serializable]
    public class DatbaseObjectSpecification
    {
        public string catalog;
        public string schema;
        public string name;

        public DatbaseObjectSpecification()
        {
        }

        public DatbaseObjectSpecification(string schema, string name)
            : this(null, schema, name)
        {
        }

        public DatbaseObjectSpecification(string catalog, string schema, string name)
        {
            this.catalog = catalog;
            this.schema = schema;
            this.name = name;
        }

        public string GetDelimitedSpecifier(DbProviderSpecifics provider)
        {
            // Quoting and separators are left entirely to the provider.
            return provider.GetDelimitedSpecifier(catalog, schema, name);
        }

        public string ToString(DbProviderSpecifics provider)
        {
            return GetDelimitedSpecifier(provider);
        }

        public override string ToString()
        {
            // With schema "dbo", name "Users" and no catalog, the plain form is "dbo.Users". A
            // null name still leaves the dot, giving "dbo.".
            string result = name;
            if (schema != null) result = schema + "." + result;
            if (catalog != null) result = catalog + "." + result;
            return result;
        }
    }
}
