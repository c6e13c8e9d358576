/*
 * Builds a small metadata model in memory, exports it as TS_Metadata.xml and checks the entity
 * classes the generator makes from it, both through the command-line program and through the
 * EntityGenerator class. The model has a company table, a table pointing at it through a foreign
 * key, and a table without a rowVersion column, which is left out. An XML type file turns one
 * column into an enum and attaches an interface to a table. Each generated file is compiled
 * against the ORM assembly, with an empty error text as the proof that it builds.
 */
using System.Collections.Generic;
using System.Data;
using System.IO;
using DatabaseAdministrator;
using PRITANEX.Shared.Orm.Generator;
using Xunit;

namespace Generators.Tests
{
    /// <summary>015: EntityGenerator.exe turns a TS_Metadata.xml (written here through 009's Metadata) into entity classes.</summary>
    public class EntityGeneratorTests
    {
        /// <summary>
        /// Maps column kind of TSCompanyExternalId to an enum IdKind with Own = 0 and Payroll = 1,
        /// and makes that table's entity implement IExternalIdentifierEntity.
        /// </summary>
        const string Types = @"<TypeData><TypeOverrides>
  <EnumTypeOverride TableName='TSCompanyExternalId' ColumnName='kind' TypeName='IdKind'><Values><EnumValue Name='Own' Index='0'/><EnumValue Name='Payroll' Index='1'/></Values></EnumTypeOverride>
</TypeOverrides><Interfaces><Interface TableName='TSCompanyExternalId' InterfaceName='IExternalIdentifierEntity'/></Interfaces></TypeData>";

        /// <summary>
        /// Every table gets a non-nullable auto-increment int key at column 0 and, unless
        /// rowVersion is false, a rowVersion column at 1, so columns added later start at index 2
        /// (name 2, founded 3, fk_company 2, kind 3); the primary key is named PK_ plus the table
        /// name.
        /// </summary>
        static MetadataTable Table(Metadata md, string name, string key, bool rowVersion = true)
        {
            var t = new MetadataTable("dbo", name);
            t.AddColumn(new MetadataColumnNumeric(key, md, DbType.Int32) { isNullable = false, autoIncrement = new MetadataAutoIncrement() });
            if (rowVersion) t.AddColumn(new MetadataColumnNumeric("rowVersion", md, DbType.Int32) { isNullable = false });
            t.primaryKey = new Metadata.Constraint(Metadata.MetadataConstraintType.PrimaryKey, "dbo", "PK_" + name, md);
            t.primaryKey.columns.Add(new Metadata.ConstraintColumn(0, key));
            md.Tables.Add(t);
            return t;
        }

        /// <summary>
        /// The company's name is text with a maximum length of 500, and founded is the only
        /// nullable column.
        /// </summary>
        static string WriteMetadata(string dir)
        {
            var md = new Metadata();
            var company = Table(md, "TSCompany", "pk_company");
            company.AddColumn(new MetadataColumnText("name", md, 0, 500) { isNullable = false });
            company.AddColumn(new MetadataColumnDateTime("founded", md, DbType.DateTime));
            var ext = Table(md, "TSCompanyExternalId", "pk_map");
            ext.AddColumn(new MetadataColumnNumeric("fk_company", md, DbType.Int32) { isNullable = false });
            ext.AddColumn(new MetadataColumnNumeric("kind", md, DbType.Int32) { isNullable = false });
            // The foreign key names PK_TSCompany as its related unique constraint, which is how
            // fk_company gets Company as its foreign type.
            var fk = new Metadata.ForeignKeyConstraint("dbo", "FK_ext_company", md) { relatedUniqueConstraint = new DatbaseObjectSpecification("dbo", "PK_TSCompany") };
            fk.columns.Add(new Metadata.ConstraintColumn(0, "fk_company"));
            ext.foreignKeyConstraints = new List<Metadata.ForeignKeyConstraint> { fk };
            Table(md, "TSVersionLog", "pk_log", rowVersion: false);
            string file = Path.Combine(dir, "TS_Metadata.xml");
            md.ExportToFile(file);
            return file;
        }

        [Fact]
        public void GeneratesCompilingEntitiesFromMetadata()
        {
            string dir = Tool.TempDir(), output = Path.Combine(dir, "Entities.cs");
            string meta = WriteMetadata(dir);
            // /m names the metadata, /t a types file that is never written, /o the output, /n the
            // namespace and /c the data context class; the run still returns 0, so a missing types
            // file only means no overrides.
            int rc = Tool.Run("EntityGenerator.exe", out string console, "/m:" + meta, "/t:" + Path.Combine(dir, "none.xml"), "/o:" + output, "/n:Sample.Entities", "/c:SampleDataContext");
            // The console text becomes the failure message if the exit code is not 0.
            Assert.True(rc == 0, console);
            string code = File.ReadAllText(output);
            Assert.Contains("[DataTable(\"TSCompany\")]", code);
            // The TS prefix is dropped from the table name, so TSCompany becomes Company.
            Assert.Contains("public class Company : DataEntity", code);
            Assert.Contains("[DataColumn(\"name\", 2, typeof(string), MaxLength=500)]", code);
            // A nullable column becomes a nullable value type and is marked IsNullable=true.
            Assert.Contains("[DataColumn(\"founded\", 3, typeof(System.DateTime?), IsNullable=true)]", code);
            Assert.Contains("public class SampleDataContext : PRITANEX.Shared.Orm.DataContext", code);
            Assert.Equal("", Tool.Compile(new[] { code }, Path.Combine(Tool.Dir, "PRITANEX.Shared.Orm.dll")));
        }

        [Fact]
        public void ForeignKeysOverridesAndInterfacesShapeTheEntities()
        {
            string dir = Tool.TempDir(), types = Path.Combine(dir, "TS_Types.xml"), output = Path.Combine(dir, "Entities.cs");
            File.WriteAllText(types, Types);
            var skipped = new List<string>();
            // Here the generator runs in the same process, and each Progress message is collected
            // so that the skipped table can be checked.
            var generator = new EntityGenerator(WriteMetadata(dir), types);
            generator.Progress += (s, e) => skipped.Add(e.Message);
            generator.Generate(output, "Ctx", "Sample.Entities");
            string code = File.ReadAllText(output);

            Assert.Contains("[DataColumn(\"fk_company\", 2, typeof(int), IsForeign=true, ForeignType=typeof(Company))]", code);
            // The foreign-key column becomes CompanyId, read and written by its column index 2,
            // next to a navigation property Company loaded from the same index.
            Assert.Contains("public int CompanyId { get => GetValue<int>( 2 ); set => SetValue( 2, value ); }", code);
            Assert.Contains("public Company Company { get => GetRelatedValue<Company, Company.Operands>( 2 );", code);
            // The parent gets a collection of its children named after the child class, By, and
            // the parent.
            Assert.Contains("public IRelatedCollection<CompanyExternalId> CompanyExternalIdByCompany", code);
            Assert.Contains("public enum IdKind", code);
            Assert.Contains("ValueConverterType=typeof(EnumEntityValueConverter<IdKind>))]", code);
            Assert.Contains("public IdKind Kind { get => GetConvertedValue<IdKind>( 3 );", code);
            Assert.Contains("public class CompanyExternalId : DataEntity, IExternalIdentifierEntity", code);
            Assert.Contains("public class Operands : EntityOperands, IExternalIdentifierOperands", code);
            // A table without a rowVersion column cannot be a DataEntity: it is left out and reported.
            Assert.DoesNotContain("VersionLog", code);
            Assert.Contains(skipped, m => m.StartsWith("Table TSVersionLog skipped"));
            // The test declares both interfaces itself so that the generated code compiles: the
            // entity interface asks for the Company property and the operands interface for the
            // CompanyId operand.
            string interfaces = "namespace Sample.Entities { public interface IExternalIdentifierEntity { Company Company { get; set; } } public interface IExternalIdentifierOperands { PRITANEX.Shared.Orm.PropertyOperand CompanyId { get; } } }";
            Assert.Equal("", Tool.Compile(new[] { code, interfaces }, Path.Combine(Tool.Dir, "PRITANEX.Shared.Orm.dll")));
        }

        /// <summary>
        /// Exit code 1 comes from arguments that are not a one-letter /x: switch; exit code 2 comes
        /// when the metadata file cannot be read.
        /// </summary>
        [Theory]
        [InlineData(1, "Invalid argument /meta:x.xml", "/meta:x.xml")]
        [InlineData(1, "Invalid argument m:x.xml", "m:x.xml")]
        [InlineData(2, "Error during type generation:", "/m:missing.xml", "/o:out.cs", "/n:N")]
        public void BadArgumentsAndMissingInputFail(int expected, string message, params string[] args)
        {
            Assert.Equal(expected, Tool.Run("EntityGenerator.exe", out string console, args));
            Assert.Contains(message, console);
        }
    }
}
