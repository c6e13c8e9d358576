using System;
using System.Deployment.Application;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices.ComTypes;

using LanvoTo.WebTime.ViewModels;

namespace LanvoTo.WebTime.ViewModels
{
    /// <summary>
    /// Needed to create a shortcut to the application when
    /// installed via ClickOnce
    /// </summary>
    public class ClickOnceHelper
    {
        /// <summary>
        /// Can a shortcut be created to this application?
        /// </summary>
        /// <param name="name">The name of the shortcut</param>
        /// <returns></returns>
        public static bool CanCreateDesktopShortcut(string name)
        {
            // Only valid from ClickOnce provisioned applications
            try
            {
                // The name argument is not used; IsNetworkDeployed can throw outside a deployment
                // context, treated as false.
                return ApplicationDeployment.IsNetworkDeployed;
            }
            catch { return false; }
        }

        /// <summary>
        /// Create a shortcut to the ClickOnce application on the users desktop
        /// </summary>
        /// <param name="name"></param>
        public static void CreateDesktopShortcut(string name)
        {
            // Same preconditions and silent failure as CreateShortcut.
            CreateShortcut(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), name);
        }

        /// <summary>
        /// Create a shortcut to the ClickOnce application at the specified folder
        /// </summary>
        /// <param name="directory">The folder in which to place the shortcut</param>
        /// <param name="name">The name of the shortcut (without the .lnk)</param>
        public static void CreateShortcut(string directory, string name)
        {
            // Thrown before the try block, so this is the one failure callers see; everything
            // after is swallowed.
            if (!ApplicationDeployment.IsNetworkDeployed)
                throw new NotSupportedException();

            try
            {
                // Copy over the shortcut icon to the application's local data folder
                string iconName = "app.ico";
                // The update location without query or fragment is what dfshim is asked to open.
                Uri iconSource = new Uri(ApplicationDeployment.CurrentDeployment.UpdateLocation.GetLeftPart(UriPartial.Path), UriKind.Absolute);
                string executableFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                // Creates the per-name folder under local app data as a side effect.
                string localFolder = GetLocalApplicationDataDirectory(name);

                string sourceIcon = Path.Combine(executableFolder, iconName);
                string targetIcon = Path.Combine(localFolder, iconName);
                // The icon is copied out because the executable folder of a ClickOnce install can
                // change with each update.
                if (File.Exists(sourceIcon))
                    File.Copy(sourceIcon, targetIcon, true);

                // Create a shortcut. Run the DfShim using rundll32.exe and provide the URL to this ClickOnce application
                ShellLink shortcut = new ShellLink();
                IShellLinkW link = (IShellLinkW)shortcut;

                string rundllPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), "rundll32.exe");
                link.SetPath(rundllPath);

                // The shortcut launches the deployment URL rather than the local executable, so it
                // keeps working across updates.
                string args = "dfshim.dll,ShOpenVerbApplication " + iconSource.ToString();
                link.SetArguments(args);

                // Without a copied icon the shortcut keeps the rundll32 default icon.
                if (File.Exists(targetIcon))
                    link.SetIconLocation(targetIcon, 0);

                IPersistFile file = (IPersistFile)shortcut;
                string shortcutLocation = Path.Combine(directory, name + ".lnk");
                // Overwrites an existing shortcut of the same name.
                file.Save(shortcutLocation, true);
            }
            catch (Exception)
            {
                // Shortcut creation is best effort.
            }
        }

        /// <summary>
        /// Get the local folder in which to store the icon for the shortcut
        /// </summary>
        /// <param name="name">The name of the shortcut</param>
        public static string GetLocalApplicationDataDirectory(string name)
        {
            // Creates both folder levels if missing; Directory.CreateDirectory would also create
            // the parent on its own.
            string localAppData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            string localDir = Path.Combine(localAppData, "LanvoTo");
            string appLocalDir = Path.Combine(localDir, name);

            if (!Directory.Exists(localDir))
                Directory.CreateDirectory(localDir);

            if (!Directory.Exists(appLocalDir))
                Directory.CreateDirectory(appLocalDir);

            return appLocalDir;
        }

        /// <summary>
        /// Strip off API REST suffix from ClickOnce subscription base.
        /// </summary>
        /// <returns>Original URI if succeeded, otherwise null.</returns>
        public static string GetBocifUriFromApplicationDeployment()
        {
            try
            {
                var codebase = AppDomain.CurrentDomain.SetupInformation.ActivationArguments.ApplicationIdentity.CodeBase;
                // Any codebase starting "https" also starts with "http", so the first test alone
                // decides this.
                if (codebase.StartsWith("http") || codebase.StartsWith("https"))
                {
                    string baseWithAPI = codebase.Substring(0, codebase.LastIndexOf('/'));
                    // A codebase with too few slashes makes LastIndexOf return -1, Substring
                    // throws, and the catch returns null.
                    string baseWithoutAPI = baseWithAPI.Substring(0, baseWithAPI.LastIndexOf('/'));
                    return baseWithoutAPI + "/rest/";
                }
            }
            catch
            {
            }
            // Also reached when there are no activation arguments, as in a non-ClickOnce start.
            return null;
        }
    }
}
