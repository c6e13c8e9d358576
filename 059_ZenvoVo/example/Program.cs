using System;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using PRITANEX.Shared.Items;
using ZenvoVo;

namespace ZenvoVoExample
{
    // ZenvoVoExample.exe [server, e.g. tcp://localhost:10002 or http://localhost:10003/webtime/] [connections file]
    // The connections file (default connections.xml) is written with that one server when it does not exist.
    static class Program
    {
        [STAThread]
        static int Main(string[] args)
        {
            string file = args.Length > 1 ? args[1] : "connections.xml";
            if (!File.Exists(file))
            {
                ServerConnections connections = new ServerConnections();
                connections.Connections.Add(new ServerConnection { Name = "WebTime", HostName = args.Length > 0 ? args[0] : "tcp://localhost:10002", AuthenicationMode = AuthenticationMode.StandAlone });
                using (XmlWriter writer = XmlWriter.Create(file))
                    connections.Serialize(writer);
            }
            Application.EnableVisualStyles();
            UserSession.Current = new UserSession(file, new RemotingUriResolver());
            Application.Run(new MainForm());
            return 0;
        }
    }

    // The main menu from the server; a register chosen in it opens in the tree editor, its selected record in the detail editor.
    // A new record ("Ny") opens in the detail editor; once saved, the tree is reloaded with it selected.
    public class MainForm : Form
    {
        readonly ItemMainMenu menu = new ItemMainMenu();
        readonly ItemTreeEditor tree = new ItemTreeEditor { Dock = DockStyle.Left, Width = 260 };
        readonly ItemDetailEditor detail = new ItemDetailEditor { Dock = DockStyle.Fill };

        public MainForm()
        {
            Text = "ZenvoVo";
            ClientSize = new System.Drawing.Size(900, 600);
            Menu = menu;
            Controls.Add(detail);
            Controls.Add(tree);
            menu.MenuItemClicked += (s, e) => tree.SetItemSource(ItemDescriptionHelper.GetItemDescription(e.Uri));
            menu.ClearView += (s, e) => tree.SetItemSource(null);
            tree.SelectedItemChanged += (s, e) => detail.Item = e.Item;
            ActionExecutedEventHandler executed = (s, e) =>
            {
                if (e.Product != null && e.Action.Group == ActionDescription.ActionGroup.New) detail.Item = e.Product;
                else if (e.Product != null) tree.RefreshView(e.Product);
            };
            tree.ActionExecuted += executed;
            detail.ActionExecuted += executed;
            Load += (s, e) => { if (!menu.TryInitialize()) Close(); };
        }
    }
}
