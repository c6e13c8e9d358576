/*
 * Tests XML round trips. Objects are serialized with XmlSerializer to a string and read back. The
 * checks confirm that items keep their values, changed state, null values, date sets and nested
 * item lists. Predicates keep their dotted keys. Item descriptions keep their field groups,
 * limits, reference relations and actions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using PRITANEX.Shared.Items;
using Xunit;

namespace Items.Tests
{
    public class XmlTests
    {
        /// <summary>
        /// Returns the XML text as well, so tests can check the wire form and not only the
        /// deserialized object.
        /// </summary>
        static T RoundTrip<T>(T obj, out string xml)
        {
            XmlSerializer ser = new XmlSerializer(typeof(T));
            StringWriter w = new StringWriter();
            ser.Serialize(w, obj);
            xml = w.ToString();
            return (T)ser.Deserialize(new StringReader(xml));
        }

        [Fact]
        public void ItemsTravelAsXmlWithTheirChanges()
        {
            Item child = new Item(new TSString("child"));
            child.ValueList.Add("Id", new TSIdent(4));
            Item item = new Item(new TSString("Dept"));
            item.IsHidden = new TSBool(false);
            item.ValueList.Add("Id", new TSIdent(1, null));
            item.ValueList.Add("Name", new TSString("Old"));
            item.ValueList.Add("Length", new TSTimeSpan(new TimeSpan(1, 30, 0)));
            item.ValueList.Add("From", new TSDate(new DateTime(2010, 5, 1)));
            // A decimal with no value checks that null survives serialization.
            item.ValueList.Add("Empty", new TSDecimal());
            item.ValueList.Add("Days", new TSDateSet(new PRITANEX.Shared.DateSet.DateSetAnd(new PRITANEX.Shared.DateSet.WDay("mo,tu"), new PRITANEX.Shared.DateSet.DHour("8"))));
            item.ValueList.Add("Children", new TSItemList(new[] { child }));
            // The edit is made after adding the value, so both the old and new text must travel.
            item.ValueList["Name"].SetCurrentValue("New");

            string xml;
            List<Item> back = RoundTrip(new List<Item> { item }, out xml);

            // The time span is written as an ISO 8601 duration, 1h30m as PT1H30M.
            Assert.Contains("PT1H30M", xml);
            Assert.Contains("TSItemTimeSpan", xml);
            Item r = Assert.Single(back);
            Assert.Equal("Dept", r.Name.ToString());
            Assert.True(r.IsHidden == (TSValue)new TSBool(false));
            TSString name = (TSString)r.ValueList["Name"];
            Assert.True(name.IsChanged);
            Assert.Equal("Old", name.Val0);
            Assert.Equal("New", name.CurrentVal);
            Assert.Equal(new KeyValue(1, null), ((TSIdent)r.ValueList["Id"]).CurrentVal);
            Assert.Equal(new TimeSpan(1, 30, 0), ((TSTimeSpan)r.ValueList["Length"]).CurrentVal);
            Assert.Equal(new DateTime(2010, 5, 1), ((TSDate)r.ValueList["From"]).CurrentVal);
            Assert.True(r.ValueList["Empty"].IsNull);
            Assert.True(r.ValueList["Days"].Compare(item.ValueList["Days"], true));
            Item rc = Assert.Single(((TSItemList)r.ValueList["Children"]).CurrentValueList);
            Assert.True(rc.Match(child));
            // The counter must match as well as the content of the child list.
            Assert.Equal(item.ValueList["Children"].TsValueCounter, r.ValueList["Children"].TsValueCounter);
        }

        [Fact]
        public void PredicateItemTravelsAsXml()
        {
            PredicateItem p = new PredicateItem();
            // The key is a dotted path, kept as it is through the round trip.
            p.Add("OrganizationalUnit.Id", new TSRef(12));
            string xml;
            PredicateItem back = RoundTrip(p, out xml);
            Assert.True(back.ValueList["OrganizationalUnit.Id"] == (TSValue)new TSRef(12));
        }

        [Fact]
        public void ItemDescriptionKeepsFieldsRelationsAndActions()
        {
            ItemDescription d = new ItemDescription { Uri = "x/Employee", Caption = "Employee" };
            ValueGroupDescription g = new ValueGroupDescription { GroupName = "Main" };
            g.DescrList.Add(new IdentValueDescription("Id", "", "Id", false, true));
            g.DescrList.Add(new Int32ValueDescription("Age", "", "Age", true, false, 30, 120, 0));
            g.DescrList.Add(new ReferenceValueDescription("Unit", "", "Unit", false, false, "x/Unit",
                new PredicateCollection { new Relation("OrganizationalUnit.Id", "Id") }));
            d.GroupList.Add(g);
            ConstructionRelation cr = new ConstructionRelation("x/Employee/Editor", new PredicateCollection());
            cr.Add(new Relation("Id", "EmployeeId"));
            d.ActionList = new List<ActionDescription> { new ActionDescription("Ny", ActionDescription.ActionGroup.New, new List<ConstructionRelation> { cr }) };

            string xml;
            ItemDescription back = RoundTrip(d, out xml);

            List<ValueDescription> f = back.GroupList[0].DescrList;
            Assert.True(f[0].IsIdentity);
            // Only Max is checked: 120, read back as a tracked value through CurrentVal.
            Assert.Equal(120, ((Int32ValueDescription)f[1]).Max.CurrentVal);
            ReferenceValueDescription unit = (ReferenceValueDescription)f[2];
            Assert.Equal("Id", unit.Predicate.List[0].There);
            Assert.Equal("OrganizationalUnit.Id", unit.Predicate.List[0].Here);
            ActionDescription a = back.ActionList[0];
            Assert.Equal(ActionDescription.ActionGroup.New, a.Group);
            // Relations added to the construction relation after it was built still travel inside
            // the action.
            Assert.Equal("EmployeeId", a.ConstructionRelations[0].ListRelations[0].There);
        }
    }
}
