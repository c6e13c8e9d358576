/*
 * Forwards string lookup, initialization and default-culture setup to the view-model Localization
 * class, formats a named start and end range as one display text, and declares enums for a
 * background source and a touch screen state.
 */
using System;
using System.Globalization;
using System.Resources;
using System.Text;
using System.Windows;
using System.Windows.Threading;
using LanvoTo.Bocif;
using LanvoTo.WebTime.ViewModels;
using Localization = LanvoTo.WebTime.ViewModels.Localization;

namespace WebTimeTouch
{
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
            // Both the UI culture and the formatting culture get the same value, so texts and date
            // or number formats follow one language.
            Localization.UiCultureSetting = culture;
            Localization.CultureSetting = culture;
        }
    }
	
    public class SimplePlannedAbsenceContainer
    {
        private DateTime _start;
        private DateTime _end;
        private string _name;

        public SimplePlannedAbsenceContainer(DateTime start, DateTime end, string name)
        {
            _start = start;
            _end = end;
            _name = name;
        }
		
        public string Time
        {
            // Both ends use the current culture's short date and time forms, joined with " > ",
            // and the text is rebuilt on each read.
            get { return _start.ToShortDateString() + " " + _start.ToShortTimeString() + " > " + _end.ToShortDateString() + " " + _end.ToShortTimeString(); }
        }
		
        public string Name
        {
            get { return _name; }
        }
	}

    public enum BackgroundType
    {
        Local,
        Online,
        Default,
    }

    public enum TouchViewState
    {
        Idle,
        Loading,
        EnterEmployeeNumber,
        EnterSignature,
        SubmitRegistration,
        Configuration,
        Settings,
    }
}
