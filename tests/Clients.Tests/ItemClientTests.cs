using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Remoting;
using System.Windows.Forms;
using System.Xml;
using PRITANEX.Shared.DateSet;
using PRITANEX.Shared.Items;
using PRITANEX.Shared.Remoting;
using PRITANEX.Shared.Remoting.Helpers;
using Xunit;
using ZenvoVo;

namespace Clients.Tests
{
    // Stand-ins for the server's side (039's items and menu are not in the build yet): the component
    // URI resolver, the menu and one register, published over the authenticated remoting channel.
    public class ItemServerStandIn : IAuthenticationProvider
    {
        public const int Port = 10140;
        public static readonly ItemServerStandIn Instance = new ItemServerStandIn();
        public readonly Persons Persons = new Persons();

        ItemServerStandIn()
        {
            AuthenticationHelper.RegisterServerChannel("items-stand-in", Port, this, false);
            RemotingServices.Marshal(new Resolver(), "LanvoTo.zalnebex.se/ComponentUriResolver");
            RemotingServices.Marshal(new Menu(), "LanvoTo.zalnebex.se/Menu");
            RemotingServices.Marshal(Persons, "test/Persons");
            RemotingServices.Marshal(new Teams(), "test/Teams");
            RemotingServices.Marshal(new Members(), "test/Members");
        }

        public AuthenticationIdentity GetIdentity(string name) { return name == "anna" ? new AuthenticationIdentity("anna", "hemligt") : null; }
        public RestrictedIdentity GetRestrictedIdentity(string name, string type) { return null; }
        public string GetAuthenticationType(string name) { return "Password"; }
        public bool IsInRole(string name, string role) { return true; }
        public event IdentityUpdated IdentityUpdated { add { } remove { } }

        class Resolver : MarshalByRefObject, LanvoTo.Bocif.IComponentUriResolver
        {
            public string GetUri(string componentPath) { return "tcp://localhost:" + Port + "/" + componentPath; }
        }

        class Menu : MarshalByRefObject, IMenu
        {
            public List<MenuEntry> GetMenu() { return new List<MenuEntry> { new MenuEntry("Register/Personer", "test/Persons", new string[0]) }; }
        }
    }

    public class Persons : MarshalByRefObject, IItem, IItemDescription
    {
        public readonly List<Item> Updated = new List<Item>();
        readonly List<Item> items = new List<Item> { Person(1, "Anna Andersson"), Person(2, "Bo Berg") };

        static Item Person(int id, string name)
        {
            Item item = new Item(new TSString(name));
            item.ValueList["Id"] = new TSIdent(id);
            item.ValueList["Name"] = new TSString(name);
            item.ValueList["Period"] = new TSDateSet(new DateSetNamed("Julafton"));
            return item;
        }

        public ItemDescription GetItemDescription()
        {
            ValueGroupDescription group = new ValueGroupDescription();
            group.DescrList.Add(new IdentValueDescription("Id", "", "Id", false, true));
            group.DescrList.Add(new StringValueDescription("Name", "", "Namn", false, false, "", 40, 1));
            group.DescrList.Add(new DateSetValueDescription("Period", "", "Period", true, false, "test/Persons", DateSetOperands.All));
            ItemDescription description = new ItemDescription { Uri = "test/Persons", Caption = "Personer", ActionList = new List<ActionDescription>(), InlineList = new List<ReferenceValueDescription>(), InlineListDetailed = new List<ReferenceValueDescription>() };
            description.DescriptionName = group.DescrList[1];
            description.GroupList.Add(group);
            description.ActionList.Add(new ActionDescription("", "Spara", "", ActionDescription.ActionGroup.Save, ActionDescription.ActionScope.Selected, new List<string>(), new List<ConstructionRelation>(), false));
            return description;
        }

        public List<Item> GetItems() { return items; }
        public int GetItemsCount() { return items.Count; }
        public List<Item> GetItems(PredicateItem predicate) { return items; }
        public List<List<Item>> GetItems(List<PredicateItem> predicateList) { return predicateList.ConvertAll(p => items); }
        public int GetItemsCount(PredicateItem predicate) { return items.Count; }
        public List<int> GetItemsCount(List<PredicateItem> predicateList) { return predicateList.ConvertAll(p => items.Count); }
        public string DoStuff(string actionCmdKey, PredicateItem predicateItem) { throw new NotSupportedException(); }
        public TSIdent Add(Item item) { throw new NotSupportedException(); }
        public Item New() { throw new NotSupportedException(); }
        public Item NewCopy(PredicateItem predicateItem) { throw new NotSupportedException(); }
        public byte[] Print(PredicateItem predicateItem) { return System.Text.Encoding.ASCII.GetBytes("%PDF-1.4"); }
        public void Update(Item item) { Updated.Add(item); }
        public void Delete(Item item) { throw new NotSupportedException(); }
        public override object InitializeLifetimeService() { return null; }
    }

    // A register of teams, each listing its members below it.
    public class Teams : MarshalByRefObject, IItem, IItemDescription
    {
        readonly List<Item> items = new List<Item> { Team(1, "Lag A"), Team(2, "Lag B") };

        static Item Team(int id, string name)
        {
            Item item = new Item(new TSString(name));
            item.ValueList["TeamId"] = new TSIdent(id);
            item.ValueList["Name"] = new TSString(name);
            return item;
        }

        public ItemDescription GetItemDescription()
        {
            ValueGroupDescription group = new ValueGroupDescription();
            group.DescrList.Add(new IdentValueDescription("TeamId", "", "Id", false, true));
            group.DescrList.Add(new StringValueDescription("Name", "", "Namn", false, false, "", 40, 1));
            ItemDescription description = new ItemDescription { Uri = "test/Teams", Caption = "Lag", ActionList = new List<ActionDescription>(), InlineListDetailed = new List<ReferenceValueDescription>() };
            description.InlineList = new List<ReferenceValueDescription> { new ReferenceValueDescription("Members", "", "Medlemmar", false, false, "test/Members", new PredicateCollection(new Relation("TeamId", "TeamId"))) };
            description.DescriptionName = group.DescrList[1];
            description.GroupList.Add(group);
            return description;
        }

        public List<Item> GetItems() { return items; }
        public int GetItemsCount() { return items.Count; }
        public List<Item> GetItems(PredicateItem predicate) { return items; }
        public List<List<Item>> GetItems(List<PredicateItem> predicateList) { return predicateList.ConvertAll(p => items); }
        public int GetItemsCount(PredicateItem predicate) { return items.Count; }
        public List<int> GetItemsCount(List<PredicateItem> predicateList) { return predicateList.ConvertAll(p => items.Count); }
        public string DoStuff(string actionCmdKey, PredicateItem predicateItem) { throw new NotSupportedException(); }
        public TSIdent Add(Item item) { throw new NotSupportedException(); }
        public Item New() { throw new NotSupportedException(); }
        public Item NewCopy(PredicateItem predicateItem) { throw new NotSupportedException(); }
        public byte[] Print(PredicateItem predicateItem) { throw new NotSupportedException(); }
        public void Update(Item item) { throw new NotSupportedException(); }
        public void Delete(Item item) { throw new NotSupportedException(); }
        public override object InitializeLifetimeService() { return null; }
    }

    public class Members : MarshalByRefObject, IItem, IItemDescription
    {
        readonly List<Item> items = new List<Item> { Member(1, "Anna", 1) };

        static Item Member(int id, string name, int team)
        {
            Item item = new Item(new TSString(name));
            item.ValueList["MemberId"] = new TSIdent(id);
            item.ValueList["Name"] = new TSString(name);
            item.ValueList["TeamId"] = new TSIdent(team);
            return item;
        }

        public ItemDescription GetItemDescription()
        {
            ValueGroupDescription group = new ValueGroupDescription();
            group.DescrList.Add(new IdentValueDescription("MemberId", "", "Id", false, true));
            group.DescrList.Add(new StringValueDescription("Name", "", "Namn", false, false, "", 40, 1));
            group.DescrList.Add(new IdentValueDescription("TeamId", "", "Lag", false, true));
            ItemDescription description = new ItemDescription { Uri = "test/Members", Caption = "Medlemmar", ActionList = new List<ActionDescription>(), InlineList = new List<ReferenceValueDescription>(), InlineListDetailed = new List<ReferenceValueDescription>() };
            description.DescriptionName = group.DescrList[1];
            description.GroupList.Add(group);
            return description;
        }

        List<Item> Of(PredicateItem predicate)
        {
            lock (items)
                return items.FindAll(i => i.ValueList["TeamId"].ToString() == predicate.ValueList["TeamId"].ToString());
        }

        public List<Item> GetItems() { lock (items) return new List<Item>(items); }
        public int GetItemsCount() { lock (items) return items.Count; }
        public List<Item> GetItems(PredicateItem predicate) { return Of(predicate); }
        public List<List<Item>> GetItems(List<PredicateItem> predicateList) { return predicateList.ConvertAll(Of); }
        public int GetItemsCount(PredicateItem predicate) { return Of(predicate).Count; }
        public List<int> GetItemsCount(List<PredicateItem> predicateList) { return predicateList.ConvertAll(p => Of(p).Count); }
        public string DoStuff(string actionCmdKey, PredicateItem predicateItem) { throw new NotSupportedException(); }
        public Item New() { return Member(0, "", 0); }
        public TSIdent Add(Item item)
        {
            lock (items)
            {
                items.Add(Member(items.Count + 1, item.ValueList["Name"].ToString(), int.Parse(item.ValueList["TeamId"].ToString())));
                return new TSIdent(items.Count);
            }
        }
        public Item NewCopy(PredicateItem predicateItem) { throw new NotSupportedException(); }
        public byte[] Print(PredicateItem predicateItem) { throw new NotSupportedException(); }
        public void Update(Item item) { throw new NotSupportedException(); }
        public void Delete(Item item) { throw new NotSupportedException(); }
        public override object InitializeLifetimeService() { return null; }
    }

    public class ItemClientTests
    {
        static ItemClientTests()
        {
            Config.Tests.Display.Ensure();
        }

        static IEnumerable<Control> All(Control parent)
        {
            foreach (Control child in parent.Controls)
            {
                yield return child;
                foreach (Control c in All(child))
                    yield return c;
            }
        }

        // One session for the tests (its client channel is registered once), logged off before each.
        static readonly Lazy<IUserSession> session = new Lazy<IUserSession>(() =>
        {
            ItemServerStandIn server = ItemServerStandIn.Instance;
            string file = Path.Combine(Path.GetTempPath(), "connections-" + Guid.NewGuid().ToString("N") + ".xml");
            ServerConnections connections = new ServerConnections();
            connections.Connections.Add(new ServerConnection { Name = "Test", HostName = "tcp://localhost:" + ItemServerStandIn.Port, AuthenicationMode = AuthenticationMode.StandAlone });
            using (XmlWriter writer = XmlWriter.Create(file))
                connections.Serialize(writer);
            return new UserSession(file, new RemotingUriResolver());
        });

        static void LoggedOff()
        {
            UserSession.Current = session.Value;
            UserSession.Current.Logoff();
        }

        static void LogOn(Form dialog, string password)
        {
            dialog.Controls.Find("userNameTextBox", true)[0].Text = "anna";
            dialog.Controls.Find("passwordTextBox", true)[0].Text = password;
        }

        [Fact]
        public void Client_LogsOnBuildsTheMenuAndSavesAChangedRecord()
        {
            Persons persons = ItemServerStandIn.Instance.Persons;
            LoggedOff();

            using (Form form = new Form())
            {
                ItemMainMenu menu = new ItemMainMenu();
                ItemTreeEditor tree = new ItemTreeEditor { Dock = DockStyle.Left };
                ItemDetailEditor detail = new ItemDetailEditor { Dock = DockStyle.Fill };
                form.Menu = menu;
                form.Controls.Add(detail);
                form.Controls.Add(tree);
                menu.MenuItemClicked += (s, e) => tree.SetItemSource(ItemDescriptionHelper.GetItemDescription(e.Uri));
                tree.SelectedItemChanged += (s, e) => detail.Item = e.Item;
                form.Show();

                // log on in the logon dialog; the menu comes from the server
                DateSetEditorTests.OnNextDialog(dialog => LogOn(dialog, "hemligt"));
                Assert.True(menu.TryInitialize());
                MenuItem register = menu.MenuItems.Cast<MenuItem>().Single(m => m.Text == "Register").MenuItems.Cast<MenuItem>().Single();
                Assert.Equal("Personer", register.Text);

                // the register opens in the item editor, its first record in the detail editor
                register.PerformClick();
                Application.DoEvents();
                Assert.Equal(2, tree.AllItems.Count());
                detail.Item = tree.AllItems.First();
                Application.DoEvents();
                TextBox name = All(detail).OfType<TextBox>().Single(t => t.Text == "Anna Andersson");
                name.Text = "Anna Ek";

                // the DateSet field opens 048's editor, which shows the set
                LinkLabel period = All(detail).OfType<LinkLabel>().Single();
                DateSetEditorTest.DateSetEditor shown = null;
                DateSetEditorTests.OnNextDialog(dialog => shown = (DateSetEditorTest.DateSetEditor)dialog);
                period.GetType().GetMethod("OnClick", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(period, new object[] { EventArgs.Empty });
                Assert.NotNull(shown);

                // saved through the toolbar's save action
                ToolStripItem save = All(detail).OfType<ToolStrip>().SelectMany(t => t.Items.Cast<ToolStripItem>()).First(i => i.ToolTipText == "Spara");
                save.PerformClick();
                Application.DoEvents();
                Assert.Equal("Anna Ek", persons.Updated.Last().ValueList["Name"].ToString());
            }
        }
    
        [Fact]
        public void PrintAction_SendsTheRecordToThePrinter()
        {
            // a stand-in for the print spooler, first on the PATH, notes the file it was given
            string bin = Path.Combine(Path.GetTempPath(), "printer-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(bin);
            File.WriteAllText(Path.Combine(bin, "print"), "#!/bin/sh\necho \"$@\" > " + Path.Combine(bin, "print.txt") + "\n");
            System.Diagnostics.Process.Start("chmod", "+x " + Path.Combine(bin, "print")).WaitForExit();
            string path = Environment.GetEnvironmentVariable("PATH");
            Environment.SetEnvironmentVariable("PATH", bin + ":" + path);
            LoggedOff();
            try
            {
                using (Form form = new Form())
                {
                    ItemMainMenu menu = new ItemMainMenu();
                    ItemTreeEditor tree = new ItemTreeEditor { Dock = DockStyle.Fill };
                    form.Controls.Add(tree);
                    form.Show();
                    DateSetEditorTests.OnNextDialog(dialog => LogOn(dialog, "hemligt"));
                    Assert.True(menu.TryInitialize());
                    ItemDescription description = ItemDescriptionHelper.GetItemDescription("test/Persons");
                    tree.SetItemSource(description);
                    Application.DoEvents();
                    ActionHelper helper = new ActionHelper(tree);

                    // a message box saying the printout failed is closed, so the action returns
                    using (Timer closer = new Timer { Interval = 50 })
                    {
                        closer.Tick += (s, e) => { foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList()) box.Close(); };
                        closer.Start();
                        helper.PerformAction(new ActionContainer(null, description, null, new ActionDescription("Skriv ut", ActionDescription.ActionGroup.Print)));
                    }
                    string printed = Path.Combine(bin, "print.txt");
                    for (int i = 0; i < 100 && (!File.Exists(printed) || new FileInfo(printed).Length == 0); i++)
                        System.Threading.Thread.Sleep(100);
                    Assert.True(File.Exists(printed));
                    File.Delete(File.ReadAllText(printed).Trim());
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("PATH", path);
                Directory.Delete(bin, true);
            }
        }

        [Fact]
        public void Tree_SelectsANewRecordSavedBelowTheSelectedOne()
        {
            LoggedOff();
            using (Form form = new Form())
            {
                ItemMainMenu menu = new ItemMainMenu();
                ItemTreeEditor tree = new ItemTreeEditor { Dock = DockStyle.Fill };
                form.Controls.Add(tree);
                form.Show();
                DateSetEditorTests.OnNextDialog(dialog => LogOn(dialog, "hemligt"));
                Assert.True(menu.TryInitialize());
                ItemDescription teams = ItemDescriptionHelper.GetItemDescription("test/Teams");
                tree.SetItemSource(teams);
                Application.DoEvents();
                ItemContainer team = tree.SelectedOrNull;
                Assert.Equal("Lag A", team.Name);

                // a new member of the selected team, saved and then shown in the reloaded tree
                List<ConstructionRelation> member = new List<ConstructionRelation> { new ConstructionRelation("test/Members", new PredicateCollection(new Relation("TeamId", "TeamId"))) };
                ItemContainer product = team.ActionNew(new ActionContainer(team, teams, null, new ActionDescription("Ny medlem", ActionDescription.ActionGroup.New, member)));
                product.GetValue("Name").SetCurrentValue("Cecilia");
                product.ActionSave();
                tree.RefreshView(product);
                Application.DoEvents();
                Assert.Equal("Cecilia", tree.SelectedOrNull.Name);
            }
        }

        [Fact]
        public void Logon_CancelledAbortsAndTheNextCallAsksAgain()
        {
            LoggedOff();
            ItemMainMenu menu = new ItemMainMenu();
            // cancelled: the call is aborted and the menu is not built
            DateSetEditorTests.OnNextDialog(dialog => dialog.DialogResult = DialogResult.Cancel);
            Assert.False(menu.TryInitialize());
            Assert.Single(menu.MenuItems);
            // the session is back to not logged on: the next call asks again
            DateSetEditorTests.OnNextDialog(dialog => LogOn(dialog, "hemligt"));
            Assert.True(menu.TryInitialize());
            Assert.Equal(2, menu.MenuItems.Count);
        }

        [Fact]
        public void Cache_IndexOverADuplicateValueIsNotKeptHalfBuilt()
        {
            Item anna = new Item(new TSString("Anna"));
            anna.ValueList.Add("Team", new TSString("A"));
            Item berit = new Item(new TSString("Berit"));
            berit.ValueList.Add("Team", new TSString("A"));
            ItemCache cache = new ItemCache { ValueList = new TSItemList(new[] { anna, berit }) };
            Assert.Throws<ArgumentException>(() => cache.GetIndex("Team"));
            // asked again, the index is not handed out with only the first record in it
            Assert.Throws<ArgumentException>(() => cache.GetIndex("Team"));
        }
    }
}
