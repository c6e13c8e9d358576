using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using TsMasterConfig;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Config.Tests
{
    // The program's main form on a copy of the shipped WebTimeServer.xml, in the test output folder (the
    // server folder: WebTimeServer.exe and the component assemblies). Without DISPLAY an Xvfb is started.
    public static class Ui
    {
        public static readonly string Dir = Path.GetDirectoryName(typeof(Ui).Assembly.Location);

        static Ui()
        {
            Environment.CurrentDirectory = Dir;
            // The tests run in mono's default domain (xunit.runner.json), whose setup the program's
            // component search domain copies: it must probe this folder, as the program's own does.
            AppDomainSetup setup = (AppDomainSetup)typeof(AppDomain).GetProperty("SetupInformationNoCopy", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(AppDomain.CurrentDomain, null);
            setup.ApplicationBase = Dir;
            Display.Ensure();
        }

        // The shipped configuration without the licensing component (there is no licence here).
        public static string ShippedCopy(string name)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(Path.Combine(Dir, "WebTimeServer.xml"));
            XmlNode licensing = doc.SelectSingleNode("//XMLComponent[m_fileName='LanvoTo.Component.Licensing.dll']");
            licensing.ParentNode.RemoveChild(licensing);
            string file = Path.Combine(Dir, name);
            doc.Save(file);
            return file;
        }

        public static MainForm Open(string file)
        {
            MainForm form = new MainForm(file);
            form.Show();
            Application.DoEvents();
            return form;
        }

        // Selects the page in the tree (as a click does) and returns the named control of the page shown.
        public static T Page<T>(this MainForm form, string page, string control) where T : Control
        {
            ConfigurationTreeView tree = (ConfigurationTreeView)form.Controls.Find("treeView", true).Single();
            tree.SelectedNode = Nodes(tree.Nodes).First(n => n.Text == page);
            Application.DoEvents();
            return (T)form.Controls.Find("panelHost", true).Single().Controls.Find(control, true).Single();
        }

        static System.Collections.Generic.IEnumerable<TreeNode> Nodes(TreeNodeCollection nodes)
        {
            foreach (TreeNode node in nodes)
            {
                yield return node;
                foreach (TreeNode child in Nodes(node.Nodes))
                    yield return child;
            }
        }

        public static string Status(this MainForm form)
        {
            return form.Controls.Find("statusLabel", false).Single().Text;
        }
    }
}
