/*
 * Exercises SimpleClientInterface, which publishes a SimpleClientEditor description as a remoted
 * IItem service and maps Bocif NamedPeriod resources to and from items. The tests also cover
 * ReferenceMapCollection, the conversion of date fields and the lookup of qualified type names.
 * All tests share one in-process master, created on first use, with the static Store registered as
 * the named-period service that the editor's service descriptions call. Each test clears Store
 * first and publishes under its own URI, because a URI can be published only once. Parallel test
 * runs are turned off for the assembly because the master and Store are shared statics.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Remoting;
using LanvoTo.Items.Rubberband;
using LanvoTo.Transformations;
using LanvoTo.WebTime.Bocif;
using master;
using PRITANEX.Shared.Items;
using Xunit;
using Zalnebex.LanvoTo.Component;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Items.Rubberband.Tests
{
    using DateSet = PRITANEX.Shared.DateSet.DateSet;

    // Stands in for the Bocif named-period service that the server registers under its URI.
    public class NamedPeriodStore : MarshalByRefObject, IComponentControl, INamedPeriodService
    {
        /// <summary>
        /// Shared in-memory list that the service methods read and grow; tests fill and clear it
        /// directly.
        /// </summary>
        public readonly List<NamedPeriod> Periods = new List<NamedPeriod>();
        /// <summary>
        /// When set, UpdateNamedPeriod throws it. The error test resets it in a finally block so
        /// later tests are not affected.
        /// </summary>
        public Exception Failure;

        public NamedPeriod[] GetNamedPeriods(OrganizationIdentifier oid, ViewPeriod period) { return Periods.ToArray(); }
        /// <summary>
        /// Matches on internal ids. First throws InvalidOperationException when no period matches.
        /// </summary>
        public NamedPeriod GetNamedPeriod(OrganizationIdentifier oid, Identifier identifier, ViewPeriod period) { return Periods.First(p => p.Id.ToInternalId() == identifier.ToInternalId()); }
        public NamedPeriod GetNamedPeriodByName(OrganizationIdentifier oid, string name, ViewPeriod period) { return Periods.First(p => p.Name == name); }
        public NamedPeriod CreateNamedPeriod(OrganizationIdentifier oid, NamedPeriod namedPeriod, ViewPeriod period)
        {
            // The id is assigned before the period is added. With one period stored, the new
            // period gets 1 + 1 = 2, which the first test expects from Add.
            namedPeriod.Id = (Periods.Count + 1).ToIdentifierArray();
            Periods.Add(namedPeriod);
            return namedPeriod;
        }
        /// <summary>
        /// The array is accepted and ignored.
        /// </summary>
        public void CreateNamedPeriods(OrganizationIdentifier oid, NamedPeriod[] namedPeriods, ViewPeriod period) { }
        public void UpdateNamedPeriod(OrganizationIdentifier oid, NamedPeriod namedPeriod, ViewPeriod period) { if (Failure != null) throw Failure; }
        /// <summary>
        /// Every delete throws with the id in its message; the error test expects the interface to
        /// wrap it as UnknownException.
        /// </summary>
        public void DeleteNamedPeriod(OrganizationIdentifier oid, Identifier identifier, ViewPeriod period) { throw new InvalidOperationException("in use " + identifier.Value); }

        public void setup(IMaster master, IComponentManager cm, LogObject.Level logLevel, ulong logMask) { }
        public void setup(IMaster master, IComponentManager cm, LogObject.Level logLevel, ulong logMask, string[] parameters) { }
        public void start() { }
        public void secondStart() { }
        public void stop(bool forced) { }
        public string name { get { return "NamedPeriodStore"; } }
    }

    public class RubberbandTests
    {
        /// <summary>
        /// Exposes the master's protected m_cm so tests can pass it to setup and find published
        /// components in it.
        /// </summary>
        class InProcessMaster : Master
        {
            public InProcessMaster(string file) : base(file, new GeneralOptions(false, false, null)) { }
            public ComponentManager Cm { get { return m_cm; } }
        }

        /// <summary>
        /// The resource type of every field and the name that QualifiedTypeNames resolves to
        /// NamedPeriod.
        /// </summary>
        const string Np = "LanvoTo.WebTime.Bocif.NamedPeriod";

        // One master per test process (it publishes TsMaster); no TCP port, no components from files.
        static readonly Lazy<InProcessMaster> s_master = new Lazy<InProcessMaster>(() =>
        {
            // The host file turns off database validation and lists one localhost host with no
            // components, so the master loads nothing from files.
            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "rubberband-master.xml");
            File.WriteAllText(file, "<Hosts><m_validateDatabase>false</m_validateDatabase><m_hostComponents><HostComponents>" +
                "<m_host><m_uri>localhost</m_uri></m_host><m_component /></HostComponents></m_hostComponents></Hosts>");
            var master = new InProcessMaster(file);
            // Store is registered before any editor is published, so every service call made
            // through this master reaches it.
            master.registerComponent(Store, Environment.MachineName, "LanvoTo.zalnebex.se/Bocif/INamedPeriodService");
            return master;
        });
        /// <summary>
        /// s_master's factory uses Store, but it runs only at the first s_master.Value, after the
        /// type's static initializers have set Store.
        /// </summary>
        static readonly NamedPeriodStore Store = new NamedPeriodStore();

        static SimpleClientEditorFieldDescription Field(string name, string tsType, ValueDescription vd, string isSpecified = null)
        {
            // isSpecified names the bool property that says whether the field has a value;
            // IsDeleted uses "IsDeletedSpecified", and the other fields pass null.
            return new SimpleClientEditorFieldDescription { ResourceTypeName = Np, FieldName = name, TSValueTypeName = tsType, ValueDescription = vd, FieldName_IsSpecified = isSpecified };
        }

        static SimpleClientEditor Editor(string uri)
        {
            // Items are identified by their "Id" value. GetNamedPeriods serves predicates with no
            // keys, while GetNamedPeriodByName is declared with an identity "Name" argument for
            // predicates that hold a name. Add, update and delete call the matching
            // INamedPeriodService methods with the default organization and ViewPeriod.Always.
            // Delete passes the internal identifier of the resource's Id.
            return new SimpleClientEditor
            {
                ComponentUri = uri,
                Caption = "Datumregler",
                DescriptionName = new StringValueDescription { Key = "Name" },
                GetIdentity = i => i.ValueList["Id"],
                ServiceGets = new[] {
                    new ServiceDescriptionGet { Interface = typeof(INamedPeriodService), MethodName = "GetNamedPeriods", Parameters = p => new object[] { OrganizationIdentifier.Default, ViewPeriod.Always } },
                    new ServiceDescriptionGet { Interface = typeof(INamedPeriodService), MethodName = "GetNamedPeriodByName", GetIterator = r => new[] { r },
                        FieldPath = new FieldDescription { ResourceTypeName = Np },
                        ArgumentFieldDescriptions = new[] { Field("Name", "M3.Shared.Items.TSString", new StringValueDescription { IsIdentity = true }) },
                        Parameters = p => new object[] { OrganizationIdentifier.Default, ((NamedPeriod)p).Name, ViewPeriod.Always } } },
                ServiceDescriptionAdd = new ServiceDescriptionAdd { Interface = typeof(INamedPeriodService), MethodName = "CreateNamedPeriod", Parameters = r => new object[] { OrganizationIdentifier.Default, r, ViewPeriod.Always } },
                ServiceDescriptionUpdate = new ServiceDescriptionUpdate { Interface = typeof(INamedPeriodService), MethodName = "UpdateNamedPeriod", Parameters = (i, r) => new object[] { OrganizationIdentifier.Default, r, ViewPeriod.Always } },
                ServiceDescriptionDelete = new ServiceDescriptionDelete { Interface = typeof(INamedPeriodService), MethodName = "DeleteNamedPeriod", Parameters = r => new object[] { OrganizationIdentifier.Default, ((NamedPeriod)r).Id.ToInternalIdentifier(), ViewPeriod.Always } },
                ResourceTypeName = Np,
                FieldGroupList = new List<SimpleClientEditorFieldGroup> { new SimpleClientEditorFieldGroup(new List<SimpleClientEditorFieldDescription> {
                    Field("Id", "M3.Shared.Items.TSIdent", new IdentValueDescription { Hidden = true, IsIdentity = true }),
                    Field("Name", "M3.Shared.Items.TSString", new StringValueDescription { Label = "Namn" }),
                    Field("PeriodSet", "PRITANEX.Shared.Items.TSDateSet", new DateSetValueDescription { Label = "Period" }),
                    Field("IsDeleted", "M3.Shared.Items.TSBool", new BoolValueDescription(), "IsDeletedSpecified") }) },
            }.CreateItemDescription();
        }

        static SimpleClientInterface Publish(string uri)
        {
            InProcessMaster master = s_master.Value;
            // setup with the master's ComponentManager and then start publish the editor under
            // uri. A second publish of the same uri throws RemotingException.
            var sci = new SimpleClientInterface(master, Editor(uri));
            sci.setup(master, master.Cm, LogObject.Level.Info, 0);
            sci.start();
            return sci;
        }

        static NamedPeriod Period(string name, DateTime from, DateTime to)
        {
            // The PeriodSet holds one DateTimePeriod; the other three constructor arguments are
            // null.
            return new NamedPeriod { Name = name, PeriodSet = new PeriodSet(new object[] { new DateTimePeriod(from, to) }, null, null, null) };
        }

        [Fact]
        public void Editor_IsPublishedAsRemotedItemServiceAndMapsBocifResources()
        {
            Store.Periods.Clear();
            Store.Periods.Add(Period("Vinter", new DateTime(2024, 1, 1), new DateTime(2024, 3, 1)));
            // Period leaves Id empty, so the id is set here; the item's TSIdent is read from it.
            Store.Periods[0].Id = 1.ToIdentifierArray();
            SimpleClientInterface sci = Publish("Test/NamedPeriod");

            Assert.Same(sci, s_master.Value.Cm.getComponent<IItem>("Test/NamedPeriod"));
            // The remoting URI is compared without its leading slash.
            Assert.Equal("Test/NamedPeriod", RemotingServices.GetObjectUri(sci).TrimStart('/'));
            ItemDescription description = ((IItemDescription)sci).GetItemDescription();
            // The field keys come back in the order the editor declared them.
            Assert.Equal(new[] { "Id", "Name", "PeriodSet", "IsDeleted" }, description.GroupList.Single().DescrList.Select(d => d.Key));

            Item item = ((IItem)sci).GetItems().Single();
            Assert.Equal("Vinter", ((TSString)item.Name).CurrentVal);
            Assert.Equal(1, ((TSIdent)item.ValueList["Id"]).CurrentVal[0]);
            // IsDeletedSpecified is false on the stored period, so the IsDeleted value is null,
            // not false.
            Assert.True(item.ValueList["IsDeleted"].IsNull);
            DateSet ds = ((TSDateSet)item.ValueList["PeriodSet"]).CurrentVal;
            // Converting the DateSet back gives the stored period's start.
            Assert.Equal(new DateTime(2024, 1, 1), DateSetToPeriodConverter.ConvertPeriod<DateTimePeriod>(ds).Start);

            // The copy starts from the item's values with Name replaced. Its Id is cleared, so Add
            // creates a new resource instead of addressing the old one.
            Item copy = sci.NewCopy(new PredicateItem { ValueList = new Dictionary<string, TSValue>(item.ValueList) { ["Name"] = new TSString("Sommar") } });
            Assert.True(copy.ValueList["Id"].IsNull);
            // Add goes through CreateNamedPeriod, and Store returns id Count + 1 = 2.
            TSIdent id = sci.Add(copy);
            Assert.Equal(2, id.CurrentVal[0]);
            NamedPeriod added = Store.Periods[1];
            Assert.Equal("Sommar", added.Name);
            // The copy's IsDeleted is null, so the created resource has IsDeletedSpecified false.
            Assert.False(added.IsDeletedSpecified);
            // The end of the period survives the trip from resource to item and back to resource.
            Assert.Equal(new DateTime(2024, 3, 1), ((DateTimePeriod)added.PeriodSet.Periods.Single()).End);
        }

        [Fact]
        public void GetItems_ChoosesTheServiceByPredicateKeys()
        {
            Store.Periods.Clear();
            Store.Periods.Add(Period("A", new DateTime(2024, 1, 1), new DateTime(2024, 1, 2)));
            Store.Periods.Add(Period("B", new DateTime(2024, 2, 1), new DateTime(2024, 2, 2)));
            SimpleClientInterface sci = Publish("Test/NamedPeriod/Find");
            var byName = new PredicateItem();
            byName.Add("Name", new TSString("B"));
            // A predicate with "Name" is served by GetNamedPeriodByName and returns only "B". An
            // empty predicate uses GetNamedPeriods and counts both periods.
            Assert.Equal("B", ((TSString)sci.GetItems(byName).Single().ValueList["Name"]).CurrentVal);
            Assert.Equal(2, sci.GetItemsCount(new PredicateItem()));
        }

        [Fact]
        public void ServiceErrors_DeleteWrapsUpdateRethrowsAndUrisAreUnique()
        {
            Store.Periods.Clear();
            SimpleClientInterface sci = Publish("Test/NamedPeriod/Errors");
            Item item = sci.New();
            // Id 4 is set by hand; Store holds no periods.
            item.ValueList["Id"] = new TSIdent(4);
            // Store's InvalidOperationException arrives wrapped in UnknownException.
            Assert.Throws<UnknownException>(() => sci.Delete(item));
            Store.Failure = new ArgumentException("bad period");
            try
            {
                // Update, unlike Delete, lets the service's exception through with its type and
                // message unchanged.
                Assert.Equal("bad period", Assert.Throws<ArgumentException>(() => sci.Update(item)).Message);
            }
            finally { Store.Failure = null; }
            // Publishing a URI that is already in use throws RemotingException, which is why every
            // test publishes under a URI of its own.
            Assert.Throws<RemotingException>(() => Publish("Test/NamedPeriod/Errors"));
        }

        [Fact]
        public void Update_ReportsAFailureBeforeTheServiceIsCalled()
        {
            Store.Periods.Clear();
            InProcessMaster master = s_master.Value;
            SimpleClientEditor editor = Editor("Test/NamedPeriod/Unsaved");
            // INamedPeriodService has no method of this name, so Update throws
            // NotImplementedException.
            editor.ServiceDescriptionUpdate.MethodName = "SaveNamedPeriod";
            var sci = new SimpleClientInterface(master, editor);
            sci.setup(master, master.Cm, LogObject.Level.Info, 0);
            sci.start();
            Item item = sci.New();
            item.ValueList["Id"] = new TSIdent(4);
            Assert.Throws<NotImplementedException>(() => sci.Update(item));
        }

        [Fact]
        public void ReferenceMaps_TranslateBetweenExternalKeysAndIds()
        {
            // One named-period reference maps the external value 5 to the named period with id 50.
            // The other reference arrays are empty but not null.
            var contract = new ContractReferenceCollection
            {
                NamedPeriodReferences = new[] { new NamedPeriodReference { Value = 5, NamedPeriod = new NamedPeriod { Id = 50.ToIdentifierArray() } } },
                ScheduleIntervalTypeReferences = new ScheduleIntervalTypeReference[0],
                AccountReferences = new AccountReference[0],
                RegistrationReasonReferences = new RegistrationReasonReference[0],
            };
            ReferenceMapCollection read = ReferenceMapCollection.Create(contract);
            // In the read direction 5 maps to 50. An unknown value (6) or an unknown map name
            // throws ArgumentException.
            Assert.Equal(50, read.GetMapFk(ReferenceMapCollection.NamedPeriodMap, 5));
            Assert.Throws<ArgumentException>(() => read.GetMapFk(ReferenceMapCollection.NamedPeriodMap, 6));
            Assert.Throws<ArgumentException>(() => read.GetMapFk(ReferenceMapCollection.AccountMap + "x", 5));

            var write = new ReferenceMapCollection();
            var result = (ContractReferenceCollection)write;
            // In the write direction a value is handed out for id 70, and asking again for 70
            // returns the same value. A null id gives null.
            int? value = write.GetMapVal(ReferenceMapCollection.AccountMap, 70);
            Assert.Equal(value, write.GetMapVal(ReferenceMapCollection.AccountMap, 70));
            Assert.Null(write.GetMapVal(ReferenceMapCollection.AccountMap, null));
            // Transfer fills the ContractReferenceCollection taken from write before the call: one
            // AccountReference that pairs the handed-out value with id 70, and an empty, non-null
            // named-period list.
            write.Transfer();
            AccountReference account = result.AccountReferences.Single();
            Assert.Equal(new object[] { value, 70 }, new object[] { account.Value, account.Item.Id.ToInternalId() });
            Assert.Empty(result.NamedPeriodReferences);

            var calc = new LanvoTo.Contracts.CalcEngineReferenceConfig { ScheduleIntervals = new[] { new LanvoTo.Contracts.CalcEngineReference { Value = 1, Id = 11 } } };
            // A CalcEngineReferenceConfig maps the schedule interval value 1 to id 11.
            Assert.Equal(11, ReferenceMapCollection.Create(calc).GetMapFk(ReferenceMapCollection.ScheduleIntervalTypeMap, 1));
            // A reference map rejects a null target with ArgumentException.
            Assert.Throws<ArgumentException>(() => new ReferenceMap().Add(1, null));
        }

        [Theory]
        [InlineData(DateType.IntervalStart, true, 2)]
        [InlineData(DateType.IntervalStart, false, 3)]
        [InlineData(DateType.IntervalEnd, false, 4)]
        [InlineData(DateType.NotAnInterval, true, 3)]
        public void DateFields_ShiftInclusiveStartsAndExclusiveEnds(DateType dateType, bool inclusive, int shownDay)
        {
            var editor = new SimpleClientEditor
            {
                ResourceTypeName = "LanvoTo.WebTime.Bocif.DateTimePeriod",
                DescriptionName = new StringValueDescription(),
                ServiceDescriptionCustom = new ServiceDescriptionCustom { CustomAction = (cmd, r) => ((DateTimePeriod)r).Start.ToString("yyyy-MM-dd") },
                FieldGroupList = new List<SimpleClientEditorFieldGroup> { new SimpleClientEditorFieldGroup(new List<SimpleClientEditorFieldDescription> {
                    new SimpleClientEditorFieldDescription { ResourceTypeName = "LanvoTo.WebTime.Bocif.DateTimePeriod", FieldName = "Start", TSValueTypeName = "M3.Shared.Items.TSDate",
                        ValueDescription = new DateValueDescription { DateType = dateType, InclusiveDate = inclusive } } }) },
            };
            var sci = new SimpleClientInterface(s_master.Value, editor);
            // The period starts on day 3 and its end is DateTime.MaxValue.
            Item item = sci.ToItem(null, editor, null, new DateTimePeriod(new DateTime(2024, 3, 3), DateTime.MaxValue));
            Assert.Equal(new DateTime(2024, 3, shownDay), ((TSDate)item.ValueList["Start"]).CurrentVal);
            // DoStuff rebuilds the resource from the item's values and runs CustomAction on it.
            // Its Start is day 3 again in every case, so the display shift is undone on the way
            // back.
            Assert.Equal("2024-03-03", sci.DoStuff("stored", new PredicateItem { ValueList = item.ValueList }));
        }

        [Fact]
        public void TypeNames_ResolveFrameworkAndBocifTypes()
        {
            QualifiedTypeNames qtn = QualifiedTypeNames.Get();
            // The M3 and PRITANEX spellings of TSInt32 resolve to the same type.
            Assert.Equal(typeof(TSInt32), qtn.GetType("M3.Shared.Items.TSInt32"));
            Assert.Equal(typeof(TSInt32), qtn.GetType("PRITANEX.Shared.Items.TSInt32"));
            Assert.Equal(typeof(NamedPeriod), qtn.GetType(Np));
            // An unknown name throws NotImplementedException, not ArgumentException.
            Assert.Throws<NotImplementedException>(() => qtn.GetType("M3.Shared.Items.Nothing"));
            // GetFieldInfo throws ArgumentException for a name that NamedPeriod lacks, and also
            // for string's Length.
            Assert.Throws<ArgumentException>(() => ResourceCollection.Create().GetFieldInfo(typeof(NamedPeriod), "Nothing"));
            Assert.Throws<ArgumentException>(() => ResourceCollection.Create().GetFieldInfo(typeof(string), "Length"));
        }
    }
}
