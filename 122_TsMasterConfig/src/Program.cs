using System;
using System.Windows.Forms;

namespace TsMasterConfig
{
    /// <summary>
    /// TsMasterConfig [configuration file]: edits the given file (default WebTimeServer.xml; a new
    /// configuration when it does not exist yet), run from the server's folder, whose components it lists.
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.Run(new MainForm(args.Length > 0 ? args[0] : ConfigurationState.DefaultFilename));
        }
    }
}
