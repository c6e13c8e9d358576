/*
 * Reads ClickOnce activation arguments at startup to choose a UI language and optionally create a
 * shortcut, and wraps the shared localization table for the client. EnsureInstallState acts only
 * for a network-deployed app. It parses the query of the activation URI and applies "language"
 * through TrySetLanguage, which updates both thread cultures and the localization settings held by
 * SR. It then creates a Startup or Desktop shortcut titled from SR.
 */
namespace LanvoTo.WebTime.PersonalClient
{
    using System;
    using System.Deployment.Application;
    using System.Windows;
    using System.Windows.Controls;
    using LanvoTo.WebTime.ViewModels;
    using Localization = LanvoTo.WebTime.ViewModels.Localization;
    using System.Globalization;

    public class PersonalClientInstaller
    {
        /// <summary>
        /// Any exception while reading the arguments is swallowed, so a missing or malformed
        /// activation URI leaves the culture and shortcuts unchanged.
        /// </summary>
        public static void EnsureInstallState()
        {
            try
            {
                if (ApplicationDeployment.IsNetworkDeployed)
                {
                    TryReadActivationArguments();
                }
            }
            catch{}
        }

        private static void TryReadActivationArguments()
        {
            // Only the first activation data entry is used, and it must parse as an absolute URI
            // because its query string holds the options.
            var activationData = new Uri(AppDomain.CurrentDomain.SetupInformation.ActivationArguments.ActivationData[0]);
            var arguments = QueryStringUtility.Parse(activationData.Query);

            // The language is applied before the shortcut is made, so the title lookup below runs
            // after the culture change.
            if (arguments["language"] != null)
            {
                TrySetLanguage(arguments["language"]);
            }

            var install = arguments["install"];
            // Only the exact values "autorun" (the user's Startup folder) and "desktop" are acted
            // on; any other value or a missing key creates no shortcut.
            if (install == "autorun")
            {
                ClickOnceHelper.CreateShortcut(Environment.GetFolderPath(Environment.SpecialFolder.Startup), SR.GetString("Text-ApplicationTitle"));
            }
            else if (install == "desktop")
            {
                ClickOnceHelper.CreateShortcut(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), SR.GetString("Text-ApplicationTitle"));
            }
        }

        private static void TrySetLanguage(string language)
        {
            try
            {
                // An unknown culture name throws here and is ignored, leaving the current culture
                // in place; a valid name such as "sv-SE" sets the thread culture, the UI culture
                // and both localization settings.
                var culture = new CultureInfo(language);
                System.Threading.Thread.CurrentThread.CurrentCulture = System.Threading.Thread.CurrentThread.CurrentUICulture = culture;
                SR.SetDefaultLanguage(culture);
            }
            catch{}
        }
    }

    public class ResultChange
    {
    }

    public static class SR
    {
        public static string GetString(string key)
        {
            return Localization.GetString(key);
        }

        public static void Initialize()
        {
            Localization.Initialize();
        }

        public static void SetDefaultLanguage(CultureInfo culture)
        {
            var en = (CultureInfo) culture;
            Localization.UiCultureSetting = en;
            Localization.CultureSetting = en;            
        }
    }
}
