using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using DatabaseAdministrator;
using DbUpgrader;
using LanvoTo.Entities.Versioning;
using Xunit;

public class SchemaEngineTests
{
    static Metadata Load(string version)
    {
        return new Metadata(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "person-" + version + ".xml"));
    }

    // Only a SQL Server provider builds; no connection is opened for what these tests run.
    static DbProviderSpecifics SqlServer()
    {
        return DbProviderSpecifics.CreateProviderSpecificInstance("System.Data.SqlClient", "Data Source=localhost;Initial Catalog=SchemaTest;Integrated Security=true");
    }

    [Fact]
    public void ReadsMetadataXml()
    {
        Metadata md = Load("1.0");
        MetadataTable person = md["dbo", "TSPerson"];
        Assert.Equal("1.0", md.VersionInfo.version);
        Assert.Equal(new[] { "pk", "name" }, person.columns.Select(c => c.columnName));
        Assert.Equal(DbType.Int32, ((MetadataColumnNumeric)person.columns[0]).DataType);
        Assert.Equal(typeof(string), ((MetadataColumnData)person.columns[1]).Type);
        Assert.Equal("PK_TSPerson", person.primaryKey.constraintName);
    }

    [Fact]
    public void ComparesVersionsIntoUpgradeWorkListAndSqlServerDdl()
    {
        Metadata before = Load("1.0"), after = Load("1.1");
        Assert.Equal(MetadataUpgrader.Status.Upgrade, MetadataUpgrader.GetUpgradeStatus(SqlServer(), before, after));
        Assert.True(after.MyWorkList.ToBeRun);
        string ddl = after.MyWorkList.PerformWorkPreview().ToString();
        Assert.Contains("ALTER TABLE [dbo].[TSPerson]" + Environment.NewLine + "  ADD [email] nvarchar(100)", ddl);
        Assert.Contains("CREATE TABLE [dbo].[TSOrder]", ddl);
        Assert.Contains("[pk] int IDENTITY  NOT NULL", ddl);
    }

    [Fact]
    public void RunUsingPreviewWithoutStoredPreviewDoesTheWork()
    {
        Metadata before = Load("1.0"), after = Load("1.0");
        after.VersionInfo.version = "1.1";
        Assert.Equal(MetadataUpgrader.Status.Equal, MetadataUpgrader.GetUpgradeStatus(SqlServer(), before, after));
        // Internal to the work list; no preview was stored, so it runs as PerformWorkActually does.
        object result = typeof(WorkList.WorkList).GetMethod("PerformWorkActuallyUsingPreview", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(after.MyWorkList, null);
        Assert.Contains("WORK PASS First", Convert.ToString(result));
        Assert.Equal(after.MyWorkList.PerformWorkActually().ToString(), Convert.ToString(result));
    }

    [Fact]
    public void VersionGridListsVersions1_0To1_65WithConversions()
    {
        WebTimeDbVersionGrid grid = new WebTimeDbVersionGrid();
        Assert.Equal(65, grid.NumRows);
        Assert.Equal(new Version(1, 0, 0, 0), grid.GridRows.First().ProgramVersion);
        Assert.Null(grid.GetGridRow(new Version(1, 0, 0, 22)));
        Assert.Equal(new Version(1, 0, 0, 23), grid.GetGridRowNext(new Version(1, 0, 0, 21)).ProgramVersion);
        DatabaseVersion expected = grid.GetDatabaseVersionExpected();
        Assert.Equal(new Version(1, 0, 0, 65), expected.ProgramVersion);
        Assert.Equal(new Version(1, 65), expected.MetadataVersion);
        string row60 = grid.GetGridRow(new Version(1, 0, 0, 60)).ToString();
        Assert.Contains("Converter_1_60+TempSaveCcEnabledData", row60);
        Assert.Contains("PostConverter_1_60+AddCcEnabledData", row60);
        Assert.Equal(8, grid.GridRows.Count(r => r.ToString().Contains("Converter_")));
    }

    [Theory]
    [InlineData("1.0", null, MetadataUpgrader.Status.Equal)]
    [InlineData("0.9", null, MetadataUpgrader.Status.NotRelevant)]
    [InlineData("1.1", "code", MetadataUpgrader.Status.Impossible)]
    [InlineData("1.1", "converter", MetadataUpgrader.Status.ConvertAndUpgrade)]
    public void UpgradeStatusFollowsVersionAndPermittedChanges(string targetVersion, string change, MetadataUpgrader.Status status)
    {
        Metadata before = Load("1.0"), after = Load("1.0");
        after.VersionInfo.version = targetVersion;
        if (change == "code")
        {
            // A non-null column without default cannot be added to an existing table.
            after["TSPerson"].AddColumn(new MetadataColumnText("code", after, 10) { isNullable = false });
        }
        else if (change == "converter")
        {
            after.VersionInfo.dataConverterAssemblyQualifiedTypeName = typeof(DataConverter).AssemblyQualifiedName;
        }
        Assert.Equal(status, MetadataUpgrader.GetUpgradeStatus(SqlServer(), before, after));
        Assert.Equal(status == MetadataUpgrader.Status.ConvertAndUpgrade, MetadataUpgrader.UpgradePermitted(status));
    }

    [Theory]
    [InlineData("System.Data.OracleClient", "not fully implemented")]
    [InlineData("System.Data.OleDb", "Provider not supported")]
    [InlineData("Npgsql", "Provider unknown")]
    public void OnlySqlServerProviderIsBuilt(string provider, string message)
    {
        Assert.Contains(message, Assert.Throws<ArgumentException>(() => DbProviderSpecifics.CreateProviderSpecificInstance(provider, "")).Message);
        Assert.Null(DbProviderSpecifics.CreateProviderSpecificInstance(null, ""));
    }

    [Theory]
    [InlineData("fixed", "[c] nchar(10)")]
    [InlineData("max", "[c] nvarchar(max) NOT NULL")]
    [InlineData("decimal", "[c] decimal(12, 2)")]
    [InlineData("bigint", "[c] bigint")]
    [InlineData("date", "[c] datetime")]
    public void SqlServerColumnTypes(string kind, string expected)
    {
        MetadataColumnData column;
        switch (kind)
        {
            case "fixed": column = new MetadataColumnText("c", null, 10); break;
            case "max": column = new MetadataColumnText("c", null, 0, 1073741823) { isNullable = false }; break;
            case "decimal": column = new MetadataColumnNumeric("c", null, DbType.Decimal, 12, 2); break;
            case "bigint": column = new MetadataColumnNumeric("c", null, DbType.Int64); break;
            default: column = new MetadataColumnDateTime("c", null, DbType.DateTime); break;
        }
        Assert.Equal(expected, SqlServer().DDL.GetSQLDDLCreateTableColumn(column).Trim());
    }

    [Fact]
    public void BinaryColumnSchemaHoldsByteArrays()
    {
        Assert.Equal(typeof(byte[]), new MetadataColumnBinary("c", null, 16).GetSchema().DataType);
    }

    [Fact]
    public void VersionInfoBringsSystemTableOnceAndItsDdl()
    {
        Metadata md = Load("1.0");
        Assert.False(SystemTable.IsPresent(md));
        md.VersionInfo = new VersionInfo("1.0");
        md.VersionInfo = new VersionInfo("1.1");
        Assert.Equal(2, md.NumTables);
        string ddl = SqlServer().DatabaseCreator.CreateDatabaseTables(md, true).ToString();
        Assert.Contains("CREATE TABLE [dbo].[TSSystemParameters]", ddl);
        Assert.Contains("[Key] nvarchar(400) NOT NULL", ddl);
        Assert.Contains("PRIMARY KEY ([pk] ASC)", ddl);
    }

    [Fact]
    public void SystemTableCarriesDatabaseVersionEntries()
    {
        DatabaseVersion dbv = new DatabaseVersion(new Version(1, 0, 0, 65), new Version(1, 65));
        SystemTable st = new SystemTable(new DatabaseVersionInfo(dbv));
        st.Add(new InstallationData("G1"));
        DatabaseVersionInfo read = new DatabaseVersionInfo(st);
        Assert.Equal(dbv.ProgramVersion, read.DatabaseVersion.ProgramVersion);
        Assert.Equal(dbv.MetadataVersion, read.DatabaseVersion.MetadataVersion);
        Assert.Equal("G1", st.GetEntryClone(InstallationData.SystemTableKeyNameGUID).Value);
        Assert.Throws<ArgumentException>(() => st.Add(new InstallationData("G2")));
        st.Update(new InstallationData("G2"));
        Assert.Equal("G2", st.GetEntryClone(InstallationData.SystemTableKeyNameGUID).Value);
        Assert.True(st.Remove(DatabaseVersionInfo.SystemTableKeyNameMetadataVersion));
        // Both version keys are required once the table is taken as version info.
        Assert.Throws<ArgumentException>(() => new DatabaseVersionInfo(st));
    }

    class Grid : DbVersionsGrid
    {
        public static Metadata First, Last;
        protected override void BuildMyVersionsGrid()
        {
            AddRow(new DbVersionsGridRow(new Version(1, 0), First));
            AddRow(new DbVersionsGridRow(new Version(1, 1), null, null));
            AddRow(new DbVersionsGridRow(new Version(1, 2), Last));
        }
    }

    /// <summary>An upgrader whose database reports the given version and metadata.</summary>
    class Upgrader : DbUpgrader.DbUpgrader
    {
        readonly DatabaseVersion version;
        readonly Metadata metadata;
        public Upgrader(DatabaseVersion version, Metadata metadata) : base(SqlServer(), new Grid()) { this.version = version; this.metadata = metadata; }
        public override DatabaseVersion GetDatabaseVersionActual() { return version; }
        protected override Metadata GetMetadataActual() { return metadata; }
    }

    [Fact]
    public void UpgradeOfDatabaseWithoutVersionRecordReportsItUnversioned()
    {
        Grid.First = Load("1.0");
        Grid.Last = Load("1.1");
        DatabaseVersion expected, actual;
        Metadata metadataExpected, metadataActual;
        string msg;
        Assert.False(new Upgrader(null, Load("1.0")).UpgradeDatabase(out expected, out actual, out metadataExpected, out metadataActual, out msg));
        Assert.Null(actual);
        Assert.Contains("Program version: expected 1.2, actual ---", msg);
        Grid.First = Grid.Last = null;
    }

    [Fact]
    public void UpgradeOfDatabaseAtFinalVersionWithoutVerifySucceeds()
    {
        Grid.First = Load("1.0");
        Grid.Last = Load("1.1");
        DatabaseVersion expected, actual;
        Metadata metadataExpected, metadataActual;
        string msg;
        var upgrader = new Upgrader(new Grid().GetDatabaseVersionExpected(), Load("1.1"));
        Assert.True(upgrader.UpgradeDatabase(out expected, out actual, out metadataExpected, out metadataActual, out msg));
        Grid.First = Grid.Last = null;
    }

    [Fact]
    public void GridRowWithoutMetadataTakesEarlierRowsAndGridNeedsSome()
    {
        Grid.First = Load("1.0");
        Grid.First.MetadataVersion = new Version(1, 0);
        Grid.Last = Load("1.1");
        Grid grid = new Grid();
        Assert.Same(Grid.First, grid.GetMetadata(new Version(1, 1)));
        Assert.Equal(new Version(1, 0), grid.GetDatabaseVersion(new Version(1, 1)).MetadataVersion);
        Assert.Same(Grid.Last, grid.GetMetadataExpected());
        Grid.First = Grid.Last = null;
        Assert.ThrowsAny<Exception>(() => new Grid());
    }
}
