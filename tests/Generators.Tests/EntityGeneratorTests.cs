using System.Data;
using System.IO;
using DatabaseAdministrator;
using Xunit;

namespace Generators.Tests
{
    public class EntityGeneratorTests
    {
        [Fact]
        public void Dump()
        {
            var md = new Metadata();
            var t = new MetadataTable("dbo", "TSCompany");
            t.AddColumn(new MetadataColumnNumeric("pk_company", md, DbType.Int32) { isNullable = false, autoIncrement = new MetadataAutoIncrement() });
            t.AddColumn(new MetadataColumnNumeric("rowVersion", md, DbType.Int32) { isNullable = false });
            t.AddColumn(new MetadataColumnText("name", md, 0, 500) { isNullable = false });
            t.primaryKey = new Metadata.Constraint(Metadata.MetadataConstraintType.PrimaryKey, "dbo", "PK_TSCompany", md);
            t.primaryKey.columns.Add(new Metadata.ConstraintColumn(0, "pk_company"));
            var x = new MetadataTable("dbo", "TSCompanyExternalId");
            x.AddColumn(new MetadataColumnNumeric("pk_map", md, DbType.Int32) { isNullable = false, autoIncrement = new MetadataAutoIncrement() });
            x.AddColumn(new MetadataColumnNumeric("rowVersion", md, DbType.Int32) { isNullable = false });
            x.AddColumn(new MetadataColumnNumeric("fk_company", md, DbType.Int32) { isNullable = false });
            x.primaryKey = new Metadata.Constraint(Metadata.MetadataConstraintType.PrimaryKey, "dbo", "PK_TSCompanyExternalId", md);
            x.primaryKey.columns.Add(new Metadata.ConstraintColumn(0, "pk_map"));
            var fk = new Metadata.ForeignKeyConstraint("dbo", "FK_x_company", md) { relatedUniqueConstraint = new DatbaseObjectSpecification("dbo", "PK_TSCompany") };
            fk.columns.Add(new Metadata.ConstraintColumn(0, "fk_company"));
            x.foreignKeyConstraints = new System.Collections.Generic.List<Metadata.ForeignKeyConstraint> { fk };
            md.Tables.Add(t); md.Tables.Add(x);
            md.ExportToFile("/tmp/g5/TS_Metadata.xml");
        }
    }
}
