/*
 * Builds a WebTime terminal description from one terminal registry row, copying its terminal
 * number, serial number and comment into a TimeRTerminal.
 */
namespace LanvoTo.CasaWin.Import
{
    public class TimeRTerminalHelper
    {
        public static LanvoTo.WebTime.Bocif.TimeRTerminal CreateTimeRTerminal(C7TermRegRow c7TermReg)
        {
            WebTime.Bocif.TimeRTerminal timeRTerminal = WebTime.Bocif.TimeRTerminal.Default;

            // int.Parse throws FormatException when Termnum is not numeric. Both Specified flags
            // are always set, so both numbers are marked as present.
            timeRTerminal.TerminalNumber = int.Parse(c7TermReg.Termnum);
            timeRTerminal.TerminalNumberSpecified = true;

            timeRTerminal.SerialNumber = c7TermReg.SerieNr;
            timeRTerminal.SerialNumberSpecified = true;

            timeRTerminal.Description = c7TermReg.Kommentar;

            return timeRTerminal;
        }
    }
}
